/*
 * Builds the Game scene around a MainController that is already running. It keeps the player's
 * layer out of collisions with layer 13, fetches the per-run GameAssets and hooks a per-frame
 * printer of the player's cell. It then builds the HUD under a far-off UI camera and hands its
 * parts to GameUIManager and Scoring. Last, it creates the game and crud cameras and a LevelLoader
 * wired to all of these. ShowPlayerCell runs on each engine frame and keeps the last printed
 * player and cell in static fields.
 */
using System;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The Game scene: the HUD under GameUIManager (its camera far from the level, on the UI layer),
        /// LevelLoader with the assets it names, Scoring, and the game and crud cameras. The level is
        /// MainController's levelName in its worldIndex.
        /// </summary>
        static void Game()
        {
            // Without a MainController, the scene is left empty after the error is logged.
            if (UnityEngine.Object.FindObjectOfType<MainController>() == null)
            {
                Debug.LogError("The Game scene needs the game running: boot, then pick a world and a level.");
                return;
            }
            // The project's layer collision matrix: the blocks' PreCollider (layer 13) never meets the player.
            Physics.IgnoreLayerCollision(GameAssets.PlayerLayer, 13);
            GameAssets assets = GameAssets.Get();
            // Removing the hook before adding it keeps a single ShowPlayerCell hook however often
            // the scene is loaded; removing a handler that was never added does nothing.
            Engine.FrameHooks -= ShowPlayerCell;
            Engine.FrameHooks += ShowPlayerCell;

            GameObject root = Build.Obj("GameUIManager");
            GameObject uiCam = Build.Camera("tk2dCamera", root);
            // The UI camera sits a million units left of the origin, keeping the HUD objects far
            // from anything the level places.
            uiCam.transform.localPosition = new Vector3(-1000000, 0, 0);
            GameObject hud = Build.Obj("HUD", uiCam);
            GameObject hpBar = Build.Obj("HPBar", hud, -500, 950);
            hpBar.Add<tk2dClippedSprite>();
            GameObject hpMask = Build.Obj("HPMask", hpBar, 80);
            tk2dTextMesh score = Build.Text("Score", hud, 0, 950);
            tk2dSprite star = Build.Sprite("Star", hud, 200, 950);
            tk2dUIItem pause = Build.Button("PauseButton", hud, 650, 930);
            GameObject tab = Build.Obj("Tab", hud, 225, -900);
            tk2dUIItem tabButton = Build.Button("TabButton", tab, -120);
            GameObject weapon = Build.Sprite("Weapon", tab, 100).gameObject;
            Build.Text("Text", weapon, 0, -60);
            GameObject bomb = Build.Sprite("Bomb", tab, 250).gameObject;
            Build.Text("Text", bomb, 0, -60);
            GameObject smartBomb = Build.Obj("SmartBomb", tab, 400);
            tk2dUIItem smartBombButton = Build.Button("SmartbombButton", smartBomb);
            GameObject[] pillbugs = new GameObject[3];
            // There are three pillbug slots, at x -650, -550 and -450, each with a Fill sprite
            // that starts scaled to zero.
            for (int i = 0; i < 3; i++)
            {
                pillbugs[i] = Build.Sprite("Pillbug" + (i + 1), hud, -650 + 100 * i, 830).gameObject;
                Build.Sprite("Fill", pillbugs[i]).transform.localScale = Vector3.zero;
            }
            GameObject crud = Build.Sprite("CrudHUD", hud, -300, 830).gameObject;
            crud.Add<tk2dSpriteFromTexture>();
            GameObject crudFill = Build.Sprite("Fill", crud).gameObject;
            crudFill.Add<tk2dSpriteFromTexture>();
            crudFill.transform.localScale = Vector3.zero;
            // All HUD objects, inactive ones included, go on the UI layer, which
            // Player.TriggerCheck ignores.
            foreach (Transform t in uiCam.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = GameAssets.UILayer;

            GameUIManager gum = root.Add<GameUIManager>();
            gum.buttons = new[] { pause, tabButton, smartBombButton };
            gum.hpbar = hpBar.GetComponent<tk2dClippedSprite>();
            gum.hpmask = hpMask;
            gum.HUD = new[] { hud.transform };
            gum.smartbombhud = smartBomb;
            gum.bombhud = bomb;
            gum.weaponhud = weapon;
            gum.pillbughud = pillbugs;
            gum.crudhud = crud;

            Scoring scoring = Build.Obj("Scoring").Add<Scoring>();
            scoring.starhud = star;
            scoring.scorehud = score;

            // Both cameras are built at the world origin, each with its own nine anchors.
            GameObject gameCam = Build.Camera("GameCamera");
            GameObject crudCam = Build.Camera("CrudCamera");

            // The level's cell (0,0) sits half a view left of and below the origin: LevelLoader keeps the game
            // camera's centre between 0 and the level's size less one view (LevelLoader.cs:2470-2490).
            LevelLoader loader = Build.Obj("LevelLoader", null, -Screen.width / 2f, -Screen.height / 2f).Add<LevelLoader>();
            // These collections and animation libraries are the same objects on every load of this
            // scene until the engine is reset, because GameAssets.Get returns the cached set.
            loader.GameCollection = assets.Game;
            loader.PhilCollection = assets.Phil;
            loader.PillbugCollection = assets.Pillbug;
            loader.PortalCollection = assets.Portal;
            loader.PrincessCollection = assets.Princess;
            loader.SlugCollection = assets.Slug;
            loader.StenchlingCollection = assets.Stenchling;
            loader.WormCollection = assets.Worm;
            loader.PortalAnimation = assets.PortalAnim;
            loader.PillbugAnimation = assets.PillbugAnim;
            loader.ConveyorAnimation = assets.ConveyorAnim;
            loader.CoinAnimation = assets.CoinAnim;
            loader.PrincessAnimation = assets.PrincessAnim;
            loader.SlugAnimation = assets.SlugAnim;
            loader.WormAnimation = assets.WormAnim;
            loader.StenchlingAnimation = assets.StenchlingAnim;
            loader.CoronaAnimation = assets.CoronaAnim;
            loader.MaskMaterial = assets.MaskMaterial;
            loader.gameuimanager = gum;
            // Clone copies only the array, so the loader's array can be changed without touching
            // the cached one; the prefab objects themselves are shared.
            loader.particles = (GameObject[])assets.Particles.Clone();
            loader.UICamera = uiCam.GetComponent<Camera>();
            loader.GameCamera = gameCam.GetComponent<Camera>();
            loader.CrudCamera = crudCam.GetComponent<Camera>();
            loader.player_prefab = assets.PlayerPrefab;
            loader.stenchmanPrefab = assets.StenchmanPrefab;
            loader.hankPrefab = assets.HankPrefab;
        }

        /// <summary>
        /// These hold the last player and cell printed. The instance is compared too, so a new
        /// Player after a level reload prints even when it stands on the same cell.
        /// </summary>
        static Player shownPlayer;
        static int shownX, shownY;

        /// <summary>Prints the player's cell each time the player comes to rest on a new one.</summary>
        static void ShowPlayerCell()
        {
            Player p = Player.instance;
            // Nothing prints while the player moves, hops or teleports, so only resting cells are
            // reported: a move from 3,4 to 4,4 prints "[player] 4,4" once it ends, and standing
            // still prints nothing more.
            if (p == null || p.isMoving || p.isHopping || p.isTeleporting) return;
            if (p == shownPlayer && p.x == shownX && p.y == shownY) return;
            shownPlayer = p;
            shownX = p.x;
            shownY = p.y;
            Engine.Log("[player] " + p.x + "," + p.y);
        }
    }
}
