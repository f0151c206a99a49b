/*
 * Loads every key=value line into a dictionary on the first Get and looks keys up there. An
 * unknown key or a null key gives back the key itself.
 */
using System.Collections.Generic;
using UnityEngine;

// Localised texts: `key=value` lines in Resources/Localization/English; a missing key returns the key.
public static class XLocalization
{
    private static Dictionary<string, string> allTexts;

    public static bool IsUS { get { return true; } }
    public static bool IsChina { get { return false; } }

    public static string Get(string key)
    {
        if (null == allTexts)
        {
            loadTexts();
        }

        string text;
        if (null != key && null != allTexts && allTexts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    private static void loadTexts()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Localization/English");
        // Without the asset, allTexts stays null, so every later Get tries the load again.
        if (null == textAsset)
        {
            return;
        }

        allTexts = new Dictionary<string, string>();
        foreach (string line in textAsset.text.Split('\n'))
        {
            int pos = line.IndexOf('=');
            // A line with no '=' or with '=' first is skipped. A repeated key keeps its last
            // value, and Trim also strips a trailing '\r'.
            if (0 < pos)
            {
                allTexts[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
            }
        }
    }
}
