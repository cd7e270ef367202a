/*
 * Lets the user type a company name and register it with the server as a new department, as one
 * state driven through the IStateMachine calls. Setup registers a non-empty check on the name
 * field with an InputValidityInspector and wires the buttons. Init clears the field and shows the
 * screen. Update runs every frame, tracking focus from clicks and Tab and rerunning the check so
 * the underline colour follows the text. Save calls RegisterCompany, whose callback
 * ProcessPostCompanyResult either moves on or fills the error panel and caches the code that
 * BackToHome later reads. Update needs the raycaster that Setup fetches.
 */
using Alchera.FaceLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using Alchera;

public class AddDepartmentState : MonoBehaviour, IStateMachine
{

    /// <summary>
    /// Underline tints set by the name check: white when valid, a light red (255, 225, 225) when
    /// empty.
    /// </summary>
    [SerializeField] private Color validColor = new Color32(255, 255, 255, 255);
    [SerializeField] private Color errorColor = new Color32(255, 225, 225, 255);
    [SerializeField] private AdvancedInputField CompanyName;
    [SerializeField] private Button SaveButton;
    [SerializeField] private Button CancelButton;
    [SerializeField] private Image CompanyNameUnderbar;

    // for UI input select
    [SerializeField] private List<Selectable> selectableUIList;
    /// <summary>
    /// Index into selectableUIList of the element treated as focused; clicks set it and Tab steps
    /// it, starting at 0.
    /// </summary>
    private int currentSelectUIIdx;

    /// <summary>
    /// Fetched in Setup from this GameObject and used only to find which UI element a click landed
    /// on.
    /// </summary>
    private UnityEngine.UI.GraphicRaycaster gr;
    /// <summary>
    /// Gathers the checked inputs; CheckAllValidities runs every frame from Update and also gates
    /// RegisterCompany.
    /// </summary>
    private InputValidityInspector inputValidityInspector = new InputValidityInspector();
    private string cachedNumber = "";

    [Header("Server Error")]
    public GameObject Error;
    [Header("LoadingScreen")]
    public GameObject LoadingScreen;
    public UnityEngine.UI.Text ErrorMsgbody;
    [SerializeField] private GameObject ErrorMsgTitle;
    [SerializeField] private Button BackToHomeButton;
    /// <summary>
    /// Response code from the last company post; empty until the first response arrives.
    /// </summary>
    private string cachedError = "";

    void IStateMachine.Setup()
    {
        gr = GetComponent<GraphicRaycaster>();

        // Only the exact empty string fails, so text of spaces passes; the check also recolours
        // the underline as a side effect.
        CompanyName.checkList.Add(() =>
        {
            if (CompanyName.input.text.Equals(""))
            {
                CompanyNameUnderbar.color = errorColor;
                return false;
            }
            CompanyNameUnderbar.color = validColor;
            return true;
        });
        // Returns the typed text unchanged, with no formatting applied.
        CompanyName.formattingText = () => { return CompanyName.input.text; };



        // Without this, CheckAllValidities would not cover the name field and an empty name could
        // be sent.
        inputValidityInspector.advancedInputs.Add(CompanyName);

        CancelButton.onClick.AddListener(() =>
        {
            // The typed name is left in place here; Init clears it on the next entry.
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectDepartmentState);
        });

