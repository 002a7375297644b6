using System;
using UnityEngine;

/// <summary>
/// Renders the configured avatar with a dedicated camera into a JPG in the temporary cache and
/// hands its path to a callback.
/// </summary>
public class ShareImageGenerator : MonoBehaviour
{
    public string _ShareImageFileName = "bobble_share";
    public Camera _CamRef;

    public int _ImgWidth = 100;
    public int _ImgHeight = 100;

    public GameObject _BobbleBoy;
    public GameObject _BobbleGirl;

    int shareIdx;

    static ShareImageGenerator _instance = null;

    /// <summary>
    /// Returns without calling onComplete when no instance exists or no avatar is configured.
    /// </summary>
    public static void GenerateShareImage(Action<string> onComplete)
    {
        if (_instance == null)
            return;

        if (!BobbleHeadManager.IsBobbleConfigured())
            return;

        // Any gender other than "male" shows the girl model.
        if (BobbleHeadManager.GetGender() == "male")
        {
            _instance.SetBobbleCharacter(true);
        }
        else
        {
            _instance.SetBobbleCharacter(false);
        }

        _instance.gameObject.SetActive(true);
        // The rank-up background and image are hidden until the delayed render has finished; they are
        // shown again afterwards.
        ShareImageGeneratorForRankUp.ToggleForBobbleShare(false);

        // Waits a second so the shown objects are active before the render; the callback gets an
        // empty string only if no texture was produced.
        _instance.RunLater(1.0f, () =>
        {
            Texture2D tex = _instance.GenerateTexture();
            string outputFile = string.Empty;
            if (tex != null)
            {
                outputFile = _instance.SaveTexture(tex);
                Destroy(tex);
            }
            ShareImageGeneratorForRankUp.ToggleForBobbleShare(true);

            if (onComplete != null)
            {
                onComplete(outputFile);
            }
            _instance.gameObject.SetActive(false);
        });
    }

    void Awake()
    {
        _instance = this;
        gameObject.SetActive(false);
    }
    
    void Update()
    {
    }

    void SetBobbleCharacter(bool male = false)
    {
        _BobbleBoy.SetActive(false);
        _BobbleGirl.SetActive(false);

        if (male)
        {
            _BobbleBoy.SetActive(true);
        }
        else
        {
            _BobbleGirl.SetActive(true);
        }
         
    }

    Texture2D GenerateTexture()
    {
        int width = _ImgWidth;
        int height = _ImgHeight;

        //camera is disabled by default, need to enable to draw it on the screen
        gameObject.SetActive(true);
        _CamRef.gameObject.SetActive(true);
        // Depth 24 lets the camera depth-test the model; the RenderTexture is destroyed after the read.
        RenderTexture rt = new RenderTexture(width, height, 24);
        _CamRef.targetTexture = rt;
        _CamRef.Render();
        RenderTexture.active = rt;

        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // ReadPixels copies from RenderTexture.active, so it must follow the active assignment.
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        RenderTexture.active = null;
        _CamRef.targetTexture = null;
        Destroy(rt);
        _CamRef.gameObject.SetActive(false);

        gameObject.SetActive(false);

        return tex;
    }

    string SaveTexture(Texture2D tex)
    {
        // The index lives per instance, so names restart at 1 each run and older files of the same
        // index are overwritten.
        shareIdx++;
        //receiving shares in multiple successions of images having same filepath/name overwrites the settings of last one appended to messenger
        //fix is to append with index
        string idx = string.Empty + shareIdx;
        string outputFile = Application.temporaryCachePath + "/" + _ShareImageFileName + "_" + idx + ".jpg";
        byte[] dataToSave = tex.EncodeToJPG();
        System.IO.File.WriteAllBytes(outputFile, dataToSave);
        return outputFile;
    }

    /// <summary>
    /// Child 0 is assumed to hold the avatar visuals.
    /// </summary>
    public static void ToggleForRankUpShare(bool status)
    {
        _instance.gameObject.transform.GetChild(0).gameObject.SetActive(status);
    }
}
