/*
 * Tutorial mission contract with a start call taking mission info and a check call.
 */
using UnityEngine;

public interface ITutorialMissionHandler 
{
    void StartMission(TutorialMissionInfo tutMissionInfo);
    void CheckMission();
}
