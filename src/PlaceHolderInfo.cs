using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Place holder info.
/// Placeholder info contains information of certain points in the map, where certain objects may or may not be instantiated
/// </summary>
[System.Serializable] 
public struct PlaceHolderInfo
{
	/// <summary>
	/// The position of the placeholders.
	/// </summary>
	[XmlElement("Position")]
	public Vector3 _position;
	
	/// <summary>
	/// The probability of instantiation of the object.
	/// </summary>
	[XmlAttribute("Probability")]
	public float _probability;
	
	/// <summary>
	/// The candidate object type ids (SpawnableObjectType values) for this placeholder; one of them is picked at random.
	/// </summary>
	[XmlArray("ProbableTypes")]
	[XmlArrayItem("TypeId")]
	public int[] _types;
	
	/// <summary>
	/// The settings for the instantiation of different types of objects.
	/// </summary>
	[XmlAttribute("Settings")]
	public string _settings;
}
