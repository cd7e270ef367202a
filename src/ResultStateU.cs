/*
 * Shows the outcome of an attendance check. Init blanks the sheet, picks the time caption from the
 * stored log mode and calls PostWorkerAttend. That method wraps the captured face bytes in a
 * 112×112 texture, shows the loading screen, and posts the image as a JPEG together with the log
 * type. The reply code then chooses between filling the worker sheet, showing the in-panel error
 * box, or switching to the schedule-fail, date-expired or fail state. Update counts down from
 * backToPhotoCount and returns to the photo state, and Dispose destroys the picture texture made
 * for this visit.
 */
using Alchera;
using System;
using UnityEngine;
using UnityEngine.UI;

// state Result
public class ResultStateU : MonoBehaviour, IStateMachine
{
    
    [SerializeField] private Button OKButton;

    #region OK sheet
    [SerializeField] private Image PersonPicture;
    [SerializeField] private Text TimeTitleText;

    [SerializeField] private Text EntryTime;
    [SerializeField] private Text EntryDay;
    [SerializeField] private Text AMPM;

    [Space]
    [SerializeField] private Text NameText;
    [SerializeField] private Text CompanyText;
    [SerializeField] private Text DateOfEntry;
    [SerializeField] private Text ExpireDateOfHealthCheck;
    #endregion

    /// <summary>
    /// Seconds the result stays up before returning to the camera; Setup and every Init copy it
    /// into the working counter.
    /// </summary>
    [SerializeField] private float backToPhotoCount = 5.0f;
    /// <summary> 
    /// Update에서 backToPhotoCount가 iterate하는 결과를 backup하는 변수
    /// </summary>
    private float _backToPhotoCount;

    [Header("Server Error")]
    public GameObject Error;
    [Header("LoadingScreen")]
    public GameObject LoadingScreen;
    public Text ErrorMsgbody;
    [SerializeField] private Button BacktoHomeButton;

    #region IStateMachine Implementation
    void IStateMachine.Setup()
    {
        _backToPhotoCount = backToPhotoCount;
        OKButton.onClick.AddListener(() => {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState); });

