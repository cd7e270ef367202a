/*
 * A selectable department list row: clicking it tints its background translucent blue and stores
 * its PrefabId in a static shared by every row, and each frame any row whose id differs from that
 * value resets to opaque white, so the last clicked id stays highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class DepartmentItemPrefab : MonoBehaviour
{

    public Text NoText;
    public Text CompanyNameText;
    public Image BackgroundImage;
    public Button BackgroundButton;
    public int PrefabId = 0;
    /// <summary>
    /// Shared by all rows; -1 means nothing is selected, so every row shows white.
    /// </summary>
    public static int selectedPrefabId = -1;
    // Start is called before the first frame update
    void Start()
    {
        if (NoText == null)
        {
            NoText = GameObject.Find("NoText").GetComponentInChildren<Text>();
        }
        if (CompanyNameText == null)
        {
            CompanyNameText = GameObject.Find("CompanyNameText").GetComponentInChildren<Text>();
        }

        BackgroundButton.onClick.AddListener(() =>
        {
            BackgroundImage.color = new Color32(0, 0, 255, 50);
            selectedPrefabId = PrefabId;
        });
    }

    // Update is called once per frame
    void Update()
    {
        if (selectedPrefabId != PrefabId)
        {
            BackgroundImage.color = new Color32(255, 255, 255, 255);
        }
    }

}
