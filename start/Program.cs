using System;
using UnityEngine;

/// <summary>
/// dotnet run --project start -- SCENE [--api URL] [--devices URL] [--licence URL] [--prefs FILE]
/// Builds the scene, loads it and runs the console on standard input until its end, `quit` or
/// Application.Quit.
/// </summary>
static class Program
{
    const string Usage =
        "usage: Start SCENE [--api URL] [--devices URL] [--licence URL] [--prefs FILE]\n" +
        "  SCENE     registration | registration-pc | attendance\n" +
        "  --api     API server (NetworkManager.URL), default " + StartSettings.LocalServer + "\n" +
        "  --devices device manager, default " + StartSettings.LocalServer + "\n" +
        "  --licence licence server, default " + StartSettings.LocalServer + "\n" +
        "  --prefs   PlayerPrefs file, default in the user's data folder (FaceAttendance/prefs-SCENE.json)\n" +
        "Then one console command a line on standard input: click NAME, type NAME [TEXT], pick NAME INDEX,\n" +
        "key KEYCODE [shift], camera FILE | camera off, wait SECONDS, screen, quit.";

    static int Main(string[] args)
    {
        if (args.Length == 0 || Array.IndexOf(Scenes.Names, args[0]) < 0)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        var scene = args[0];
        var settings = StartSettings.For(scene);
        for (int i = 1; i < args.Length; i += 2)
        {
            if (i + 1 >= args.Length)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var value = args[i + 1];
            switch (args[i])
            {
                case "--api": settings.ApiUrl = value; break;
                case "--devices": settings.DeviceManagerUrl = value; break;
                case "--licence": case "--license": settings.LicenseServerUrl = value; break;
                case "--prefs": settings.PlayerPrefsFile = value; break;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
        }

        Host.Reset();
        Scenes.Build(scene, settings);
        Host.LoadScene();
        Host.RunConsole(Console.In, Console.Out);
        return 0;
    }
}
