// Stand-in of the face SDK's texture converter: a camera frame's size and pixels as ImageData, and
// the face image buffers of the feature module.
using System.Threading.Tasks;
using UnityEngine;

namespace Alchera
{
    public class TextureToImageData : MonoBehaviour, ITextureConverter
    {
        public const int FaceSize = 112;
        public const int FaceBytes = FaceSize * FaceSize * 3;

        public static TextureToImageData inst;

        /// <summary>The last face the feature module cut: 112 x 112 RGB24, bottom row first (as
        /// Texture2D.LoadRawTextureData takes it).</summary>
        public byte[] alignedFaceImageBuffer = new byte[FaceBytes];
        public byte[] offMaskFaceImage;
        public byte[] onMaskFaceImage = new byte[FaceBytes];

        /// <summary>The converter's own off-mask buffer: offMaskFaceImage holds it until a script puts
        /// an array of its own there (the tablet's PhotoState does for each photo).</summary>
        internal readonly byte[] ownOffMaskFaceImage = new byte[FaceBytes];

        public TextureToImageData()
        {
            offMaskFaceImage = ownOffMaskFaceImage;
        }

        void Awake()
        {
            inst = this;
        }

        public Task<ImageData> Convert(Texture texture)
        {
            var image = new ImageData { WebcamWidth = texture.width, WebcamHeight = texture.height, Degree = 0 };
            if (texture is WebCamTexture webcam) image.Pixels = webcam.GetPixels32();
            else if (texture is Texture2D tex) image.Pixels = tex.GetPixels32();
            return Task.FromResult(image);
        }
    }
}
