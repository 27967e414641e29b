// Stand-in for NGUI's Localization: reads the CSV "Localization" from Resources (KEY, then one
// column a language) and answers for the current language; an unknown key comes back as itself.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    private static string[] mLanguages;
    private static Dictionary<string, string[]> mValues;
    private static string mLanguage;

    public static string language
    {
        get
        {
            Load();
            return mLanguage;
        }
    }

    public static string Get(string key)
    {
        Load();
        string[] row;
        int column = System.Array.IndexOf(mLanguages, mLanguage) + 1;
        return mValues.TryGetValue(key, out row) && column < row.Length ? row[column] : key;
    }

    private static void Load()
    {
        if (mValues != null)
        {
            return;
        }
        TextAsset asset = (TextAsset)Resources.Load("Localization", typeof(TextAsset));
        string[] lines = asset.text.Replace("\r", "").Split('\n');
        string[] header = lines[0].Split(',');
        mLanguages = new string[header.Length - 1];
        System.Array.Copy(header, 1, mLanguages, 0, mLanguages.Length);
        mLanguage = mLanguages[0];
        mValues = new Dictionary<string, string[]>();
        for (int i = 1; i < lines.Length; i++)
        {
            string[] row = lines[i].Split(',');
            if (row[0].Length > 0)
            {
                mValues[row[0]] = row;
            }
        }
    }
}
