/*
 * Shows a searchable list of companies fetched from the server and hands the picked one on to
 * worker creation. Init asks NetworkManager for the list, and OnCompanyListReceived either fills
 * companyList and rebuilds the scroll view or shows the error panel. IStateMachine.Update rebuilds
 * the visible subset when the search text changes and recolours the Next button when the static
 * selection in DepartmentItemPrefab changes. disposeMode, set by each button before changing
 * state, decides whether Dispose clears the list and search field. Choices are passed on through
 * PlayerPrefs keys.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Alchera;
using System.Linq;

public class DepartmentSelectState : MonoBehaviour, IStateMachine
{
    public int disposeMode = DisposeMode.All;//default mode
    string cachedNumber = "";//cache entered number
    /// <summary>
    /// Holds the last server result code so the back-to-home button can choose its destination.
    /// </summary>
    string cachedError = "";

    [SerializeField] Button LogoutButton;
    [SerializeField] Button AddDepartmentButton;
    [SerializeField] AdvancedInputField NameSearchInputField;
    [SerializeField] Button BackButton;
    [SerializeField] Button NextButton;
    [SerializeField] Text NextButtonText;

    [SerializeField] DepartmentListCreator creator;

    [SerializeField] ScrollRect CompanyScrollRect;

    [SerializeField] Image Arrow1;

    public GameObject Error;
    [SerializeField] GameObject ErrorMsgTitle;
    public Text ErrorMsgbody;

    [SerializeField] Button BackToHomeButton;

    /// <summary>
    /// Replaced wholesale by each successful fetch; every index shown to the user is into
    /// currentShowingCompany, not this list.
    /// </summary>
    List<_Company> companyList; //entire company list
    List<_Company> currentShowingCompany; //Empty

    //For showing a picture or pass to the next state
    public _Company selectedCompany;
    public int currentPickedCompanyIdx; //Selected  Object Index
    public int pickedCompanyId;
    int prevPid;

    public string currentSearchString;

    /// <summary>
    /// Looks up a company's position in the full list by exact, case-sensitive name, returning the
    /// first match; an unmatched name yields 0, the same as the first company.
    /// </summary>
    int FindCompanyEntireIndex(string companyName)
    {
        for (int i = 0; i < companyList.Count; i++)
        {
            if (String.Compare(companyName, companyList[i].name) == 0)
                return i;
        }
        return 0;
    }

    void IStateMachine.Setup()
    {

        AddDepartmentButton.onClick.AddListener(() => {
            // Dispose and Init compare against DisposeMode.All, so when 1 differs from it the
            // built list and typed search text survive the trip to the add-department screen.
            disposeMode = 1;

            PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);

            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.AddDepartmentState);
        });

        BackButton.onClick.AddListener(() => {
            disposeMode = DisposeMode.All;

            PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);

            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectWorkerState);
        });

        // Next Button이 제대로 셋업이 되지 않는 오류가 있었음
        // 그렇기 때문에 셋업이 되었는지 출력하게끔 print를 찍어줌.
        print("Setup Next");

        NextButton.onClick.AddListener(() =>
        {


            print("NextButton Clicked");
            // The selection index points into the filtered list, so a negative value means nothing
            // is picked and the Next click does nothing.
            int idx = DepartmentItemPrefab.selectedPrefabId;
            if (idx >= 0)
            {
                disposeMode = 1;

                selectedCompany = currentShowingCompany[idx];

                PlayerPrefs.SetInt("WSStart", 1);
                // Converts a filtered position to a full-list one by name: with companies A, B, C
                // and search "c", idx 0 is C and the stored index is 2.
                int currentSelectedCompany = FindCompanyEntireIndex(selectedCompany.name);
                PlayerPrefs.SetInt("selectedDepartmentIdx", currentSelectedCompany);

                
                PlayerPrefs.SetInt("PhotoTakeMode", 0);

                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CreateWorkerState);
            }

        });

        BackToHomeButton.onClick.AddListener(() => {
            disposeMode = DisposeMode.All;
            // Both branches reset the saved pick to 0; only the target state differs.
            if (cachedError.Equals("FACE-F0010")) //if server error
            {

                PlayerPrefs.SetInt("CurrentPickedCompanyIdx", 0);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
            }
            else
            {

                PlayerPrefs.SetInt("CurrentPickedCompanyIdx", 0);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
            }

        });

        print("Setup Logout");
        LogoutButton.onClick.AddListener(() => {
            print("Logout Clicked");
            disposeMode = DisposeMode.All;
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });

        //Setup
        selectedCompany.id = -1;
        companyList = new List<_Company>();
        currentShowingCompany = new List<_Company>();
    }

    void IStateMachine.Init()
    {
        // A full reset happens only after leaving with mode 2. Mode 1 returns just refetch, which
        // rebuilds the list filtered by the search text it keeps.
        if(disposeMode == DisposeMode.All)
        {

            GetCompanyList();//Get Company List


            currentPickedCompanyIdx = 0;
            currentSearchString = "";

            print("Saved currentPickedCompanyIdx :" + PlayerPrefs.GetInt("CurrentPickedCompanyIdx", 0));


            // Seeding prevPid with the current selection means Update recolours Next only after
            // the selection next changes.
            prevPid = DepartmentItemPrefab.selectedPrefabId;

            NextButtonText.color = new Color32(200, 200, 200, 255);
            NextButton.image.color = new Color32(255, 255, 255, 255);
            Arrow1.color = new Color32(157, 157, 157, 255);

            gameObject.SetActive(true);
        }
        else {
            GetCompanyList();
        }
        print("DepartmentSelectState Init fin");
    }



    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {

    }

    void IStateMachine.DetectNOAction()
    { 

    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void IStateMachine.Update()
    {
        //search part
        if (String.Compare(NameSearchInputField.GetValidText, currentSearchString) != 0)
        {  //Refresh
            UpdateScrollWithSearchString();
        }




        int pid = DepartmentItemPrefab.selectedPrefabId;
        if (pid != prevPid) {
            prevPid = pid;
            // A non-negative id means a row is selected, so Next is drawn dark; otherwise it goes
            // back to grey.
            if (pid >= 0)
            {
                NextButtonText.color = new Color32(0, 0, 0, 255);
                NextButton.image.color = new Color32(0, 0, 0, 255);
                Arrow1.color = new Color32(0, 0, 0, 255);
            }
            else {
                NextButtonText.color = new Color32(157, 157, 157, 255);
                NextButton.image.color = new Color32(255, 255, 255, 255);
                Arrow1.color = new Color32(157, 157, 157, 255);

            }
            
        }

    }

    void IStateMachine.Dispose()
    {
        print("DepartmentSelectState Dispose Start");

        if (disposeMode == DisposeMode.All)
        {
            creator.RemoveAllItems();
            NameSearchInputField.input.text = "";
            gameObject.SetActive(false);
        }
        // The error panel is hidden on every exit, whichever mode was set.
        Error.SetActive(false);

        print("DepartmentSelectState Dispose fin");
    }

    //Adding function
    public void UpdateScrollWithDropdown()
    {
        // Copies the full list unfiltered; when a fetch succeeds this view is at once replaced by
        // the filtered rebuild that follows.
        currentShowingCompany = companyList.ToList();

        creator.RemoveAllItems();
        creator.SetItemCount(currentShowingCompany.Count);

        for (int i = 0; i < currentShowingCompany.Count; i++)
        {
            creator.AttachCompanyItem(i, currentShowingCompany[i]);
        }
       
    }

    //Adding function
    public void UpdateScrollWithSearchString()
    {

        currentShowingCompany.Clear();

        currentSearchString = NameSearchInputField.GetValidText;
        if (currentSearchString.Length == 0)
        {
            currentShowingCompany = companyList.ToList();
        }
        else
        { //add filtered nodes
            for (int i = 0; i < companyList.Count; i++)
            {
                // Ordinal, case-ignoring substring match: the search "ab" keeps "LAB Team" but not
                // "Alpha".
                if (companyList[i].name.IndexOf(currentSearchString, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    currentShowingCompany.Add(companyList[i]);
                }
            }
        }
        // Old rows are removed before the count is set, so row i always shows
        // currentShowingCompany[i].
        creator.RemoveAllItems();
        creator.SetItemCount(currentShowingCompany.Count);
        for (int i = 0; i < currentShowingCompany.Count; i++)
        {
            creator.AttachCompanyItem(i, currentShowingCompany[i]);
        }

    }


    //get company list 

    public void GetCompanyList()
    {
        // Hides any earlier error before the request so only the new result decides what is shown.
        Error.SetActive(false);
        NetworkManager.inst.GetCompanyList(OnCompanyListReceived);
    }
    void OnCompanyListReceived(ref GET_CompanyList result)
    {
        // Keeps the code in cachedError as well as the local variable, for the back-to-home
        // routing.
        var code = cachedError = result.result.code;

        switch (code)
        {
            case "FACE-F0000": //success
                companyList.Clear();
                //create new from start to end
                companyList = result.companylist;
                UpdateScrollWithDropdown();
                UpdateScrollWithSearchString();

                print("COMPANY ID LISTED");
                // Only a successful fetch makes the canvas interactable; error results leave it as
                // it was.
                GetComponent<CanvasGroup>().interactable = true;
                break;

            case "FACE-F0002"://no such company
            case "FACE-F0009":
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
                break;

            case "FACE-F0006"://type of companyID error
            case "FACE-F0007"://Company name error
            case "FACE-F0008":

                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
                break;

            case "FACE-F0010":
                Error.SetActive(true);
                // Drops the first 39 characters of the message, and the next line drops its last
                // character, before showing it.
                string trimResult = "API Server Error : " + result.result.message.Substring(39);
                trimResult = trimResult.Remove(trimResult.Length - 1);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + trimResult + "\n\n";
                break;

            default:
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\nUnknown Error.\n" + result.result.message + "\n\n";
                break;
        }
    }
}
