/*
 * Routes poke requests by type to poke components that sit as children of one object.
 * PokeConfigInfo carries the type plus optional text, image and player name. Awake builds the
 * type-to-poke map and lets mode events enable or disable this component. ShowPoke initializes the
 * matching poke with the config and this handler, then executes it. Because pokes receive the
 * handler, they can call ShowPoke again for their own taunts.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public struct PokeConfigInfo
{
	public PokeType _type;
    public string _displayText;
    public Sprite _displayImage;
    public string _playerName;
	public PokeConfigInfo(PokeType type = PokeType.None, string displayText = "", Sprite displayImage = null, string playerName = "")
	{
        _playerName = playerName;
		_type = type;
        _displayText = displayText;
        _displayImage = displayImage;
	}
}

public class AddaPokeHandler : MonoBehaviour 
{
	public GameObject _PokeGameObject;
    private Dictionary<PokeType, AddaPoke> _PokeObjects;
    #region Unity Callbacks
    void Awake()
	{
        SimpleEventManager.RegisterForEvent(GameEvents.Multiplayer_GameMode_Activated, () => { this.enabled = true; });
        SimpleEventManager.RegisterForEvent(GameEvents.Singleplayer_GameMode_Activated, () => { this.enabled = false; });        
        _PokeObjects = GetTauntObjectReferences(_PokeGameObject);
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Checks only direct children, and only each child's own components; children without an
    /// AddaPoke are skipped. Dictionary.Add throws if two children report the same type.
    /// </summary>
    private Dictionary<PokeType, AddaPoke> GetTauntObjectReferences(GameObject tObj)
    {
        if (tObj == null || tObj.transform.childCount <= 0)
        {
            return null;
        }
        int count = tObj.transform.childCount;
        Dictionary<PokeType, AddaPoke> temp = new Dictionary<PokeType, AddaPoke>();
        for (int i = 0; i < count; i++)
        {
            AddaPoke poke = tObj.transform.GetChild(i).GetComponent<AddaPoke>();
            if (poke == null)
            {
                continue;
            }
            temp.Add(poke.GetTauntType(), poke);
        }
        return temp;
    }
    #endregion

    #region External Functions
    public void ShowPoke(PokeConfigInfo config, Action onFinish = null)
    {   
        // An unregistered type returns here without ever calling onFinish.
        if (!_PokeObjects.ContainsKey(config._type))
        {
            return;
        }
        AddaPoke poke = _PokeObjects[config._type];
        // The poke is re-initialized on every request, so each run gets the current config and
        // handler.
        poke.Initialize(config, this);
        if (poke != null)
        {
            poke.Execute(() =>
            {
                Debug.Log("Poke Done: " + config._type.ToString());
                if (onFinish != null)
                    onFinish();
            });
        }
    }
    #endregion
}
