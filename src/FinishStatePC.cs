/*
 * Shows a finish panel whose two buttons move the PC face scene to the photo-registration state or
 * the home state. Setup only wires the buttons; Init shows the panel and Dispose hides it, while
 * face detection and per-frame updates do nothing here.
 */
using Alchera;
using UnityEngine;
using UnityEngine.UI;

public class FinishStatePC : MonoBehaviour, IStateMachine
{
    [SerializeField] Button ContinueButton;
    [SerializeField] Button HomeButton;

    /// <summary>
    /// AddListener appends, so calling Setup twice would make each click request the state change
    /// twice.
    /// </summary>
    void IStateMachine.Setup()
    {
        ContinueButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.RegisterPhotoState);
        });

        HomeButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.HomeState);
        });
    }

    void IStateMachine.Init()
    {
        print("FinishState Init Start");
        gameObject.SetActive(true);
        print("FinishState Init fin");
    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face) { }
    void IStateMachine.DetectNOAction() { }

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
