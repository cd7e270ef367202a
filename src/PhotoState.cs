/*
 * Runs a two-step face capture in Unity: a photo without a mask, then one with a mask. The
 * face-detection callbacks show or hide guides based on how covered the mouth is, and a screen tap
 * starts a countdown that Update advances. Once the countdown passes CAPTURE_WAIT_TICK,
 * DetectYESAction uses context.featureModuleUpdated to request a result and copies the aligned
 * face buffer into a preview texture when the value reads 2. Confirm moves from Face to
 * FaceWithMask, then returns to the state whose "Request-..." PlayerPrefs flag is set. Setup wires
 * buttons once; Init resets on entry and Dispose pauses the camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alchera.FaceLib;
using Alchera;



public class PhotoState : MonoBehaviour, IStateMachine
{
    [SerializeField]
    Button BackButton;

    /// <summary>
    /// Update also uses the integer part, 3, as the number of countImages to hide, so countImages
    /// needs at least three entries.
    /// </summary>
    const float CAPTURE_WAIT_TICK = 3.0f; // sec

    /// <summary>
    /// Update advances it only while isCaptureTimerOn is set, and DetectYESAction compares it with
    /// CAPTURE_WAIT_TICK.
    /// </summary>
    float currentTimer = 0; // sec, range : [0, CAPTURE_WAIT_TICK]
    /// <summary>
    /// Set by a screen tap; cleared on an occlusion mismatch, on losing the face, on capture
    /// completion and in Init.
    /// </summary>
    bool isCaptureTimerOn = false;

    [Space]
    [Header("Capture UI")]

    [SerializeField]
    Image step1Image;

    [SerializeField]
    Image step2Image;

    [SerializeField]
    Image offMaskGuideImage;

    [SerializeField]
    Image wearMaskGuideImage;

    [SerializeField]
    Image lookFrontGuideImage;

    [SerializeField]
    Image faceGuideImage;

    [SerializeField]
    Image MaskFaceGuideImage;

    [SerializeField]
    Image comment1Image;

    [SerializeField]
    Image comment2Image;

    [SerializeField]
    Button touchScreenBtn;

    /// <summary>
    /// Indexed by the whole seconds left in the countdown, so index 0 shows during the last second.
    /// </summary>
    [SerializeField]
    Image[] countImages;

    [Space]
    [Header("Confirm UI")]
    [SerializeField]
    GameObject confirmScene;

    [SerializeField]
    Image offMaskExampleImage;

    [SerializeField]
    Image onMaskExampleImage;

    [SerializeField]
    RawImage captureResultImage;

    /// <summary>
    /// Created as 112x112 RGB24 in Setup, so LoadRawTextureData needs 112*112*3 = 37632 bytes from
    /// the aligned face buffer.
    /// </summary>
    Texture2D captureResultTex;

    [SerializeField]
    Button retakeBtn;

    [SerializeField]
    Button confirmBtn;

    public enum PhotoMode
    {
        Face,
        FaceWithMask
    }
    PhotoMode currPhotoMode = PhotoMode.Face;

    /// <summary>
    /// True while the confirm panel is shown; DetectYESAction returns early then, so detections
    /// cannot change the UI or start another capture.
    /// </summary>
    bool isConfirmStatus = false;
    [SerializeField]
    float mouthOcclusionThreshold = 0.7F; // 가림방지
    /// <summary>
    /// Only 0 and 2 are used. 0 means the previous callback had no face or the confirm panel was
    /// up, and the next detection then resets the feature handshake.
    /// </summary>
    int DetectYESmode = 0;

    [SerializeField]
    GameObject ScreenBackground;

    void IStateMachine.Setup()
    {
        captureResultTex = new Texture2D(112, 112, TextureFormat.RGB24, false);
        captureResultImage.texture = captureResultTex;

        // Checks the request flags in a fixed order, clears the first one set and returns to that
        // state. If no flag is set, the button does nothing.
        BackButton.onClick.AddListener(
            () =>
            {
                if (PlayerPrefs.GetInt("Request-SelectWorkerState", 0) == 1)
                {
                    PlayerPrefs.SetInt("Request-SelectWorkerState", 0);
                    FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.SelectWorkerState);
                }
                else if (PlayerPrefs.GetInt("Request-CreateWorkerState", 0) == 1)
                {
                    PlayerPrefs.SetInt("Request-CreateWorkerState", 0);
                    // Unlike the confirm path, no Response or PictureTaken flag is written here;
                    // the FaceNotChanged flag is set instead.
                    PlayerPrefs.SetInt("CreateWorkerState-FaceNotChanged", 1);
                    // Init hides SelectDepartment for CreateWorker and CheckWorkerInfo requests;
                    // it is shown again here only for CreateWorker.
                    FaceSceneBehavior.inst.SelectDepartment.gameObject.SetActive(true);
                    FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CreateWorkerState);
                }
                else if (PlayerPrefs.GetInt("Request-RegisterInfoState", 0) == 1)
                {
                    PlayerPrefs.SetInt("Request-RegisterInfoState", 0);
                    FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.RegisterInfoState);
                }
                else if (PlayerPrefs.GetInt("Request-CheckWorkerInfoState", 0) == 1)
                {
                    PlayerPrefs.SetInt("Request-CheckWorkerInfoState", 0);
                    PlayerPrefs.SetInt("CheckWorkerInfoState-FaceNotChanged", 1);
                    FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CheckWorkerInfoState);
                }
            });


        // 화면 터치시 카운팅 시작
        touchScreenBtn.onClick.AddListener(
            () =>
            {
                // Taps during a running countdown are ignored, so they do not restart it.
                if (!isCaptureTimerOn)
                {
                    currentTimer = 0.0f;
                    isCaptureTimerOn = true;
                }
            });

        // retake버튼
        retakeBtn.onClick.AddListener(
            () =>
            {
                // currPhotoMode is unchanged, so retake repeats the current step. The stored bytes
                // stay in TextureToImageData until the next capture overwrites them.
                isConfirmStatus = false;
                confirmScene.SetActive(false);

                offMaskGuideImage.gameObject.SetActive(false);
                wearMaskGuideImage.gameObject.SetActive(false);

                lookFrontGuideImage.gameObject.SetActive(false);
            });

        // confirm버튼
        confirmBtn.onClick.AddListener(
            () =>
            {
                // state에 따라 다음 포토 모드를 바꿈
                if (currPhotoMode == PhotoMode.Face)
                {
                    // The first confirm keeps the no-mask bytes already stored and moves on to the
                    // mask step.
                    currPhotoMode = PhotoMode.FaceWithMask;

                    faceGuideImage.gameObject.SetActive(false);
                    MaskFaceGuideImage.gameObject.SetActive(true);

                    isConfirmStatus = false;
                    confirmScene.SetActive(false);

                    offMaskGuideImage.gameObject.SetActive(false);

                    step1Image.gameObject.SetActive(false);
                    step2Image.gameObject.SetActive(true);

                    comment1Image.gameObject.SetActive(false);
                    comment2Image.gameObject.SetActive(true);
                }
                else
                {
                    // Before leaving, the UI is put back to the step 1 look, so a later entry does
                    // not show step 2 leftovers.
                    faceGuideImage.gameObject.SetActive(true);
                    MaskFaceGuideImage.gameObject.SetActive(false);


                    isConfirmStatus = false;
                    confirmScene.SetActive(false);

                    wearMaskGuideImage.gameObject.SetActive(false);

                    step1Image.gameObject.SetActive(true);
                    step2Image.gameObject.SetActive(false);

                    comment1Image.gameObject.SetActive(true);
                    comment2Image.gameObject.SetActive(false);

                    // Uses the same flag order as the back button. Only the RegisterInfo branch
                    // leaves "Profile Oneshot" unset.
                    if(PlayerPrefs.GetInt("Request-SelectWorkerState", 0) == 1)
                    {
                        PlayerPrefs.SetInt("Request-SelectWorkerState", 0);
                        PlayerPrefs.SetInt("Response-PhotoState-SelectWorkerState", 1);
                        PlayerPrefs.SetInt("SelectWorker-PictureTaken", 1);
                        PlayerPrefs.SetInt("Profile Oneshot", 1);
                        // A SelectWorker request continues to CheckWorkerInfoState, not back to
                        // SelectWorkerState.
                        FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CheckWorkerInfoState);
                    }
                    else if (PlayerPrefs.GetInt("Request-CreateWorkerState", 0) == 1)
                    {
                        PlayerPrefs.SetInt("Request-CreateWorkerState", 0);
                        PlayerPrefs.SetInt("Response-PhotoState-CreateWorkerState", 1);
                        PlayerPrefs.SetInt("CreateWorker-PictureTaken", 1);
                        PlayerPrefs.SetInt("Profile Oneshot", 1);

                        FaceSceneBehavior.inst.SelectDepartment.gameObject.SetActive(true);
                        FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CreateWorkerState);
                    }
                    else if (PlayerPrefs.GetInt("Request-RegisterInfoState", 0) == 1)
                    {
                        PlayerPrefs.SetInt("Request-RegisterInfoState", 0);
                        PlayerPrefs.SetInt("Response-PhotoState-RegisterInfoState", 1);
                        PlayerPrefs.SetInt("RegisterInfo-PictureTaken", 1);
                        FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.RegisterInfoState);
                    }
                    else if (PlayerPrefs.GetInt("Request-CheckWorkerInfoState", 0) == 1)
                    {
                        PlayerPrefs.SetInt("Request-CheckWorkerInfoState", 0);
                        PlayerPrefs.SetInt("Response-PhotoState-CheckWorkerInfoState", 1);
                        PlayerPrefs.SetInt("CheckWorkerInfo-PictureTaken", 1);
                        PlayerPrefs.SetInt("Profile Oneshot", 1);
                        FaceSceneBehavior.inst.ChangeState(FaceSceneBehavior.inst.CheckWorkerInfoState);
                    }
                }
            });

    }

    void IStateMachine.Init()
    {
        print("PhotoState Init Start");

        currentTimer = 0.0f;
        this.gameObject.SetActive(true);
        // The camera is resumed on each entry and paused in Dispose.
        ReadWebcam.instance.PlayCamera();
        ScreenBackground.SetActive(false);

        DetectYESmode = 0;
        if (PlayerPrefs.GetInt("Request-CreateWorkerState", 0) == 1 || PlayerPrefs.GetInt("Request-CheckWorkerInfoState", 0) == 1)
        {
            FaceSceneBehavior.inst.SelectDepartment.gameObject.SetActive(false);
        }

        // Each entry starts at the no-mask step, even if an earlier visit stopped midway.
        currPhotoMode = PhotoMode.Face;
        InitializeUIComponentsByPhotoMode(currPhotoMode);

        isConfirmStatus = false;
        isCaptureTimerOn = false;
        currentTimer = 0.0f;

        print("PhotoState Init fin");
    }

    // detect YES callback
    void IStateMachine.DetectYESAction(ref Context context, ref FaceData face)
    {
        // While the captured photo awaits retake or confirm, detections are ignored.
        if (isConfirmStatus)
        {
            DetectYESmode = 0;
            return;
        }

        // featureModuleUpdated handshake: 0 is idle, 1 is set here to request a result, and 2 is
        // read as a finished result. Resetting only on the first detection after a gap drops a
        // stale request.
        if (DetectYESmode == 0)
        {
            context.featureModuleUpdated = 0;
        }
        DetectYESmode = 2;

        if (currPhotoMode == PhotoMode.Face)
        {
            // Face mode needs an uncovered mouth. A covered one cancels the countdown and hides
            // the tap button, so the user must remove the mask and tap again.
            if (face.mouthOcclusionConfidence > mouthOcclusionThreshold)
            {
                offMaskGuideImage.gameObject.SetActive(true);
                lookFrontGuideImage.gameObject.SetActive(false);

                touchScreenBtn.gameObject.SetActive(false);
                isCaptureTimerOn = false;
                currentTimer = 0.0f;
                foreach (var countImg in countImages)
                    countImg.gameObject.SetActive(false);
            }
            else
            {
                offMaskGuideImage.gameObject.SetActive(false);
                touchScreenBtn.gameObject.SetActive(true);
            }
        }
        else if (currPhotoMode == PhotoMode.FaceWithMask)
        {
            // Mask mode reverses the test: a mouth that is not covered enough cancels the
            // countdown.
            if (face.mouthOcclusionConfidence < mouthOcclusionThreshold)
            {
                wearMaskGuideImage.gameObject.SetActive(true);
                lookFrontGuideImage.gameObject.SetActive(false);
                touchScreenBtn.gameObject.SetActive(false);
                isCaptureTimerOn = false;
                currentTimer = 0.0f;
                foreach (var countImg in countImages)
                    countImg.gameObject.SetActive(false);
            }
            else
            {
                wearMaskGuideImage.gameObject.SetActive(false);
                touchScreenBtn.gameObject.SetActive(true);
            }
        }

        // Example: with a tap at time 0 and frames of about 0.016 s, the timer passes 3.0 after
        // about 188 frames, and the request is raised on the next detection.
        if (currentTimer > CAPTURE_WAIT_TICK)
        {
            // start feature
            if (context.featureModuleUpdated == 0)
            {
                // Only a move from 0 to 1, so later callbacks while waiting do not overwrite a 2
                // result.
                context.featureModuleUpdated = 1;
            }
            if (context.featureModuleUpdated == 2)
            {
                // save temp result
                if (currPhotoMode == PhotoMode.Face)
                {
                    // Copies into a new array, so later writes to alignedFaceImageBuffer leave the
                    // stored capture unchanged.
                    TextureToImageData.inst.offMaskFaceImage = new byte[TextureToImageData.inst.alignedFaceImageBuffer.Length];
                    TextureToImageData.inst.alignedFaceImageBuffer.CopyTo(TextureToImageData.inst.offMaskFaceImage, 0);
                    captureResultTex.LoadRawTextureData(TextureToImageData.inst.offMaskFaceImage);
                    offMaskExampleImage.gameObject.SetActive(true);
                    onMaskExampleImage.gameObject.SetActive(false);
                }
                else if (currPhotoMode == PhotoMode.FaceWithMask)
                {
                    TextureToImageData.inst.onMaskFaceImage = new byte[TextureToImageData.inst.alignedFaceImageBuffer.Length];
                    TextureToImageData.inst.alignedFaceImageBuffer.CopyTo(TextureToImageData.inst.onMaskFaceImage, 0);
                    captureResultTex.LoadRawTextureData(TextureToImageData.inst.onMaskFaceImage);
                    offMaskExampleImage.gameObject.SetActive(false);
                    onMaskExampleImage.gameObject.SetActive(true);
                }

                // Uploads the loaded bytes so the RawImage shows the new capture.
                captureResultTex.Apply();

                // cleanup
                isCaptureTimerOn = false;
                currentTimer = 0.0f;

                lookFrontGuideImage.gameObject.SetActive(false);
                touchScreenBtn.gameObject.SetActive(false);
                foreach (var countImg in countImages)
                    countImg.gameObject.SetActive(false);

                isConfirmStatus = true;
                confirmScene.SetActive(true);

                // Back to idle, so the next capture must raise a fresh request.
                context.featureModuleUpdated = 0;
            }
        }
    }

    void IStateMachine.DetectNOAction()
    {
        // Losing the face cancels any countdown and hides every guide. Setting DetectYESmode to 0
        // makes the next detection reset the handshake.
        DetectYESmode = 0;

        touchScreenBtn.gameObject.SetActive(false);
        isCaptureTimerOn = false;
        currentTimer = 0.0f;

        offMaskGuideImage.gameObject.SetActive(false);
        wearMaskGuideImage.gameObject.SetActive(false);
        lookFrontGuideImage.gameObject.SetActive(false);

        foreach (var countImg in countImages)
            countImg.gameObject.SetActive(false);
    }

    void IStateMachine.Update()
    {
        // count until CAPTURE_WAIT_TICK
        if (isCaptureTimerOn)
        {
            // Shown on every counting frame; DetectYESAction turns it off when occlusion does not
            // match the mode.
            lookFrontGuideImage.gameObject.SetActive(true);

            currentTimer += Time.deltaTime;

            // Hides the first three images before the current one is shown, so only one count is
            // visible.
            for (int i = 0; i < (int)CAPTURE_WAIT_TICK; ++i)
            {
                countImages[i].gameObject.SetActive(false);
            }
            
            // Example: at 0.5 s, (int)2.5 = 2 gives image 2. At 1.2 s it gives 1, and at 2.7 s it
            // gives 0. At 4.5 s, (int)(-1.5) = -1 is raised to 0 by Max. Min keeps the index
            // inside countImages.
            int currCountIndex = Mathf.Min(Mathf.Max(0, (int)(CAPTURE_WAIT_TICK - currentTimer)), countImages.Length-1);
            countImages[currCountIndex].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called from Init with Face; the confirm handlers set the same images directly when switching
    /// steps.
    /// </summary>
    void InitializeUIComponentsByPhotoMode(PhotoMode photoMode)
    {
        bool isFaceState = (photoMode == PhotoMode.Face);

        step1Image.gameObject.SetActive(isFaceState);
        step2Image.gameObject.SetActive(!isFaceState);

        // Face mode opens with the remove-mask guide visible until the first detection decides
        // whether it is needed.
        offMaskGuideImage.gameObject.SetActive(isFaceState);
        wearMaskGuideImage.gameObject.SetActive(!isFaceState);
        lookFrontGuideImage.gameObject.SetActive(false);


        faceGuideImage.gameObject.SetActive(isFaceState);
        MaskFaceGuideImage.gameObject.SetActive(!isFaceState);

        comment1Image.gameObject.SetActive(isFaceState);
        comment2Image.gameObject.SetActive(!isFaceState);

        touchScreenBtn.gameObject.SetActive(false);
        foreach (var countImg in countImages)
            countImg.gameObject.SetActive(false);

        confirmScene.SetActive(false);
    }

    void IStateMachine.Dispose()
    {
        print("PhotoState Dispose Start");
        // Reverses Init: pauses the camera, hides this state and shows the background again.
        ReadWebcam.instance.PauseCamera();
        this.gameObject.SetActive(false);
        ScreenBackground.SetActive(true);
        print("PhotoState Dispose fin");
    }
}
