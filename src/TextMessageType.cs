using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Text message type.
/// Identifies text messages.
/// </summary>
public enum TextMessageType
{
	/// <summary>
	/// Numbering starts at 1, so a default or unset value (0) matches no named message. Numbers are
	/// explicit, so reordering members keeps each id; new messages need an unused number.
	/// </summary>
	Dead = 1,
	FallenAlive = 2,
	TapToPlay = 3,
	PauseMenu = 4,
	/// <summary>
	/// Indicates a succesful backflip
	/// </summary>
	Backflip = 5,
	Laddoo = 6,
	ReviveScreen = 7,
	PostReviveScreen = 8,
	/// <summary>
	/// New Milestone reached
	/// </summary>
	Milestone = 9,
	
	/// <summary>
	/// Used when player mounts an ownable mount for the first time
	/// </summary>
	MountingMount = 10,
	
	/// <summary>
	/// Used when player transfers one mount to another
	/// </summary>
	TransferMount = 11,
	
	/// <summary>
	/// 10 Laddoo Hit,Thaali will be visible
	/// </summary>
	Laddoo_Thali = 12,
	
	/// <summary>
	/// Used to display Congrats message when player completes a back flip
	/// </summary>
	BackFlipComplete = 13,
	
	/// <summary>
	/// Indicates that your shield has been lost
	/// </summary>
	MountShieldLost = 14,
	/// <summary>
	/// Rate This App Messages
	/// </summary>
	Rate_BeatFriends = 15,
	Rate_RankUp = 16,
	Rate_Bobble = 17,
}
