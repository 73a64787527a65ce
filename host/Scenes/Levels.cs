using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// A world's levels, eight a page 1536 wide: the buttons are made under LevelAnchor (which pages
        /// move), the page lights under MainAnchor.
        /// </summary>
        static void Levels()
        {
            GameObject root = Build.PagedScreen("Levels", out tk2dUIItem scroll);
            tk2dUIItem close = Build.Button("CloseButton", root, -640, 900, -20);

            LevelUIManager ui = root.Add<LevelUIManager>();
            ui.worldBG = Build.Sprite("WorldBG", root, 0, 0, 50);
            ui.title = Build.Text("Title", root, 0, 850);
            ui.LightPrefab = (GameObject)Resources.Load("Prefabs/PageLight");
            ui.levelbutton = (GameObject)Resources.Load("Prefabs/LevelButton");
            ui.MainAnchor = Build.Obj("MainAnchor", root);
            ui.LowerAnchor = Build.Obj("LowerAnchor", root, 0, -1024);
            ui.mainAnchor = Build.Obj("LevelAnchor", root);
            ui.buttons = new[] { scroll, close };
            ui.backButton = close;
        }
    }
}
