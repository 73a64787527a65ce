using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The level editor: a palette that scrolls with the mouse wheel (EditorScroll on its own area).</summary>
        static void Editor()
        {
            GameObject root = Build.Obj("EditorUIManager");
            root.Add<tk2dUIManager>();
            root.Add<EditorUIManager>();
            GameObject cam = Build.Camera("tk2dCamera", root);
            Scrollable(Build.Anchor(cam, "MiddleCenter")).Add<EditorScroll>();
        }

        /// <summary>
        /// The decoration-origin tool: category tabs over a palette that DecoEditorLoader fills from
        /// Resources/Decorations; a click on a tile saves its origin to StreamingAssets/DecoOrigins.txt.
        /// </summary>
        static void DecoEditor()
        {
            GameObject root = Build.Obj("DecoEditorLoader");
            root.Add<tk2dUIManager>();
            Build.Camera("Camera", null, "MainCamera");

            GameObject pallette = Build.Obj("Pallette");
            Build.Obj("Tab1", pallette);
            Build.Obj("Tab2", pallette);
            GameObject tab3 = Build.Obj("Tab3", pallette);
            Build.Button("Tab3BG", tab3, 600, 900);
            Build.Button("Toxic", tab3, -600, 900);
            Build.Button("Candy", tab3, -300, 900);
            Build.Button("Flora", tab3, 0, 900);
            Build.Button("Toys", tab3, 300, 900);
            Scrollable(tab3).Add<DecoEditorScroll>();
            pallette.SetActive(false);

            GameObject templates = Build.Obj("Templates");
            GameObject header = Build.Text("Header", templates).gameObject;
            templates.SetActive(false);

            DecoEditorLoader loader = root.Add<DecoEditorLoader>();
            loader.Header = header;
            loader.Pallette = pallette;
            root.Add<DecoEditorUIManager>();
        }

        /// <summary>A "Scrollable" area with its "Content", twice a screen long.</summary>
        static GameObject Scrollable(GameObject parent)
        {
            GameObject scroll = Build.Obj("Scrollable", parent);
            tk2dUIScrollableArea area = scroll.Add<tk2dUIScrollableArea>();
            area.contentContainer = Build.Obj("Content", scroll);
            area.VisibleAreaLength = Screen.height;
            area.contentLength = 2 * Screen.height;
            return scroll;
        }
    }
}
