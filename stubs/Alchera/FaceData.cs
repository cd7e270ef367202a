// Stand-in of the face SDK's data types: one detected face, one camera frame, and the detector's
// context that the states use for the capture hand-shake.
using UnityEngine;

namespace Alchera
{
    /// <summary>One detected face.</summary>
    public struct FaceData
    {
        /// <summary>Face box in frame pixels: x, y is its top-left corner with y counted downward from
        /// the frame's top row (the picture as a person sees it).</summary>
        public struct FaceBox
        {
            public float x;
            public float y;
            public float width;
            public float height;
        }

        public FaceBox box;
        /// <summary>Head position in metres in the main camera's space (a pinhole at the origin looking
        /// down +z) and head rotation; identity rotation means looking into the camera.</summary>
        public Pose HeadPose;
        /// <summary>0..1, how surely the mouth is covered (a mask).</summary>
        public float mouthOcclusionConfidence;
    }

    /// <summary>One camera frame.</summary>
    public struct ImageData
    {
        public int WebcamWidth;
        public int WebcamHeight;
        /// <summary>Clockwise rotation of the frame; the stand-in camera never rotates it (0).</summary>
        public int Degree;
        /// <summary>The frame's pixels as Unity's GetPixels32 gives them: rows bottom to top.</summary>
        public Color32[] Pixels;
    }
}

namespace Alchera.FaceLib
{
    /// <summary>The detector's state kept from frame to frame.</summary>
    public struct Context
    {
        /// <summary>Capture hand-shake: 0 idle, 1 requested by a state, 2 face image ready.</summary>
        public int featureModuleUpdated;
        /// <summary>Index in the frame's face list of the face to capture.</summary>
        public ushort faceFrontIndex;
    }
}
