/*
 * Lists the tutorial actions and checks as serializable enum values, numbered from zero in
 * declaration order.
 */
using System;

[Serializable]
public enum TutorialEvent
{
	/// <summary>
	/// Zero, so it is the default for any unset field of this type.
	/// </summary>
	None,
	Show_Message,
	Start_Mission,
	Check_Mission,
	Enable_DoubleJump,
	Level_Loop_Mode,
	Pause_Game,
	Spawn_Mount,
	Show_RankUp,
	Clear_MissionText,
	Load_NextTerrain,
	Jumped_Over_Obstacles,
	Letter_Collected,
	Exit_Tutorial,
	Show_Jump_Popup,
	Set_Jump_Popup_Title,
	Show_Jump_Button,
	Show_The_Finger,
	Show_Tutorial_Complete,
	Suggest_Double_Jump
}
