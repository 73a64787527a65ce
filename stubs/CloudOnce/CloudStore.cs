// Stand-in for CloudOnce's local data store and its cloud merge: every cloud pref's value by key, held in memory,
// written to UnityEngine.PlayerPrefs by Storage.Save(), and merged with cloud data by each value's PersistenceType.
using System;
using System.Collections.Generic;
using System.Globalization;
using Pribetor.CloudOnce.CloudPrefs;
using UnityEngine;

namespace Pribetor.CloudOnce.Internal
{
    /// <summary>How a stored value meets the cloud's: the three PersistenceTypes, and a currency balance.</summary>
    internal enum MergeRule { Latest, Highest, Lowest, Currency }

    internal sealed class CloudItem
    {
        internal string Key;
        internal string Value;
        internal MergeRule Rule;
        internal bool AllowNegative;
        /// <summary>When the value was last set (UTC), for Latest.</summary>
        internal DateTime SavedAt = DateTime.MinValue;
        /// <summary>Currency only: the balance as of the last merge; the local change is Value minus this.</summary>
        internal string SyncedBase;
        internal bool Dirty;
    }

    /// <summary>
    /// The values of all cloud prefs by key. A value set is read back at once; Save() writes changed values to
    /// PlayerPrefs under their key, with their rule and time under "CloudOnce:" + key. Engine.Reset() drops what
    /// was not saved, as a restart would.
    /// </summary>
    internal static class CloudStore
    {
        internal const string MetaPrefix = "CloudOnce:";
        static readonly Dictionary<string, CloudItem> items = new Dictionary<string, CloudItem>();
        static readonly Dictionary<string, (MergeRule rule, bool allowNegative)> registered =
            new Dictionary<string, (MergeRule, bool)>();

        static CloudStore() { Engine.ResetHooks += () => items.Clear(); }

        internal static MergeRule RuleOf(PersistenceType type)
        {
            switch (type)
            {
                case PersistenceType.Highest: return MergeRule.Highest;
                case PersistenceType.Lowest: return MergeRule.Lowest;
                default: return MergeRule.Latest;
            }
        }

        /// <summary>A pref made for this key: its rule is known from now on, also for merges before any value.</summary>
        internal static void Register(string key, MergeRule rule, bool allowNegative)
        {
            registered[key] = (rule, allowNegative);
            CloudItem item = Find(key);
            if (item != null) { item.Rule = rule; item.AllowNegative = allowNegative; }
        }

        /// <summary>The stored text, or null when the key holds nothing yet.</summary>
        internal static string Get(string key)
        {
            CloudItem item = Find(key);
            return item == null ? null : item.Value;
        }

        internal static void Set(string key, MergeRule rule, string value, string startingBase)
        {
            CloudItem item = Find(key);
            if (item == null)
            {
                item = new CloudItem { Key = key, Rule = rule, SyncedBase = startingBase };
                items[key] = item;
            }
            else if (item.Value == value && item.Rule == rule)
            {
                return;
            }
            item.Rule = rule;
            if (registered.TryGetValue(key, out var r)) item.AllowNegative = r.allowNegative;
            if (rule == MergeRule.Currency && item.SyncedBase == null) item.SyncedBase = startingBase;
            item.Value = value;
            item.SavedAt = DateTime.UtcNow;
            item.Dirty = true;
        }

        static CloudItem Find(string key)
        {
            if (items.TryGetValue(key, out CloudItem item)) return item;
            if (!PlayerPrefs.HasKey(key)) return null;
            item = new CloudItem { Key = key, Value = PlayerPrefs.GetString(key, "") };
            if (registered.TryGetValue(key, out var r)) { item.Rule = r.rule; item.AllowNegative = r.allowNegative; }
            ReadMeta(item, PlayerPrefs.GetString(MetaPrefix + key, null));
            items[key] = item;
            return item;
        }

        // Meta text: rule|allowNegative|savedAt (ISO 8601, UTC)|synced base (currency only).
        static void ReadMeta(CloudItem item, string meta)
        {
            if (string.IsNullOrEmpty(meta)) return;
            string[] f = meta.Split('|');
            if (!registered.ContainsKey(item.Key))
            {
                if (f.Length > 0 && Enum.TryParse(f[0], out MergeRule rule)) item.Rule = rule;
                if (f.Length > 1 && bool.TryParse(f[1], out bool neg)) item.AllowNegative = neg;
            }
            if (f.Length > 2 && TryParseTime(f[2], out DateTime t)) item.SavedAt = t;
            if (f.Length > 3 && f[3].Length > 0) item.SyncedBase = f[3];
        }

