/*
 * Drives the screen for editing an existing worker's details and face photos, as one state of the
 * FaceSceneBehavior state machine. Setup wires the validators and buttons. Init either resets the
 * form and requests the company list and the worker from NetworkManager, whose callbacks fill the
 * form, or, after a photo retake signalled through PlayerPrefs, loads the new images from
 * TextureToImageData. Save validates the fields, builds a PUT_WorkerInfo from the form plus
 * untouched fields of the loaded worker, and sends it; the reply callback switches state or shows
 * an error panel. Update re-runs validation every frame and moves keyboard focus over
 * selectableUIList.
 */
using System.Collections.Generic;
using Alchera;
using Alchera.FaceLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using System;

public class RegisterInfoState : MonoBehaviour, IStateMachine
{
    [SerializeField]
    private Image ProfileImage;
    [SerializeField]
    private Button RetakeButton;
    [SerializeField]
    private AdvancedInputField WorkerName;
    [SerializeField]
    private AdvancedDropdown CompanyName;
    [SerializeField]
    private GameObject DateOfEntry;
    [SerializeField]
    private AdvancedInputField EmergencyContactNumber;
    [SerializeField]
    private AdvancedInputField Email;
    [SerializeField]
    private Button SaveButton;
    /// <summary>
    /// validColor and errorColor are the two tints the validators in Setup give to the underbars.
    /// </summary>
    [SerializeField]
    private Color validColor = new Color32(0, 0, 0, 255);
    [SerializeField]
    private Color errorColor = new Color32(255, 225, 225, 255);
    [SerializeField]
    private Button CancelButton;
    [SerializeField]
    private Text RetakeButtonText;

    /// <summary>
    /// The underbars are recoloured on every validator call, so their colour always reflects the
    /// most recent check.
    /// </summary>
    [SerializeField]
    private Image WorkerNameUnderbar;
    [SerializeField]
    private Image EmergencyUnderbar;
    [SerializeField]
    private Image EmailUnderbar;

    [Header("Server Error")]
    public GameObject Error;

    [Header("LoadingScreen")]
    public GameObject LoadingScreen;

    public Text ErrorMsgbody;

    [SerializeField]
    private GameObject ErrorMsgTitle;

    [SerializeField]
    private GameObject ExistErrorMsgTitle;

    [SerializeField]
    private GameObject ExistErrorMsgBody;

    [SerializeField]
    private Button BackToHomeButton;
    /// <summary>
    /// Set by the worker reply: true only when the fetched worker has a non-empty face array.
    /// </summary>
    public bool hasFaceImage;
    /// <summary>
    /// True while returning from a retake, which makes FillInfoForms keep the newly captured images
    /// instead of reloading the stored ones. Cancel, Back to Home and a save all reset it.
    /// </summary>
    public bool imageRetaken;

    /// <summary>
    /// Last worker received from the server. It is kept across visits, so the retake path in Init
    /// reuses it without refetching, and a save copies its untouched fields.
    /// </summary>
    private _WorkerWithFace worker;
    /// <summary>
    /// Copies of the bytes last passed to UpdateProfileImage and UpdateMaskImage: raw RGB24 pixels
    /// after a retake, or encoded image data when loaded from the worker.
    /// </summary>
    private byte[] profileImageBytes;
    private byte[] maskImageBytes;
    /// <summary>
    /// Entry i corresponds to dropdown option i + 1, because option 0 is the "Select Company.."
    /// placeholder.
    /// </summary>
    List<_Company> companylist;
    private CalendarController dateOfEntryCal;
    private CalendarController ExpireDateOfHealthCheckCal;
    /// <summary>
    /// Code of the most recent server reply, overwritten by each of the three callbacks.
    /// </summary>
    private string cachedError;
    /// <summary>
    /// Holds the three text inputs, so a single CheckAllValidities call runs all of their
    /// validators.
    /// </summary>
    private InputValidityInspector inputValidityInspector = new InputValidityInspector();
    private string cachedNumber = "";


