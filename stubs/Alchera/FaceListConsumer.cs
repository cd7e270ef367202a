// Stand-in of the face SDK's face list consumer: hands the frame's faces to the face stickers
// (IFace components) under its GameObject.
using System.Collections.Generic;
using UnityEngine;

namespace Alchera
{
    public interface IFaceListConsumer : IConsumer<IEnumerable<FaceData>>
    {
    }

    public class FaceListConsumer : MonoBehaviour, IFaceListConsumer
    {
        readonly List<IFace> stickers = new List<IFace>();

        /// <summary>Face i goes to the i-th IFace under this object (depth first); faces beyond the
        /// stickers are not shown and stickers beyond the faces stay where they are.</summary>
        public void Consume(ref ImageData image, IEnumerable<FaceData> faces)
        {
            stickers.Clear();
            Collect(transform);
            if (faces == null) return;
            int i = 0;
            foreach (var face in faces)
            {
                if (i >= stickers.Count) break;
                var f = face;
                stickers[i++].UseFaceData(ref image, ref f);
            }
        }

        void Collect(Transform parent)
        {
            foreach (Transform child in parent)
            {
                if (!child.gameObject.activeInHierarchy) continue;
                var face = child.GetComponent<IFace>();
                if (face != null) stickers.Add(face);
                Collect(child);
            }
        }
    }
}
