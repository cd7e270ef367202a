/*
 * Runs the face-capture screen. DetectYESAction or DetectNOAction sets DetectYESmode for the
 * current frame. Update uses that mode to grow or reset currentTimer. When the face has looked at
 * the screen for longer than detectionTimer, the state asks the face context for a feature update.
 * When the context reports it done, GoNextFlag makes Update move to PhotoResultState. Init starts
 * the webcam and hides the background, and Dispose pauses the webcam and shows the background
 * again.
 */
using Alchera;
using UnityEngine;
using UnityEngine.UI;

/*
카메라 화면을 반전시킬 경우, context를 반전시키고나서 보내줘야함. 
지금은 화면의 출력부만 반전시키고 context에 대해선 고려했음.
카메라의 경우 미러가 적용된 이미지이기때문에.
 */
public class PhotoStatePC : MonoBehaviour, IStateMachine
{
    [SerializeField] Button BackButton;
    [SerializeField] Image faceGuide;
    [SerializeField] Image GuideText;
    [SerializeField] float detectionTimer;
    [SerializeField] RectTransform loadingLine;
    [SerializeField] Sprite[] guideSprite;
    [SerializeField] float staringThreshold = 0.93f;
    private float currentTimer;
    /// <summary>
    /// 0 = no face, 1 = face turned away, 2 = facing the screen; written by the detect callbacks
    /// and read in Update.
    /// </summary>
    private int DetectYESmode;
    private bool GoNextFlag; //timer로 다음 스테이지로 넘길 3초가 되었는가.
    [SerializeField] GameObject ScreenBackground;



    void IStateMachine.Setup()
    {
        BackButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.RegisterPhotoState);
        });
    }
    void IStateMachine.Init()
    {
        print("PhotoState Init Start");

        currentTimer = 0;
        GoNextFlag = false;

        this.gameObject.SetActive(true);
        loadingLine.gameObject.SetActive(false);
        ReadWebcam.instance.PlayCamera();

        ScreenBackground.SetActive(false);

        print("PhotoState Init fin");

    }

    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {
        //mirror
        ReadWebcam.instance.GetMirrorValue(out int xmirror, out int ymirror);
        // The webcam's mirror values, with x multiplied by mirror3D, go to the parent's scale, so
        // only the displayed output is flipped and the context is left as it is.
        xmirror *= ReadWebcam.instance.mirror3D;
        this.transform.parent.localScale = new Vector3(xmirror, ymirror, -1);


        //모니터 향한다고 가정하고 하드코딩. 상하/좌우 회전시에는 값을 조치해줘야함.

        Pose hPos = face.HeadPose;
        hPos.position *= 100;
        // The dot product of the head's forward axis with world forward is 1 when looking straight
        // ahead; with the 0.93 default, a turn of more than about 21.6 degrees counts as not
        // staring.
        if (Vector3.Dot(hPos.rotation * Vector3.forward, Vector3.forward) < staringThreshold)
        {
            DetectYESmode = 1;
            // guideSprite holds three sprites per language, at PhotoLangMode*3 plus 0 for no face,
            // 1 for turned away and 2 for facing; language 1 uses indices 3, 4 and 5.
            GuideText.sprite = guideSprite[SelectLanguagePC.inst.PhotoLangMode * 3 + 1];
        }
        else
        {
            DetectYESmode = 2;
            if (currentTimer > detectionTimer)
            {
                // Handshake on featureModuleUpdated: this state writes 1 when it reads 0, and when
                // it reads 2 it sets GoNextFlag and writes 0 back.
                if (context.featureModuleUpdated == 0)
                    context.featureModuleUpdated = 1;

                if (context.featureModuleUpdated == 2)
                {
                    GoNextFlag = true;
                    context.featureModuleUpdated = 0;
                }


            }
            GuideText.sprite = guideSprite[SelectLanguagePC.inst.PhotoLangMode * 3 + 2];

        }

        loadingLine.gameObject.SetActive(true);
        // Progress is currentTimer/detectionTimer: with detectionTimer 3 and 1.5 s elapsed, the
        // line sits at 0.5. The ratio is not clamped here and keeps growing while the context is
        // awaited.
        loadingLine.anchorMin = new Vector2(currentTimer / detectionTimer, 0);
        loadingLine.anchorMax = new Vector2(currentTimer / detectionTimer, 1);

        faceGuide.fillAmount = currentTimer / detectionTimer;
    }


    void IStateMachine.DetectNOAction()
    {
        DetectYESmode = 0;
        loadingLine.gameObject.SetActive(false);
        faceGuide.fillAmount = 0;

        GuideText.sprite = guideSprite[SelectLanguagePC.inst.PhotoLangMode * 3];

    }

    void IStateMachine.Update()
    {
        // Mode 1 neither adds nor resets, so turning away pauses the progress while losing the
        // face restarts it from zero.
        if (DetectYESmode == 2)
        {
            currentTimer += Time.deltaTime;
        }
        else if (DetectYESmode == 0)
        {
            currentTimer = 0;
        }


        if (GoNextFlag)
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.PhotoResultState);
        }
    }

    //비활성화
    void IStateMachine.Dispose()
    {
        print("PhotoState Dispose Start");

        GoNextFlag = false;
        ReadWebcam.instance.PauseCamera();
        this.gameObject.SetActive(false);
        ScreenBackground.SetActive(true);
        loadingLine.gameObject.SetActive(false);

        print("PhotoState Dispose fin");


    }
}
