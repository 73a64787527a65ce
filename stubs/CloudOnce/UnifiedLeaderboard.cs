// Stand-in for CloudOnce's UnifiedLeaderboard: no leaderboard service; submitted scores are recorded in memory
// (until Engine.Reset) and printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pribetor.CloudOnce.Internal
{
    public sealed class UnifiedLeaderboard
    {
        static readonly List<UnifiedLeaderboard> all = new List<UnifiedLeaderboard>();

        static UnifiedLeaderboard() { Engine.ResetHooks += () => { foreach (UnifiedLeaderboard b in all) b.scores.Clear(); }; }

        readonly List<long> scores = new List<long>();

        /// <summary>Never throws: Leaderboards builds all boards in one type initializer.</summary>
        public UnifiedLeaderboard(string name, string id)
        {
            Name = name ?? "";
            Id = id ?? "";
            all.Add(this);
        }

        // Name, Id, All, Scores, SubmitScore and ToString are not called by src: they serve the game's
        // CloudOnceManager (SubmitScore, ShowLeaderboardsOverlay) and the tests.

        /// <summary>The board's own name (e.g. "lb1_3").</summary>
        public string Name { get; }
        /// <summary>The platform id (e.g. "LEADERBOARD_ID_LB1_3").</summary>
        public string Id { get; }

        /// <summary>Every board made so far, in the order made (for listing them).</summary>
        public static IReadOnlyList<UnifiedLeaderboard> All { get { return all; } }

        /// <summary>The scores submitted to this board, in order.</summary>
        public IReadOnlyList<long> Scores { get { return scores; } }

        public void SubmitScore(long score)
        {
            scores.Add(score);
            Engine.Log("[cloudonce] leaderboard " + Name + ": score " + score + " recorded on this device");
        }

        /// <summary>"lb1_3: best 1200 of 3 score(s)", or "lb1_3: no scores".</summary>
        public override string ToString()
        {
            return scores.Count == 0 ? Name + ": no scores" : Name + ": best " + scores.Max() + " of " + scores.Count + " score(s)";
        }
    }
}
