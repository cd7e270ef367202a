/*
 * Lists workers from the server for a picked department, narrows them by a name search and lets
 * the user move on with one worker to the photo or info-edit state. Init starts two asynchronous
 * requests; their callbacks fill companyList with its parallel companyIdList and workerList, then
 * rebuild the scroll. UpdateScrollWithDropdown puts the department's workers into
 * workerOfSelectedCompany, and UpdateScrollWithSearchString filters those into
 * currentShowingWorker, the list the scroll shows and the buttons index. Update polls the
 * dropdown, the search text and the picked row each frame, and PlayerPrefs carry the dropdown
 * index and request flags across states.
 */
using Alchera;
using Alchera.FaceLib;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WorkerSelectState : MonoBehaviour, IStateMachine
{
    [SerializeField] Button LogoutButton;
    [SerializeField] Button CreateWorkerButton;

    [SerializeField] AdvancedDropdown CompanyPickDropdown;
    [SerializeField] AdvancedInputField NameSearchInputField;

    [SerializeField] Button BackButton;
    [SerializeField] Button NextButton;
    [SerializeField] Text NextButtonText;

    [SerializeField] WorkerListCreator creator;

    [SerializeField] ScrollRect CompanyScrollRect;

    [SerializeField] Text CompanyPickDropdownHint;


    [SerializeField] Button EditInfoButton;

    [SerializeField] Image Circle1;
    [SerializeField] Image Circle2;
    [SerializeField] Image Arrow1;

    public GameObject Error;
    [SerializeField] GameObject ErrorMsgTitle;
    public Text ErrorMsgbody;
    [SerializeField] Button BackToHomeButton;

    

    /// <summary>
    /// Departments from the last successful company request; dropdown option n (n ≥ 1) refers to
    /// companyList[n - 1], because option 0 is the placeholder.
    /// </summary>
    public List<_Company> companyList;
    List<_Worker> workerList; // All workerList from Server API
    List<_Worker> workerOfSelectedCompany; // Workerlist of one selected company. (not Scrolled yet)

    /// <summary>
    /// 스크롤 상단의 Company Dropdown에 따라 출력될 Worker List. 
    /// 이름 검색어에 따라 추가로 걸러질 수도 있다.
    /// </summary>
    List<_Worker> currentShowingWorker;
    /// <summary>
    /// Dispose resets the list and search and hides the panel only when this equals
    /// DisposeMode.All; each handler sets it before changing state, the Next and Edit handlers to
    /// 1.
    /// </summary>
    public int disposeMode = DisposeMode.All;
    string cachedNumber = "";


    /// <summary>
    /// Server ids in the same order as companyList, so one index reads both the name and the id.
    /// </summary>
    List<int> companyIdList;
    public _Worker selectedWorker;
    /// <summary>
    /// CompanyPickDropdown.Input.value;
    /// </summary>
    public int currentPickedCompanyIdx;
    /// <summary>
    /// Id of the picked department, updated only when the dropdown index is in range of both lists.
    /// </summary>
    public int pickedCompanyId;
    /// <summary>
    /// 선택된 Worker 인덱스
    /// </summary>
    private int prevPid;
    /// <summary>
    /// Search text the current list was filtered with; Update refilters when the field's text
    /// differs from it.
    /// </summary>
    public string currentSearchString;
    /// <summary>
    /// Last non-success code from either request; BackToHomeButton goes home for FACE-F0010 and to
    /// login for any other value.
    /// </summary>
    string cachedError = "";


    void IStateMachine.Setup()
    {
        // Both update-request flags start at 0; the Next handler later sets the select-worker one
        // to 1.
        PlayerPrefs.SetInt("UpdateRequest-From-SelectWorkerState", 0);
        PlayerPrefs.SetInt("UpdateRequest-From-CreateWorkerState", 0);

        CreateWorkerButton.onClick.AddListener(() =>
        {
            disposeMode = DisposeMode.All;
            print("CreateWorkerButton Clicked");
            // Each way out saves the dropdown index so Init can restore the same department on
            // return.
            PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectDepartmentState);
        });

        BackButton.onClick.AddListener(() =>
        {
            disposeMode = DisposeMode.All;
            print("BackButton Clicked");
            PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.HomeState);
        });

        NextButton.onClick.AddListener(() =>
        {
            // selectedPrefabId indexes currentShowingWorker, the list the scroll was built from; a
            // negative value means no row is picked and the click does nothing.
            int idx = WorkerItemPrefab.selectedPrefabId;
            if (idx >= 0)
            {
                disposeMode = 1;
                selectedWorker = currentShowingWorker[idx];
                PlayerPrefs.SetInt("Request-SelectWorkerState", 1);
                PlayerPrefs.SetInt("UpdateRequest-From-SelectWorkerState", 1);
                PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);
                // This handler hides the panel itself, since Dispose hides it only under
                // DisposeMode.All.
                gameObject.SetActive(false);
                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.PhotoState);
            }
        });

        EditInfoButton.onClick.AddListener(() =>
        {
            print("NextButton Clicked");
            int idx = WorkerItemPrefab.selectedPrefabId;
            if (idx >= 0)
            {
                disposeMode = 1;
                selectedWorker = currentShowingWorker[idx];
                PlayerPrefs.SetInt("WSStart", 1);
                PlayerPrefs.SetInt("CurrentPickedCompanyIdx", currentPickedCompanyIdx);
                PlayerPrefs.SetInt("PhotoTakeMode", 0);
                PlayerPrefs.SetInt("HasRetaked", 0);

                FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.RegisterInfoState);
            }
        });


        BackToHomeButton.onClick.AddListener(() =>
        {
            disposeMode = DisposeMode.All;
            // Error exit: after FACE-F0010 go home, after any other cached code go back to login;
            // both reset the saved department to the placeholder.
            if (cachedError.Equals("FACE-F0010"))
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

        // Setup Logout
        print("Setup Logout");
        LogoutButton.onClick.AddListener(() =>
        {
            disposeMode = DisposeMode.All;
            print("Logout Clicked");
            FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.LoginState);
        });

        // selectedWorker에 중괄호 {}가 온다면.. 예약어 사용 때문에 괄호를 안붙이고,,, int형의 -1을 사용함.
        selectedWorker.id = -1;
        // Setup creates the lists; Init and the network callbacks only refill or replace them.
        companyList = new List<_Company>();
        workerList = new List<_Worker>();
        workerOfSelectedCompany = new List<_Worker>();
        currentShowingWorker = new List<_Worker>();
        companyIdList = new List<int>();
    }

    void IStateMachine.Init()
    {
        // Both requests are asynchronous. The dropdown options and the worker list fill in later,
        // and each callback rebuilds the scroll, so the one that comes last builds it from both.
        cachedError = "";
        GetCompanyList();   // Get CompanyList from Server and Setup CompanyDropdown
        currentPickedCompanyIdx = 0;

        currentSearchString = "";
        GetWorkerList(0); // Get WorkerList from Server

        print("Saved currentPickedCompanyIdx :" + PlayerPrefs.GetInt("CurrentPickedCompanyIdx", 0));

        // Restores the department saved by the button handlers. Until the company list arrives,
        // the index may point past companyList, which is why Update and UpdateScrollWithDropdown
        // check ranges.
        CompanyPickDropdown.input.value = PlayerPrefs.GetInt("CurrentPickedCompanyIdx", 0);

        // Taking the current selection as the baseline means Update recolours only after the
        // selection next changes; the grey colours below are the no-selection look.
        prevPid = WorkerItemPrefab.selectedPrefabId;
        NextButtonText.color = new Color32(200, 200, 200, 255);
        EditInfoButton.image.color = new Color32(157, 157, 157, 255);
        Circle1.color = new Color32(157, 157, 157, 255);
        Circle2.color = new Color32(157, 157, 157, 255);
        NextButton.image.color = new Color32(255, 255, 255, 255);
        Arrow1.color = new Color32(157, 157, 157, 255);
        gameObject.SetActive(true);


        // Rebuilds from whatever lists are already loaded, which may be lists kept from the
        // previous visit, until a callback rebuilds with the new responses.
        UpdateScrollWithDropdown();
        UpdateScrollWithSearchString();

        // Clearing the field after the rebuild differs from the stored search text if the field
        // held text, so Update refilters on the next frame.
        NameSearchInputField.input.text = "";


        print("WorkerSelectState Init fin");
    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face) { }
    void IStateMachine.DetectNOAction() { }

    void IStateMachine.Update()
    {
        // Setup Dropdown at upper Left

        if (CompanyPickDropdown.input.value == 0)
        {
            // LanguageMode 0 selects the Japanese hint; any other value selects English.
            if (PlayerPrefs.GetInt("LanguageMode", 0) == 0)
            {
                CompanyPickDropdownHint.text = "登録会社選択..";
            }
            else
            {
                CompanyPickDropdownHint.text = "Select Department";
            }

        }
        else if (CompanyPickDropdown.input.value <= companyList.Count)
        {
            CompanyPickDropdownHint.text = companyList[CompanyPickDropdown.input.value - 1].name;
        }


        // UpdateScrollWithDropdown stores the dropdown value in currentPickedCompanyIdx, so this
        // fires once per change; the search is reapplied because the department rebuild shows the
        // unfiltered list, and the scroll returns to the top.
        if (CompanyPickDropdown.input.value != currentPickedCompanyIdx)
        {
            UpdateScrollWithDropdown();
            UpdateScrollWithSearchString();

            CompanyScrollRect.verticalNormalizedPosition = 1;
        }

        // UpdateScrollWithSearchString records the text it filtered with, so one change triggers
        // one refilter.
        if (string.Compare(NameSearchInputField.GetValidText, currentSearchString) != 0)
        {
            UpdateScrollWithSearchString();
        }




        int pid = WorkerItemPrefab.selectedPrefabId;

        if (pid != prevPid)
        {
            prevPid = pid;
            // Dark text and blue accents when a row is picked, grey when none is.
            if (pid >= 0)
            {
                NextButtonText.color = new Color32(0, 0, 0, 255);
                EditInfoButton.image.color = new Color32(118, 171, 214, 255);
                Circle1.color = new Color32(118, 171, 214, 255);
                Circle2.color = new Color32(118, 171, 214, 255);
                NextButton.image.color = new Color32(0, 0, 0, 255);

                Arrow1.color = new Color32(0, 0, 0, 255);
            }
            else
            {
                NextButtonText.color = new Color32(157, 157, 157, 255);
                EditInfoButton.image.color = new Color32(157, 157, 157, 255);
                Circle1.color = new Color32(157, 157, 157, 255);
                Circle2.color = new Color32(157, 157, 157, 255);
                NextButton.image.color = new Color32(255, 255, 255, 255);
                Arrow1.color = new Color32(157, 157, 157, 255);
            }
        }
    }

    void IStateMachine.Dispose()
    {
        print("WorkerSelectState Dispose Start");
        // Other modes keep the list, the search text and the visible panel; the error overlay is
        // hidden in every mode.
        if (disposeMode == DisposeMode.All)
        {
            currentSearchString = "";

            creator.RemoveAllItems();
            NameSearchInputField.input.text = "";
            gameObject.SetActive(false);
        }
        Error.SetActive(false);
        print("WorkerSelectState Dispose fin");
    }


    public void UpdateScrollWithDropdown()
    {
        // Dropdown을 변경하면 호출된다.
        // 현재 companyList의 인덱스 currentPickedCompanyIdx를 찾고 
        // Worker 목록을 새로고침 한다.
        currentPickedCompanyIdx = CompanyPickDropdown.input.value;
        // Option 0 is the placeholder, so option 3 maps to companyList[2] and companyIdList[2];
        // the placeholder or an out-of-range value empties the list.
        int castIdx = currentPickedCompanyIdx - 1;

        if (castIdx >= 0 && castIdx < companyList.Count && castIdx < companyIdList.Count)
        {
            string companyName = companyList[castIdx].name;
            pickedCompanyId = companyIdList[castIdx];

            GetSelectedCompanyWorkers(companyName);
        }
        else
        {
            workerOfSelectedCompany.Clear();
        }
        // ToList copies, so the search filter can clear currentShowingWorker without emptying
        // workerOfSelectedCompany.
        currentShowingWorker = workerOfSelectedCompany.ToList();

        // The scroll is rebuilt from scratch with one item per worker, each attached at its list
        // index, matching how the Next and Edit handlers read selectedPrefabId.
        creator.RemoveAllItems();
        creator.SetItemCount(currentShowingWorker.Count);
        for (int idx = 0; idx < currentShowingWorker.Count; idx++)
        {
            creator.AttachWorkerItem(idx, currentShowingWorker[idx]);
        }
    }

    public void UpdateScrollWithSearchString()
    {
        // Search String이 변경되면 호출한다.
        currentShowingWorker.Clear();
        currentSearchString = NameSearchInputField.GetValidText;

        // An empty search shows the whole department; otherwise the match is a case-insensitive
        // substring, so a search of "AB" keeps "xaby".
        if (currentSearchString.Length == 0)
        {
            currentShowingWorker = workerOfSelectedCompany.ToList();
        }
        else
        {
            for (int idx = 0; idx < workerOfSelectedCompany.Count; idx++)
            {
                if (workerOfSelectedCompany[idx].worker_name.IndexOf(currentSearchString, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    currentShowingWorker.Add(workerOfSelectedCompany[idx]);
                }
            }
        }


        creator.RemoveAllItems();
        creator.SetItemCount(currentShowingWorker.Count);
        for (int idx = 0; idx < currentShowingWorker.Count; idx++)
        {
            creator.AttachWorkerItem(idx, currentShowingWorker[idx]);
        }
    }

    public void GetSelectedCompanyWorkers(string companyName)
    {
        // Matches on company_name text, not on id, using a case-sensitive culture comparison; an
        // empty workerList leaves the result empty.
        workerOfSelectedCompany.Clear();
        for (int index = 0; index < workerList.Count; index++)
        {

            if (string.Compare(workerList[index].company_name, companyName) == 0)
            {
                workerOfSelectedCompany.Add(workerList[index]);
            }        
        }
    }

    /// <summary>
    /// Get CompanyList from Server API and also Setup CompanyDropdown
    /// </summary>
    public void GetCompanyList()
    {
        Error.SetActive(false);
        // Runs when the server answers; FACE-F0000 is the only code that fills the dropdown, and
        // any other code shows the error overlay and is kept in cachedError.
        NetworkManager.inst.GetCompanyList((ref GET_CompanyList result) =>
        {
            string code = result.result.code;
            if (!code.Equals("FACE-F0000")) cachedError = code;
            if (code.Equals("FACE-F0000"))
            {
                // The placeholder is added first so every company option sits one above its list
                // index.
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

                // The old list is cleared before the reference is swapped to the response's list;
                // companyIdList is refilled in the same order.
                companyList.Clear();
                companyIdList.Clear();
                companyList = result.companylist;

                print("COMPANY ID LISTED");
                foreach (_Company item in result.companylist)
                {
                    CompanyPickDropdown.options.Add(new Dropdown.OptionData(item.name));
                    companyIdList.Add(item.id);
                }
                // Rebuilding with the new names lets a restored dropdown index pick its
                // department; the CanvasGroup becomes interactable only on success.
                UpdateScrollWithDropdown();
                UpdateScrollWithSearchString();
                GetComponent<CanvasGroup>().interactable = true;
            }
            else if (code.Equals("FACE-F0002") || code.Equals("FACE-F0009"))
            {
                
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            }
            else if (code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008"))
            {
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            }
            else if (code.Equals("FACE-F0010"))
            {
                Error.SetActive(true);
                string msg = "API Server Error : " + result.result.message.Substring(39);
                msg = msg.Remove(msg.Length - 1);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + msg + "\n\n";
            }
            else
            {
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\nUnknown Error.\n" + result.result.message + "\n\n";

            }
        });
    }

    /// <summary>
    /// Get WorkerList from Server API and also Setup WorkerList.
    /// </summary>
    public void GetWorkerList(int listType)
    {
        Error.SetActive(false);
        print("ListType B : " + listType);

        // On FACE-F0000 the worker list is replaced and the department view rebuilt; other codes
        // show the error overlay.
        NetworkManager.inst.GetWorkerList(listType, (ref WorkerListResult result) =>
        {
            string code = result.result.code;
            if (!code.Equals("FACE-F0000")) cachedError = code;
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
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            }
            else if (code.Equals("FACE-F0006") || code.Equals("FACE-F0007") || code.Equals("FACE-F0008") || code.Equals("FACE-F0010"))
            {
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\n" + result.result.message + "\n\n";
            }
            else
            {
                Error.SetActive(true);
                ErrorMsgbody.text = "Error Code: " + code + "\nUnknown Error.\n" + result.result.message + "\n\n";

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
