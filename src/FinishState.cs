/*
 * Final screen of the flow, with one button going back to worker selection and one going home;
 * Init and Dispose just show and hide its object.
 */
using UnityEngine;
using UnityEngine.UI;

using Alchera;

public class FinishState : MonoBehaviour, IStateMachine
{
    [SerializeField] Button LogoutButton;
    [SerializeField] Button ContinueButton;
    [SerializeField] Button HomeButton;

    void IStateMachine.Setup()
    {
        ContinueButton.onClick.AddListener(() =>
        {
            // Returns straight to worker selection without passing through the home screen.
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectWorkerState);
        });

        HomeButton.onClick.AddListener(() =>
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
        });
    }

    void IStateMachine.Init()
    {
        print("FinishState Init Start");
        gameObject.SetActive(true);
        print("FinishState Init fin");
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
        print("FinishState Dispose Start");
        gameObject.SetActive(false);
        print("FinishState Dispose fin");
    }
}
