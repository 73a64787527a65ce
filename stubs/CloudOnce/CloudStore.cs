// Stand-in for CloudOnce's local data store: every cloud pref's value by key, held in memory and written to
// UnityEngine.PlayerPrefs by Storage.Save(). With no one signed in there is no cloud copy to merge with.
using System.Collections.Generic;
using UnityEngine;

namespace Pribetor.CloudOnce.Internal
{
    /// <summary>
    /// The values of all cloud prefs by key. A value set is read back at once; Save() writes the changed ones to
    /// PlayerPrefs under their key. Engine.Reset() drops what was not saved, as a restart would.
    /// </summary>
    internal static class CloudStore
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static readonly HashSet<string> changed = new HashSet<string>();

        static CloudStore() { Engine.ResetHooks += () => { values.Clear(); changed.Clear(); }; }

        /// <summary>The stored text, or null when the key holds nothing yet.</summary>
        internal static string Get(string key)
        {
            if (values.TryGetValue(key, out string value)) return value;
            return PlayerPrefs.HasKey(key) ? values[key] = PlayerPrefs.GetString(key, "") : null;
        }

        internal static void Set(string key, string value)
        {
            if (Get(key) == value) return;
            values[key] = value;
            changed.Add(key);
        }

        /// <summary>Writes the changed values to PlayerPrefs; returns how many.</summary>
        internal static int Save()
        {
            foreach (string key in changed) PlayerPrefs.SetString(key, values[key]);
            int written = changed.Count;
            changed.Clear();
            return written;
        }
    }
}
