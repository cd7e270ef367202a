/*
 * Desktop variant of the tablet screen flow, with a smaller set of panels. Awake binds and hides
 * the panels and starts on the login screen. Start loops over camera frames, projects each face's
 * head position to screen space with the main camera and counts the faces inside a central screen
 * window. Exactly one such face triggers DetectYESAction, otherwise DetectNOAction runs. After
 * that, each frame's full face list is handed to the IFaceListConsumer found on FaceConsumer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alchera {
    public class FaceSceneBehaviorPC : MonoBehaviour {
        public static FaceSceneBehaviorPC inst;

        [Space]
        [SerializeField] private float detectRatio = 0.33f;

        [SerializeField] private CanvasGroup Finish;
        [SerializeField] private CanvasGroup RegisterInfo;
        [SerializeField] private CanvasGroup Photo;
        [SerializeField] private CanvasGroup PhotoResult;
        [SerializeField] private CanvasGroup RegisterPhoto;
        [SerializeField] private CanvasGroup Home;
        [SerializeField] private CanvasGroup Login;

        public IStateMachine FinishState;
        public IStateMachine RegisterInfoState;
        public IStateMachine PhotoState;
        public IStateMachine PhotoResultState;
        public IStateMachine RegisterPhotoState;
        public IStateMachine HomeState;
        public IStateMachine LoginState;
        public IStateMachine currentState;
        public IStateMachine previousState;

        private ITextureSequence sequence;
        private ITextureConverter converter;
        private IDetectService detector;
        [Space]
        [SerializeField] private GameObject FaceConsumer;
        private IFaceListConsumer consumer;
        private IEnumerable<FaceData> faces;
        private FaceData currentFace;

        private void Awake() {
            inst = this;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            SetupStateMachine();
        }

        private void SetupStateMachine() {
            this.FinishState = Finish.GetComponent<IStateMachine>();
            this.RegisterInfoState = RegisterInfo.GetComponent<IStateMachine>();
            this.PhotoState = Photo.GetComponent<IStateMachine>();
            this.PhotoResultState = PhotoResult.GetComponent<IStateMachine>();
            this.RegisterPhotoState = RegisterPhoto.GetComponent<IStateMachine>();
            this.HomeState = Home.GetComponent<IStateMachine>();
            this.LoginState = Login.GetComponent<IStateMachine>();

            FinishState.Setup();
            RegisterInfoState.Setup();
            PhotoState.Setup();
            PhotoResultState.Setup();
            RegisterPhotoState.Setup();
            HomeState.Setup();
            LoginState.Setup();

            Finish.gameObject.SetActive(false);
            RegisterInfo.gameObject.SetActive(false);
            Photo.gameObject.SetActive(false);
            PhotoResult.gameObject.SetActive(false);
            RegisterPhoto.gameObject.SetActive(false);
            Home.gameObject.SetActive(false);
            Login.gameObject.SetActive(false);
            currentState = LoginState;
        }

        private async void Start() {
            sequence = GetComponent<ITextureSequence>();
            converter = GetComponent<ITextureConverter>();
            detector = GetComponent<IDetectService>();
            // FaceConsumer must carry an IFaceListConsumer, because it is used on every frame.
            consumer = FaceConsumer.GetComponent<IFaceListConsumer>();

            currentState.Init();

            foreach(var t in sequence.Repeat()) {
                if(t == null)
                    continue;

                var texture = await t;
                var image = await converter.Convert(texture);
                var translator = await detector.Detect(ref image);

                faces = translator.Fetch<FaceData>(faces);

                int faceInBoxCount = 0;
                ushort faceFrontIndex = 0;
                foreach(var face in faces) {
                    // If the webcam is not prepared, the count stays 0 and DetectNOAction runs.
                    if(!ReadWebcam.instance.prepared) {
                        break;
                    }

                    // Tests the projected head position rather than the detection box, so the
                    // result depends on Camera.main and the screen size.
                    if(CheckFaceIsInBox(Camera.main.WorldToScreenPoint(face.HeadPose.position))) {
                        currentFace = face;
                        (detector as FaceService).translator.context.faceFrontIndex = faceFrontIndex;
                        faceInBoxCount++;
                    }
                    faceFrontIndex++;
                }

                if(faceInBoxCount == 1) {
                    currentState.DetectYESAction(ref (detector as FaceService).translator.context, ref currentFace);
                } else {
                    currentState.DetectNOAction();
                }

                // Receives every detected face, including those outside the window, after the
                // state has reacted.
                consumer.Consume(ref image, faces);
            }
        }

        /// <summary>
        /// Disposes the old state before initialising the new one and keeps it in previousState.
        /// </summary>
        public void ChangeState(IStateMachine state) {
            currentState.Dispose();
            previousState = currentState;
            currentState = state;
            currentState.Init();
        }

        void Update() {
            currentState.Update();
        }

        private bool CheckFaceIsInBox(Vector3 point) {
            // With detectRatio 0.33 on a 1920-wide screen, x must lie strictly between 643.2 and
            // 1276.8, a window one third of the screen wide centred on its middle.
            float maxX = Screen.width * 0.5f * (1 + detectRatio);
            float minX = Screen.width * 0.5f * (1 - detectRatio);
            float maxY = Screen.height * 0.5f * (1 + detectRatio);
            float minY = Screen.height * 0.5f * (1 - detectRatio);
            if(point.x < maxX &&
                point.x > minX &&
                point.y < maxY &&
                point.y > minY) {
                return true;
            }
            return false;
        }
    }
}
