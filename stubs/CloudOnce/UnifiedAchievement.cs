// Stand-in for CloudOnce's UnifiedAchievement: no achievement service; reported progress is recorded in memory
// (until Engine.Reset) and printed when it rises.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Pribetor.CloudOnce.Internal
{
    public sealed class UnifiedAchievement
    {
        static readonly List<UnifiedAchievement> all = new List<UnifiedAchievement>();

        static UnifiedAchievement()
        {
            Engine.ResetHooks += () => { foreach (UnifiedAchievement a in all) { a.Progress = 0; a.Reported = false; } };
        }

        /// <summary>Never throws, like UnifiedLeaderboard's.</summary>
        public UnifiedAchievement(string name, string id)
        {
            Name = name ?? "";
            Id = id ?? "";
            all.Add(this);
        }

        // Every member below is for the game's CloudOnceManager (ReportAchievement, ShowAchievementsOverlay)
        // and the tests; src calls none of them directly.

        /// <summary>The achievement's own name (e.g. "coins1").</summary>
        public string Name { get; }
        /// <summary>The platform id (e.g. "ACHIEVEMENT_ID_COINS1").</summary>
        public string Id { get; }

        /// <summary>Every achievement made so far, in the order made (for listing them).</summary>
        public static IReadOnlyList<UnifiedAchievement> All { get { return all; } }

        /// <summary>The highest progress reported, in percent (0 to 100); progress never goes back.</summary>
        public double Progress { get; private set; }
        /// <summary>Whether any progress has been reported.</summary>
        public bool Reported { get; private set; }
        public bool IsUnlocked { get { return Progress >= 100; } }

        /// <summary>
        /// Reports progress in percent; values past 100 count as 100 (unlocked), below 0 or NaN as 0. Prints only
        /// when the recorded progress rises.
        /// </summary>
        public void ReportProgress(double percent)
        {
            double p = double.IsNaN(percent) ? 0 : Math.Max(0, Math.Min(100, percent));
            Reported = true;
            if (p <= Progress) return;
            Progress = p;
            Engine.Log("[cloudonce] achievement " + Name + ": " +
                (IsUnlocked ? "unlocked" : p.ToString("0.#", CultureInfo.InvariantCulture) + "%") + " (recorded on this device)");
        }

        /// <summary>"coins1: 50%", "coins1: unlocked" or "coins1: not reported".</summary>
        public override string ToString()
        {
            if (!Reported) return Name + ": not reported";
            return Name + ": " + (IsUnlocked ? "unlocked" : Progress.ToString("0.#", CultureInfo.InvariantCulture) + "%");
        }
    }
}
