using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Alchera;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs U1-U7, C4, C5 on the attendance kiosk (FaceSceneBehaviorU), the result routing of ResultStateU
// and NetworkManager's status mapping as the kiosk meets it.
public class KioskTests
{
    /// <summary>
    /// Read again at each use, so it is always the kiosk of the scene the current Driver built.
    /// </summary>
    static FaceSceneBehaviorU Kiosk => FaceSceneBehaviorU.inst;

    static void SignIn(Driver d)
    {
        d.Do("type ID admin", "type Password admin1234", "click LoginButton");
        d.UntilShown("Photo");
    }

    /// <summary>A camera picture of a face (seed) whose cut-out is the stored face of that worker.</summary>
    static string Enrol(Driver d, int workerId, int seed, Action<Server.Worker> change = null)
    {
        string file = d.Picture(seed);
        var picture = new Texture2D(2, 2);
        // Decodes the written JPEG instead of reusing the drawn pixels, so the stored face carries
        // the same compression as the picture the camera films.
        picture.LoadImage(File.ReadAllBytes(file));
        var all = picture.GetPixels32();
        var face = new Color32[200 * 200];
        // Copies, row by row, the 200 x 200 block that Picture's default face box covers: row y of
        // the cut-out starts at (140 + y) * 640 + 220 in the 640-pixel-wide picture.
        for (int y = 0; y < 200; y++) Array.Copy(all, (140 + y) * 640 + 220, face, y * 200, 200);
        var tex = new Texture2D(200, 200, TextureFormat.RGB24, false);
        tex.SetPixels32(face);
        tex.Apply();
        lock (d.Store)
        {
            var w = d.Store.workers.Single(x => x.id == workerId);
            w.face = tex.EncodeToJPG();
            // Lets a test change the worker's record, such as its work days, inside the same lock.
            change?.Invoke(w);
        }
        return file;
    }

    /// <summary>
    /// Keeps the first 19 characters, dropping any zone mark or fraction, so the parsed value has
    /// an unspecified kind, which ToLocalTime treats as UTC: "2023-04-01T00:00:00Z" becomes local
    /// time on this machine.
    /// </summary>
    static string Local(string utc, string format) =>
        DateTime.Parse(utc.Substring(0, 19), System.Globalization.CultureInfo.InvariantCulture).ToLocalTime().ToString(format);

    /// <summary>
    /// The caption is the first Text found under the button.
    /// </summary>
    static string Caption(string button) => Driver.Get<Button>(button).GetComponentInChildren<Text>().text;

    /// <summary>
    /// Parses a language file from Resources/Languages; its arrays hold the texts by panel name and
    /// index.
    /// </summary>
    static JObject Language(string name) => JObject.Parse((Resources.Load("Languages/" + name) as TextAsset).text);

    /// <summary>
    /// Takes a free loopback port from the system and releases it, so afterwards nothing listens
    /// there and connections to it are refused.
    /// </summary>
    static int ClosedPort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>A loopback server answering every request with the status and body set last.</summary>
    sealed class Canned : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// HttpListener needs a fixed port in its prefix, so the port that ClosedPort freed is
        /// taken up here.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + ClosedPort();
        /// <summary>
        /// Volatile because the listener task reads Status and Body on another thread while the
        /// test sets them.
        /// </summary>
        public volatile int Status = 200;
        public volatile string Body = "";

