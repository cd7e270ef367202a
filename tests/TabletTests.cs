/*
 * Tests for the tablet registration scene, driven through a Driver and checked against the scene's
 * state objects (F.currentState, F.previousState), widget colours and the server's Store. Sign-in
 * here ends on LicenseExpired with HomeState as the previous state. Tests that need Home force it
 * with OnHome; others jump with F.ChangeState. Some tests point NetworkManager.inst.URL at an
 * unreachable port or at Relay, which holds back GET /company. Store changes and reads are done
 * under a lock on d.Store, and tests that empty the token list rely on the scene signing in again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Alchera;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs R1-R5, R9, R10 of the registration (tablet) scene, then the rules they rest on.
public class TabletTests
{
    /// <summary>
    /// Shortcut to the scene's state machine, read fresh on each use.
    /// </summary>
    static FaceSceneBehavior F => FaceSceneBehavior.inst;
    /// <summary>
    /// Exact Color32 values: refused fields are tinted (255, 225, 225), accepted ones are white.
    /// </summary>
    static readonly Color32 ErrorColor = new Color32(255, 225, 225, 255), ValidColor = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Waits for LicenseExpired, where sign-in lands because the licence check is refused;
    /// HomeState is then the previous state.
    /// </summary>
    static Driver SignedIn()
    {
        var d = new Driver("registration");
        d.Do("type ID admin", "type Password admin1234", "click LoginButton");
        d.UntilShown("LicenseExpired");
        return d;
    }

    // Home as it stands once its licence check has passed (nothing in the product passes it here).
    static void OnHome()
    {
        // Disposes the current state, then sets HomeState directly and shows Home by hand, without
        // calling ChangeState.
        F.currentState.Dispose();
        F.currentState = F.HomeState;
        F.Home.gameObject.SetActive(true);
    }

    /// <summary>
    /// Converting to Color32 rounds each channel to a byte, so the colour can be compared exactly
    /// with ErrorColor and ValidColor.
    /// </summary>
    static Color32 Colour(Graphic g) => g.color;

    /// <summary>
    /// Joins the given text field of the list's active children in child order, so hidden rows drop
    /// out and a filter reads as, e.g., "Building,Electrical,Cleaning".
    /// </summary>
    static string Rows(string list, string field) => string.Join(",", GameObject.Find(list).transform.Cast<Transform>()
        .Where(t => t.gameObject.activeSelf).Select(t => t.Find(field).GetComponent<Text>().text));

    // A screen-space canvas lies at the screen's centre, so no list's spawn point is at the world origin.
    static void CanvasOnScreen() => GameObject.Find("Canvas").transform.position = new Vector3(540, 960, 0);

    /// <summary>
    /// World x of the named object, used to check a row spawns at its list's position.
    /// </summary>
    static float X(string name) => GameObject.Find(name).transform.position.x;

    /// <summary>A loopback relay to the stand-in API server that holds GET /company back until `go` completes.</summary>
    static HttpListener Relay(Driver d, Task go, out string url)
    {
        // Binding to port 0 gets a free loopback port; the probe is stopped so HttpListener can
        // take that port for the relay.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var relay = new HttpListener();
        relay.Prefixes.Add(url + "/");
        relay.Start();
        var http = new HttpClient();
        // The accept loop runs until the listener is disposed; each request gets its own task, so
        // a held /company request doesn't block other paths.
        Task.Run(async () =>
        {
            while (true)
            {
                var c = await relay.GetContextAsync();
                _ = Task.Run(async () =>
                {
                    // Only /company waits for the gate, so the worker list can arrive first.
                    if (c.Request.Url.AbsolutePath == "/company") await go;
                    // Each request is sent on as a GET to the Driver's server with the same path,
                    // query and Authorization header; status and body are copied back.
                    var m = new HttpRequestMessage(HttpMethod.Get, d.Url + c.Request.Url.PathAndQuery);
                    m.Headers.Add("Authorization", c.Request.Headers["Authorization"]);
                    var r = await http.SendAsync(m);
                    c.Response.StatusCode = (int)r.StatusCode;
                    await r.Content.CopyToAsync(c.Response.OutputStream);
                    c.Response.Close();
                });
            }
        });
        // The caller disposes the relay, here with a using declaration.
        return relay;
    }

    /// <summary>
    /// JSON for one face box, e.g. Face(220, 140) gives x 220, y 140, width 200, height 200.
    /// </summary>
    static string Face(int x, int y, int w = 200, int h = 200) => $"{{\"x\":{x},\"y\":{y},\"width\":{w},\"height\":{h}}}";

    [Fact] // R1: empty fields are coloured and nothing is sent; wrong password shows the 401 text; right one reaches Home
    public void AdminSignInChecksFieldsReportsLoginErrorAndReachesHome()
    {
        using var d = new Driver("registration");
        // Empty ID and Password are both marked.
        d.Do("click LoginButton");
        Assert.Equal(ErrorColor, Colour(Driver.Get<Image>("Login/ID")));
        Assert.Equal(ErrorColor, Colour(Driver.Get<Image>("Login/Password")));
        d.Do("type ID admin", "click LoginButton");
        Assert.Equal(ValidColor, Colour(Driver.Get<Image>("Login/ID")));
        Assert.Equal(ErrorColor, Colour(Driver.Get<Image>("Login/Password")));
        // "type ID" with no text clears the field, so ID is marked again even with a password
        // given.
        d.Do("type ID", "type Password wrong", "click LoginButton");
        Assert.Equal(ErrorColor, Colour(Driver.Get<Image>("Login/ID")));
        // AdminID is still empty after the refused attempts.
        Assert.Equal("", NetworkManager.inst.AdminID);
        d.Do("type ID admin", "click LoginButton");
        d.Until(() => Driver.Text("Login/Error") != "");
        Assert.StartsWith("Login error 401 : Invalid username or password.", Driver.Text("Login/Error"));
        // A wrong password keeps the scene in LoginState.
        Assert.Same(F.LoginState, F.currentState);
        d.Do("type Password admin1234", "click LoginButton");
        d.UntilShown("LicenseExpired");
        // HomeState becomes the previous state because Home hands on to the licence screen.
        Assert.Same(F.HomeState, F.previousState);
        Assert.False(Driver.Shown("Login"));
    }

    [Fact] // R2: the refused licence shows its message and code; Close quits
    public void LicenceRefusalShowsMessageAndCodeAndCloseQuits()
    {
        using var d = SignedIn();
        Assert.Equal("The licence could not be activated: this licence server never accepts an activation.", Driver.Text("messageText"));
        Assert.Equal("ACTIVATION_REFUSED", Driver.Text("codeText"));
        Assert.False(Host.QuitRequested);
        d.Do("click CloseAppBtn");
        Assert.True(Host.QuitRequested);
    }

    [Fact] // R3: Home's Register -> worker selection, Logout -> Login, Quit
    public void HomeRegisterLogoutAndQuit()
    {
        using var d = SignedIn();
        // Each button leaves Home, so Home is forced again before the next one.
        OnHome();
        d.Do("click RegisterButton");
        Assert.Same(F.SelectWorkerState, F.currentState);
        Assert.True(Driver.Shown("SelectWorker") && !Driver.Shown("Home"));
        OnHome();
        d.Do("click Home/LogoutButton");
        Assert.Same(F.LoginState, F.currentState);
        Assert.True(Driver.Shown("Login") && !Driver.Shown("Home"));
        // Logout clears the current token.
        Assert.Equal("", NetworkManager.inst.currentToken);
        OnHome();
        d.Do("click QuitButton");
        Assert.True(Host.QuitRequested);
    }

    [Fact] // R4: department filter, case-insensitive name search, row selection colours, Back, Logout
    public void WorkerSelectionFiltersSelectsAndLeaves()
    {
        using var d = SignedIn();
        // Places the canvas before the list is built so the spawn-position check below means
        // something.
        CanvasOnScreen();
        F.ChangeState(F.SelectWorkerState);
        // Four options: the placeholder plus the three default companies.
        d.Until(() => Driver.Get<Dropdown>("SelectWorker/CompanyPickDropdown").options.Count == 4);
        d.Do("pick SelectWorker/CompanyPickDropdown 1");
        d.Until(() => Rows("WorkerList", "NameText") == "Taro Yamada,John Smith");
        d.UntilShown("WorkerRow2");
        // The row appears at the list's x position.
        Assert.Equal(X("WorkerList"), X("WorkerRow2"));
        // "sMiTh" still matches, so the search ignores case.
        d.Do("type SelectWorker/NameSearchInputField sMiTh");
        d.Until(() => Rows("WorkerList", "NameText") == "John Smith" && Driver.Shown("WorkerRow1"));
        d.Do("click WorkerRow1");
        // A selected row recolours the edit button and the Next button.
        Assert.Equal(new Color32(118, 171, 214, 255), Colour(Driver.Get<Button>("EditInfoButton").image));
        Assert.Equal(new Color32(0, 0, 0, 255), Colour(Driver.Get<Button>("SelectWorker/NextButton").image));
        d.Do("click SelectWorker/BackButton");
        // Back goes to Home, which hands on to the licence screen again.
        d.UntilShown("LicenseExpired");
        Assert.Same(F.HomeState, F.previousState);
        F.ChangeState(F.SelectWorkerState);
        d.Do("click SelectWorker/LogoutButton");
        Assert.Same(F.LoginState, F.currentState);
    }

    [Fact] // R5: department list and search, Add department -> POST /company -> finish (Continue, Logout); empty name refused
    public void DepartmentListSearchAndAdd()
    {
        using var d = SignedIn();
        CanvasOnScreen();
        F.ChangeState(F.SelectDepartmentState);
        // The three default companies, in store order.
        d.Until(() => Rows("DepartmentList", "CompanyNameText") == "Building,Electrical,Cleaning");
        d.UntilShown("DepartmentRow3");
        Assert.Equal(X("DepartmentList"), X("DepartmentRow3"));
        // "LEC" matches Electrical whatever the case.
        d.Do("type SelectDepartment/NameSearchInputField LEC");
        d.Until(() => Rows("DepartmentList", "CompanyNameText") == "Electrical");
        // Clears the search, then saves an empty name: the state stays and nothing is sent or
        // reported, only the underbar is tinted.
        d.Do("type SelectDepartment/NameSearchInputField", "click AddDepartmentButton", "click AddDepartment/SaveButton");
        Assert.Same(F.AddDepartmentState, F.currentState);
        Assert.False(Driver.Shown("AddDepartment/LoadingScreen") || Driver.Shown("AddDepartment/Error"));
        Assert.Equal(ErrorColor, Colour(Driver.Get<Image>("CompanyNameUnderbar")));
        d.Do("type AddDepartment/CompanyName Painting", "click AddDepartment/SaveButton");
        d.UntilShown("CreateDepartmentFinish");
        // The new company is appended to the end of the store list.
        lock (d.Store) Assert.Equal("Building,Electrical,Cleaning,Painting", string.Join(",", d.Store.companies.Select(c => c.name)));
        d.Do("click CreateDepartmentFinish/ContinueButton");
        // Continue returns to the list, which now shows the added company.
        d.Until(() => Rows("DepartmentList", "CompanyNameText") == "Building,Electrical,Cleaning,Painting");
        d.Do("click AddDepartmentButton", "type AddDepartment/CompanyName Plumbing", "click AddDepartment/SaveButton");
        d.UntilShown("CreateDepartmentFinish");
        d.Do("click CreateDepartmentFinish/LogoutButton");
        Assert.Same(F.LoginState, F.currentState);
        Assert.False(Driver.Shown("SelectDepartment"));
    }

    [Fact] // R9: a 401 on worker list, company list and company post signs in again and repeats the request
    public void ExpiredTokenSignsInAgainAndRepeats()
    {
        using var d = SignedIn();
        // With no valid tokens, the next request gets a 401.
        lock (d.Store) d.Store.tokens.Clear();
        F.ChangeState(F.SelectWorkerState);
        d.Until(() => Driver.Get<Dropdown>("SelectWorker/CompanyPickDropdown").options.Count == 4);
        d.Do("pick SelectWorker/CompanyPickDropdown 2");
        d.Until(() => Rows("WorkerList", "NameText") == "Hanako Sato");
        // Two tokens show that the worker and company requests each signed in again; clearing them
        // makes the company post meet a 401 too.
        lock (d.Store) { Assert.Equal(2, d.Store.tokens.Count); d.Store.tokens.Clear(); }
        F.ChangeState(F.AddDepartmentState);
        d.Do("type AddDepartment/CompanyName Painting", "click AddDepartment/SaveButton");
        d.UntilShown("CreateDepartmentFinish");
        lock (d.Store)
        {
            // The post signed in once more and then went through.
            Assert.Single(d.Store.tokens);
            Assert.Contains(d.Store.companies, c => c.name == "Painting");
        }
    }

    [Fact] // R10: open the calendar, move months and years, pick a day -> yyyy-MM-dd
    public void CalendarPicksADateIntoTheField()
    {
        using var d = SignedIn();
        F.ChangeState(F.CreateWorkerState);
        var now = DateTime.Now;
        // The field starts on today's date in yyyy-MM-dd, invariant culture.
        Assert.Equal(now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), Driver.Text("DateOfEntryText"));
        d.Do("click DateOfEntryButton");
        Assert.True(Driver.Shown("DateOfEntryCalendar"));
        // The moves add one month and take away one year, then Day5 picks the 5th.
        d.Do("click NextMonth", "click NextMonth", "click PrevMonth", "click PrevYear", "click PrevYear", "click NextYear", "click Day5");
        // Starts from the 1st so no month shift can overflow a day; e.g. in March 2025 the
        // calendar shows April 2024, so the field reads 2024-04-05.
        var shown = new DateTime(now.Year, now.Month, 1).AddMonths(1).AddYears(-1);
        Assert.Equal(shown.ToString("yyyy-MM", CultureInfo.InvariantCulture) + "-05", Driver.Text("DateOfEntryText"));
        // Picking a day closes the calendar.
        Assert.False(Driver.Shown("DateOfEntryCalendar"));
    }

    [Fact] // rule: 401 re-login failure shows "reconnect error ..." on the screen's error panel
    public void FailedReloginShowsReconnectError()
    {
        using var d = SignedIn();
        // Both clearing tokens and changing the password are needed, so the automatic re-login
        // itself gets a 401.
        lock (d.Store) { d.Store.tokens.Clear(); d.Store.admins[0].password = "changed"; }
        const string expected = "reconnect error 401 :\nInvalid username or password.\n\n";
        F.ChangeState(F.AddDepartmentState);
        d.Do("type AddDepartment/CompanyName Painting", "click AddDepartment/SaveButton");
        d.UntilShown("AddDepartment/Error");
        Assert.Equal(expected, Driver.Text("AddDepartment/Error/ErrorMsgbody"));
        Assert.False(Driver.Shown("AddDepartment/LoadingScreen"));
        // The failed post added nothing to the three default companies.
        lock (d.Store) Assert.Equal(3, d.Store.companies.Count);
        // After a reconnect error, BackToHome goes to Login.
        d.Do("click AddDepartment/Error/BackToHomeButton");
        Assert.Same(F.LoginState, F.currentState);
        F.ChangeState(F.SelectWorkerState);
        // The worker screen shows the same text on its own error panel.
        d.Until(() => Driver.Shown("SelectWorker/Error") && Driver.Text("SelectWorker/Error/ErrorMsgbody") == expected);
        d.Do("click SelectWorker/Error/BackToHomeButton");
        Assert.Same(F.LoginState, F.currentState);
    }

    [Fact] // rule (R4): worker-selection error panel; BackToHome goes Home on FACE-F0010, to Login otherwise
    public void WorkerSelectionErrorPanelGoesHomeOnServerErrorElseLogin()
    {
        using var d = SignedIn();
        // Null entries in the store make the list requests fail on the server, giving FACE-F0010.
        lock (d.Store) { d.Store.workers.Add(null); d.Store.companies.Add(null); }
        F.ChangeState(F.SelectWorkerState);
        d.UntilShown("SelectWorker/Error");
        Assert.StartsWith("Error Code: FACE-F0010\n", Driver.Text("SelectWorker/Error/ErrorMsgbody"));
        // On that server error, BackToHome goes Home, which hands on to the licence screen.
        d.Do("click SelectWorker/Error/BackToHomeButton");
        d.UntilShown("LicenseExpired");
        Assert.Same(F.HomeState, F.previousState);
        // An unreachable port gives a network error, after which BackToHome goes to Login.
        NetworkManager.inst.URL = "http://127.0.0.1:1";
        F.ChangeState(F.SelectWorkerState);
        d.UntilShown("SelectWorker/Error");
        Assert.StartsWith("Error Code: WWW-NETWORKERROR\nUnknown Error.", Driver.Text("SelectWorker/Error/ErrorMsgbody"));
        d.Do("click SelectWorker/Error/BackToHomeButton");
        Assert.Same(F.LoginState, F.currentState);
    }

    [Fact] // rule (R4): the language stored earlier (Japanese, 0) is kept when the scene starts, so the department hint shows it
    public void StoredLanguageIsKeptOnStart()
    {
        // Writes a prefs file with LanguageMode 0 before the Driver starts, so the scene finds it
        // at start.
        string prefs = Path.Combine(Directory.CreateTempSubdirectory("tablet").FullName, "prefs.json");
        File.WriteAllText(prefs, "{\"ints\":{\"LanguageMode\":0}}");
        using var d = new Driver("registration", prefsFile: prefs);
        d.Do("type ID admin", "type Password admin1234", "click LoginButton");
        d.UntilShown("LicenseExpired");
        F.ChangeState(F.SelectWorkerState);
        // One Step lets the dropdown caption update before it is read.
        Host.Step();
        Assert.Equal("登録会社選択..", Driver.Get<Dropdown>("SelectWorker/CompanyPickDropdown").captionText.text);
    }

    [Fact] // rule (R4): a restored department (the dropdown still holding a scene's default options) is listed when the company list comes after the workers
    public void RestoredDepartmentIsListedWhenTheCompanyListComesLast()
    {
        using var d = SignedIn();
        var go = new TaskCompletionSource();
        // The out argument writes the relay's URL straight into NetworkManager.inst.URL, so the
        // scene's requests pass through the relay.
        using var relay = Relay(d, go.Task, out NetworkManager.inst.URL);
        var dropdown = F.SelectWorker.GetComponentInChildren<Dropdown>();
        // Three extra options and a stored index of 2 make the dropdown look like a restored pick
        // before the company list arrives.
        foreach (var o in "ABC") dropdown.options.Add(new Dropdown.OptionData("Option " + o));
        PlayerPrefs.SetInt("CurrentPickedCompanyIdx", 2);
        var log = new StringWriter();
        var stderr = Console.Error;
        // Any out-of-range error the scene logs during the run goes to stderr; capturing it lets
        // the test check for one.
        Console.SetError(log);
        F.ChangeState(F.SelectWorkerState);
        Host.Run(1);
        // Restores stderr before asserting, so a failed check doesn't leave it redirected.
        Console.SetError(stderr);
        Assert.DoesNotContain("OutOfRange", log.ToString());
        // Releases the held company list; the restored pick then lists its workers.
        go.SetResult();
        d.Until(() => Rows("WorkerList", "NameText") == "Hanako Sato", 5);
    }

    [Fact] // rule: CheckFaceIsInBox -- one face only, box centre (half sizes truncated) in x [214.4, 425.6), y [160.8, 319.2) of 640 x 480
    public void OnlyOneFaceCentredInTheMiddleWindowIsDetected()
    {
        using var d = SignedIn();
        F.ChangeState(F.PhotoState);
        // The centre is x + w / 2 with integer halves: 115 + 100 = 215 is inside, 114 + 100 = 214
        // is not; 325 + 100 = 425 is inside, 426 is not; y 61 + 100 = 161 is inside, 160 is not;
        // 319 is inside, 320 is not.
        var cases = new (string faces, bool detected)[]
        {
            (Face(115, 140, 201), true),
            (Face(114, 140, 201), false),
            (Face(325, 140), true),
            (Face(326, 140), false),
            (Face(220, 61), true),
            (Face(220, 60), false),
            (Face(220, 219), true),
            (Face(220, 220), false),
            (Face(220, 140) + "," + Face(0, 0, 100, 100), true),
            (Face(220, 140) + "," + Face(240, 150, 150, 150), false),
        };
        foreach (var (faces, detected) in cases)
        {
            // Each case runs in turn, and the touch button shows exactly when a face is detected.
            d.Do("camera " + d.Picture(1, "[" + faces + "]"));
            d.Until(() => Driver.Shown("TouchScreenButton") == detected, 5);
        }
    }

    [Fact] // rule: CalendarController month lengths, leap February, first weekday offset, year change
    public void CalendarMonthArithmetic()
    {
        using var d = SignedIn();
        F.ChangeState(F.CreateWorkerState);
        var cal = Driver.Get<CalendarController>("CreateWorker/DateOfEntry");
        d.Do("click DateOfEntryButton");
        // Steps the calendar one year at a time until it shows 2024.
        for (int y = DateTime.Now.Year; y != 2024; y += y > 2024 ? -1 : 1) d.Do(y > 2024 ? "click PrevYear" : "click NextYear");
        // Checks the active cells read 1 to n, then returns the year, the index of the first
        // active cell and the day count.
        string Grid()
        {
            var shown = cal._dateItems.Select((g, i) => (g, i)).Where(p => p.g.activeSelf).ToList();
            Assert.Equal(Enumerable.Range(1, shown.Count).Select(n => n.ToString()), shown.Select(p => p.g.GetComponentInChildren<Text>().text));
            return $"{Driver.Text("YearText")} {shown[0].i}+{shown.Count}";
        }
        d.Do("click PickMonth", "click Month2");
        // February 2024 starts on a Thursday, cell 4 of a grid starting on Sunday, and has 29 days
        // in the leap year.
        Assert.Equal("2024 4+29", Grid());
        d.Do("click PickMonth", "click Month6");
        Assert.Equal("2024 6+30", Grid());
        d.Do("click PickMonth", "click Month9");
        // September and December 2024 both start on a Sunday, so their first day is at cell 0.
        Assert.Equal("2024 0+30", Grid());
        d.Do("click PickMonth", "click Month12");
        Assert.Equal("2024 0+31", Grid());
        // NextMonth from December moves to January 2025, which starts on a Wednesday (cell 3).
        d.Do("click NextMonth");
        Assert.Equal("2025 3+31", Grid());
        Assert.Equal("January", Driver.Text("MonthText"));
        d.Do("click NextMonth");
        // February 2025 has 28 days and starts on a Saturday (cell 6).
        Assert.Equal("2025 6+28", Grid());
        d.Do("click NextMonth");
        Assert.Equal("2025 6+31", Grid());
        // Three steps back from March 2025 land on December 2024.
        d.Do("click PrevMonth", "click PrevMonth", "click PrevMonth");
        Assert.Equal("2024 0+31", Grid());
        Assert.Equal("December", Driver.Text("MonthText"));
    }
}
