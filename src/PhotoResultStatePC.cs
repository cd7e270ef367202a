/*
 * Shows the photo just taken for confirmation, with buttons to retake, continue to the info form
 * or go home, and Enter acting like confirm. Init builds a fresh texture and sprite from the face
 * image bytes held by TextureToImageData, and Dispose destroys them, so each Init needs a matching
 * Dispose or its texture is left behind.
 */
using Alchera;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PhotoResultStatePC : MonoBehaviour, IStateMachine
{
    [SerializeField] Button RetakeButton;
    [SerializeField] Button ConfirmButton;
    [SerializeField] Button BackButton;
    [SerializeField] Image PersonImage;

    void IStateMachine.Setup()
    {
        RetakeButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.PhotoState);
        });

        ConfirmButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.RegisterInfoState);
        });

        BackButton.onClick.AddListener(() =>
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.HomeState);
        });
    }

    void IStateMachine.Init()
    {
        print("PhotoResultStatePC Init Start");



        // model 112
        Texture2D newTex = new Texture2D(112, 112, TextureFormat.RGB24, false);

        // A 112 by 112 RGB24 texture needs 112 × 112 × 3 = 37632 bytes; LoadRawTextureData throws
        // if the array holds fewer.
        Rect rect = new Rect(0, 0, newTex.width, newTex.height);

        // The sprite is created before the pixels load; it shares the texture, so the Apply below
        // is what makes the loaded image visible in it.
        PersonImage.sprite = Sprite.Create(newTex, rect, new Vector2(0.5f, 0.5f));

         newTex.LoadRawTextureData(TextureToImageData.inst.offMaskFaceImage);
      
        newTex.Apply();

        PersonImage.material.mainTexture = newTex;


        gameObject.SetActive(true);
        print("PhotoResultStatePC Init fin");




    }

    void IStateMachine.DetectYESAction(ref Alchera.FaceLib.Context context, ref FaceData face) { }
    void IStateMachine.DetectNOAction() { }

    void IStateMachine.Update()
    {
        if (Input.GetKeyDown(KeyCode.Return))
        {
            FaceSceneBehaviorPC.inst.ChangeState(FaceSceneBehaviorPC.inst.RegisterInfoState);
        }
    }

    void IStateMachine.Dispose()
    {

        print("PhotoResultStatePC Dispose Start");
        // Destroys the texture and sprite that Init created for this visit.
        Destroy(PersonImage.material.GetTexture("_MainTex"));
        Destroy(PersonImage.sprite);
       
        gameObject.SetActive(false);            

        print("PhotoResultStatePC Dispose fin");
    }

}
