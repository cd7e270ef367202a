// Stand-in of Unity's Resources and TextAsset (part of the Unity engine stand-in): text assets from the
// "Resources" folder beside the running program.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF');
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>Resources/PATH.json, .txt, .bytes or PATH itself beside the program; null when none.</summary>
        public static Object Load(string path)
        {
            string b = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var ext in new[] { ".json", ".txt", ".bytes", "" })
                if (File.Exists(b + ext))
                    return new TextAsset(File.ReadAllBytes(b + ext)) { name = Path.GetFileName(path) };
            return null;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
