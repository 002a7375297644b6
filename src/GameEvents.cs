using UnityEngine;

/// <summary>
/// Values are implicit, counting up from None = 0 in declaration order. Inserting a member shifts
/// every later number, which matters wherever these are stored or compared numerically.
/// </summary>
public enum GameEvents
{
    None = 0,
    Thali_Collected,
    Word_Collected,
    Player_Jump,
    Word_Mission_Complete,
    Player_Died,
    TutorialFingerPressButtonFrame,
    TutorialFingerReleaseButtonFrame,
    Mount_Added,
    Mount_Lost,
    Mount_Transferred,
    Mount_Shield_Lost,
    BeatFriend_Finish,
    BackButtonPressed,
    Bobble_Head_Changed,
    New_Build_Version_Available,
    Player_Hit_Enemy_Fire,
    Main_Menu_Shown,
    Game_Over_Show,
    GamePlay_Started,
    Word_Mission_Started,
    Word_Missed,
    Word_Spawned,
    Tutorial_Mode_Ended,
    Start_Screen_From_GO_And_Pause,
	Multiplayer_GameMode_Activated,
	Singleplayer_GameMode_Activated,
	Challenge_Started,
	Start_Timer_Ends,
	Multiplayer_Timer_Ends,
	Multiplayer_Sessions_End,
    Backend_Config_Values_Loaded,
	Challenge_Ended,
    Matka_Collected,
    Tutorials_GameMode_Activated
}
