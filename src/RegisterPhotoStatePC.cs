/*
 * Runs the screen shown before capture: the capture button or the Return key moves to PhotoState,
 * and the back button moves to HomeState. Setup wires the buttons once, Init and Dispose show and
 * hide the screen, and the detect callbacks only log.
 */
using UnityEngine;
using UnityEngine.UI;

public class RegisterPhotoStatePC : MonoBehaviour, IStateMachine
{

    [SerializeField] Button CaptureButton;
    [SerializeField] Button BackButton;

    void IStateMachine.Setup()
    {
        CaptureButton.onClick.AddListener(() =>
        {
            Alchera.FaceSceneBehaviorPC.inst.ChangeState(Alchera.FaceSceneBehaviorPC.inst.PhotoState);
        });

        BackButton.onClick.AddListener(() =>
        {
            Alchera.FaceSceneBehaviorPC.inst.ChangeState(Alchera.FaceSceneBehaviorPC.inst.HomeState);
        });
    }

    void IStateMachine.Init()
    {
        print("RegisterPhotoStatePC Init Start");

        this.gameObject.SetActive(true);

        print("RegisterPhotoStatePC Init fin");

    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref Alchera.FaceData face)
    {
        //nothing to do
        print("RegisterPhotoStatePC Detect Yes");
    }


    void IStateMachine.DetectNOAction()
    {
        //nothing to do
        print("RegisterPhotoStatePC Detect NO");
    }

    void IStateMachine.Update()
    {
        // Return is polled each Update as the keyboard equivalent of the capture button.
        if (Input.GetKeyDown(KeyCode.Return))
            Alchera.FaceSceneBehaviorPC.inst.ChangeState(Alchera.FaceSceneBehaviorPC.inst.PhotoState);
    }

    void IStateMachine.Dispose()
    {
        print("RegisterPhotoStatePC Dispose Start");

        this.gameObject.SetActive(false);

        print("RegisterPhotoStatePC Dispose fin");
    }
}
