// Stand-in of the face SDK's webcam reader: frames of the engine's WebCamTexture (the picture in
// front of the camera) handed out as a sequence of pending textures.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Alchera
{
    public class ReadWebcam : MonoBehaviour, ITextureSequence
    {
        public static ReadWebcam instance;

        /// <summary>True once the camera has delivered a frame.</summary>
        public bool prepared;
        /// <summary>Extra horizontal flip for 3D overlays (1 = none); the scripts multiply it in.</summary>
        public int mirror3D = 1;
        /// <summary>Set by the kiosk while a face is seen; nothing in the stand-in depends on it.</summary>
        public bool DetectionFlag;

        WebCamTexture webcam;
        TaskCompletionSource<Texture> pending;

        void Awake()
        {
            instance = this;
            webcam = new WebCamTexture();
            // A webcam component starts its device at once; states pause and resume it later.
            webcam.Play();
        }

        void Update()
        {
            if (webcam == null || !webcam.didUpdateThisFrame) return;
            prepared = true;
            var p = pending;
            pending = null;
            p?.SetResult(webcam);
        }

        public void PlayCamera()
        {
            if (webcam != null && !webcam.isPlaying) webcam.Play();
        }

        public void PauseCamera()
        {
            if (webcam != null && webcam.isPlaying) webcam.Pause();
        }

        /// <summary>The stand-in camera's frames are not mirrored: the picture is delivered as a
        /// person standing behind the camera sees it, so both signs are +1.</summary>
        public void GetMirrorValue(out int x, out int y)
        {
            x = 1;
            y = 1;
        }

        /// <summary>Completes in the frame when the camera next delivers a frame (never at once).</summary>
        public Task<Texture> Capture()
        {
            if (pending == null)
                pending = new TaskCompletionSource<Texture>(TaskCreationOptions.RunContinuationsAsynchronously);
            return pending.Task;
        }

        public IEnumerable<Task<Texture>> Repeat()
        {
            while (true)
                yield return Capture();
        }

        public void Dispose()
        {
            PauseCamera();
        }
    }
}
