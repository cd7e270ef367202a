// Stand-in of Unity's WebCamTexture, the camera device: it films the picture at Host.CameraPicture
// (JPEG/PNG; black 640x480 when null), giving a new frame each frame while playing, none while paused.
using System;
using System.IO;

namespace UnityEngine
{
    public class WebCamTexture : Texture
    {
        const int BlackWidth = 640, BlackHeight = 480;

        // The decoded picture, kept until the path (or the file's time stamp) changes; shared by all cameras.
        static string s_LoadedPath;
        static DateTime s_LoadedStamp;
        static bool s_Loaded;
        static int s_PicWidth, s_PicHeight;
        static Color32[] s_PicPixels;

        bool m_Playing;
        int m_FrameNumber = -1;
        int m_Width = 16, m_Height = 16;
        Color32[] m_Pixels;

        public WebCamTexture() { }
        public WebCamTexture(string deviceName) { this.deviceName = deviceName; }
        public WebCamTexture(int requestedWidth, int requestedHeight) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { this.deviceName = deviceName; }

        public string deviceName { get; set; } = "";
        public bool isPlaying => m_Playing;

        // As Unity: 16 x 16 until the first frame has come, then the frame's size.
        public override int width { get { TakeFrame(); return m_Width; } set { } }
        public override int height { get { TakeFrame(); return m_Height; } set { } }

        public bool didUpdateThisFrame { get { TakeFrame(); return m_Playing && m_FrameNumber == Time.frameCount; } }

        public void Play() => m_Playing = true;
        public void Pause() => m_Playing = false;
        public void Stop() => m_Playing = false;

        // Pixels of the last frame, bottom row first (as Unity).
        public Color32[] GetPixels32() => GetPixels32(null);
        public Color32[] GetPixels32(Color32[] colors)
        {
            TakeFrame();
            if (m_Pixels == null) return colors ?? new Color32[m_Width * m_Height];
            if (colors == null || colors.Length != m_Pixels.Length) colors = new Color32[m_Pixels.Length];
            Array.Copy(m_Pixels, colors, m_Pixels.Length);
            return colors;
        }

        // While playing, the first look in each frame films what is in front of the camera.
        void TakeFrame()
        {
            if (!m_Playing || m_FrameNumber == Time.frameCount) return;
            m_FrameNumber = Time.frameCount;
            LoadPicture(Host.CameraPicture);
            m_Width = s_PicWidth;
            m_Height = s_PicHeight;
            m_Pixels = s_PicPixels;
        }

        static void LoadPicture(string path)
        {
            DateTime stamp = path != null && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : default;
            if (s_Loaded && s_LoadedPath == path && s_LoadedStamp == stamp) return;
            s_Loaded = true;
            s_LoadedPath = path;
            s_LoadedStamp = stamp;
            s_PicPixels = null;
            if (path != null)
            {
                try
                {
                    byte[] rgba = Codec.Decode(File.ReadAllBytes(path), out s_PicWidth, out s_PicHeight, out _);
                    if (rgba == null) throw new InvalidDataException("not a JPEG or PNG picture");
                    s_PicPixels = new Color32[s_PicWidth * s_PicHeight];
                    for (int i = 0, o = 0; i < s_PicPixels.Length; i++, o += 4)
                        s_PicPixels[i] = new Color32(rgba[o], rgba[o + 1], rgba[o + 2], rgba[o + 3]);
                }
                catch (Exception e)
                {
                    Debug.LogError("Camera picture " + path + ": " + e.Message);
                    s_PicPixels = null;
                }
            }
            if (s_PicPixels == null)
            {
                s_PicWidth = BlackWidth;
                s_PicHeight = BlackHeight;
                s_PicPixels = new Color32[BlackWidth * BlackHeight];
                for (int i = 0; i < s_PicPixels.Length; i++) s_PicPixels[i] = new Color32(0, 0, 0, 255);
            }
        }
    }
}
