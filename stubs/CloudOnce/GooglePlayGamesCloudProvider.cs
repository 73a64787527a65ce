// Stand-in for CloudOnce's Google Play Games provider: a sign-in service with no service behind it. It answers as
// a guest who is not signed in; Initialize and SignOut print what they were asked.
using Pribetor.CloudOnce.Cloud;
using UnityEngine;
using CloudEvents = Pribetor.CloudOnce.Cloud.Cloud;

namespace Pribetor.CloudOnce.Internal.Providers
{
    public sealed class GooglePlayGamesCloudProvider : ICloudProvider
    {
        static GooglePlayGamesCloudProvider()
        {
            Engine.ResetHooks += () => { IsGuestUserDefault = true; Instance.initialized = false; };
        }

        public static GooglePlayGamesCloudProvider Instance { get; } = new GooglePlayGamesCloudProvider();

        /// <summary>Whether a start without a user's request stays a guest (no sign-in prompt).</summary>
        public static bool IsGuestUserDefault { get; set; } = true;

        bool initialized;

        GooglePlayGamesCloudProvider() { }

        public bool IsSignedIn { get { return false; } }

        public void Initialize(bool activateCloudSave = true, bool autoSignIn = true, bool autoCloudLoad = true)
        {
            Engine.Log("[cloudonce] Initialize(activateCloudSave: " + activateCloudSave + ", autoSignIn: " + autoSignIn +
                ", autoCloudLoad: " + autoCloudLoad + ", guest by default: " + IsGuestUserDefault +
                "): no Google Play Games here, staying signed out");
            if (initialized) return;
            initialized = true;
            CloudEvents.RaiseInitializeComplete();
            if (!activateCloudSave || !autoCloudLoad) return;
            Engine.Log("[cloudonce] cloud load: signed out, no cloud data");
            CloudEvents.RaiseCloudLoadComplete(false);
        }

        public void SignOut()
        {
            Engine.Log("[cloudonce] SignOut: not signed in");
        }
    }
}
