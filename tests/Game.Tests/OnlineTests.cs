/*
 * Serves Resources/Levels from a local LevelServer and points the static MainController.levelURL
 * at it. It then boots through the debug start menu and checks that the worlds' level list is
 * filled from the server's listing and that starting a level downloads that level's text. The
 * previous address is put back in finally, because later tests share the static.
 */
using Host;
using Xunit;

namespace Game.Tests
{
    /// <summary>Online levels: the level list and the level come over WWW from a listener serving Resources/Levels.</summary>
    public class OnlineTests
    {
        [Fact]
        public void TheWorldsFillFromTheListingAndALevelPlaysFromTheDownload()
        {
            string url = MainController.levelURL;
            using (LevelServer server = new LevelServer(UnityEngine.Resources.Root + "/Levels"))
            {
                MainController.levelURL = server.Url;
                try
                {
                    Play.Start(debugStart: true);
                    Play.Run(2);
                    Play.Do("gui Continue", "wait 12");
                    // Four worlds of 25 levels each, every entry written as world:name.
                    Assert.Equal(4 * 25, SaveManager.LevelList.Count);
                    Assert.Equal("1:Level_1_01", SaveManager.LevelList[0]);
                    Assert.Contains("4:Level_4_25", SaveManager.LevelList);

                    SaveManager.Save(SaveManager.CurrentSlot, "IntroSeen", 1);
                    // IntroSeen sends Play straight to Worlds; each Return then picks the focused
                    // world and then the focused level.
                    Play.Do("click PlayButton", "wait 3", "Return", "wait 3", "Return", "wait 4");
                    Assert.Equal("Game", MainController.loadedScene);
                    Assert.Equal(11, Play.Find<LevelLoader>().mapWidth);
                    // Served holds the requested paths, which shows the level text came over the
                    // server.
                    Assert.Contains("/World 1/Level_1_01.txt", server.Served);
                }
                finally { MainController.levelURL = url; }
            }
        }
    }
}
