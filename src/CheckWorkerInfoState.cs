/*
 * Confirms a worker's details before sending them to the server, either updating an existing
 * worker chosen on the select screen (PUT) or creating one entered on the create screen (POST).
 * The source is chosen by PlayerPrefs integer flags that other states set before switching here;
 * they are read in Init and in the button handlers and cleared here once used. Init fills the text
 * fields, rewires every button, and picks the profile picture from the photo buffers on
 * TextureToImageData or from CreateWorkerState's texture. Register sends either
 * PostWorkerFromCreateWorkerState or PutWorkerInfo. Their callbacks hide the loading screen, cache
 * the code, and either move to a finish state or fill the error panel.
 */
using Alchera;
using Alchera.FaceLib;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;


public class CheckWorkerInfoState : MonoBehaviour, IStateMachine
{
    [SerializeField] private Image ProfileImage;
    [SerializeField] private Button RetakeButton;
    [SerializeField] private Text NameText;
    [SerializeField] private Text CompanyText;
    [SerializeField] private Text EmergencyContactText;
    [SerializeField] private Text EmailText;
    [SerializeField] private Text DateOfEntryText;
    [SerializeField] private Button BackButton;
    [SerializeField] private Button RegisterButton;
    [SerializeField] private Button LogoutButton;

    //페이스 보내는 변수
    _Worker worker;
    /// <summary>
    /// Form taken from CreateWorkerState in Init; its face bytes are filled just before the POST.
    /// </summary>
    public POST_WorkerInfo postWorkerForm;
    /// <summary>
    /// Raw 112×112 RGB24 pixels copied in SetProfileImage or BuildProfileImage;
    /// GetProfileImageBytes encodes them to JPEG.
    /// </summary>
    public byte[] profileImageBytes;
    /// <summary>
    /// Copy of the masked-face bytes, set by SetMaskImage or BuildMaskImage.
    /// </summary>
    public byte[] maskImageBytes;


    [Header("LoadingScreen")]
    public GameObject LoadingScreen;
    [Header("Server Error")]
    public GameObject Error;
    public Text ErrorMsgbody;
    [SerializeField] private GameObject ErrorMsgTitle;
    /// <summary>
    /// The "already exists" title and body, shown only for RENVIRIX-W0008 in place of the generic
    /// error text.
    /// </summary>
    [SerializeField] private GameObject ExistErrorMsgTitle;
    [SerializeField] private GameObject ExistErrorMsgBody;
    [SerializeField] private Button BackToHomeButton;
    /// <summary>
    /// Response code of the last POST or PUT, written by both result handlers.
    /// </summary>
    private string cachedError;

    /// <summary>
    /// Sets four picture-related flags to 0 so the create flow starts over with no picture state;
    /// called from BackToHome.
    /// </summary>
    void ResetCreateWorkerState()
    {
        PlayerPrefs.SetInt("CheckWorkerInfoState-HasImageChanged", 0);
        PlayerPrefs.SetInt("CheckWorkerInfoState-hasProfileImage", 0);
        PlayerPrefs.SetInt("CreateWorkerState-FaceNotChanged", 0);
        PlayerPrefs.SetInt("Response-PhotoState-CreateWorkerState", 0);
    }
    /// <summary>
    /// Drops the face bytes from the form, so BackButton and the CAM region of Init no longer treat
    /// it as holding a picture.
    /// </summary>
    void ResetCheckWorkerInfoState()
    {
        ((CheckWorkerInfoState)FaceSceneBehavior.inst.CheckWorkerInfoState).postWorkerForm.face = null;
    }
    void IStateMachine.Setup()
    {
        // PlayerPrefs persist between runs, so these flags are zeroed at setup to keep values from
        // an earlier session from blocking a register or a picture.
        PlayerPrefs.SetInt("CheckWorkerInfo-PictureTaken", 0);
        PlayerPrefs.SetInt("Register Oneshot", 0);
    }


