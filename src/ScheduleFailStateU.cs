/*
 * Shows the company and worker name for a scheduling failure, then returns to the photo state when
 * Home is pressed or the countdown passes zero. SetString fills the texts and must run before
 * ChangeState. Dispose clears the texts again.
 */
using Alchera;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

// state ScheduleFail
public class ScheduleFailStateU : MonoBehaviour, IStateMachine
{
    [SerializeField]
    private Button HomeButton;
    [SerializeField]
    private Text Company;
    [SerializeField]
    private Text Name;
    /// <summary>
    /// Seconds before returning automatically; Setup and each Init reset the working counter from
    /// it.
    /// </summary>
    [SerializeField] private float backToPhotoCount = 5.0f;
    /// <summary> 
    /// Update에서 backToPhotoCount가 iterate하는 결과를 backup하는 변수
    /// </summary>
    private float _backToPhotoCount;
    #region IStateMachine Implementation
    void IStateMachine.Setup()
    {
        _backToPhotoCount = backToPhotoCount;
        HomeButton.onClick.AddListener(() => {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState); });
    }
    void IStateMachine.Init()
    {
        _backToPhotoCount = backToPhotoCount;
        print("ScheduleFailStateU Init Start");
        gameObject.SetActive(true);
        print("ScheduleFailStateU Init fin");
    }
    
    /// <summary>
    /// Returns this, so the caller can fill the state and pass it to ChangeState in one expression.
    /// </summary>
    public IStateMachine SetString(string company, string name)
    {
        Company.text = company;
        Name.text = name;
        return this;
    }
    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face) { }
    void IStateMachine.DetectNOAction() { }
    void IStateMachine.Update()
    {
        // The button label shows the Finish text followed by the seconds left, rounded up, so 0.3
        // left reads 1.
        _backToPhotoCount -= Time.deltaTime;

        //lang
        HomeButton.GetComponentInChildren<Text>().text = string.Format("{0}{1}", SelectLanguageU.inst.Finish, Mathf.Ceil(_backToPhotoCount));

        if (_backToPhotoCount < 0)
        {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState);
        }
    }
    void IStateMachine.Dispose()
    {
        Company.text = "";
        Name.text = "";
        print("ScheduleFailStateU Dispose Start");
        gameObject.SetActive(false);
        print("ScheduleFailStateU Dispose fin");
    }
    #endregion

}
