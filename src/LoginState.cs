using Alchera;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Admin login screen of the registration tablet. It checks that both fields are filled, posts the
/// credentials, and goes to the home screen on success.
/// </summary>
public class LoginState : MonoBehaviour, IStateMachine
{
    [SerializeField] Button LoginButton;
    [SerializeField] AdvancedInputField ID;
    [SerializeField] AdvancedInputField Password;
    [SerializeField] Text Error;

    [SerializeField] Color validColor = new Color32(255, 255, 255, 255);
    [SerializeField] Color errorColor = new Color32(255, 225, 225, 255);

    InputValidityInspector inputValidityInspector = new InputValidityInspector();
    void IStateMachine.Setup()
    {
        LoginButton.onClick.AddListener(() =>
        {
            Login();
        });

        // An empty field is coloured and stops the login.
        ID.checkList.Add(() =>
        {
            if (ID.input.text == "")
            {
                ID.GetComponent<Image>().color = errorColor;
                return false;
            }
            ID.GetComponent<Image>().color = validColor;
            return true;
        });
        inputValidityInspector.advancedInputs.Add(ID);

        Password.checkList.Add(() =>
        {
            if (Password.input.text == "")
            {
                Password.GetComponent<Image>().color = errorColor;
                return false;
            }
            Password.GetComponent<Image>().color = validColor;
            return true;
        });
        inputValidityInspector.advancedInputs.Add(Password);
    }

    void IStateMachine.Init()
    {
        print("LoginState Init Start");
        gameObject.SetActive(true);
        Error.text = "";
        ID.input.text = "";
        Password.input.text = "";

        // Clears the admin credentials and token so that returning here logs the admin out.
        NetworkManager.inst.AdminID = "";
        NetworkManager.inst.AdminPW = "";
        NetworkManager.inst.currentToken = "";
        print("LoginState Init fin");
    }

    void Login()
    {
        if (!inputValidityInspector.CheckAllValidities())
        {
            print("Invalid Input Detected");
            return;
        }

        Error.text = "";

        Post_AdminUser adUser = new Post_AdminUser();
        adUser.username = ID.GetValidText;
        adUser.password = Password.GetValidText;

        NetworkManager.inst.PostAdminUserLogin(ref adUser, (ref AdminLoginResult result) => {
            if (result.code == 200)
            {
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
            }
            else
            {
                string errorCode = string.Format("Login error {0} : {1}", result.code, result.expire);
                Error.text = errorCode.Remove(errorCode.Length - 1);
            }
        });
    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face)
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
        print("LoginState Dispose Start");
        gameObject.SetActive(false);
        print("LoginState Dispose fin");
    }
}
