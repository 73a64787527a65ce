/*
 * Checks the Worlds and Levels screens and saved progress. ToWorlds boots to the title, marks the
 * intro as seen and presses Play, so Worlds opens directly. Its withSave callback runs after boot
 * and before Worlds is built, so save edits made there take effect when the screen builds. Obj,
 * Sprite and Text find objects by path suffix among all live scene objects, active or not, and
 * Woosh counts sound lines in the log. The last test stops the host and boots again on the same
 * data folder, to show the save reached disk.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Worlds and Levels screens and the save across a restart.</summary>
    public class ProgressTests
    {
        /// <summary>Boots to the title, marks the intro as seen (the Intro scene's part) and plays on to Worlds.</summary>
        static void ToWorlds(string data = null, System.Action withSave = null)
        {
            Play.ToTitle(data);
            SaveManager.Save(SaveManager.CurrentSlot, "IntroSeen", 1);
            withSave?.Invoke();
            Play.Do("click PlayButton", "wait 3");
            Assert.NotNull(Play.Find<WorldUIManager>());
        }

        /// <summary>The live object (active or not) whose path ends with this one.</summary>
        static GameObject Obj(string path)
        {
            // The leading "/" makes only whole trailing names match: "Score2/Unlocked" finds
            // ".../Score2/Unlocked" but not ".../XScore2/Unlocked". Destroyed objects are skipped,
            // and Last takes the final match in SceneObjects order.
            return Engine.SceneObjects.Last(go => !go.m_destroyed && ("/" + Path(go.transform)).EndsWith("/" + path));
        }

        /// <summary>
        /// Builds the path from the root down, for example "Root/LowerAnchor/Light-1".
        /// </summary>
        static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
        static string Sprite(string path) { return Obj(path).GetComponent<tk2dSprite>().SpriteName; }
        static string Text(string path) { return Obj(path).GetComponent<tk2dTextMesh>().text; }
        static int Woosh() { return Play.Log.Count(l => l == "[sound] woosh"); }

        [Fact]
        public void WorldsPageByKeysAndSwipesWithTheirLightsAndWoosh()
        {
            ToWorlds();
            Assert.Equal("pageLightOn", Sprite("LowerAnchor/Light-1"));
            Assert.Equal("TAP TO PLAY", Text("TapInfo"));

            Play.Do("RightArrow");
            Assert.Equal("pageLightOn", Sprite("LowerAnchor/Light-2"));
            Assert.Equal("pageLightOff", Sprite("LowerAnchor/Light-1"));
            Assert.Equal("EARN STARS TO UNLOCK!", Text("TapInfo"));
            // World 2 needs 36 stars, from the StarsNeeded table that Play.Start sets, shown
            // padded to three digits.
            Assert.Equal("x 036", Text("Score2/Locked/Required"));
            Play.Do("swipe left");
            Assert.Equal("pageLightOn", Sprite("LowerAnchor/Light-3"));
            Play.Do("swipe right", "LeftArrow");
            Assert.Equal("pageLightOn", Sprite("LowerAnchor/Light-1"));
            // Four page changes (Right, left swipe, right swipe, Left) play one woosh each.
            Assert.Equal(4, Woosh());
            Assert.Equal("PlayButton", FocusManager.GetFocusItem().name);

            Play.Do("click CloseButton", "wait 3");
            Assert.NotNull(Play.Find<TitleUIManager>());
        }

        [Fact]
        public void ThirtySixStarsOpenWorldTwoWhenWorldsIsEntered()
        {
            ToWorlds(null, () =>
            {
                PlayerSlot slot = SaveManager.PlayerSlots[SaveManager.CurrentSlot];
                // Swaps ":0:0:0:" for ":0:100:3:" in the first twelve level records, which the
                // test counts as twelve levels at three stars each: 12 × 3 = 36, exactly world 2's
                // need.
                slot.LevelStats = slot.LevelStats.Select((s, i) => i < 12 ? s.Replace(":0:0:0:", ":0:100:3:") : s).ToList();
            });

            // Entering Worlds writes the unlock to PlayerPrefs for slot 0.
            Assert.Equal(2, PlayerPrefs.GetInt("WorldsUnlocked-Slot-0", 0));
            Assert.True(Obj("Score2/Unlocked").activeSelf);
            Assert.False(Obj("Score3/Unlocked").activeSelf);
            Play.Do("RightArrow");
            Assert.Equal("PlayButton", FocusManager.GetFocusItem().name);
            Assert.Equal("TAP TO PLAY", Text("TapInfo"));
            Play.Do("RightArrow");
            // World 3 needs 108 stars; with 36 earned, 108 − 36 = 72 are still shown as required.
            Assert.Equal("x 072", Text("Score3/Locked/Required"));
            // A locked page leaves nothing focused.
            Assert.Null(FocusManager.GetFocusItem());
        }

        [Fact]
        public void PickAWorldThenALevel_TheNextLockedOneIsBought_OthersDoNothing_BackLeadsToWorlds()
        {
            ToWorlds();
            Play.Do("Return", "wait 3");
            MainController main = Play.Find<MainController>();
            Assert.Equal(1, main.worldIndex);
            Assert.Equal("WORLD 1", Text("Levels/Title"));

            Transform[] buttons = Obj("LevelAnchor").transform.Cast<Transform>().ToArray();
            // There is one button per level file in Resources/Levels/World 1.
            Assert.Equal(Resources.LoadAll("Levels/World 1").Length, buttons.Length);
            Transform first = buttons[0], second = buttons[1], third = buttons[2], ninth = buttons[8];
            Assert.Equal("Level_1_01", first.name);
            Assert.True(first.GetComponent<Collider>().enabled);
            Assert.Equal("lstar", Sprite("Level_1_01/Star1"));
            // Level 1 is open, level 2 shows its unlock marker, and level 3 has its collider off,
            // so it cannot be clicked.
            Assert.False(third.GetComponent<Collider>().enabled);
            Assert.True(second.Find("Unlock").gameObject.activeSelf);
            Assert.Equal(1536 - 400, ninth.localPosition.x);
            Assert.Equal("Level_1_01", FocusManager.GetFocusItem().name);

            Play.Do("swipe left");
            Assert.Equal("pageLightOn", Sprite("MainAnchor/Light-1"));
            Assert.Equal("pageLightOff", Sprite("MainAnchor/Light-0"));
            Play.Do("click Level_1_03", "wait 3");
            // Clicking a level that is not the next one to buy does nothing.
            Assert.DoesNotContain("[scene] Game (additive)", Play.Log);

            // The next locked level is bought for world 1's price, and the one after it is next.
            Play.Do("swipe right", "click Level_1_02");
            // The coins drop from the slot's 200 by world 1's price, and field 5 of level 2's full
            // record turns to "1". Level 3's collider switches on, and buying starts no game.
            Assert.Equal(200 - OverlayManager.LevelWorldCosts[0], SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin);
            Assert.Equal("1", SaveManager.FindFullLevelName("Level_1_02").Split(':')[5]);
            Assert.True(third.GetComponent<Collider>().enabled);
            Assert.DoesNotContain("[scene] Game (additive)", Play.Log);

            Play.Do("Escape", "wait 3");
            Assert.NotNull(Play.Find<WorldUIManager>());
            Play.Do("Return", "wait 3", "click Level_1_01", "wait 3");
            Assert.Equal("Level_1_01", main.levelName);
            Assert.Contains("[scene] Game (additive)", Play.Log);
        }

        [Fact]
        public void WorldFourShowsTheBossOnItsLastPage()
        {
            // With four worlds unlocked, three Rights reach world 4's page and Return opens it.
            ToWorlds(null, () => SaveManager.Save(SaveManager.CurrentSlot, "WorldsUnlocked", 4));
            Play.Do("RightArrow", "RightArrow", "RightArrow", "Return", "wait 3");
            Assert.Equal(4, Play.Find<MainController>().worldIndex);

            GameObject boss = Obj("LevelAnchor/Level_4_25");
            Assert.NotNull(boss.GetComponent<tk2dSpriteFromTexture>());
            // The boss button sits at the start of the fourth 1536-wide page (3 × 1536) and is
            // drawn black.
            Assert.Equal(new Vector3(1536 * 3, 0, -10), boss.transform.localPosition);
            Assert.Equal(Color.black, boss.GetComponent<tk2dSprite>().color);
            Assert.Equal("Boss_Icon_Off", Sprite("MainAnchor/BLight-3"));
            Play.Do("swipe left", "swipe left", "swipe left");
            // Three left swipes reach the last page, which lights the boss icon.
            Assert.Equal("Boss_Icon_On", Sprite("MainAnchor/BLight-3"));
        }

        [Fact]
        public void ProgressSurvivesARestartWithTheSameDataFolder()
        {
            string data = Play.NewDataFolder();
            Play.ToTitle(data);
            SaveManager.Save(SaveManager.CurrentSlot, "IntroSeen", 1);
            Play.Find<MainController>().levelName = "Level_1_01";
            SaveManager.SaveStats(3, 1250, 2);
            SaveManager.UnlockNextLevel();
            SaveManager.SaveCrud("crudApple_fill");
            // The true argument adds 75 to the stored coins, so the slot's 200 becomes the 275
            // checked after the restart.
            SaveManager.Save(SaveManager.CurrentSlot, "Coin", 75, true);
            SaveManager.Save(SaveManager.CurrentSlot, "AchievementCoin", 40);
            // Stops the host, so the next boot has to read all of this back from the data folder.
            GameHost.Stop();

            ToWorlds(data);
            // Play.Start cleared the log, so this line must come from the second boot.
            Assert.True(Play.Logged("createLoadGame"));
            PlayerSlot slot = SaveManager.PlayerSlots[SaveManager.CurrentSlot];
            Assert.Equal(275, slot.Coin);
            Assert.Equal(new[] { "crudApple_fill" }, slot.Crud);
            Assert.Equal(40, slot.AchieveCoin);
            Assert.Equal("1250", Text("Score1/Unlocked/Score"));

            Play.Do("Return", "wait 3");
            Assert.Equal(new[] { "lstar_fill", "lstar_fill", "lstar" },
                new[] { Sprite("Level_1_01/Star1"), Sprite("Level_1_01/Star2"), Sprite("Level_1_01/Star3") });
            // UnlockNextLevel opened level 2, so its button is clickable after the restart.
            Assert.True(Obj("LevelAnchor").transform.Cast<Transform>().ElementAt(1).GetComponent<Collider>().enabled);
        }
    }
}
