/*
 * Serializable pair of a pseudo rank and an UnlockReward, held as StoreObject._TrialInfo.
 */
using UnityEngine;

[System.Serializable]
public class NonRankRewardInfo
{
    public int _PseudoRank;
    public UnlockReward _Reward;
}
