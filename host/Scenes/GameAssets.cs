using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The assets the Game scene's LevelLoader names in its inspector: placeholder sprite collections,
    /// animation libraries, the particle prefabs and the player, stenchman and Hank prefabs. They are
    /// made once per run, outside the scene (Engine.AssetScope), as Unity keeps project assets.
    /// </summary>
    internal sealed class GameAssets
    {
        /// <summary>The player's physics layer; layer 13 (the blocks' PreCollider) is kept off it.</summary>
        internal const int PlayerLayer = 8;
        /// <summary>The UI layer: Player.TriggerCheck ignores it (Player.cs:3666).</summary>
        internal const int UILayer = 9;

        static GameAssets cached;

        static GameAssets() { Engine.ResetHooks += () => cached = null; }

        internal static GameAssets Get() { return cached ?? (cached = new GameAssets()); }

        internal readonly tk2dSpriteCollectionData Game, Phil, Pillbug, Portal, Princess, Slug, Stenchling, Worm;
        internal readonly tk2dSpriteAnimation PortalAnim, PillbugAnim, ConveyorAnim, CoinAnim, PrincessAnim, SlugAnim,
            WormAnim, StenchlingAnim, CoronaAnim;
        internal readonly GameObject[] Particles = new GameObject[17];
        internal readonly GameObject PlayerPrefab, StenchmanPrefab, HankPrefab;
        internal readonly Material MaskMaterial = new Material();

        GameAssets()
        {
            Game = GameCollection();
            Phil = tk2dSpriteCollectionData.Create("PhilCollection");
            Pillbug = tk2dSpriteCollectionData.Create("PillbugCollection");
            Portal = tk2dSpriteCollectionData.Create("PortalCollection");
            Princess = tk2dSpriteCollectionData.Create("PrincessCollection");
            Slug = tk2dSpriteCollectionData.Create("SlugCollection");
            Stenchling = tk2dSpriteCollectionData.Create("StenchlingCollection");
            Worm = tk2dSpriteCollectionData.Create("WormCollection");

            const tk2dSpriteAnimationClip.WrapMode Loop = tk2dSpriteAnimationClip.WrapMode.Loop, Once = tk2dSpriteAnimationClip.WrapMode.Once;
            PortalAnim = Library("PortalAnimation", Loop, "idle");
            Clip(PortalAnim, Once, "close");
            PillbugAnim = Library("PillbugAnimation", Loop, "eyes", "shake");
            ConveyorAnim = Library("ConveyorAnimation", Loop, "up", "left", "down");
            CoinAnim = Library("CoinAnimation", Loop, "spin");
            PrincessAnim = Library("PrincessAnimation", Loop, "Idle");
            CoronaAnim = Library("CoronaAnimation", Loop, "1", "2", "3", "4");
            WormAnim = Library("WormAnimation", Loop, "Idle");
            Clip(WormAnim, Once, "Hit", "Death");
            // Hit clips must end: Boid.Movement waits while one plays (Boid.cs:313-318).
            SlugAnim = Library("SlugAnimation", Loop, "Forward", "Backward", "Left");
            Clip(SlugAnim, Once, "HitForward", "HitBackward", "HitLeft", "DeathForward", "DeathBackward", "DeathLeft");
            StenchlingAnim = Library("StenchlingAnimation", Loop, "Forward", "Backward", "Right");
            Clip(StenchlingAnim, Once, "HitForward", "HitBackward", "HitRight", "DeathForward", "DeathBackward", "DeathRight");

            using (Engine.AssetScope())
            {
                for (int i = 0; i < Particles.Length; i++) Particles[i] = OneShot("Particle" + i);
                // The stink cloud is replayed whenever it stops (LevelLoader.cs:2553); the enemy trails are
                // paused with the game: neither may destroy itself when it is not playing.
                Particles[7] = Looping("StinkCloud");
                Particles[10] = Trail("StinkTrail");
                Particles[11] = Trail("SlimeTrail");
                Particles[16] = Looping("Fuse");
                GameObject snotball = MakeSnotball();
                PlayerPrefab = MakePlayer();
                StenchmanPrefab = MakeStenchman(snotball);
                HankPrefab = MakeHank(snotball, OneShot("Smoke"));
            }
        }

        /// <summary>
        /// Tiles, blocks, pick-ups and their parts. Block sprites hang from their tile's top-left corner
        /// and reach 52 below the cell (the art's front face), so a block's collider, which keeps the
        /// centre fitted to its sprite, covers its cell (Block.cs:117-120).
        /// </summary>
        static tk2dSpriteCollectionData GameCollection()
        {
            tk2dSpriteCollectionData c = tk2dSpriteCollectionData.Create("GameCollection");
            foreach (string set in new[] { "Toxic", "Candy", "Toys", "Flora" })
                for (int n = 1; n <= 40; n++) Block(c, "Steel_" + set + "_" + n);
            Block(c, "Grass_1_1");
            for (int a = 1; a <= 4; a++)
                for (int b = 1; b <= 16; b++) Block(c, "Grass_" + a + "_" + b);
            for (int n = 1; n <= 3; n++)
            {
                Block(c, "Wood-Walls_" + n);
                Block(c, "Stone-Walls_" + n);
            }
            c.DefineSprite("spikes_1", 128, 24);
            c.DefineSprite("spikes_3", 128, 24);
            c.DefineSprite("spikes_2", 24, 128);
            c.DefineSprite("spikes_4", 24, 128);
            return c;
        }

        static void Block(tk2dSpriteCollectionData c, string name)
        {
            int id = c.DefineSprite(name, 128, 180);
            c.spriteDefinitions[id].center = new Vector2(64, -90);
        }

        static tk2dSpriteAnimation Library(string name, tk2dSpriteAnimationClip.WrapMode wrap, params string[] clips)
        {
            tk2dSpriteAnimation lib = tk2dSpriteAnimation.Create(name);
            Clip(lib, wrap, clips);
            return lib;
        }

        static void Clip(tk2dSpriteAnimation lib, tk2dSpriteAnimationClip.WrapMode wrap, params string[] clips)
        {
            foreach (string clip in clips) lib.AddClip(clip, 30, 10, wrap);
        }

        static GameObject OneShot(string name)
        {
            GameObject go = new GameObject(name);
            ParticleSystem ps = go.AddComponent<ParticleSystem>();
            ps.loop = false;
            ps.duration = 1f;
            ps.startLifetime = 1f;
            go.AddComponent<ParticleSystemScuttle>();
            return go;
        }

        static GameObject Looping(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<ParticleSystem>();
            return go;
        }

        static GameObject Trail(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<ParticleSystem>().startLifetime = 3f;
            go.AddComponent<ParticleTrail>();
            return go;
        }

        static void Trigger(GameObject go, Vector3 size)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = Vector3.zero;
            box.size = size;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
        }

        /// <summary>
        /// The player: Player and Phil on the root, a trigger that touches pick-ups on its own cell and no
        /// neighbouring block at rest, the layered animation under "Anim", and the hidden shock sprites.
        /// </summary>
        GameObject MakePlayer()
        {
            GameObject root = new GameObject("Player");
            root.layer = PlayerLayer;
            root.AddComponent<Player>();
            root.AddComponent<Phil>();
            Trigger(root, new Vector3(80, 40, 512));
            SpiffyAnimation anim = Build.Obj("Anim", root).AddComponent<SpiffyAnimation>();
            anim.dataPath = "Spiffy/Phil";
            anim.spriteCollection = Phil;
            foreach (string shock in new[] { "ShockFront", "ShockMid", "ShockBack" })
            {
                tk2dSprite sprite = Build.Sprite(shock, root);
                sprite.SetSprite(Phil, "Phil_" + shock);
                sprite.gameObject.SetActive(false);
            }
            return root;
        }

        /// <summary>A snotball shows a sprite: the player's trigger check reads its name (Player.cs:3671).</summary>
        static GameObject MakeSnotball()
        {
            GameObject go = new GameObject("Snotball");
            go.AddComponent<tk2dSprite>().SetSprite("Snotball");
            Trigger(go, new Vector3(32, 32, 512));
            go.AddComponent<Snotball>();
            return go;
        }

        static tk2dSpriteAnimator Animated(GameObject go, string library, string[] loops, string[] once)
        {
            go.AddComponent<tk2dSprite>();
            tk2dSpriteAnimation lib = Library(library, tk2dSpriteAnimationClip.WrapMode.Loop, loops);
            Clip(lib, tk2dSpriteAnimationClip.WrapMode.Once, once);
            tk2dSpriteAnimator animator = go.AddComponent<tk2dSpriteAnimator>();
            animator.Library = lib;
            return animator;
        }

        /// <summary>
        /// A gun that fires down the screen: a snotball flies along its own -up, and is turned 90
        /// degrees from its shooter (Stenchman.cs:79, Hank.cs:169).
        /// </summary>
        static void Shooter(GameObject root, string name, float x, float y)
        {
            Build.Obj(name, root, x, y).transform.localRotation = Quaternion.Euler(0, 0, -90);
        }

        /// <summary>A stenchman stands on a block and fires snotballs down from its Shooter1.</summary>
        static GameObject MakeStenchman(GameObject snotball)
        {
            GameObject root = new GameObject("Stenchman");
            Animated(root, "StenchmanAnimation", new[] { "idle" }, new[] { "fire", "death" });
            root.AddComponent<Stenchman>().SnotballPrefab = snotball;
            Shooter(root, "Shooter1", 0, 40);
            return root;
        }

        /// <summary>
        /// Hank, the boss of Level_4_25: his picture, as big as his collider (his moves stop where
        /// its edge meets the arena's, Hank.cs:135-150), his health bar and five guns firing down.
        /// </summary>
        static GameObject MakeHank(GameObject snotball, GameObject smoke)
        {
            GameObject root = new GameObject("Hank");
            Animated(root, "HankAnimation", new[] { "idle", "rage_loop" }, new[] { "fire", "hit", "rage_start", "death" });
            tk2dSpriteCollectionData art = tk2dSpriteCollectionData.Create("HankCollection");
            art.DefineSprite("Hank", 400, 300);
            root.GetComponent<tk2dSprite>().SetSprite(art, "Hank");
            Trigger(root, new Vector3(400, 300, 512));
            root.AddComponent<Rigidbody2D>();
            Hank hank = root.AddComponent<Hank>();
            hank.SnotballPrefab = snotball;
            hank.SmokeParticle = smoke;
            Build.Sprite("HP_FG", root, 0, 200);
            Build.Obj("HP_BAR", root, 0, 200).AddComponent<tk2dClippedSprite>();
            for (int i = 1; i <= 5; i++) Shooter(root, "Shooter" + i, -200 + 100 * (i - 1), -100);
            return root;
        }
    }
}
