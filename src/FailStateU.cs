/*
 * Runs a failure screen in the face-scene state machine that counts down and then returns to
 * PhotoState, or returns at once when the home button is pressed. Init restarts the countdown from
 * backToPhotoCount and shows the screen, Update ticks it and updates the button label each frame,
 * and Dispose only hides the screen.
 */
using Alchera;
using UnityEngine;
using UnityEngine.UI;

public class FailStateU : MonoBehaviour, IStateMachine
{

    [SerializeField] Button HomeButton;
    [SerializeField] float backToPhotoCount = 5;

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

        print("FailStateU Init Start");

        this.gameObject.SetActive(true);

        print("FailStateU Init fin");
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
        // Time.deltaTime makes the countdown follow real seconds whatever the frame rate; the
        // change fires on the first frame the value goes negative.
        _backToPhotoCount -= Time.deltaTime;
        HomeButton.GetComponentInChildren<Text>().text = $"{SelectLanguageU.inst.Finish}{Mathf.Ceil(_backToPhotoCount)}";
        if (_backToPhotoCount < 0)
        {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState);
        }
    }

    void IStateMachine.Dispose()
    {
        print("FailStateU Dispose Start");

        this.gameObject.SetActive(false);

        print("FailStateU Dispose fin");
    }
}
