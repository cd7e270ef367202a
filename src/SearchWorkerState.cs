/*
 * Drives a screen for picking a worker from a company's roster. It fetches companies and workers
 * through NetworkManager and fills a dropdown whose option 0 is a hint and whose option i+1 is
 * companyList[i]. The matching workers are shown through the WorkerListCreator. Each frame, Update
 * compares the dropdown value and the input text with currentPickedCompanyIdx and
 * currentSearchString, and rebuilds the list only when one of them differs. The two rebuild
 * methods must therefore keep those fields in step. Modify reads the picked worker by index from
 * currentShowingWorker, and the dropdown position survives state changes through the PlayerPrefs
 * key CurrentPickedCompanyIdx.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alchera;

public class SearchWorkerState : MonoBehaviour, IStateMachine
{
    [SerializeField]
    private Button LogoutButton;
    [SerializeField]
    private AdvancedDropdown CompanyPickDropdown;
    [SerializeField]
    private AdvancedInputField NameSearchInputField;
    [SerializeField]
    private Button BackButton;
    [SerializeField]
    private Button ModifyButton;
    [SerializeField]
    private Text NextButtonText;

    [SerializeField]
    private WorkerListCreator creator;
    [SerializeField]
    private ScrollRect CompanyScrollRect;
    [SerializeField]
    private Text CompanyPickDropdownHint;

    public GameObject Error;
    [SerializeField]
    private GameObject ErrorMsgTitle;
    public Text ErrorMsgbody;
    [SerializeField]
    private Button BackToHomeButton;

    /// <summary>
    /// companyList and companyIdList are filled in the same loop, so one index gives both a
    /// company's name and its id.
    /// </summary>
    private List<_Company> companyList;
    private List<_Worker> workerList;
    /// <summary>
    /// workerOfSelectedCompany holds the picked company's workers; currentShowingWorker is the
    /// subset that passes the name filter, in on-screen order.
    /// </summary>
    private List<_Worker> workerOfSelectedCompany;
    private List<_Worker> currentShowingWorker;
    private List<int> companyIdList;

    public _Worker selectedWorker;
    public int currentPickedCompanyIdx;
    public int pickedCompanyId;
    /// <summary>
    /// Last seen WorkerItemPrefab.selectedPrefabId, kept so that Update recolors the next-button
    /// text only when the selection changes.
    /// </summary>
    private int prevPid;
    public string currentSearchString;

    private string cachedNumber = "";
    /// <summary>
    /// Code from the latest company or worker list response; BackToHomeButton branches on it.
    /// </summary>
    private string cachedError;

    /// <summary>
    /// Wires the button listeners once and creates the working lists; it must run before Init,
    /// whose request callbacks write into those lists.
    /// </summary>
    void IStateMachine.Setup()
    {
        BackButton.onClick.AddListener(() =>
        {
            print("BackButton Clicked");
            // Saving the dropdown position lets Init restore the same company when the screen is
            // entered again.
            PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
        });
        print("Setup Next");
        ModifyButton.onClick.AddListener(() => {
            print("ModifyButton Clicked");

            // selectedPrefabId indexes currentShowingWorker, the filtered list in display order; a
            // negative value means no row is picked, and the press does nothing.
            int index = WorkerItemPrefab.selectedPrefabId;
            if (index >= 0)
            {
                selectedWorker = currentShowingWorker[index];
                print("Selected worker :" + selectedWorker.worker_name);

                PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);
                PlayerPrefs.SetInt("HasRetaked", 0);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.RegisterInfoState);
            }
        });

        BackToHomeButton.onClick.AddListener(() => {
            // Both paths reset the saved company position to 0; the code FACE-F0010 leads to the
            // home state, and any other code leads to login.
            if (cachedError.Equals("FACE-F0010"))
            {
                PlayerPrefs.SetInt("CurrentPickedCompanyIdx", 0);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
                return;
            }
            PlayerPrefs.SetInt("CurrentPickedCompanyIdx", 0);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });

        print("Setup Logout");
        LogoutButton.onClick.AddListener(() => {
            print("Logout Clicked");
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });

        selectedWorker.id = -1;
        companyList = new List<_Company>();
        workerList = new List<_Worker>();
        workerOfSelectedCompany = new List<_Worker>();
        currentShowingWorker = new List<_Worker>();
        companyIdList = new List<int>();
    }

    /// <summary>
    /// Starts both list requests and zeroes currentPickedCompanyIdx, then sets the dropdown to the
    /// saved position. If that position is not 0, the next Update sees the mismatch and rebuilds
    /// the list for that company.
    /// </summary>
    void IStateMachine.Init()
    {
        print("SearchWorker Init");

        GetCompanyList();

        currentPickedCompanyIdx = 0;
        currentSearchString = "";

        GetWorkerList(1);

        print("Saved currentPickedCompanyIdx :" + PlayerPrefs.GetInt("CurrentPickedCompanyIdx", 0));

        CompanyPickDropdown.input.value = PlayerPrefs.GetInt("CurrentPickedCompanyIdx", 0);
        // Using the current selection as the baseline stops Update from recoloring on the first
        // frame; the text starts grey.
        prevPid = WorkerItemPrefab.selectedPrefabId;
        NextButtonText.color = new Color32(200, 200, 200, 255);
        this.gameObject.SetActive(true);
        print("SearchWorkerState Init fin");
    }

    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {

    }

    void IStateMachine.DetectNOAction()
    {

    }

    /// <summary>
    /// Polls the UI every frame rather than reacting to change events.
    /// </summary>
    void IStateMachine.Update()
    {
        if (CompanyPickDropdown.input.value == 0)
        {
            if (PlayerPrefs.GetInt("LanguageMode", 0) == 0)
            {
                CompanyPickDropdownHint.text = "登録会社選択..";
            }
            else
            {
                CompanyPickDropdownHint.text = "Select Department";
            }
        }
        else
        {
            // Dropdown value v maps to companyList[v - 1]; for example, value 3 shows the name of
            // the third company.
            CompanyPickDropdownHint.text = companyList[CompanyPickDropdown.input.value - 1].name;
        }

        // UpdateScrollWithDropdown sets currentPickedCompanyIdx to the dropdown value, so this
        // branch runs once per change. The search filter is then applied again to the new
        // company's workers, and the view scrolls to the top.
        if (CompanyPickDropdown.input.value != currentPickedCompanyIdx)
        {
            UpdateScrollWithDropdown();
            UpdateScrollWithSearchString();
            
            CompanyScrollRect.verticalNormalizedPosition = 1.0f;
        }

        // UpdateScrollWithSearchString stores the new text in currentSearchString, so each edit
        // causes one rebuild.
        if (string.Compare(NameSearchInputField.GetValidText, currentSearchString) != 0)
        {
            UpdateScrollWithSearchString();
        }

        int index = WorkerItemPrefab.selectedPrefabId;

        if (index != prevPid)
        {
            prevPid = index;
            if (index >= 0)
            {
                // Black text marks the next button as usable; grey (200,200,200) means nothing is
                // selected.
                NextButtonText.color = new Color32(0, 0, 0, 255);
            }
            else
            {
                NextButtonText.color = new Color32(200, 200, 200, 255);
            }
        }
    }

    void IStateMachine.Dispose()
    {
        print("SearchWorkerState Dispose Start");
        // Clearing the input text here means the next Init starts with an empty filter, which
        // matches the reset of currentSearchString there.
        creator.RemoveAllItems();
        NameSearchInputField.input.text = "";
        this.gameObject.SetActive(false);
        Error.SetActive(false);
        print("SearchWorkerState Dispose fin");
    }

    /// <summary>
    /// Rebuilds the list for the picked company. An out-of-range index, including 0 for the hint,
    /// empties the list.
    /// </summary>
    public void UpdateScrollWithDropdown()
    {
        currentPickedCompanyIdx = CompanyPickDropdown.input.value;
        int index = currentPickedCompanyIdx - 1;

        // Checking the length of both lists keeps the index valid if they differ; for example,
        // dropdown value 2 reads companyList[1] and companyIdList[1].
        if (index >= 0 && index < companyList.Count && index < companyIdList.Count)
        {
            string selectedCompanyName = companyList[index].name;
            pickedCompanyId = companyIdList[index];
        
            GetSelectedCompanyWorkers(selectedCompanyName);
        }
        else
        {
            workerOfSelectedCompany.Clear();
        }

        // ToList makes a copy, so the later Clear in UpdateScrollWithSearchString leaves
        // workerOfSelectedCompany intact.
        currentShowingWorker = workerOfSelectedCompany.ToList();

        // The creator is emptied and sized before items are attached at indices 0 to Count-1,
        // which is the order that selectedPrefabId later indexes.
        creator.RemoveAllItems();
        creator.SetItemCount(currentShowingWorker.Count);
        for (int t = 0; t < currentShowingWorker.Count; t++)
        {
            creator.AttachWorkerItem(t, currentShowingWorker[t]);
        }
    }

    /// <summary>
    /// Filters workerOfSelectedCompany by name and redraws the list; an empty search string shows
    /// all of the company's workers.
    /// </summary>
    public void UpdateScrollWithSearchString()
    {
        currentShowingWorker.Clear();

        currentSearchString = NameSearchInputField.GetValidText;

        if (currentSearchString.Length == 0)
        {
            currentShowingWorker = workerOfSelectedCompany.ToList();
        }
        else
        {
            for (int t = 0; t < workerOfSelectedCompany.Count; t++)
            {
                // Case-insensitive substring match: "abc" matches "xABCy" but not "ab c".
                if (workerOfSelectedCompany[t].worker_name.IndexOf(currentSearchString, 
                    System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    currentShowingWorker.Add(workerOfSelectedCompany[t]);
                }
            }
        }
        creator.RemoveAllItems();
        creator.SetItemCount(currentShowingWorker.Count);
        for (int i = 0; i < currentShowingWorker.Count; i++)
        {
            creator.AttachWorkerItem(i, currentShowingWorker[i]);
        }
    }

    /// <summary>
    /// Collects the workers whose company_name equals companyName under a case-sensitive
    /// comparison. The list is cleared first, so when nothing matches it ends up empty.
    /// </summary>
    public void GetSelectedCompanyWorkers(string companyName)
    {
        workerOfSelectedCompany.Clear();

        for (int i = 0; i < workerList.Count; i++)
        {
            if (string.Compare(workerList[i].company_name, companyName) == 0)
            {
                workerOfSelectedCompany.Add(workerList[i]);
            }
        }
    }


    /// <summary>
    /// Requests the company list; on success the callback rebuilds the dropdown with the hint
    /// option first and then one option per company.
    /// </summary>
    public void GetCompanyList()
    {
        Error.SetActive(false);

        NetworkManager.inst.GetCompanyList((ref GET_CompanyList result) =>
        {
            // The code is stored on success as well, so cachedError holds the code of whichever of
            // the two callbacks ran last.
            var code = cachedError = result.result.code;
            if (code.Equals("FACE-F0000"))
            {
                // Clearing the options first stops repeated Init calls from adding duplicate
                // entries.
                CompanyPickDropdown.options.Clear();

                if (PlayerPrefs.GetInt("LanguageMode", 0) == 0)
                {
                    CompanyPickDropdownHint.text = "登録会社選択..";
                    CompanyPickDropdown.options.Add(new Dropdown.OptionData("登録会社選択.."));
                }
                else
                {
                    CompanyPickDropdownHint.text = "Select Department..";
                    CompanyPickDropdown.options.Add(new Dropdown.OptionData("Select Department.."));
                }

                companyList.Clear();
                companyList = result.companylist;
                companyIdList.Clear();
                
                print("COMPANY ID LISTED");
                foreach (var company in result.companylist)
                {
                    CompanyPickDropdown.options.Add(new Dropdown.OptionData(company.name));
                    companyIdList.Add(company.id);
                }
                // Either list request, on success, makes the CanvasGroup interactable.
                GetComponent<CanvasGroup>().interactable = true;
            }
            else if (code.Equals("FACE-F0002") || code.Equals("FACE-F0009"))
            {
                // The error panel shows the code and the server message; codes outside the listed
                // ones get an extra "Unknown Error." line.
                Error.SetActive(true);
                ErrorMsgbody.text = ("Error Code: " + code + "\n" + result.result.message + "\n\n");
            }
            else if (code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008") || code.Equals("FACE-F0010"))
            {
                Error.SetActive(true);
                ErrorMsgbody.text = ("Error Code: " + code + "\n" + result.result.message + "\n\n");
            }
            else
            {
                Error.SetActive(true);
                ErrorMsgbody.text = ("Error Code: " + code + "\nUnknown Error.\n" + result.result.message + "\n\n");
            }
        });
    }

    /// <summary>
    /// Requests the workers for listType; on success it replaces workerList and rebuilds the view
    /// for the current dropdown position.
    /// </summary>
    public void GetWorkerList(int listType)
    {
        Error.SetActive(false);
        print("ListType : " + listType);
        NetworkManager.inst.GetWorkerList(listType, (ref WorkerListResult result) =>
        {
            var code = cachedError = result.result.code;
            if (code.Equals("FACE-F0000"))
            {
                workerList.Clear();
                workerList = result.workerlist;
                UpdateScrollWithDropdown();
                GetComponent<CanvasGroup>().interactable = true;
            }
            else if (code.Equals("FACE-F0002") || code.Equals("FACE-F0009"))
            {
                Error.SetActive(true);
                ErrorMsgbody.text = ("Error Code: " + code + "\n" + result.result.message + "\n\n");
            }
            else if (code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008") || code.Equals("FACE-F0010"))
            {
                Error.SetActive(true);
                ErrorMsgbody.text = ("Error Code: " + code + "\n" + result.result.message + "\n\n");
            }
            else
            {
                Error.SetActive(true);
                ErrorMsgbody.text = ("Error Code: " + code + "\nUnknown Error.\n" + result.result.message + "\n\n");
            }
        });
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
