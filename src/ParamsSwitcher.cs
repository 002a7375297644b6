/*
 * Serializable data for named sets of parameter overrides. Each value names a behaviour and a
 * field and stores int, float and double replacements. The component keeps the list of sets for
 * editing in the Inspector, and its Start and Update do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ParamsSwitcherValue
{
	/// <summary>
	/// These default fields are private and not marked SerializeField, so Unity doesn't save them.
	/// Only the new values and the names persist.
	/// </summary>
	private int _defaultValueInt;
    private float _defaultValueFloat;
	private double _defaultValueDouble;
	
    [SerializeField] private int _newValueInt;
	[SerializeField] private float _newValueFloat;
    [SerializeField] private double _newValueDouble;
	
	[SerializeField] public string _BehaviourName;
	[SerializeField] public string _FieldName;
	
	public int            IntValue { get { return _newValueInt; } set { _newValueInt = value; } }
	public float          FloatValue { get { return _newValueFloat; } set { _newValueFloat = value; } }
	public double         DoubleValue { get { return _newValueDouble; } set { _newValueDouble = value; } }
}

[Serializable]
public class ParamsSwitcherSet
{
	[SerializeField] public string _SetName;
	[SerializeField] public List<ParamsSwitcherValue> _Value = new List<ParamsSwitcherValue>();
}

public class ParamsSwitcher : MonoBehaviour
{
	[SerializeField] public List<ParamsSwitcherSet> _ValueSets = new List<ParamsSwitcherSet>();
	
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
