/*
 * Reads whether Greedy Games is enabled from an app config and, when it is, initialises the
 * sibling GreedyCampaignLoader at Start. A copy of the config in persistent storage overrides the
 * bundled resource.
 */
using System;
using System.Collections.Generic;
using BestHTTP.JSON;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;

public class GreedyGamesController : MonoBehaviour
{
    public bool _IsGreedyGameEnabled;

    private GreedyCampaignLoader _GreedyGamesCampaignLoader;

    private static GreedyGamesController _Instance;

    void Awake()
    {
        _Instance = this;
        _GreedyGamesCampaignLoader = GetComponent<GreedyCampaignLoader>();
    }

    void Start()
    {
        ToggleGreedyGames(GetEnabledStatusFromJson());
    }


    /// <summary>
    /// Returns the serialized field, not the JSON flag, through the instance set in Awake.
    /// </summary>
    public static bool IsGreedyEnabled()
    {
        return _Instance._IsGreedyGameEnabled;
    }

    private void UpdateValuesForGreedyGames()
    {
        Debug.Log($"updating values for Greedy Games");
        ToggleGreedyGames(GetEnabledStatusFromJson());
    }

    private void ToggleGreedyGames(bool status)
    {
        Debug.Log($"Toggling greedy games to {status}");

        // A false status does nothing, so this never stops a loader that is already initialised.
        if (status) { _GreedyGamesCampaignLoader.PerformInit(); return; }
    }

    public bool GetEnabledStatusFromJson()
    {
        Debug.Log($"Loading values to dictionary");

        string path = Application.persistentDataPath;


        TextAsset textAsset = Resources.Load<TextAsset>("app-config");
        // Without the bundled resource the result is false even if a persistent copy exists.
        if (textAsset == null) { return false; }
        string jsonstr = Resources.Load<TextAsset>("app-config").ToString();

        System.IO.StringReader jsonreader = null;

        string destPath = path + "/app-config.json";
        Debug.Log(destPath);
        if (File.Exists(destPath))
        {
            jsonreader = new StringReader(File.ReadAllText(destPath));
            jsonstr = jsonreader.ReadToEnd();
        }

        try
        {
            Dictionary<string, object> dict = Json.Decode(jsonstr) as Dictionary<string, object>;

            // Expects appConfig to be a list of objects with variable and value keys; a missing
            // key or wrong type throws here or below and lands in the catch, which returns false.
            var appConfig = dict["appConfig"] as List<object>;

            for (int i = 0; i < appConfig.Count; i++)
            {
                var value = appConfig[i] as Dictionary<string, object>;

                if (value["variable"] as string == "_IsGreedyGameEnabled")
                {
                    // Only the string "true" enables it; a JSON boolean true casts to null here
                    // and yields false.
                    bool status = value["value"] as string == "true";
                    return status;
                }

            }
            return false;
        }
        catch (Exception e)
        {
            Debug.LogError($"Error parsing app-config.json. Exception: {e.Message}");
            return false; //default status
        }
    }
}
