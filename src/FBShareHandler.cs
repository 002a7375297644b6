/*
 * Shares to Facebook, or shares a screenshot through a generic intent instead.
 * ShareOnFBWithInternetCheck waits for the connectivity check, then ShareSticker sets the native
 * dialog mode and ShareOnFBWithAppCheck picks the path. With either Facebook app installed it
 * shares the link and image URLs; otherwise a coroutine captures the screen, moves the file to the
 * temporary cache and passes its path on. The share and continue buttons are hidden while the
 * capture runs.
 */
using Facebook.Unity;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System;

public class FBShareHandler : MonoBehaviour
{
    #region Variables

    public static FBShareHandler _Instance;

    private string _ShareImageURL = "https://assets.example/ar/cbha-holi-icon.png";

    public GameObject _ShareButton;

    public GameObject _ContinueButton;

    public string shareURL;

    int shareIdx;

    private static FacebookDelegate<IShareResult> axn;

    #endregion

    #region Init

    void Awake()
    {
        _Instance = this;
    }
    #endregion

    public void ShareOnFBWithInternetCheck(string contentTitle, string contentDescription, Action<bool> shareInitiated)
    {
        InternetConnectionHandler.MaybeShowNoInternetPopup(
            (hasInternet) =>
            {
                if (hasInternet)
                {
                    ShareSticker(contentTitle, contentDescription);
                    // True means the share was started, not that it finished; ShareLink's result
                    // is only logged.
                    shareInitiated.Invoke(true);
                }
                else
                {
                    shareInitiated.Invoke(false); //player sees NoInternetPopUp, in this case don't disable share buttons
                }
            });
    }

    #region Public Functions

    public void ShareSticker(string contentTitle, string contentDescription)
    {
        FB.Mobile.ShareDialogMode = ShareDialogMode.NATIVE;
        ShareOnFBWithAppCheck(contentTitle, contentDescription);
    }

    private void ShareOnFBWithAppCheck(string contentTitle, string contentDescription)
    {
        if (SocialSharingManager._Instance.IsAppInstalled("com.facebook.katana") || SocialSharingManager._Instance.IsAppInstalled("com.facebook.lite"))
        {
            FB.ShareLink(new UriBuilder(shareURL).Uri, contentTitle, contentDescription, new UriBuilder(_ShareImageURL).Uri,
            (IShareResult res) =>
            {
                Debug.Log(res.RawResult);
            });
        }
        else
        {
            // The description gets a download line appended before the screenshot path goes to the
            // generic share intent.
            TakeScreenshot((fullPath) =>
            {
                contentDescription += " Download the awesome cool Chhota Bheem Himalayan Adventure game here: https://download.example/game";
                SocialSharingManager._Instance.GenericShareIntent(contentDescription, fullPath);
            });
        }
    }

    #endregion

    #region TakeScreenShot
    IEnumerator TakeScreenShotCR(Action<string> onDone)
    {
        // The counter gives each capture in a session a new name: the first is
        // Screenshot_FBS_1.png, the second Screenshot_FBS_2.png.
        shareIdx++;
        string shareSuffixStr = string.Empty + shareIdx;
        string fileName = "Screenshot_FBS_" + shareSuffixStr + ".png";
        EnableButtons(false);
        yield return null;
        Application.CaptureScreenshot(fileName);
        string srcPath = Application.persistentDataPath + "/" + fileName;
        string destPath = Application.temporaryCachePath + "/" + fileName;
        // The file is not there right after the capture call, so the coroutine polls each frame
        // until it appears under persistentDataPath, and keeps waiting if it never does.
        while (!File.Exists(srcPath))
        {
            yield return null;
        }
        try
        {
            // An older file with the same name is removed first because File.Move throws when the
            // destination exists.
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
        // Buttons come back and onDone gets destPath even when the move threw, in which case that
        // path may hold no file.
        EnableButtons(true);
        onDone(destPath);
    }
    void TakeScreenshot(Action<string> onDone) //NOTE: screenshots are taken at persistent path, moved to temporary path, shared
    {
        StartCoroutine(TakeScreenShotCR(onDone));
    }
    #endregion

    void EnableButtons(bool status)
    {
        _ShareButton.SetActive(status);
        _ContinueButton.SetActive(status);
    }

}
