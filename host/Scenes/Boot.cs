/*
 * Builds the boot scenes in code: each method creates the scene's objects, adds the game's
 * components and fills in the fields an inspector would. Boot chains to Init through InitSplash's
 * nextScene. Init copies the two static switches that Program sets from the command line into
 * SaveManager. Splash builds MainController's camera rig, then the overlay rig and the focus and
 * sound managers.
 */
using UnityEngine;

namespace Host
{
    /// <summary>The boot scenes: the first scene (InitSplash), Init, Splash and Loading.</summary>
    public static partial class Scenes
    {
        /// <summary>The Init scene's SaveManager settings (its inspector values).</summary>
        public static bool DebugStart, AllowCheating;

        static void Boot()
        {
            Build.Obj("InitSplash").Add<InitSplash>().nextScene = "Init";
        }

        static void Init()
        {
            GameObject cam = Build.Obj("Camera");
            cam.Add<tk2dCamera>();
            Build.Obj("InitController").Add<InitController>().cam = cam.GetComponent<tk2dCamera>();
            SaveManager save = Build.Obj("SaveManager").Add<SaveManager>();
            // The switches are read only when Init is built, so they must be set before that scene
            // loads.
            save.useDebugStart = DebugStart;
            save.allowCheating = AllowCheating;
            Build.Obj("CloudOnceManager").Add<CloudOnceManager>();
            Build.Obj("CuriousFacebook").Add<CuriousFacebook>();
        }

        /// <summary>The persistent rigs: MainController, the splash, overlays, focus and sound.</summary>
        static void Splash()
        {
            GameObject main = Build.Obj("MainController");
            GameObject cam = Build.Camera("Camera", main);
            GameObject center = Build.Anchor(cam, "MiddleCenter");
            tk2dSlicedSprite tooltipBG = Build.Obj("TooltipBG", center, 0, 0, -10).Add<tk2dSlicedSprite>();
            tooltipBG.color = Color.black;
            tk2dSprite fade = Build.Sprite("Fade1", center, 0, 0, -5);
            fade.color = Color.black;
            // The FPS readout hangs 100 right of and 50 below the camera's upper-left anchor.
            GameObject fps = Build.Obj("FPS", Build.Anchor(cam, "UpperLeft"), 100, -50);
            fps.Add<tk2dTextMesh>();
            fps.Add<HUDFPS>();
            MainController mc = main.Add<MainController>();
            mc.cam = cam.GetComponent<tk2dCamera>();
            mc.FPS = fps;
            mc.fades = new[] { fade };
            mc.tooltipBG = tooltipBG;
            mc.splash = Build.Obj("Splash").Add<Splash>();

            OverlayRig();
            GameObject focus = Build.Obj("FocusManager");
            focus.Add<BoxCollider>().enabled = false;
            focus.Add<FocusManager>();
            Build.Obj("SoundManager").Add<SoundManager>();
        }

        /// <summary>The persistent overlay manager, named as the game finds it, far from any level.</summary>
        static void OverlayRig()
        {
            // The root goes on GameAssets.UILayer here, and the loop further down does the same
            // for its children, because Build.Obj leaves every object's layer unset.
            GameObject root = Build.Obj("Overlay Manager", null, 0, -1000000, 0);
            root.layer = GameAssets.UILayer;
            GameObject cam = Build.Camera("overlayCamera", root, "OverlayCamera");
            GameObject center = Build.Anchor(cam, "MiddleCenter");
            GameObject block = Build.Obj("InputBlock", center, 0, 0, -20);
            // The input block's collider spans the whole screen, and the object starts inactive.
            block.Add<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1);
            block.SetActive(false);
            // The upper-left anchor is at (-width/2, height/2) from the camera, so an offset of
            // (150, -80) from it puts Coins just inside the top-left corner of the screen.
            GameObject coins = Build.Sprite("Coins", Build.Anchor(cam, "UpperLeft"), 150, -80).gameObject;
            Build.Text("Text", coins, 60, 0);
            GameObject templates = Build.Obj("Templates", root);
            // Everything under Templates starts inactive; the Flytext and FlyCoin objects made
            // under it are handed to the manager below.
            templates.SetActive(false);
            GameObject flytext = Build.Text("Flytext", templates).gameObject;
            GameObject flycoin = Build.Sprite("FlyCoin", templates).gameObject;
            Build.Text("Text", flycoin).gameObject.SetActive(false);
            Build.Obj("Particle", flycoin).Add<ParticleSystem>().gameObject.SetActive(false);
            // GetComponentsInChildren with true also returns inactive objects and the root itself,
            // so the templates and the input block get the UI layer too.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = GameAssets.UILayer;

            OverlayManager om = root.Add<OverlayManager>();
            om.centerAnchor = center;
            om.coins = coins;
            om.flytext = flytext;
            om.flycoin = flycoin;
            om.InputBlock = block;
        }

        static void Loading()
        {
            Build.Obj("LoadingController").Add<LoadingController>();
        }
    }
}
