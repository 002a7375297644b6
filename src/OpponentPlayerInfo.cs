using UnityEngine;

/// <summary>
/// Holds an opponent's name, id and picture sprite; as a struct it copies on assignment.
/// </summary>
public struct OpponentPlayerInfo {
	public string _name;
	public string _id;
	public Sprite _pic;
}
