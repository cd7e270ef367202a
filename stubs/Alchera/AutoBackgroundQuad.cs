// Stand-in of the face SDK's camera background quad: the quad behind the UI whose material the
// kiosk switches between the webcam picture and black. No renderer draws it here.
using UnityEngine;

namespace Alchera
{
    [RequireComponent(typeof(MeshRenderer))]
    public class AutoBackgroundQuad : MonoBehaviour
    {
    }
}
