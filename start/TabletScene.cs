/*
 * Builds the tablet registration scene in code and returns the scene behaviour's GameObject. Build
 * hands the start settings on first, then creates the scene behaviour, a prefab holder and the two
 * row prefabs, then a canvas with a background image and one panel per state. Each control is
 * passed with Set to the panel's state component, keyed by a member name given as a string. Text
 * components that SelectLanguage rewords are collected per panel in a dictionary and handed over
 * near the end, and last every panel's CanvasGroup goes to the scene behaviour. WorkerForm,
 * ScrollList, WorkerRow and DepartmentRow build the parts that several panels share.
 */
using System.Collections.Generic;
using Alchera;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// The tablet registration scene (FaceSceneBehavior): seventeen panels from Login to UpdateFinish,
/// the worker and department lists with their row prefabs, the calendars, and SelectLanguage.
/// </summary>
static class TabletScene
{
    /// <summary>
    /// Steps depend on their order: the row prefabs must exist before the lists that take them, and
    /// every texts key must be filled before the SelectLanguage loop reads it.
    /// </summary>
    public static GameObject Build(StartSettings settings)
    {
        // Runs before any panel or scene component is made, so the server addresses in the
        // settings are handed on first.
        Scenes.Network(settings);
        var scene = Scenes.FaceScene<FaceSceneBehavior>();
        // The prefab holder comes before the rows because both rows are parented to it. The
        // calendars of WorkerForm also take it.
        var prefabs = Scenes.Prefabs();
        // Built once and shared: the SelectWorker and SearchWorker lists are both given this same
        // worker row.
        var workerRow = WorkerRow(prefabs);
        var departmentRow = DepartmentRow(prefabs);

        var canvas = Scenes.Canvas();
        // Created before any panel, so it is the canvas's earlier child and sits behind the panels
        // in Unity UI's draw order. The same Image goes to the scene behaviour as BG and, through
        // its GameObject, to Photo as ScreenBackground.
        var background = Image("Background", canvas, Sprite("background"));
        // Every panel below is parented to this transform.
        var c = canvas.transform;
        // Keys are SelectLanguage's member names. Each value is one panel's Text components; the
        // loop near the end looks up all nine keys, and a key that was never filled would throw
        // KeyNotFoundException there.
        var texts = new Dictionary<string, Text[]>();

        // ---- Login ----
        var login = Panel<LoginState>("Login", c);
        // Each panel's GameObject is the parent of its own controls. The short local (lp, hp, swp
        // and so on) is used for Text, Button and the other helpers.
        var lp = login.gameObject;
        var loginTitle = Text("LoginTitle", lp, "Administrator login");
        var idLabel = Text("IDLabel", lp, "ID");
        var id = Input("ID", lp);
        var pwLabel = Text("PasswordLabel", lp, "Password");
        var pw = Input("Password", lp);
        var loginButton = Button("LoginButton", lp, "Login");
        Set(login, "LoginButton", loginButton);
        Set(login, "ID", id);
        Set(login, "Password", pw);
        // The error text starts empty. It is not in LoginText, so SelectLanguage does not reword
        // it.
        Set(login, "Error", Text("Error", lp, ""));
        // Label gives the Text inside a button, so the button captions are reworded along with the
        // panel's plain texts.
        texts["LoginText"] = new[] { loginTitle, idLabel, pwLabel, Label(loginButton) };

        // ---- Home ----
        var home = Panel<HomeState>("Home", c);
        var hp = home.gameObject;
        var homeTitle = Text("HomeTitle", hp, "Worker registration");
        var homeRegister = Button("RegisterButton", hp, "Register");
        var homeLogout = Button("LogoutButton", hp, "Logout");
        var homeQuit = Button("QuitButton", hp, "Quit");
        Set(home, "RegisterButton", homeRegister);
        Set(home, "LogoutButton", homeLogout);
        Set(home, "QuitButton", homeQuit);
        texts["HomeText"] = new[] { homeTitle, Label(homeRegister), Label(homeLogout), Label(homeQuit) };

        // ---- LicenseExpired (inactive in the scene; the scene behaviour leaves it as it is) ----
        var licence = Panel<LicenseExpiredState>("LicenseExpired", c, false);
        // The title below goes to no state member and no texts entry; it is only shown.
        var xp = licence.gameObject;
        Text("LicenseExpiredTitle", xp, "The licence could not be activated");
        Set(licence, "messageText", Text("messageText", xp, ""));
        Set(licence, "codeText", Text("codeText", xp, ""));
        Set(licence, "CloseAppBtn", Button("CloseAppBtn", xp, "Close"));

        // ---- SelectWorker ----
        var selectWorker = Panel<WorkerSelectState>("SelectWorker", c);
        var swp = selectWorker.gameObject;
        var swTitle = Text("SelectWorkerTitle", swp, "Select a worker");
        var swLogout = Button("LogoutButton", swp, "Logout");
        var swCreate = Button("CreateWorkerButton", swp, "New worker");
        var swDropdown = Dropdown("CompanyPickDropdown", swp);
        var swSearch = Input("NameSearchInputField", swp);
        var swBack = Button("BackButton", swp, "Back");
        var swEdit = Button("EditInfoButton", swp, "Edit");
        var swNext = Button("NextButton", swp, "Next");
        Set(selectWorker, "LogoutButton", swLogout);
        Set(selectWorker, "CreateWorkerButton", swCreate);
        Set(selectWorker, "CompanyPickDropdown", swDropdown);
        Set(selectWorker, "NameSearchInputField", swSearch);
        Set(selectWorker, "BackButton", swBack);
        Set(selectWorker, "NextButton", swNext);
        Set(selectWorker, "NextButtonText", Label(swNext));
        Set(selectWorker, "EditInfoButton", swEdit);
        // Relies on the dropdown having a child named CompanyPickDropdownCaption. If it has none,
        // Find returns null and GetComponent throws here.
        Set(selectWorker, "CompanyPickDropdownHint", swDropdown.transform.Find("CompanyPickDropdownCaption").GetComponent<Text>());
        Set(selectWorker, "Circle1", Image("Circle1", swp, Sprite("circle")));
        Set(selectWorker, "Circle2", Image("Circle2", swp, Sprite("circle")));
        Set(selectWorker, "Arrow1", Image("Arrow1", swp, Sprite("arrow")));
        // The "Worker" prefix gives WorkerScroll, WorkerViewport, WorkerContent and WorkerList,
        // and sets the panel's creator and CompanyScrollRect members.
        ScrollList<WorkerListCreator>(selectWorker, "Worker", workerRow);
        ErrorBox(selectWorker, swp, "BackToHomeButton");
        // The dropdown and the search field make no Text here, so only the title and the button
        // captions are reworded for this panel.
        texts["WorkerSelectText"] = new[] { swTitle, Label(swCreate), Label(swEdit), Label(swNext), Label(swBack), Label(swLogout) };

        // ---- SearchWorker (nothing opens it) ----
        var searchWorker = Panel<SearchWorkerState>("SearchWorker", c);
        var srp = searchWorker.gameObject;
        Text("SearchWorkerTitle", srp, "Search a worker");
        var srDropdown = Dropdown("CompanyPickDropdown", srp);
        var srModify = Button("ModifyButton", srp, "Modify");
        Set(searchWorker, "LogoutButton", Button("LogoutButton", srp, "Logout"));
        Set(searchWorker, "CompanyPickDropdown", srDropdown);
        Set(searchWorker, "NameSearchInputField", Input("NameSearchInputField", srp));
        Set(searchWorker, "BackButton", Button("BackButton", srp, "Back"));
        Set(searchWorker, "ModifyButton", srModify);
        Set(searchWorker, "NextButtonText", Label(srModify));
        Set(searchWorker, "CompanyPickDropdownHint", srDropdown.transform.Find("CompanyPickDropdownCaption").GetComponent<Text>());
        // Same row prefab as SelectWorker. The "SearchWorker" prefix keeps its scroll objects'
        // names apart from the Worker list's.
        ScrollList<WorkerListCreator>(searchWorker, "SearchWorker", workerRow);
        ErrorBox(searchWorker, srp, "BackToHomeButton");

        // ---- SelectDepartment ----
        var selectDepartment = Panel<DepartmentSelectState>("SelectDepartment", c);
        var sdp = selectDepartment.gameObject;
        Text("SelectDepartmentTitle", sdp, "Select a department");
        var sdNext = Button("NextButton", sdp, "Next");
        Set(selectDepartment, "LogoutButton", Button("LogoutButton", sdp, "Logout"));
        Set(selectDepartment, "AddDepartmentButton", Button("AddDepartmentButton", sdp, "Add department"));
        Set(selectDepartment, "NameSearchInputField", Input("NameSearchInputField", sdp));
        Set(selectDepartment, "BackButton", Button("BackButton", sdp, "Back"));
        Set(selectDepartment, "NextButton", sdNext);
        Set(selectDepartment, "NextButtonText", Label(sdNext));
        Set(selectDepartment, "Arrow1", Image("Arrow1", sdp, Sprite("arrow")));
        // The department list gets its own creator type and row prefab, with the same scroll
        // structure as the worker lists.
        ScrollList<DepartmentListCreator>(selectDepartment, "Department", departmentRow);
        ErrorBox(selectDepartment, sdp, "BackToHomeButton");

        // ---- AddDepartment ----
        var addDepartment = Panel<AddDepartmentState>("AddDepartment", c);
        var adp = addDepartment.gameObject;
        Text("AddDepartmentTitle", adp, "Add a department");
        Text("CompanyNameLabel", adp, "Department name");
        var adName = Input("CompanyName", adp);
        var adSave = Button("SaveButton", adp, "Save");
        Set(addDepartment, "CompanyName", adName);
        Set(addDepartment, "SaveButton", adSave);
        Set(addDepartment, "CancelButton", Button("CancelButton", adp, "Cancel"));
        Set(addDepartment, "CompanyNameUnderbar", Image("CompanyNameUnderbar", adp, Sprite("underbar")));
        // The tab order here is the name field, then the save button. The input goes through Sel,
        // while the Button, already a Selectable, is passed as it is.
        Set(addDepartment, "selectableUIList", Tabs(Sel(adName), adSave));
        ErrorBox(addDepartment, adp, "BackToHomeButton");
        LoadingScreen(addDepartment, adp);

        // ---- CreateDepartmentFinish ----
        var departmentFinish = Panel<CreateDepartmentFinishState>("CreateDepartmentFinish", c);
        var dfp = departmentFinish.gameObject;
        Text("CreateDepartmentFinishTitle", dfp, "The department was added");
        Set(departmentFinish, "LogoutButton", Button("LogoutButton", dfp, "Logout"));
        Set(departmentFinish, "ContinueButton", Button("ContinueButton", dfp, "Continue"));

        // ---- CreateWorker ----
        var createWorker = Panel<CreateWorkerState>("CreateWorker", c);
        var cwp = createWorker.gameObject;
        Text("CreateWorkerTitle", cwp, "New worker");
        Set(createWorker, "ProfileImage", Image("ProfileImage", cwp));
        // The form labels are discarded with out _, so CreateWorker's labels are in no texts
        // entry, unlike RegisterInfo's, which go into RegisterInfoText.
        var cw = WorkerForm(createWorker, cwp, prefabs, out _);
        Set(createWorker, "TakePhotoButton", Button("TakePhotoButton", cwp, "Take photo"));
        Set(createWorker, "ContinueButton", Button("ContinueButton", cwp, "Continue"));
        Set(createWorker, "BackButton", Button("BackButton", cwp, "Back"));
        Set(createWorker, "selectableUIList", cw);
        // CreateWorker, CheckWorkerInfo and RegisterInfo pass title and exists as true; the other
        // panels' error boxes keep the defaults.
        ErrorBox(createWorker, cwp, "BackToHomeButton", title: true, exists: true);
        LoadingScreen(createWorker, cwp);

        // ---- Photo ----
        var photo = Panel<PhotoState>("Photo", c);
        var php = photo.gameObject;
        var photoBack = Button("BackButton", php, "Back");
        Set(photo, "BackButton", photoBack);
        Set(photo, "step1Image", Image("Step1Image", php, Sprite("step-1")));
        Set(photo, "step2Image", Image("Step2Image", php, Sprite("step-2")));
        Set(photo, "offMaskGuideImage", Image("OffMaskGuideImage", php, Sprite("guide-take-off-mask")));
        Set(photo, "wearMaskGuideImage", Image("WearMaskGuideImage", php, Sprite("guide-wear-mask")));
        Set(photo, "lookFrontGuideImage", Image("LookFrontGuideImage", php, Sprite("guide-look-front")));
        Set(photo, "faceGuideImage", Image("FaceGuideImage", php, Sprite("face-outline")));
        Set(photo, "MaskFaceGuideImage", Image("MaskFaceGuideImage", php, Sprite("masked-face-outline")));
        Set(photo, "comment1Image", Image("Comment1Image", php, Sprite("comment-face-without-mask")));
        Set(photo, "comment2Image", Image("Comment2Image", php, Sprite("comment-face-with-mask")));
        Set(photo, "touchScreenBtn", Button("TouchScreenButton", php, "Touch the screen to start"));
        // countImages[i] shows while i+1 seconds (rounded up) are left.
        Set(photo, "countImages", new[] { Image("Count1", php, Sprite("count-1")), Image("Count2", php, Sprite("count-2")), Image("Count3", php, Sprite("count-3")) });
        // The example images, the capture result and the retake and confirm buttons are made under
        // this child. They sit together under the one object the state receives as confirmScene.
        var confirmScene = Ui("ConfirmScene", php);
        Set(photo, "confirmScene", confirmScene);
        Set(photo, "offMaskExampleImage", Image("OffMaskExampleImage", confirmScene, Sprite("example-without-mask")));
        Set(photo, "onMaskExampleImage", Image("OnMaskExampleImage", confirmScene, Sprite("example-with-mask")));
        // A RawImage shows a Texture rather than a Sprite, so the capture result needs no sprite.
        Set(photo, "captureResultImage", Ui("CaptureResultImage", confirmScene).AddComponent<RawImage>());
        var photoRetake = Button("RetakeButton", confirmScene, "Retake");
        var photoConfirm = Button("ConfirmButton", confirmScene, "Confirm");
        Set(photo, "retakeBtn", photoRetake);
        Set(photo, "confirmBtn", photoConfirm);
        Set(photo, "mouthOcclusionThreshold", 0.7f);
        Set(photo, "ScreenBackground", background.gameObject);
        // Only the three button captions of Photo are reworded. Its guide, step and count images
        // carry no text.
        texts["PhotoText"] = new[] { Label(photoBack), Label(photoRetake), Label(photoConfirm) };

        // ---- CheckWorkerInfo ----
        var check = Panel<CheckWorkerInfoState>("CheckWorkerInfo", c);
        var cip = check.gameObject;
        var checkTitle = Text("CheckWorkerInfoTitle", cip, "Check the worker's information");
        Set(check, "ProfileImage", Image("ProfileImage", cip));
        var checkRetake = Button("RetakeButton", cip, "Retake");
        var checkBack = Button("BackButton", cip, "Back");
        var checkRegister = Button("RegisterButton", cip, "Register");
        Set(check, "RetakeButton", checkRetake);
        var checkLabels = new List<Text> { checkTitle };
        // Each pair is a state member and a caption. For example, "EmergencyContactText" gives the
        // label object "EmergencyContactLabel" captioned "Emergency contact", plus an empty value
        // Text set on the member EmergencyContactText.
        foreach (var (field, label) in new[] { ("NameText", "Name"), ("CompanyText", "Company"), ("EmergencyContactText", "Emergency contact"),
                                                ("EmailText", "Email"), ("DateOfEntryText", "Date of entry") })
        {
            // Replace changes every "Text" in the name. Each of the five names holds it once, at
            // the end.
            checkLabels.Add(Text(field.Replace("Text", "Label"), cip, label));
            Set(check, field, Text(field, cip, ""));
        }
        Set(check, "BackButton", checkBack);
        Set(check, "RegisterButton", checkRegister);
        Set(check, "LogoutButton", Button("LogoutButton", cip, "Logout"));
        ErrorBox(check, cip, "BackToHomeButton", title: true, exists: true);
        LoadingScreen(check, cip);
        // Final order of CheckWorkerInfoText: the title, the five labels in loop order, then the
        // Register, Back and Retake captions.
        checkLabels.AddRange(new[] { Label(checkRegister), Label(checkBack), Label(checkRetake) });
        texts["CheckWorkerInfoText"] = checkLabels.ToArray();

        // ---- RegisterInfo ----
        var info = Panel<RegisterInfoState>("RegisterInfo", c);
        var rip = info.gameObject;
        var infoTitle = Text("RegisterInfoTitle", rip, "Edit the worker's information");
        Set(info, "ProfileImage", Image("ProfileImage", rip));
        // The object and member are RetakeButton, but the caption is "Take Photo". Its caption
        // Text also goes to the state as RetakeButtonText.
        var infoRetake = Button("RetakeButton", rip, "Take Photo");
        Set(info, "RetakeButton", infoRetake);
        Set(info, "RetakeButtonText", Label(infoRetake));
        // infoLabels comes back as name, department, date of entry, emergency contact and email,
        // in the order WorkerForm makes them.
        var ri = WorkerForm(info, rip, prefabs, out var infoLabels);
        var infoSave = Button("SaveButton", rip, "Save");
        var infoCancel = Button("CancelButton", rip, "Cancel");
        Set(info, "SaveButton", infoSave);
        Set(info, "CancelButton", infoCancel);
        Set(info, "selectableUIList", ri);
        ErrorBox(info, rip, "BackToHomeButton", title: true, exists: true);
        LoadingScreen(info, rip);
        // RegisterInfoText is the title, then the five form labels, then the Save and Cancel
        // captions.
        var infoTexts = new List<Text> { infoTitle };
        infoTexts.AddRange(infoLabels);
        infoTexts.AddRange(new[] { Label(infoSave), Label(infoCancel) });
        texts["RegisterInfoText"] = infoTexts.ToArray();

        // ---- RegisterPhoto (nothing opens it) ----
        var registerPhoto = Panel<RegisterPhotoState>("RegisterPhoto", c);
        var rpp = registerPhoto.gameObject;
        var rpTitle = Text("RegisterPhotoTitle", rpp, "Take a photo of the worker's face");
        var rpCapture = Button("CaptureButton", rpp, "Capture");
        var rpBack = Button("BackButton", rpp, "Back");
        Set(registerPhoto, "CaptureButton", rpCapture);
        Set(registerPhoto, "BackButton", rpBack);
        texts["RegisterPhotoText"] = new[] { rpTitle, Label(rpCapture), Label(rpBack) };

        // ---- PhotoResult (the PC scene's state; never entered here) ----
        var photoResult = Panel<PhotoResultStatePC>("PhotoResult", c);
        // Scenes.PhotoResult fills this panel for the PC state and returns the Texts that become
        // PhotoResultText.
        texts["PhotoResultText"] = Scenes.PhotoResult(photoResult, photoResult.gameObject);

        // ---- Finish, CreateFinish, UpdateFinish ----
        var finish = Panel<FinishState>("Finish", c);
        var fp = finish.gameObject;
        var finishTitle = Text("FinishTitle", fp, "Registration complete");
        var finishContinue = Button("ContinueButton", fp, "Continue");
        var finishHome = Button("HomeButton", fp, "Home");
        var finishLogout = Button("LogoutButton", fp, "Logout");
        Set(finish, "LogoutButton", finishLogout);
        Set(finish, "ContinueButton", finishContinue);
        Set(finish, "HomeButton", finishHome);
        texts["FinishText"] = new[] { finishTitle, Label(finishContinue), Label(finishHome), Label(finishLogout) };

        // CreateFinish and UpdateFinish add no texts entry, so SelectLanguage leaves their
        // captions as they are built.
        var createFinish = Panel<CreateFinishState>("CreateFinish", c);
        var cfp = createFinish.gameObject;
        Text("CreateFinishTitle", cfp, "The worker was registered");
        Set(createFinish, "LogoutButton", Button("LogoutButton", cfp, "Logout"));
        Set(createFinish, "ContinueButton", Button("ContinueButton", cfp, "Continue"));

        var updateFinish = Panel<UpdateFinishState>("UpdateFinish", c);
        var ufp = updateFinish.gameObject;
        Text("UpdateFinishTitle", ufp, "The worker was updated");
        Set(updateFinish, "LogoutButton", Button("LogoutButton", ufp, "Logout"));
        Set(updateFinish, "ContinueButton", Button("ContinueButton", ufp, "Continue"));
        Set(updateFinish, "HomeButton", Button("HomeButton", ufp, "Home"));

        // ---- SelectLanguage: the panels' fixed texts (its loader is never called in this scene) ----
        var language = new GameObject("SelectLanguage").AddComponent<SelectLanguage>();
        // Each of these nine keys was filled above, and each becomes the SelectLanguage member of
        // the same name.
        foreach (var field in new[] { "LoginText", "HomeText", "RegisterPhotoText", "PhotoText", "PhotoResultText",
                                      "RegisterInfoText", "FinishText", "WorkerSelectText", "CheckWorkerInfoText" })
            Set(language, field, texts[field]);

        // ---- the scene behaviour ----
        Set(scene, "BG", background);
        Set(scene, "detectRatio", 0.33f);
        // Each panel reaches the scene behaviour as its CanvasGroup through Group. All seventeen
        // panels built above are handed over, including the inactive LicenseExpired one.
        Set(scene, "Finish", Group(finish));
        Set(scene, "UpdateFinish", Group(updateFinish));
        Set(scene, "CreateFinish", Group(createFinish));
        Set(scene, "RegisterInfo", Group(info));
        Set(scene, "CreateWorker", Group(createWorker));
        Set(scene, "Photo", Group(photo));
        Set(scene, "PhotoResult", Group(photoResult));
        Set(scene, "RegisterPhoto", Group(registerPhoto));
        Set(scene, "Home", Group(home));
        Set(scene, "Login", Group(login));
        Set(scene, "LicenseExpired", Group(licence));
        Set(scene, "SelectWorker", Group(selectWorker));
        Set(scene, "CheckWorkerInfo", Group(check));
        Set(scene, "SearchWorker", Group(searchWorker));
        Set(scene, "AddDepartment", Group(addDepartment));
        Set(scene, "SelectDepartment", Group(selectDepartment));
        Set(scene, "CreateDepartmentFinish", Group(departmentFinish));
        return scene.gameObject;
    }

