/*
 * Runs the tablet's screen flow from a stream of detected faces. Awake publishes the static inst,
 * keeps the screen awake and binds one IStateMachine per CanvasGroup panel, starting on the login
 * screen. Start then loops over camera frames without end, converting and running detection on
 * each one and counting faces whose box centre lies in a central window. Only when exactly one
 * face qualifies is DetectYESAction called with that face and the detector's context; otherwise
 * DetectNOAction runs. ChangeState swaps states, and Update forwards every frame to the current
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchera {
    public class FaceSceneBehavior : MonoBehaviour {
        /// <summary>
        /// Set in Awake so other scripts can call ChangeState and read the state fields.
        /// </summary>
        public static FaceSceneBehavior inst;

        [SerializeField] private Image BG;
        [Space]
        [SerializeField] private float detectRatio = 0.33f;

        [SerializeField] public CanvasGroup Finish;
        [SerializeField] public CanvasGroup UpdateFinish;
        [SerializeField] public CanvasGroup CreateFinish;
        [SerializeField] public CanvasGroup RegisterInfo;
        [SerializeField] public CanvasGroup CreateWorker;
        [SerializeField] public CanvasGroup Photo;
        [SerializeField] public CanvasGroup PhotoResult;
        [SerializeField] public CanvasGroup RegisterPhoto;
        [SerializeField] public CanvasGroup Home;
        [SerializeField] public CanvasGroup Login;
        [SerializeField] public CanvasGroup LicenseExpired;
        [SerializeField] public CanvasGroup SelectWorker;
        [SerializeField] public CanvasGroup CheckWorkerInfo;
        [SerializeField] public CanvasGroup SearchWorker;
        [SerializeField] public CanvasGroup AddDepartment;
        [SerializeField] public CanvasGroup SelectDepartment;
        [SerializeField] public CanvasGroup CreateDepartmentFinish;

        public IStateMachine FinishState;
        public IStateMachine UpdateFinishState;
        public IStateMachine CreateFinishState;
        public IStateMachine RegisterInfoState;
        public IStateMachine CreateWorkerState;
        public IStateMachine PhotoState;
        public IStateMachine PhotoResultState;
        public IStateMachine RegisterPhotoState;
        public IStateMachine HomeState;
        public IStateMachine LoginState;
        public IStateMachine LicenseExpiredState;
        public IStateMachine SelectWorkerState;
        public IStateMachine CheckWorkerInfoState;
        public IStateMachine SearchWorkerState;
        public IStateMachine AddDepartmentState;
        public IStateMachine SelectDepartmentState;
        public IStateMachine CreateDepartmentFinishState;
        public IStateMachine currentState;
        public IStateMachine previousState;

        private ITextureSequence sequence;
        private ITextureConverter converter;
        private IDetectService detector;

        [Space]
        private IEnumerable<FaceData> faces;
        private FaceData currentFace;

        private void Awake() {
            inst = this;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            SetupStateMachine();
        }

        private void SetupStateMachine() {
            // Each panel must carry an IStateMachine component; a missing one leaves its field
            // null, and the Setup call below then throws.
            this.FinishState = Finish.GetComponent<IStateMachine>();
            this.UpdateFinishState = UpdateFinish.GetComponent<IStateMachine>();
            this.CreateFinishState = CreateFinish.GetComponent<IStateMachine>();
            this.RegisterInfoState = RegisterInfo.GetComponent<IStateMachine>();
            this.CreateWorkerState = CreateWorker.GetComponent<IStateMachine>();
            this.PhotoState = Photo.GetComponent<IStateMachine>();
            this.PhotoResultState = PhotoResult.GetComponent<IStateMachine>();
            this.RegisterPhotoState = RegisterPhoto.GetComponent<IStateMachine>();
            this.HomeState = Home.GetComponent<IStateMachine>();
            this.LoginState = Login.GetComponent<IStateMachine>();
            this.LicenseExpiredState = LicenseExpired.GetComponent<IStateMachine>();
            this.SelectWorkerState = SelectWorker.GetComponent<IStateMachine>();
            this.CheckWorkerInfoState = CheckWorkerInfo.GetComponent<IStateMachine>();
            this.SearchWorkerState = SearchWorker.GetComponent<IStateMachine>();
            this.AddDepartmentState = AddDepartment.GetComponent<IStateMachine>();
            this.SelectDepartmentState = SelectDepartment.GetComponent<IStateMachine>();
            this.CreateDepartmentFinishState = CreateDepartmentFinish.GetComponent<IStateMachine>();

            // Every state runs Setup before its panel is hidden and before Start calls Init on the
            // first state.
            FinishState.Setup();
            UpdateFinishState.Setup();
            CreateFinishState.Setup();
            RegisterInfoState.Setup();
            CreateWorkerState.Setup();
            PhotoState.Setup();
            PhotoResultState.Setup();
            RegisterPhotoState.Setup();
            HomeState.Setup();
            LoginState.Setup();
            LicenseExpiredState.Setup();
            SelectWorkerState.Setup();
            CheckWorkerInfoState.Setup();
            SearchWorkerState.Setup();
            AddDepartmentState.Setup();
            SelectDepartmentState.Setup();
            CreateDepartmentFinishState.Setup();

            // LicenseExpired is not in this list and keeps whatever activation it has in the
            // scene.
            Finish.gameObject.SetActive(false);
            UpdateFinish.gameObject.SetActive(false);
            CreateFinish.gameObject.SetActive(false);
            RegisterInfo.gameObject.SetActive(false);
            CreateWorker.gameObject.SetActive(false);
            Photo.gameObject.SetActive(false);
            PhotoResult.gameObject.SetActive(false);
            RegisterPhoto.gameObject.SetActive(false);
            Home.gameObject.SetActive(false);
            Login.gameObject.SetActive(false);
            SelectWorker.gameObject.SetActive(false);
            CheckWorkerInfo.gameObject.SetActive(false);
            SearchWorker.gameObject.SetActive(false);
            AddDepartment.gameObject.SetActive(false);
            SelectDepartment.gameObject.SetActive(false);
            CreateDepartmentFinish.gameObject.SetActive(false);
            BG.gameObject.SetActive(true);
            // Only assigned here; its Init runs later, in Start.
            currentState = LoginState;
        }

        /// <summary>
        /// As an async void method, this loop runs across frames for the object's lifetime, and no
        /// exception inside it is caught here.
        /// </summary>
        private async void Start() {
            sequence = GetComponent<ITextureSequence>();
            converter = GetComponent<ITextureConverter>();
            detector = GetComponent<IDetectService>();

            currentState.Init();

            foreach(var t in sequence.Repeat()) {
                // Null entries are skipped without being awaited.
                if(t == null)
                    continue;

                var texture = await t;
                var image = await converter.Convert(texture);
                var translator = await detector.Detect(ref image);

                faces = translator.Fetch<FaceData>(faces);

                int faceInBoxCount = 0;
                // Position of each face in this frame's list. When a face passes the box test,
                // this index is written to the FaceService translator context together with
                // currentFace.
                ushort faceFrontIndex = 0;
                foreach(var face in faces) {
                    // Until the webcam is prepared the loop stops at once, which leaves the count
                    // at 0 so DetectNOAction runs.
                    if(!ReadWebcam.instance.prepared) {
                        break;
                    }
                    if(CheckFaceIsInBox(face.box, image.WebcamWidth, image.WebcamHeight, image.Degree)) {
                        currentFace = face;
                        (detector as FaceService).translator.context.faceFrontIndex = faceFrontIndex;
                        faceInBoxCount++;
                    }
                    faceFrontIndex++;
                }

                // With two faces in the window, currentFace and faceFrontIndex hold the last one,
                // but DetectNOAction runs, so the state never acts on such a frame.
                if(faceInBoxCount == 1) {
                    // The detector is cast to FaceService so its translator context can be passed
                    // by reference.
                    currentState.DetectYESAction(ref (detector as FaceService).translator.context, ref currentFace);
                } else {
                    currentState.DetectNOAction();
                }
            }
        }

        public void ChangeState(IStateMachine state) {
            // The old state is disposed before the new one is initialised, and previousState keeps
            // the outgoing state for callers.
            currentState.Dispose();
            previousState = currentState;
            currentState = state;
            currentState.Init();
        }

        void Update() {
            currentState.Update();
        }

        private bool CheckFaceIsInBox(FaceData.FaceBox faceBox, int textureWidth, int textureHeight, int textureDegree) {
            bool result = false;

            RectInt rect = new RectInt((int)faceBox.x, (int)faceBox.y, (int)faceBox.width, (int)faceBox.height);
            RectInt trulyRect;

            // Only 90 and 270 degree frames are remapped; at 0 or 180 the raw box is used as
            // given.
            if(textureDegree % 180 != 0) {
                // The box is rotated, clamped again and flipped vertically before its centre is
                // measured against the texture size.
                trulyRect = AlcheraUtils.RotateRect(rect, textureWidth, textureHeight, textureDegree);
                trulyRect = AlcheraUtils.boundRect(trulyRect, textureWidth, textureHeight);
                trulyRect = AlcheraUtils.flipRect(trulyRect, textureWidth, textureHeight, false);
            } else {
                trulyRect = rect;
            }

            // Integer division truncates the half sizes before the conversion to float.
            float centerX = (trulyRect.xMin + trulyRect.width / 2);
            float centerY = (trulyRect.yMin + trulyRect.height / 2);
            // With detectRatio 0.33 and width 640, minX is 214.4 and maxX is 425.6, so the centre
            // must lie in the middle third; the upper bounds are exclusive.
            float minX = textureWidth * (1f - detectRatio) / 2f;
            float maxX = textureWidth - minX;
            float minY = textureHeight * (1f - detectRatio) / 2f;
            float maxY = textureHeight - minY;

            if(centerX >= minX && centerX < maxX &&
                centerY >= minY && centerY < maxY) {
                result = true;
            }

            return result;
        }
    }
}
