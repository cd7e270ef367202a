using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scenes share the engine's one world and the scripts' static instances: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a scene as the start does, against the stand-in servers started in this process on a free
/// loopback port, and drives it with the console's commands.
/// </summary>
public sealed class Driver : IDisposable
{
    public readonly WebApplication Api;
    public readonly Store Store;
    public readonly string Url;
    readonly string dir = Directory.CreateTempSubdirectory("scene").FullName;

    public Driver(string scene, double tokenLifetimeSeconds = 3600, string prefsFile = null)
    {
        Api = Server.StandInServer.Start(0, null, tokenLifetimeSeconds);
        Store = Server.StandInServer.StoreOf(Api);
        Url = Api.Urls.First();
        Host.Reset();
        Scenes.Build(scene, new StartSettings { ApiUrl = Url, DeviceManagerUrl = Url, LicenseServerUrl = Url, PlayerPrefsFile = prefsFile });
        Host.LoadScene();
        Host.Step();
    }

    /// <summary>Console commands, each applied in a frame of its own.</summary>
    public void Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            string printed = Host.Execute(command);
            Assert.True(printed == "", command + ": " + printed);
            Host.Step();
        }
    }

    public void Until(Func<bool> condition, float timeoutSeconds = 15)
        => Assert.True(Host.RunUntil(condition, timeoutSeconds), "timed out; screen:\n" + Host.Execute("screen"));

    /// <summary>Whether the panel (or any object) of that name is active.</summary>
    public static bool Shown(string name) => GameObject.Find(name) != null;

    public void UntilShown(string panel, float timeoutSeconds = 15) => Until(() => Shown(panel), timeoutSeconds);

    public static T Get<T>(string path) where T : Component
    {
        var go = GameObject.Find(path);
        Assert.True(go != null, "no active " + path);
        return go.GetComponent<T>();
    }

    public static string Text(string path) => Get<Text>(path).text;

    /// <summary>
    /// A camera picture of one person: a face drawn from the seed (other seeds give clearly other
    /// faces), listed in FILE.faces.json with the given box and extra fields (e.g. "yaw": 40).
    /// Boxes: null = no face in the picture.
    /// </summary>
    public string Picture(int seed, string facesJson = "[{\"x\":220,\"y\":140,\"width\":200,\"height\":200}]")
    {
        var tex = new Texture2D(640, 480, TextureFormat.RGB24, false);
        var rnd = new System.Random(seed);
        var pixels = new Color32[640 * 480];
        byte r = (byte)rnd.Next(256), g = (byte)rnd.Next(256), b = (byte)rnd.Next(256);
        int stripes = 2 + rnd.Next(6);
        for (int y = 0; y < 480; y++)
            for (int x = 0; x < 640; x++)
            {
                bool band = (x * stripes / 640 + y * stripes / 480) % 2 == 0;
                pixels[y * 640 + x] = band ? new Color32(r, g, b, 255) : new Color32((byte)(255 - r), (byte)(255 - b), g, 255);
            }
        tex.SetPixels32(pixels);
        tex.Apply();
        string file = Path.Combine(dir, "face" + seed + "-" + Guid.NewGuid().ToString("N") + ".jpg");
        File.WriteAllBytes(file, tex.EncodeToJPG());
        if (facesJson != null) File.WriteAllText(file + ".faces.json", facesJson);
        return file;
    }

    public void Dispose()
    {
        Host.Reset();
        Api.StopAsync().Wait();
        ((IDisposable)Api).Dispose();
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }
}
