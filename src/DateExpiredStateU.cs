/*
 * Runs a timed screen in the face-scene state machine that shows a company and a name, counts
 * down, then returns to the photo state. SetString fills the two labels and hands back this object
 * as an IStateMachine. Init restarts the countdown and shows the screen. Update ticks the
 * countdown each frame and changes to PhotoState once it drops below zero; the home button does
 * the same at once. Dispose clears both labels and hides the screen.
 */
using Alchera;
using UnityEngine;
using UnityEngine.UI;

public class DateExpiredStateU : MonoBehaviour, IStateMachine
{

    [SerializeField] Button HomeButton;
    [SerializeField] float backToPhotoCount = 5;
    [SerializeField] Text Company;
    [SerializeField] Text Name;

    /// <summary>
    /// Working copy of backToPhotoCount, reset in Setup and on each Init so every visit starts the
    /// full countdown.
    /// </summary>
    float _backToPhotoCount;

    void IStateMachine.Setup()
    {
        _backToPhotoCount = backToPhotoCount;
        HomeButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState);
        });
    }
    void IStateMachine.Init()
    {
        _backToPhotoCount = backToPhotoCount;

        print("DateExpiredStateU Init Start");

        this.gameObject.SetActive(true);

        print("DateExpiredStateU Init Fin");
    }

    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {
        //nothing to do
    }


    void IStateMachine.DetectNOAction()
    {
        //nothing to do
    }

    void IStateMachine.Update()
    {
        _backToPhotoCount -= Time.deltaTime;
        // Ceil shows whole seconds: with the default 5, the label reads 5 until a full second has
        // passed, then 4.
        HomeButton.GetComponentInChildren<Text>().text = $"{SelectLanguageU.inst.Finish}{Mathf.Ceil(_backToPhotoCount)}";
        if (_backToPhotoCount < 0)
        {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState);
        }
    }

    void IStateMachine.Dispose()
    {
        Company.text = "";
        Name.text = "";

        print("DateExpiredStateU Dispose Start");

        this.gameObject.SetActive(false);

        print("DateExpiredStateU Dispose fin");
    }
    public IStateMachine SetString(string company, string name)
    {
        Company.text = company;
        Name.text = name;
        return this;
    }

}
