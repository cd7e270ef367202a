/*
 * Shows the registration entry screen as one state of FaceSceneBehavior. The capture button or the
 * Return key moves to PhotoState, and the back button moves to HomeState. The face-detection
 * callbacks only log.
 */
using Alchera;
using Alchera.FaceLib;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class RegisterPhotoState : MonoBehaviour, IStateMachine
{
    [SerializeField]
    private Button CaptureButton;
    [SerializeField]
    private Button BackButton;


    /// <summary>
    /// AddListener appends a handler on each call, so running Setup twice would make each click
    /// switch state twice.
    /// </summary>
    void IStateMachine.Setup()
    {
        CaptureButton.onClick.AddListener(() =>
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.PhotoState);
        });

        BackButton.onClick.AddListener(() =>
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
        });
    }
    void IStateMachine.Init()
    {
        print("RegisterPhotoState Init Start");
        gameObject.SetActive(true);
        print("RegisterPhotoState Init fin");
    }

    void IStateMachine.DetectYESAction(ref Context context, ref FaceData face)
    {
        print("RegisterPhotoState Detect Yes");
    }

    void IStateMachine.DetectNOAction()
    {
        print("RegisterPhotoState Detect NO");
    }

    /// <summary>
    /// Return triggers the same switch as CaptureButton. It is checked once per frame while this
    /// state is active.
    /// </summary>
    void IStateMachine.Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.PhotoState);
        }
    }
    /// <summary>
    /// Hiding the GameObject is all the cleanup this state needs, because it holds no loaded data.
    /// </summary>
    void IStateMachine.Dispose()
    {
        print("RegisterPhotoState Dispose Start");

        gameObject.SetActive(false);
        print("RegisterPhotoState Dispose fin");
    }
}
