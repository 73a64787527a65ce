// Stand-in for the CryptoPlayerPrefs plug-in (encrypted PlayerPrefs): its keys are kept, unencrypted, in
// UnityEngine.PlayerPrefs under a prefix that DeleteAll renews, so its keys and the plain PlayerPrefs never meet.
using System.Globalization;
using UnityEngine;

public static class CryptoPlayerPrefs
{
    const string GenerationKey = "CryptoPlayerPrefs.generation";

    static string Prefix
    {
        get { return "CryptoPlayerPrefs." + PlayerPrefs.GetInt(GenerationKey, 0).ToString(CultureInfo.InvariantCulture) + "."; }
    }

    /// <summary>Forgets every CryptoPlayerPrefs key (by moving to a fresh prefix; plain PlayerPrefs are untouched).</summary>
    public static void DeleteAll()
    {
        PlayerPrefs.SetInt(GenerationKey, PlayerPrefs.GetInt(GenerationKey, 0) + 1);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(Prefix + key);
    }
}
