/*
 * Shows the home panel, whose single button moves the PC face scene to the photo-registration
 * state. Setup wires the button; Init and Dispose show and hide the panel, and the detection
 * callbacks only log.
 */
using Alchera;
using UnityEngine;
using UnityEngine.UI;

public class HomeStatePC : MonoBehaviour, IStateMachine
{
    [SerializeField] Button RegisterButton;

    void IStateMachine.Setup()
    {
        RegisterButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.RegisterPhotoState);
        });
    }

    void IStateMachine.Init()
    {
        print("HomeState Init Start");
        gameObject.SetActive(true);
        print("HomeState Init fin");
    }

    /// <summary>
    /// Face detection results are ignored here; both callbacks only print.
    /// </summary>
    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face)
    {
        print("HomeState Detect YES");
    }
    void IStateMachine.DetectNOAction()
    {
        print("HomeState Detect NO");
    }

    void IStateMachine.Update()
    {
    }

    void IStateMachine.Dispose()
    {
        print("HomeState Dispose Start");
        gameObject.SetActive(false);
        print("HomeState Dispose fin");
    }
}
