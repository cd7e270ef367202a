/*
 * Switches the attendance UI between two languages with a pair of toggles. A toggle turning on
 * stores its index under the PlayerPrefs key LanguageMode and loads the matching JSON from
 * Resources. Its panel string arrays are copied by position into the serialised Text arrays, and
 * one fail-panel string is kept in Finish for other code to read. Start wires the listeners before
 * turning on the stored toggle, so restoring the saved language runs the same load.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class SelectLanguageU : MonoBehaviour
{
    public static SelectLanguageU inst;
    public struct Language
    {
        public string version;
        public string[] LoginPanel;
        public string[] PhotoPanel;
        public string[] ResultPanel;
        public string[] ScheduleFailPanel;
        public string[] FailPanel;
        public string[] DateExpiredPanel;

    }
    [HideInInspector]
    public int PhotoLangMode;
    /// <summary>
    /// Empty until a language has loaded; afterwards holds the second FailPanel string for the
    /// active language.
    /// </summary>
    [HideInInspector]
    public string Finish = "";
    [SerializeField] private Toggle[] countryToggle;
    [Space(10)]
    [SerializeField] private Text[] LoginText;
    [SerializeField] private Text[] PhotoText;
    [SerializeField] private Text[] ResultText;
    [SerializeField] private Text[] ScheduleFailText;
    [SerializeField] private Text[] FailText;
    [SerializeField] private Text[] DateExpiredText;

    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        countryToggle[0].onValueChanged.AddListener((flag) =>
        {
            // Reacts only when the toggle becomes on, not when it turns off.
            if (flag == false) return;
            PhotoLangMode = 0;
            PlayerPrefs.SetInt("LanguageMode", PhotoLangMode);
            ChangeLanguageWithScript("Languages/AttendClientJapanese");
        });
        countryToggle[1].onValueChanged.AddListener((flag) =>
        {
            if (flag == false) return;
            PhotoLangMode = 1;
            PlayerPrefs.SetInt("LanguageMode", PhotoLangMode);

            ChangeLanguageWithScript("Languages/AttendClientEnglish");
        });

        // Defaults to 0, Japanese; the stored value indexes countryToggle directly.
        PhotoLangMode = PlayerPrefs.GetInt("LanguageMode", 0);
        countryToggle[PhotoLangMode].isOn = true;
    }

    private void ChangeLanguageWithScript(string path)
    {
        // Each panel array in the JSON must hold at least as many strings as its Text array.
        var language = JsonConvert.DeserializeObject<Language>((Resources.Load(path) as TextAsset).text);

        print(language.version);


        for (int i = 0; i < LoginText.Length; i++)
        {
            LoginText[i].text = language.LoginPanel[i];
        }
        for (int i = 0; i < PhotoText.Length; i++)
        {
            PhotoText[i].text = language.PhotoPanel[i];
        }
        for (int i = 0; i < ResultText.Length; i++)
        {
            ResultText[i].text = language.ResultPanel[i];
        }
        for (int i = 0; i < FailText.Length; i++)
        {
            FailText[i].text = language.FailPanel[i];
        }
        for (int i = 0; i < ScheduleFailText.Length; i++)
        {
            ScheduleFailText[i].text = language.ScheduleFailPanel[i];
        }
        for (int i = 0; i < DateExpiredText.Length; i++)
        {
            DateExpiredText[i].text = language.DateExpiredPanel[i];
        }
        // Needs at least two FailPanel entries; set on every load so Finish follows the current
        // language.
        Finish = language.FailPanel[1];
    }
}
