using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Alchera;
using Alchera.FaceLib;
using System.IO;


/*
    Employee Register Default State
SelectDepartment => Photo => SelectWorker => Check => CreateEmployee => Finish
                                               |
                                           => Update => Finish
*/
public class CreateWorkerState : MonoBehaviour, IStateMachine
{
    [SerializeField] Image ProfileImage;
    [SerializeField] AdvancedInputField WorkerName;
    [SerializeField] AdvancedDropdown CompanyName;
    [SerializeField] GameObject DateOfEntry;

    [SerializeField] AdvancedInputField EmergencyContactNumber;
    [SerializeField] AdvancedInputField Email;

    [SerializeField] Button TakePhotoButton, ContinueButton, BackButton;

    [SerializeField] Image WorkerNameUnderbar, EmergencyUnderbar, EmailUnderbar;

    [SerializeField] Color validColor = new Color32(     0,    0,    0, 255);
    [SerializeField] Color errorColor = new Color32(255,  225,  225, 255);

    [SerializeField] List<Selectable> selectableUIList;
    int currentSelectUIIdx;
    GraphicRaycaster gr;

    [Header("Server Error")]
    public GameObject Error;

    [Header("LoadingScreen")]
    public GameObject LoadingScreen;

    public Text ErrorMsgbody;
    [SerializeField] GameObject ErrorMsgTitle;

    [SerializeField] GameObject ExistErrorMsgTitle;
    [SerializeField] GameObject ExistErrorMsgBody;
    [SerializeField] Button BackToHomeButton;



    private _WorkerWithFace worker;
    public byte[] profileImageBytes;
    public byte[] maskImageBytes;
    public POST_WorkerInfo workerPostForm;
    public Texture2D profileImageTex;
    public List<_Company> companylist;
    private CalendarController dateOfEntryCal;
    private CalendarController ExpireDateOfHealthCheckCal;


    private string cachedError;
    private InputValidityInspector inputValidityInspector = new InputValidityInspector();
    private string cachedNumber = "";
    void IStateMachine.Setup()
    {
#if UNITY_2017_3_OR_NEWER
        gr = GetComponent<GraphicRaycaster>();

        dateOfEntryCal = DateOfEntry.GetComponent<CalendarController>();

        WorkerName.checkList.Add(() => {
            if (WorkerName.input.text == "")
            {
                WorkerNameUnderbar.color = errorColor;
                return false;
            }
            WorkerNameUnderbar.color = validColor;
            return true;
        });

        WorkerName.formattingText = () => {
            return WorkerName.input.text;
        };

        EmergencyContactNumber.checkList.Add(() => {
            if (EmergencyContactNumber.input.text.Length != 0)
            {
                if (EmergencyContactNumber.input.text.Length < 10 ||
                    EmergencyContactNumber.input.text.Length > 12)
                {
                    EmergencyUnderbar.color = errorColor;
                    return false;
                }
            }
            EmergencyUnderbar.color = validColor;
            return true;
        });

        EmergencyContactNumber.formattingText = () => {
            return EmergencyContactNumber.input.text;
        };

        Email.checkList.Add(() => {
            if (Email.input.text.Length != 0)
            {
                if (!Email.input.text.Contains("@") || !Email.input.text.Contains("."))
                {
                    EmailUnderbar.color = errorColor;
                    return false;
                }
            }
            EmailUnderbar.color = validColor;
            return true;
        });

        Email.formattingText = () => {
            return Email.input.text;
        };

        inputValidityInspector.advancedInputs.Add(WorkerName);
        inputValidityInspector.advancedInputs.Add(EmergencyContactNumber);
        inputValidityInspector.advancedInputs.Add(Email);

        TakePhotoButton.onClick.AddListener(() => {
            PlayerPrefs.SetInt("selectedDepartmentIdx", CompanyName.input.value - 1);
            PlayerPrefs.SetInt("Request-CreateWorkerState", 1);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.PhotoState);
        });

        ContinueButton.onClick.AddListener(() => {
            if(CompanyName.input.value > 0)
            {
                Debug.Log("CreateWorkerState: ContinueButton");

                BuildWorkerPostForm();

                PlayerPrefs.SetInt("UpdateRequest-From-CreateWorkerState", 1);
                FaceSceneBehavior.inst.SelectDepartment.gameObject.SetActive(false);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CheckWorkerInfoState);
            } 
        });

        BackButton.onClick.AddListener(() => {
            worker = new _WorkerWithFace();
            workerPostForm = new POST_WorkerInfo();
            profileImageBytes = null;
            maskImageBytes = null;

            PlayerPrefs.SetInt("CheckWorkerInfoState-HasImageChanged", 0);
            PlayerPrefs.SetInt("CheckWorkerInfoState-hasProfileImage", 0);
            PlayerPrefs.SetInt("CreateWorkerState-FaceNotChanged", 0);
            PlayerPrefs.SetInt("Response-PhotoState-CreateWorkerState", 0);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectDepartmentState);
        });

        BackToHomeButton.onClick.AddListener(() => {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectDepartmentState);
        });

        companylist = new List<_Company>();


        PlayerPrefs.SetInt("CreateWorkerState-ProfileTaken", 0);
