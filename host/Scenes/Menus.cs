/*
 * Each method builds one screen reached from the title. It makes a root object with a
 * tk2dUIManager and a tk2dCamera, places buttons and text against anchors on that camera, then
 * adds the screen's manager component and fills its fields with the objects just made. The
 * managers find their buttons only through these fields, and some also go by object names. So a
 * renamed object or a button left out of a buttons array stops reacting to clicks and to focus.
 */
using UnityEngine;

namespace Host
{
    /// <summary>The screens reached from the title: credits, crud collection, intro, outro and cheats.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The credits text sits inside a content object under a scrollable area that is centred on
        /// the camera.
        /// </summary>
        static void Credits()
        {
            GameObject root = Build.Obj("CreditsUIManager");
            root.Add<tk2dUIManager>();
            GameObject cam = Build.Camera("tk2dCamera", root);
            tk2dUIItem close = Build.Button("CloseButton", Build.Anchor(cam, "UpperLeft"), 200, -200);
            tk2dUIItem eula = Build.Button("EULABtn", Build.Anchor(cam, "LowerCenter"), 0, 200);
            tk2dUIScrollableArea scroller = Build.Obj("Scroller", Build.Anchor(cam, "MiddleCenter")).Add<tk2dUIScrollableArea>();
            GameObject content = Build.Obj("Content", scroller.gameObject);
            Build.Text("Text", content).text = "CREDITS";
            scroller.contentContainer = content;
            // The content is given a fixed length of 6000, while the visible length follows the
            // screen height, so how far it scrolls depends on the device.
            scroller.contentLength = 6000;
            scroller.VisibleAreaLength = Screen.height;

            CreditsUIManager credits = root.Add<CreditsUIManager>();
            credits.buttons = new[] { close, eula };
            credits.scroller = scroller;
            credits.backButton = close;
        }

        /// <summary>The crud ids in the save's order, twelve to a page.</summary>
        static readonly string[] CrudIds =
        {
            "crudApple_fill", "crudBooger_fill", "crudCandycorn_fill", "crudChap_fill", "crudClipper_fill", "crudCog_fill",
            "crudDart_fill", "crudEraser_fill", "crudKnuckles_fill", "crudFedora_fill", "crudLollipop_fill", "crudFreshener_fill",
            "crudOilcan_fill", "crudGlaze_fill", "crudOpener_fill", "crudGum_fill", "crudPoop_fill", "crudHook_fill",
            "crudSandals_fill", "crudHorseshoe_fill", "crudScrunchy_fill", "crudIcecream_fill", "crudSlingshot_fill", "crudJar_fill",
            "crudSoldier_fill", "crudStache_fill", "crudThermo_fill", "crudTire_fill", "crudToilet_fill", "crudTooth_fill",
            "crudTusks_fill", "crudSnorkel_fill",
        };

        /// <summary>
        /// Lays out every crud id as a button on a grid of pages, and makes one full-screen item
        /// that handles the swipe between pages.
        /// </summary>
        static void Crud()
        {
            GameObject root = Build.Obj("CrudUIManager");
            root.Add<tk2dUIManager>();
            GameObject cam = Build.Camera("tk2dCamera", root, "MainCamera");
            GameObject center = Build.Anchor(cam, "MiddleCenter");
            tk2dUIItem close = Build.Button("CloseButton", Build.Anchor(cam, "UpperLeft"), 200, -200);
            tk2dUIItem scroll = Build.Obj("ScrollButton", center, 0, 0, 10).Add<tk2dUIItem>();
            // The collider is as large as the screen in pixels, so a press anywhere on the screen
            // reaches the scroll item.
            scroll.gameObject.Add<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1);
            GameObject pages = Build.Obj("Pages", center);
            for (int i = 0; i < CrudIds.Length; i++)
            {
                // Twelve slots fill a grid three across and four down. For example, i = 13 gives
                // page 1, slot 1, so the button goes in "Page2" at x 0, y 600.
                int page = i / 12, slot = i % 12;
                Transform parent = pages.transform.Find("Page" + (page + 1));
                // Each page is made the first time one of its ids comes up and is placed one
                // screen width to the right of the previous page. The 32 ids give three pages, and
                // the last one holds 8.
                if (parent == null) parent = Build.Obj("Page" + (page + 1), pages, page * Screen.width).transform;
                Build.Button(CrudIds[i], parent.gameObject, -400 + 400 * (slot % 3), 600 - 400 * (slot / 3));
            }
            // The light sprite sits under this inactive object, so it serves only as the crud
            // screen's light template and is never drawn where it is.
            GameObject templates = Build.Obj("Templates");
            templates.SetActive(false);

            CrudUIManager crud = root.Add<CrudUIManager>();
            crud.LightPrefab = Build.Sprite("Light", templates).gameObject;
            crud.MainAnchor = center;
            crud.mainAnchor = pages;
            crud.buttons = new[] { close, scroll };
            crud.backButton = close;
        }

        static void Intro()
        {
            GameObject root = Build.Obj("IntroUIManager");
            root.Add<tk2dUIManager>();
            GameObject cam = Build.Camera("tk2dCamera", root);
            IntroUIManager intro = root.Add<IntroUIManager>();
            intro.continueButton = Build.Button("SkipButton", Build.Anchor(cam, "LowerRight"), -200, 200);
            // This replaces the default nextScene of "Title" from ContinueUIManager, so skipping
            // the intro leads to the world select.
            intro.nextScene = "Worlds";
        }

        static void Outro()
        {
            GameObject root = Build.Obj("OutroUIManager");
            root.Add<tk2dUIManager>();
            GameObject cam = Build.Camera("tk2dCamera", root);
            // The outro keeps the default nextScene, so its button leads back to the title.
            root.Add<ContinueUIManager>().continueButton = Build.Button("ContinueButton", Build.Anchor(cam, "LowerRight"), -200, 200);
        }

        static void Cheats()
        {
            GameObject root = Build.Obj("CheatsUIManager");
            root.Add<tk2dUIManager>();
            GameObject cam = Build.Camera("tk2dCamera", root);
            GameObject center = Build.Anchor(cam, "MiddleCenter");
            tk2dUIItem start = Build.Button("StartButton", center, 0, -500);

            CheatsUIManager cheats = root.Add<CheatsUIManager>();
            // The two text meshes show the chosen world and level. CheatsUIManager rewrites them
            // after every step.
            cheats.worldText = Build.Text("World", center, 0, 300);
            cheats.levelText = Build.Text("Level", center, 0, 0);
            // CheatsUIManager picks an action by the clicked object's name. These six names must
            // stay the same as its case labels: WorldDown, WorldUp, LevelDown, LevelUp,
            // StartButton and BackButton.
            cheats.buttons = new[]
            {
                Build.Button("WorldDown", center, -400, 300), Build.Button("WorldUp", center, 400, 300),
                Build.Button("LevelDown", center, -400, 0), Build.Button("LevelUp", center, 400, 0),
                start, Build.Button("BackButton", Build.Anchor(cam, "UpperLeft"), 200, -200),
            };
            // The start button is also the one given focus when the screen is enabled.
            cheats.startButton = start;
        }
    }
}
