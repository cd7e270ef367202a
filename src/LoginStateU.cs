/*
 * Runs the administrator sign-in panel as one state of the scene's state machine. Setup wires the
 * log-mode toggle, the login button and a non-empty check on both fields. Init clears the fields,
 * the stored admin credentials and the token, then pauses the camera. Update tracks which control
 * has focus, re-runs the field checks so their colours follow typing, and treats Return like the
 * button. Login sends the entered name and password and moves to the photo state only on a 200
 * reply. Dispose hides the panel and restarts the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alchera;
using Newtonsoft.Json;
using System.Linq;

// Panel 2
public class LoginStateU : MonoBehaviour, IStateMachine
{
    [SerializeField] private Button LoginButton;

    /// <summary> This version supports AdvancedInputField only so far!! </summary>
    [SerializeField] private AdvancedInputField ID;
    [SerializeField] private AdvancedInputField Password;
    
    [SerializeField] private Text Error;
    /// <summary>
    /// The order of this list is the Tab order, and currentSelectUIIdx indexes into it.
    /// </summary>
    [SerializeField] private List<Selectable> selectableUIList;
    /// <summary>
    /// Index into selectableUIList of the focused control; clicks and Tab move it, and Tab wraps it
    /// at both ends.
    /// </summary>
    int currentSelectUIIdx;
    GraphicRaycaster gr;
    [SerializeField] private Toggle logModeToggle;

    /// <summary> // color between 0 and 255, alpha 255</summary>
    [SerializeField] private Color validColor = new Color32(255, 255, 255, 255);
    [SerializeField] private Color errorColor = new Color32(255, 225, 225, 255);

    private InputValidityInspector inputValidityInspector = new InputValidityInspector();

    #region IStateMachine Implementation
    void IStateMachine.Setup()
    {
        // The log mode is kept in the PlayerPrefs key "logmode": toggle on stores 2, toggle off
        // stores 1, and the result panel reads the same key.
        logModeToggle.onValueChanged.AddListener(flag =>
        {
            print("LogToggle " + flag);
            PlayerPrefs.SetInt("logmode",flag ? 2 : 1);
        });

        // A missing key defaults to 1, so the toggle starts off on a first run, and any stored
        // value other than 1 turns it on; the listener is already attached, so this assignment can
        // write the value back.
        var loadModVal = PlayerPrefs.GetInt("logmode", 1);
        logModeToggle.isOn = !(loadModVal == 1);
        
        gr = GetComponent<GraphicRaycaster>();
        LoginButton.onClick.AddListener(() =>
        {
            Login();
        });

        //sample
        ID.checkList.Add
            (
                () =>
                {
                    // The check both decides validity and paints the field, errorColor when empty
                    // and validColor otherwise; Update runs it every frame, so the colour tracks
                    // typing.
                    if (ID.input.text == "")
                    {
                        ID.GetComponent<Image>().color = errorColor; return false;
                    }
                    ID.GetComponent<Image>().color = validColor;
                    return true;
                }
            );
        // Returns the raw text unchanged; GetValidText hands back whatever this returns.
        ID.formattingText =
            () => {
                return ID.input.text;
            };
        inputValidityInspector.advancedInputs.Add(ID);

        Password.checkList.Add
            (
                () =>
                {
                    if (Password.input.text == "")
                    {
                        Password.GetComponent<Image>().color = errorColor; return false;
                    }
                    Password.GetComponent<Image>().color = validColor;
                    return true;
                }
            );
        Password.formattingText =
            () => {
                return Password.input.text;
            };

        inputValidityInspector.advancedInputs.Add(Password);
    }
    void IStateMachine.Init()
    {
        print("LoginStateU Init Start");
        gameObject.SetActive(true);
        Error.text = "";
        ID.input.text = "";
        Password.input.text = "";
        
        // Focuses the first control so typing lands there without a click.
        currentSelectUIIdx = 0;
        if (selectableUIList.Count > 0)
            selectableUIList[0].Select();

        // Every visit starts signed out, so nothing from an earlier session is sent again.
        NetworkManager.inst.AdminID = "";
        NetworkManager.inst.AdminPW = "";
        NetworkManager.inst.currentToken = "";

        // The camera stays paused while signing in; Dispose resumes it.
        ReadWebcam.instance.PauseCamera();
        print("LoginStateU Init fin");
    }
    private void Login()
    {
        // GetValidText throws when a check fails, so validating first keeps the two reads below
        // from throwing and also colours the empty fields.
        if (inputValidityInspector.CheckAllValidities() == false)
        { print("Invalid Input Detected"); return; }

        Error.text = "";
        var postAdminUser = new Post_AdminUser();
        postAdminUser.username = ID.GetValidText;
        postAdminUser.password = Password.GetValidText;

        // The reply arrives in this callback; any code other than 200 keeps the panel open and
        // shows the code with the expire field.
        NetworkManager.inst.PostAdminUserLogin(ref postAdminUser, delegate (ref AdminLoginResult result) {
            var code = result.code;
            if (code == 200)
            {
                print(string.Format("PostAdminUserLogin Result {0}", result.code));
                FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.PhotoState);
            }
            else
            {
                var errorString = string.Format("Login error {0} : {1}", result.code, result.expire);
                // Remove cuts the final character of the formatted text before it is shown.
                Error.text = errorString.Remove(errorString.Length - 1);
            }
        });
    }
    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face) { }
    void IStateMachine.DetectNOAction() { }
    void IStateMachine.Update()
    {
        SetCurrentSelectUI();
        // The result is ignored; the call runs for the colouring its checks apply.
        inputValidityInspector.CheckAllValidities();
        // other updater routine should be placed here
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Return takes the same path as the button, validation included.
            Login();
        }
    }
    private void SetCurrentSelectUI()
    {
        //mouse check
        if (Input.GetMouseButtonDown(0))
        {
            PointerEventData pointerEventData = new PointerEventData(null);
            pointerEventData.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            // Only graphics under this panel's GraphicRaycaster are hit; the first hit that is a
            // listed control sets the index, and clicks elsewhere leave it unchanged.
            gr.Raycast(pointerEventData, results);
            if (results.Count > 0)
            {
                foreach (RaycastResult result in results)
                {
                    // A hit whose object is not in the list gives -1, and the loop moves on to the
                    // next hit.
                    var idx = selectableUIList.FindIndex(0, x => x == result.gameObject.GetComponent<Selectable>());
                    if (idx >= 0)
                    {
                        currentSelectUIIdx = idx;
                        break;
                    }
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // With three controls, Shift+Tab from index 0 wraps to 2, and Tab from 2 wraps to 0.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                currentSelectUIIdx--;
                if (currentSelectUIIdx < 0)
                    currentSelectUIIdx = selectableUIList.Count - 1;
            }
            else
            {
                currentSelectUIIdx++;
                if (currentSelectUIIdx >= selectableUIList.Count)
                    currentSelectUIIdx = 0;
            }
            selectableUIList[currentSelectUIIdx].Select();
        }
    }
    void IStateMachine.Dispose()
    {
        print("LoginStateU Dispose Start");
        // Undoes Init: hides the panel and resumes the camera Init paused.
        gameObject.SetActive(false);
        ReadWebcam.instance.PlayCamera();

        print("LoginStateU Dispose fin");
    }
    #endregion
}
