/*
 * Holds per-panel arrays of UI Text and a routine that loads a JSON TextAsset from Resources,
 * deserialises it into Language, and copies each panel's strings into the matching Text array by
 * position. The chosen language index is kept in PlayerPrefs under LanguageMode: Start writes back
 * the stored value, defaulting to 1, and Update re-reads it every frame into PhotoLangMode. Awake
 * publishes the instance through the static inst.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class SelectLanguage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static SelectLanguage inst;
    /// <summary>
    /// Field names must match the JSON keys, and each array is read by index, so strings in the
    /// file must follow the order of the Text references.
    /// </summary>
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
        public string[] WorkerSelectPanel;
        public string[] CheckWorkerInfoPanel;

    }
    [HideInInspector]
    public int PhotoLangMode;

    [Space(10)]
    [SerializeField] private Text[] LoginText;
    [SerializeField] private Text[] HomeText;
    [SerializeField] private Text[] RegisterPhotoText;
    [SerializeField] private Text[] PhotoText;
    [SerializeField] private Text[] PhotoResultText;
    [SerializeField] private Text[] RegisterInfoText;
    [SerializeField] private Text[] FinishText;
    [SerializeField] private Text[] WorkerSelectText;
    [SerializeField] private Text[] CheckWorkerInfoText;


    void Awake()
    {
        inst = this;
    }

    void Start()
    {
        // Keeps the language stored earlier and writes English (1) when none was stored.
        PhotoLangMode = PlayerPrefs.GetInt("LanguageMode", 1);
        PlayerPrefs.SetInt("LanguageMode", PhotoLangMode);
    }

    void Update()
    {
        // Re-reading every frame picks up a LanguageMode written elsewhere, such as by the toggles
        // in SelectLanguagePC; the default 0 applies only when no value is stored.
        PhotoLangMode = PlayerPrefs.GetInt("LanguageMode", 0);

    }
    private void ChangeLanguageWithScript(string path)
    {
        // Resources.Load takes a path relative to a Resources folder, without the file extension.
        var language = JsonConvert.DeserializeObject<Language>((Resources.Load(path) as TextAsset).text);

        print(language.version);


        for (int i = 0; i < LoginText.Length-1; i++)
        {
            LoginText[i].text = language.LoginPanel[i];
        }
        // Every JSON panel array needs at least as many entries as its Text array, since index i
        // is read for each Text.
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
        for (int i = 0; i < WorkerSelectText.Length; i++)
        {
            WorkerSelectText[i].text = language.WorkerSelectPanel[i];
        }
        for (int i = 0; i < CheckWorkerInfoText.Length; i++)
        {
            CheckWorkerInfoText[i].text = language.CheckWorkerInfoPanel[i];
        }

    }
}
