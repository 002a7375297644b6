/// <summary>
/// Prefs-level facts about the install.
/// </summary>
public static class ZPlayerPrefsManager
{
    private const string LAUNCHED_BEFORE_KEY = "ZPlayerPrefsManager_LaunchedBefore";

    private static bool _checked;
    private static bool _isFirstLaunch;

    /// <summary>
    /// True for the whole first session after install, false in every later one. The first call
    /// of a session reads the launched-before mark and then sets it, so every caller in the same
    /// session (Branch at start, the reset popup) gets the same answer.
    /// </summary>
    public static bool IsFirstLaunch()
    {
        if (!_checked)
        {
            _checked = true;
            _isFirstLaunch = !ZPlayerPrefs.HasKey(LAUNCHED_BEFORE_KEY);
            if (_isFirstLaunch)
            {
                ZPlayerPrefs.SetInt(LAUNCHED_BEFORE_KEY, 1);
                ZPlayerPrefs.Save();
            }
        }
        return _isFirstLaunch;
    }
}
