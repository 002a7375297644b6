using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adda invites that came through a link (Branch): the install's referring link carries the adda
/// code, the inviter's name and picture (the parameters WhatsappShare puts in the invite). The
/// invite is kept until it is used; the mode selector shows it as a popup, and accepting it joins
/// that adda.
/// </summary>
public class DeeplinkController : MonoBehaviour
{
    public AddaDeeplinkPopup _DeeplinkPopup;

    const string KEY_CODE = "DEEPLINK_ADDA_CODE";
    const string KEY_NAME = "DEEPLINK_PLAYER_NAME";
    const string KEY_PIC = "DEEPLINK_PLAYER_PIC_URL";
    const string KEY_CONSUMED = "DEEPLINK_ADDA_CODE_CONSUMED";

    static DeeplinkController _instance;

    public static DeeplinkController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DeeplinkController>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("DeeplinkController").AddComponent<DeeplinkController>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Keeps the adda invite of the link that brought the install, if one was clicked and it is
    /// not the one already kept.
    /// </summary>
    public void CheckForDefferedDeeplink()
    {
        Dictionary<string, object> link = Branch.getFirstReferringParams();
        object clicked;
        if (!link.TryGetValue("+clicked_branch_link", out clicked) || !true.Equals(clicked) || !link.ContainsKey("adda_code"))
        {
            return;
        }
        string code = link["adda_code"] as string;
        if (string.IsNullOrEmpty(code) || code == GetAddaCode())
        {
            return;
        }
        PlayerPrefs.SetString(KEY_CODE, code);
        PlayerPrefs.SetString(KEY_NAME, link.ContainsKey("name") ? link["name"] as string : string.Empty);
        PlayerPrefs.SetString(KEY_PIC, link.ContainsKey("pic") ? link["pic"] as string : string.Empty);
        PlayerPrefs.DeleteKey(KEY_CONSUMED);
        PlayerPrefs.Save();
        Debug.Log("[Deeplink] Invite to adda " + code);
    }

    public string GetPlayerName()
    {
        return PlayerPrefs.GetString(KEY_NAME, string.Empty);
    }

    public string GetAddaCode()
    {
        return PlayerPrefs.GetString(KEY_CODE, string.Empty);
    }

    public string GetPlayerPicURL()
    {
        return PlayerPrefs.GetString(KEY_PIC, string.Empty);
    }

    public void SetAddaCodeConsumed()
    {
        PlayerPrefs.SetInt(KEY_CONSUMED, 1);
    }

    bool HasUnusedInvite()
    {
        return GetAddaCode().Length > 0 && PlayerPrefs.GetInt(KEY_CONSUMED, 0) == 0;
    }

    /// <summary>
    /// Shows a kept, unused invite; when the player accepts it (join mode), the game goes into
    /// multiplayer mode as choosing Multiplayer does (without the gateway), the adda screens open
    /// and the invite's adda is joined.
    /// </summary>
    public void ShowPopupForDeepLink()
    {
        if (!HasUnusedInvite() || _DeeplinkPopup == null)
        {
            return;
        }
        string code = GetAddaCode();
        _DeeplinkPopup.Show(joinNow =>
        {
            if (joinNow)
            {
                GameManager.SetGameMode(GameMode.MULTI_PLAYER);
                SimpleEventManager.NotifyEvent(GameEvents.Multiplayer_GameMode_Activated);
                MultiplayerModeHandler.ShowAddaScreens(true, true);
                MultiplayerModeHandler.JoinAddaWithCode(code);
            }
        });
    }
}
