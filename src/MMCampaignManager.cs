/*
 * Loads campaign sprites per placement from AppConfigManager's placement config into static maps.
 * The sprite comes from Resources or from a file in persistentDataPath, and each placement also
 * gets an end time and an optional child animation root name. Awake creates the maps and fills
 * them, and the fill runs again on each Game_Over_Show event, where only placements not yet in the
 * sprite map are loaded. Static getters let controllers read the maps and return null, false or
 * empty before Awake. The stored campaign name comes from the last placement whose sprite loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class MMCampaignManager : MonoBehaviour
{
    /// <summary>
    /// Can hold a null sprite for a placement whose image failed to load; HasCampaign and
    /// HasSpriteToShow treat that case differently.
    /// </summary>
    public static Dictionary<string, Sprite> _PlacementSpriteMap = null;

    public static Dictionary<string, System.DateTime> _PlacementEndTimeMap;

    public static Dictionary<string, string> _PlacementChildAnimRootGOMap;

    private static string _MMCAMPAIGN;

    private string SPONSORED_COLLECTIBLE_KEY = "sponsoredCollectible";
    private string SPONSORED_COLLECTIBLE_ICON_KEY = "sponsoredCollectibleIcon";
    private static bool _IsSponsoredCollectableEnabled;

	public static void SetCampaignName(string name)
	{
		_MMCAMPAIGN =  name;
	}

	public static string GetCampaignName()
	{
		return _MMCAMPAIGN;
	}

    public static bool IsSponsoredCollectableEnabled
    {
        get { return _IsSponsoredCollectableEnabled; }
    }
    
    void Awake()
    {
        // The maps are replaced, not cleared, so a second instance's Awake drops everything loaded
        // before.
        _PlacementSpriteMap = new Dictionary<string, Sprite>();
        _PlacementEndTimeMap = new Dictionary<string, DateTime>();
        _PlacementChildAnimRootGOMap = new Dictionary<string, string>();
        InitialisePlacementSpriteMap();

        // Both sponsored placements need a non-null sprite at Awake; this is not checked again
        // after later reloads and never set back to false.
        if((GetSpriteToShow(SPONSORED_COLLECTIBLE_KEY) != null)  && (GetSpriteToShow(SPONSORED_COLLECTIBLE_ICON_KEY) != null))
        {
            _IsSponsoredCollectableEnabled = true;
        }


        SimpleEventManager.RegisterForEvent(GameEvents.Game_Over_Show, InitialisePlacementSpriteMap);
    }

    private void InitialisePlacementSpriteMap()
    {
        foreach (KeyValuePair<string, System.Object> _svPair in AppConfigManager._CampaignPlacementConfig)
        {
            string __placementID = _svPair.Key;
            Dictionary<string, System.Object> _configDict = _svPair.Value as Dictionary<string, System.Object>;
            string _fileName = _configDict["fileName"] as string;
            // Takes the text before the first dot, e.g. "summer-sale.png" gives "summer-sale",
            // which is used as the Resources path.
            string _sheetName = _fileName.Split('.')[0];
            // The config must hold "fileName" and a DateTime "endTime"; a missing key or another
            // type throws and stops the loop.
            DateTime _endTime = (DateTime)_configDict["endTime"];

            bool _hasChildAnim = false;
            if (_configDict.ContainsKey("hasChildAnimation"))
            {
                _hasChildAnim = (bool)_configDict["hasChildAnimation"];
            }
            // The ContainsKey check makes each placement add its child name and notify controllers
            // only once across reloads.
            if (_hasChildAnim && !_PlacementChildAnimRootGOMap.ContainsKey(__placementID))
            {
                string _childRootGOName = _configDict["childAnimationRootGOName"] as string;
                _PlacementChildAnimRootGOMap.Add(__placementID, _childRootGOName);
                SimpleEventManager.NotifyEvent(GameEvents.MMCampaignChildAnimGOConfigLoaded, __placementID);
            }

            if (!_PlacementSpriteMap.ContainsKey(__placementID))
            {
                // Resources is tried first; the persistentDataPath file is used only when no
                // Resources sprite exists.
                Sprite _sprite = Resources.Load<Sprite>(_sheetName);
                if (_sprite == null)
                {
                    string _path = Application.persistentDataPath + "/" + _fileName;
                    if (File.Exists(_path))
                    {
                        try
                        {
                            byte[] _bytes = File.ReadAllBytes(_path);
                            // The 2x2 size is a placeholder: LoadImage resizes the texture to the
                            // decoded image. A read or decode exception is logged, and the sprite
                            // stays null.
                            Texture2D _tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                            _tex.LoadImage(_bytes);
                            _sprite = Sprite.Create(_tex, new Rect(0, 0, _tex.width, _tex.height), new Vector2(0.5f, 0.5f));
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                // Stored even when null, so a later reload will not try this placement again.
                _PlacementSpriteMap[__placementID] = _sprite;
                _PlacementEndTimeMap[__placementID] = _endTime;
                if (_sprite != null)
                {
					// Uses the sheet name up to the first dash, e.g. "summer-sale" gives
					// "mmc-summer"; if several placements load, the last one sets the name.
					string campaignName = ("mmc-" + _sheetName.Split('-')[0]);

					if(GetCampaignName() != campaignName)
					{
						SetCampaignName (campaignName);
					}
                }
            }
        }
    }

    public static Sprite GetSpriteToShow(string placementID)
    {
        if (_PlacementSpriteMap != null && _PlacementSpriteMap.ContainsKey(placementID))
        {
            return _PlacementSpriteMap[placementID];
        }
        return null;
    }

    /// <summary>
    /// Unlike HasCampaign, this is false for a placement whose entry holds a null sprite.
    /// </summary>
    public static bool HasSpriteToShow(string placementID)
    {
        if (_PlacementSpriteMap != null && _PlacementSpriteMap.ContainsKey(placementID))
        {
            return _PlacementSpriteMap[placementID] != null;
        }
        return false;
    }

    public static string GetChildAnimRootGOName(string placementID)
    {
        if(_PlacementChildAnimRootGOMap != null && _PlacementChildAnimRootGOMap.ContainsKey(placementID))
        {
            return _PlacementChildAnimRootGOMap[placementID];
        }
        return null;
    }

    public static bool HasCampaign(string placementID)
    {
        if (_PlacementSpriteMap != null)
        {
            return _PlacementSpriteMap.ContainsKey(placementID);
        }
        return false;
    }

    public static string GetWordForRank(int rank)
    {
        if(AppConfigManager._CampaignRankWords.ContainsKey(rank))
        {
            return AppConfigManager._CampaignRankWords[rank];
        }
        // Ranks with no configured word give an empty string.
        return string.Empty;
    }

    /// <summary>
    /// Throws if Awake has not yet created the end-time map.
    /// </summary>
    public static string GetSponsoredCollectibleTimeRemaining()
    {
        if (_PlacementEndTimeMap.ContainsKey("sponsoredCollectible"))
        {
            TimeSpan _CHours = _PlacementEndTimeMap["sponsoredCollectible"] - DateTime.UtcNow;

            // A campaign that has already ended gives an empty string.
            if (_CHours.Ticks <= 0)
                return string.Empty;

            // Above one day this shows days, e.g. 3 days 4 hours gives "Ends in 3 Days"; otherwise
            // it shows total hours without zero padding, e.g. 1 day 2:05:07 gives "Ends in
            // 26:5:7".
            if (_CHours.Days > 1)
            {
                return "Ends in " + _CHours.Days + " Days";
            }
            else
            {
                return "Ends in " + (int)_CHours.TotalHours + ":" + _CHours.Minutes + ":" + _CHours.Seconds;
            }
        }
        return string.Empty;
    }
}
