using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translates the game's English UI strings into the language the player picked. The table is
/// Resources/Localization.txt, tab separated: the header names a Language per column after the
/// first, and each row holds an English string (the key) and its translations. A string with no
/// translation in the current language, English included, comes back unchanged, so translated
/// text, numbers and server messages pass through as they are.
/// </summary>
public class Localization
{
    private const string TABLE_RESOURCE = "Localization";

    private static Localization _instance;

    // Translations per Language value, keyed by the English string.
    private readonly Dictionary<int, Dictionary<string, string>> _tables = new Dictionary<int, Dictionary<string, string>>();
    private int _language = (int)Language.ENGLISH;

    public static Localization getInstance()
    {
        if (_instance == null)
        {
            _instance = new Localization();
        }
        return _instance;
    }

    private Localization()
    {
        TextAsset table = Resources.Load<TextAsset>(TABLE_RESOURCE);
        if (table == null)
        {
            Debug.LogWarning("Localization: no " + TABLE_RESOURCE + " table, strings stay in English");
            return;
        }
        Parse(table.text);
    }

    /// <summary>
    /// language is a Language value, as LanguageSelection stores it.
    /// </summary>
    public void SetLanguage(int language)
    {
        _language = language;
    }

    public string GetString(string key)
    {
        Dictionary<string, string> table;
        string translated;
        if (key != null && _tables.TryGetValue(_language, out table) && table.TryGetValue(key, out translated))
        {
            return translated;
        }
        return key;
    }

    private void Parse(string text)
    {
        string[] lines = text.Replace("\r", "").Split('\n');
        string[] header = lines[0].Split('\t');
        int[] columnLanguage = new int[header.Length];
        for (int c = 1; c < header.Length; c++)
        {
            Language language;
            columnLanguage[c] = Enum.TryParse(header[c].Trim(), out language) ? (int)language : -1;
            if (columnLanguage[c] >= 0 && !_tables.ContainsKey(columnLanguage[c]))
            {
                _tables[columnLanguage[c]] = new Dictionary<string, string>();
            }
        }

        for (int l = 1; l < lines.Length; l++)
        {
            string[] cells = lines[l].Split('\t');
            if (cells[0].Length == 0)
            {
                continue;
            }
            for (int c = 1; c < cells.Length && c < header.Length; c++)
            {
                if (columnLanguage[c] >= 0 && cells[c].Length > 0)
                {
                    _tables[columnLanguage[c]][cells[0]] = cells[c];
                }
            }
        }
    }
}