    /// <summary>
    /// GetComponent returns null when the panel has no CanvasGroup, and that null is what the scene
    /// member would receive.
    /// </summary>
    static CanvasGroup Group(Component panel) => panel.GetComponent<CanvasGroup>();

    /// <summary>
    /// The worker form of CreateWorker and RegisterInfo: name, department, entry date (calendar),
    /// phone and email with the underbars their checks colour. Returns the tab order and the labels.
    /// </summary>
    static List<Selectable> WorkerForm(MonoBehaviour state, GameObject p, GameObject prefabs, out Text[] labels)
    {
        // Each label is made just before its control. The three underbars go straight to the
        // state, while the controls are set in one block below.
        var nameLabel = Text("WorkerNameLabel", p, "Name");
        var name = Input("WorkerName", p);
        Set(state, "WorkerNameUnderbar", Image("WorkerNameUnderbar", p, Sprite("underbar")));
        var companyLabel = Text("CompanyNameLabel", p, "Department");
        var company = Dropdown("CompanyName", p);
        var entryLabel = Text("DateOfEntryLabel", p, "Date of entry");
        // Takes the prefab holder like the row builders. The state receives the calendar's
        // GameObject as DateOfEntry, not the component.
        var entry = Calendar("DateOfEntry", p, prefabs);
        var phoneLabel = Text("EmergencyContactNumberLabel", p, "Emergency contact");
        var phone = Input("EmergencyContactNumber", p);
        Set(state, "EmergencyUnderbar", Image("EmergencyUnderbar", p, Sprite("underbar")));
        var emailLabel = Text("EmailLabel", p, "Email");
        var email = Input("Email", p);
        Set(state, "EmailUnderbar", Image("EmailUnderbar", p, Sprite("underbar")));
        Set(state, "WorkerName", name);
        Set(state, "CompanyName", company);
        Set(state, "DateOfEntry", entry.gameObject);
        Set(state, "EmergencyContactNumber", phone);
        Set(state, "Email", email);
        // The labels come out in the same order as the fields on screen: name, department, date of
        // entry, emergency contact, email.
        labels = new[] { nameLabel, companyLabel, entryLabel, phoneLabel, emailLabel };
        // Tab order is name, department, phone, then email. The calendar is not in the list, so
        // tabbing skips the entry date.
        return Tabs(Sel(name), Sel(company), Sel(phone), Sel(email));
    }

