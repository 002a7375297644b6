using System;
using UnityEngine;

/// <summary>
/// The game's share helper over the phone (PhoneApps): app checks, WhatsApp and generic share
/// intents, and the app's system info page. Sits on the same object as WhatsappShare.
/// </summary>
public class SocialSharingManager : MonoBehaviour
{
    public const string WhatsappPackage = "com.whatsapp";

    public static SocialSharingManager _Instance;

    void Awake()
    {
        _Instance = this;
    }

    public bool IsAppInstalled(string packageName)
    {
        return PhoneApps.IsInstalled(packageName);
    }

    /// <summary>
    /// Hands the text, and the image when there is one, to the phone's share chooser.
    /// </summary>
    public void GenericShareIntent(string text, string imagePath)
    {
        PhoneApps.ShareTo(null, text, imagePath);
    }

    /// <summary>
    /// The callback gets (shareInitiated, hasWhatsapp). Without internet the no-internet popup is
    /// shown and it gets (false, false); without WhatsApp it gets (true, false) and nothing is
    /// shared.
    /// </summary>
    public void ShareOnWhatsappWithInternetCheck(string text, string imagePath, Action<bool, bool> onFinish)
    {
        InternetConnectionHandler.MaybeShowNoInternetPopup(hasInternet =>
        {
            if (!hasInternet)
            {
                onFinish(false, false);
                return;
            }
            bool hasWhatsapp = IsAppInstalled(WhatsappPackage);
            if (hasWhatsapp)
            {
                PhoneApps.ShareTo(WhatsappPackage, text, imagePath);
            }
            else
            {
                Debug.Log("WhatsApp is not installed");
            }
            onFinish(true, hasWhatsapp);
        });
    }

    public void OpenAppInfo(string packageName)
    {
        PhoneApps.OpenAppInfo(packageName);
    }
}