        BacktoHomeButton.onClick.AddListener(() => {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.LoginState); });
    }
    void IStateMachine.Init()
    {
        print("ResultStateU Init Start");
        _backToPhotoCount = backToPhotoCount;

        // Reads the same "logmode" key the login toggle writes: 1 gives the entry caption, any
        // other value the exit caption.
        if (PlayerPrefs.GetInt("logmode", 1) == 1)
        {
            TimeTitleText.text = "Entry Time";
        }
        else
        {
            TimeTitleText.text = "Exit Time";
        }

        NameText.text = "";
        CompanyText.text = "";
        DateOfEntry.text = "";
        ExpireDateOfHealthCheck.text = "";
        EntryTime.text = "";
        EntryDay.text = "";
        AMPM.text = "";

        // The request starts before the panel is shown, so the fields stay blank until the reply
        // fills them.
        PostWorkerAttend();
        gameObject.SetActive(true);
        print("ResultStateU Init fin");
    }
    public void PostWorkerAttend()
    {
        // A new texture and sprite are made on every visit; Dispose destroys them, so repeated
        // visits do not pile them up.
        Texture2D captureTexture = new Texture2D(112, 112, TextureFormat.RGB24, false);
        Rect rec = new Rect(0, 0, captureTexture.width, captureTexture.height);
        PersonPicture.sprite = Sprite.Create(captureTexture, rec, new Vector2(0.5f, 0.5f));

        // RGB24 without mipmaps at 112×112 expects 112×112×3 = 37,632 bytes; Apply then uploads
        // them.
        captureTexture.LoadRawTextureData(TextureToImageData.inst.offMaskFaceImage);
        captureTexture.Apply();
        PersonPicture.material.mainTexture = captureTexture;

        var postWorkerAttend = new POST_WorkerAttend();
        LoadingScreen.SetActive(true);
        Error.SetActive(false);
        ErrorMsgbody.text = "";
        // The server receives the same pixels that are shown, encoded as a JPEG.
        postWorkerAttend.face_image = captureTexture.EncodeToJPG();
        // Sends the stored mode, 1 or 2, the same value that chose the caption in Init.
        postWorkerAttend.log_type = PlayerPrefs.GetInt("logmode", 1);

        NetworkManager.inst.PostWorkerAttend(ref postWorkerAttend, delegate (ref WorkerAttendResult result)
        {
            // The loading screen closes first, whatever the reply.
            LoadingScreen.SetActive(false);
            var code = result.result.code;
            // Three codes fill the worker sheet; the next seven show the code and message in the
            // error box, as do any codes not listed.
            if (code.Equals("FACE-F0000") || code.Equals("FACE-F0017") || code.Equals("FACE-F0018"))
            {
                SetWorkerInfo(ref result);
            }
            else if (code.Equals("FACE-F0002") ||
                     code.Equals("FACE-F0009") ||
                     code.Equals("FACE-F0019") ||
                     code.Equals("FACE-F0007") ||
                     code.Equals("FACE-F0008") ||
                     code.Equals("FACE-F0020") ||
                     code.Equals("FACE-F0021"))
            {
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            }
            else if (code.Equals("FACE-F0099"))
            {
                // SetString fills company and name and returns the state itself, so it can be
                // passed straight to ChangeState.
                FaceSceneBehaviorU.inst.ChangeState((FaceSceneBehaviorU.inst.ScheduleFailState as ScheduleFailStateU).SetString(result.worker_info.company_name, result.worker_info.worker_name));
            }
            else if (code.Equals("FACE-F0100"))
            {
                FaceSceneBehaviorU.inst.ChangeState((FaceSceneBehaviorU.inst.DateExpiredState as DateExpiredStateU).SetString(result.worker_info.company_name, result.worker_info.worker_name));
            }
            else if (code.Equals("FACE-F0010"))
            {
                // Takes the part after the first dash: a message "A-W0006 x" starts it with
                // "W0006", which goes to FailState, while anything else, a message without a dash
                // included, shows the error box.
                string[] parts = result.result.message.Split('-');
                print(parts.Length > 1 ? parts[1] : "");
                if (parts.Length > 1 && parts[1].StartsWith("W0006"))
                    FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.FailState);
                
                else
                {
                    Error.SetActive(true);
                    ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
                }

            }
            else
            {
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            }
        });
    }
    private void SetWorkerInfo(ref WorkerAttendResult result)
    {
        Debug.LogWarning(result.result.code + " " + result.result.message);
        NameText.text = result.worker_info.worker_name;
        CompanyText.text = result.worker_info.company_name;


        string tempDate = result.worker_info.date_of_entry;
        // Fixed-position parse: year at 0–3, month 5–6, day 8–9, hour 11–12, minute 14–15, second
        // 17–18; the separators between them are never checked.
        int tempYear = Int32.Parse(tempDate.Substring(0, 4));
        int tempMonth = Int32.Parse(tempDate.Substring(5, 2));
        int tempDay = Int32.Parse(tempDate.Substring(8, 2));
        int tempHour = Int32.Parse(tempDate.Substring(11, 2));
        int tempMin = Int32.Parse(tempDate.Substring(14, 2));
        int tempSec = Int32.Parse(tempDate.Substring(17, 2));
        // The constructed DateTime has Kind Unspecified, which ToLocalTime treats as UTC, so the
        // server time is shifted into the device's zone.
        DateTime dateOfEntry = new DateTime(tempYear, tempMonth, tempDay, tempHour, tempMin, tempSec).ToLocalTime();

        string tempDate2 = result.worker_info.expired_health_check;
        int tempYear2 = Int32.Parse(tempDate2.Substring(0, 4));
        int tempMonth2 = Int32.Parse(tempDate2.Substring(5, 2));
        int tempDay2 = Int32.Parse(tempDate2.Substring(8, 2));
        int tempHour2 = Int32.Parse(tempDate2.Substring(11, 2));
        int tempMin2 = Int32.Parse(tempDate2.Substring(14, 2));
        int tempSec2 = Int32.Parse(tempDate2.Substring(17, 2));
        DateTime expireDateOfHealthCheck = new DateTime(tempYear2, tempMonth2, tempDay2, tempHour2, tempMin2, tempSec2).ToLocalTime();

        DateOfEntry.text = dateOfEntry.ToString("yyyy-MM-dd");
        ExpireDateOfHealthCheck.text = expireDateOfHealthCheck.ToString("yyyy-MM-dd");

        string tempDate3 = result.worker_info.time_stamp;
        int tempYear3 = Int32.Parse(tempDate3.Substring(0, 4));
        int tempMonth3 = Int32.Parse(tempDate3.Substring(5, 2));
        int tempDay3 = Int32.Parse(tempDate3.Substring(8, 2));
        int tempHour3 = Int32.Parse(tempDate3.Substring(11, 2));
        int tempMin3 = Int32.Parse(tempDate3.Substring(14, 2));
        int tempSec3 = Int32.Parse(tempDate3.Substring(17, 2));
        DateTime timeStamp = new DateTime(tempYear3, tempMonth3, tempDay3, tempHour3, tempMin3, tempSec3).ToLocalTime();

        // Uses a 12-hour clock with the AM/PM marker in its own text, and "ddd" appends the
        // abbreviated day name, both in the current culture; 14:07 shows "02:07" with marker "PM".
        EntryTime.text = timeStamp.ToString("hh:mm");
        EntryDay.text = timeStamp.ToString("yyyy-MM-dd ddd");
        AMPM.text = timeStamp.ToString("tt");

    }
    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face) { }
    void IStateMachine.DetectNOAction() { }
    void IStateMachine.Update()
    {
        // The countdown runs whether or not the reply has come back or the error box is up; Ceil
        // shows whole seconds rounded up, so 4.2 left reads 5.
        _backToPhotoCount -= Time.deltaTime;

        //lang
        OKButton.GetComponentInChildren<Text>().text = string.Format("{0}{1}",SelectLanguageU.inst.Finish,  Mathf.Ceil(_backToPhotoCount));

        if (_backToPhotoCount < 0)
        {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState);
        }
    }
    void IStateMachine.Dispose()
    {
        print("ResultStateU Dispose Start");
        // Destroys the texture and sprite that PostWorkerAttend created for this visit.
        Destroy(PersonPicture.material.GetTexture("_MainTex"));
        Destroy(PersonPicture.sprite);

        gameObject.SetActive(false);
        print("ResultStateU Dispose fin");
    }
    #endregion
}
