/*
 * Runs the kiosk's frame loop: each camera frame is converted and run through face detection, and
 * a face counts only if its head position projects inside a centred screen box. Six screens each
 * carry an IStateMachine; Awake sets up and hides all of them and picks login, whose Init runs in
 * Start. Exactly one face in the box calls DetectYESAction on the current state, and none or
 * several call DetectNOAction. ChangeState disposes the old state, keeps it as previousState and
 * inits the new one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alchera
{
    public class FaceSceneBehaviorU : MonoBehaviour
    {
        public static FaceSceneBehaviorU inst;

        [SerializeField] CanvasGroup Fail;
        [SerializeField] CanvasGroup ScheduleFail;
        [SerializeField] CanvasGroup DateExpired;
        [SerializeField] CanvasGroup Result;
        [SerializeField] CanvasGroup Photo;
        [SerializeField] CanvasGroup Login;

        /// <summary>
        /// Filled in SetupStateMachine from the IStateMachine component on each screen's object, so
        /// they stay null until Awake.
        /// </summary>
        public IStateMachine FailState = null;
        public IStateMachine ScheduleFailState = null;
        public IStateMachine DateExpiredState = null;
        public IStateMachine ResultState = null;
        public IStateMachine PhotoState = null;
        public IStateMachine LoginState = null;
        public IStateMachine currentState = null;
        public IStateMachine previousState = null;

        ITextureSequence sequence;
        ITextureConverter converter;
        IDetectService detector;

        [Space]
        [SerializeField] GameObject FaceConsumer;
        IFaceListConsumer consumer;
        IEnumerable<FaceData> faces;

        FaceData currentFace;

        AutoBackgroundQuad quad;
        Material quadMat;

        [SerializeField] Material webcam, blackMat;

        [Space]
        [SerializeField] float detectRatio = 0.33f;
        public float DetectRatio
        {
            get { return detectRatio; }
        }

        float initialBrightness;

        void Awake()
        {
            inst = this;
            initialBrightness = Screen.brightness;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            SetupStateMachine();
        }

        void SetupStateMachine()
        {
            FailState = Fail.GetComponent<IStateMachine>();
            ScheduleFailState = ScheduleFail.GetComponent<IStateMachine>();
            DateExpiredState = DateExpired.GetComponent<IStateMachine>();
            ResultState = Result.GetComponent<IStateMachine>();
            PhotoState = Photo.GetComponent<IStateMachine>();
            LoginState = Login.GetComponent<IStateMachine>();

            FailState.Setup();
            ScheduleFailState.Setup();
            DateExpiredState.Setup();
            ResultState.Setup();
            PhotoState.Setup();
            LoginState.Setup();

            Fail.gameObject.SetActive(false);
            ScheduleFail.gameObject.SetActive(false);
            DateExpired.gameObject.SetActive(false);
            Result.gameObject.SetActive(false);
            Photo.gameObject.SetActive(false);
            Login.gameObject.SetActive(false);

            currentState = LoginState;
        }

        /// <summary>
        /// As an async void method, Start returns to Unity at the first await, and the loop goes on
        /// as each awaited frame completes.
        /// </summary>
        async void Start()
        {
            sequence = GetComponent<ITextureSequence>();
            converter = GetComponent<ITextureConverter>();
            detector = GetComponent<IDetectService>();

            consumer = FaceConsumer.GetComponent<IFaceListConsumer>();

            quad = FindObjectOfType<AutoBackgroundQuad>();
            quadMat = quad.GetComponent<MeshRenderer>().material;

            currentState.Init();
            foreach (var item in sequence.Repeat())
            {
                if (item != null)
                {
                    var texture = await item;
                    var image = await converter.Convert(texture);
                    var trans = await detector.Detect(ref image);
                    faces = trans.Fetch(faces);

                    int count = 0;
                    // Counts every face visited, in or out of the box, and is what gets stored as
                    // the chosen face's index.
                    ushort faceFrontIndex = 0;

                    foreach (var face in faces)
                    {
                        // Until the webcam reports prepared, no face is counted, so the frame ends
                        // in DetectNOAction.
                        if (!ReadWebcam.instance.prepared) break;

                        var landmark = Camera.main.WorldToScreenPoint(face.HeadPose.position);
                        if (CheckFaceIsInBox(landmark))
                        {
                            currentFace = face;
                            (detector as FaceService).translator.context.faceFrontIndex = faceFrontIndex;
                            count++;
                        }
                        faceFrontIndex++;
                    }

                    // Example: faces 0 and 2 are outside the box and face 1 is inside, so count is
                    // 1, index 1 is stored and DetectYESAction gets face 1; if faces 1 and 2 are
                    // both inside, count is 2 and DetectNOAction runs.
                    if (count == 1)
                        currentState.DetectYESAction(ref (detector as FaceService).translator.context, ref currentFace);
                    else
                        currentState.DetectNOAction();

                    // Here faceFrontIndex is the number of faces visited, not only the ones in the
                    // box, so the photo screen shows the webcam whenever any face is seen and
                    // black otherwise.
                    if (currentState == PhotoState)
                    {
                        quadMat.mainTexture = faceFrontIndex == 0 ? blackMat.mainTexture : webcam.mainTexture;
                        ReadWebcam.instance.DetectionFlag = faceFrontIndex == 0 ? false : true;
                    }

                    // The consumer gets every fetched face, not only the one in the box.
                    consumer.Consume(ref image, faces);
                }
            }
        }

        public void ChangeState(IStateMachine state)
        {
            // The old state is disposed before the new one's Init runs.
            currentState.Dispose();
            previousState = currentState;
            currentState = state;
            currentState.Init();
        }

        void OnApplicationPause(bool pause)
        {
        }

        void OnApplicationQuit()
        {
        }


        #region update

        void Update()
        {
            currentState.Update();
        }

        #endregion

        /// <summary>
        /// The bounds are strict and centred: with ratio 0.33 on a 1080-wide screen, x must lie
        /// strictly between 361.8 and 718.2. A point exactly on an edge is rejected, and z is
        /// ignored.
        /// </summary>
        bool CheckFaceIsInBox(Vector3 point)
        {
            float maxX = Screen.width * 0.5f * (1.0f + detectRatio);
            float minX = Screen.width * 0.5f * (1.0f - detectRatio);
            float maxY = Screen.height * 0.5f * (1.0f + detectRatio);
            float minY = Screen.height * 0.5f * (1.0f - detectRatio);

            if (point.x < maxX && point.x > minX &&
                point.y < maxY && point.y > minY)
            {
                return true;
            }
            return false;
        }
    }
}
