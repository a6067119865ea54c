// Stand-in for PlayerPrefsX (the PlayerPrefs helper script that stores arrays): int arrays and
// int lists, each kept in PlayerPrefs as one string of comma-separated ints under its key.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>Stores the ints under the key; false (and nothing stored) for a null array.</summary>
    public static bool SetIntArray(string key, int[] intArray)
    {
        if (intArray == null) return false;
        PlayerPrefs.SetString(key, Join(intArray));
        return true;
    }

    /// <summary>The ints stored under the key; an empty array when the key is missing or holds no ints.</summary>
    public static int[] GetIntArray(string key)
    {
        return GetIntList(key).ToArray();
    }

    public static bool SetIntList(string key, List<int> intList)
    {
        if (intList == null) return false;
        PlayerPrefs.SetString(key, Join(intList));
        return true;
    }

    /// <summary>A new list of the ints stored under the key; empty when the key is missing.</summary>
    public static List<int> GetIntList(string key)
    {
        var result = new List<int>();
        if (!PlayerPrefs.HasKey(key)) return result;
        string s = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(s)) return result;
        foreach (string part in s.Split(','))
        {
            if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
                result.Add(v);
        }
        return result;
    }

    static string Join(IEnumerable<int> values)
    {
        var parts = new List<string>();
        foreach (int v in values) parts.Add(v.ToString(CultureInfo.InvariantCulture));
        return string.Join(",", parts);
    }
}
