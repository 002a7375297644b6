/*
 * Shares game content on WhatsApp through the SocialSharingManager on the same object: a generated
 * image for a bobble, a given image path for a rank-up, and an invite text with a link for an
 * adda. Each share logs a design event saying whether the internet check passed. Start sets the
 * sharing manager and the static _Instance, so shares rely on Start having run. A coroutine also
 * captures a screenshot with the share buttons hidden and moves it to the temporary cache.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using GameAnalyticsSDK;

public class WhatsappShare : MonoBehaviour
{
    SocialSharingManager _SocialSharingManager;
    public string _ShareTextForBobble;
    public string _ShareTextForRankUp;

    public GameObject _ShareRankUp;
    public GameObject _GetThisRankUp;

    public static WhatsappShare _Instance;

    /// <summary>
    /// Incremented for each screenshot so every capture gets a new file name, for example
    /// Screenshot_WS_1.png and then Screenshot_WS_2.png.
    /// </summary>
    int shareIdx = 0;

	// Use this for initialization
	void Start () 
    {
        _SocialSharingManager = GetComponent<SocialSharingManager>();

        _Instance = this;
	}

    static Action<bool, bool> cdg;

    public void ShareBobbleOnWhatsapp(Action<bool> whatsappExists)
    {
        ShareImageGenerator.GenerateShareImage((imagePath) =>
        {
            // A failed internet check is logged as NoInternet. The caller learns only whether
            // WhatsApp is present.
            _SocialSharingManager.ShareOnWhatsappWithInternetCheck(_ShareTextForBobble, imagePath, (shareInitiated, hasWhatsapp) =>
            {
                if (shareInitiated == true)
                    GameAnalytics.NewDesignEvent("Share:Whatsapp:Bobble:HasInternet");
                else
                    GameAnalytics.NewDesignEvent("Share:Whatsapp:Bobble:NoInternet");

                whatsappExists(hasWhatsapp);
            });
        });

        //GA Business Events Analytics start
        CBHAAnalyticsHandler.ReportUIButtonPress("Bobble:EndScreen", "Share");
        //GA Business Events Analytics end
    }

    public void ShareRankUpOnWhatsapp(string path)
    {
        // _currentRank + 1 fills the template's first placeholder, so a current rank of 4 appears
        // as 5.
        string shareText = string.Format(_ShareTextForRankUp, RankAndMissionsHandler._currentRank + 1);

        _SocialSharingManager.ShareOnWhatsappWithInternetCheck(shareText, path, (shareInitiated, hasWhatsapp) =>
        {
            if (shareInitiated == true)
                GameAnalytics.NewDesignEvent("Share:Whatsapp:RankUp:HasInternet");
            else
                GameAnalytics.NewDesignEvent("Share:Whatsapp:RankUp:NoInternet");
        });
    }

    const string ADDA_SHARE_KEY = "adda";
    const string DEFAULT_ADDA_SHARE_TEXT = "* invites you to a Bheem Da Adda! Join with the code #:";

    /// <summary>
    /// Invites friends to an adda: the text is the app config's "adda" share text ("*" becomes the
    /// player's name and "#" the code, as AddaDeeplinkPopup reads them) with a link that carries the
    /// code, name, picture and MMID; the config's cached "adda" image goes with it when there is
    /// one. onFinish gets why it failed: NO when the share went out, NO_INTERNET_CONNECTION, or YES
    /// when WhatsApp is missing.
    /// </summary>
    public void ShareAddaCodeOnWhatsapp(string code, string name, string jpgUrl, string mmid, Action<ANALYTICS_STRINGS> onFinish)
    {
        string template;
        // A missing or empty config text falls back to the built-in default.
        if (!AppConfigManager.WhatsappShareTexts.TryGetValue(ADDA_SHARE_KEY, out template) || string.IsNullOrEmpty(template))
        {
            template = DEFAULT_ADDA_SHARE_TEXT;
        }
        // Each value is URL-escaped, and a null value becomes empty in the link.
        string link = "https://download.example/game?adda_code=" + Uri.EscapeDataString(code ?? "")
            + "&name=" + Uri.EscapeDataString(name ?? "") + "&pic=" + Uri.EscapeDataString(jpgUrl ?? "")
            + "&mmid=" + Uri.EscapeDataString(mmid ?? "");
        // "*" is replaced before "#", with the raw, unescaped name and code. A null name just
        // deletes the "*".
        string shareText = template.Replace("*", name).Replace("#", code) + " " + link;

        string imagePath = WhatsAppShareImageCacher.CachedImagePath(ADDA_SHARE_KEY);
        // If no cached image file exists, an empty path is passed instead.
        if (!File.Exists(imagePath))
        {
            imagePath = string.Empty;
        }

        _SocialSharingManager.ShareOnWhatsappWithInternetCheck(shareText, imagePath, (shareInitiated, hasWhatsapp) =>
        {
            if (shareInitiated == true)
                GameAnalytics.NewDesignEvent("Share:Whatsapp:Adda:HasInternet");
            else
                GameAnalytics.NewDesignEvent("Share:Whatsapp:Adda:NoInternet");

            if (onFinish != null)
            {
                onFinish(!shareInitiated ? ANALYTICS_STRINGS.NO_INTERNET_CONNECTION : (hasWhatsapp ? ANALYTICS_STRINGS.NO : ANALYTICS_STRINGS.YES));
            }
        });
    }

    /// <summary>
    /// Hides the share buttons, waits a frame, captures to persistentDataPath, and polls each frame
    /// until the file appears. It then moves the file to the temporary cache, replacing any older
    /// file with the same name, shows the buttons again and passes the new path to onDone.
    /// </summary>
    IEnumerator TakeScreenShotCR(Action<string> onDone)
    {
        shareIdx++;
        string shareSuffixStr = string.Empty + shareIdx;

        string fileName = "Screenshot_WS_" + shareSuffixStr + ".png";

        EnableButtons(false);
        // Waiting one frame lets the hidden buttons drop out of the rendered frame before the
        // capture.
        yield return null;

        Application.CaptureScreenshot(fileName);

        string srcPath = Application.persistentDataPath + "/" + fileName;
        string destPath = Application.temporaryCachePath + "/" + fileName;

        // The loop polls each frame until the capture file exists, and it has no time limit.
        while (true)
        {
            if (File.Exists(srcPath))
            {
                break;
            }
            yield return null;
        }

        // A failed move is only logged. The buttons still come back and onDone still receives
        // destPath.
        try
        {
            if (File.Exists(destPath))
            {
                File.Delete(destPath);
            }
            File.Move(srcPath, destPath);
        }
        catch (IOException e)
        {
            Debug.LogError("Exception in moving screenshot: " + e.Message);
        }

        EnableButtons(true);

        onDone(destPath);
    }

    void TakeScreenshot(Action<string> onDone)
    {
        StartCoroutine(TakeScreenShotCR(onDone));
    }

    void EnableButtons(bool status)
    {
        _ShareRankUp.SetActive(status);
        _GetThisRankUp.SetActive(status);
    }
}
