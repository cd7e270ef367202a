using Alchera;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// The attendance kiosk (FaceSceneBehaviorU): Login, Photo, Result, Fail, ScheduleFail, DateExpired,
/// the language bar, the camera background quad and the face consumer.
/// </summary>
static class KioskScene
{
    public static GameObject Build(StartSettings settings)
    {
        Scenes.Network(settings);
        var scene = Scenes.FaceScene<FaceSceneBehaviorU>();
        var webcam = Material("WebcamMaterial");
        var black = Material("BlackMaterial");
        Scenes.BackgroundQuad(webcam);
        var consumer = Scenes.FaceConsumer();

        var canvas = Scenes.Canvas();
        var background = Image("Background", canvas, Sprite("background"));
        var language = Scenes.LanguageBar<SelectLanguageU>(canvas, out _);

        // ---- Login ----
        var login = Panel<LoginStateU>("Login", canvas.transform);
        var lp = login.gameObject;
        var bar = Ui("LoginBar", lp);
        var loginTitle = Text("LoginTitle", bar, "Administrator login");
        var logMode = Toggle("LogModeToggle", lp, "Exit mode");
        Set(bar.AddComponent<loginBarWidth>(), "LogmodeButton", Rect(logMode.gameObject));
        var idLabel = Text("IDLabel", lp, "ID");
        var id = Input("ID", lp);
        var pwLabel = Text("PasswordLabel", lp, "Password");
        var pw = Input("Password", lp);
        var loginButton = Button("LoginButton", lp, "Login");
        Set(login, "LoginButton", loginButton);
        Set(login, "ID", id);
        Set(login, "Password", pw);
        Set(login, "Error", Text("Error", lp, ""));
        Set(login, "selectableUIList", Tabs(Sel(id), Sel(pw), loginButton));
        Set(login, "logModeToggle", logMode);

        // ---- Photo (its parent is mirrored like the camera) ----
        var photoView = Ui("PhotoView", canvas);
        var photo = Panel<PhotoStateU>("Photo", photoView.transform);
        var pp = photo.gameObject;
        var photoTitle = Text("PhotoTitle", pp, "Look straight at the camera");
        Scenes.PhotoGuides(photo, pp, background.gameObject);

        // ---- Result ----
        var result = Panel<ResultStateU>("Result", canvas.transform);
        var rp = result.gameObject;
        var resultTitle = Text("ResultTitle", rp, "Attendance recorded");
        var picture = Image("PersonPicture", rp);
        picture.material = Material("PersonPictureMaterial");
        Set(result, "PersonPicture", picture);
        Set(result, "TimeTitleText", Text("TimeTitleText", rp, "Entry Time"));
        Set(result, "EntryTime", Text("EntryTime", rp, ""));
        Set(result, "EntryDay", Text("EntryDay", rp, ""));
        Set(result, "AMPM", Text("AMPM", rp, ""));
        var nameLabel = Text("NameLabel", rp, "Name");
        Set(result, "NameText", Text("NameText", rp, ""));
        var companyLabel = Text("CompanyLabel", rp, "Company");
        Set(result, "CompanyText", Text("CompanyText", rp, ""));
        var entryLabel = Text("DateOfEntryLabel", rp, "Date of entry");
        Set(result, "DateOfEntry", Text("DateOfEntry", rp, ""));
        var healthLabel = Text("ExpireDateOfHealthCheckLabel", rp, "Health check expiry");
        Set(result, "ExpireDateOfHealthCheck", Text("ExpireDateOfHealthCheck", rp, ""));
        Set(result, "OKButton", Button("OKButton", rp, "OK"));
        Set(result, "backToPhotoCount", 5f);
        ErrorBox(result, rp, "BacktoHomeButton", title: false);
        LoadingScreen(result, rp);

        // ---- Fail, ScheduleFail, DateExpired ----
        var fail = Panel<FailStateU>("Fail", canvas.transform);
        var failMessage = Text("FailMessage", fail.gameObject, "Face not recognised");
        var failHome = Button("HomeButton", fail.gameObject, "Back in ");
        Set(fail, "HomeButton", failHome);
        Set(fail, "backToPhotoCount", 5f);

        var schedule = Panel<ScheduleFailStateU>("ScheduleFail", canvas.transform);
        var scheduleTexts = WorkerNotice(schedule, "ScheduleFail", "You are not scheduled to work today", "Please ask your administrator");

        var expired = Panel<DateExpiredStateU>("DateExpired", canvas.transform);
        var expiredTexts = WorkerNotice(expired, "DateExpired", "Your health check has expired", "Please renew your health check");

        // ---- language texts: as many as AttendClient*.json has per panel ----
        Set(language, "LoginText", new[] { loginTitle, idLabel, pwLabel, Label(loginButton), Label(logMode) });
        Set(language, "PhotoText", new[] { photoTitle });
        Set(language, "ResultText", new[] { resultTitle, nameLabel, companyLabel, entryLabel, healthLabel });
        Set(language, "ScheduleFailText", scheduleTexts);
        Set(language, "FailText", new[] { failMessage, Label(failHome) });
        Set(language, "DateExpiredText", expiredTexts);

        // ---- the scene behaviour ----
        Set(scene, "Fail", fail.GetComponent<CanvasGroup>());
        Set(scene, "ScheduleFail", schedule.GetComponent<CanvasGroup>());
        Set(scene, "DateExpired", expired.GetComponent<CanvasGroup>());
        Set(scene, "Result", result.GetComponent<CanvasGroup>());
        Set(scene, "Photo", photo.GetComponent<CanvasGroup>());
        Set(scene, "Login", login.GetComponent<CanvasGroup>());
        Set(scene, "FaceConsumer", consumer);
        Set(scene, "webcam", webcam);
        Set(scene, "blackMat", black);
        Set(scene, "detectRatio", 0.33f);
        return scene.gameObject;
    }

    /// <summary>ScheduleFail / DateExpired: message, hint, company and name, and the Home button with its countdown.</summary>
    static Text[] WorkerNotice(MonoBehaviour state, string prefix, string message, string hint)
    {
        var p = state.gameObject;
        var texts = new[] { Text(prefix + "Message", p, message), Text(prefix + "Hint", p, hint) };
        Set(state, "Company", Text("Company", p, ""));
        Set(state, "Name", Text("Name", p, ""));
        Set(state, "HomeButton", Button("HomeButton", p, "Back"));
        Set(state, "backToPhotoCount", 5f);
        return texts;
    }
}
