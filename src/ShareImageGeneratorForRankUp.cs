/*
 * Builds a share image for a rank-up reward: it picks the sprite for the unlocked character, mount
 * upgrade or reward, shows it, and after a one-second delay renders a camera into a texture that
 * is saved as a JPEG in the temporary cache. The caller receives the path, or an empty string if
 * no texture was made. While it runs, the first child of ShareImageGenerator's object is hidden,
 * and ShareImageGenerator can in turn hide this background and image through ToggleForBobbleShare.
 * A single instance lives in a static field set in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so that entries can be filled in the inspector; an entry maps a character, or a
/// mount and upgrade pair, to a sprite.
/// </summary>
[Serializable]
public class RankUpImagesForWhatsapp
{
    public PlayableCharacter _Character;
    public MountType _Mount;
    public MountUpgradeType _Upgrade;
    public Sprite _Image;
}

public class ShareImageGeneratorForRankUp : MonoBehaviour
{
    public RankUpImagesForWhatsapp[] _RankUpImages;
    public Image _UnlockedImage;

    public Sprite _LaddooRewardImage;
    public Sprite _BoostRewardImage;

    public string _ShareImageFileName = "rankup_share";
    public Camera _CamRef;

    public int _ImgWidth = 100;
    public int _ImgHeight = 100;
    
    // toggled when sharing the image for the bobble
    public GameObject _BG;

    int shareIdx;

    /// <summary>
    /// Set in Awake; without it GenerateShareImage returns without calling onComplete.
    /// </summary>
    public static ShareImageGeneratorForRankUp _instance = null;

    public static void GenerateShareImage(PlayableCharacter pc, MountType mt, MountUpgradeType mut, bool isLaddooReward, bool isBoostReward, Action<string> onComplete)
    {
        if (_instance == null)
            return;

        // Activated before the sprite is chosen so the image is in place during the delay; the
        // delayed callback deactivates the object again.
        _instance.gameObject.SetActive(true);
        AddRankUpImage(pc, mt, mut, isLaddooReward, isBoostReward);

        // The avatar child is hidden until the delayed render has run and shown again right
        // after it.
        ShareImageGenerator.ToggleForRankUpShare(false);

        _instance.RunLater(1.0f, ()=>
            {
                Texture2D tex = _instance.GenerateTexture();
                // The hidden child is restored right after rendering, before the file is written.
                ShareImageGenerator.ToggleForRankUpShare(true);
                string outputFile = string.Empty;
                if (tex != null)
                {
                    outputFile = _instance.SaveTexture(tex);
                    // The texture is destroyed once encoded; only the file path is handed on.
                    Destroy(tex);
                }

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

    /// <summary>
    /// Activates the object and camera, renders one frame into a temporary RenderTexture, copies it
    /// into an RGB texture, then unbinds and destroys the render target and deactivates the camera
    /// and the object.
    /// </summary>
    Texture2D GenerateTexture()
    {
        int width = _ImgWidth;
        int height = _ImgHeight;

        //camera is disabled by default, need to enable to draw it on the screen
        gameObject.SetActive(true);
        _CamRef.gameObject.SetActive(true);
        // Depth 24 for the camera render; the RenderTexture is destroyed after the read.
        RenderTexture rt = new RenderTexture(width, height, 24);
        _CamRef.targetTexture = rt;
        _CamRef.Render();
        // ReadPixels reads from RenderTexture.active, so it is set before the read and reset to
        // null after it.
        RenderTexture.active = rt;

        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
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
        shareIdx++;
        //receiving shares in multiple successions of images having same filepath/name overwrites the settings of last one appended to messenger
        //fix is to append with index
        string idx = string.Empty + shareIdx;
        // With the default name, successive shares write rankup_share_1.jpg, rankup_share_2.jpg
        // and so on.
        string outputFile = Application.temporaryCachePath + "/" + _ShareImageFileName + "_" + idx + ".jpg";
        byte[] dataToSave = tex.EncodeToJPG();
        System.IO.File.WriteAllBytes(outputFile, dataToSave);
        return outputFile;
    } 

    static void AddRankUpImage(PlayableCharacter pc, MountType mt, MountUpgradeType mut, bool isLaddooReward, bool isBoostReward)
    {
        // Order of precedence is character, then mount, then laddoo reward, then boost; if none
        // applies, img stays null and the shown sprite is cleared.
        Sprite img = null;

        if (pc != PlayableCharacter.NONE)
        {
            img = GetPlayableCharacterImage(pc);
        }
        else if (mt != MountType.None)
        {
            img = GetMountImageFor(mt, mut);
        }
        else if (isLaddooReward)
        {
            img = _instance._LaddooRewardImage;
        }
        else if (isBoostReward)
        {
            img = _instance._BoostRewardImage;
        }

        _instance._UnlockedImage.sprite = img;
    }

    static Sprite GetPlayableCharacterImage(PlayableCharacter pc)
    {
        // The first entry with a matching character wins; null if none matches.
        for (int i = 0; i < _instance._RankUpImages.Length; i++)
        {
            if (pc == _instance._RankUpImages[i]._Character)
            {
                return _instance._RankUpImages[i]._Image;
            }
        }
        return null;
    }

    static Sprite GetMountImageFor(MountType mt, MountUpgradeType mut)
    {
        for (int i = 0; i < _instance._RankUpImages.Length; i++)
        {
            // Both mount and upgrade must match; the first such entry wins, and null is returned
            // if none does.
            if (mt == _instance._RankUpImages[i]._Mount && mut == _instance._RankUpImages[i]._Upgrade)
            {
                return _instance._RankUpImages[i]._Image;
            }
        }
        return null;
    }

    /// <summary>
    /// Hides or shows the background and the unlocked image together.
    /// </summary>
    public static void ToggleForBobbleShare(bool status)
    {
        _instance._BG.SetActive(status);
        _instance._UnlockedImage.gameObject.SetActive(status);
    }
}