    /// <summary>
    /// A scrolling list: PREFIX+"Scroll" (ScrollRect) / Viewport / Content / PREFIX+"List" (the spawn
    /// point, holding only rows) and the list creator with its row prefab.
    /// </summary>
    static void ScrollList<T>(MonoBehaviour state, string prefix, GameObject row) where T : MonoBehaviour
    {
        // Each part is parented to the one before it: the scroll under the panel, then the
        // viewport, the content and finally the spawn point.
        var scroll = Ui(prefix + "Scroll", state.gameObject);
        var scrollRect = scroll.AddComponent<ScrollRect>();
        var viewport = Ui(prefix + "Viewport", scroll);
        var content = Ui(prefix + "Content", viewport);
        var spawn = Ui(prefix + "List", content);
        // The creator goes on the scroll object, not on the panel. The state reaches it only
        // through the creator member set below.
        var creator = scroll.AddComponent<T>();
        Set(creator, "SpawnPoint", spawn.transform);
        Set(creator, "item", row);
        Set(creator, "content", Rect(content));
        // The creator receives its row prefab as item, the spawn point's transform, the content's
        // Rect and this item count.
        Set(creator, "numberOfItems", 3);
        // A state has one creator and one CompanyScrollRect member, so calling ScrollList twice
        // for the same state leaves the second list in both.
        Set(state, "creator", creator);
        // The member is named CompanyScrollRect even for the worker lists.
        Set(state, "CompanyScrollRect", scrollRect);
    }