#endif
    }

    void IStateMachine.Init()
    {
        print("CreateWorkerState Init Start");
        this.gameObject.SetActive(true);
        ProfileImage.enabled = false;
        ProfileImage.enabled = true;
        print("CreateWorkerState Init fin");

        if (PlayerPrefs.GetInt("WSStart", 0) == 1)
        {
            GetcompanyList();
            SetSelectedCompany();
            PlayerPrefs.SetInt("WSStart", 0);

            ProfileImage.sprite = null;
            WorkerName.input.text = "";

            CompanyName.input.value = PlayerPrefs.GetInt("selectedDepartmentIdx", 0) + 1;
            dateOfEntryCal.Init();
            EmergencyContactNumber.input.text = "";
            Email.input.text = "";

            PlayerPrefs.SetInt("CreateWorker-PictureTaken", 0);
            ProfileImage.sprite = null;
        }
        else
        {
            if(PlayerPrefs.GetInt("CheckWorkerInfoState-HasImageChanged", 0) == 1)
            {
                print("APPLYAPPLY");
                PlayerPrefs.SetInt("CheckWorkerInfoState-HasImageChanged", 0);
                UpdateProfileImage(TextureToImageData.inst.offMaskFaceImage, 1);
                UpdateMaskImage(TextureToImageData.inst.onMaskFaceImage, 1);
            }
            else if (PlayerPrefs.GetInt("CheckWorkerInfoState-hasProfileImage", 0) == 1)
            {
                PlayerPrefs.SetInt("CheckWorkerInfoState-hasProfileImage", 0);
            }
            else if (PlayerPrefs.GetInt("CreateWorkerState-FaceNotChanged", 0) == 1)
            {
                print("FACE NOT CHANGED");
                PlayerPrefs.SetInt("CreateWorkerState-FaceNotChanged", 0);
            }
            else if (PlayerPrefs.GetInt("Response-PhotoState-CreateWorkerState", 0) == 1)
            {
                PlayerPrefs.SetInt("Response-PhotoState-CreateWorkerState", 0);
                PlayerPrefs.SetInt("CreateWorkerState-ProfileTaken", 1);
                UpdateProfileImage(TextureToImageData.inst.offMaskFaceImage, 1);
                UpdateMaskImage(TextureToImageData.inst.onMaskFaceImage, 1);
            }
            else
            {
                ProfileImage.sprite = null;
                WorkerName.input.text = "";

                CompanyName.input.value = PlayerPrefs.GetInt("selectedDepartmentIdx", 0) + 1;
                dateOfEntryCal.Init();
                EmergencyContactNumber.input.text = "";
                Email.input.text = "";

                PlayerPrefs.SetInt("CreateWorker-PictureTaken", 0);
                ProfileImage.sprite = null;
            }
        }
    }

    public void SetSelectedCompany()
    {
        int selectedCompanyIdx = PlayerPrefs.GetInt("selectedDepartmentIdx", 0);
        CompanyName.input.value = selectedCompanyIdx;
    }

    public void UpdateProfileImage(byte[] image, int mode)
    {
        Texture2D tex = new Texture2D(112, 112, TextureFormat.RGB24, false);
        Rect rect = new Rect(0, 0, tex.width, tex.height);
        ProfileImage.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));

        if (mode == 1)
        {
            tex.LoadRawTextureData(image);
            tex.Apply();
            profileImageTex = tex;
        }
        else
        {
            tex.LoadImage(image);
            tex.Apply();
            profileImageTex = tex;
        }

        profileImageBytes = (byte[])image.Clone();
    }

    public void UpdateMaskImage(byte[] image, int mode)
    {
        maskImageBytes = (byte[])image.Clone();
    }

    public byte[] GetProfileImageBytes()
    {
        if(PlayerPrefs.GetInt("CreateWorker-PictureTaken", 0) == 1)
        {
            // A texture made here before is held only by the sprite replaced below; profileImageTex
            // stays, as the check screen shows it too.
            if (ProfileImage.sprite != null && ProfileImage.sprite.texture != profileImageTex)
            {
                Destroy(ProfileImage.sprite.texture);
                Destroy(ProfileImage.sprite);
            }
            Texture2D tex = new Texture2D(112, 112, TextureFormat.RGB24, false);
            Rect rect = new Rect(0, 0, tex.width, tex.height);
            ProfileImage.sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f));
            tex.LoadRawTextureData(profileImageBytes);
            tex.Apply();
            return tex.EncodeToJPG();
        }
        else
        {
            return new byte[0];
        }
    }

    public byte[] GetMaskImageBytes()
    {
        Texture2D tex = new Texture2D(112, 112, TextureFormat.RGB24, false);
        Destroy(tex); // only encoded here; it goes at the end of the frame

        if (PlayerPrefs.GetInt("CreateWorker-PictureTaken", 0) == 1)
        {
            tex.LoadRawTextureData(maskImageBytes);
            tex.Apply();
            return tex.EncodeToJPG();
        }
        else
        {
            return new byte[0];
        }
    }

    public void GetcompanyList()
    {
        Error.SetActive(false);
        NetworkManager.inst.GetCompanyList(ProcessGETCompanyListResult);
    }

    public void BuildWorkerPostForm()
    {
        workerPostForm.name = WorkerName.GetValidText;
        workerPostForm.company_id = companylist[CompanyName.input.value - 1].id;
        string dateOfEntry = dateOfEntryCal._target.text;

        int year = int.Parse(dateOfEntry.Substring(0, 4));
        int month = int.Parse(dateOfEntry.Substring(5, 2));
        int day = int.Parse(dateOfEntry.Substring(8, 2));
        System.DateTime CurrentDateTime = new System.DateTime(year, month, day, 23, 59, 59);

        var localTime = System.TimeZone.CurrentTimeZone;
        string hour_diff = localTime.GetUtcOffset(CurrentDateTime).ToString("hh");
        string minute_diff = localTime.GetUtcOffset(CurrentDateTime).ToString("mm");
        string sign = localTime.GetUtcOffset(CurrentDateTime) >= System.TimeSpan.Zero ? "+" : "-";
        workerPostForm.date_of_entry = CurrentDateTime.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hour_diff + ":" + minute_diff);

        System.DateTime ExpireDateTime = new System.DateTime(2030, 12, 31, 23, 59, 59);
        hour_diff = localTime.GetUtcOffset(ExpireDateTime).ToString("hh");
        minute_diff = localTime.GetUtcOffset(ExpireDateTime).ToString("mm");
        sign = localTime.GetUtcOffset(ExpireDateTime) >= System.TimeSpan.Zero ? "+" : "-";
        workerPostForm.expired_health_check = ExpireDateTime.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hour_diff + ":" + minute_diff);

        workerPostForm.qualification = "";
        workerPostForm.emergency_contact_number = EmergencyContactNumber.GetValidText;
        workerPostForm.email = Email.GetValidText;
        workerPostForm.paid_per_date = 0;
        workerPostForm.face_auth_data = "";


        workerPostForm.face = GetProfileImageBytes();
        workerPostForm.face_mask = GetMaskImageBytes();
    }

    public void CreateWorkerInfo()
    {
        if (!inputValidityInspector.CheckAllValidities())
        {
            print("Invalid Input Detected");
            return;
        }

        LoadingScreen.SetActive(true);
        Error.SetActive(false);
        POST_WorkerInfo post = new POST_WorkerInfo();
        post.name = WorkerName.GetValidText;
        post.company_id = companylist[CompanyName.input.value - 1].id;
        string dateOfEntry = dateOfEntryCal._target.text;

        int year = int.Parse(dateOfEntry.Substring(0, 4));
        int month = int.Parse(dateOfEntry.Substring(5, 2));
        int day = int.Parse(dateOfEntry.Substring(8, 2));
        System.DateTime CurrentDateTime = new System.DateTime(year, month, day, 23, 59, 59);

        var localTime = System.TimeZone.CurrentTimeZone;
        string hour_diff = localTime.GetUtcOffset(CurrentDateTime).ToString("hh");
        string minute_diff = localTime.GetUtcOffset(CurrentDateTime).ToString("mm");
        string sign = localTime.GetUtcOffset(CurrentDateTime) >= System.TimeSpan.Zero ? "+" : "-";
        post.date_of_entry = CurrentDateTime.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hour_diff + ":" + minute_diff);

        System.DateTime ExpireDateTime = new System.DateTime(2030, 12, 31, 23, 59, 59);
        hour_diff = localTime.GetUtcOffset(ExpireDateTime).ToString("hh");
        minute_diff = localTime.GetUtcOffset(ExpireDateTime).ToString("mm");
        sign = localTime.GetUtcOffset(ExpireDateTime) >= System.TimeSpan.Zero ? "+" : "-";
        post.expired_health_check = ExpireDateTime.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hour_diff + ":" + minute_diff);

        post.qualification = "";
        post.emergency_contact_number = EmergencyContactNumber.GetValidText;
        post.email = Email.GetValidText;
        post.paid_per_date = 0;
        post.face_auth_data = "";


        post.face = GetProfileImageBytes();
        post.face_mask = GetMaskImageBytes();

        Error.SetActive(false);
        ErrorMsgbody.text = "";

        ErrorMsgTitle.SetActive(true);
        ErrorMsgbody.gameObject.SetActive(true);
        ExistErrorMsgTitle.SetActive(false);
        ExistErrorMsgBody.SetActive(false);

        NetworkManager.inst.PostWorkerInfo(ref post, ProcessPostWorkerInfoResult);
    }

    void IStateMachine.DetectYESAction(ref Context context, ref FaceData face)
    {
        return;
    }

    void IStateMachine.DetectNOAction()
    {
        return;
    }

    void IStateMachine.Update()
    {
        SetCurrentSelectUI();
        inputValidityInspector.CheckAllValidities();
    }

    void IStateMachine.Dispose()
    {
        print("CreateWorkerState Dispose Start");
        this.gameObject.SetActive(false);
        Error.SetActive(false);
        print("CreateWorkerState Dispose fin");
    }

    //Online Network charge
    private void ProcessGETCompanyListResult(ref GET_CompanyList result)
    {
        string errorCode = cachedError = result.result.code;
        if (errorCode.Equals("FACE-F0000"))
        {
            CompanyName.options.Clear();
            CompanyName.options.Add(new UnityEngine.UI.Dropdown.OptionData("Select Company.."));
            companylist.Clear();
            companylist = result.companylist;
            foreach (_Company Cname in result.companylist)
            {
                CompanyName.options.Add(new UnityEngine.UI.Dropdown.OptionData(Cname.name));
            }
            CompanyName.input.value = PlayerPrefs.GetInt("selectedDepartmentIdx", 0) + 1;

            GetComponent<CanvasGroup>().interactable = true;
        }
        else if (errorCode.Equals("FACE-F0002") || errorCode.Equals("FACE-F0009"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + errorCode + "\n" +
                result.result.message + "\n\n";
        }
        else if (errorCode.Equals("FACE-F0006") || errorCode.Equals("FACE-F0007") || errorCode.Equals("FACE-F0008"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + errorCode + "\n" +
                result.result.message + "\n\n";
        }
        else if (errorCode.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            string erMsg = "API Server Error : " + result.result.message.Substring(39);
            erMsg = erMsg.Remove(erMsg.Length - 1);
            ErrorMsgbody.text = "Error Code: " + errorCode + "\n" +
                erMsg + "\n\n";
        }
        else
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + errorCode + "\n" +
                "Unknown Error.\n" + result.result.message + "\n\n";
        }
    }

    private void ProcessPostWorkerInfoResult(ref Result result)
    {
        LoadingScreen.SetActive(false);
        string errorCode = cachedError = result.result.code;

        if (errorCode.Equals("FACE-F0000"))
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CreateFinishState);
        }
        else if (errorCode.Equals("FACE-F0001") || errorCode.Equals("FACE-F0009"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + errorCode + " \n" +
                result.result.message + "\n\n";
        }
        else if (errorCode.Equals("FACE-F0004") || errorCode.Equals("FACE-F0005") ||
                 errorCode.Equals("FACE-F0006") || errorCode.Equals("FACE-F0007") || errorCode.Equals("FACE-F0008"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + errorCode + " \n" +
                result.result.message + "\n\n";
        }
        else if (errorCode.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + errorCode + "\n" +
                result.result.message + "\n\n";
            print(result.result.message.Split('-')[1].Substring(0, 5));
        }
        else if (errorCode.Equals("RENVIRIX-W0008"))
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
            ErrorMsgbody.text = "Error Code: " + errorCode + " \n" +
                result.result.message + "\n\n";
        }
    }

    private void SetCurrentSelectUI()
    {
        if (Input.GetMouseButtonDown(0))
        {
            PointerEventData cursor = new PointerEventData(null);
            cursor.position = Input.mousePosition;
            List<RaycastResult> output = new List<RaycastResult>();
            gr.Raycast(cursor, output);
            if(output.Count > 0)
            {
                foreach (RaycastResult result in output)
                {
                    int idx = selectableUIList.FindIndex(0, (x) => {
                        return x == result.gameObject.GetComponent<Selectable>();
                    });
                    if(idx >= 0)
                    {
                        this.currentSelectUIIdx = idx;
                        break;
                    }
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                this.currentSelectUIIdx--;
                if (this.currentSelectUIIdx < 0)
                {
                    this.currentSelectUIIdx = selectableUIList.Count - 1;
                }
            }
            else
            {
                this.currentSelectUIIdx++;
                if (this.currentSelectUIIdx >= selectableUIList.Count)
                {
                    this.currentSelectUIIdx = 0;
                }
            }
            selectableUIList[this.currentSelectUIIdx].Select();
        }
    }
}
