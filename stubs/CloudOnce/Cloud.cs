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

    /// <summary>The store of cloud prefs on this device.</summary>
    public interface ICloudStorageProvider
    {
        /// <summary>Writes the changed cloud prefs to this device (PlayerPrefs); uploads only when signed in.</summary>
        void Save();
    }

    public static class Cloud
    {
        public static ICloudProvider Provider { get { return GooglePlayGamesCloudProvider.Instance; } }

        // The three events are not called by src: they serve the game's CloudOnceManager.

        /// <summary>Raised when Initialize has finished (signed in or not).</summary>
        public static event Action OnInitializeComplete;
        /// <summary>Raised when a cloud load has finished; the argument says whether cloud data was loaded.</summary>
        public static event Action<bool> OnCloudLoadComplete;
        /// <summary>Raised when cloud data changed local values (never, for a guest who is not signed in).</summary>
        public static event Action<string[]> OnNewCloudValues;

        internal static void RaiseInitializeComplete() { OnInitializeComplete?.Invoke(); }
        internal static void RaiseCloudLoadComplete(bool success) { OnCloudLoadComplete?.Invoke(success); }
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
                Engine.Log("[cloudonce] saved " + written + " changed value(s) on this device (signed out: nothing sent to the cloud)");
        }
    }
}
