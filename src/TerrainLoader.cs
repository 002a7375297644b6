/*
 * Loads terrain features from a binary resource into one static instance and sorts them into
 * category lists. LoadTerrain deserializes on a background queue, drops features without control
 * points and sets TerrainLoaded on the foreground queue. ClassifyTerrainFeatures must be called
 * after that to fill the category lists that the Get...Features methods read. All static state is
 * shared by every caller, and ClearTerrainFeatures and DisposeInstances empty and release it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using UnityEngine;

[XmlRoot("TerrainLoader")]
[Serializable]
public class TerrainLoader : ISerializable
{
    /// <summary>
    /// Each category list is created on its first add and stays null until then.
    /// </summary>
    private static List<TerrainFeature> _tutorialTerrains;
    private static List<TerrainFeature> _movingObstacleTerrains;
    private static List<TerrainFeature> _startTerrains;
    private static List<TerrainFeature> _wordCollectableTerrains;
    private static List<TerrainFeature> _gameTerrains;

    [XmlArray("AllTerrainFeatures"), XmlArrayItem("TerrainFeature")]
    public List<TerrainFeature> _terrainFeatures;

    private static TerrainLoader _instance;
    private static bool _terrainLoaded;
    /// <summary>
    /// Set right after a load is scheduled, before deserialization ends, so the Are...Loaded checks
    /// can be true while TerrainLoaded is still false.
    /// </summary>
    private static string _currentLoadedConfig;

    private static string CONFIG_FILE_NAME = "gamelevelconfig";
    private static string ADDA_CHALLENGE_CONFIG_FILE_NAME = "addalevelconfig";

    public static bool TerrainLoaded
    {
        get { return _terrainLoaded; }
    }

    public static void LoadGameTerrains()
    {
        LoadTerrain(CONFIG_FILE_NAME);
        _currentLoadedConfig = CONFIG_FILE_NAME;
    }

    public static void LoadAddaChallengeTerrains()
    {
        LoadTerrain(ADDA_CHALLENGE_CONFIG_FILE_NAME);
        _currentLoadedConfig = ADDA_CHALLENGE_CONFIG_FILE_NAME;
    }

    public static bool AreGameTerrainsLoaded()
    {
        return _currentLoadedConfig == CONFIG_FILE_NAME;
    }

    public static bool AreAddaChallengeTerrainsLoaded()
    {
        return _currentLoadedConfig == ADDA_CHALLENGE_CONFIG_FILE_NAME;
    }

    static void LoadTerrain(string configFileName)
    {
        // The resource name is the config name prefixed with "b"; the bytes are read on the
        // calling thread, and only deserialization runs in the background.
        TextAsset bindData = Resources.Load<TextAsset>("b" + configFileName);
        MemoryStream fs = new MemoryStream(bindData.bytes);
        ThreadingUtils.RunOnBackgroundQueue(delegate
        {
            BinaryFormatter bf = new BinaryFormatter();
            _instance = bf.Deserialize(fs) as TerrainLoader;
            // Runs before the loaded flag is set, so anyone waiting on TerrainLoaded sees only
            // features that have control points.
            CleanupTerrainFeatures();

            ThreadingUtils.RunOnForegroundQueue(delegate
            {
                // Set in a foreground task queued after the instance and its cleanup are done, so
                // main-thread readers see the flag only after that.
                _terrainLoaded = true;
            });
        });
    }

    static void CleanupTerrainFeatures()
    {
        if (_instance == null)
        {
            return;
        }

        // Starting at -1 with pre-increment visits every index, and stepping i back after a
        // removal rechecks the slot the next item slid into. With A (no points) and B (3 points),
        // A is removed at 0, i returns to -1, and the next pass checks B at 0.
        int i = -1;
        while (++i < _instance._terrainFeatures.Count)
        {
            if (_instance._terrainFeatures[i]._controlPoints.Count <= 0)
            {
                _instance._terrainFeatures.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// Adds the new feature to the loaded instance only when one exists; otherwise the caller gets
    /// a feature no list holds.
    /// </summary>
    public static TerrainFeature CreateTerrainFeature()
    {
        TerrainFeature tFeature = new TerrainFeature();
        tFeature.InitializeDefault();
        if (_instance != null)
        {
            _instance._terrainFeatures.Add(tFeature);
        }
        return tFeature;
    }

    public static void RemoveTerrainFeature(TerrainFeature feature)
    {
        _instance._terrainFeatures.Remove(feature);
    }

    public static void RemoveTerrainFeature(int index)
    {
        _instance._terrainFeatures.RemoveAt(index);
    }

    public static TerrainFeature GetTerrainFeature(int index)
    {
        return _instance._terrainFeatures[index];
    }

    public static TerrainFeature GetTerrainFeature(string name)
    {
        // Returns the first feature with exactly that name, or null if none matches.
        return _instance._terrainFeatures.Find(x => { if (x._featureName == name) { return true; } return false; });
    }

    public static List<TerrainFeature> GetAllTerrainFeatures()
    {
        if(_instance == null)
        {
            return null;
        }

        return _instance._terrainFeatures;
    }

    /// <summary>
    /// Returns false and changes nothing when no instance is loaded; otherwise it empties every
    /// category list, cleans each feature and empties the instance list.
    /// </summary>
    public static bool ClearTerrainFeatures()
    {
        if (_instance == null)
        {
            return false;
        }

        if (_tutorialTerrains != null)
        {
            _tutorialTerrains.Clear();
        }

        if (_movingObstacleTerrains != null)
        {
            _movingObstacleTerrains.Clear();
        }

        if (_startTerrains != null)
        {
            _startTerrains.Clear();
        }

        if (_wordCollectableTerrains != null)
        {
            _wordCollectableTerrains.Clear();
        }

        if (_gameTerrains != null)
        {
            _gameTerrains.Clear();
        }

        foreach (TerrainFeature feature in _instance._terrainFeatures)
        {
            feature.Cleanup();
        }
        _instance._terrainFeatures.Clear();
        return true;
    }

    public static void DisposeInstances()
    {
        // Fields are nulled only after a successful clear, so with no instance nothing changes.
        if (ClearTerrainFeatures())
        {
            _tutorialTerrains = null;
            _movingObstacleTerrains = null;
            _startTerrains = null;
            _wordCollectableTerrains = null;
            _gameTerrains = null;
            _instance._terrainFeatures = null;
            _instance = null;
        }
    }

    /// <summary>
    /// Each feature goes into the first category that matches, in this order: tutorial, moving
    /// obstacle, start, word collectable, then game. A start terrain holding a word placeholder is
    /// therefore only a start terrain. The lists are not cleared here, so a second call without
    /// ClearTerrainFeatures adds every feature again.
    /// </summary>
    public static void ClassifyTerrainFeatures()
    {
        foreach (TerrainFeature t in _instance._terrainFeatures)
        {
            if (CategorizeTutorialTerrains(t))
            {
                continue;
            }
            if (CategorizeObstacleTerrains(t))
            {
                continue;
            }
            if (CategorizeStartTerrains(t))
            {
                continue;
            }
            if (CategorizeWordCollectableTerrains(t))
            {
                continue;
            }
            if (CategorizeGameTerrains(t))
            {
                continue;
            }
        }
    }

    static private bool CategorizeTutorialTerrains(TerrainFeature feature)
    {
        if (!TutorialModeManager.IsTutorialModeTerrain(feature._featureName))
        {
            return false;
        }

        if (_tutorialTerrains == null)
        {
            _tutorialTerrains = new List<TerrainFeature>();
        }

        _tutorialTerrains.Add(feature);
        return true;
    }

    /// <summary>
    /// A feature counts as a moving obstacle if any placeholder lists the start or end projectile
    /// mode type.
    /// </summary>
    static private bool CategorizeObstacleTerrains(TerrainFeature feature)
    {
        PlaceHolderInfo[] placeholders = feature.GetPlaceholderInfo();
        bool hasObstacle = false;

        foreach (PlaceHolderInfo phi in placeholders)
        {
            int index = Array.FindIndex(phi._types, x => { if (x == (int)SpawnableObjectType.StartProjectileMode || x == (int)SpawnableObjectType.EndProjectileMode) { return true; } return false; });
            if (index >= 0)
            {
                hasObstacle = true;
                break;
            }
        }

        if (!hasObstacle)
        {
            return false;
        }

        if (_movingObstacleTerrains == null)
        {
            _movingObstacleTerrains = new List<TerrainFeature>();
        }

        _movingObstacleTerrains.Add(feature);
        return true;
    }

    /// <summary>
    /// Same scan as the obstacle check, matching the word and float word types.
    /// </summary>
    static private bool CategorizeWordCollectableTerrains(TerrainFeature feature)
    {
        PlaceHolderInfo[] placeholders = feature.GetPlaceholderInfo();
        bool hasWordCollectable = false;

        foreach (PlaceHolderInfo phi in placeholders)
        {
            int index = Array.FindIndex(phi._types, x => { if (x == (int)SpawnableObjectType.Word || x == (int)SpawnableObjectType.Float_Word) { return true; } return false; });
            if (index >= 0)
            {
                hasWordCollectable = true;
                break;
            }
        }

        if (!hasWordCollectable)
        {
            return false;
        }

        if (_wordCollectableTerrains == null)
        {
            _wordCollectableTerrains = new List<TerrainFeature>();
        }

        _wordCollectableTerrains.Add(feature);
        return true;
    }

    static private bool CategorizeStartTerrains(TerrainFeature feature)
    {
        if (!feature._startTerrain)
        {
            return false;
        }

        if (_startTerrains == null)
        {
            _startTerrains = new List<TerrainFeature>();
        }

        _startTerrains.Add(feature);
        return true;
    }

    /// <summary>
    /// Takes every feature not claimed earlier; it returns false, but as the last check the loop
    /// moves on either way.
    /// </summary>
    static private bool CategorizeGameTerrains(TerrainFeature feature)
    {
        if (_gameTerrains == null)
        {
            _gameTerrains = new List<TerrainFeature>();
        }

        _gameTerrains.Add(feature);
        return false;
    }

    /// <summary>
    /// This getter and the ones after it return null rather than an empty array when their category
    /// is empty, and a copy of the list otherwise.
    /// </summary>
    public static TerrainFeature[] GetTutorialTerrains()
    {
        if (_tutorialTerrains == null || _tutorialTerrains.Count <= 0)
        {
            return null;
        }

        return _tutorialTerrains.ToArray();
    }

    public static TerrainFeature[] GetMovingObstacleTerrainFeatures()
    {
        if (_movingObstacleTerrains == null || _movingObstacleTerrains.Count <= 0)
        {
            return null;
        }

        return _movingObstacleTerrains.ToArray();
    }

    public static TerrainFeature[] GetWordCollectableTerrainFeatures()
    {
        if (_wordCollectableTerrains == null || _wordCollectableTerrains.Count <= 0)
        {
            return null;
        }

        return _wordCollectableTerrains.ToArray();
    }

    public static TerrainFeature[] GetStartTerrainFeatures()
    {
        if (_startTerrains == null || _startTerrains.Count <= 0)
        {
            return null;
        }

        return _startTerrains.ToArray();
    }

    public static TerrainFeature[] GetGameTerrainFeatures()
    {
        if (_gameTerrains == null || _gameTerrains.Count <= 0)
        {
            return null;
        }

        return _gameTerrains.ToArray();
    }

    #region instance members
    public TerrainLoader()
    {
    }

    public void Initialize()
    {
        _terrainFeatures = new List<TerrainFeature>();
    }

    #endregion

        #region Serialization
    protected TerrainLoader(SerializationInfo info, StreamingContext ctx) {
        // The key must match the one written in GetObjectData.
        _terrainFeatures = info.GetValue("Fs", typeof(IList<TerrainFeature>)) as List<TerrainFeature>;
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext ctx) {
        info.AddValue("Fs", _terrainFeatures, typeof(IList<TerrainFeature>));
    }
    #endregion
}
