using System;
using System.IO;

/// <summary>
/// What a start of a scene is set to: where the servers are, where PlayerPrefs are kept and how big
/// the screen is.
/// </summary>
public class StartSettings
{
    public const string LocalServer = "http://127.0.0.1:5080";

    /// <summary>NetworkManager.URL: the API server.</summary>
    public string ApiUrl = LocalServer;
    /// <summary>NetworkManager.deviceManagerURL: the device manager.</summary>
    public string DeviceManagerUrl = LocalServer;
    /// <summary>NetworkManager.licenseServerURL: the licence server.</summary>
    public string LicenseServerUrl = LocalServer;
    /// <summary>The file PlayerPrefs are kept in; null keeps them in memory only.</summary>
    public string PlayerPrefsFile;
    /// <summary>Screen size in pixels; 0 takes the scene's own (tablet 1200 x 1600, PC 1920 x 1080, kiosk 1080 x 1920).</summary>
    public int ScreenWidth;
    public int ScreenHeight;

    /// <summary>
    /// The settings of a run from the command line: PlayerPrefs in the user's data folder
    /// (…/FaceAttendance/prefs-SCENE.json), so a restart keeps what was set; the scene's screen size.
    /// </summary>
    public static StartSettings For(string scene)
    {
        var size = Scenes.ScreenSize(scene);
        return new StartSettings
        {
            PlayerPrefsFile = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                "FaceAttendance", "prefs-" + scene + ".json"),
            ScreenWidth = size.width,
            ScreenHeight = size.height,
        };
    }
}