        SaveButton.onClick.AddListener(() =>
        {
            RegisterCompany();
        });
        // After a FACE-F0010 result the user goes to the home screen; any other cached code goes
        // to login.
        BackToHomeButton.onClick.AddListener(() =>
        {
            ((DepartmentSelectState)FaceSceneBehavior.inst.SelectDepartmentState).disposeMode = DisposeMode.All;
            ((DepartmentSelectState)FaceSceneBehavior.inst.SelectDepartmentState).gameObject.SetActive(false);
            if(cachedError.Equals("FACE-F0010"))
            {
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);

                return;
            }
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });
        
    }

    void IStateMachine.Init()
    {
        print("RegisterInfoState Init Start");

        // Cleared before showing, so an earlier entry never appears; the next Update then tints
        // the underline with the error colour because the field is empty.
        CompanyName.input.text = "";

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing unless every registered input passes its check. After that, the loading screen
    /// stays up until ProcessPostCompanyResult hides it.
    /// </summary>
    public void RegisterCompany()
    {
        // This call also recolours the underline, so an empty name shows red even when Update has
        // not run since.
        if (!inputValidityInspector.CheckAllValidities())
        {
            print("Invalid Input Detected");
            return;
        }
        // Shown before the request and hidden only in ProcessPostCompanyResult, blocking further
        // input while waiting.
        LoadingScreen.SetActive(true);
        Error.SetActive(false);



        POST_Company company = new POST_Company();
        company.name = CompanyName.GetValidText;
        // Only the name comes from the user; the other two fields are fixed strings.
        company.contents_of_work = "work";
        company.required_qualify = "qualify";

        // Resets the error panel to its generic title and body so text from a previous failure is
        // gone before the new request.
        Error.SetActive(false);
        ErrorMsgbody.text = "";
        ErrorMsgTitle.SetActive(true);
        ErrorMsgbody.gameObject.SetActive(true);

        // The response is handed to ProcessPostCompanyResult.
        NetworkManager.inst.PostCompany(ref company, ProcessPostCompanyResult);
    }


    private void ProcessPostCompanyResult(ref Result result)
    {
        LoadingScreen.SetActive(false);
        // Kept in cachedError so the BackToHome listener can choose home or login later.
        var code = cachedError = result.result.code;


        // Success leaves the error panel hidden and moves to the department-created state.
        if (code.Equals("FACE-F0000"))
        {
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CreateDepartmentFinishState);
        }

        else if (code.Equals("FACE-F0001") || code.Equals("FACE-F0009"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + " \n" + result.result.message + "\n\n";
        }

        else if (code.Equals("FACE-F0004") || code.Equals("FACE-F0005") || code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008"))
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + " \n" + result.result.message + "\n\n";
        }
        else if (code.Equals("FACE-F0010"))
        {
            Error.SetActive(true);
            // Keeps the message from index 39 onward and then drops its last character; for a
            // 50-character message, 11 characters remain after Substring and 10 after Remove.
            string errorMsg = "API Server Error : " + result.result.message.Substring(39);
            errorMsg = errorMsg.Remove(errorMsg.Length - 1);
            ErrorMsgbody.text = "Error Code: " + code + "\n" + errorMsg + "\n\n";
        }
        else
        {
            Error.SetActive(true);
            ErrorMsgbody.text = "Error Code: " + code + " \n" + result.result.message + "\n\n";
        }
    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face)
    {

    }

    void IStateMachine.DetectNOAction()
    {

    }

    void IStateMachine.Update()
    {
        // Focus is synced first, so a click or Tab in this frame is handled before the checks run.
        SetCurrentSelectUI();
        // Rerun every frame so the underline colour tracks the text as it is typed.
        inputValidityInspector.CheckAllValidities();
    }

    void IStateMachine.Dispose()
    {
        print("RegisterInfoState Dispose Start");
        gameObject.SetActive(false);
        // Hidden on leaving so a stale error is not showing when the state is entered again.
        Error.SetActive(false);
        print("RegisterInfoState Dispose fin");

    }

    private void SetCurrentSelectUI()
    {
        // On a left click, the UI under the pointer is found with the screen's GraphicRaycaster.
        if (Input.GetMouseButtonDown(0))
        {
            // Only the position is set on the event data; that is all the raycast here uses.
            PointerEventData eventData = new PointerEventData(null);
            eventData.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();

            gr.Raycast(eventData, results);
            if (results.Count > 0)
            {
                foreach (var result in results)
                {
                    // Results are walked in the order the raycaster returns them, and the first
                    // hit whose Selectable is in the list wins.
                    var idx = selectableUIList.FindIndex(0, x => x == result.gameObject.GetComponent<Selectable>());
                    if (idx >= 0)
                    {
                        // A click only moves the index and does not call Select, so the next Tab
                        // continues from the clicked element.
                        currentSelectUIIdx = idx;
                        break;
                    }

                }

            }
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Shift+Tab steps back and wraps: with 3 elements, index 0 becomes -1 and then 2;
            // plain Tab from 2 becomes 3 and then 0.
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
            // Gives keyboard focus to the element at the new index.
            selectableUIList[currentSelectUIIdx].Select();
        }
    }
}
