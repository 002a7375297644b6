// The part of the main scene for issue 6: daily rewards, tutorial, settings, back key.
using UnityEngine;

public static partial class MainScene
{
    static void BuildDailyRewardsTutorialSettings()
    {
    }
}
