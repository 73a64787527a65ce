/*
 * Drives the game through the Play harness to check editor tools and library pieces: palette
 * scrolling, decoration origins written to a data file and read back, InControl bindings and key
 * capture, the leaderboard properties, and the Facebook app-links example menu. Tests start a
 * scene with Play.Start, feed input through Play.Do or the queued Input calls, and advance time
 * with Play.Run before asserting. This means every assertion reads state after the simulated
 * frames have run.
 */
using System;
using System.IO;
using System.Reflection;
using Facebook.Unity.Example;
using InControl;
using Pribetor.CloudOnce;
using Pribetor.CloudOnce.Internal;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The editor scenes and the library pieces in src/.</summary>
    public class ToolTests
    {
        [Fact]
        public void TheEditorsPaletteScrollsWithTheMouseWheel()
        {
            Play.Start(debugStart: true);
            Play.Run(3);
            // Continue is pressed inside WithoutLevelServer, so only this step runs without the
            // level server.
            Play.WithoutLevelServer(() => Play.Do("gui Continue", "wait 12"));
            Play.Do("click EditorButton", "wait 3");
            tk2dUIScrollableArea palette = Play.Find<EditorScroll>().GetComponent<tk2dUIScrollableArea>();

            // Four notches one way leave the value at 0.2, and one notch back takes it to 0.15, so
            // a single notch moves it by 0.05 here. The last argument compares to four decimal
            // places.
            Play.Do("wheel -4");
            Assert.Equal(0.2f, palette.Value, 4);
            Play.Do("wheel 1");
            Assert.Equal(0.15f, palette.Value, 4);
        }

        [Fact]
        public void AClickOnADecorationSavesItsOriginAndTheNextStartReadsItBack()
        {
            string before = Application.streamingAssetsPath;
            // Pointing streamingAssetsPath at a fresh folder keeps DecoOrigins.txt out of the real
            // data; the finally block restores it even when an assertion fails.
            Application.streamingAssetsPath = Play.NewDataFolder();
            string file = Path.Combine(Application.streamingAssetsPath, "DecoOrigins.txt");
            try
            {
                Play.Start("DecoEditor");
                Play.Do("wait 1", "click Tab3BG");
                ClickFirstTile(64, 32);
                // A click 64,32 world units from the tile centre is stored as 32;16, half the
                // offset, after the decoration's name.
                Assert.Equal(new[] { "Toxic_barrel;32;16" }, File.ReadAllLines(file));

                Play.Start("DecoEditor");
                Play.Do("wait 1", "click Candy");
                // The offset -20,0 is likewise halved to -10;0.
                ClickFirstTile(-20, 0);
                Assert.True(Play.Logged("Loaded Saved Origins"));
                // The second start loads the saved file first and then appends the new origin, so
                // the barrel's line survives.
                Assert.Equal(new[] { "Toxic_barrel;32;16", "Candy_cane;-10;0" }, File.ReadAllLines(file));
            }
            finally
            {
                Application.streamingAssetsPath = before;
            }
        }

        /// <summary>Clicks the mouse at this offset, in world units, from the first palette tile's centre.</summary>
        static void ClickFirstTile(float dx, float dy)
        {
            // The mouse input takes screen coordinates, so the world point is projected through
            // the main camera.
            Vector3 p = Camera.main.WorldToScreenPoint(Play.Named("Decoration").transform.position + new Vector3(dx, dy, 0));
            // A press and a release at the same point make one click, which the 0.1 s run then
            // processes.
            Input.QueueMouse(p, true);
            Input.QueueMouse(p, false);
            Play.Run(0.1f);
        }

        [Fact]
        public void ADeviceBindingReadsItsControlAndSurvivesSaveAndLoad()
        {
            Play.Start("Editor");
            var binding = new DeviceBindingSource(InputControlType.Action1);
            binding.BoundTo = new PlayerAction(InputManager.ActiveDevice);
            Input.PressKey(KeyCode.Return);
            // One frame at 60 fps lets the active device read the held Return key.
            Play.Run(1 / 60f);

            Assert.Equal(1f, binding.GetValue(InputManager.ActiveDevice));
            Assert.Equal("Return / Space", binding.Name);
            Assert.Equal("Keyboard", binding.DeviceName);
            // A binding to another control is unequal.
            Assert.False(binding.Equals((BindingSource)new DeviceBindingSource(InputControlType.Action2)));

            var stream = new MemoryStream();
            binding.Save(new BinaryWriter(stream));
            // The stream is rewound so Load reads from the start of what Save wrote.
            stream.Position = 0;
            // Starting from None shows the control comes from the saved data.
            BindingSource loaded = new DeviceBindingSource(InputControlType.None);
            loaded.Load(new BinaryReader(stream));
            Assert.True(loaded.Equals(binding));

            // On the device with no controls the name falls back to the control's and the device's generic names.
            loaded.BoundTo = new PlayerAction(InputDevice.Null);
            Assert.Equal("Action1", loaded.Name);
            Assert.Equal("Controller", loaded.DeviceName);
        }

        /// <summary>Listens for a key binding every frame, as a controls menu would.</summary>
        class KeyCapture : MonoBehaviour
        {
            internal readonly KeyBindingSourceListener listener = new KeyBindingSourceListener();
            /// <summary>
            /// This stays null until the listener returns a binding.
            /// </summary>
            internal BindingSource captured;

            void Update()
            {
                // Once a binding is captured, the ?? keeps it and Listen is not called again.
                captured = captured ?? listener.Listen(new BindingListenOptions(), InputManager.ActiveDevice);
            }
        }

        [Fact]
        public void TheKeyListenerCapturesAKeyCombinationOnceItIsReleased()
        {
            Play.Start("Editor");
            KeyCapture capture = new GameObject("KeyCapture").AddComponent<KeyCapture>();
            Play.Run(0.1f);

            Input.PressKey(KeyCode.LeftShift);
            // Shift is still held when A is pressed, so the captured name joins both keys with a
            // plus sign.
            Play.Do("A");

            Assert.Equal("LeftShift+A", capture.captured.Name);
        }

        [Fact]
        public void EveryLeaderboardIsFoundByItsPropertyAndTakesTheScoresSubmittedToIt()
        {
            PropertyInfo[] boards = typeof(Leaderboards).GetProperties(BindingFlags.Public | BindingFlags.Static);
            // Only public static properties are counted, and there are exactly 103.
            Assert.Equal(103, boards.Length);
            foreach (PropertyInfo p in boards)
            {
                var board = (UnifiedLeaderboard)p.GetValue(null);
                Assert.Equal(p.Name, board.Name);
                // For example, lb4_25 must have the Id LEADERBOARD_ID_LB4_25.
                Assert.Equal("LEADERBOARD_ID_" + p.Name.ToUpperInvariant(), board.Id);
            }

            // The board is named by string, and the submitted score must land as the last entry of
            // that property's Scores.
            CloudOnceManager.SubmitScore(1234, "lb4_25");
            Assert.Equal(1234, Leaderboards.lb4_25.Scores[Leaderboards.lb4_25.Scores.Count - 1]);
        }

        [Fact]
        public void TheAppLinksExampleAsksForTheAppLinkAndHandsOnTheResult()
        {
            Play.Start("Editor");
            // The menu type is looked up by name in the assembly that holds CloudOnceManager.
            Type appLinks = typeof(CloudOnceManager).Assembly.GetType("Facebook.Unity.Example.AppLinks");
            var menu = (MenuBase)new GameObject("AppLinks").AddComponent(appLinks);

            Play.Do("gui Get App Link");
            Assert.True(Play.Logged("[facebook] GetAppLink"));
            // The result's raw JSON carries an empty url.
            Assert.Equal("{\"url\":\"\"}", menu.LastResult.RawResult);

            // The deferred link is offered on mobile only.
            Facebook.Unity.Constants.IsMobile = true;
            Play.Do("gui Fetch Deferred App Link");
            Assert.True(Play.Logged("[facebook] Mobile.FetchDeferredAppLinkData"));
        }
    }
}
