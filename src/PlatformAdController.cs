/*
 * Chooses whether a platform shows a network ad or its no-ad placeholder each time it is enabled,
 * then counts one ad or non-ad sighting the first time the platform comes into view. OnEnable sets
 * the ad unit's namespace, activates one of the two objects, resets _AdSeen and counts campaign
 * loads. Update then checks visibility every frame until _AdSeen latches.
 */
using UnityEngine;
using GreedyGame.Runtime;
using GreedyGame.Runtime.Units;
using UnityEngine.UI;

public class PlatformAdController : MonoBehaviour {

    public GameObject _GG_AdUnit;
    public GameObject _GG_NoAdUnit;

    string _AdUnitId;
    bool _AdSeen;
    Sprite _DefaultSprite;

    void Awake() {
        // The sprite set in the scene is kept so IsGreedyAdInUse can tell when the ad unit has
        // swapped in another sprite.
        _DefaultSprite = _GG_AdUnit.GetComponent<SpriteRenderer>().sprite;
    }

    // Use this for initialization
    void OnEnable() {
        SpawnableObjectType _SpawnType = SpawnableObjectType.Platform;
        
        _AdUnitId = CBHAGreedyGamesHandler.GetNativeAdUnitFor(_SpawnType);
        string backendShowFlag = AppConfigUpdater.GetBackendValueFor(_AdUnitId);

        // A missing backend value (null) allows the ad; any string other than "true" blocks it.
        bool _CanShowThisAd = backendShowFlag == null || backendShowFlag == "true";
        bool _CanShowNetworkAd = CBHAGreedyGamesHandler.CanShowGreedyAds();

        _GG_AdUnit.GetComponent<AdUnit>().Namespace = _AdUnitId;

        _GG_AdUnit.SetActive (_CanShowThisAd && _CanShowNetworkAd);
        // The two conditions are exact opposites, so only one of the two objects is active.
        _GG_NoAdUnit.SetActive (!_CanShowThisAd || !_CanShowNetworkAd);

        _AdSeen = false;

        if (_CanShowNetworkAd) {
            GameOverManager.IncrementCampaignLoadedCount ();
        }
    }

    bool IsGreedyAdInUse() {
        return (_DefaultSprite != _GG_AdUnit.GetComponent<SpriteRenderer>().sprite);
    }

    // Update is called once per frame
    void Update () {
        if (_AdSeen) {
            return;
        }

        if (GameTerrainHandler.IsVirtualPosInView( GameTerrainHandler.GetPositionInVirtualSpace( transform.position ) )) {
            // An impression counts only when the ad unit is active and its sprite differs from the
            // default. Any other case with the no-ad object active counts as a non-ad.
            if (_GG_AdUnit.activeSelf && IsGreedyAdInUse ()) {
                GameOverManager.IncrementAdCount ();
            } else if (!IsGreedyAdInUse ()) {
                GameOverManager.IncrementNonAdCount ();
            } else if (_GG_NoAdUnit.activeSelf) {
                GameOverManager.IncrementNonAdCount ();
            }
            // Latches so each enable records at most one count. The next OnEnable clears it.
            _AdSeen = true;
        }
    }
}
