/*
 * Runs the admin login screen: two text fields checked every frame, Tab and mouse focus tracking,
 * and a login request whose success moves the scene to photo registration. Setup registers the
 * field checks with an InputValidityInspector and fetches the GraphicRaycaster that Update needs.
 * Init clears the fields, the error text and the credentials and token held by NetworkManager.
 * Login, reached from the button or the Enter key, sends the field text only when the inspector's
 * check passes.
 */
using Alchera;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoginStatePC : MonoBehaviour, IStateMachine
{
    [SerializeField] Button LoginButton;
    [SerializeField] AdvancedInputField ID;
    [SerializeField] AdvancedInputField Password;
    [SerializeField] Text Error;

    

    [SerializeField] List<Selectable> selectableUIList;
    /// <summary>
    /// Index into selectableUIList of the field that has focus; Tab and Shift+Tab step from it, and
    /// a mouse click on a listed field moves it there.
    /// </summary>
    int currentSelectUIIdx;

   [SerializeField] Color validColor = new Color32(255, 255, 255, 255);
   [SerializeField] Color errorColor = new Color32(255, 225, 225, 255);

    GraphicRaycaster gr;

    InputValidityInspector inputValidityInspector = new InputValidityInspector();
    void IStateMachine.Setup()
    {
        gr = GetComponent<GraphicRaycaster>();


        LoginButton.onClick.AddListener(() =>
        {

        Login();
           
        });

        // using lambda
        ID.checkList.Add(() =>
        {
            // if ID is empty => false
            if (ID.input.text == "")
            {
                // Besides returning the result, the check paints the field background, so each run
                // refreshes the highlight: errorColor while empty, validColor otherwise.
                ID.GetComponent<Image>().color = errorColor;
                return false;
            }

                ID.GetComponent<Image>().color = validColor;
            return true;
        });


        // Formatting returns the raw input text, with no trimming or reshaping.
        ID.formattingText = () =>
        {
            return ID.input.text;
        };
        
        inputValidityInspector.advancedInputs.Add(ID);


        Password.checkList.Add(() =>
        {
            // if Password is empty => false
            if (Password.input.text == "")
            {
                Password.GetComponent<Image>().color = errorColor;
                return false;
            }
            
            Password.GetComponent<Image>().color = validColor;
            return true;
        });
        Password.formattingText = () =>
        {
            return Password.input.text;
        };


        inputValidityInspector.advancedInputs.Add(Password);

       

    }

    void IStateMachine.Init()
    {
        print("LoginStatePC Init Start");
        
        gameObject.SetActive(true);
        Error.text = "";
        ID.input.text = "";
        Password.input.text = "";

        // Focus starts on the first listed field; the Count check keeps an empty list from
        // throwing here.
        currentSelectUIIdx = 0;
        if(selectableUIList.Count > 0)
            selectableUIList[0].Select();

        // Entering this state drops any admin credentials and token that NetworkManager holds.
        NetworkManager.inst.AdminID = "";
        NetworkManager.inst.AdminPW = "";
        NetworkManager.inst.currentToken = "";
        print("LoginStatePC Init fin");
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

        // The callback runs when the server answers; only code 200 leaves this screen, and any
        // other code stays here and shows the code together with the result's expire value.
        NetworkManager.inst.PostAdminUserLogin(ref adUser, (ref AdminLoginResult result) => {

            int code = result.code;
            if (code == 200)
            {
                print(string.Format("PostAdminUserLogin Result {0}", result.code));

                FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.RegisterPhotoState);
            }
            else
            {
                string errorString = string.Format("Login error {0} : {1}", result.code, result.expire);

                // Drops the last character of the formatted message; errorString always has at
                // least one character.
                Error.text = errorString.Remove(errorString.Length - 1);
            }
        });
    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face)
    {
        print("LoginStatePC Detect YES");
    }

    void IStateMachine.DetectNOAction()
    {
        print("LoginStatePC Detect NO");
    }

    void IStateMachine.Update()
    {

        
        SetCurrentSelectUI();
        // The inspector check runs every frame as well as in Login, with its result ignored here.
        inputValidityInspector.CheckAllValidities();

        if (Input.GetKeyDown(KeyCode.Return))
        {
            Login();
        }
    }

    void SetCurrentSelectUI()
    {
        // A left click is raycast against this canvas; the first hit whose Selectable is in the
        // list becomes the current index, so a later Tab continues from the clicked field rather
        // than from the last tabbed one.
        if (Input.GetMouseButtonDown(0))
        {
            PointerEventData ped = new PointerEventData(null);
            ped.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();

            gr.Raycast(ped, results);

            if (results.Count > 0)
            {
                foreach (RaycastResult result in results)
                {
                    int index = selectableUIList.FindIndex(0, (x) =>
                    {
                        return x == result.gameObject.GetComponent<Selectable>();
                    });
                    if (index >= 0)
                    {
                        currentSelectUIIdx = index;
                        break;
                    }
                }
            }
        }



        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Shift+Tab walks backwards with wraparound: with three fields, index 0 goes to -1 and
            // wraps to 2, while plain Tab from 2 goes to 3 and wraps to 0.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                currentSelectUIIdx--;

                if (currentSelectUIIdx < 0)
                {
                    currentSelectUIIdx = selectableUIList.Count - 1;
                }
            }
            else
            {
                currentSelectUIIdx++;

                if (currentSelectUIIdx >= selectableUIList.Count)
                {
                    currentSelectUIIdx = 0;
                }
            }

            selectableUIList[currentSelectUIIdx].Select();
        }
    }

    void IStateMachine.Dispose()
    {

        print("LoginStatePC Dispose Start");
        gameObject.SetActive(false);            

        print("LoginStatePC Dispose fin");
    }

}
