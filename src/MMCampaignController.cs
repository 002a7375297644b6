/*
 * Shows its placement's campaign sprite on a SpriteRenderer or Image, taken from
 * MMCampaignManager, and activates only the configured child animation root. Each enable resets
 * the seen flag. UI placements send GameAnalytics impression events at once, while in-game
 * placements wait in Update until their position enters the terrain view. Then they count one ad
 * or non-ad impression in GameOverManager. The event subscribed in Awake catches child-animation
 * config that the manager loads after this object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using System;

public class MMCampaignController : MonoBehaviour
{
    public string _PlacementID;

    SpriteRenderer _MyRenderer;
    Image _MyImage;

    [SerializeField]
    bool _InGamePlacement;

    [SerializeField]
    bool _UIPlacement;

    /// <summary>
    /// Limits counting to one impression per enable; OnEnable resets it.
    /// </summary>
    bool _IsAdSeen;

    private string mmCampaign;

    void Awake()
    {
        _MyRenderer = GetComponent<SpriteRenderer>();
        _MyImage = GetComponent<Image>();

        // The manager passes the placement ID with this event, so only the matching controller
        // reacts.
        SimpleEventManager.RegisterForEvent(GameEvents.MMCampaignChildAnimGOConfigLoaded, (pid) =>
        {
            if (pid.ToString().Equals(_PlacementID))
            {
                EnableChildAnimGO();
            }
        });
    }
    
    void OnEnable()
    {
        _IsAdSeen = false;
        Sprite _spriteToShow = MMCampaignManager.GetSpriteToShow(_PlacementID);
        if (_spriteToShow != null)
        {
            if(_MyRenderer != null)
            {
                _MyRenderer.sprite = _spriteToShow;
            }
            if(_MyImage != null)
            {
                _MyImage.sprite = _spriteToShow;
            }
        }

        // Runs even without a sprite, because child animation config is stored apart from the
        // sprite map.
        EnableChildAnimGO();
        if(_spriteToShow != null && _UIPlacement)
        {
            ProcessForGA(_spriteToShow, MMCampaignManager.GetCampaignName());
        }
    }

    private void EnableChildAnimGO()
    {
        string _childAnimGOName = MMCampaignManager.GetChildAnimRootGOName(_PlacementID);
        // Null means no child animation for this placement, and the children are left as they are.
        // Otherwise only the child with that name is activated; a name no child has turns all of
        // them off.
        if (_childAnimGOName != null)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject _CurrentChildGO = transform.GetChild(i).gameObject;

                if (_CurrentChildGO.name.Equals(_childAnimGOName))
                {
                    _CurrentChildGO.SetActive(true);
                }
                else
                {
                    _CurrentChildGO.SetActive(false);
                }

            }
        }
    }

    void Update()
    {
        // In-game placements stop checking after the first time they are in view; UI placements
        // never set this flag.
        if (_IsAdSeen)
            return;

        if (_InGamePlacement)
        {
            if (GameTerrainHandler.IsVirtualPosInView(GameTerrainHandler.GetPositionInVirtualSpace(transform.position)))
            {
                _IsAdSeen = true;

                // HasCampaign is true even when the sprite failed to load, so the loaded count can
                // exceed the ad count.
                if (MMCampaignManager.HasCampaign(_PlacementID))
                {
                    GameOverManager.IncrementCampaignLoadedCount();
                }
                Sprite spriteShown = MMCampaignManager.GetSpriteToShow(_PlacementID);
                if (_MyRenderer != null)
                {
                    // A name match with the campaign sprite counts as an ad, and a null campaign
                    // sprite counts as non-ad. The renderer takes priority when both components
                    // exist.
                    if (spriteShown != null && spriteShown.name == _MyRenderer.sprite.name)
                    {
                        GameOverManager.IncrementAdCount();
                    }
                    else
                    {
                        GameOverManager.IncrementNonAdCount();
                    }
                }
                else if (_MyImage != null)
                {

                    if (spriteShown != null && spriteShown.name == _MyImage.sprite.name)
                    {
                        GameOverManager.IncrementAdCount();
                    }
                    else
                    {
                        GameOverManager.IncrementNonAdCount();
                    }
                }
            }
        }
    }


    private void ProcessForGA(Sprite mySprite, string mmCampaign)
    {
        // For example, a null name gives event IDs such as
        // "AdEvents:NoActiveCampaign:TotalImpSum".
        if (mmCampaign == null || mmCampaign == string.Empty)
        {
            mmCampaign = "NoActiveCampaign";
        }
        GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":TotalImpSum", 1);
        GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":TotalImp:UI", 1);

        if (MMCampaignManager.HasCampaign(_PlacementID))
        {
            GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":CampaignOnSum", 1);
            GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":CampaignOn:UI", 1);
        }

        if (_MyRenderer != null)
        {
            // OnEnable calls this only after a non-null sprite check, so this lookup returns that
            // same non-null map entry.
            if (MMCampaignManager.GetSpriteToShow(_PlacementID).name == _MyRenderer.sprite.name)
            {
                GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":AdViewedSum", 1);
                GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":AdViewed:UI", 1);
            }
        }
        else if (_MyImage != null)
        {
            if (MMCampaignManager.GetSpriteToShow(_PlacementID).name == _MyImage.sprite.name)
            {
                GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":AdViewedSum", 1);
                GameAnalytics.NewDesignEvent("AdEvents:" + mmCampaign + ":AdViewed:UI", 1);
            }
        }
    }
}
