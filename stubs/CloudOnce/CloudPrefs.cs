// Stand-in for CloudOnce's cloud prefs (CloudString, CloudInt, CloudBool, CloudCurrencyInt): each value lives in
// the shared local cloud store under its key (kept in PlayerPrefs on Storage.Save). The PersistenceType says how a
// value would meet a cloud copy; a guest who never signs in has none, so locally the value set is the value read.
using System.Globalization;
using Pribetor.CloudOnce.Internal;

namespace Pribetor.CloudOnce.CloudPrefs
{
    /// <summary>How a value is resolved when local and cloud data disagree: the newer or the higher wins.</summary>
    public enum PersistenceType { Latest, Highest }

    /// <summary>A text value kept in the cloud store. Instances with the same key share one value.</summary>
    public sealed class CloudString
    {
        readonly string key, defaultValue;

        public CloudString(string key, PersistenceType persistenceType, string defaultValue = "")
        {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        public string Value
        {
            get { return CloudStore.Get(key) ?? defaultValue; }
            set { CloudStore.Set(key, value ?? ""); }
        }
    }

    /// <summary>An int kept in the cloud store. Instances with the same key share one value.</summary>
    public sealed class CloudInt
    {
        readonly string key;
        readonly int defaultValue;

        public CloudInt(string key, PersistenceType persistenceType, int defaultValue = 0)
        {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        public int Value
        {
            get { return Number(key, defaultValue); }
            set { CloudStore.Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        }

        internal static int Number(string key, int defaultValue)
        {
            string s = CloudStore.Get(key);
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        }
    }

    /// <summary>A bool kept in the cloud store.</summary>
    public sealed class CloudBool
    {
        readonly string key;
        readonly bool defaultValue;

        public CloudBool(string key, bool defaultValue, PersistenceType persistenceType)
        {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        public bool Value
        {
            get { return bool.TryParse(CloudStore.Get(key), out bool v) ? v : defaultValue; }
            set { CloudStore.Set(key, value ? "True" : "False"); }
        }
    }

    /// <summary>A currency balance; unless negatives are allowed it never goes below zero.</summary>
    public sealed class CloudCurrencyInt
    {
        readonly string key;
        readonly bool allowNegative;
        readonly int defaultValue;

        public CloudCurrencyInt(string key, bool allowNegative, int defaultValue)
        {
            this.key = key;
            this.allowNegative = allowNegative;
            this.defaultValue = defaultValue;
        }

        public int Value
        {
            get { return CloudInt.Number(key, defaultValue); }
            set { CloudStore.Set(key, (!allowNegative && value < 0 ? 0 : value).ToString(CultureInfo.InvariantCulture)); }
        }
    }
}
