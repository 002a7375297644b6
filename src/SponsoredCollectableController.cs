using UnityEngine;

/// <summary>
/// Counts the sponsored collectables of the current run and keeps their all-time total. No
/// sponsored collectable is spawned in this build, so the run count stays 0.
/// </summary>
public static class SponsoredCollectableController
{
    private const string TOTAL_SPONSORED_COUNT_KEY = "TotalSponsoredCollectableCount";

    private static int _collectedInGame;

    public static int GetSponsoredCollectedInGame()
    {
        return _collectedInGame;
    }

    /// <summary>
    /// Banks the run's count into the saved total and starts the next run from 0.
    /// </summary>
    public static void AddToTotalCount()
    {
        int total = ZPlayerPrefs.GetInt(TOTAL_SPONSORED_COUNT_KEY);
        ZPlayerPrefs.SetInt(TOTAL_SPONSORED_COUNT_KEY, total + _collectedInGame);
        _collectedInGame = 0;
    }
}
