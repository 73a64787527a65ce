/*
 * Plays levels through the Play harness to the defeat, victory and crud overlays, and checks what
 * each does to coins, saved data, focus, the player and the leaderboards. Enter loads a level and
 * returns the overlays' anchor, and Until steps frame by frame until a named overlay appears under
 * it. The small getters read overlay texts, visibility, the focused item, the current slot's
 * coins, slot 0's PlayerPrefs and the score. Key names and button clicks passed to Play.Do move
 * the player through each level. Coin checks compare the in-memory slot with the saved value so
 * the two stay in step.
 */
using Facebook.Unity;
using Pribetor.CloudOnce;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The end of a level: the stink's defeat and its continue, the exit's victory, and a crud found.</summary>
    public class WinLoseTests
    {
        /// <summary>Enters the level on a new game (200 coins); the overlays' anchor.</summary>
        static Transform Enter(string level, System.Action withSave = null)
        {
            // withSave is handed on to EnterLevel; one test uses it to add an entry to the save's
            // level stats.
            Play.EnterLevel(level, withSave);
            return Play.Find<OverlayManager>().centerAnchor.transform;
        }

        /// <summary>Runs frame by frame until the overlay of that name shows (at most 30 s).</summary>
        static Transform Until(Transform overlays, string name)
        {
            // 1800 frames of 1/60 s make 30 s. The loop stops as soon as the overlay exists, and
            // the assertion after it fails if the overlay never showed.
            for (int i = 0; i < 1800 && overlays.Find(name) == null; i++) Play.Run(1 / 60f);
            Assert.NotNull(overlays.Find(name));
            return overlays.Find(name);
        }

        static string Text(Transform t, string path) { return t.Find(path).GetComponent<tk2dTextMesh>().text; }
        static bool Shown(Transform t, string path) { return t.Find(path).gameObject.activeSelf; }
        static string Focus { get { return FocusManager.GetFocusItem().name; } }
        static int Coins { get { return SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin; } }
        /// <summary>
        /// Keys are stored as the name plus "-Slot-0", so only slot 0 is read; a missing key gives
        /// the empty string.
        /// </summary>
        static string Saved(string key) { return PlayerPrefs.GetString(key + "-Slot-0", ""); }
        static int Score { get { return Play.Find<Scoring>().currentScore; } }

        [Fact]
        public void TheStinkKills_ContinueForCoinsResumesWithTheScoreReset_RestartReloads_MenuLeaves()
        {
            Transform overlays = Enter("Level_1_07");
            Play.Do("RightArrow");
            // One step right scores 10 on this level.
            Assert.Equal(10, Score);

            Transform defeat = Until(overlays, "Defeat");
            Play.Run(0.5f);
            Player phil = Player.instance;
            Assert.True(phil.gameOver && phil.playerHP == 0);
            Assert.Equal("1-7", Text(defeat, "Info"));
            // The continue countdown starts at 10.
            Assert.Equal("10", Text(defeat, "CountdownBG/Text"));
            Assert.Equal("DefeatRestart", Focus);

            // A continue costs 100 coins and carries on where the player fell, with the score back to 0.
            Play.Do("click DefeatContinue", "wait 1");
            Assert.Null(overlays.Find("Defeat"));
            // 200 coins minus the 100 for the continue leaves 100, both in the slot and in
            // PlayerPrefs.
            Assert.Equal(new[] { 100, 100 }, new[] { Coins, int.Parse(Saved("Coin")) });
            Assert.True(phil == Player.instance && !phil.gameOver && !phil.gamePaused && phil.GhostMode);
            // The player resumes on 50 HP in ghost mode.
            Assert.Equal(new[] { 0f, 50f }, new[] { Score, phil.playerHP });

            // The stink comes back: restart reloads the level, and the menu leaves for the level list.
            Until(overlays, "Defeat");
            Play.Do("click DefeatRestart", "wait 2");
            // phil compares equal to null once Unity has destroyed it, so restart has replaced the
            // player with a new instance.
            Assert.True(phil == null && Player.instance != null && !Player.instance.gameOver);
            Assert.Null(overlays.Find("Defeat"));
            Until(overlays, "Defeat");
            Play.Do("click DefeatMenu", "wait 3");
            // Leaving for the menu loads Levels additively, and no exception may be logged on the
            // way.
            Assert.Contains("[scene] Levels (additive)", Play.Log);
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void ContinueIsOfferedForTenSecondsOnly_AndNeverWithoutTheCoins()
        {
            Transform overlays = Enter("Level_1_07");
            Transform defeat = Until(overlays, "Defeat");
            // At 9.5 s continue is still clickable; by 10.5 s the countdown is hidden and continue
            // is disabled.
            Play.Do("wait 9.5");
            Assert.True(defeat.Find("DefeatContinue").GetComponent<tk2dUIItem>().Clickable);
            Play.Do("wait 1");
            Assert.False(Shown(defeat, "CountdownBG"));
            Assert.False(defeat.Find("DefeatContinue").GetComponent<tk2dUIItem>().Clickable);
            Assert.Equal("DefeatRestart", Focus);
            // Return presses the focused restart. No continue was bought, so the coins stay at
            // 200.
            Play.Do("Return", "wait 2");
            Assert.Null(overlays.Find("Defeat"));
            Assert.Equal(200, Coins);

            // 99 coins is one short of a continue's 100, so the button is never clickable. A click
            // on it changes nothing, and the defeat overlay stays up.
            SaveManager.Save(SaveManager.CurrentSlot, "Coin", 99);
            defeat = Until(overlays, "Defeat");
            Play.Run(0.5f);
            Assert.False(defeat.Find("DefeatContinue").GetComponent<tk2dUIItem>().Clickable);
            Assert.Equal("DefeatRestart", Focus);
            Play.Do("click DefeatContinue");
            Assert.Equal(99, Coins);
            Assert.NotNull(overlays.Find("Defeat"));
        }

        [Fact]
        public void TheExitWinsThreeStars_BanksTheCoins_SavesTheStats_UnlocksTheNext_SubmitsThreeBoards_APoorerWinKeepsTheBest()
        {
            // The save also holds a level whose name begins with this one's (as Level_1_10 with Level_1_1).
            Transform overlays = Enter("Level_1_06", () =>
            {
                PlayerSlot slot = SaveManager.PlayerSlots[SaveManager.CurrentSlot];
                // The extra entry uses the same colon-separated layout as the stats below.
                slot.LevelStats = new System.Collections.Generic.List<string>(slot.LevelStats) { "1:Level_1_060:0:0:0:0" };
            });
            // Up leads straight to the exit on this level.
            Play.Do("UpArrow", "wait 3");

            Transform victory = overlays.Find("Victory");
            Assert.Equal(new[] { "1-6", "320", "^cCD2FBEST ^cFFFF320" },
                new[] { Text(victory, "Info"), Text(victory, "Score"), Text(victory, "BestScore") });
            Assert.True(Shown(victory, "Highscore"));
            for (int i = 1; i <= 3; i++)
            {
                Assert.Equal(Vector3.one, victory.Find("Star" + i + "/Fill").localScale);
                Assert.Equal("staron", victory.Find("BestStar" + i).GetComponent<tk2dSprite>().GetCurrentSpriteDef().name);
                Assert.True(Shown(victory, "Pillbug" + i));
            }
            // The win banks 2 coins: 200 becomes 202.
            Assert.Equal(new[] { 202, 202 }, new[] { Coins, int.Parse(Saved("Coin")) });
            Assert.Contains("1:Level_1_06:3:320:3:", Saved("LevelStats"));
            // Winning also adds the next level, Level_1_07, with its last field set to 1.
            Assert.Contains("1:Level_1_07:0:0:0:1", Saved("LevelStats"));
            // The lookalike entry is untouched, so this level's stats are matched by full name,
            // not by prefix.
            Assert.Contains("1:Level_1_060:0:0:0:0", Saved("LevelStats"));
            Assert.Equal(new long[] { 320 }, Leaderboards.lb1_6.Scores);
            Assert.Equal(new long[] { 320 }, Leaderboards.lb1.Scores);
            // One win submits the same score to the level's board, the world's board and the total
            // board.
            Assert.Equal(new long[] { 320 }, Leaderboards.lbtotalscores.Scores);

            // Restart replays; a poorer win round by the right (no pillbug, one star) keeps the best.
            Play.Do("click VictoryRestart", "wait 2", "RightArrow", "UpArrow", "LeftArrow", "wait 3");
            victory = overlays.Find("Victory");
            Assert.Equal(new[] { "0", "^cCD2FBEST ^cFFFF320" }, new[] { Text(victory, "Score"), Text(victory, "BestScore") });
            Assert.False(Shown(victory, "Highscore") || Shown(victory, "Pillbug1"));
            // A zero scale means the second star's fill is empty.
            Assert.Equal(Vector3.zero, victory.Find("Star2/Fill").localScale);
            Assert.Contains("1:Level_1_06:3:320:3:", Saved("LevelStats"));
            // The poorer run submits the best score, 320, again rather than its own 0.
            Assert.Equal(new long[] { 320, 320 }, Leaderboards.lb1_6.Scores);

            // Next (focused) goes straight on to the next level.
            Assert.Equal("VictoryNext", Focus);
            Play.Do("Return", "wait 3");
            // Next loads the following level in the list.
            Assert.Equal("Level_1_07", Play.Find<MainController>().levelName);
            Assert.Null(overlays.Find("Victory"));
            Assert.True(Player.instance != null && !Player.instance.gameOver);
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void ACrudFoundPaysFifty_TheShareAHundredOnlyWhenFacebookSaysSuccess()
        {
            Transform overlays = Enter("Level_1_02");
            Play.Do("UpArrow", "RightArrow", "LeftArrow", "DownArrow", "RightArrow", "UpArrow", "wait 3");

            Transform crud = overlays.Find("Crud");
            Assert.Null(overlays.Find("Victory"));
            Assert.Equal(new[] { "APPLE CORE", "+50" }, new[] { Text(crud, "Title"), Text(crud, "Earned") });
            // Finding the crud pays 50: 200 becomes 250.
            Assert.Equal(250, Coins);

            // A cancelled log-in, a failed share and a cancelled share pay nothing and leave the button.
            Play.Do("click ShareButton");
            FB.LoginAnswer = FB.Answer.Success;
            FB.ShareAnswer = FB.Answer.Error;
            Play.Do("click ShareButton");
            FB.ShareAnswer = FB.Answer.Cancelled;
            Play.Do("click ShareButton");
            Assert.Equal(250, Coins);
            Assert.True(Shown(crud, "ShareButton") && !Shown(crud, "Shared"));
            // The cancelled log-in and the cancelled share each log one cancel.
            Assert.Equal(2, Play.Log.FindAll(l => l == "FacebookCanceled").Count);
            Assert.Contains("FacebookFailed", Play.Log);

            FB.ShareAnswer = FB.Answer.Success;
            Play.Do("click ShareButton");
            // A successful share pays 100: 250 becomes 350, both in the slot and in PlayerPrefs.
            Assert.Equal(new[] { 350, 350 }, new[] { Coins, int.Parse(Saved("Coin")) });
            Assert.True(Shown(crud, "Shared") && !Shown(crud, "ShareButton"));

            // Close shows the victory, with the crud's badge; the crud is saved.
            Play.Do("click CloseCrud", "wait 2");
            Assert.True(Shown(overlays.Find("Victory"), "Crud"));
            // The crud is saved under the name of its filled sprite.
            Assert.Contains("crudApple_fill", Saved("Crud"));

            // A share with the link alone, leaving the picture out, still gets its answer.
            bool answered = false;
            CuriousFacebook.OnFacebookFeedSuccessCallback = () => answered = true;
            // FacebookFeed is called with only a link and a caption. The one-second run lets its
            // answer arrive and fire the success callback.
            CuriousFacebook.instance.FacebookFeed("http://www.game-studio.example/ptp", "Found it");
            Play.Run(1);
            Assert.True(answered);
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }
    }
}