        public Canned()
        {
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // Serves one request at a time; each answer uses Status and Body as they are when the
            // request arrives, so Answer must come before the request it is meant for.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = listener.GetContext();
                        var bytes = Encoding.UTF8.GetBytes(Body);
                        c.Response.StatusCode = Status;
                        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { }
            });
        }

        public void Answer(int status, string body) { Status = status; Body = body; }

        public void Dispose() => listener.Close();
    }

    [Fact] // U1: log-mode toggle kept across restarts; empty fields send nothing; 401 shown; sign-in -> Photo
    public void SignInKeepsTheLogModeAcrossRestartsAndShowsErrors()
    {
        // Both Drivers below use the same prefs file, so the second scene starts from what the
        // first one saved.
        string dir = Directory.CreateTempSubdirectory("kiosk").FullName, prefs = Path.Combine(dir, "prefs.json");
        try
        {
            using (var d = new Driver("attendance", prefsFile: prefs))
            {
                Assert.False(Driver.Get<Toggle>("LogModeToggle").isOn);
                // The Driver is disposed at the end of this block, before the second scene is
                // built from the saved prefs.
                d.Do("click LogModeToggle");
            }
            using (var d = new Driver("attendance", prefsFile: prefs))
            {
                Assert.True(Driver.Get<Toggle>("LogModeToggle").isOn);
                d.Do("click LoginButton");
                // With both fields empty, RunUntil returning false after one second shows that no
                // token was issued, hence no sign-in request reached the store.
                Assert.False(Host.RunUntil(() => { lock (d.Store) return d.Store.tokens.Count > 0; }, 1));
                Assert.Equal("", Driver.Text("Login/Error"));
                // The ID field is tinted light red (255, 225, 225) instead of an error text being
                // shown; the cast compares it as the Color that Image.color holds.
                Assert.Equal((Color)new Color32(255, 225, 225, 255), Driver.Get<Image>("Login/ID").color);
                d.Do("type ID admin", "type Password wrong", "click LoginButton");
                d.Until(() => Driver.Text("Login/Error") != "");
                // A wrong password is shown as the server's status and message after "Login
                // error".
                Assert.Equal("Login error 401 : Invalid username or password.", Driver.Text("Login/Error"));
                d.Do("type Password admin1234", "click LoginButton");
                d.UntilShown("Photo");
                Assert.False(Driver.Shown("Login"));
            }
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact] // U2: a registered worker is recognised: sheet filled, log recorded with the log mode, OK -> Photo
    public void RegisteredWorkerIsLoggedWithTheLogModeAndShown()
    {
        using var d = new Driver("attendance");
        string face = Enrol(d, 1, 11);
        // With the toggle switched on before sign-in, the log is expected with log_type 2 and the
        // title "Exit Time".
        d.Do("click LogModeToggle");
        SignIn(d);
        d.Do("camera " + face);
        // Waits for NameText as well, since the Result panel can be up before the sheet is filled.
        d.Until(() => Driver.Shown("Result") && Driver.Text("NameText") != "");
        Server.AttendanceLog log;
        // Single also checks that exactly one log was recorded.
        lock (d.Store) log = d.Store.logs.Single();
        Assert.Equal((1, 2), (log.worker_id, log.log_type));
        Assert.Equal("Taro Yamada", Driver.Text("NameText"));
        Assert.Equal("Building", Driver.Text("CompanyText"));
        // The store's dates are shown as local dates, so the expected text depends on this
        // machine's time zone.
        Assert.Equal(Local("2023-04-01T00:00:00", "yyyy-MM-dd"), Driver.Text("DateOfEntry"));
        Assert.Equal(Local("2030-12-31T14:59:59", "yyyy-MM-dd"), Driver.Text("ExpireDateOfHealthCheck"));
        // "hh" is the 12-hour clock, which is why AMPM shows the "tt" designator separately.
        Assert.Equal(Local(log.time_stamp, "hh:mm"), Driver.Text("EntryTime"));
        Assert.Equal(Local(log.time_stamp, "yyyy-MM-dd ddd"), Driver.Text("EntryDay"));
        Assert.Equal(Local(log.time_stamp, "tt"), Driver.Text("AMPM"));
        Assert.Equal("Exit Time", Driver.Text("TimeTitleText"));
        d.Do("click OKButton");
        Assert.True(Driver.Shown("Photo"));
    }

    [Fact] // U3: an unknown face -> Fail, then the countdown returns to Photo
    public void UnknownFaceFailsAndCountsBackToPhoto()
    {
        using var d = new Driver("attendance");
        // Worker 1 is enrolled with face 11, but the camera is shown face 12, which is clearly a
        // different face.
        Enrol(d, 1, 11);
        SignIn(d);
        d.Do("camera " + d.Picture(12));
        d.UntilShown("Fail");
        Assert.False(Driver.Shown("Result"));
        lock (d.Store) Assert.Empty(d.Store.logs);
        // The Fail countdown, which starts at 5 (see the language test), must bring Photo back
        // within 8 seconds.
        d.UntilShown("Photo", 8);
    }

    [Fact] // U4: a worker not scheduled today -> ScheduleFail with company and name
    public void UnscheduledWorkerGetsScheduleFail()
    {
        using var d = new Driver("attendance");
        // Only tomorrow's weekday is a work day, so today is not scheduled.
        string face = Enrol(d, 1, 13, w => w.work_days = new() { DateTime.Now.AddDays(1).DayOfWeek });
        SignIn(d);
        d.Do("camera " + face);
        d.UntilShown("ScheduleFail");
        Assert.Equal("Building", Driver.Text("ScheduleFail/Company"));
        Assert.Equal("Taro Yamada", Driver.Text("ScheduleFail/Name"));
    }

    [Fact] // U5: a worker whose health check has expired -> DateExpired with company and name
    public void ExpiredHealthCheckGetsDateExpired()
    {
        using var d = new Driver("attendance");
        // Worker 3's stored record is the one expected to fail the health check; only its face is
        // enrolled here.
        string face = Enrol(d, 3, 14);
        SignIn(d);
        d.Do("camera " + face);
        d.UntilShown("DateExpired");
        Assert.Equal("Building", Driver.Text("DateExpired/Company"));
        Assert.Equal("John Smith", Driver.Text("DateExpired/Name"));
    }

    [Fact] // U6: expired token -> re-login and repeat; server error and failed re-login -> error box; BackToHome -> Login
    public void LogPostSurvivesExpiredTokenAndShowsServerErrors()
    {
        using var d = new Driver("attendance");
        string face = Enrol(d, 1, 15);
        SignIn(d);
        // Clearing the tokens voids the kiosk's token; one log and one token afterwards mean that
        // the kiosk signed in again once and repeated the post once.
        lock (d.Store) d.Store.tokens.Clear();
        d.Do("camera " + face);
        d.UntilShown("Result");
        d.Until(() => Driver.Shown("Result") && Driver.Text("NameText") == "Taro Yamada", 4);
        lock (d.Store) Assert.Equal((1, 1), (d.Store.logs.Count, d.Store.tokens.Count));

        d.Do("camera off", "click OKButton");
        // An unparsable health-check date makes the log post fail, shown as FACE-F0010 followed by
        // the server's RENVIRIX-W0000 message.
        lock (d.Store) d.Store.workers[0].expired_health_check = "not a date";
        // Entering the Result state directly repeats the post without a new camera frame.
        Kiosk.ChangeState(Kiosk.ResultState);
        d.UntilShown("Result/Error");
        Assert.StartsWith("Error Code: FACE-F0010\nRENVIRIX-W0000", Driver.Text("ErrorMsgbody"));

        // With the token gone and the admin password changed, the kiosk's own re-login gets 401,
        // which is shown in the error box.
        lock (d.Store) { d.Store.tokens.Clear(); d.Store.admins[0].password = "changed"; }
        Kiosk.ChangeState(Kiosk.PhotoState);
        Kiosk.ChangeState(Kiosk.ResultState);
        // Also waiting for the loading screen to disappear keeps the check from reading the error
        // box before the new answer is in.
        d.Until(() => Driver.Shown("Result/Error") && !Driver.Shown("LoadingScreen"));
        Assert.Equal("reconnect error 401 :\nInvalid username or password.\n\n", Driver.Text("ErrorMsgbody"));
        d.Do("click BacktoHomeButton");
        d.UntilShown("Login");
    }

    [Fact] // U7: the language toggles load the AttendClient texts and the countdown caption
    public void LanguageTogglesLoadTextsAndCountdownCaption()
    {
        using var d = new Driver("attendance");
        // Language files hold arrays per panel; index 0 of LoginPanel is the title and index 4 the
        // log-mode toggle text.
        var ja = Language("AttendClientJapanese");
        var en = Language("AttendClientEnglish");
        // Japanese texts are expected at start, before any toggle is clicked.
        Assert.Equal((string)ja["LoginPanel"][0], Driver.Text("LoginTitle"));
        d.Do("click EnglishToggle");
        Assert.Equal((string)en["LoginPanel"][0], Driver.Text("LoginTitle"));
        Assert.Equal((string)en["LoginPanel"][4], Driver.Text("LogModeToggleText"));
        SignIn(d);
        // The guide image switches to the English no-face sprite once the camera screen is up.
        d.Until(() => Driver.Get<Image>("GuideText").sprite.name == "guide-en-no-face");
        Kiosk.ChangeState(Kiosk.FailState);
        d.Do("click JapaneseToggle");
        Assert.Equal((string)ja["FailPanel"][0], Driver.Text("FailMessage"));
        // The Fail caption is FailPanel[1] followed by the seconds left, 5 right after entering
        // Fail, and it is rebuilt in the new language.
        Assert.Equal((string)ja["FailPanel"][1] + "5", Caption("Fail/HomeButton"));
    }

    [Fact] // C4: the face sticker follows the detected head, mirrored like the camera
    public void FaceStickerFollowsTheHeadMirroredLikeTheCamera()
    {
        using var d = new Driver("attendance");
        SignIn(d);
        var sticker = GameObject.Find("FaceSticker").transform;
        bool At(float x, float y)
        {
            var p = Camera.main.WorldToScreenPoint(sticker.localPosition / 100f);
            return Mathf.Abs(p.x - x) < 2 && Mathf.Abs(p.y - y) < 2;
        }
        d.Do("camera " + d.Picture(21, "[{\"x\":100,\"y\":100,\"width\":160,\"height\":160}]"));
        // Box (100, 100, 160, 160) has its centre at 180, 180 in the 640 x 480 picture; counting y
        // from the bottom gives 480 - 180 = 300, and scaling to 1080 by 1920 gives the screen
        // point (303.75, 1200).
        d.Until(() => At(180 * 1080 / 640f, 300 * 1920 / 480f));
        // The parent's scale is expected as (1, 1, -1) before mirror3D is changed.
        Assert.Equal(new Vector3(1, 1, -1), sticker.parent.localScale);
        d.Do("camera " + d.Picture(22, "[{\"x\":400,\"y\":200,\"width\":120,\"height\":120}]"));
        // Box (400, 200, 120, 120) has its centre at 460, 260, so y from the bottom is 480 - 260 =
        // 220.
        d.Until(() => At(460 * 1080 / 640f, 220 * 1920 / 480f));
        ReadWebcam.instance.mirror3D = -1;
        // Setting mirror3D to -1 must flip the parent's x scale within the wait.
        d.Until(() => sticker.parent.localScale.x == -1);
    }

    [Fact] // C5: GetRegionList answers the device manager's regions
    public void RegionListComesFromTheDeviceManager()
    {
        using var d = new Driver("attendance");
        SignIn(d);
        RegionListResult got = default;
        bool done = false;
        // The callback receives its result by ref and copies it out; Until keeps stepping frames
        // until the request completes and sets done.
        NetworkManager.inst.GetRegionList((ref RegionListResult r) => { got = r; done = true; });
        d.Until(() => done);
        Assert.Equal(200, got.statusCode);
        // Compares the regions field by field and in order, as tuples.
        lock (d.Store)
            Assert.Equal(d.Store.regions.Select(r => (r.id, r.name, r.api_url, r.license_key, r.product_id, r.region)),
                got.body.Select(r => (r.id, r.name, r.api_url, r.license_key, r.product_id, r.region)));
    }

    [Fact] // ResultStateU routing: sheet codes, listed and unlisted error codes, F0099 / F0100 (health first), F0010 W0006 -> Fail
    public void ResultRoutesEachCodeToItsScreen()
    {
        using var d = new Driver("attendance");
        using var server = new Canned();
        SignIn(d);
        NetworkManager.inst.URL = server.Url;
        // Builds the worker_info member and closes the outer object; without info, Post closes it
        // with "}".
        string Info(bool health, bool schedule) =>
            ",\"worker_info\":{\"worker_name\":\"Ann\",\"company_name\":\"Acme\",\"date_of_entry\":\"2024-01-02T03:04:05Z\"," +
            "\"expired_health_check\":\"2031-01-02T03:04:05Z\",\"time_stamp\":\"2025-05-06T07:08:09Z\",\"health\":" +
            (health ? "true" : "false") + ",\"schedule\":" + (schedule ? "true" : "false") + "}}";
        // Going to Photo and back to Result starts a new post each time, after Answer has set the
        // reply it is to get.
        void Post(int status, string code, string message, string info, Func<bool> outcome)
        {
            Kiosk.ChangeState(Kiosk.PhotoState);
            // With no info the body is, for example,
            // {"result":{"code":"FACE-F0009","message":"bad"}}.
            server.Answer(status, "{\"result\":{\"code\":\"" + code + "\",\"message\":\"" + message + "\"}" + (info ?? "}"));
            Kiosk.ChangeState(Kiosk.ResultState);
            d.Until(() => !Driver.Shown("LoadingScreen") && outcome());
        }
        foreach (var code in new[] { "FACE-F0000", "FACE-F0017", "FACE-F0018" })
        {
            // Each of these three codes with status 200 must fill the sheet rather than show the
            // error box.
            Post(200, code, "ok", Info(true, true), () => Driver.Shown("Result") && Driver.Text("NameText") != "");
            Assert.Equal(("Ann", "Acme"), (Driver.Text("NameText"), Driver.Text("CompanyText")));
            Assert.False(Driver.Shown("Result/Error"));
        }
        foreach (var code in new[] { "FACE-F0009", "FACE-F0001" })
        {
            // A 400 answer with these codes is shown as "Error Code: " + code, then the message
            // and two line breaks.
            Post(400, code, "bad", null, () => Driver.Shown("Result/Error"));
            Assert.Equal("Error Code: " + code + "\nbad\n\n", Driver.Text("ErrorMsgbody"));
        }
        Post(200, "FACE-F0000", "ok", Info(true, false), () => Driver.Shown("ScheduleFail"));
        // The tuple lists the company before the name, matching the order of the panel's fields
        // being read.
        Assert.Equal(("Acme", "Ann"), (Driver.Text("ScheduleFail/Company"), Driver.Text("ScheduleFail/Name")));
        // With both flags false the kiosk must show DateExpired and not ScheduleFail, so the
        // health flag is checked first.
        Post(200, "FACE-F0000", "ok", Info(false, false), () => Driver.Shown("DateExpired"));
        Assert.Equal(("Acme", "Ann"), (Driver.Text("DateExpired/Company"), Driver.Text("DateExpired/Name")));
        Assert.False(Driver.Shown("ScheduleFail"));
        // Despite status 500, FACE-F0010 with a RENVIRIX-W0006 message must lead to Fail and not
        // to the error box.
        Post(500, "FACE-F0010", "RENVIRIX-W0006 : no match", null, () => Driver.Shown("Fail"));
        Post(400, "FACE-F0010", "RENVIRIX-W0001 : other", null, () => Driver.Shown("Result/Error"));
        Assert.Equal("Error Code: FACE-F0010\nRENVIRIX-W0001 : other\n\n", Driver.Text("ErrorMsgbody"));
    }

    [Fact] // NetworkManager status mapping: sign-in 888 / 400 / code; log post WWW-HTTPERROR / NETWORKERROR / UNKNOWNERROR
    public void NetworkFailuresMapToCodesTheKioskShows()
    {
        using var d = new Driver("attendance");
        using var server = new Canned();
        // Nothing listens on this port, so connections to it are refused.
        string closed = "http://127.0.0.1:" + ClosedPort();
        // An empty AdminID afterwards shows that no admin is left signed in after the failed
        // attempt.
        void Login(string url, string expected)
        {
            NetworkManager.inst.URL = url;
            d.Do("type ID admin", "type Password admin1234", "click LoginButton");
            d.Until(() => Driver.Text("Login/Error") != "");
            Assert.Equal(expected, Driver.Text("Login/Error"));
            Assert.Equal("", NetworkManager.inst.AdminID);
        }
        server.Answer(500, "{}");
        // A 500 answer to sign-in must be reported as code 888 with the message "Unknown Login
        // http Error".
        Login(server.Url, "Login error 888 : Unknown Login http Error");
        // A refused connection must be reported as 400 "Connection refused".
        Login(closed, "Login error 400 : Connection refused");
        server.Answer(202, "queued");
        // A 202 answer must be reported as "Login error 202 : queue".
        Login(server.Url, "Login error 202 : queue");

        NetworkManager.inst.URL = d.Url;
        SignIn(d);
        void Post(string url, string expected)
        {
            NetworkManager.inst.URL = url;
            Kiosk.ChangeState(Kiosk.PhotoState);
            Kiosk.ChangeState(Kiosk.ResultState);
            d.Until(() => Driver.Shown("Result/Error"));
            Assert.Equal(expected, Driver.Text("ErrorMsgbody"));
        }
        server.Answer(404, "missing");
        // A 404 must map to WWW-HTTPERROR and a refused connection to WWW-NETWORKERROR, both
        // ending with three line breaks.
        Post(server.Url, "Error Code: WWW-HTTPERROR\nhttp Error\n\n\n");
        Post(closed, "Error Code: WWW-NETWORKERROR\nConnection refused\n\n\n");
        server.Answer(202, "odd");
        // A 202 answer maps to WWW-UNKNOWNERROR with the body as the message and only two line
        // breaks.
        Post(server.Url, "Error Code: WWW-UNKNOWNERROR\nodd\n\n");
    }
}