    void IStateMachine.Init()
    {
        // If neither source flag is 1, the text fields keep whatever they showed before. The date
        // shows its first ten characters, the yyyy-MM-dd part that PutWorkerInfo also parses by
        // position.
        if (PlayerPrefs.GetInt("UpdateRequest-From-SelectWorkerState", 0) == 1) // from SelectWorkerState
        {
            worker = ((WorkerSelectState)FaceSceneBehavior.inst.SelectWorkerState).selectedWorker;
            NameText.text = worker.worker_name;
            CompanyText.text = worker.company_name;
            EmergencyContactText.text = worker.emergency_contact_number;
            EmailText.text = worker.email;
            DateOfEntryText.text = worker.date_of_entry.Substring(0, 10);
        }
        else if (PlayerPrefs.GetInt("UpdateRequest-From-CreateWorkerState", 0) == 1) // from CreateWorkerState
        {
            postWorkerForm = ((CreateWorkerState)FaceSceneBehavior.inst.CreateWorkerState).workerPostForm;
            NameText.text = postWorkerForm.name;
            // The form holds only an id, so the name is looked up in CreateWorkerState's company
            // list; an unknown id shows an empty string.
            CompanyText.text = FindCompanyName(postWorkerForm.company_id);
            EmergencyContactText.text = postWorkerForm.emergency_contact_number;
            EmailText.text = postWorkerForm.email;
            DateOfEntryText.text = postWorkerForm.date_of_entry.Substring(0, 10);
        }




        // Listeners added on an earlier visit are removed first, so a click runs its handler once.
        RetakeButton.onClick.RemoveAllListeners();
        LogoutButton.onClick.RemoveAllListeners();
        BackButton.onClick.RemoveAllListeners();
        RegisterButton.onClick.RemoveAllListeners();
        BackToHomeButton.onClick.RemoveAllListeners();
        RetakeButton.onClick.AddListener(() =>
        {
            // Set before the state change so the photo screen knows the request came from here;
            // the matching Response flag is handled in the CAM region of Init.
            PlayerPrefs.SetInt("Request-CheckWorkerInfoState", 1);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.PhotoState);
        });

        LogoutButton.onClick.AddListener(() =>
        {
            ((DepartmentSelectState)FaceSceneBehavior.inst.SelectDepartmentState).disposeMode = DisposeMode.All;
            // Department selection is marked for full disposal before going to login.
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });



