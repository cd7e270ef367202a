/*
 * Shows a finish screen with three exits: Continue goes to the worker-select state, Home to the
 * home state and Logout to login. Init hides the worker-select state's object before activating
 * its own, and Dispose only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using Alchera;

public class UpdateFinishState : MonoBehaviour, IStateMachine
{
    [SerializeField]
    private Button LogoutButton;
    [SerializeField]
    private Button ContinueButton;
    [SerializeField]
    private Button HomeButton;

    void IStateMachine.Setup()
    {
        ContinueButton.onClick.AddListener(() =>
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectWorkerState);
        });

        HomeButton.onClick.AddListener(() =>
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
        });

        LogoutButton.onClick.AddListener(() => {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });
    }

    /// <summary>
    /// Deactivates the worker-select state's GameObject and then activates this one, so only this
    /// screen is visible.
    /// </summary>
    void IStateMachine.Init()
    {
        print("UpdateFinishState Init Start");
        (FaceSceneBehavior.inst.SelectWorkerState as WorkerSelectState).gameObject.SetActive(false);
        this.gameObject.SetActive(true);
        print("UpdateFinishState Init fin");
    }

    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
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
        print("UpdateFinishState Dispose Start");
        this.gameObject.SetActive(false);
        print("UpdateFinishState Dispose fin");
    }
}
