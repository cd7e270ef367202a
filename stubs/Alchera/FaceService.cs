// Stand-in of the face SDK's detector: no face engine; it reports the faces listed beside the
// picture in front of the camera, and cuts the requested face from the frame (the feature module).
//
// Faces file: Host.CameraPicture + ".faces.json", a JSON array, one object per face:
//   [ { "x": 220, "y": 140, "width": 200, "height": 200, "yaw": 0, "pitch": 0, "mouthOcclusion": 0 } ]
// x, y, width, height are in the picture's pixels, (x, y) the top-left corner of the face box in the
// picture as a person looks at it (x to the right, y downward from the top row). yaw and pitch are
// degrees (0 = looking into the camera), mouthOcclusion 0..1 (1 = mouth covered, a mask); all three
// are optional (0). No picture or no such file: no faces. The camera delivers the picture at its own
// size, so frame pixels are picture pixels and FaceData.box is the listed box as it stands.
// HeadPose: the box centre is placed on the screen as the picture stretched over the whole screen
// (x = cx * Screen.width / W, y = (H - cy) * Screen.height / H, Unity's bottom-up screen space), at
// the depth where a face 0.16 m wide shows as wide as its box, and taken back through the main
// camera's pinhole (Camera.FocalLengthPixels), so Camera.main.WorldToScreenPoint(HeadPose.position)
// lands on the box centre. Its rotation is Quaternion.Euler(pitch, yaw, 0): identity looks down +z,
// as the states' gaze test expects (its dot of 0.93 takes yaw 0 as looking into the camera, a turn
// of about 22 degrees or more as looking away).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Alchera
{
    public class FaceService : MonoBehaviour, IDetectService
    {
        const float FaceWidthMetres = 0.16f;

        /// <summary>The one translator, kept (with its context) from frame to frame.</summary>
        public FaceTranslator translator = new FaceTranslator();

        string cachedPath;
        DateTime cachedTime;
        List<FaceEntry> cachedEntries = new List<FaceEntry>();

        class FaceEntry
        {
            public float x, y, width, height, yaw, pitch, mouthOcclusion;
        }

        public Task<ITranslator> Detect(ref ImageData image)
        {
            translator.faces.Clear();
            foreach (var e in ReadFaces())
                translator.faces.Add(ToFaceData(e, image.WebcamWidth, image.WebcamHeight));

            if (translator.context.featureModuleUpdated == 1 && translator.context.faceFrontIndex < translator.faces.Count
                && CutFace(ref image, translator.faces[translator.context.faceFrontIndex].box))
                translator.context.featureModuleUpdated = 2;

            return Task.FromResult<ITranslator>(translator);
        }

        List<FaceEntry> ReadFaces()
        {
            string picture = Host.CameraPicture;
            string path = picture == null ? null : picture + ".faces.json";
            if (path == null || !File.Exists(path))
            {
                cachedPath = null;
                cachedEntries.Clear();
                return cachedEntries;
            }
            var time = File.GetLastWriteTimeUtc(path);
            if (path == cachedPath && time == cachedTime) return cachedEntries;
            cachedPath = path;
            cachedTime = time;
            try
            {
                cachedEntries = JsonConvert.DeserializeObject<List<FaceEntry>>(File.ReadAllText(path)) ?? new List<FaceEntry>();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("faces file " + path + " unreadable: " + ex.Message);
                cachedEntries = new List<FaceEntry>();
            }
            return cachedEntries;
        }

        static FaceData ToFaceData(FaceEntry e, int width, int height)
        {
            var face = new FaceData
            {
                box = new FaceData.FaceBox { x = e.x, y = e.y, width = e.width, height = e.height },
                mouthOcclusionConfidence = e.mouthOcclusion,
                HeadPose = new Pose(Vector3.zero, Quaternion.Euler(e.pitch, e.yaw, 0)),
            };
            if (width > 0 && height > 0)
            {
                // Screen point of the box centre, then back through the main camera's pinhole
                // (Camera.WorldToScreenPoint: s = centre + f * p.xy / p.z).
                float f = Camera.FocalLengthPixels;
                float sx = (e.x + e.width / 2f) * Screen.width / width;
                float sy = (height - (e.y + e.height / 2f)) * Screen.height / height;
                float z = f * FaceWidthMetres / Math.Max(1f, e.width * Screen.width / width);
                face.HeadPose.position = new Vector3((sx - Screen.width * 0.5f) * z / f, (sy - Screen.height * 0.5f) * z / f, z);
            }
            return face;
        }

        /// <summary>The feature module: the square around the box centre (side = the box's longer
        /// side) scaled by area averaging to 112 x 112 RGB24, bottom row first as
        /// Texture2D.LoadRawTextureData takes it; outside the frame the edge pixels repeat.</summary>
        static bool CutFace(ref ImageData image, FaceData.FaceBox box)
        {
            int w = image.WebcamWidth, h = image.WebcamHeight;
            var pixels = image.Pixels;
            if (pixels == null || w <= 0 || h <= 0 || pixels.Length < w * h) return false;
            const int n = TextureToImageData.FaceSize;
            float side = Math.Max(1f, Math.Max(box.width, box.height));
            float left = box.x + box.width / 2f - side / 2f, top = box.y + box.height / 2f - side / 2f;
            float step = side / n;
            var conv = TextureToImageData.inst;
            var buffer = conv.alignedFaceImageBuffer;
            if (buffer == null || buffer.Length != TextureToImageData.FaceBytes)
                buffer = conv.alignedFaceImageBuffer = new byte[TextureToImageData.FaceBytes];
            for (int row = 0; row < n; row++)
            {
                int outY = n - 1 - row; // picture row counted from the top
                int y0 = (int)Math.Floor(top + outY * step), y1 = Math.Max(y0 + 1, (int)Math.Ceiling(top + (outY + 1) * step));
                for (int col = 0; col < n; col++)
                {
                    int x0 = (int)Math.Floor(left + col * step), x1 = Math.Max(x0 + 1, (int)Math.Ceiling(left + (col + 1) * step));
                    long r = 0, g = 0, b = 0, count = 0;
                    for (int y = y0; y < y1; y++)
                    {
                        int rowStart = (h - 1 - Math.Clamp(y, 0, h - 1)) * w; // GetPixels32 rows run bottom up
                        for (int x = x0; x < x1; x++)
                        {
                            var p = pixels[rowStart + Math.Clamp(x, 0, w - 1)];
                            r += p.r; g += p.g; b += p.b; count++;
                        }
                    }
                    int i = (row * n + col) * 3;
                    buffer[i] = (byte)(r / count);
                    buffer[i + 1] = (byte)(g / count);
                    buffer[i + 2] = (byte)(b / count);
                }
            }
            Buffer.BlockCopy(buffer, 0, conv.ownOffMaskFaceImage, 0, buffer.Length);
            return true;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>The detector's result for the last frame, and the context kept across frames.</summary>
    public class FaceTranslator : ITranslator
    {
        public FaceLib.Context context;
        internal readonly List<FaceData> faces = new List<FaceData>();

        /// <summary>Yields the last frame's faces (T is FaceData), refilling reuse when it is a list
        /// (one handed out before).</summary>
        public IEnumerable<T> Fetch<T>(IEnumerable<T> reuse = null) where T : struct
        {
            if (typeof(T) != typeof(FaceData)) return new List<T>();
            var list = reuse as List<FaceData> ?? new List<FaceData>();
            list.Clear();
            list.AddRange(faces);
            return (IEnumerable<T>)list;
        }

        public void Dispose()
        {
        }
    }
}
