/*
 * A selectable worker list row showing number, company, name, emergency contact and email.
 * Clicking its background tints it translucent blue and stores its PrefabId in a static shared by
 * all rows; each frame a row whose id differs from that value turns back to opaque white, so the
 * row matching the last click stays highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorkerItemPrefab : MonoBehaviour
{
    public Text NoText;
    public Text CompanyNameText;
    public Text NameText;
    public Text EmergencyContactNumberText;
    public Text EmailText;
    public Image BackgroundImage;
    public Button BackgroundButton;

    public int PrefabId = 0;
    /// <summary>
    /// Shared across all rows; -1 means no row is selected.
    /// </summary>
    public static int selectedPrefabId = -1;
    // Start is called before the first frame update
    void Start()
    {
        // Unassigned references fall back to a scene-wide search by object name, which can return
        // a matching object outside this row.
        if (NoText == null)
        {
            NoText = GameObject.Find("NoText").GetComponentInChildren<Text>();
        }
        if (CompanyNameText == null)
        {
            CompanyNameText = GameObject.Find("CompanyNameText").GetComponentInChildren<Text>();
        }
        if (EmergencyContactNumberText == null)
        {
            EmergencyContactNumberText = GameObject.Find("EmergencyContactNumberText").GetComponentInChildren<Text>();
        }
        if (EmailText == null)
        {
            EmailText = GameObject.Find("EmailText").GetComponentInChildren<Text>();
        }
        if (BackgroundImage == null)
        {
            BackgroundImage = GameObject.Find("BackgroundImage").GetComponentInChildren<Image>();
        }
        if (BackgroundButton == null)
        {
            BackgroundButton = GameObject.Find("BackgroundButton").GetComponentInChildren<Button>();
        }

        // Registered after the fallbacks so BackgroundButton and BackgroundImage are resolved
        // first.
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
