/*
 * Holds an integer balance stored under a preference key, keeping a cached copy in memory and
 * saving each change to storage right away.
 */
using UnityEngine;

class LaddooWallet
{
    private string _walletKey;
    private int _total;

    public LaddooWallet(string walletKey, int defaultVal)
    {
        _walletKey = walletKey;
        _total = 0;

        // A missing key is seeded with defaultVal and saved, so a later wallet with the same key
        // reads that stored value.
        if (ZPlayerPrefs.HasKey(_walletKey))
        {
            _total = ZPlayerPrefs.GetInt(_walletKey);
        } else
        {
            _total = defaultVal;
            ZPlayerPrefs.SetInt(_walletKey, _total);
            PlayerPrefs.Save();
        }
    }

    public int Total
    {
        get { return _total; }
        set
        {
            _total = value;
            ZPlayerPrefs.SetInt(_walletKey, _total);
            PlayerPrefs.Save();
        }
    }
}
