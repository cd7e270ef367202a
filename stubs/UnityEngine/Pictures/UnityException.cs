// Stand-in of Unity's UnityException (thrown by engine calls such as Texture2D.LoadRawTextureData).
namespace UnityEngine
{
    public class UnityException : System.SystemException
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
