/*
 * Builds the title screen: the main buttons on camera anchors, four option buttons and a
 * sign-in/out button stacked on the lower-left spot of the menu button, and two splash sprites
 * that start hidden. Everything is then handed to TitleUIManager.
 */
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void Title()
        {
            GameObject root = Build.Obj("TitleUIManager");
            root.Add<tk2dUIManager>();
            GameObject cam = Build.Camera("tk2dCamera", root);
            GameObject center = Build.Anchor(cam, "MiddleCenter");
            GameObject lowerLeft = Build.Anchor(cam, "LowerLeft");
            GameObject lowerCenter = Build.Anchor(cam, "LowerCenter");

            tk2dUIItem play = Build.Button("PlayButton", center, 0, -200);
            tk2dUIItem editor = Build.Button("EditorButton", Build.Anchor(cam, "UpperRight"), -200, -200);
            tk2dUIItem cheat = Build.Button("CheatButton", Build.Anchor(cam, "UpperLeft"), 200, -200);
            tk2dUIItem intro = Build.Button("IntroButton", lowerCenter, -200, 200);
            tk2dUIItem outro = Build.Button("OutroButton", lowerCenter, 200, 200);
            tk2dUIItem menu = Build.Button("MenuButton", lowerLeft, 200, 200);
            // These four share one spot, passed with a fifth argument of 1. They go to
            // optionsButtons and not into buttons.
            tk2dUIItem[] options =
            {
                Build.Button("CreditsButton", lowerLeft, 200, 200, 1),
                Build.Button("CrudButton", lowerLeft, 200, 200, 1),
                Build.Button("AchievementButton", lowerLeft, 200, 200, 1),
                Build.Button("LeaderboardButton", lowerLeft, 200, 200, 1),
            };
            // This button is put together by hand: a collider and up and down sprites first, then
            // its tk2dUIItem, which is added only when the field is set.
            GameObject signIn = Build.Obj("SignInOutButton", lowerLeft, 200, 200, 1);
            signIn.Add<BoxCollider>().size = new Vector3(200, 200, 10);
            Build.Sprite("UpState", signIn);
            Build.Sprite("DownState", signIn);
            tk2dSprite cover = Build.Sprite("SplashCover", center, 0, 0, -50);
            // The fader is tinted black and placed at -40, next to the cover at -50.
            tk2dSprite fader = Build.Sprite("SplashFader", center, 0, 0, -40);
            fader.color = Color.black;
            cover.gameObject.SetActive(false);
            fader.gameObject.SetActive(false);

            TitleUIManager title = root.Add<TitleUIManager>();
            title.splashCover = cover;
            title.splashFader = fader;
            // The cheat button appears both here and in cheatButton.
            title.buttons = new[] { play, menu, intro, outro, editor, cheat };
            title.optionsButtons = options;
            title.cheatButton = cheat;
            title.signInOutButton = signIn.Add<tk2dUIItem>();
        }
    }
}
