/*
 * Waits for a worker to face the camera for long enough, then requests feature extraction and
 * moves to the result state. DetectYESAction runs for a detected face: it marks the pose as turned
 * away (mode 1) or facing (mode 2), mirrors the overlay, and draws the progress guide. Once the
 * timer passes detectionTimer, it runs a handshake on context.featureModuleUpdated. DetectNOAction
 * sets mode 0. Update advances the timer only in mode 2, resets it in mode 0, holds it in mode 1,
 * and changes state once GoNextFlag is set.
 */
using Alchera;
using UnityEngine;
using UnityEngine.UI;

// state Photo
public class PhotoStateU : MonoBehaviour, IStateMachine
{
    

    /// <summary>
    /// The dot of the head's forward vector with the camera's forward is the cosine of the turn
    /// angle, so 0.93 accepts up to about 21.6 degrees.
    /// </summary>
    [Header("정면 응시여부 확인")]
    [SerializeField] private float staringThreshold = 0.93f;
    /// <summary>
    /// Seconds of steady gaze needed before capture is requested; it is also the divisor for the
    /// progress line and the fill.
    /// </summary>
    [SerializeField] private float detectionTimer;
    [Space]
    [SerializeField] private Image faceGuide;
    
    [SerializeField] private Image GuideText;
    [SerializeField] private RectTransform loadingLine;
    /// <summary>
    /// Three sprites per language, in the order no face, turned away, facing; the index is
    /// PhotoLangMode*3 plus that offset, so mode 1 uses sprites 3, 4 and 5.
    /// </summary>
    [SerializeField] private Sprite[] guideSprite;
    float currentTimer;
    /// <summary>
    /// 0 means no face, 1 a face turned away, 2 a face looking at the camera.
    /// </summary>
    int DetectYESmode;
    bool GoNextFlag;

    [SerializeField] private GameObject ScreenBackground;

    #region IStateMachine Implementation
    void IStateMachine.Setup()
    {
    }
    void IStateMachine.Init()
    {
        print("PhotoStateU Init Start");
        currentTimer = 0.0f;
        GoNextFlag = false;
        gameObject.SetActive(true);

        loadingLine.gameObject.SetActive(false);
        ReadWebcam.instance.PlayCamera();

        ScreenBackground.SetActive(false);
        print("PhotoStateU Init fin");
    }
    void IStateMachine.DetectYESAction(ref FaceLib.Context context, ref FaceData face)
    {
        int mirrorHorizontal;
        int mirrorVertical;
        ReadWebcam.instance.GetMirrorValue(out mirrorHorizontal, out mirrorVertical);

        // Flips the parent to follow the camera mirroring, so the overlay lines up with the image.
        mirrorHorizontal *= ReadWebcam.instance.mirror3D;
        this.transform.parent.localScale = new Vector3(mirrorHorizontal, mirrorVertical, -1);
        

        Pose headPose = face.HeadPose;
        headPose.position *= 100f;

        //√ 응시 확인
        if (Vector3.Dot(headPose.rotation * Vector3.forward, Vector3.forward) < staringThreshold)
        {
            DetectYESmode = 1;
            GuideText.sprite = guideSprite[SelectLanguageU.inst.PhotoLangMode * 3 + 1];
        }
        else
        {
            DetectYESmode = 2;
            if (currentTimer > detectionTimer)
            {
                // Moving 0 to 1 requests features; this code never sets 2, it only reacts to 2 by
                // flagging the state change and returning to 0 for the next capture.
                if (context.featureModuleUpdated == 0)
                    context.featureModuleUpdated = 1;
                if (context.featureModuleUpdated == 2)
                {
                    GoNextFlag = true;
                    context.featureModuleUpdated = 0;
                }
            }
            GuideText.sprite = guideSprite[SelectLanguageU.inst.PhotoLangMode * 3 + 2];
        }
        loadingLine.gameObject.SetActive(true);
        // Progress as a fraction: a timer of 1.5 with detectionTimer 3 puts the line at anchor
        // 0.5.
        loadingLine.anchorMin = new Vector2(currentTimer / detectionTimer, 0);
        loadingLine.anchorMax = new Vector2(currentTimer / detectionTimer, 1);

        faceGuide.fillAmount = currentTimer / detectionTimer;
    }
    void IStateMachine.DetectNOAction()
    {
        DetectYESmode = 0;

        loadingLine.gameObject.SetActive(false);
        faceGuide.fillAmount = 0;
        GuideText.sprite = guideSprite[SelectLanguageU.inst.PhotoLangMode * 3];

    }
    void IStateMachine.Update()
    {
        // Mode 1 keeps the timer, so a brief glance away keeps the progress already made, while
        // losing the face (mode 0) starts over.
        if (DetectYESmode == 2) //detect on
        {
            currentTimer += Time.deltaTime;
        }
        else if (DetectYESmode == 0) //no detect
        {
            currentTimer = 0.0f;
        }
        if (GoNextFlag)
        {
            FaceSceneBehaviorU.inst.ChangeState(FaceSceneBehaviorU.inst.ResultState);
        }
        // other updater routine should be placed here
    }
    void IStateMachine.Dispose()
    {
        print("PhotoStateU Dispose Start");
        GoNextFlag = false;
        ReadWebcam.instance.PauseCamera();
        // The background is hidden while the camera view shows and restored on leaving.
        ScreenBackground.SetActive(true);
        gameObject.SetActive(false);
        print("PhotoStateU Dispose fin");
    }
    #endregion

}
