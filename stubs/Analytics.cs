// Stand-in for the game's Google Universal Analytics plug-in, reached as Analytics.gua: hits are printed
// ("[analytics] ..."), nothing is sent.
using UnityEngine;

public static class Analytics
{
    public static readonly GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}

/// <summary>A Google Universal Analytics client that prints its hits.</summary>
public sealed class GoogleUniversalAnalytics
{
    internal GoogleUniversalAnalytics() { }

    public void sendAppScreenHit(string screenName)
    {
        Engine.Log("[analytics] screen " + screenName);
    }

    public void sendEventHit(string eventCategory, string eventAction, string eventLabel)
    {
        Engine.Log("[analytics] event " + eventCategory + " / " + eventAction + " / " + eventLabel);
    }
}
