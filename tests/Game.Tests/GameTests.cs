using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Game scene: a level entered from the title as the level menu does, then played by keys.</summary>
    public class GameTests
    {
        static LevelLoader Enter(string level) { return Play.EnterLevel(level); }

        /// <summary>Presses a key and runs the game on for that long (shorter than a host command).</summary>
        static void Press(KeyCode key, float seconds = 1f)
        {
            UnityEngine.Input.PressKey(key);
            Play.Run(seconds);
        }

        static T[] All<T>() where T : Component
        {
            return Engine.SceneObjects.Select(go => go.GetComponent<T>()).Where(c => c != null).ToArray();
        }

        static string Cell { get { return Player.instance.x + "," + Player.instance.y; } }

        [Fact]
        public void BuildsTheLevelFromItsText()
        {
            LevelLoader loader = Enter("Level_1_01");

            Assert.Equal(new[] { 11, 28 }, new[] { loader.mapWidth, loader.mapHeight });
            Scoring s = Play.Find<Scoring>();
            Assert.Equal(new[] { 3, 1, 1, 2, 3, 2 },
                new[] { s.BreakGrassTotal, s.BreakWoodTotal, s.BreakStoneTotal, s.CoinTotal, s.PillbugNormalTotal, s.WormTotal });
            Assert.True(s.requiredScore > 0);
            Assert.Equal("1,1", Cell);
            Assert.Equal(new Vector3(2 * 128 + 62 - 768, 26 * 128 + 160 - 1024, 26), loader.ExitPosition);
            Assert.StartsWith("Steel_Toxic_", loader.tileMap[0, 0].objectSprite.GetCurrentSpriteDef().name);
            Assert.StartsWith("Grass_", loader.tileMap[4, 3].objectSprite.GetCurrentSpriteDef().name);
            Assert.Equal("Coin", loader.tileMap[2, 2].objectSprite.GetCurrentSpriteDef().name);
            Block[] blocks = All<Block>();
            Assert.Contains(blocks, b => b.pushable && b.x == 5 && b.y == 1);
            Assert.Contains(blocks, b => b.TravelDirection == 2 && b.y == 12);
            Assert.Equal(2, loader.boids.Count);
            Assert.NotNull(Play.Named("Stink Cloud"));
            Assert.False(loader.stinkStarted);

            // The next level: its crud shows in the HUD and its decoration is placed.
            MainController main = Play.Find<MainController>();
            main.levelName = "Level_1_02";
            main.FadeOutToScene("Game");
            Play.Run(5);
            loader = Play.Find<LevelLoader>();
            Assert.Equal("crudApple_fill", loader.Crud[0]);
            Assert.Equal("Crud", loader.tileMap[2, 3].objectSprite.name);
            Assert.True(loader.gameuimanager.crudhud.activeSelf);
            Assert.True(loader.tileMap[3, 6].decorationExists);
            Assert.Equal("Help_Icon", loader.tileMap[3, 7].backgroundSprite.GetCurrentSpriteDef().name);
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void ReadsTheLevelAndThePlayersPosesAlikeWhereTheDecimalSeparatorIsAComma()
        {
            Play.ToTitle();
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                MainController main = Play.Find<MainController>();
                main.levelName = "Level_1_01";
                main.FadeOutToScene("Game");
                Play.Run(5);
                Assert.Equal(0.2f, Play.Find<LevelLoader>().stinkstartspeed);
                Assert.Equal(0.3f, Player.instance.GetComponentsInChildren<SpiffySprite>(true).Single(p => p.name == "FootL").transform.localPosition.z, 3);
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture; }
        }

        /// <summary>A level tried from the editor: its text in StreamingAssets/Levels/World 1.</summary>
        static LevelLoader EnterFromTheEditor(string name, string text)
        {
            Play.ToTitle();
            string before = Application.streamingAssetsPath;
            Application.streamingAssetsPath = Play.NewDataFolder();
            try
            {
                System.IO.Directory.CreateDirectory(Application.streamingAssetsPath + "/Levels/World 1");
                System.IO.File.WriteAllText(Application.streamingAssetsPath + "/Levels/World 1/" + name + ".txt", text);
                MainController main = Play.Find<MainController>();
                main.isEditor = true;
                SaveManager.OnlineEnabled = true;
                main.levelName = name;
                main.worldIndex = 1;
                main.FadeOutToScene("Game");
                Play.Run(5);
                return Play.Find<LevelLoader>();
            }
            finally { Application.streamingAssetsPath = before; }
        }

        [Fact]
        public void RollsAlongAMapEdgeThatIsOpen()
        {
            EnterFromTheEditor("Level_1_90", "[header]\nwidth=3\nheight=4\n\n[settings]\nskipped\nstinkautostart=false\ntutorials=none\n\n" +
                "[layer]\ntype=object\ndata=\n0,0,51,\n0,54,54,\n0,54,54,\n50,54,54,\n");
            Play.Do("UpArrow", "wait 1");
            Assert.Equal("0,3", Cell);
            Play.Do("RightArrow");
            Assert.Equal("2,3", Cell);
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void RollsPushesRidesAConveyorAndTeleports()
        {
            LevelLoader loader = Enter("Level_1_01");
            Player phil = Player.instance;
            SpiffyAnimation anim = phil.playerSpiffy;
            Block pushable = All<Block>().Single(b => b.pushable);
            Block patrol = All<Block>().Single(b => b.TravelDirection == 2);
            float stink = loader.stinkY;

            // Right rolls until the pushable block, which moves one cell on; the player stops short of it.
            Press(KeyCode.RightArrow, 0.3f);
            Assert.Equal("Roll", anim.currentSequence.name);
            Play.Run(1.5f);
            Assert.Equal(new[] { "4,1", "6,1" }, new[] { Cell, pushable.x + "," + pushable.y });
            Assert.Equal("Idle", anim.currentSequence.name);
            Assert.True(loader.stinkStarted && loader.stinkY > stink);

            // Up to the grass, and a tap punches it.
            Press(KeyCode.UpArrow);
            Assert.Equal("4,2", Cell);
            Press(KeyCode.Return, 0.05f);
            Assert.StartsWith("BackwardPunch", anim.currentSequence.name);
            Play.Run(1);
            Assert.Equal("BackwardIdle", anim.currentSequence.name);

            // Along the row above the pushed block, which stays below, taking the pea shooter, which a tap
            // fires; back over a coin onto the up conveyor, which carries the player up the column.
            Press(KeyCode.RightArrow, 1.5f);
            Assert.Equal(new[] { "9,2", "6,1" }, new[] { Cell, pushable.x + "," + pushable.y });
            Press(KeyCode.Return, 0.05f);
            Assert.Equal("FireGun", anim.currentSequence.name);
            Play.Run(1);
            Assert.Equal("Idle", anim.currentSequence.name);
            Press(KeyCode.LeftArrow, 2.5f);
            Assert.Equal(new[] { "1,4", "Conveyor-Belts_01" }, new[] { Cell, loader.tileMap[1, 2].objectSprite.GetCurrentSpriteDef().name });
            Assert.True(Play.Find<Scoring>().currentScore > 0);

            // Into the wall: a turn on the spot. A tap early in a roll hops back.
            Press(KeyCode.LeftArrow);
            Assert.Equal(new[] { "1,4", "4", "-1" }, new[] { Cell, phil.currFacing.ToString(), phil.transform.localScale.x.ToString() });
            Press(KeyCode.RightArrow, 0.05f);
            Press(KeyCode.Return, 0.1f);
            Assert.Equal("Hop", anim.currentSequence.name);
            Play.Run(1);
            Assert.Equal("1,4", Cell);

            // Right onto the wormhole: out of its partner and on until the wall.
            Boid worm = loader.boids.Single(b => b.y == 4);
            while (!worm.isBreaching) Play.Run(1 / 60f);
            while (worm.isBreaching) Play.Run(1 / 60f);
            Press(KeyCode.RightArrow, 3);
            Assert.Equal("9,6", Cell);

            // Up the long column: the camera follows. The patrolling block went out and came back.
            float cameraY = loader.GameCamera.transform.position.y;
            System.Collections.Generic.List<int> track = new System.Collections.Generic.List<int> { patrol.x };
            UnityEngine.Input.PressKey(KeyCode.UpArrow);
            for (int i = 0; i < 600; i++)
            {
                Play.Run(1 / 60f);
                if (patrol.x != track.Last()) track.Add(patrol.x);
            }
            Assert.Equal("9,24", Cell);
            Assert.True(loader.GameCamera.transform.position.y > cameraY + 500);
            Assert.True(track.Contains(1) && track.Contains(4) && track.Zip(track.Skip(1), (a, b) => System.Math.Abs(a - b)).All(d => d == 1));
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void TutorialWaitsForItsControl_PauseResumesRestartsAndLeaves()
        {
            Enter("Level_1_01");
            Transform overlays = Play.Find<OverlayManager>().centerAnchor.transform;
            Assert.NotNull(overlays.Find("Tutorial"));
            Play.Do("UpArrow");
            Assert.True(Player.instance.isTutorial);
            Assert.Equal("1,1", Cell);
            Play.Do("RightArrow");
            Assert.Null(overlays.Find("Tutorial"));
            Assert.Equal("4,1", Cell);

            // The pause button pauses: the overlay shows and the patrolling block waits; its close button resumes.
            Block patrol = All<Block>().Single(b => b.TravelDirection == 2);
            Play.Do("click PauseButton");
            Vector3 held = patrol.transform.position;
            Play.Do("wait 1");
            Assert.True(Player.instance.gamePaused && overlays.Find("Pause") != null);
            Assert.Equal(held, patrol.transform.position);
            Play.Do("click PauseClose");
            Assert.False(Player.instance.gamePaused);
            Assert.Null(overlays.Find("Pause"));
            Play.Do("click TabButton");
            Assert.Equal(50f, Play.Named("GameUIManager/tk2dCamera/HUD/Tab").transform.localPosition.x);

            // Restart from the pause card reloads the level; its menu button leaves for the level list.
            Player first = Player.instance;
            Play.Do("click PauseButton", "click PauseRestart", "wait 2");
            Assert.True(first == null && Player.instance != null);
            Assert.Equal("1,1", Cell);
            Play.Do("RightArrow", "click PauseButton", "click PauseMenu", "wait 3");
            Assert.Contains("[scene] Levels (additive)", Play.Log);
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }

        [Fact]
        public void WoodHintCountsEachShowing_AndTheEndTilesLeadToTheOutro()
        {
            Enter("Level_1_02");
            Transform overlays = Play.Find<OverlayManager>().centerAnchor.transform;
            Play.Do("UpArrow", "RightArrow");
            Assert.Equal("3,3", Cell);

            // Thirteen punches that cannot hurt the wood bring up its hint, each time counted in the save.
            for (int shown = 1; shown <= 2; shown++)
            {
                for (int i = 0; i < 13; i++) Press(KeyCode.Return, 0.3f);
                Assert.NotNull(overlays.Find("Tutorial"));
                Assert.Equal(shown, SaveManager.PlayerSlots[SaveManager.CurrentSlot].DynamicTutorials[0]);
                Play.Run(4);
                Assert.Null(overlays.Find("Tutorial"));
            }

            // Up onto the first end tile: the player rolls on by itself to the second, and the game ends.
            Play.Do("UpArrow", "wait 5");
            Assert.Equal("3,7", Cell);
            Assert.Contains("[scene] Outro (additive)", Play.Log);
            Assert.Contains("crudApple_fill", SaveManager.PlayerSlots[SaveManager.CurrentSlot].Crud);
            Assert.DoesNotContain(Play.Log, l => l.Contains("Exception"));
        }
    }
}
