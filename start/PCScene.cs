using Alchera;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// The PC registration scene (FaceSceneBehaviorPC): Login, Home, RegisterPhoto, Photo, PhotoResult,
/// RegisterInfo, Finish, the language bar, the camera background quad and the face consumer. Each
/// panel keeps 3:4 on the wide screen (PanelRatioManager).
/// </summary>
static class PCScene
{
    public static GameObject Build(StartSettings settings)
    {
        Scenes.Network(settings);
        var scene = Scenes.FaceScene<FaceSceneBehaviorPC>();
        Scenes.BackgroundQuad(Material("WebcamMaterial"));
        var consumer = Scenes.FaceConsumer();
        var prefabs = Scenes.Prefabs();

        var canvas = Scenes.Canvas();
        var background = Image("Background", canvas, Sprite("background"));
        var language = Scenes.LanguageBar<SelectLanguagePC>(canvas, out _);

        // ---- Login ----
        var login = Panel<LoginStatePC>("Login", canvas.transform);
        var lp = Ratio(login);
        var loginTitle = Text("LoginTitle", lp, "Administrator login");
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

        // ---- Home ----
        var home = Panel<HomeStatePC>("Home", canvas.transform);
        var hp = Ratio(home);
        var homeTitle = Text("HomeTitle", hp, "Worker registration");
        var register = Button("RegisterButton", hp, "Register");
        Set(home, "RegisterButton", register);

        // ---- RegisterPhoto ----
        var registerPhoto = Panel<RegisterPhotoStatePC>("RegisterPhoto", canvas.transform);
        var rpp = Ratio(registerPhoto);
        var registerPhotoTitle = Text("RegisterPhotoTitle", rpp, "Take a photo of the worker's face");
        var capture = Button("CaptureButton", rpp, "Capture");
        var registerPhotoBack = Button("BackButton", rpp, "Back");
        Set(registerPhoto, "CaptureButton", capture);
        Set(registerPhoto, "BackButton", registerPhotoBack);

        // ---- Photo (its parent is mirrored like the camera) ----
        var photoView = Ui("PhotoView", canvas);
        var photo = Panel<PhotoStatePC>("Photo", photoView.transform);
        var pp = Ratio(photo);
        var photoTitle = Text("PhotoTitle", pp, "Look straight at the camera");
        var photoBack = Button("BackButton", pp, "Back");
        Set(photo, "BackButton", photoBack);
        Scenes.PhotoGuides(photo, pp, background.gameObject);

        // ---- PhotoResult ----
        var photoResult = Panel<PhotoResultStatePC>("PhotoResult", canvas.transform);
        var photoResultTexts = Scenes.PhotoResult(photoResult, Ratio(photoResult));

        // ---- RegisterInfo ----
        var info = Panel<RegisterInfoStatePC>("RegisterInfo", canvas.transform);
        var ip = Ratio(info);
        var infoTitle = Text("RegisterInfoTitle", ip, "Worker information");
        var nameLabel = Text("WorkerNameLabel", ip, "Name");
        var workerName = Input("WorkerName", ip);
        var companyLabel = Text("CompanyNameLabel", ip, "Company");
        var company = Dropdown("CompanyName", ip);
        var entryLabel = Text("DateOfEntryLabel", ip, "Date of entry");
        var entry = Calendar("DateOfEntry", ip, prefabs);
        var healthLabel = Text("ExpireDateOfHealthCheckLabel", ip, "Health check expiry");
        var health = Calendar("ExpireDateOfHealthCheck", ip, prefabs);
        var qualificationLabel = Text("QualificationLabel", ip, "Qualification");
        var qualification = Input("Qualification", ip);
        var phoneLabel = Text("EmergencyContactNumberLabel", ip, "Emergency contact");
        var phone = Input("EmergencyContactNumber", ip);
        var payLabel = Text("PaidPerDateLabel", ip, "Pay per day");
        var pay = Input("PaidPerDate", ip);
        var save = Button("SaveButton", ip, "Save");
        var infoBack = Button("BackButton", ip, "Back");
        Set(info, "BackButton", infoBack);
        Set(info, "WorkerName", workerName);
        Set(info, "CompanyName", company);
        Set(info, "DateOfEntry", entry.gameObject);
        Set(info, "ExpireDateOfHealthCheck", health.gameObject);
        Set(info, "Qualification", qualification);
        Set(info, "EmergencyContactNumber", phone);
        Set(info, "PaidPerDate", pay);
        Set(info, "SaveButton", save);
        Set(info, "selectableUIList", Tabs(Sel(workerName), Sel(company), Sel(qualification), Sel(phone), Sel(pay), save));
        ErrorBox(info, ip, "BacktoHomeButton", title: true, exists: true);
        LoadingScreen(info, ip);

        // ---- Finish ----
        var finish = Panel<FinishStatePC>("Finish", canvas.transform);
        var fp = Ratio(finish);
        var finishTitle = Text("FinishTitle", fp, "Registration complete");
        var cont = Button("ContinueButton", fp, "Continue");
        var finishHome = Button("HomeButton", fp, "Home");
        Set(finish, "ContinueButton", cont);
        Set(finish, "HomeButton", finishHome);

        // ---- language texts: as many as RegisterClient*.json has per panel ----
        Set(language, "LoginText", new[] { loginTitle, idLabel, pwLabel, Label(loginButton) });
        Set(language, "HomeText", new[] { homeTitle, Label(register) });
        Set(language, "RegisterPhotoText", new[] { registerPhotoTitle, Label(capture), Label(registerPhotoBack) });
        Set(language, "PhotoText", new[] { photoTitle, Label(photoBack) });
        Set(language, "PhotoResultText", photoResultTexts);
        Set(language, "RegisterInfoText", new[] { infoTitle, nameLabel, companyLabel, entryLabel, healthLabel,
            qualificationLabel, phoneLabel, payLabel, Label(save), Label(infoBack) });
        Set(language, "FinishText", new[] { finishTitle, Label(cont), Label(finishHome) });

        // ---- the scene behaviour ----
        Set(scene, "detectRatio", 0.33f);
        Set(scene, "Finish", finish.GetComponent<CanvasGroup>());
        Set(scene, "RegisterInfo", info.GetComponent<CanvasGroup>());
        Set(scene, "Photo", photo.GetComponent<CanvasGroup>());
        Set(scene, "PhotoResult", photoResult.GetComponent<CanvasGroup>());
        Set(scene, "RegisterPhoto", registerPhoto.GetComponent<CanvasGroup>());
        Set(scene, "Home", home.GetComponent<CanvasGroup>());
        Set(scene, "Login", login.GetComponent<CanvasGroup>());
        Set(scene, "FaceConsumer", consumer);
        return scene.gameObject;
    }

    /// <summary>The panel keeps at most 3:4 on the wide screen.</summary>
    static GameObject Ratio(Component panel)
    {
        Set(panel.gameObject.AddComponent<PanelRatioManager>(), "MaxWidthHeight", new Vector2(3, 4));
        return panel.gameObject;
    }
}
