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
public class CreateDepartmentFinishState : MonoBehaviour, IStateMachine
{
    [SerializeField] Button LogoutButton, ContinueButton;


    void IStateMachine.Setup()
    {
#if UNITY_2017_3_OR_NEWER
        ContinueButton.onClick.AddListener(() => {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectDepartmentState);
        });

        LogoutButton.onClick.AddListener(() => {
            (FaceSceneBehavior.inst.SelectDepartmentState as DepartmentSelectState).disposeMode = DisposeMode.All;
            (FaceSceneBehavior.inst.SelectDepartmentState as DepartmentSelectState).gameObject.SetActive(false);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });
#endif
        return;
    }

    void IStateMachine.Init()
    {
        print("UpdateFinishState Init Start");
        this.gameObject.SetActive(true);
        print("UpdateFinishState Init fin");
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
        print("UpdateFinishState Dispose Start");
        this.gameObject.SetActive(false);
        print("UpdateFinishState Dispose fin");
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
