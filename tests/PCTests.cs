/*
 * Tests for the PC registration scene and one attendance-scene layout. Each test drives a Driver
 * with scripted commands ("type", "click", "key", "pick", "camera"), waits with Until or
 * UntilShown, then checks widgets and the server's Store. The helpers build on one another:
 * SignedIn stops on the photo screen, Captured goes on to a captured face, and ToRegisterInfo
 * jumps to the form and waits for the company list. Reads of d.Store happen under a lock on it,
 * and layout tests step Host by hand, changing screen size or resetting it.
 */
using System;
using System.Linq;
using Alchera;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PCTests
{
    /// <summary>
    /// One face box with a yaw of 40, passed as camera face data so the scene sees a face that is
    /// present but not looking front.
    /// </summary>
    const string Turned = "[{\"x\":220,\"y\":140,\"width\":200,\"height\":200,\"yaw\":40}]";

    /// <summary>
    /// A field counts as refused when its Image's green channel is below 0.99, so any tint that
    /// lowers green reads as marked and plain white does not.
    /// </summary>
    static bool Marked(string field) => Driver.Get<Image>(field).color.g < 0.99f;
    /// <summary>
    /// Name of the selected object, or null when nothing is selected.
    /// </summary>
    static string Focused => EventSystem.current.currentSelectedGameObject?.name;
    /// <summary>
    /// The tests read FaceGuide's fill as capture timer progress, from 0 while no timer runs up
    /// toward 1.
    /// </summary>
    static float Fill => Driver.Get<Image>("FaceGuide").fillAmount;
    /// <summary>
    /// The guide picture's sprite name carries language and state, such as guide-ja-look-front.
    /// </summary>
    static string Guide => Driver.Get<Image>("GuideText").sprite.name;
    /// <summary>
    /// Compares offsetMin and offsetMax as minX, minY, maxX, maxY after rounding to two decimals,
    /// so float noise below 0.005 cannot fail a layout check.
    /// </summary>
    static void Offsets(RectTransform r, float minX, float minY, float maxX, float maxY)
    {
        Assert.Equal(new[] { minX, minY, maxX, maxY }, new[] { r.offsetMin.x, r.offsetMin.y, r.offsetMax.x, r.offsetMax.y }.Select(v => (float)Math.Round(v, 2)));
    }
    static int Workers(Driver d) { lock (d.Store) return d.Store.workers.Count; }

    /// <summary>
    /// Signs in with the admin account and waits for RegisterPhoto, the starting point of the
    /// capture and form tests.
    /// </summary>
    static Driver SignedIn()
    {
        var d = new Driver(Scenes.RegistrationPC);
        d.UntilShown("Login");
        d.Do("type ID admin", "type Password admin1234", "click LoginButton");
        d.UntilShown("RegisterPhoto");
        return d;
    }

    static Driver Captured()
    {
        var d = SignedIn();
        // Feeds a camera picture, then Return starts the capture from RegisterPhoto; waiting for
        // PhotoResult leaves a captured face in the scene.
        d.Do("camera " + d.Picture(3), "key Return");
        d.UntilShown("PhotoResult");
        return d;
    }

    static void ToRegisterInfo(Driver d)
    {
        // Switches state directly, skipping capture, so the form can be reached without a face.
        FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.RegisterInfoState);
        // More than one option means the company list has arrived, since option 0 is the
        // placeholder.
        d.Until(() => Driver.Get<Dropdown>("CompanyName").options.Count > 1);
    }

    // P1: Tab/Shift+Tab/click move the focus round the form; empty or wrong password refused; Return signs in.
    [Fact]
    public void SignInMovesFocusReportsErrorsAndReturnSubmits()
    {
        using var d = new Driver(Scenes.RegistrationPC);
        d.UntilShown("Login");
        // Focus starts on ID; the Tab presses below show the ring ID -> Password -> LoginButton ->
        // ID, and Shift+Tab runs it backward.
        Assert.Equal("ID", Focused);
        d.Do("key Tab");
        Assert.Equal("Password", Focused);
        d.Do("key Tab", "key Tab");
        Assert.Equal("ID", Focused);
        d.Do("key Tab shift");
        Assert.Equal("LoginButton", Focused);
        // Tab moves on from a clicked field as well as from a field reached by keyboard.
        d.Do("click ID", "key Tab");
        Assert.Equal("Password", Focused);

        // Return with an empty password marks only Password and sends nothing.
        d.Do("type ID admin", "key Return");
        Assert.True(Marked("Password"));
        Assert.False(Marked("ID"));
        d.Do("type Password wrong", "key Return");
        // Waits for the server's reply text before checking it, since the refusal arrives
        // asynchronously.
        d.Until(() => Driver.Text("Login/Error") != "");
        Assert.Equal("Login error 401 : Invalid username or password.", Driver.Text("Login/Error"));
        Assert.True(Driver.Shown("Login"));

        d.Do("type Password admin1234", "key Return");
        d.UntilShown("RegisterPhoto");
        Assert.False(Driver.Shown("Login"));
    }

    // P2: looking at the camera for the set time captures the face; a turned head holds the timer, no face resets it.
    [Fact]
    public void CaptureHoldsOnTurnedHeadResetsWithoutFaceAndShowsTheFace()
    {
        using var d = SignedIn();
        // Picture(5, null) gives frames with no face at all.
        string front = d.Picture(5), turned = d.Picture(5, Turned), none = d.Picture(5, null);
        d.Do("camera " + front, "click CaptureButton");
        d.UntilShown("Photo");
        // Lets the timer get partway before the head turns.
        d.Until(() => Fill > 0.3f);
        d.Do("camera " + turned);
        d.Until(() => Guide == "guide-ja-look-front");
        // A held timer keeps the same fill across 20 frames while the head stays turned.
        float held = Fill;
        int frame = Time.frameCount;
        d.Until(() => Time.frameCount > frame + 20);
        Assert.Equal(held, Fill);
        Assert.Equal("guide-ja-look-front", Guide);
        d.Do("camera " + none);
        d.Until(() => Guide == "guide-ja-no-face");
        // Losing the face drops the fill to 0.
        Assert.Equal(0f, Fill);
        d.Do("camera " + front);
        d.Until(() => Fill > 0);
        // After a reset the timer starts again from zero, so its first nonzero fill is below 0.2
        // instead of resuming above 0.3.
        Assert.True(Fill < 0.2f, "timer not reset: " + Fill);
        Assert.False(Driver.Shown("PhotoResult"));
        // The full capture time has to run before PhotoResult shows, hence the longer wait of 10.
        d.UntilShown("PhotoResult", 10);

        // The captured face is 112 pixels wide and has at least one pixel whose r+g+b exceeds 60,
        // so it is not blank.
        var face = (Texture2D)Driver.Get<Image>("PersonImage").material.mainTexture;
        Assert.Equal(112, face.width);
        Assert.Contains(face.GetPixels32(), p => p.r + p.g + p.b > 60);

        // Retake captures again; the rest walks the Back buttons from the form down to Home and
        // back in.
        d.Do("click RetakeButton");
        d.UntilShown("Photo");
        d.UntilShown("PhotoResult", 10);
        d.Do("key Return");
        d.UntilShown("RegisterInfo");
        d.Do("click RegisterInfo/BackButton");
        d.UntilShown("PhotoResult");
        d.Do("click PhotoResult/BackButton");
        d.UntilShown("Home");
        d.Do("click RegisterButton");
        d.UntilShown("RegisterPhoto");
        d.Do("click RegisterPhoto/BackButton");
        d.UntilShown("Home");
    }

    // P3: the form posts the worker with the captured face -> Finish; an invalid field sends nothing; a duplicate shows "already registered".
    [Fact]
    public void RegisterPostsWorkerWithFaceThenRefusesDuplicate()
    {
        using var d = Captured();
        d.Do("click ConfirmButton");
        d.UntilShown("RegisterInfo");
        // Four options are the placeholder plus the store's three default companies.
        d.Until(() => Driver.Get<Dropdown>("CompanyName").options.Count == 4);
        int before = Workers(d);
        // The first Save is refused for the 3-digit phone; the date is the 15th of the current
        // month one year back.
        d.Do("type WorkerName Jiro Tanaka", "pick CompanyName 2", "click DateOfEntryButton", "click PrevYear", "click Day15",
            "type Qualification Crane", "type EmergencyContactNumber 123", "type PaidPerDate 9000", "click SaveButton");
        Assert.True(Marked("EmergencyContactNumber"));
        // No loading screen means the refused form sent nothing.
        Assert.False(Driver.Shown("LoadingScreen"));
        // "9000 yen" is not a number, so PaidPerDate is refused even with a valid phone.
        d.Do("type EmergencyContactNumber 09011112222", "type PaidPerDate 9000 yen", "click SaveButton");
        Assert.True(Marked("PaidPerDate"));
        Assert.False(Driver.Shown("LoadingScreen"));
        d.Do("type PaidPerDate 9000", "click SaveButton");
        d.UntilShown("Finish");
        lock (d.Store)
        {
            Assert.Equal(before + 1, d.Store.workers.Count);
            var w = d.Store.workers.Last();
            // Option 2 maps to the second listed company, whose id is 2 in the default list.
            Assert.Equal(("Jiro Tanaka", 2, "Crane", "09011112222", 9000f), (w.name, w.company_id, w.qualification, w.emergency_contact_number, w.paid_per_date));
            // The stored date is parsed round-trip and turned to local time so its day matches the
            // calendar pick, e.g. in March 2025 the pick gives 2024-03-15.
            var entry = DateTime.Parse(w.date_of_entry, null, System.Globalization.DateTimeStyles.RoundtripKind).ToLocalTime();
            Assert.Equal((DateTime.Now.Year - 1, DateTime.Now.Month, 15), (entry.Year, entry.Month, entry.Day));
            var thumb = Server.Store.Thumbnail(w.face);
            Assert.NotNull(thumb);
            // Skipping every fourth byte (the alpha channel of four-byte pixels) leaves colour
            // bytes whose mean must top 10, so the posted face is not black.
            Assert.True(thumb.Where((b, i) => i % 4 != 3).Average(b => b) > 10, "the posted face is black");
        }

        d.Do("click ContinueButton");
        d.UntilShown("RegisterPhoto");
        // Back on RegisterPhoto, the form is reached again without a new capture.
        ToRegisterInfo(d);
        // The same name in lower case still counts as a duplicate.
        d.Do("type WorkerName jiro tanaka", "pick CompanyName 2", "type EmergencyContactNumber 09011112222", "type PaidPerDate 9000", "click SaveButton");
        d.UntilShown("ExistErrorMsgTitle");
        Assert.True(Driver.Shown("ExistErrorMsgBody"));
        Assert.False(Driver.Shown("ErrorMsgTitle"));
        Assert.False(Driver.Shown("LoadingScreen"));
        // The refused duplicate added no worker.
        Assert.Equal(before + 1, Workers(d));
    }

    // P4: the language toggles load the RegisterClient texts and pick the photo guide pictures.
    [Fact]
    public void LanguageTogglesLoadTextsAndGuidePictures()
    {
        using var d = new Driver(Scenes.RegistrationPC);
        d.UntilShown("Login");
        // Japanese is the starting language.
        Assert.Equal("管理者ログイン", Driver.Text("LoginTitle"));
        d.Do("click EnglishToggle");
        Assert.Equal(("Administrator login", "Password", "Login"), (Driver.Text("LoginTitle"), Driver.Text("PasswordLabel"), Driver.Text("LoginButtonText")));
        d.Do("type ID admin", "type Password admin1234", "key Return");
        d.UntilShown("RegisterPhoto");
        Assert.Equal(("Take a photo of the worker's face", "Capture"), (Driver.Text("RegisterPhotoTitle"), Driver.Text("CaptureButtonText")));
        d.Do("key Return");
        d.UntilShown("Photo");
        // Before any camera command the guide shows the no-face picture, in English after the
        // toggle.
        d.Until(() => Guide == "guide-en-no-face");
        d.Do("camera " + d.Picture(2, Turned));
        d.Until(() => Guide == "guide-en-look-front");
        d.Do("click JapaneseToggle");
        d.Until(() => Guide == "guide-ja-look-front");
        Assert.Equal(("カメラを正面から見てください", "戻る"), (Driver.Text("PhotoTitle"), Driver.Text("Photo/BackButton/BackButtonText")));
        // Choosing Japanese stores LanguageMode 0; -1 would mean nothing was stored.
        Assert.Equal(0, PlayerPrefs.GetInt("LanguageMode", -1));
    }

    // C3: PanelRatioManager keeps 3:4 on the wide PC screen and fills a tall one; DropDownFitter sizes rows and dims the placeholder.
    [Fact]
    public void PanelRatioAndDropDownFitterLayTheScreenOut()
    {
        using var d = SignedIn();
        var panel = Driver.Get<RectTransform>("RegisterPhoto");
        // One Step lets PanelRatioManager apply the layout before offsets are read.
        Host.Step();
        // At 1920 x 1080 a 3:4 panel is 810 wide, leaving (1920 - 810) / 2 = 555 on each side.
        Offsets(panel, 555, 0, -555, 1);
        Host.ScreenWidth = 1080; Host.ScreenHeight = 1920;
        Host.Step();
        // On a 1080 x 1920 screen the panel fills the width, so the side offsets drop to 0.
        Offsets(panel, 0, 0, 1, 1);
        // Restores the wide screen for the form checks that follow.
        Host.ScreenWidth = 1920; Host.ScreenHeight = 1080;

        ToRegisterInfo(d);
        var company = Driver.Get<Transform>("CompanyName");
        var item = (RectTransform)company.Find("CompanyNameTemplate/Viewport/Content/Item");
        Assert.Equal(50f, item.sizeDelta.y);
        // The caption is half transparent while the placeholder is picked and fully opaque once a
        // company is.
        Assert.Equal(0.5f, Driver.Get<Text>("CompanyNameCaption").color.a);
        d.Do("pick CompanyName 1");
        Assert.Equal(1f, Driver.Get<Text>("CompanyNameCaption").color.a);
        Assert.Equal(0.29f, Driver.Get<Text>("CompanyNameCaption").color.b);
    }

    // C3: loginBarWidth keeps the kiosk's login bar clear of the log-mode button, frame by frame.
    [Fact]
    public void LoginBarLeavesRoomForTheLogModeButton()
    {
        using var d = new Driver(Scenes.Attendance);
        d.UntilShown("LoginBar");
        // With the log-mode button at its starting size the bar ends 100 short of the right edge.
        Assert.Equal(-100f, Driver.Get<RectTransform>("LoginBar").offsetMax.x);
        Driver.Get<RectTransform>("LogModeToggle").sizeDelta = new Vector2(120, 40);
        // One Step is enough for the bar to follow the wider button.
        Host.Step();
        Assert.Equal((-120f, 0f), (Driver.Get<RectTransform>("LoginBar").offsetMax.x, Driver.Get<RectTransform>("LoginBar").offsetMax.y));
    }

    // C3: Scroll.RowScroll stacks the rows at the viewport's width, each scaled as the prefab.
    [Fact]
    public void RowScrollStacksScaledRows()
    {
        // Resets Host so this test builds its own objects in an empty scene.
        Host.Reset();
        var viewport = new GameObject("Viewport").AddComponent<RectTransform>();
        viewport.sizeDelta = new Vector2(400, 100);
        var row = new GameObject("Row").AddComponent<RectTransform>();
        row.sizeDelta = new Vector2(200, 40);
        Host.LoadScene();
        // The prefab row is 200 x 40 and the viewport 400 wide, so each row is scaled by 2 to 400
        // x 80 and three rows make 240.
        viewport.gameObject.AddComponent<Scroll>().RowScroll(3, row.gameObject);
        Assert.Equal(240f, viewport.rect.height);
        Assert.Equal(new[] { "0", "1", "2" }, viewport.Cast<Transform>().Select(t => t.name).ToArray());
        var rows = viewport.Cast<Transform>().Select(t => (RectTransform)t).ToArray();
        Assert.All(rows, r => Assert.Equal((400f, 80f), (r.rect.width, r.rect.height)));
        Assert.Equal(new[] { 80f, 80f }, new[] { rows[0].offsetMin.y - rows[1].offsetMin.y, rows[1].offsetMin.y - rows[2].offsetMin.y });
        // The 240-high stack runs from +120 at the top row to -120 at the bottom, each row 80
        // below the one above.
        Assert.Equal((120f, -120f), (rows[0].offsetMax.y, rows[2].offsetMin.y));
        // Resets again so these objects don't carry into later tests.
        Host.Reset();
    }

    // RegisterInfoStatePC field checks: name, company placeholder, phone 10-12 (empty refused on the PC), pay per day.
    [Fact]
    public void RegisterInfoFieldChecksColourRefusedValues()
    {
        using var d = SignedIn();
        ToRegisterInfo(d);
        // Every required field starts marked; Qualification is optional.
        Assert.True(Marked("WorkerName") && Marked("CompanyName") && Marked("EmergencyContactNumber") && Marked("PaidPerDate"));
        Assert.False(Marked("Qualification"));
        d.Do("type WorkerName A", "pick CompanyName 3", "type PaidPerDate 1");
        Assert.False(Marked("WorkerName") || Marked("CompanyName") || Marked("PaidPerDate"));
        // 9 and 13 digits are refused, 10 and 12 accepted, and empty is refused as well.
        foreach (var (phone, refused) in new[] { ("123456789", true), ("1234567890", false), ("123456789012", false), ("1234567890123", true), ("", true) })
        {
            d.Do("type EmergencyContactNumber " + phone);
            Assert.True(refused == Marked("EmergencyContactNumber"), "phone '" + phone + "'");
        }
        // Picking the placeholder again marks CompanyName, and Save sends nothing.
        d.Do("pick CompanyName 0", "click SaveButton");
        Assert.True(Marked("CompanyName"));
        Assert.False(Driver.Shown("LoadingScreen"));
    }

    // RegisterInfoStatePC company dropdown: placeholder at index 0, option k is the k-th listed company's id, rebuilt on each visit.
    [Fact]
    public void CompanyDropdownMapsOptionIndexToListedCompanyId()
    {
        using var d = SignedIn();
        // Zeta is inserted first before the first visit, and Omega is appended after it, so the
        // second visit shows the list is rebuilt.
        lock (d.Store) d.Store.companies.Insert(0, new Server.Company { id = 10, name = "Zeta" });
        ToRegisterInfo(d);
        lock (d.Store) d.Store.companies.Add(new Server.Company { id = 11, name = "Omega" });
        ToRegisterInfo(d);
        var company = Driver.Get<AdvancedDropdown>("CompanyName");
        d.Until(() => company.options.Any(o => o.text == "Omega"));
        Assert.Equal(new[] { "Select Company..", "Zeta", "Building", "Electrical", "Cleaning", "Omega" }, company.options.Select(o => o.text).ToArray());
        // The current pick is the placeholder, which has no company id.
        Assert.Throws<Exception>(() => company.GetValidValue);
        // The Select is lazy; ToArray runs it, setting each index before reading: 1 -> Zeta (10),
        // 2 -> first default (1), 5 -> Omega (11).
        var ids = new[] { 1, 2, 5 }.Select(k => { company.input.value = k; return company.GetValidValue; });
        Assert.Equal(new[] { 10, 1, 11 }, ids.ToArray());
    }

    // RegisterInfoStatePC post errors: generic error panel (reset after "already registered"), network failure, BacktoHome.
    [Fact]
    public void PostErrorsShowTheErrorPanel()
    {
        using var d = Captured();
        ToRegisterInfo(d);
        // These values match a worker already in the store, so the first Save is refused as
        // already registered.
        d.Do("type WorkerName Taro Yamada", "pick CompanyName 1", "type EmergencyContactNumber 09011112222", "type PaidPerDate 100", "click SaveButton");
        d.UntilShown("ExistErrorMsgTitle");
        // Removing company 1 makes the next Save fail with a server error instead.
        lock (d.Store) d.Store.companies.RemoveAll(c => c.id == 1);
        d.Do("click SaveButton");
        d.Until(() => Driver.Shown("ErrorMsgbody") && Driver.Text("ErrorMsgbody") != "");
        Assert.StartsWith("Error Code: FACE-F0006", Driver.Text("ErrorMsgbody"));
        Assert.True(Driver.Shown("ErrorMsgTitle"));
        // The generic error panel hides the already-registered texts left from the previous Save.
        Assert.False(Driver.Shown("ExistErrorMsgTitle") || Driver.Shown("ExistErrorMsgBody") || Driver.Shown("LoadingScreen"));

        // Nothing listens on port 1 of the loopback address, so the post fails at the network
        // level.
        NetworkManager.inst.URL = "http://127.0.0.1:1";
        d.Do("click SaveButton");
        d.Until(() => Driver.Shown("ErrorMsgbody") && Driver.Text("ErrorMsgbody") != "");
        Assert.StartsWith("Error Code: WWW-NETWORKERROR", Driver.Text("ErrorMsgbody"));
        d.Do("click BacktoHomeButton");
        d.UntilShown("Home");
        Assert.False(Driver.Shown("RegisterInfo"));
    }
}
