// Stand-in for CloudOnce's cloud prefs (CloudString, CloudInt, CloudBool, CloudCurrencyInt): each value lives in
// the shared local cloud store under its key (kept in PlayerPrefs on Storage.Save) with its PersistenceType rule.
using System.Globalization;
using Pribetor.CloudOnce.Internal;

namespace Pribetor.CloudOnce.CloudPrefs
{
    /// <summary>How a value is resolved when local and cloud data disagree.</summary>
    public enum PersistenceType
    {
        /// <summary>The value written last (by time) wins.</summary>
        Latest,
        /// <summary>The higher value wins (numbers by value, false &lt; true, text by ordinal order).</summary>
        Highest,
        /// <summary>The lower value wins.</summary>
        Lowest,
    }

    /// <summary>A text value kept in the cloud store. Instances with the same key share one value.</summary>
    public sealed class CloudString
    {
        readonly string key;
        readonly string defaultValue;
        readonly MergeRule rule;

        public CloudString(string key, PersistenceType persistenceType, string defaultValue = "")
        {
            this.key = key ?? "";
            this.defaultValue = defaultValue;
            rule = CloudStore.RuleOf(persistenceType);
            CloudStore.Register(this.key, rule, false);
        }

        public string Value
        {
            get { return CloudStore.Get(key) ?? defaultValue; }
            set { CloudStore.Set(key, rule, value ?? "", null); }
        }
    }

    /// <summary>An int kept in the cloud store. Instances with the same key share one value.</summary>
    public sealed class CloudInt
    {
        readonly string key;
        readonly int defaultValue;
        readonly MergeRule rule;

        public CloudInt(string key, PersistenceType persistenceType, int defaultValue = 0)
        {
            this.key = key ?? "";
            this.defaultValue = defaultValue;
            rule = CloudStore.RuleOf(persistenceType);
            CloudStore.Register(this.key, rule, false);
        }

        public int Value
        {
            get
            {
                string s = CloudStore.Get(key);
                return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
            }
            set { CloudStore.Set(key, rule, value.ToString(CultureInfo.InvariantCulture), null); }
        }
    }

    /// <summary>A bool kept in the cloud store; under Highest, true wins a merge.</summary>
    public sealed class CloudBool
    {
        readonly string key;
        readonly bool defaultValue;
        readonly MergeRule rule;

        public CloudBool(string key, bool defaultValue, PersistenceType persistenceType)
        {
            this.key = key ?? "";
            this.defaultValue = defaultValue;
            rule = CloudStore.RuleOf(persistenceType);
            CloudStore.Register(this.key, rule, false);
        }

        public bool Value
        {
            get
            {
                string s = CloudStore.Get(key);
                return s != null && bool.TryParse(s, out bool v) ? v : defaultValue;
            }
            set { CloudStore.Set(key, rule, value ? "True" : "False", null); }
        }
    }

    /// <summary>
    /// A currency balance. A merge adds this device's change since its last merge to the cloud balance, rather
    /// than picking one side. Unless negatives are allowed, the balance never goes below zero.
    /// </summary>
    public sealed class CloudCurrencyInt
    {
        readonly string key;
        readonly bool allowNegative;
        readonly int defaultValue;

        public CloudCurrencyInt(string key, bool allowNegative, int defaultValue)
        {
            this.key = key ?? "";
            this.allowNegative = allowNegative;
            this.defaultValue = defaultValue;
            CloudStore.Register(this.key, MergeRule.Currency, allowNegative);
        }

        public int Value
        {
            get
            {
                string s = CloudStore.Get(key);
                return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
            }
            set
            {
                if (!allowNegative && value < 0) value = 0;
                // A balance never stored before counts its change from the default.
                CloudStore.Set(key, MergeRule.Currency, value.ToString(CultureInfo.InvariantCulture),
                    defaultValue.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
