/*
 * Reads event/value pairs from the owning spawnable object's extra settings once per enable. When
 * the player touches the trigger, it sends each pair to TutorialModeManager and then disables its
 * collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTrigger : MonoBehaviour 
{
	public TutorialEvent _EventType;
	Collider2D _collider;
	SpawnableObject _spawnableObjectRef;
	
	bool _interpretSettings;
	
	Dictionary<TutorialEvent, int> _events;
	
	void Awake()
	{
		_collider = GetComponent<Collider2D>();
		_spawnableObjectRef = GetComponentInParent<SpawnableObject>();
	}
	
	void OnEnable()
	{		
		_collider.enabled = true;
		_interpretSettings = true;
	}
	
	void InterpretExtraSettings(string strSettings)
	{
		if(_events != null && _events.Count > 0)
		{
			_events.Clear();
		}
		_events = null;
		
		_events = new Dictionary<TutorialEvent, int>();
		
		// Expected format is "event:value,event:value". Entries with a non-numeric event are
		// skipped, and a non-numeric value becomes 0.
		string[] set = strSettings.Split(',');
		
		for(int i = 0; i < set.Length; i++)
		{
			string[] setSub = set[i].Split(':');
			int ind = 0;
			if(!int.TryParse(setSub[0], out ind))
			{
				continue;
			}
			
			int val = 0;
			if(!int.TryParse(setSub[1], out val))
			{
				val = 0;
			}
			_events.Add((TutorialEvent)ind, val);
		}
	}
	
	void Update()
	{
		// Parsing waits in Update until the settings string is non-empty, because the spawner
		// assigns it after the object is enabled.
		if(!_interpretSettings || _spawnableObjectRef._ExtraSettings == string.Empty || _spawnableObjectRef._ExtraSettings == null)
			return;
		
		InterpretExtraSettings(_spawnableObjectRef._ExtraSettings);
		_interpretSettings = false;
	}
	
	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.tag != "Player")
			return;
		
		// A stumbled or fallen player neither fires the events nor uses up the trigger.
		if(PlayerUtil.ThePlayerController().HasPlayerStumbledOrFallen())
			return;
		
		FireAllEvents();
		_collider.enabled = false;
	}
	
	void FireAllEvents()
	{
		if(_events == null || _events.Count <= 0)
			return;
		
		foreach(var ev in _events.Keys)
		{
			TutorialModeManager.TriggerEvent(ev, _events[ev]);
		}
	}
}
