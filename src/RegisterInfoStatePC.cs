/*
 * Collects a new worker's details, validates them and posts them, with the captured face image, to
 * the server. Setup registers a check and a value getter on each validated field with
 * inputValidityInspector and wires the buttons. Init requests the company list and clears the
 * form. Update reruns every check each frame so the field colors track the input, and it moves
 * focus over selectableUIList by mouse or Tab. Saving builds a POST_WorkerInfo from the valid
 * values, the two calendar dates and a JPEG of the face. The callback either moves to FinishState
 * or shows an error panel chosen by the result code.
 */
using Alchera;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RegisterInfoStatePC : MonoBehaviour, IStateMachine
{
    [SerializeField] Button BackButton;
    [SerializeField] AdvancedInputField WorkerName;
    [SerializeField] AdvancedDropdown CompanyName;
    [SerializeField] GameObject DateOfEntry;
    [SerializeField] GameObject ExpireDateOfHealthCheck;
    [SerializeField] AdvancedInputField Qualification;
    [SerializeField] AdvancedInputField EmergencyContactNumber;
    [SerializeField] AdvancedInputField PaidPerDate;
    /// <summary>
    /// Field background tints: each check paints its field validColor when it passes and errorColor
    /// when it fails.
    /// </summary>
    [SerializeField] Color validColor = new Color32(255, 255, 255, 255);
    [SerializeField] Color errorColor = new Color32(255, 225, 225, 255);

    [SerializeField] Button SaveButton;

    #region 키보드 입력

    /// <summary>
    /// Focus order for Tab and Shift+Tab, and the list a mouse click is matched against;
    /// currentSelectUIIdx indexes into it.
    /// </summary>
    [SerializeField] List<Selectable> selectableUIList;
    private int currentSelectUIIdx = 0;

    /// <summary>
    /// GraphicRaycaster on this object, used to find which selectable a mouse click landed on.
    /// </summary>
    GraphicRaycaster gr;
    #endregion

    /// <summary>
    /// Runs the checks of the inputs added in Setup: WorkerName, CompanyName, PaidPerDate and
    /// EmergencyContactNumber. Qualification and the two dates are not added.
    /// </summary>
    InputValidityInspector inputValidityInspector = new InputValidityInspector();

    [Header("Server Error")]
    public GameObject Error;

    [Header("LoadingScreen")]
    public GameObject LoadingScreen;
    public Text ErrorMsgbody;
    [SerializeField] GameObject ErrorMsgTitle;
    [SerializeField] GameObject ExistErrorMsgTitle;
    [SerializeField] GameObject ExistErrorMsgBody;
    [SerializeField] Button BacktoHomeButton;

    /// <summary>
    /// Companies from the last successful list request, in the same order as the dropdown options
    /// that follow the placeholder at index 0.
    /// </summary>
    private List<_Company> companylist;

    private CalendarController dateOfEntryCal;       //입사일
    private CalendarController ExpireDateOfHealthCheckCal;       //건강검진 유효기간
    private string cachedError;
    private string cachedNumber = "";


    void IStateMachine.Setup()
    {

        // Components are looked up once here, so DateOfEntry and ExpireDateOfHealthCheck must
        // carry a CalendarController before Init runs.
        gr = this.GetComponent<GraphicRaycaster>();
        dateOfEntryCal = DateOfEntry.GetComponent<CalendarController>();
        ExpireDateOfHealthCheckCal = ExpireDateOfHealthCheck.GetComponent<CalendarController>();

        EmergencyContactNumber.input.onValueChanged.AddListener((s) =>
        {

        });


        #region AddCheckValidities

        //Validity Check
        WorkerName.checkList.Add(() =>
        {
            // Each check colors its own field and returns its verdict; empty name text fails and
            // any other text passes.
            if (WorkerName.input.text == "")
            {
                WorkerName.GetComponent<Image>().color = errorColor;
                return false;
            }
            else
            {
                WorkerName.GetComponent<Image>().color = validColor;
                return true;
            }
        });
        WorkerName.formattingText = () =>
        {
            return WorkerName.input.text;
        };
        inputValidityInspector.advancedInputs.Add(WorkerName);


        CompanyName.checkList.Add(() =>
        {
            // Option 0 is the placeholder, so leaving the dropdown unchanged fails.
            if (CompanyName.input.value == 0)
            {
                CompanyName.GetComponent<Image>().color = errorColor;
                return false;
            }
            else
            {
                CompanyName.GetComponent<Image>().color = validColor;
                return true;
            }
        });
        // Maps the selected option's text back to a company id by name. With options [placeholder,
        // A, B] and value 2, the loop stops at B and returns its id; with no match, the id of a
        // new default _Company is returned.
        CompanyName.formattedValue = () =>
        {
            _Company temp = new _Company();
            foreach (_Company company in companylist)
            {
                if(CompanyName.options[CompanyName.input.value].text == company.name)
                {
                    temp = company;
                    break;
                }
            }

            return temp.id;
        };
        inputValidityInspector.advancedInputs.Add(CompanyName);


        PaidPerDate.checkList.Add(() =>
        {
            // Any text float.TryParse accepts in the current culture passes, such as 12.5; empty
            // text fails.
            if (!float.TryParse(PaidPerDate.input.text, out _))
            {
                PaidPerDate.GetComponent<Image>().color = errorColor;
                return false;
            }
            else
            {
                PaidPerDate.GetComponent<Image>().color = validColor;
                return true;
            }
        });
        PaidPerDate.formattingText = () =>
        {
            return PaidPerDate.input.text;
        };
        inputValidityInspector.advancedInputs.Add(PaidPerDate);


        EmergencyContactNumber.checkList.Add(() =>
        {
            // Only the length is checked, 10 to 12 characters inclusive: 9 characters fail and 11
            // pass, whatever the characters are.
            if (EmergencyContactNumber.input.text.Length < 10 || EmergencyContactNumber.input.text.Length > 12)
            {
                EmergencyContactNumber.GetComponent<Image>().color = errorColor;
                return false;
            }
            else
            {
                EmergencyContactNumber.GetComponent<Image>().color = validColor;
                return true;
            }
        });
        EmergencyContactNumber.formattingText = () =>
        {
            return EmergencyContactNumber.input.text;
        };
        inputValidityInspector.advancedInputs.Add(EmergencyContactNumber);
        #endregion

        BackButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.PhotoResultState);
        });

        SaveButton.onClick.AddListener(() =>
        {
            PostWorkerInfo();
        });

        BacktoHomeButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.HomeState);
        });

        companylist = new List<_Company>();
    }

    void IStateMachine.Init()
    {
        print("RegisterInfoStatePC Init Start");

        // The request goes out before the fields are reset; the dropdown options are rebuilt only
        // when the callback reports success.
        GetcompanyList();

        WorkerName.input.text = "";
        CompanyName.input.value = 0;
        dateOfEntryCal.Init(); // Date Of Entry
        ExpireDateOfHealthCheckCal.Init();
        Qualification.input.text = "";
        EmergencyContactNumber.input.text = ""; 
        PaidPerDate.input.text = "";

        this.gameObject.SetActive(true);
        currentSelectUIIdx = 0;
        // Focus starts on the first selectable whenever the list is not empty, matching the reset
        // index.
        if (selectableUIList.Count > 0)
            selectableUIList[0].Select();

        print("RegisterInfoStatePC Init fin");

    }

    #region GetCompanyList

    public void GetcompanyList()
    {
        // Before requesting, the error panel is hidden and the generic title and body replace the
        // already-registered messages.
        Error.SetActive(false);
        ErrorMsgTitle.SetActive(true);
        ErrorMsgbody.gameObject.SetActive(true);
        ExistErrorMsgTitle.SetActive(false);
        ExistErrorMsgBody.SetActive(false);
        NetworkManager.inst.GetCompanyList(GetCompanyListCallBack);
    }

    private void GetCompanyListCallBack(ref GET_CompanyList result)
    {
        // The code is also kept in cachedError.
        string code = cachedError = result.result.code;
        if (code.Equals("FACE-F0000"))
        {
            // On success the dropdown is rebuilt with the placeholder at index 0 and one option
            // per company in list order, so option i names companylist[i-1]. The canvas group is
            // made interactable only on this path.
            CompanyName.options.Clear();    //clear all dropdown menu
            CompanyName.options.Add(new Dropdown.OptionData("Select Company.."));   // 0
            companylist.Clear();    // clear com
            companylist = result.companylist;
            foreach (_Company company in result.companylist)
            {
                CompanyName.options.Add(new Dropdown.OptionData(company.name));
            }

            GetComponent<CanvasGroup>().interactable = true;
        }

        else if (code.Equals("FACE-F0002") || code.Equals("FACE-F0009"))
        {
            // The two named error groups and the fallback all show the same panel with the code
            // and server message; only the fallback adds an "Unknown Error." line.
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

    #endregion

    #region postWorkerInfo
    public void PostWorkerInfo()
    {
        //인증 체크 ,ture 면 모든 유효성 검사 통과
        if (!inputValidityInspector.CheckAllValidities())
        {
            print("Invalid Input Detected");
            return;
        }

        // The captured face is raw 112x112 RGB24 data, 112*112*3 = 37632 bytes, sent as JPEG.
        // LoadRawTextureData throws if the buffer size differs.
        Texture2D tex = new Texture2D(112, 112, TextureFormat.RGB24, false);
        tex.LoadRawTextureData(TextureToImageData.inst.offMaskFaceImage);
        print(TextureToImageData.inst.offMaskFaceImage);
        tex.Apply();

        // The loading screen stays up until PostWorkerInfoCallBack hides it.
        LoadingScreen.SetActive(true);

        //error 화면 off
        Error.SetActive(false);

        //POST 에 보낼 변수
        POST_WorkerInfo newWorkerInfo = new POST_WorkerInfo();
        newWorkerInfo.name = WorkerName.GetValidText;
        newWorkerInfo.company_id = CompanyName.GetValidValue;
        // Only the JPEG bytes are sent, so the texture is destroyed right after encoding.
        newWorkerInfo.face = tex.EncodeToJPG();
        Destroy(tex);

        #region DateTime 변환

        //date_of_entry
        string str = dateOfEntryCal._target.text;
        // The calendar text is read by fixed positions: characters 0–3 give the year, 5–6 the
        // month and 8–9 the day, so any one-character separators work.
        int year = int.Parse(str.Substring(0, 4));
        int month = int.Parse(str.Substring(5, 2));
        int day = int.Parse(str.Substring(8, 2));
        // 23:59:59 local time puts the timestamp at the last second of the chosen day.
        DateTime jsDate = new DateTime(year, month, day, 23, 59, 59);

        // CurrentTimeZone is the machine's local zone, so the offset follows the PC's settings.
        var cTZone = System.TimeZone.CurrentTimeZone;    
        // The "hh"/"mm" TimeSpan format drops the sign, so the sign is added separately. A zero
        // offset gets "+", which gives "+00:00".
        var hours = cTZone.GetUtcOffset(jsDate).ToString("hh");  
        var minutes = cTZone.GetUtcOffset(jsDate).ToString("mm");  
        var sign = cTZone.GetUtcOffset(jsDate) >= TimeSpan.Zero ? "+" : "-";

        // The sign, hours and minutes are spliced into the format string, so a zone nine hours
        // ahead yields a value ending in T23:59:59+09:00.
        newWorkerInfo.date_of_entry = jsDate.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hours + ":" + minutes);

        //expire_date_of_health_check
        str = ExpireDateOfHealthCheckCal._target.text;
        year = int.Parse(str.Substring(0, 4));
        month = int.Parse(str.Substring(5, 2));
        day = int.Parse(str.Substring(8, 2));
        jsDate = new DateTime(year, month, day, 23, 59, 59);

        // The offset is worked out again, as DST may differ on the expiry date.
        hours = cTZone.GetUtcOffset(jsDate).ToString("hh");
        minutes = cTZone.GetUtcOffset(jsDate).ToString("mm");
        sign = cTZone.GetUtcOffset(jsDate) >= TimeSpan.Zero ? "+" : "-";
        newWorkerInfo.expired_health_check = jsDate.ToString("yyyy-MM-ddTHH:mm:ss" + sign + hours + ":" + minutes);
        #endregion

        //입사일,건강검진 만료일

        newWorkerInfo.qualification = Qualification.GetValidText;
        newWorkerInfo.emergency_contact_number = EmergencyContactNumber.GetValidText;
        // float.Parse uses the current culture, as the validity check does, which refuses text
        // it can't read.
        newWorkerInfo.paid_per_date = float.Parse(PaidPerDate.GetValidText);

        // The panel is reset to the generic title and body so an earlier already-registered
        // message does not linger into the next result.
        Error.SetActive(false);

        ErrorMsgbody.text = "";     //clear
        ErrorMsgTitle.SetActive(true);
        ErrorMsgbody.gameObject.SetActive(true);
        ExistErrorMsgTitle.SetActive(false);
        ExistErrorMsgBody.SetActive(false);

        // The outcome is handled in PostWorkerInfoCallBack.
        NetworkManager.inst.PostWorkerInfo(ref newWorkerInfo, PostWorkerInfoCallBack);
    }

    private void PostWorkerInfoCallBack(ref Result result)
    {
        // The loading screen is hidden first, whatever the code.
        LoadingScreen.SetActive(false);
        string code = cachedError = result.result.code;
        // Only success leaves this state; every other code keeps the form with its entered values
        // and shows the error panel.
        if (code.Equals("FACE-F0000"))
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.FinishState);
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

        else if (code.Equals("RENVIRIX-W0008"))   //등록 시도한 정보가 이미 등록되어 있는 경우
        {
            // For a duplicate entry, the already-registered title and body replace the
            // code-and-message text.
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


    #endregion

    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {
        //랜드마크가 넘어오지 않았으므로, 분석하지 않음
    }


    void IStateMachine.DetectNOAction()
    {
        //nothing to do
    }

    void IStateMachine.Update()
    {
        #region KeyControl

        SetCurrentSelectUI();

        #endregion

        // Run every frame so each field's color follows the current input before Save is pressed.
        inputValidityInspector.CheckAllValidities();
    }

    void IStateMachine.Dispose()
    {
        print("RegisterInfoStatePC Dispose Start");

        this.gameObject.SetActive(false);
        Error.SetActive(false);

        print("RegisterInfoStatePC Dispose fin");
    }

    // controller changes call managed selectedUI 
    private void SetCurrentSelectUI()
    {
        // by mouse
        if (Input.GetMouseButtonDown(0))
        {
            // Hit-tests the click against this canvas only. The first hit, in raycast order, that
            // belongs to selectableUIList becomes the current index, so a later Tab moves on from
            // the clicked field.
            PointerEventData data = new PointerEventData(null);
            data.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            gr.Raycast(data, results);

            if (results.Count > 0)
            {
                foreach (var result in results)
                {
                    int idx = selectableUIList.FindIndex(0, (x) => { return x == result.gameObject.GetComponent<Selectable>(); });
                    if (idx >= 0)
                    {
                        currentSelectUIIdx = idx;
                        break;
                    }
                }
            }
        }

        // by tab
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Shift+Tab steps back and Tab steps forward, wrapping at both ends: with 5 entries,
            // Tab from index 4 goes to 0 and Shift+Tab from 0 goes to 4.
            if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                currentSelectUIIdx--;
                if (currentSelectUIIdx < 0)
                    currentSelectUIIdx = selectableUIList.Count - 1;
            }
            else
            {
                currentSelectUIIdx++;
                if (currentSelectUIIdx >= selectableUIList.Count)
                    currentSelectUIIdx = 0;
            }
            selectableUIList[currentSelectUIIdx].Select();
        }
    }
}
