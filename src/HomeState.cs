/*
 * Home menu whose buttons lead to worker selection or login, or quit the application. Each Init
 * also sends a license activation request unless NetworkManager is set to its QA server. The body
 * carries the platform, a device fingerprint and app details, and a failed reply sends the app to
 * LicenseExpiredState with the server's message and code.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Alchera;


using UnityEngine.UI;


public class HomeState : MonoBehaviour, IStateMachine
{
    [SerializeField] Button RegisterButton;
    [SerializeField] Button LogoutButton;
    [SerializeField] Button QuitButton;

    void IStateMachine.Setup()
    {

        RegisterButton.onClick.AddListener(() => {

            FaceSceneBehavior.inst.ChangeState(
                FaceSceneBehavior.inst.SelectWorkerState);
        });
        LogoutButton.onClick.AddListener(() => {

            FaceSceneBehavior.inst.ChangeState(
                FaceSceneBehavior.inst.LoginState);
        });

        QuitButton.onClick.AddListener(() => {

            Application.Quit();
        });
    }

    void IStateMachine.Init()
    {
        print("HomeState Init Start");
        gameObject.SetActive(true);

        //license check
        if (NetworkManager.inst.UseQAServer == false)
        {
            try
            {
                var body = new POST_LicenseActivations();
                body.key = NetworkManager.inst.licenseKey;

                // Platforms not listed here leave os at its default value.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        body.os = "android";
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        body.os = "ios";
                        break;
                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WindowsEditor:
                        body.os = "windows";
                        break;
                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.OSXPlayer:
                        body.os = "macos";
                        break;
                }
                string fingerPrint = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                // Repeats the device id until it is at least 64 characters: a 40-character id
                // becomes 80, a 32-character id exactly 64.
                while (fingerPrint.Length < 64)
                {
                    fingerPrint += fingerPrint;
                }
                
                body.fingerprint = fingerPrint;
                body.hostname = Application.productName + "-" + SystemInfo.deviceUniqueIdentifier;
                body.appVersion = Application.version;
                body.userHash = Application.companyName;
                body.productId = NetworkManager.inst.productID;

                // On failure the message and code are copied into LicenseExpiredState before the
                // change, because its Init reads them into its text fields.
                NetworkManager.inst.PostLicenseActivations(body, (ref bool result, ref LicenseActivationsResult successResult, ref CryptlexResult failedResult) =>
                {
                    if (!result)
                    {
                        Debug.LogError("Failed to check license activation");
                        Debug.LogError("message: " + failedResult.message + ", code: " + failedResult.code);
                        // If the state is not a LicenseExpiredState the as-casts give null, and
                        // the resulting exception is caught here and logged instead of changing
                        // state.
                        try
                        {
                            (FaceSceneBehavior.inst.LicenseExpiredState as LicenseExpiredState).message = failedResult.message;
                            (FaceSceneBehavior.inst.LicenseExpiredState as LicenseExpiredState).code = failedResult.code;
                            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LicenseExpiredState);
                        }
                        catch(Exception e)
                        {
                            Debug.LogError("Failed to change state to LicenseExpiredState: " + e);
                        }
                    }
                    else
                    {
                        Debug.Log("Success to certificate the license");
                    }
                });
            }
            catch(Exception e)
            {
                Debug.LogError("Failed to check license: " + e);
            }
        }
        print("HomeState Init fin");
    }

    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {
        print("HomeState Detect YES");
        return;
    }

    void IStateMachine.DetectNOAction()
    {
        print("HomeState Detect NO");
        return; 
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
