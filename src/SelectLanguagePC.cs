/*
 * Switches the UI between two languages with a pair of toggles. A toggle's listener, when it turns
 * on, stores its index in PlayerPrefs under LanguageMode and loads the matching JSON from
 * Resources, whose per-panel string arrays are copied into the serialised Text arrays by position.
 * Start registers both listeners before switching on the stored toggle, so that restoring the
 * saved choice runs the same load.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class SelectLanguagePC : MonoBehaviour
{
    public static SelectLanguagePC inst;
    public struct Language
    {
        public string version;
        public string[] LoginPanel;
        public string[] HomePanel;
        public string[] RegisterPhotoPanel;
        public string[] PhotoPanel;
        public string[] PhotoResultPanel;
        public string[] RegisterInfoPanel;
        public string[] FinishPanel;
    }
    [HideInInspector]
    public int PhotoLangMode;

    /// <summary>
    /// Index 0 selects Japanese and index 1 English; the stored LanguageMode is used directly as an
    /// index here.
    /// </summary>
    [SerializeField] private Toggle[] countryToggle;
    [Space(10)]
    [SerializeField] private Text[] LoginText;
    [SerializeField] private Text[] HomeText;
    [SerializeField] private Text[] RegisterPhotoText;
    [SerializeField] private Text[] PhotoText;
    [SerializeField] private Text[] PhotoResultText;
    [SerializeField] private Text[] RegisterInfoText;
    [SerializeField] private Text[] FinishText;
    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        countryToggle[0].onValueChanged.AddListener((flag) =>
        {
            // Only the transition to on loads texts; turning a toggle off does nothing.
            if (flag == false) return;
            PhotoLangMode = 0;
            PlayerPrefs.SetInt("LanguageMode", PhotoLangMode);
            ChangeLanguageWithScript("Languages/RegisterClientJapanese");
        });
        countryToggle[1].onValueChanged.AddListener((flag) =>
        {
            if (flag == false) return;
            PhotoLangMode = 1;
            PlayerPrefs.SetInt("LanguageMode", PhotoLangMode);
            ChangeLanguageWithScript("Languages/RegisterClientEnglish");
        });
        // Defaults to 0, Japanese, when nothing is stored. isOn raises onValueChanged only if the
        // toggle was off, which is what triggers the load above.
        PhotoLangMode = PlayerPrefs.GetInt("LanguageMode", 0);
        countryToggle[PhotoLangMode].isOn = true;
    }

    private void ChangeLanguageWithScript(string path)
    {
        // The asset must exist at the path and parse into Language; each panel array needs at
        // least as many strings as its Text array.
        var language = JsonConvert.DeserializeObject<Language>((Resources.Load(path) as TextAsset).text);

        print(language.version);


        for (int i = 0; i < LoginText.Length; i++)
        {
            LoginText[i].text = language.LoginPanel[i];
        }
        for (int i = 0; i < HomeText.Length; i++)
        {
            HomeText[i].text = language.HomePanel[i];
        }
        for (int i = 0; i < RegisterPhotoText.Length; i++)
        {
            RegisterPhotoText[i].text = language.RegisterPhotoPanel[i];
        }
        for (int i = 0; i < PhotoText.Length; i++)
        {
            PhotoText[i].text = language.PhotoPanel[i];
        }
        for (int i = 0; i < PhotoResultText.Length; i++)
        {
            PhotoResultText[i].text = language.PhotoResultPanel[i];
        }
        for (int i = 0; i < RegisterInfoText.Length; i++)
        {
            RegisterInfoText[i].text = language.RegisterInfoPanel[i];
        }
        for (int i = 0; i < FinishText.Length; i++)
        {
            FinishText[i].text = language.FinishPanel[i];
        }
    }
}
