/*
 * Picks a mystery-box reward from inspector-filled tables in one of two ways. The rank path draws
 * a reward type by the types' cumulative odds, then takes the first category whose curve, read at
 * the player's rank progress, reaches a second draw. The session path finds the range holding a
 * session count and draws a tier against its rare and medium thresholds. It then takes a uniformly
 * random type and a random amount from that tier, and logs a design event. Both static entry
 * points go through _Instance, which Start sets.
 */
using UnityEngine;

[System.Serializable]
public class MysteryBoxObject
{
    public RewardType _RewardType;
    /// <summary>
    /// This type's share in SelecteMysteryBoxObj's cumulative draw; SetRewardOfType does not use
    /// it.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float _ProbablityOfType;
    public RewardCategoryObject[] _Categories; 
}

[System.Serializable]
public class RewardCategoryObject
{
    public RewardCategory _Category;
    public  RewardInfo[] _Rewards; 
    public RewardSetting _Setting;
}

public class RewardObject
{
    public RewardType _Type;
    public RewardCategory _Category;
    public int _RewardAmount;
}

[System.Serializable]
public class RewardInfo
{
    public int _RewardAmount;
}

[System.Serializable]
public class RewardSetting
{
    /// <summary>
    /// Read at current rank divided by total ranks to give this category's cumulative chance in
    /// SelectReward.
    /// </summary>
    public AnimationCurve _ProbablityCurve;
}


[System.Serializable]
public class CountBasedMysteryBox
{
    /// <summary>
    /// A _ToSession of -1 leaves the range open-ended.
    /// </summary>
    public int _FromSession;
    public int _ToSession;
    public ProbablityHolder _ProbablityHolder;
}

[System.Serializable]
public class ProbablityHolder
{
    /// <summary>
    /// _RareReward and _MediumReward are compared against the same draw, so they act as cumulative
    /// thresholds. GetReward(int) does not read _CommonReward; the common tier takes whatever
    /// remains.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float _CommonReward;
    [Range(0.0f, 1.0f)]
    public float _MediumReward;
    [Range(0.0f, 1.0f)]
    public float _RareReward;
}


public class MysteryBoxHandler : MonoBehaviour
{
    public MysteryBoxObject[] _MysteryBoxObjects;
    public CountBasedMysteryBox[] _CountBasedMysteryBox; 
    private static MysteryBoxHandler _Instance;

    /// <summary>
    /// Example: rank 5 of 20 gives 0.25. Each category's curve at 0.25 is compared with one draw,
    /// in array order, and the first value that reaches the draw wins. Returns null when none does.
    /// </summary>
    RewardObject SelectReward() {
        MysteryBoxObject selectedObject = SelecteMysteryBoxObj();
        RewardObject _Reward = new RewardObject();
        float rndmNo = Random.Range(0.0f, 1.0f);
        // We get the % progress a player has covered in his ranks. Suppose he has covered 50% of ranks available to him then we give him a boost by 50%
        int currentRank = RankAndMissionsHandler.GetCurrentRank();
        int totalRanks = RankAndMissionsHandler.GetTotalRanks();

        // We give a boost by percentage of ranks completed!!!!!!!!
        float rankMultiplier = (float)currentRank / (float) totalRanks;

        for (int i = 0; i < selectedObject._Categories.Length; i++)
        {
            if (rndmNo <= selectedObject._Categories[i]._Setting._ProbablityCurve.Evaluate(rankMultiplier))
            {
                _Reward._Type = selectedObject._RewardType;
                _Reward._RewardAmount = selectedObject._Categories[i]._Rewards[Random.Range(0, selectedObject._Categories[i]._Rewards.Length)]._RewardAmount;
                _Reward._Category = selectedObject._Categories[i]._Category;

                return _Reward;
            }
        }

        return null;

    }

    public static RewardObject GetReward()
    {
        return _Instance.SelectReward();
    }

    /// <summary>
    /// Sums the shares up to each index. With shares 0.6 and 0.4, a draw of 0.7 fails 0.6 and
    /// passes 1.0, so the second type is chosen. Returns null if the draw exceeds the total.
    /// </summary>
    private MysteryBoxObject SelecteMysteryBoxObj()
    {
        float rndmNo = Random.Range(0.0f, 1.0f);
        for (int i = 0; i < _MysteryBoxObjects.Length; i++)
        {
            float probabilityTotal = 0; 
            for (int j = 0; j <= i; j++)
            {
                probabilityTotal += _MysteryBoxObjects[j]._ProbablityOfType;
            }

            if (rndmNo <= probabilityTotal)
            {
                return _MysteryBoxObjects[i];
            }
        }

        return null;
    }

    // GetReward based on session!!!
    public static RewardObject GetReward(int session)
    {
        CountBasedMysteryBox obj = _Instance.GetCountBasedObjForSession(session);
        float rndm = UnityEngine.Random.Range(0.0f, 1.0f);

        RewardObject reward = new RewardObject();
        // Example: rare 0.1 and medium 0.4 give 10% rare, 30% medium and 60% common.
        if (rndm <= obj._ProbablityHolder._RareReward)
        {
             _Instance.SetRewardOfType(RewardCategory.RARE, reward);

        }
        else if (rndm <= obj._ProbablityHolder._MediumReward)
        {
            _Instance.SetRewardOfType(RewardCategory.MEDIUM, reward);
        }
        else 
        {
            _Instance.SetRewardOfType(RewardCategory.COMMON, reward);
        }

        string sessionRange;

        // Buckets for the event: up to 5, 6 to 10, and above 10.
        if (session <= 5)
        {
            sessionRange = "LessThan5";
        }
        else if (session <= 10)
        {
            sessionRange = "From5To10";
        }
        else
        {
            sessionRange = "MoreThan10";
        }
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("MysteryBox:" + reward._Type.ToString().TrimForGA() + ":" + reward._Category.ToString().TrimForGA() + ":" + reward._RewardAmount.ToString().TrimForGA() + ":" + sessionRange.TrimForGA());
        return reward;
    }
     /// <summary>
     /// The type is chosen uniformly. If that type has no category matching the tier, the amount
     /// stays 0.
     /// </summary>
     void SetRewardOfType(RewardCategory category, RewardObject selectedReward)
    {
        MysteryBoxObject selectedObject = _MysteryBoxObjects[Random.Range(0, _MysteryBoxObjects.Length)];
        selectedReward._Type = selectedObject._RewardType;

        for (int i = 0; i < selectedObject._Categories.Length; i++)
        {
            if (category == selectedObject._Categories[i]._Category)
            {
                selectedReward._RewardAmount = selectedObject._Categories[i]._Rewards[Random.Range(0, selectedObject._Categories[i]._Rewards.Length)]._RewardAmount;
                selectedReward._Category = selectedObject._Categories[i]._Category;
                break;
            }
        }

    }

    /// <summary>
    /// The first range in array order that holds the session wins; null if none does.
    /// </summary>
    CountBasedMysteryBox GetCountBasedObjForSession(int session)
    {
        for (int i = 0; i < _CountBasedMysteryBox.Length; i++)
        {
            if (session >= _CountBasedMysteryBox[i]._FromSession)
            {
                if (session <= _CountBasedMysteryBox[i]._ToSession)
                {
                    return _CountBasedMysteryBox[i];
                }
                if (_CountBasedMysteryBox[i]._ToSession == -1)
                {
                    return _CountBasedMysteryBox[i];
                }
            }
        }

        return null;

    }

    void Start()
    {
        // The static GetReward methods need this to have run.
        _Instance = this;
    }


}
