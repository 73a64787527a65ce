using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Weapons, blocks, enemies, pick-ups and score, each on its own small level, played by the
    /// host's typed commands.
    /// </summary>
    public class CombatTests
    {
        static LevelLoader loader;

        static LevelLoader Enter(string level, System.Action withSave = null) { return loader = Play.EnterLevel(level, withSave); }

        static int Layer(int x, int y) { return loader.tileMap[x, y].objectLayer; }
        static int Hp(int x, int y) { return loader.tileMap[x, y].objectSprite.GetComponent<Block>().hp; }
        static int Score { get { return Play.Find<Scoring>().currentScore; } }

        /// <summary>The weapon tab of the HUD: the weapon's picture and its ammo, or the bombs'.</summary>
        static string Tab(string slot)
        {
            GameObject hud = Play.Named(Hud("Tab/" + slot));
            return hud.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name + " " + hud.transform.Find("Text").GetComponent<tk2dTextMesh>().text;
        }

        static void NoExceptions() { Assert.DoesNotContain(Play.Log, l => l.Contains("Exception")); }
        static string Sprite(Component c) { return c.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name; }
        static string Hud(string name) { return "GameUIManager/tk2dCamera/HUD/" + name; }
        static bool Filled(string slot) { return Play.Named(Hud(slot + "/Fill")).transform.localScale == Vector3.one; }

        static void RunUntil(System.Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 60 && !done(); i++) Play.Run(1 / 60f);
            Assert.True(done());
        }

        [Fact]
        public void EachWeaponFiresWithTheAmmoDamageCooldownAndRangeOfTheTable()
        {
            Enter("Level_1_03");
            WeaponData[] table = LevelLoader.weaponData;

            // The fist: one point off the grass above.
            Play.Do("UpArrow", "Return");
            Assert.Equal(4 - table[0].damageDirt, Hp(1, 2));

            // The pea: a second tap inside the cooldown is refused; two peas break the grass.
            Play.Do("RightArrow");
            Assert.Equal("shopPea x" + table[1].ammo, Tab("Weapon"));
            Input.PressKey(KeyCode.Return);
            Play.Run(2 / 60f);
            Play.Do("Return");
            Assert.Equal("shopPea x" + (table[1].ammo - 1), Tab("Weapon"));
            Assert.Equal(4 - table[1].damageDirt, Hp(4, 1));
            int score = Score;
            Play.Do("Return");
            Assert.Equal(0, Layer(4, 1));
            Assert.Equal(score + SaveManager.ScoreValues["BreakGrass"], Score);

            // A pea into the open row dies after its range; the grass five cells away is untouched.
            Play.Do("Return");
            Assert.Equal(4, Hp(8, 1));

            // The icon (value 43) comes back 15 s after it was taken, and gives the ammo again.
            GameObject icon = loader.tileMap[2, 1].objectSprite.gameObject;
            Assert.False(icon.GetComponent<Collider>().enabled);
            Play.Do("wait 12");
            Assert.Equal(Vector3.one, icon.transform.localScale);
            Play.Do("LeftArrow");
            Assert.Equal("shopPea x" + (2 * table[1].ammo - 3), Tab("Weapon"));

            // The rainbow laser: one shot breaks every block in line within its range, stone too.
            Play.Do("RightArrow", "wait 1", "UpArrow");
            Assert.Equal("shopRainbow x" + table[2].ammo, Tab("Weapon"));
            Play.Do("Return");
            Assert.Equal(new[] { 0, 0, 0 }, new[] { Layer(7, 4), Layer(7, 5), Layer(7, 6) });
            Assert.Equal("shopFist ", Tab("Weapon"));

            // Barf arcs over the grass in front and hits the wood behind it.
            Play.Do("UpArrow", "wait 1", "LeftArrow", "Return");
            Assert.Equal("shopBarf x" + (table[3].ammo - 1), Tab("Weapon"));
            Assert.Equal(new[] { 4, 2 - table[1].damageWood }, new[] { Hp(5, 8), Hp(4, 8) });

            // Two missiles: the first bursts at once on the grass ahead and the wood beside; the
            // second flies its range up the opened column and bursts there.
            Play.Do("UpArrow");
            Assert.Equal("shopMissile x" + 2 * table[4].ammo, Tab("Weapon"));
            Play.Do("Return");
            Assert.Equal(new[] { 0, 0 }, new[] { Layer(6, 12), Layer(5, 11) });
            Play.Do("Return");
            Assert.Equal(new[] { 0, 4 }, new[] { Layer(5, 17), Hp(6, 19) });

            // A bomb, dropped with Escape, blows up its neighbours after the fuse.
            Play.Do("UpArrow", "wait 1");
            Assert.Equal("shopBomb x" + table[5].ammo, Tab("Bomb"));
            Play.Do("Escape");
            Assert.Equal(new[] { 0, 0 }, new[] { Layer(6, 19), Layer(5, 18) });
            Assert.Equal("shopBomb x0", Tab("Bomb"));
            NoExceptions();
        }

        [Fact]
        public void EachPunchUpgradeHitsHarder_TheThirdBreaksGrassInOnePunch()
        {
            Enter("Level_1_03", () => SaveManager.Save(SaveManager.CurrentSlot, "LevelPunch", 2));
            Assert.Equal(2, LevelLoader.weaponData[0].damageDirt);
            Enter("Level_1_03", () => SaveManager.Save(SaveManager.CurrentSlot, "LevelPunch", 3));
            Play.Do("UpArrow", "Return");
            Assert.Equal(0, Layer(1, 2));
        }

        [Fact]
        public void BlocksCrackAndBreakOverWhatTheyHide_SpikesAndGatesHurt_ASwitchOpensItsGate()
        {
            Enter("Level_1_04");
            Player phil = Player.instance;

            // Four punches crack the grass three times, then break it for points over a coin.
            Block grass = loader.tileMap[2, 1].objectSprite.GetComponent<Block>();
            int score = Score;
            foreach (string crack in new[] { "Grass-Cracks_1", "Grass-Cracks_2", "Grass-Cracks_3" })
            {
                Play.Do("Return");
                Assert.Equal(crack, Sprite(grass.transform.Find("Crack")));
            }
            Play.Do("Return");
            Assert.True(grass == null);
            Assert.Equal(score + SaveManager.ScoreValues["BreakGrass"], Score);
            Assert.Equal("Coin", Sprite(loader.tileMap[2, 1].objectSprite));

            // Two peas break the wood over a pillbug; a missile breaks the stone over a conveyor.
            Play.Do("RightArrow", "Return");
            Assert.Equal("Wood-Cracks_1", Sprite(loader.tileMap[5, 1].objectSprite.transform.Find("Crack")));
            Play.Do("Return");
            Assert.StartsWith("Pilbug Scared", Sprite(loader.tileMap[5, 1].objectSprite));
            Play.Do("RightArrow", "UpArrow", "Return");
            Assert.Equal("Conveyor-Belts_04", Sprite(loader.tileMap[7, 4].objectSprite));

            // The conveyor carries the player left into the spiked block, which hurts and throws back.
            Play.Do("UpArrow", "wait 2");
            Assert.Equal(new[] { 3f, 4f, phil.playerHPMax - 34 }, new[] { phil.x, phil.y, phil.playerHP });

            // The gate's laser flickers, shocks the player and throws back.
            GameObject gate = loader.tileMap[3, 6].objectSprite.gameObject;
            tk2dSprite laser = gate.transform.Find("laser").GetComponent<tk2dSprite>();
            float dim = 1, bright = 0;
            for (int i = 0; i < 120; i++, Play.Run(1 / 60f))
            {
                dim = Mathf.Min(dim, laser.color.a);
                bright = Mathf.Max(bright, laser.color.a);
            }
            Assert.True(dim < 0.6f && bright > 0.9f);
            Play.Do("UpArrow", "wait 1");
            Assert.Equal(new[] { 3f, 5f, phil.playerHPMax - 49 }, new[] { phil.x, phil.y, phil.playerHP });

            // The switch of the gate's value turns the laser off; the way up is open.
            GameObject button = loader.tileMap[1, 5].objectSprite.gameObject;
            Play.Do("LeftArrow");
            Assert.False(laser.gameObject.activeSelf);
            Assert.True(button.transform.Find("off").gameObject.activeSelf);
            Play.Do("RightArrow", "UpArrow");
            Assert.Equal(new[] { 3, 7 }, new[] { phil.x, phil.y });
            NoExceptions();
        }

        [Fact]
        public void EnemiesHurtAndLeaveTrails_AreKilledForPointsAndEachKillAddsToItsCounter()
        {
            Enter("Level_2_01");
            Player phil = Player.instance;
            PlayerSlot slot = SaveManager.PlayerSlots[SaveManager.CurrentSlot];
            foreach (string counter in new[] { "AchievementSlug", "AchievementStenchling", "AchievementWorm", "AchievementStenchmen" })
                SaveManager.Save(SaveManager.CurrentSlot, counter, 3);
            System.Collections.Generic.Dictionary<string, int> points = SaveManager.ScoreValues;
            Boid slug = loader.boids.Single(b => b.name == "Slug"), stenchling = loader.boids.Single(b => b.name == "Stenchling");
            Boid worm = loader.boids.Single(b => b.x == 8), partner = loader.boids.Single(b => b.x == 4);

            // Under the stenchman's block its snotballs hit; four punches break the block and kill it.
            Play.Do("UpArrow");
            RunUntil(() => phil.playerHP == phil.playerHPMax - 20, 6);
            Play.Do("Return", "Return", "Return", "Return");
            Assert.Equal(4, slot.AchieveStenchmen);

            // Two peas open the slug's pen; four more kill it for points, each hit a bug punch.
            Play.Do("RightArrow", "Return", "Return");
            int score = Score, hits = Play.Log.Count(l => l.Contains("bug_punch"));
            Play.Do("Return", "Return", "Return");
            Assert.True(slug.GetComponent<Collider>() != null);
            Play.Do("Return");
            Assert.True(slug.GetComponent<Collider>() == null);
            Assert.Equal(hits + 4, Play.Log.Count(l => l.Contains("bug_punch")));
            Assert.Equal(new[] { score + points["SlugKill"], 4 }, new[] { Score, slot.AchieveSlug });

            // Its slime, left behind, slows the roll across it.
            Input.PressKey(KeyCode.RightArrow);
            float slowest = phil.moveSpeed;
            for (int i = 0; i < 90; i++, Play.Run(1 / 60f)) slowest = Mathf.Min(slowest, phil.moveSpeedCurr);
            Assert.Equal(phil.moveSpeedSlime, slowest);

            // The rainbow laser kills the stenchling behind the grass; its stink hurts a little.
            Play.Do("UpArrow");
            score = Score;
            Play.Do("Return");
            Assert.Equal(new[] { score + points["StenchlingKill"] + points["BreakGrass"], 4 }, new[] { Score, slot.AchieveStenchling });
            float hp = phil.playerHP;
            Play.Do("UpArrow", "wait 1");
            Assert.True(phil.playerHP < hp && phil.playerHP > hp - 10);

            // Between breaches the worm is a wormhole to its partner; the laser kills the breaching worm
            // and its partner with it.
            RunUntil(() => worm.isBreaching, 5);
            RunUntil(() => !worm.isBreaching, 2);
            Play.Do("RightArrow", "wait 2");
            Assert.Equal(new[] { 8, 13 }, new[] { phil.x, phil.y });
            if (worm.GetComponent<Collider>() != null)
            {
                Play.Do("DownArrow");
                RunUntil(() => worm.isBreaching, 5);
                Play.Do("Return");
            }
            Assert.True(worm.GetComponent<Collider>() == null && partner.GetComponent<Collider>() == null);
            Assert.Equal(5, slot.AchieveWorm);
            NoExceptions();
        }

        [Fact]
        public void AWormBreachingUnderThePlayerHitsThePlayerAndLives()
        {
            Enter("Level_1_01");
            Player phil = Player.instance;
            Boid worm = loader.boids.First(b => b.name == "Worm");
            Play.Do("RightArrow");
            RunUntil(() => worm.isBreaching, 8);
            phil.x = worm.x;
            phil.y = worm.y;
            Play.Run(2 / 60f);
            Assert.Equal(phil.playerHPMax - LevelLoader.weaponData[6].damageEnemies, phil.playerHP);
            Assert.True(worm.GetComponent<Collider>() != null);
        }

        /// <summary>
        /// Five laser shots, each when Hank is over (or under) the player, then his flight and the
        /// gate it opens. Returns the most snotballs seen in the air at once.
        /// </summary>
        static int Stage(Hank hank, int gateX, int gateY)
        {
            tk2dClippedSprite bar = hank.transform.Find("HP_BAR").GetComponent<tk2dClippedSprite>();
            int most = 0;
            for (int hit = 1; hit <= 5; hit++)
            {
                for (int i = 0; i < 3600 && Mathf.Abs(hank.transform.position.x - Player.instance.transform.position.x) > 150; i++)
                {
                    Play.Run(1 / 60f);
                    most = System.Math.Max(most, Engine.SceneObjects.Count(go => go.GetComponent<Snotball>() != null));
                }
                Play.Do("Return");
                if (hit < 5) Assert.Equal(1 - 0.2f * hit, bar.ClipRect.width, 3);
            }
            Play.Do("wait 2");
            Assert.Equal(0, Layer(gateX, gateY));
            return most;
        }

        [Fact]
        public void HankFightsThreeStages_FiresVolleys_FleesOpeningHisGates_AndDies()
        {
            Enter("Level_4_25");
            Hank hank = Play.Find<Hank>();
            Assert.Equal("trophy", Sprite(loader.tileMap[7, 68].objectSprite));

            // Stage 1 from below: five laser icons, then five hits; he flies 2500 up and gate 1 opens.
            Play.Do("RightArrow", "wait 1", "UpArrow");
            float y = hank.transform.localPosition.y;
            Assert.True(Stage(hank, 1, 13) >= 5);
            Assert.True(hank.transform.localPosition.y > y + 2000);

            // Stage 2 from below, through gate 1; stage 3 from above his last arena.
            Play.Do("LeftArrow", "wait 1", "UpArrow", "wait 2", "RightArrow", "UpArrow", "wait 1", "RightArrow", "UpArrow");
            Assert.True(Stage(hank, 1, 34) >= 5);
            Play.Do("LeftArrow", "wait 1", "UpArrow", "wait 3", "RightArrow", "UpArrow", "wait 1", "RightArrow", "DownArrow");
            Assert.Equal(new[] { 7, 66 }, new[] { Player.instance.x, Player.instance.y });
            Stage(hank, 7, 67);
            Assert.True(hank == null);
            Assert.Equal(1, SaveManager.PlayerSlots[SaveManager.CurrentSlot].AchieveHank);

            // Up through his last gate to the trophy: the boss level is won.
            Play.Do("UpArrow", "wait 3");
            Assert.NotNull(Play.Find<OverlayManager>().centerAnchor.transform.Find("Victory"));
            NoExceptions();
        }

        [Fact]
        public void PickUpsScoreAndFillTheHud_TheScoreCountsUpAndLightsTheStar()
        {
            Enter("Level_1_05");
            Player phil = Player.instance;
            Scoring scoring = Play.Find<Scoring>();
            System.Collections.Generic.Dictionary<string, int> points = SaveManager.ScoreValues;
            tk2dTextMesh shown = Play.Named(Hud("Score")).GetComponent<tk2dTextMesh>();
            tk2dSprite star = Play.Named(Hud("Star")).GetComponent<tk2dSprite>();

            // Two coins, a pillbug, the gas mask and the pea: the score counts up to the sum.
            Input.PressKey(KeyCode.RightArrow);
            System.Collections.Generic.List<int> counted = new System.Collections.Generic.List<int>();
            for (int i = 0; i < 120; i++, Play.Run(1 / 60f)) counted.Add(int.Parse(shown.text));
            int sum = 2 * points["CoinPickup"] + points["PillbugNormalPickup"] + points["GasMaskPickup"] + points["PeaPickup"];
            Assert.Equal(sum, scoring.currentScore);
            Assert.True(counted.Distinct().Count() > 5 && counted.Last() == sum);
            Assert.True(Filled("Pillbug1") && !Filled("Pillbug2"));
            Assert.Equal("shopPea x" + LevelLoader.weaponData[1].ammo, Tab("Weapon"));

            // Up: the smart bomb and bomb icons, the second pillbug, then the spikes.
            Play.Do("UpArrow", "wait 1");
            Assert.Equal("shopBomb x1", Tab("Bomb"));
            Assert.Equal(phil.playerHPMax - 34, phil.playerHP);
            sum += points["SmartBombPickup"] + points["BombPickup"] + points["PillbugNormalPickup"];
            Assert.Equal(sum, scoring.currentScore);
            Assert.Equal("staroff", star.GetCurrentSpriteDef().name);

            // Left: health fills up again; a coin and the third pillbug pass the target score.
            Play.Do("LeftArrow", "wait 1");
            Assert.Equal(phil.playerHPMax, phil.playerHP);
            Assert.True(Filled("Pillbug3"));
            Assert.True(scoring.currentScore >= scoring.requiredScore);
            Assert.Equal("staron", star.GetCurrentSpriteDef().name);

            // The crud hides under the grass: two peas break it, and the crud fills its HUD slot.
            Assert.False(Filled("CrudHUD"));
            Play.Do("Return", "Return", "LeftArrow");
            Assert.True(Filled("CrudHUD"));
            NoExceptions();
        }
    }
}
