using UnityEngine;
using UnityEngine.UI;
using Alchera;
using Alchera.FaceLib;


/*
    Employee Register Default State
SelectDepartment => Photo => SelectWorker => Check => CreateEmployee => Finish
                                               |
                                           => Update => Finish
*/
public class CreateFinishState : MonoBehaviour, IStateMachine
{
    [SerializeField] Button LogoutButton, ContinueButton;

    void IStateMachine.Setup()
    {
#if UNITY_2017_3_OR_NEWER
        ContinueButton.onClick.AddListener(() => {
            PlayerPrefs.SetInt("Register Oneshot", 0);
            (FaceSceneBehavior.inst.SelectDepartmentState as DepartmentSelectState).disposeMode = DisposeMode.All;
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectWorkerState);
        });

        LogoutButton.onClick.AddListener(() => {
            PlayerPrefs.SetInt("Register Oneshot", 0);
            (FaceSceneBehavior.inst.SelectDepartmentState as DepartmentSelectState).disposeMode = DisposeMode.All;
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });
#endif
    }

    void IStateMachine.Init()
    {
        print("CreateFinishState Init Start");
        // The worker is registered, so the photo flags of its screens are cleared for the next one.
        ResetCreateWorkerState();
        ResetCheckWorkerInfoState();
        this.gameObject.SetActive(true);
        print("CreateFinishState Init fin");
    }

    void IStateMachine.DetectYESAction(ref Context context, ref FaceData face)
    {
        return;
    }

    void IStateMachine.DetectNOAction()
    {
        return;
    }

    void IStateMachine.Update()
    {
        return;
    }

    void IStateMachine.Dispose()
    {
        print("CreateFinishState Dispose Start");
        this.gameObject.SetActive(false);
        print("CreateFinishState Dispose fin");
    }

    private void ResetCreateWorkerState()
    {
        PlayerPrefs.SetInt("CheckWorkerInfoState-HasImageChanged", 0);
        PlayerPrefs.SetInt("CheckWorkerInfoState-hasProfileImage", 0);
        PlayerPrefs.SetInt("CreateWorkerState-FaceNotChanged", 0);
        PlayerPrefs.SetInt("Response-PhotoState-CreateWorkerState", 0);
    }
    private void ResetCheckWorkerInfoState()
    {
        PlayerPrefs.SetInt("CheckWorkerInfoState-FaceNotChanged", 0);
        PlayerPrefs.SetInt("Response-PhotoState-CheckWorkerInfoState", 0);

        (FaceSceneBehavior.inst.CheckWorkerInfoState as CheckWorkerInfoState).postWorkerForm.face = null;
    }
}
