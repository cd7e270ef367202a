// Stand-in of Unity's Camera: a pinhole camera at the origin looking down +z with a fixed 60 degree
// vertical field of view, projecting onto Screen.width x Screen.height pixels.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public const float FieldOfViewDegrees = 60f;

        // Focal length in screen pixels: (Screen.height / 2) / tan(fov / 2). Public so the face SDK
        // stand-in (another assembly) can place heads where a picture's face box lies on the screen.
        public static float FocalLengthPixels => Screen.height * 0.5f / Mathf.Tan(FieldOfViewDegrees * 0.5f * Mathf.Deg2Rad);

        // The scene's camera; one named "Main Camera" is made when the scene has none.
        public static Camera main
        {
            get
            {
                var cam = FindObjectOfType<Camera>();
                return cam != null ? cam : new GameObject("Main Camera").AddComponent<Camera>();
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float f = FocalLengthPixels;
            return new Vector3(Screen.width * 0.5f + f * position.x / position.z,
                               Screen.height * 0.5f + f * position.y / position.z,
                               position.z);
        }
    }
}