    /// <summary>The worker row prefab: the row is the button that selects it, named WorkerRowN by its number.</summary>
    static GameObject WorkerRow(GameObject prefabs)
    {
        // Parented to the prefab holder. The list creators receive this object as their item.
        var row = Ui("WorkerRow", prefabs);
        var background = row.AddComponent<Image>();
        var button = row.AddComponent<Button>();
        var item = row.AddComponent<WorkerItemPrefab>();
        // Every text starts empty. NoText is also the source that NameFromText reads for the row's
        // name.
        item.NoText = Text("NoText", row, "");
        item.CompanyNameText = Text("CompanyNameText", row, "");
        item.NameText = Text("NameText", row, "");
        item.EmergencyContactNumberText = Text("EmergencyContactNumberText", row, "");
        item.EmailText = Text("EmailText", row, "");
        item.BackgroundImage = background;
        item.BackgroundButton = button;
        // With prefix "WorkerRow" and NoText as its source, the row is named WorkerRowN, as the
        // summary above says.
        var namer = row.AddComponent<NameFromText>();
        namer.prefix = "WorkerRow";
        namer.source = item.NoText;
        return row;
    }

    /// <summary>The department row prefab, named DepartmentRowN by its number.</summary>
    static GameObject DepartmentRow(GameObject prefabs)
    {
        // Built like WorkerRow, but with only the number and the department name. It is named
        // DepartmentRowN by NameFromText from NoText.
        var row = Ui("DepartmentRow", prefabs);
        var background = row.AddComponent<Image>();
        var button = row.AddComponent<Button>();
        var item = row.AddComponent<DepartmentItemPrefab>();
        item.NoText = Text("NoText", row, "");
        item.CompanyNameText = Text("CompanyNameText", row, "");
        item.BackgroundImage = background;
        item.BackgroundButton = button;
        var namer = row.AddComponent<NameFromText>();
        namer.prefix = "DepartmentRow";
        namer.source = item.NoText;
        return row;
    }
}
