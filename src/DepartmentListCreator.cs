/*
 * Builds the scrollable department list. SetItemCount sizes the scroll content, AttachCompanyItem
 * is called once per company to spawn a DepartmentItemPrefab row under SpawnPoint and fill its
 * number and name, and RemoveAllItems destroys those rows and clears the shared selection before a
 * new list is built.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepartmentListCreator : MonoBehaviour
{
    public DepartmentItemPrefab[] items;

    [SerializeField] private Transform SpawnPoint;
    [SerializeField] private GameObject item;
    [SerializeField] private RectTransform content;
    [SerializeField] private int numberOfItems = 3;
    private int itemHeight = 50;
    private int HeightFullCount = 8;
    void Start()
    {

    }

    public void SetItemCount(int count)
    {
        numberOfItems = count;
        if (numberOfItems > HeightFullCount)
        {
            // Content grows only beyond the 8 rows that already fit; for example 10 items give (10
            // - 8) * 50 = 100 units of extra height, while 8 or fewer leave the size unchanged.
            content.sizeDelta = new Vector2(0, (numberOfItems - HeightFullCount) * itemHeight);

        }
    }

    public void Draw()
    {
    }

    public void AttachCompanyItem(int index, _Company company)
    {
        // Rows step 50 down per index from 80: index 0 sits at 80, index 2 at -20.
        float posY = (-index * itemHeight) + (itemHeight + 30);
        var position = new Vector3(0, posY, 0);

        var spawnItem = Instantiate(item, position, SpawnPoint.rotation);

        // With false, the spawn position becomes a local offset from SpawnPoint rather than a
        // world position.
        spawnItem.transform.SetParent(SpawnPoint, false);
        var spawnItemData = spawnItem.GetComponent<DepartmentItemPrefab>();

        spawnItemData.NoText.text = (index + 1).ToString();
        spawnItemData.CompanyNameText.text = company.name;
        // Matching PrefabId to index ties the row to the selection value its click stores.
        spawnItemData.PrefabId = index;
    }
    public void RemoveAllItems()
    {
        foreach (Transform child in SpawnPoint.transform)
        {
            Destroy(child.gameObject);
        }
        content.sizeDelta = new Vector2(0, 0);
        DepartmentItemPrefab.selectedPrefabId = -1;
    }

    void Update()
    {

    }
}
