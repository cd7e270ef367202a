/*
 * Moves this object toward the detected head pose on each call, smoothing the motion, and mirrors
 * its parent to match the webcam orientation.
 */
using UnityEngine;

namespace Alchera {
    public class FaceStickerPrefab : MonoBehaviour, IFace {
        /// <summary>
        /// Hides the inherited transform property and stays null until Start runs.
        /// </summary>
        private Transform transform;
        public float lerpRatio = 0.8f;
        public Pose HeadPose {
            set {
                // Each set covers lerpRatio of the remaining gap: at 0.8, moving from 0 toward 10
                // lands at 8, then 9.6.
                this.transform.localPosition = Vector3.Lerp(transform.localPosition, value.position, lerpRatio);
                this.transform.localRotation = Quaternion.Slerp(transform.localRotation, value.rotation, lerpRatio);
            }
        }

        private AutoBackgroundQuad quad;

        private void Start() {
            transform = GetComponent<Transform>();
        }

        public void UseFaceData(ref ImageData image, ref FaceData face) {
            if(quad == null) {
                quad = FindObjectOfType<AutoBackgroundQuad>();
                // The first call only looks up the quad and skips that frame.
                return;
            }

            int mirrorValueX;
            int mirrorValueY;
            ReadWebcam.instance.GetMirrorValue(out mirrorValueX, out mirrorValueY);
            mirrorValueX *= ReadWebcam.instance.mirror3D;

            transform.parent.localScale = new Vector3(mirrorValueX, mirrorValueY, -1);

            Pose pose = face.HeadPose;

            // Multiplies the pose position by 100 before smoothing.
            pose.position *= 100f;

            HeadPose = pose;
        }
    }
}
