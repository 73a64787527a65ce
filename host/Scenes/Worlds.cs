using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The world select: one page a world, 1536 wide. The title layer moves a page a world, the score
        /// layer (with the cards) two; a tap on a world's title (T1..T4, over the middle of its page) plays it.
        /// </summary>
        static void Worlds()
        {
            GameObject root = Build.PagedScreen("Worlds", out tk2dUIItem scroll);
            tk2dUIItem close = Build.Button("CloseButton", root, -640, 900, -5);

            GameObject title = Build.Obj("ScrollTitle", root);
            GameObject scores = Build.Obj("ScrollScore", root);
            GameObject dial = Build.Obj("ScrollDial", root, 0, -1024, 20);
            GameObject background = Build.Obj("ScrollBG", root, 0, -1024, 40);
            for (int w = 1; w <= 4; w++)
            {
                GameObject t = Build.Text("T" + w, title, (w - 1) * 1536, 0).gameObject;
                t.Add<BoxCollider>().size = new Vector3(1200, 1200, 10);
                t.SetActive(false);
                Build.Sprite("W" + w, dial);
                Build.Sprite("W" + w + "BG", background);
            }

            WorldUIManager ui = root.Add<WorldUIManager>();
            ui.TapInfo = Build.Text("TapInfo", root, 0, -650);
            ui.LightPrefab = (GameObject)Resources.Load("Prefabs/PageLight");
            ui.ScoreCard = (GameObject)Resources.Load("Prefabs/ScoreCard");
            ui.MainAnchor = Build.Obj("MainAnchor", root);
            ui.LowerAnchor = Build.Obj("LowerAnchor", root, 0, -1024);
            ui.CardAnchor = Build.Obj("CardAnchor", scores);
            ui.buttons = new[] { scroll, close };
            ui.backButton = close;
            ui.scrollTitle = title;
            ui.scrollScore = scores;
            ui.scrollDial = dial;
            ui.scrollMountains = Build.Obj("ScrollMountains", root, 0, -1024, 30);
            ui.scrollStink = Build.Obj("ScrollStink", root, 0, -1024, 35);
            ui.scrollBG = background;
            ui.spotlight = Build.Sprite("Spotlight", root, 0, 0, 5).gameObject;
        }
    }
}
