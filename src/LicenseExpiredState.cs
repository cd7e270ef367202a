/*
 * Screen shown when license activation fails, displaying the message and code that HomeState
 * writes into its public fields; its only button quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using Alchera;

public class LicenseExpiredState : MonoBehaviour, IStateMachine
{
    [SerializeField] Text messageText = null;
    [SerializeField] Text codeText = null;
    [SerializeField] Button CloseAppBtn = null;

    [HideInInspector]public string message = null;
    [HideInInspector]public string code = null;

    public void DetectNOAction()
    {
        
    }

    public void DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {
        
    }

    public void Init()
    {
        print("LicenseExpiredState Init start");
        gameObject.SetActive(true);
        // Fields are copied once per Init, so they must be set before the state change and later
        // edits don't appear until the next Init.
        messageText.text = this.message;
        codeText.text = this.code;
        print("LicenseExpiredState Init end");
    }

    public void Setup()
    {
        CloseAppBtn.onClick.AddListener(() =>
        {
            Application.Quit();
        });
    }

    void IStateMachine.Update()
    {
        
    }

    public void Dispose()
    {
        print("LicenseExpiredState dispose start");
        gameObject.SetActive(false);
        print("LicenseExpiredState dispose end");
    }
}
