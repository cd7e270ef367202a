// Stand-in of Unity's Time, Screen, SleepTimeout, Application, RuntimePlatform and SystemInfo
// (part of the Unity engine stand-in); sizes and names come from the Host settings.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Real seconds since the last frame, capped at a third of a second as Unity's default maximumDeltaTime.</summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width => Host.ScreenWidth;
        public static int height => Host.ScreenHeight;
        public static float brightness { get; set; } = 1f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        internal static void Reset() { brightness = 1f; sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
    }

    public static class Application
    {
        public static RuntimePlatform platform => Host.Platform;
        public static string productName => Host.ProductName;
        public static string version => Host.Version;
        public static string companyName => Host.CompanyName;
        /// <summary>Ends the host loop (Host.QuitRequested).</summary>
        public static void Quit() => Host.quit = true;
    }

    public static class SystemInfo
    {
        static string id;
        /// <summary>Stable per machine: the SHA-1 of the machine id in hex (40 characters).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id != null) return id;
                string seed = null;
                foreach (var f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    try { if (File.Exists(f)) { seed = File.ReadAllText(f).Trim(); if (seed.Length > 0) break; } } catch (IOException) { }
                if (string.IsNullOrEmpty(seed)) seed = Environment.MachineName;
                return id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
            }
        }
    }
}
