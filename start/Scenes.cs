using System;
using System.IO;
using Alchera;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the three scenes as the Unity editor laid them out: the scene behaviour with the camera and
/// face-engine components, NetworkManager, one panel per screen with its state component and every
/// control its scripts use. The caller then calls Host.LoadScene().
/// </summary>
public static class Scenes
{
    public const string Registration = "registration";
    public const string RegistrationPC = "registration-pc";
    public const string Attendance = "attendance";
    public static readonly string[] Names = { Registration, RegistrationPC, Attendance };

    /// <summary>The screen of each scene's device: tablet 1200 x 1600, PC 1920 x 1080, kiosk 1080 x 1920.</summary>
    public static (int width, int height) ScreenSize(string scene)
    {
        switch (scene)
        {
            case Registration: return (1200, 1600);
            case RegistrationPC: return (1920, 1080);
            case Attendance: return (1080, 1920);
            default: throw new ArgumentException("unknown scene " + scene, nameof(scene));
        }
    }

    /// <summary>
    /// Applies the Host settings (PlayerPrefs file, screen size, platform: Android for the tablet and
    /// the kiosk, WindowsPlayer for the PC) and creates every object of the scene. Returns the object
    /// carrying the scene behaviour.
    /// </summary>
    public static GameObject Build(string scene, StartSettings settings)
    {
        var size = ScreenSize(scene);
        settings = settings ?? new StartSettings();
        if (settings.PlayerPrefsFile != null)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(settings.PlayerPrefsFile));
            if (dir != null) Directory.CreateDirectory(dir);
        }
        Host.PlayerPrefsFile = settings.PlayerPrefsFile;
        Host.ScreenWidth = settings.ScreenWidth > 0 ? settings.ScreenWidth : size.width;
        Host.ScreenHeight = settings.ScreenHeight > 0 ? settings.ScreenHeight : size.height;
        Host.Platform = scene == RegistrationPC ? RuntimePlatform.WindowsPlayer : RuntimePlatform.Android;

        switch (scene)
        {
            case Registration: return TabletScene.Build(settings);
            case RegistrationPC: return PCScene.Build(settings);
            default: return KioskScene.Build(settings);
        }
    }

    // ---- parts every scene has ----

    internal static NetworkManager Network(StartSettings settings)
    {
        var nm = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        nm.URL = settings.ApiUrl;
        Kit.Set(nm, "deviceManagerURL", settings.DeviceManagerUrl);
        Kit.Set(nm, "licenseServerURL", settings.LicenseServerUrl);
        Kit.Set(nm, "useQAServer", false);
        // The licence the device was set up with (the stand-in licence server refuses any).
        nm.licenseKey = "LOCAL-KEY";
        nm.productID = "local-product";
        return nm;
    }

    /// <summary>The scene behaviour's object: T with the camera, converter and detector its GetComponent calls need.</summary>
    internal static T FaceScene<T>() where T : MonoBehaviour
    {
        var go = new GameObject("FaceScene");
        go.AddComponent<ReadWebcam>();
        go.AddComponent<TextureToImageData>();
        go.AddComponent<FaceService>();
        return go.AddComponent<T>();
    }

    /// <summary>The main camera, the event system (keeps the focused control) and the canvas the panels sit on.</summary>
    internal static GameObject Canvas()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        return Kit.Ui("Canvas", (Transform)null);
    }

    /// <summary>The prefabs (row and calendar cell): kept outside the scene, only sources for Instantiate.</summary>
    internal static GameObject Prefabs() => Host.Prefab(Kit.Ui("Prefabs", (Transform)null));

    /// <summary>The face consumer with one sticker that follows the head (PC and kiosk).</summary>
    internal static GameObject FaceConsumer()
    {
        var go = new GameObject("FaceConsumer");
        go.AddComponent<FaceListConsumer>();
        var sticker = new GameObject("FaceSticker");
        sticker.transform.SetParent(go.transform, false);
        sticker.AddComponent<FaceStickerPrefab>();
        return go;
    }

    /// <summary>The camera picture behind the UI: a quad with its renderer and material.</summary>
    internal static AutoBackgroundQuad BackgroundQuad(Material material)
    {
        var go = new GameObject("BackgroundQuad");
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.material = material;
        return go.AddComponent<AutoBackgroundQuad>();
    }

    /// <summary>The language bar: Japanese and English toggles in a toggle group, with the SelectLanguage* component.</summary>
    internal static T LanguageBar<T>(GameObject canvas, out Toggle[] toggles) where T : MonoBehaviour
    {
        var bar = Kit.Ui("LanguageBar", canvas);
        bar.AddComponent<CanvasGroup>();
        bar.AddComponent<GraphicRaycaster>();
        toggles = new[] { Kit.Toggle("JapaneseToggle", bar, "日本語"), Kit.Toggle("EnglishToggle", bar, "English") };
        var group = bar.AddComponent<ToggleGroup>();
        foreach (var t in toggles) t.group = group;
        var select = bar.AddComponent<T>();
        Kit.Set(select, "countryToggle", toggles);
        return select;
    }

    /// <summary>
    /// The camera screen's guide and timer fields (PhotoStatePC and PhotoStateU name them alike): six
    /// guide pictures, for Japanese then English, no face / turned away / facing the camera.
    /// </summary>
    internal static void PhotoGuides(Component photo, GameObject panel, GameObject background)
    {
        var guides = new Sprite[6];
        string[] lang = { "ja", "en" };
        string[] kind = { "no-face", "look-front", "hold-still" };
        for (int i = 0; i < 6; i++) guides[i] = Kit.Sprite("guide-" + lang[i / 3] + "-" + kind[i % 3]);
        Kit.Set(photo, "staringThreshold", 0.93f);
        Kit.Set(photo, "detectionTimer", 3f);
        Kit.Set(photo, "faceGuide", Kit.Image("FaceGuide", panel, Kit.Sprite("face-guide")));
        Kit.Set(photo, "GuideText", Kit.Image("GuideText", panel, guides[0]));
        Kit.Set(photo, "loadingLine", Kit.Rect(Kit.Image("LoadingLine", panel, Kit.Sprite("loading-line")).gameObject));
        Kit.Set(photo, "guideSprite", guides);
        Kit.Set(photo, "ScreenBackground", background);
    }

    /// <summary>The PhotoResult screen's controls in its panel; returns its texts for the language loader.</summary>
    internal static Text[] PhotoResult(PhotoResultStatePC photoResult, GameObject panel)
    {
        var title = Kit.Text("PhotoResultTitle", panel, "Is this photo all right?");
        var person = Kit.Image("PersonImage", panel);
        person.material = Kit.Material("PersonImageMaterial");
        var retake = Kit.Button("RetakeButton", panel, "Retake");
        var confirm = Kit.Button("ConfirmButton", panel, "Confirm");
        var back = Kit.Button("BackButton", panel, "Back");
        Kit.Set(photoResult, "RetakeButton", retake);
        Kit.Set(photoResult, "ConfirmButton", confirm);
        Kit.Set(photoResult, "BackButton", back);
        Kit.Set(photoResult, "PersonImage", person);
        return new[] { title, Kit.Label(retake), Kit.Label(confirm), Kit.Label(back) };
    }
}
