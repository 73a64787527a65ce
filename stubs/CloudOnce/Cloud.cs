// Stand-in for CloudOnce's Cloud entry points. The game uses Pribetor.CloudOnce.Cloud both as a namespace
// (TitleUIManager: using Pribetor.CloudOnce.Cloud; Cloud.Provider...) and as a path
// (PlayerSlot: Pribetor.CloudOnce.Cloud.Provider.Storage.Save()), so it is a namespace holding the static
// classes Cloud and Provider.
using System;
using Pribetor.CloudOnce.Internal;
using Pribetor.CloudOnce.Internal.Providers;
using UnityEngine;

namespace Pribetor.CloudOnce.Cloud
{
    /// <summary>The sign-in service behind the cloud (here: Google Play Games, answering as a signed-out guest).</summary>
    public interface ICloudProvider
    {
        bool IsSignedIn { get; }

        /// <summary>Starts the service: sign-in, then (if asked) a cloud load. Raises Cloud.OnInitializeComplete.</summary>
        void Initialize(bool activateCloudSave = true, bool autoSignIn = true, bool autoCloudLoad = true);
    }

    /// <summary>The store of cloud prefs on this device and in the cloud.</summary>
    public interface ICloudStorageProvider
    {
        /// <summary>Writes the changed cloud prefs to this device (PlayerPrefs); uploads only when signed in.</summary>
        void Save();

        /// <summary>
        /// Fetches the cloud data and merges it. Signed out there is none: nothing changes and
        /// Cloud.OnCloudLoadComplete(false) is raised.
        /// </summary>
        void Load();

        /// <summary>
        /// Merges cloud data into the local values by each value's PersistenceType (Highest keeps the higher,
        /// Lowest the lower, Latest the newer; a currency adds this device's change since its last merge to the
        /// cloud balance), saves, raises Cloud.OnNewCloudValues with the changed keys (if any) and returns them.
        /// One line per value: key TAB Latest|Highest|Lowest|Currency TAB time saved (ISO 8601, UTC) TAB value.
        /// </summary>
        string[] Merge(string cloudData);
    }

    public static class Cloud
    {
        public static ICloudProvider Provider { get { return GooglePlayGamesCloudProvider.Instance; } }

        // The three events, and Storage.Load / Merge, are not called by src: they serve the game's CloudOnceManager.

        /// <summary>Raised when Initialize has finished (signed in or not).</summary>
        public static event Action OnInitializeComplete;
        /// <summary>Raised when a cloud load has finished; the argument says whether cloud data was loaded.</summary>
        public static event Action<bool> OnCloudLoadComplete;
        /// <summary>Raised when merged cloud data changed local values; the argument holds their keys.</summary>
        public static event Action<string[]> OnNewCloudValues;

        internal static void RaiseInitializeComplete() { OnInitializeComplete?.Invoke(); }
        internal static void RaiseCloudLoadComplete(bool success) { OnCloudLoadComplete?.Invoke(success); }
        internal static void RaiseNewCloudValues(string[] keys) { OnNewCloudValues?.Invoke(keys); }
    }

    public static class Provider
    {
        public static ICloudStorageProvider Storage { get; } = new LocalCloudStorage();
    }

    internal sealed class LocalCloudStorage : ICloudStorageProvider
    {
        public void Save()
        {
            int written = CloudStore.Save();
            if (written > 0)
                Engine.Log("[cloudonce] saved " + written + " changed value(s) on this device" +
                    (Cloud.Provider.IsSignedIn ? "" : " (signed out: nothing sent to the cloud)"));
        }

        public void Load()
        {
            if (!Cloud.Provider.IsSignedIn)
            {
                Engine.Log("[cloudonce] cloud load: signed out, no cloud data");
                Cloud.RaiseCloudLoadComplete(false);
                return;
            }
            Cloud.RaiseCloudLoadComplete(true);
        }

        public string[] Merge(string cloudData)
        {
            string[] changed = CloudStore.Merge(cloudData);
            Engine.Log("[cloudonce] merged cloud data: " + (changed.Length == 0 ? "no change" : string.Join(", ", changed)));
            if (changed.Length > 0) Cloud.RaiseNewCloudValues(changed);
            return changed;
        }
    }
}