    void IStateMachine.Setup()
    {
        // gr has to be assigned here, before Update starts calling SetCurrentSelectUI, which
        // raycasts through it.
        gr = GetComponent<GraphicRaycaster>();
        dateOfEntryCal = DateOfEntry.GetComponent<CalendarController>();

        // The name is required: empty text fails and turns its underbar to errorColor.
        WorkerName.checkList.Add(() =>
        {
            if (WorkerName.input.text == "")
            {
                WorkerNameUnderbar.color = errorColor;
                return false;
            }
            else
            {
                WorkerNameUnderbar.color = validColor;
                return true;
            }
        });
        // Each formattingText returns the raw input unchanged.
        WorkerName.formattingText = () =>
        {
            return WorkerName.input.text;
        };

        // The contact number is optional. Empty text passes; otherwise the length must be 10 to 12
        // inclusive, so 9 characters fail and 11 pass. Only the length is checked, not which
        // characters are used.
        EmergencyContactNumber.checkList.Add(() =>
        {
            if (EmergencyContactNumber.input.text.Length != 0)
            {
                if (EmergencyContactNumber.input.text.Length < 10 || EmergencyContactNumber.input.text.Length > 12)
                {
                    EmergencyUnderbar.color = errorColor;
                    return false;
                }
            }
            EmergencyUnderbar.color = validColor;
            return true;
        });
        EmergencyContactNumber.formattingText = () =>
        {
            return EmergencyContactNumber.input.text;
        };
        Email.checkList.Add(() =>
        {
            if ( Email.input.text.Length != 0)
            {
                if(!Email.input.text.Contains("@") || !Email.input.text.Contains("."))
                {
                    EmailUnderbar.color = errorColor;
                    return false;
                }
            }
            EmailUnderbar.color = validColor;
            return true;
        });
        Email.formattingText = () =>
        {
            return Email.input.text;
        };
        inputValidityInspector.advancedInputs.Add(WorkerName);
        inputValidityInspector.advancedInputs.Add(EmergencyContactNumber);
        inputValidityInspector.advancedInputs.Add(Email);

        // The request flag is written before switching to PhotoState. On the way back, Init checks
        // a separate response flag to detect that a retake happened.
        RetakeButton.onClick.AddListener(() =>
        {
            FaceSceneBehavior.inst.SelectWorker.gameObject.SetActive(false);

            PlayerPrefs.SetInt("Request-RegisterInfoState", 1);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.PhotoState);
        });
        CancelButton.onClick.AddListener(() =>
        {
            // Clearing imageRetaken makes the next visit load the worker's stored images rather
            // than keep retaken ones.
            imageRetaken = false;
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectWorkerState);
        }); 
        SaveButton.onClick.AddListener(() =>
        {
            UpdateWorkerInfo();
        });
        BackToHomeButton.onClick.AddListener(() =>
        {
            Debug.Log("RegisterInfoState: BackToHomeButton");
            // Before returning home, this hides the worker-select view and sets the disposeMode of
            // both select states to DisposeMode.All.
            imageRetaken = false;
            ((WorkerSelectState)FaceSceneBehavior.inst.SelectWorkerState).gameObject.SetActive(false);
            ((WorkerSelectState)FaceSceneBehavior.inst.SelectWorkerState).disposeMode = DisposeMode.All;
            ((DepartmentSelectState)FaceSceneBehavior.inst.SelectDepartmentState).disposeMode = DisposeMode.All;
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
        });
        companylist = new List<_Company>();
    }
    void IStateMachine.Init()
    {
        FaceSceneBehavior.inst.SelectWorker.gameObject.SetActive(true);
        print("RegisterInfoState Init Start");

        // The company request goes out before the worker request in the else branch. Both replies
        // arrive later through callbacks that fill the dropdown and the form.
        GetcompanyList();
       
        gameObject.SetActive(true);
        print("RegisterInfoState Init fin");

        var selectedWorker = ((WorkerSelectState)FaceSceneBehavior.inst.SelectWorkerState).selectedWorker;
        // A response flag of 1 means a retake just finished. The flag is reset to 0 so the branch
        // runs once, and the captured images are loaded as raw pixels (mode 1).
        if (PlayerPrefs.GetInt("Response-PhotoState-RegisterInfoState",0) ==1)
        {
            print("IMAGE RETAKEN");
            PlayerPrefs.SetInt("Response-PhotoState-RegisterInfoState", 0);
            imageRetaken = true;
            UpdateProfileImage(TextureToImageData.inst.offMaskFaceImage,1);
            UpdateMaskImage(TextureToImageData.inst.onMaskFaceImage, 1);
            // This refills the text fields and date from the worker kept from the previous visit;
            // imageRetaken makes it leave the new images in place.
            FillInfoForms();
            RetakeButtonText.text = "Retake";
        }
        else
        {
            // The sprite and its texture were made here and nothing else holds them.
            if (ProfileImage.sprite != null) { Destroy(ProfileImage.sprite.texture); Destroy(ProfileImage.sprite); }
            // The form is cleared before the worker reply arrives, so no values from a previously
            // shown worker remain visible.
            ProfileImage.sprite = null;
            WorkerName.input.text = "";
            CompanyName.input.value = 0;
            dateOfEntryCal.Init();
            EmergencyContactNumber.input.text = "";
            Email.input.text = "";

            print("Selected worker id : " + selectedWorker.id);

            // With this flag at 0, the save path encodes the worker's stored face images; it uses
            // the captured pixels only when the flag reads 1.
            PlayerPrefs.SetInt("RegisterInfo-PictureTaken", 0);
            GetWorker(selectedWorker.id);
            RetakeButtonText.text = "Take Photo";
        }
    }

    /// <summary>
    /// Creates a new 112×112 RGB24 texture, replaces the displayed sprite (destroying the old
    /// sprite and its texture), then fills the pixels. Mode 1 treats the bytes as raw RGB24, so
    /// they must hold 112×112×3 = 37,632 bytes. Any other mode decodes PNG or JPG through
    /// LoadImage, which resizes the texture to the size of the encoded image.
    /// </summary>
    public void UpdateProfileImage(byte[] image,int mode)
    {
        Texture2D texture2D = new Texture2D(112, 112, TextureFormat.RGB24, false);
        var rect = new Rect(0, 0, texture2D.width, texture2D.height);
        if (ProfileImage.sprite != null) { Destroy(ProfileImage.sprite.texture); Destroy(ProfileImage.sprite); }
        ProfileImage.sprite = Sprite.Create(texture2D, rect, new Vector2(0.5f, 0.5f));
        if (mode == 1)
        {
            texture2D.LoadRawTextureData(image);
            texture2D.Apply();
        }
        else
        {
            texture2D.LoadImage(image);
            texture2D.Apply();
        }
        // A copy is stored, so later changes to the caller's array do not change what gets saved.
        profileImageBytes = image.Clone() as byte[];
    }
    /// <summary>
    /// Decodes the mask into a temporary texture that is destroyed straight after, then stores a
    /// copy of the bytes for GetMaskImageBytes.
    /// </summary>
    public void UpdateMaskImage(byte[] image, int mode)
    {
        Texture2D texture2D = new Texture2D(112, 112, TextureFormat.RGB24, false);
        if (mode == 1)
        {
            texture2D.LoadRawTextureData(image);
            texture2D.Apply();
        }
        else
        {
            texture2D.LoadImage(image);
            texture2D.Apply();
        }
        Destroy(texture2D);
        maskImageBytes = image.Clone() as byte[];
    }
    /// <summary>
    /// Returns JPEG bytes for upload. When RegisterInfo-PictureTaken is 1 they come from the stored
    /// raw pixels; otherwise they are re-encoded from the worker's stored face, or an empty array
    /// is returned if the worker has none. It also replaces ProfileImage's sprite with one built
    /// over this new texture.
    /// </summary>
    public byte[] GetFaceProfileImageBytes()
    {
        Texture2D texture2D = new Texture2D(112, 112, TextureFormat.RGB24, false);
        var rect = new Rect(0, 0, texture2D.width, texture2D.height);
        if (ProfileImage.sprite != null) { Destroy(ProfileImage.sprite.texture); Destroy(ProfileImage.sprite); }
        ProfileImage.sprite = Sprite.Create(texture2D, rect, new Vector2(0.5f, 0.5f));

        if (PlayerPrefs.GetInt("RegisterInfo-PictureTaken", 0) == 1)
        {
            texture2D.LoadRawTextureData(profileImageBytes);
            texture2D.Apply();
            return texture2D.EncodeToJPG();
        }
        else
        {
            if (worker.face != null && worker.face.Length != 0)
            {
                texture2D.LoadImage(worker.face);
                texture2D.Apply();
                return texture2D.EncodeToJPG();
            }
            else return new byte[0];
        }
    }
    /// <summary>
    /// Makes the same choice as GetFaceProfileImageBytes for the mask: maskImageBytes when the flag
    /// is 1, otherwise worker.face_mask, and an empty array when neither applies.
    /// </summary>
    public byte[] GetMaskImageBytes()
    {
        Texture2D texture2D = new Texture2D(112, 112, TextureFormat.RGB24, false);
        // Destroy takes effect at the end of the frame, after the encoding below.
        Destroy(texture2D);

        if (PlayerPrefs.GetInt("RegisterInfo-PictureTaken", 0) == 1)
        {
            texture2D.LoadRawTextureData(maskImageBytes);
            texture2D.Apply();
            return texture2D.EncodeToJPG();
        }
        else
        {
            if (worker.face_mask != null && worker.face_mask.Length != 0)
            {
                texture2D.LoadImage(worker.face_mask);
                texture2D.Apply();
                return texture2D.EncodeToJPG();
            }
            else return new byte[0];
        }
    }
    
    /// <summary>
    /// Copies the loaded worker into the form. worker must already be set, because every field,
    /// including date_of_entry, is read from it.
    /// </summary>
    public void FillInfoForms()
    {
        if(imageRetaken)
        {
            //DO NOTHING WHEN RETURNING FROM RETAKEN
            // DATA ALREADY LOADED
        }
        else
        {
            print("Update Profile image to legacy");
            if (worker.face == null || worker.face.Length < 1)
            {
                RetakeButtonText.text = "Take Photo";
                ProfileImage.sprite = null;
            }
            else
            {
                RetakeButtonText.text = "Retake";
                UpdateProfileImage(worker.face,0);
                // A worker may have a face but no face_mask.
                if (worker.face_mask != null)
                    UpdateMaskImage(worker.face_mask,0);

            }
        }
            WorkerName.input.text = worker.worker_name;
            EmergencyContactNumber.input.text = worker.emergency_contact_number;
            Email.input.text = worker.email;

            // Selects option i + 1 for the first company whose name equals worker.company_name
            // under string.Compare, which is case- and culture-sensitive. If nothing matches, the
            // dropdown keeps its current value.
            for (int i = 0; i < companylist.Count; i++)
            {
                if (string.Compare(worker.company_name, companylist[i].name) == 0)
                {
                    print("Company name : " + worker.company_name);
                    CompanyName.input.value = i + 1;
                    break;
                }
            }
        // date_of_entry is read by fixed positions, so it must begin in yyyy-MM-dd form:
        // characters 0–3 hold the year, 5–6 the month and 8–9 the day. The DateTime constructor
        // throws for an impossible month or day.
        string year = worker.date_of_entry.Substring(0, 4);
        string month = worker.date_of_entry.Substring(5, 2);
        string date = worker.date_of_entry.Substring(8, 2);
        int year_ = int.Parse(year);
        int month_ = int.Parse(month);
        int date_ = int.Parse(date);
        DateTime dt = new DateTime(year_, month_, date_, 23, 59, 59);

        // The calendar's target text gets the zero-padded yyyy-MM-dd string, which
        // UpdateWorkerInfo later parses back by the same positions.
        dateOfEntryCal.SetMonth(month_);
        dateOfEntryCal._target.text = year + "-" + month + "-" + date;

    }

    public void GetWorker(int workerId)
    {
        Error.SetActive(false);
        NetworkManager.inst.GetWorker(workerId, GetWorkerResponseCallback);
    }
    public void GetcompanyList()
    {
        Error.SetActive(false);
        NetworkManager.inst.GetCompanyList(GetCompanyListResponseCallback);
    }
    /// <summary>
    /// Does nothing while any validator fails or the placeholder company is selected; otherwise it
    /// shows the loading screen and sends the update.
    /// </summary>
    public void UpdateWorkerInfo()
    {
        if (!inputValidityInspector.CheckAllValidities() || CompanyName.input.value == 0)
        {
            print("Invalid Input Detected");
            return;
        }

        imageRetaken = false;
        LoadingScreen.SetActive(true);
        Error.SetActive(false);
        PUT_WorkerInfo info = new PUT_WorkerInfo();
        info.id = worker.id;
        info.name = WorkerName.GetValidText;
        // The -1 undoes the placeholder offset; the placeholder (0) itself is refused above.
        info.company_id = companylist[CompanyName.input.value - 1].id;
        info.email = Email.GetValidText;

        // The calendar text is split by the same fixed positions as in FillInfoForms, and the time
        // is set to 23:59:59 local time.
        string datetime = dateOfEntryCal._target.text;
        int year = int.Parse(datetime.Substring(0, 4));
        int month = int.Parse(datetime.Substring(5, 2));
        int day = int.Parse(datetime.Substring(8, 2));
        DateTime dt = new DateTime(year, month, day, 23, 59, 59);

        TimeZone localZone = TimeZone.CurrentTimeZone;
        // The "hh" and "mm" parts of the offset carry no sign, so the sign is added separately. A
        // +9h zone gives "...T23:59:59+09:00" and a zero offset "+00:00".
        string hr = localZone.GetUtcOffset(dt).ToString("hh");
        string min = localZone.GetUtcOffset(dt).ToString("mm");
        string sign = localZone.GetUtcOffset(dt) >= TimeSpan.Zero ? "+" : "-";
        info.date_of_entry = dt.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hr + ":" + min);
        // Fields this form does not show are copied from the loaded worker, so the PUT resends
        // them unchanged.
        info.expired_health_check = worker.expired_health_check;

        info.emergency_contact_number = EmergencyContactNumber.GetValidText;
        info.qualification = worker.qualification;
        info.paid_per_date = worker.paid_per_date;

        // Both image calls read RegisterInfo-PictureTaken; GetFaceProfileImageBytes also swaps the
        // displayed sprite as a side effect.
        info.face = GetFaceProfileImageBytes();
        info.face_mask = GetMaskImageBytes();

        Error.SetActive(false);
        ErrorMsgbody.text = "";
        // The generic error view is reset here because a "RENVIRIX-W0008" reply hides it in favour
        // of the exists-message panels.
        ErrorMsgTitle.SetActive(true);
        ErrorMsgbody.gameObject.SetActive(true);
        ExistErrorMsgTitle.SetActive(false);
        ExistErrorMsgBody.SetActive(false);

        NetworkManager.inst.PutWorkerInfo(ref info, PutWorkerInfoResponseCallBack);
    }

    void IStateMachine.DetectYESAction(ref Context context, ref FaceData face)
    {
        
    }
    /// <summary>
    /// Only FACE-F0000 stores the worker, fills the form and makes the CanvasGroup interactable.
    /// Every other code shows Error with the code and the server message, and codes not listed also
    /// get an "Unknown Error." line.
    /// </summary>
    private void GetWorkerResponseCallback(ref WorkerResult result)
    {
        string code = cachedError = result.result.code;

        if (code.Equals("FACE-F0000"))
        {
            if (result.worker.face == null || result.worker.face.Length == 0)
            {
                hasFaceImage = false;
            }
            else
            {
                hasFaceImage = true;
                print("GetWorker Return face : " + result.worker.face.Length);
            }
            worker = result.worker;
            FillInfoForms();
            GetComponent<CanvasGroup>().interactable = true;
        }
        else if (code.Equals("FACE-F0002") || code.Equals("FACE-F0009"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
        }
        else if (code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008") || code.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
        }
        else
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + "Unknown Error." + "\n" + result.result.message + "\n\n";
        }
    }

    /// <summary>
    /// On FACE-F0000 the dropdown is rebuilt as the placeholder followed by each company in list
    /// order, which keeps option i + 1 aligned with companylist[i].
    /// </summary>
    private void GetCompanyListResponseCallback(ref GET_CompanyList result)
    {
        string code = cachedError = result.result.code;

        if (code.Equals("FACE-F0000"))
        {
            CompanyName.options.Clear();
            CompanyName.options.Add(new Dropdown.OptionData("Select Company.."));
            companylist.Clear();
            // companylist now refers to the reply's own list object rather than a copy.
            companylist = result.companylist;
            foreach (_Company company in result.companylist)
            {
                CompanyName.options.Add(new Dropdown.OptionData(company.name));
            }
            GetComponent<CanvasGroup>().interactable = true;
        }
        else if (code.Equals("FACE-F0002") || code.Equals("FACE-F0009"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
        }
        else if(code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
        }
        else if(code.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            // For FACE-F0010 only the message text from index 39 onward is shown, with its last
            // character removed.
            string message = "API Server Error : " + result.result.message.Substring(39);
            message = message.Remove(message.Length - 1);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + message + "\n\n";
        }
        else
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + "Unknown Error." + "\n" + result.result.message + "\n\n";
        }
    }

    /// <summary>
    /// Hides the loading screen first, whatever the code. FACE-F0000 moves to UpdateFinishState,
    /// RENVIRIX-W0008 switches to the exists panels, and every other code shows Error with the code
    /// and the message.
    /// </summary>
    private void PutWorkerInfoResponseCallBack(ref Result result)
    {
        LoadingScreen.SetActive(false);
        string code = cachedError = result.result.code;

        if (code.Equals("FACE-F0000"))
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.UpdateFinishState);
        }
        else if (code.Equals("FACE-F0001") || code.Equals("FACE-F0009"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + " \n" + result.result.message + "\n\n";
        }
        else if (code.Equals("FACE-F0004") || code.Equals("FACE-F0005") || code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + " \n" + result.result.message + "\n\n";
        }
        else if(code.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            // Logs the five characters that follow the first '-' in the message.
            print(result.result.message.Split('-')[1].Substring(0, 5));
        }
        else if (code.Equals("RENVIRIX-W0008"))
        {
            Error.SetActive(true);
            ErrorMsgTitle.SetActive(false);
            ErrorMsgbody.gameObject.SetActive(false);
            ExistErrorMsgTitle.SetActive(true);
            ExistErrorMsgBody.SetActive(true);
        }
        else
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + " \n" + result.result.message + "\n\n";
        }
    }

    void IStateMachine.DetectNOAction()
    {
       
    }

    /// <summary>
    /// Runs every frame while this state is active: first focus tracking, then validation, which
    /// keeps the underbar colours current as the user types.
    /// </summary>
    void IStateMachine.Update()
    {
        SetCurrentSelectUI();

        inputValidityInspector.CheckAllValidities();
    }
    /// <summary>
    /// Hides the screen and any error panel. The loaded worker and the image bytes stay in their
    /// fields, so a return from a retake can reuse them.
    /// </summary>
    void IStateMachine.Dispose()
    {
        print("RegisterInfoState Dispose Start");

        gameObject.SetActive(false);
        Error.SetActive(false);
        print("RegisterInfoState Dispose fin");

    }

    #region UIControl

    /// <summary>
    /// The serialized order of this list is the Tab order.
    /// </summary>
    [SerializeField]
    List<Selectable> selectableUIList;
    int currentSelectUIIdx = 0;
    GraphicRaycaster gr;


    /// <summary>
    /// A left click raycasts this canvas and makes the first hit found in selectableUIList the
    /// current index, without selecting it. Tab moves forward and Shift+Tab moves back, wrapping at
    /// both ends, and then selects that element. With 5 entries, Tab at index 4 goes to 0, and
    /// Shift+Tab at index 0 goes to 4.
    /// </summary>
    private void SetCurrentSelectUI()
    {
        if (Input.GetMouseButtonDown(0))
        {
            PointerEventData pointerData = new PointerEventData(null);
            pointerData.position = Input.mousePosition;
            List<RaycastResult> resultList = new List<RaycastResult>();
            gr.Raycast(pointerData, resultList);
            if (resultList.Count > 0)
            {
                foreach (RaycastResult result in resultList)
                {
                    // Hits whose Selectable is not in the list give -1 and are skipped.
                    int idx = selectableUIList.FindIndex(0,
                        x => x == result.gameObject.GetComponent<Selectable>());
                    if (idx >= 0)
                    {
                        currentSelectUIIdx = idx;
                        break;
                    }

                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                currentSelectUIIdx--;
                if (currentSelectUIIdx < 0)
                {
                    currentSelectUIIdx = selectableUIList.Count - 1;
                }
            }
            else
            {
                currentSelectUIIdx++;
                if (currentSelectUIIdx >= selectableUIList.Count)
                {
                    currentSelectUIIdx = 0;
                }
            }
            selectableUIList[currentSelectUIIdx].Select();
        }
    }

    #endregion
}