        BackButton.onClick.AddListener(() =>
        {
            Debug.Log("CheckWorkerInfoState: BackButton");

            // Records that the form already carries a face so that this can be known after going
            // back.
            if (postWorkerForm.face != null && postWorkerForm.face.Length != 0)
            {
                Debug.Log("CheckWorkerInfoState: 1");
                PlayerPrefs.SetInt("CheckWorkerInfoState-hasProfileImage", 1);
            }
            // The source flag is cleared before leaving, so the next Init does not take this
            // branch unless it is set again; SelectDepartment is reactivated before returning to
            // creation.
            if (PlayerPrefs.GetInt("UpdateRequest-From-CreateWorkerState", 0) == 1)
            {
                Debug.Log("CheckWorkerInfoState: 2");
                PlayerPrefs.SetInt("UpdateRequest-From-CreateWorkerState", 0);
                FaceSceneBehavior.inst.SelectDepartment.gameObject.SetActive(true);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CreateWorkerState);
            }
            else if (PlayerPrefs.GetInt("UpdateRequest-From-SelectWorkerState", 0) == 1)
            {
                Debug.Log("CheckWorkerInfoState: 3");
                PlayerPrefs.SetInt("UpdateRequest-From-SelectWorkerState", 0);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectWorkerState);
            }
        });

        RegisterButton.onClick.AddListener(() =>
        {
            // Both flags are cleared before the request, so another click on Register finds
            // neither set and sends nothing.
            if (PlayerPrefs.GetInt("UpdateRequest-From-CreateWorkerState", 0) == 1) // from CreateWorkerState
            {
                PlayerPrefs.SetInt("UpdateRequest-From-SelectWorkerState", 0);
                PlayerPrefs.SetInt("UpdateRequest-From-CreateWorkerState", 0);
                PostWorkerFromCreateWorkerState();
            }
            else if (PlayerPrefs.GetInt("UpdateRequest-From-SelectWorkerState", 0) == 1) // from SelectWorkerState
            {
                PlayerPrefs.SetInt("UpdateRequest-From-SelectWorkerState", 0);
                PlayerPrefs.SetInt("UpdateRequest-From-CreateWorkerState", 0);
                PutWorkerInfo();
            }
        });

        BackToHomeButton.onClick.AddListener(() =>
        {
            // Clears the picture, the register one-shot guard, the create-flow flags and the
            // form's face before going home, so nothing carries into the next worker.
            ProfileImage.sprite = null;
            PlayerPrefs.SetInt("Register Oneshot", 0);
            ResetCreateWorkerState();
            ResetCheckWorkerInfoState();
            ((DepartmentSelectState)FaceSceneBehavior.inst.SelectDepartmentState).disposeMode = DisposeMode.All;
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
        });

        // The screen is shown before its picture is chosen below.
        gameObject.SetActive(true);

        #region CAM
        // The first flag that matches decides the picture. FaceNotChanged keeps the current sprite
        // and only clears itself.
        if (PlayerPrefs.GetInt("CheckWorkerInfoState-FaceNotChanged", 0) == 1)
        {
            PlayerPrefs.SetInt("CheckWorkerInfoState-FaceNotChanged", 0);
        }

        else if (PlayerPrefs.GetInt("Response-PhotoState-SelectWorkerState", 0) == 1)
        {
            // A new photo for a selected worker: the unmasked face is shown and both buffers are
            // copied.
            ProfileImage.sprite = null;
            PlayerPrefs.SetInt("Response-PhotoState-SelectWorkerState", 0);

            SetProfileImage(TextureToImageData.inst.offMaskFaceImage);
            SetMaskImage(TextureToImageData.inst.onMaskFaceImage);
        }
        else if (PlayerPrefs.GetInt("Response-PhotoState-CheckWorkerInfoState", 0) == 1)
        {
            ProfileImage.sprite = null;
            PlayerPrefs.SetInt("Response-PhotoState-CheckWorkerInfoState", 0);
            // Same as the branch above, and also records that the image changed.
            PlayerPrefs.SetInt("CheckWorkerInfoState-HasImageChanged", 1);

            SetProfileImage(TextureToImageData.inst.offMaskFaceImage);
            SetMaskImage(TextureToImageData.inst.onMaskFaceImage);
        }
        else if (PlayerPrefs.GetInt("CreateWorkerState-ProfileTaken", 0) == 0)
        {
            ProfileImage.sprite = null;
        }
        else
        {
            // Shows CreateWorkerState's texture when the form has a face; otherwise the sprite is
            // left unchanged.
            if (postWorkerForm.face != null && postWorkerForm.face.Length != 0)
            {
                ProfileImage.sprite = null;
                BuildProfileImage();
                return;
            }
            print("CheckWorkerInfoState Init End");
        }
        #endregion
    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face)
    {

    }

    void IStateMachine.DetectNOAction()
    {

    }
    void IStateMachine.Update()
    {

    }

    void IStateMachine.Dispose()
    {
        print("CheckWorkerInfoState Dispose Start");
        gameObject.SetActive(false);
        Error.SetActive(false);
        print("CheckWorkerInfoState Dispose fin");
    }

    /// <summary>
    /// Linear search of CreateWorkerState's company list for the first matching id, with the count
    /// read once at the start; returns an empty string when none matches.
    /// </summary>
    public string FindCompanyName(int companyId)
    {
        for(int count = ((CreateWorkerState)FaceSceneBehavior.inst.CreateWorkerState).companylist.Count, i = 0; i < count; i++)
        {
            if (((CreateWorkerState)FaceSceneBehavior.inst.CreateWorkerState).companylist[i].id == companyId)
            {
                return ((CreateWorkerState)FaceSceneBehavior.inst.CreateWorkerState).companylist[i].name;
            }
        }
        return "";
    }

    /// <summary>
    /// Finds the first company in WorkerSelectState's list whose name compares equal under
    /// culture-sensitive CompareTo; returns 0 when none matches.
    /// </summary>
    int FindCompanyId(string name)
    {
        for (int count = ((WorkerSelectState)FaceSceneBehavior.inst.SelectWorkerState).companyList.Count, i = 0; i < count; i++)
        {
            if (name.CompareTo(((WorkerSelectState)FaceSceneBehavior.inst.SelectWorkerState).companyList[i].name) == 0)
            {
                return ((WorkerSelectState)FaceSceneBehavior.inst.SelectWorkerState).companyList[i].id;
            }
        }
        return 0;
    }



    public void SetProfileImage(byte[] image)
    {
        // Raw RGB24 at 112×112 means image must hold 112 × 112 × 3 = 37,632 bytes of pixels.
        Texture2D tex = new Texture2D(112, 112, TextureFormat.RGB24, false);
        Rect temprec = new Rect(0, 0, tex.width, tex.height);
        // The sprite wraps the same texture, so the pixels loaded after it appear once Apply
        // uploads them.
        ProfileImage.sprite = Sprite.Create(tex, temprec, new Vector2(0.5f, 0.5f));
        tex.LoadRawTextureData(image);
        tex.Apply();
        // Cloned so later writes to the caller's buffer do not alter the stored copy.
        profileImageBytes = (byte[])image.Clone();
    }
    public void SetMaskImage(byte[] image)
    {
        maskImageBytes = (byte[])image.Clone();
    }
    public void BuildProfileImage()
    {
        // The sprite uses CreateWorkerState's texture itself rather than a copy.
        Texture2D tex = ((CreateWorkerState)FaceSceneBehavior.inst.CreateWorkerState).profileImageTex;
        Rect temprec = new Rect(0, 0, tex.width, tex.height);
        ProfileImage.sprite = Sprite.Create(tex, temprec, new Vector2(0.5f, 0.5f));
        profileImageBytes = (byte[])((CreateWorkerState)FaceSceneBehavior.inst.CreateWorkerState).profileImageBytes.Clone();
    }
    public void BuildMaskImage()
    {
        maskImageBytes = (byte[])((CreateWorkerState)FaceSceneBehavior.inst.CreateWorkerState).maskImageBytes.Clone();
    }

    /// <summary>
    /// Returns JPEG bytes for the POST, trying sources in order: none when no picture was taken on
    /// either screen, then profileImageBytes, then the photo buffer, then the form's encoded face.
    /// An empty array means no face.
    /// </summary>
    public byte[] GetProfileImageBytes()
    {
        Texture2D tex = new Texture2D(112, 112, TextureFormat.RGB24, false);
        Destroy(tex); // only encoded here; it goes at the end of the frame
        // Neither screen recorded a picture, so no face is sent.
        if (PlayerPrefs.GetInt("CreateWorker-PictureTaken", 0) == 0 && PlayerPrefs.GetInt("CheckWorkerInfo-PictureTaken", 0) == 0)
        {
            print("CASE 3");
            return new byte[0];
        }
        else if (profileImageBytes.Length != 0)
        {
            tex.LoadRawTextureData(profileImageBytes);
            tex.Apply();
            return tex.EncodeToJPG();
        }
        else if (PlayerPrefs.GetInt("CheckWorkerInfo-PictureTaken", 0) == 1)
        {
            print("CASE 1");
            // profileImageBytes is empty here, so the photo taken from this screen is read where
            // PhotoState keeps it.
            tex.LoadRawTextureData(TextureToImageData.inst.offMaskFaceImage);
            tex.Apply();
            return tex.EncodeToJPG();

        }
        else if (postWorkerForm.face != null && postWorkerForm.face.Length != 0)
        {
            print("CASE 2");

            // LoadImage decodes PNG or JPEG data and resizes the texture to fit, unlike
            // LoadRawTextureData above.
            tex.LoadImage(postWorkerForm.face);
            tex.Apply();
            return tex.EncodeToJPG();
        }
        print("CASE 3");

        return new byte[0];
    }

    /// <summary>
    /// The Register Oneshot guard lets only the first call through; it is reset to 0 only in Setup
    /// and BackToHome.
    /// </summary>
    public void PostWorkerFromCreateWorkerState() //CreateWorkerState in CheckWorkerInfo
    {
        if (PlayerPrefs.GetInt("Register Oneshot", 0) == 1)
        {
            return;
        }

        PlayerPrefs.SetInt("Register Oneshot", 1);
        LoadingScreen.SetActive(true);
        Error.SetActive(false);



        // A face is attached only while Profile Oneshot is 1, and the flag is then cleared;
        // otherwise an empty array is sent.
        if (PlayerPrefs.GetInt("Profile Oneshot", 0) == 1)
        {
            PlayerPrefs.SetInt("Profile Oneshot", 0);
            postWorkerForm.face = GetProfileImageBytes();
        }
        else postWorkerForm.face = new byte[0];

        print("FACE IMAGE LENGTH : " + postWorkerForm.face.Length);
        Error.SetActive(false);
        ErrorMsgbody.text = "";
        ErrorMsgTitle.SetActive(true);
        ErrorMsgbody.gameObject.SetActive(true);

        // The "already exists" panel is hidden so a previous W0008 result does not linger.
        ExistErrorMsgTitle.SetActive(false);
        ExistErrorMsgBody.SetActive(false);
        // The response goes to ProcessPostWorkerInfoResult.
        NetworkManager.inst.PostWorkerInfo(ref postWorkerForm, ProcessPostWorkerInfoResult);
    }
    public void PutWorkerInfo()
    {
        print("PUT WORKER INFO");
        // The photos taken for this worker are sent below, so the next POST does not send them again.
        PlayerPrefs.SetInt("Profile Oneshot", 0);
        // The raw photo buffers are loaded into temporary textures only to encode them as JPEG;
        // both are destroyed after encoding.
        Texture2D offFaceTexTemp = new Texture2D(112, 112, TextureFormat.RGB24, false);
        offFaceTexTemp.LoadRawTextureData(TextureToImageData.inst.offMaskFaceImage);
        print(TextureToImageData.inst.offMaskFaceImage);
        offFaceTexTemp.Apply();

        Texture2D onFaceTexTemp = new Texture2D(112, 112, TextureFormat.RGB24, false);
        onFaceTexTemp.LoadRawTextureData(TextureToImageData.inst.onMaskFaceImage);
        print(TextureToImageData.inst.onMaskFaceImage);
        onFaceTexTemp.Apply();

        LoadingScreen.SetActive(true);
        Error.SetActive(false);


        PUT_WorkerInfo putWorkerInfo = new PUT_WorkerInfo();
        // Fields come from the selected worker, except the company id, which is looked up from the
        // displayed company name.
        putWorkerInfo.id = worker.id;
        putWorkerInfo.name = worker.worker_name;
        putWorkerInfo.company_id = FindCompanyId(CompanyText.text);
        string date_of_entry = worker.date_of_entry;
        // The date is read by position as yyyy-MM-dd, and the time is set to 23:59:59, the last
        // second of that day.
        int year = int.Parse(date_of_entry.Substring(0, 4));
        int month = int.Parse(date_of_entry.Substring(5, 2));
        int day = int.Parse(date_of_entry.Substring(8, 2));
        DateTime pastTime = new DateTime(year, month, day, 23, 59, 59);
        TimeZone zone = TimeZone.CurrentTimeZone;
        // The offset for that moment is formatted as hours and minutes of a TimeSpan.
        string hr = zone.GetUtcOffset(pastTime).ToString("hh");
        string mn = zone.GetUtcOffset(pastTime).ToString("mm");
        // The hours and minutes come from the TimeSpan without a sign, which sign supplies.
        string sign = zone.GetUtcOffset(pastTime) >= TimeSpan.Zero ? "+" : "-";
        // With a +09:00 offset the value ends in T23:59:59+09:00; with −05:30, hr is 05, mn is 30
        // and sign is "-", giving −05:30.
        putWorkerInfo.date_of_entry = pastTime.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hr + ":" + mn);
        string expired_health_check = worker.expired_health_check;
        int year2 = int.Parse(expired_health_check.Substring(0, 4));
        int month2 = int.Parse(expired_health_check.Substring(5, 2));
        int day2 = int.Parse(expired_health_check.Substring(8, 2));
        DateTime pastTime2 = new DateTime(year2, month2, day2, 23, 59, 59);
        // The offset is worked out again, as daylight saving may differ on the expiry date.
        hr = zone.GetUtcOffset(pastTime2).ToString("hh");
        mn = zone.GetUtcOffset(pastTime2).ToString("mm");
        sign = zone.GetUtcOffset(pastTime2) >= TimeSpan.Zero ? "+" : "-";
        putWorkerInfo.expired_health_check = pastTime2.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hr + ":" + mn);
        putWorkerInfo.qualification = worker.qualification;
        putWorkerInfo.emergency_contact_number = worker.emergency_contact_number;
        putWorkerInfo.paid_per_date = worker.paid_per_date;

        putWorkerInfo.email = worker.email;
        // Both faces are sent as JPEG bytes encoded from the photo buffers.
        putWorkerInfo.face = offFaceTexTemp.EncodeToJPG();
        putWorkerInfo.face_mask = onFaceTexTemp.EncodeToJPG();
        Destroy(offFaceTexTemp);
        Destroy(onFaceTexTemp);


        Error.SetActive(false);
        ErrorMsgbody.text = "";
        ErrorMsgTitle.SetActive(true);
        ErrorMsgbody.gameObject.SetActive(true);

        ExistErrorMsgTitle.SetActive(false);
        ExistErrorMsgBody.SetActive(false);
        // The response goes to ProcessPutWorkerInfoResult.
        NetworkManager.inst.PutWorkerInfo(ref putWorkerInfo, ProcessPutWorkerInfoResult);
    }
    /// <summary>
    /// Empty Unity message; per-frame work would go through IStateMachine.Update, which is also
    /// empty.
    /// </summary>
    void Start()
    {
    }
    void Update()
    {
    }

    private string cachedNumber = "";

    /// <summary>
    /// Handles the POST result. Success clears the picture and moves to the finish state, while
    /// RENVIRIX-W0008 switches to the "already exists" panel instead of the generic text.
    /// </summary>
    private void ProcessPostWorkerInfoResult(ref Result result)
    {
        LoadingScreen.SetActive(false);
        var code = cachedError = result.result.code;

        if (code.Equals("FACE-F0000"))
        {
            ProfileImage.sprite = null;
            // Success also clears the RegisterInfo-PictureTaken flag.
            PlayerPrefs.SetInt("RegisterInfo-PictureTaken", 0);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CreateFinishState);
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
        else if (code.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            // Only logs the five characters that follow the first '-' in the message; the panel
            // shows the full message.
            print(result.result.message.Split('-')[1].Substring(0, 5));

        }
        else if (code.Equals("RENVIRIX-W0008"))
        {
            Error.SetActive(true);
            // Swaps the generic title and body for the "already exists" panel.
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
    /// <summary>
    /// Handles the PUT result with the same code branches as ProcessPostWorkerInfoResult, except
    /// that success moves to the update-finish state.
    /// </summary>
    private void ProcessPutWorkerInfoResult(ref Result result)
    {
        LoadingScreen.SetActive(false);


        var code = cachedError = result.result.code;





        if (code.Equals("FACE-F0000"))
        {
            // Success moves to the update-finish state without clearing the sprite, unlike the
            // POST handler.
            print("WORKER PUT COMPLETE");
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
        else if (code.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            print(result.result.message.Split('-')[1].Substring(0, 5));

        }
        else if (code.Equals("RENVIRIX-W0008"))
        {
            // Swaps the generic error text for the "already exists" panel, as in the POST handler.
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
}
