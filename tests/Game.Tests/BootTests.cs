/*
 * Plays the game up to the title screen, then checks the order of the scenes it loaded, the title
 * UI, its music, the current slot's coins and the focused button.
 */
using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootsThroughInitAndSplashToTheTitleWithANewSave()
        {
            Play.ToTitle();

            // Only log lines that start with "[scene]" are kept, so other log output cannot upset
            // the exact order checked below.
            string[] scenes = Play.Log.Where(l => l.StartsWith("[scene]")).ToArray();
            Assert.Equal(new[] { "[scene] Boot", "[scene] Init", "[scene] Splash", "[scene] Title (additive)" }, scenes);
            Assert.NotNull(Play.Find<TitleUIManager>());
            Assert.True(SoundManager.isPlayingSound("title_loop"));
            Assert.Equal(200, SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin);
            Assert.Equal("PlayButton", FocusManager.GetFocusItem().name);
        }
    }
}
