/*
 * Runs the action registered under a name when OnFrameEvent receives it; names with no registered
 * action are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnimationEventHandler : MonoBehaviour
{

	Dictionary<string, Action> _eventMaps = new Dictionary<string, Action>();	

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnFrameEvent(string eventName)
	{
		if(_eventMaps.ContainsKey(eventName))
		{
			_eventMaps[eventName]();
		}
	}

	/// <summary>
	/// Holds one action per name, so registering a name again replaces the earlier action instead
	/// of adding to it.
	/// </summary>
	public void AddFrameEvent(string eventName, Action action)
	{
		if(_eventMaps.ContainsKey(eventName))
		{
			_eventMaps[eventName] = action;
		}else{
			_eventMaps.Add(eventName, action);
		}
	}

}
