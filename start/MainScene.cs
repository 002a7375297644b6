// The main scene, as the start lays it out: the one place that knows the objects the code finds by
// name or tag and the components that live on them. A component joins when its class is in the build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class MainScene
{
    // name, tag, parent, components (by class name)
    static readonly (string Name, string Tag, string Parent, string[] Components)[] Objects =
    {
        ("Main Camera", "MainCamera", null, new[] { "Camera", "CameraZoom", "CameraAssistant" }),
        ("GameManager", "Untagged", null, new[] { "GameManager", "PlayLoop", "ScoreManager", "RankAndMissionsHandler", "RankUpScene", "ReviveScreen", "TryMe", "SettingsPanelHandler", "GameOverManager", "SoundManager", "TransitionHandler", "GameTerrainHandler", "SpawnableObjectHandler", "TerrainLoader" }),
        ("InputManager", "Untagged", null, new[] { "InputManager" }),
        ("bheem", "Player", null, new[] { "PlayerController", "CharacterSwitcher", "PlayerMountController", "PlayerEffectsHandler", "MovesOnTerrain" }),
        ("hidimbak", "Enemy", null, new[] { "EnemyController", "FollowsPlayer" }),
    };

    static readonly Regex ScreenName = new Regex("Screen|Panel|Popup|PopUp|Canvas|Layer|Window", RegexOptions.IgnoreCase);

    public static void Build()
    {
        var game = typeof(Extensions).Assembly;
        foreach (var o in Objects)
        {
            var go = new GameObject(o.Name);
            go.tag = o.Tag;
            if (o.Parent != null)
                go.transform.SetParent(GameObject.Find(o.Parent).transform);
            foreach (string component in o.Components)
            {
                Type type = game.GetType(component) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + component);
                if (type != null)
                    go.AddComponent(type);
            }
        }
    }

    public static IEnumerable<string> ActiveScreens()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && ScreenName.IsMatch(t.name))
            .Select(t => t.name).Distinct().OrderBy(n => n, StringComparer.Ordinal);
    }
}
