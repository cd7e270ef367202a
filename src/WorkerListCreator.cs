/*
 * Builds the scrollable worker list. SetItemCount grows the scroll content for the rows that do
 * not fit, AttachWorkerItem spawns one WorkerItemPrefab row per call under SpawnPoint and copies
 * the worker's fields into it, and RemoveAllItems destroys the rows, resets the content size and
 * clears the shared selection before the list is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorkerListCreator : MonoBehaviour
{
    public WorkerItemPrefab[] items;

    [SerializeField] private Transform SpawnPoint;
    [SerializeField] private GameObject item;
    [SerializeField] private RectTransform content;
    [SerializeField] private int numberOfItems = 3;
    private int itemHeight = 50;
    /// <summary>
    /// Number of rows visible without scrolling.
    /// </summary>
    private int HeightFullCount = 7;
    // Start is called before the first frame update
    void Start()
    {

    }

    public void SetItemCount(int count)
    {
        numberOfItems = count;
        if (numberOfItems>HeightFullCount)
        {
            // For 12 workers the content gains (12 - 7) * 50 = 250 units; 7 or fewer leave it
            // unchanged.
            content.sizeDelta = new Vector2(0, (numberOfItems-HeightFullCount) * itemHeight);
            
        }
    }

    public void Draw()
    {
    }

    public void AttachWorkerItem(int index, _Worker worker)
    {
        // Index 0 sits at 80 and each later row 50 lower, so index 3 lands at -70.
        float posY = (-index * itemHeight) + (itemHeight + 30);
        var position = new Vector3(0, posY, 0);

        var spawnItem = Instantiate(item, position, SpawnPoint.rotation);

        // Passing false turns the spawn position into a local offset from SpawnPoint.
        spawnItem.transform.SetParent(SpawnPoint, false);
        var spawnItemData = spawnItem.GetComponent<WorkerItemPrefab>();

        spawnItemData.NoText.text = (index + 1).ToString();
        spawnItemData.CompanyNameText.text = worker.company_name;
        spawnItemData.NameText.text = worker.worker_name;
        spawnItemData.EmergencyContactNumberText.text = worker.emergency_contact_number;
        spawnItemData.EmailText.text = worker.email;
        // Index doubles as the selection id the row stores when clicked.
        spawnItemData.PrefabId = index;
    }
    public void RemoveAllItems()
    {
        foreach (Transform child in SpawnPoint.transform)
        {
            Destroy(child.gameObject);
        }
        content.sizeDelta = new Vector2(0, 0);
        // Clearing the selection stops a rebuilt row with the same index from appearing selected.
        WorkerItemPrefab.selectedPrefabId = -1;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