        static string Meta(CloudItem item)
        {
            return item.Rule + "|" + item.AllowNegative + "|" + Time(item.SavedAt) + "|" + (item.SyncedBase ?? "");
        }

        static string Time(DateTime t) { return t.ToString("o", CultureInfo.InvariantCulture); }

        static bool TryParseTime(string s, out DateTime t)
        {
            return DateTime.TryParse(s, CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out t);
        }

        /// <summary>Writes changed values (and any that PlayerPrefs lost) to PlayerPrefs; returns how many.</summary>
        internal static int Save()
        {
            int written = 0;
            foreach (CloudItem item in items.Values)
            {
                if (!item.Dirty && PlayerPrefs.HasKey(item.Key)) continue;
                PlayerPrefs.SetString(item.Key, item.Value);
                PlayerPrefs.SetString(MetaPrefix + item.Key, Meta(item));
                item.Dirty = false;
                written++;
            }
            return written;
        }

        /// <summary>
        /// Merges cloud data into the local values and saves them. One line per value:
        /// key TAB rule (Latest, Highest, Lowest or Currency) TAB time saved (ISO 8601, UTC) TAB value.
        /// The local value's own rule wins over the line's when the key is known here. Returns the keys whose
        /// value changed.
        /// </summary>
        internal static string[] Merge(string cloudData)
        {
            var changed = new List<string>();
            foreach (string raw in (cloudData ?? "").Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                string[] f = line.Split('\t');
                if (f.Length < 4 || !Enum.TryParse(f[1], out MergeRule cloudRule) || !TryParseTime(f[2], out DateTime cloudTime))
                {
                    Engine.Log("[cloudonce] merge: skipped a malformed cloud line: " + line);
                    continue;
                }
                string key = f[0];
                string cloudValue = string.Join("\t", f, 3, f.Length - 3);
                if (MergeOne(key, cloudRule, cloudTime, cloudValue)) changed.Add(key);
            }
            Save();
            return changed.ToArray();
        }

        static bool MergeOne(string key, MergeRule cloudRule, DateTime cloudTime, string cloudValue)
        {
            CloudItem local = Find(key);
            if (local == null)
            {
                MergeRule rule = registered.TryGetValue(key, out var r) ? r.rule : cloudRule;
                items[key] = new CloudItem
                {
                    Key = key, Value = cloudValue, Rule = rule, AllowNegative = r.allowNegative, SavedAt = cloudTime,
                    SyncedBase = rule == MergeRule.Currency ? cloudValue : null, Dirty = true,
                };
                return true;
            }

            string before = local.Value;
            switch (local.Rule)
            {
                case MergeRule.Latest:
                    if (cloudTime > local.SavedAt) Take(local, cloudValue, cloudTime);
                    break;
                case MergeRule.Highest:
                    if (Compare(cloudValue, local.Value) > 0) Take(local, cloudValue, cloudTime);
                    break;
                case MergeRule.Lowest:
                    if (Compare(cloudValue, local.Value) < 0) Take(local, cloudValue, cloudTime);
                    break;
                case MergeRule.Currency:
                {
                    long cloudBalance = ParseLong(cloudValue), mine = ParseLong(local.Value);
                    long synced = local.SyncedBase == null ? 0 : ParseLong(local.SyncedBase);
                    long merged = cloudBalance + (mine - synced);
                    if (!local.AllowNegative && merged < 0) merged = 0;
                    if (merged > int.MaxValue) merged = int.MaxValue;
                    if (merged < int.MinValue) merged = int.MinValue;
                    string text = merged.ToString(CultureInfo.InvariantCulture);
                    local.SyncedBase = text;
                    if (cloudTime > local.SavedAt) local.SavedAt = cloudTime;
                    local.Value = text;
                    local.Dirty = true;
                    break;
                }
            }
            return local.Value != before;
        }

        static void Take(CloudItem item, string value, DateTime time)
        {
            item.Value = value;
            item.SavedAt = time;
            item.Dirty = true;
        }

        static long ParseLong(string s)
        {
            return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : 0;
        }

        /// <summary>Orders two stored values: bools (false before true), then numbers, then text by ordinal.</summary>
        static int Compare(string a, string b)
        {
            if (bool.TryParse(a, out bool ba) && bool.TryParse(b, out bool bb)) return ba.CompareTo(bb);
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double da) &&
                double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double db)) return da.CompareTo(db);
            return string.CompareOrdinal(a, b);
        }
    }
}
