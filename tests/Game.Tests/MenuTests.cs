/*
 * Drives the title screen and the scenes it leads to as a player would. Each test boots a fresh
 * game with Play.ToTitle or Play.Start and sends typed commands (keys, clicks, swipes, gui labels,
 * waits) through Play.Do. It then checks focus, object positions, save slots, sound flags and the
 * log lines Play collects. Focus and Item read the scene as it stands after the last command. The
 * tests run one after another in the same process and rely on Play.Start resetting shared statics
 * and clearing the log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The title, its options and the screens it leads to, driven as a player would.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Null when nothing holds focus, as after the options close, so reading .name on it then
        /// would throw.
        /// </summary>
        static tk2dUIItem Focus { get { return FocusManager.GetFocusItem(); } }
        /// <summary>
        /// Throws when the object is absent, because Play.Named returns null then; where absence is
        /// expected, the tests call Play.Named directly.
        /// </summary>
        static Transform Item(string name) { return Play.Named(name).transform; }

        [Fact]
        public void KeysOpenAndCloseTheOptionsFindAnItemAfterwardsAndBackQuits()
        {
            Play.ToTitle();
            // From the title, Down then Left puts focus on the menu button, which the next Return
            // opens.
            Play.Do("DownArrow", "LeftArrow");
            Assert.Equal("MenuButton", Focus.name);

            Play.Do("Return");
            // Open, the options sit at y 500 and 1700. After Back, the credits button is at y 200
            // again, so position shows which state the panel is in.
            Assert.Equal(new Vector3(200, 500, 1), Item("CreditsButton").localPosition);
            Assert.Equal(new Vector3(200, 1700, 1), Item("SignInOutButton").localPosition);
            Play.Do("UpArrow");
            Assert.Equal("CreditsButton", Focus.name);

            // Back closes the options; the focused option leaves the focus list with them.
            Play.Do("Escape");
            Assert.Equal(new Vector3(200, 200, 1), Item("CreditsButton").localPosition);
            Assert.False(Item("CreditsButton").GetComponent<tk2dUIItem>().enabled);
            Assert.Null(Focus);
            // Focus is null at this point, so Down has to choose a fresh item, and it lands on the
            // play button.
            Play.Do("DownArrow");
            Assert.Equal("PlayButton", Focus.name);

            Assert.False(Engine.QuitRequested);
            // With the options closed, Back at the title asks the engine to quit, which shows in
            // QuitRequested.
            Play.Do("Escape");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void DebugStartMenuTogglesEachSettingThenContinueBootsToADebugTitle()
        {
            // The debug start menu comes up before the title, so no MainController exists while
            // its settings are changed.
            Play.Start(debugStart: true);
            Play.Run(2);
            // Each gui command presses the button with that label. Each Disable/Enable pair proves
            // both labels are drawn, and the net result is debug on, online on, greed (UnlockAll)
            // on, music muted and sfx on.
            Play.Do("gui Disable Debug", "gui Enable Debug", "gui Disable Online Levels", "gui Enable Online Levels",
                "gui Enable Greed", "gui Disable Music", "gui Disable SFX", "gui Enable SFX");
            Assert.True(SaveManager.DebugBuild && SaveManager.OnlineEnabled && SaveManager.UnlockAll);
            Assert.True(SoundManager.musicMuted);
            Assert.False(SoundManager.sfxMuted);
            Assert.Contains("Greed Is Good: Yes", GUI.Drawn);
            Assert.Null(Play.Find<MainController>());

            Play.WithoutLevelServer(() => Play.Do("gui Continue", "wait 10"));   // the online list stays empty
            Assert.True(SaveManager.reachedTitleScreen);
            // With these settings, slot 0 starts with 999999 coins and 32 crud entries, and the
            // title adds the Editor button, a quality label and an FPS readout.
            Assert.Equal(999999, SaveManager.PlayerSlots[0].Coin);
            Assert.Equal(32, SaveManager.PlayerSlots[0].Crud.Count);
            Assert.Contains("Editor", GUI.Drawn);
            Assert.Contains("Quality - 1", GUI.Drawn);
            Assert.EndsWith(" FPS", Play.Named("FPS").GetComponent<tk2dTextMesh>().text);

            Play.Do("click EditorButton", "wait 4");
            Assert.Equal("Editor", MainController.loadedScene);
        }

        [Fact]
        public void PlayShowsTheIntroOnceThenGoesStraightToTheWorlds()
        {
            // A new data folder holds an empty save, so IntroSeen is unset and the first Play goes
            // through Intro.
            string data = Play.NewDataFolder();
            Play.ToTitle(data);
            Play.Do("click PlayButton", "wait 4");
            Assert.Equal("Intro", MainController.loadedScene);
            Assert.Equal("SkipButton", Focus.name);
            // Back on the intro leaves for Worlds and stores IntroSeen as 1.
            Play.Do("Escape", "wait 4");
            Assert.Equal("Worlds", MainController.loadedScene);
            Assert.Equal(1, SaveManager.PlayerSlots[0].IntroSeen);

            // Booting again on the same folder reads that save back. Play.Start also clears the
            // log, so the missing Intro line refers to this second run only.
            Play.ToTitle(data);
            Play.Do("click PlayButton", "wait 4");
            Assert.Equal("Worlds", MainController.loadedScene);
            Assert.False(Play.Logged("[scene] Intro"));
        }

        [Fact]
        public void AchievementsLeaderboardsAndSignInReachCloudOnce()
        {
            Play.ToTitle();
            // The score goes in before the leaderboard opens, so the leaderboard's log line can
            // report it as the best.
            CloudOnceManager.SubmitScore(4321, "lbtotalscores");
            Play.Do("click MenuButton", "click AchievementButton");
            Assert.True(Play.Logged("Achievements:"));
            // The crud button is disabled after this click, so each later step reopens the menu
            // before pressing its button.
            Assert.False(Item("CrudButton").GetComponent<tk2dUIItem>().enabled);

            Play.Do("click MenuButton", "click LeaderboardButton");
            Assert.True(Play.Logged("lbtotalscores: best 4321"));

            Play.Do("click MenuButton", "click SignInOutButton");
            Assert.True(Play.Logged("guest by default: False"));
            Assert.Equal("SignInButton", Item("SignInOutButton").Find("UpState").GetComponent<tk2dSprite>().SpriteName);
            Assert.Equal("SignInButton_Pressed", Item("SignInOutButton").Find("DownState").GetComponent<tk2dSprite>().SpriteName);
        }

        [Fact]
        public void TitleButtonsLoadTheirScenesAndCheatsMakeACheatGame()
        {
            Play.ToTitle();
            Assert.Null(Play.Named("EditorButton"));   // hidden: not a debug build
            Assert.Null(Play.Named("CheatButton"));    // hidden: cheats not allowed
            Play.Do("click OutroButton", "wait 4");
            Assert.Equal("Outro", MainController.loadedScene);

            Play.Start(cheats: true);
            Play.Run(12);
            Play.Do("click CheatButton", "wait 4");
            Assert.Equal("Cheats", MainController.loadedScene);
            // From world 1, level 1, two WorldUp presses and one LevelUp give world 3, level 2.
            // Starting the cheat game returns to the title with three worlds unlocked.
            Play.Do("click WorldUp", "click WorldUp", "click LevelUp", "click StartButton", "wait 5");
            Assert.True(Play.Logged("Cheat game: World 3, Level 2"));
            Assert.Equal("Title", MainController.loadedScene);
            Assert.Equal(3, SaveManager.PlayerSlots[0].WorldsUnlocked);
        }

        [Fact]
        public void CreditsScrollByThemselvesShowTheLicenceAndReturnToTheTitle()
        {
            Play.ToTitle();
            Play.Do("click MenuButton", "click CreditsButton", "wait 4");
            Assert.Equal("Credits", MainController.loadedScene);
            tk2dUIScrollableArea scroller = Play.Find<tk2dUIScrollableArea>();
            float before = scroller.Value;
            // Value is the scroll fraction from 0 to 1. After four seconds it has moved on by
            // itself but has not reached the end.
            Play.Run(4);
            Assert.True(scroller.Value > before && scroller.Value < 1f);

            // The licence button logs the link it opens and moves focus to the close button, which
            // Return then presses.
            Play.Do("click EULABtn");
            Assert.True(Play.Logged("[OpenURL] http://publisher.example/game/license-agreement/"));
            Assert.Equal("CloseButton", Focus.name);
            Play.Do("Return", "wait 4");
            Assert.Equal("Title", MainController.loadedScene);
        }

        [Fact]
        public void CrudShowsOwnedEntriesOpensTheirInfoAndGivesInputBack()
        {
            Play.ToTitle();
            // Saving this entry before the screen opens makes it the only one owned. Owned entries
            // draw at full alpha and the others at half.
            SaveManager.SaveCrud("crudBooger_fill");
            Play.Do("click MenuButton", "click CrudButton", "wait 4");
            Assert.Equal("Crud", MainController.loadedScene);
            Assert.Equal(1f, Item("crudBooger_fill").GetComponent<tk2dSprite>().color.a);
            Assert.Equal(0.5f, Item("crudApple_fill").GetComponent<tk2dSprite>().color.a);
            Assert.Equal(3, Play.Find<CrudUIManager>().mainAnchor.transform.childCount);

            // Clicking an entry that is not owned opens nothing. Right then Return opens the owned
            // entry's card with its title and level, and focuses the card's close button.
            Play.Do("click crudApple_fill");
            Assert.Null(Play.Named("CrudInfo"));
            Play.Do("RightArrow", "Return");
            Transform info = Item("CrudInfo");
            Assert.Equal("BOOGER", info.Find("Title").GetComponent<tk2dTextMesh>().text);
            Assert.Equal("1-05", info.Find("Level").GetComponent<tk2dTextMesh>().text);
            Assert.Equal("CloseCrudInfo", Focus.name);

            Play.Do("Escape", "Return", "wait 4");
            Assert.Equal("Crud", MainController.loadedScene);
            Assert.Null(Play.Named("CrudInfo"));
            // Once the card closes, focus goes back to the entry that opened it.
            Assert.Equal("crudBooger_fill", Focus.name);

            Play.Do("swipe left", "wait 2");
            // A left swipe slides the anchor one page left, to an x between -1540 and -1500.
            Assert.InRange(Play.Find<CrudUIManager>().mainAnchor.transform.localPosition.x, -1540f, -1500f);
            Play.Do("click CloseButton", "wait 4");
            Assert.Equal("Title", MainController.loadedScene);
        }
    }
}
