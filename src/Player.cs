public class Player: UnityEngine.MonoBehaviour
{
    // Player's current facing. 1 = up, 2 = right, 3 = down, 4 = left.
    [UnityEngine.HideInInspector]
    public int currFacing = 2;
    /// <summary>
    /// Current health, kept between 0 and playerHPMax by UpdateHealth, which also redraws the HUD
    /// bar from it and calls CheckDeath after every change.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float playerHP;
    /// <summary>
    /// Set in Start from the slot's armor level as 100 + (LevelArmor - 1) * 25, so level 1 gives
    /// 100 and level 3 gives 150.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float playerHPMax;
    /// <summary>
    /// Speed in local units per second that Movement feeds to MoveTowards; after each finished cell
    /// it becomes moveSpeedBoost while a boost is held, otherwise moveSpeed, and fireWeapon resets
    /// it to moveSpeed.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float moveSpeedCurr;
    /// <summary>
    /// Base rolling speed, 600 from Start; with 128-unit cells one cell takes about 0.21 s.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float moveSpeed;
    [UnityEngine.HideInInspector]
    public float moveSpeedSlime;
    /// <summary>
    /// Boosted speed from the slot's speed level: moveSpeed + (LevelSpeed - 1) * 200, so level 2
    /// gives 800 and level 1 gives no gain.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float moveSpeedBoost;
    /// <summary>
    /// Direction being boosted, or -1 for none. Swipe sets it when the first swipe of a touch
    /// matches the current roll; Movement drops it once a cell ends in another direction, and stops
    /// and firing clear it.
    /// </summary>
    private int boostedDirection = -1;
    /// <summary>
    /// Raised when a touch begins and lowered at the end of Swipe and in ClearTouches, so only the
    /// first swipe of one touch can set a boost.
    /// </summary>
    private bool canBoostSwipe;
    /// <summary>
    /// Scene singletons located by type once in Start; the methods that use them assume they were
    /// found.
    /// </summary>
    private Scoring scoring;
    private OverlayManager overlayManager;
    private MainController mainController;
    private LevelLoader levelLoader;
    private GameUIManager gameuimanager;
    /// <summary>
    /// Static handle to the most recent Player to run Awake.
    /// </summary>
    public static Player instance;

    // The player's X position.
    public int x;

    // The player's Y position.
    public int y;
    /// <summary>
    /// Cell the current move started from. HopBack snaps x and y back to it; Movement resets it at
    /// the start of every cell and again at the midpoint once the new cell is taken, and
    /// CheckIntroTut seeds it.
    /// </summary>
    private int startx;
    private int starty;

    // Whether the player is allowed to get input.
    [UnityEngine.HideInInspector]
    public bool inputDisabled = true;
    // Whether the player is moving or not.
    public bool isMoving;
    /// <summary>
    /// Set before every HopBack and cleared when it ends; while set, Swipe only queues a turn and
    /// neither ForcedSwipe nor Tap starts a move.
    /// </summary>
    public bool isHopping;
    /// <summary>
    /// True from the start of a cell until Movement passes the cell's midpoint; Tap can hop back
    /// only inside that window.
    /// </summary>
    public bool canHop;
    /// <summary>
    /// Request to stop at the next cell boundary, set by Tap and cleared by swipes; Movement reads
    /// it before rolling on and also skips the damage from spikes, worms and lasers while it is
    /// set.
    /// </summary>
    public bool tapStop;
    /// <summary>
    /// Queued direction, 0 for none, from a swipe made while moving or hopping; Movement turns into
    /// it when passable, HopBack starts it after returning, and stops use it as the new facing.
    /// </summary>
    private int potentialMovement;
    /// <summary>
    /// Cells crossed since the direction last changed; Movement allows an early mid-cell turn only
    /// when it is above 0.
    /// </summary>
    private int spacesMovedInCurrentDirection;
    /// <summary>
    /// Direction of the last completed cell, set to 0 after a hop back so the next Movement resets
    /// the cell counter.
    /// </summary>
    private int lastMovedDirection;
    /// <summary>
    /// True while a conveyor tile is carrying the player; Swipe then only turns an idle player or
    /// queues the direction, unless the swipe points at an adjacent wormhole tile.
    /// </summary>
    private bool isConveyoring;
    /// <summary>
    /// Set by CheckPotential when the inspected neighbour has a one-way conveyor layer and cleared
    /// at the start of each Movement; while set, Swipe queues even a swipe in the current
    /// direction.
    /// </summary>
    private bool allowConveyorPotential;
    /// <summary>
    /// Direction pushed by ForcedSwipe; the next Movement takes it in place of its own argument and
    /// clears it back to 0.
    /// </summary>
    private int conveyorMovement;
    /// <summary>
    /// Animation rig found under the "Anim" child; groups and sequences on it are switched by name,
    /// so every visual change in this class goes through it.
    /// </summary>
    [UnityEngine.HideInInspector]
    public SpiffyAnimation playerSpiffy;
    /// <summary>
    /// Phil component whose flipSide(1) or flipSide(-1) mirrors the sprites; left-facing animations
    /// reuse the right-facing sequences with -1.
    /// </summary>
    private Phil flip;

    // Lists of our current smart bombs and megabombs.
    public System.Collections.Generic.List<Weapon_Bomb> bombs = new System.Collections.Generic.List<Weapon_Bomb>();
    /// <summary>
    /// Bombs already placed; Bomb skips dropping on a cell that either list occupies, pruning
    /// destroyed entries while it scans.
    /// </summary>
    public System.Collections.Generic.List<Weapon_MegaBomb> megabombs = new System.Collections.Generic.List<Weapon_MegaBomb>();
    /// <summary>
    /// Alternates between "A" and "B" on each punch to choose the punch animation.
    /// </summary>
    private string punchType = "A";
    public int punchCycle = 1;
    /// <summary>
    /// Active weapon: 0 fist, 1 pea, 2 laser, 3 barf, 4 missile, matching the cases in fireWeapon
    /// and UpdateAmmo.
    /// </summary>
    private int currWeapon;
    /// <summary>
    /// Shots left for currWeapon; Update switches back to the fist once it is 0 and no fire
    /// animation is playing.
    /// </summary>
    private int weaponAmmo;
    /// <summary>
    /// Megabombs are dropped before ordinary bombs, and the HUD shows the megabomb count whenever
    /// it is above 0.
    /// </summary>
    private int megabombAmmo;
    private int bombAmmo;
    public bool gameOver;
    /// <summary>
    /// Seconds until the next shot is allowed, counted down in Update while the game is not paused.
    /// </summary>
    private float weaponCooldown;
    /// <summary>
    /// Seconds during which Swipe ignores input after a shot, taken from weaponData and counted
    /// down in Update.
    /// </summary>
    private float weaponRooted;
    /// <summary>
    /// Blocks the input handlers, the start of Movement and even UpdateHealth; tutorial prompts,
    /// the exit, death and the game end set it, and their completion paths clear it.
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool gamePaused;
    /// <summary>
    /// Recomputed every Update: true while moving on or beside an exit or wormhole tile; PhilDeath
    /// also sets it.
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool cantPause;
    /// <summary>
    /// Raised for the duration of a hit flash; UpdateHealth ignores changes while it is set unless
    /// ignoreInvul is passed.
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool invulnerable;
    /// <summary>
    /// True from the start of Teleport until the first Movement after it finishes a cell; meanwhile
    /// the collider is off, Swipe only queues and Movement ignores tapStop.
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool isTeleporting;
    /// <summary>
    /// Set on touching the crud; WinGame then saves it and shows the crud screen.
    /// </summary>
    private bool crudCollected;
    /// <summary>
    /// Pillbugs collected this level; three or more earn a star in DetermineStats, and the count
    /// fills the HUD icons.
    /// </summary>
    private int pillbugsPickedUp;
    /// <summary>
    /// Battlecry state: a fire animation clears battlecryHeard and zeroes both counters, and Update
    /// plays one random voice line about a second later.
    /// </summary>
    private float battlecryIncrement;
    private float battlecryTimer;
    private bool battlecryHeard = true;

    // Touch controls
    private UnityEngine.Vector2 startPos;

    // Prototype touch controls
    private bool couldBeSwipe;

    // Prototype touch controls
    private bool couldBeTap;

    // Prototype touch controls
    private float minSwipeDist = 0.045f * UnityEngine.Screen.width;
    /// <summary>
    /// Seconds with two fingers down while the touch could still be a tap, accumulated in Update;
    /// EndedPhase needs at least doubleTapDurationThreshold, 0.025 s, to call DoubleTap.
    /// </summary>
    private float doubleTapDuration;
    private float doubleTapDurationThreshold = 0.025f;
    /// <summary>
    /// Punches on wood and stone counted separately; past 12 a popup tutorial is shown and the
    /// counter resets.
    /// </summary>
    private int punchDidNoDmgWood;
    private int punchDidNoDmgStone;
    /// <summary>
    /// Blocks all input reading in Update while handleTutorialControls replays controls; separate
    /// from inputDisabled, which the action methods check.
    /// </summary>
    private bool InputsDisabled;
    /// <summary>
    /// Set after Q or R is pressed during editor play so the return triggers once.
    /// </summary>
    private bool EditorDisabled;
    public bool isTutorial;
    /// <summary>
    /// Controls the current tutorial waits for, in order; a single empty string means nothing is
    /// required.
    /// </summary>
    private string[] checkControls;
    /// <summary>
    /// Log of control names from AddControl, such as "Swipe-2" or "DSwipe-1"; CheckControl matches
    /// its tail against checkControls. Cleared on Android and iPhone when a touch ends.
    /// </summary>
    public System.Collections.Generic.List<string> controlsPressed = new System.Collections.Generic.List<string>();
    /// <summary>
    /// Seconds a tutorial with no required control has been shown, or -1 when idle; Update hides
    /// the prompt after tutorialDuration, 3 s.
    /// </summary>
    private float tutorialTimer = -1;
    private float tutorialDuration = 3f;
    public bool powerResist;
    private bool powerInvul;
    /// <summary>
    /// Decremented on every CheckControl that is not blocked by an animation; at 0 or below the
    /// tutorial counts as passed. int.MaxValue keeps it from reaching 0 in practice; Tutorial4 sets
    /// it to 2.
    /// </summary>
    private int skipTutorialCountdown = int.MaxValue;
    /// <summary>
    /// When false, a skipped tutorial does not replay its controls in handleTutorialControls.
    /// </summary>
    private bool useTutorialControlsOnSkip = true;
    /// <summary>
    /// Tween moving the sprite to or from the switch offset; it is killed before a new one starts
    /// and before HopBack places the sprite.
    /// </summary>
    private Holoville.HOTween.Tweener switchTween;
    /// <summary>
    /// Upward sprite offset, in local units, while standing on a switch tile.
    /// </summary>
    private float switchOffset = 36f;
    /// <summary>
    /// Dummy property tweened to 0 so HOTween can serve as a timer for EndTheGame and shock
    /// flashes.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float TweenFloat;
    /// <summary>
    /// Set by EndTheGame; WinGame then pays coins and loads the outro instead of the victory
    /// screen.
    /// </summary>
    private bool GameComplete;
    /// <summary>
    /// Coins picked up this level, saved only by EarnCoins.
    /// </summary>
    private int CoinsEarned;
    /// <summary>
    /// Weapon pickups hidden rather than destroyed, so PhilContinue can restore any whose collider
    /// is still disabled.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> PickedUpObjects = new System.Collections.Generic.List<UnityEngine.GameObject>();
    /// <summary>
    /// Set for 3 s after a continue; damage, conveyor pushes, spikes and block stops are skipped
    /// while it is on.
    /// </summary>
    public bool GhostMode;
    private string currentTutorialName;
    //active tutorial name is stored here, so we can use it in the tutorial controls below.

    void Awake()
    {
        instance = this;
    }

    void OnDisable()
    {
        UnityEngine.Time.timeScale = 1.0f;
        //if our time scale is .1f, reset it our parent is deactivated.
    }

    // Use this for initialization
    void Start()
    {
        // Speeds are in the level's local units per second; one cell spans 128 units.
        moveSpeedCurr = 600.0f;
        moveSpeed = 600.0f;
        moveSpeedSlime = 300.0f;
        // Each singleton is looked up by type once; a missing one leaves its field null for the
        // rest of the level.
        scoring = UnityEngine.Object.FindObjectOfType(typeof (Scoring)) as Scoring;
        overlayManager = UnityEngine.Object.FindObjectOfType(typeof (OverlayManager)) as OverlayManager;
        mainController = UnityEngine.Object.FindObjectOfType(typeof (MainController)) as MainController;
        levelLoader = UnityEngine.Object.FindObjectOfType(typeof (LevelLoader)) as LevelLoader;
        gameuimanager = UnityEngine.Object.FindObjectOfType(typeof (GameUIManager)) as GameUIManager;
        playerSpiffy = this.transform.Find("Anim").GetComponent<SpiffyAnimation>();
        flip = this.GetComponent<Phil>();
        // Starts with the mask and gun groups hidden and the foot sprites frozen on frame 2.
        HideMask();
        HideGun();
        AdjustFoot();
        CoinsEarned = 0;

        // Our HUD is inactive by default, we do this so we're not doing our HUD updates every frame.
        // This forces us to update at start, so everything looks proper.

        // Update Health
        playerHPMax = 100+(SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelArmor-1)*25;
        moveSpeedBoost = moveSpeed + (SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelSpeed-1)*200;
        // resetHealth fills HP to the new maximum and ignoreInvul bypasses invulnerability, so the
        // HUD bar starts full; UpdateHealth still does nothing if gamePaused is already set.
        UpdateHealth(0, true, true);

        // Update Ammo
        UpdateAmmo();
    }

    // Handling the initial tutorial in LevelLoader just became easier!
    public void CheckIntroTut()
    {
        // Seeds startx and starty so a HopBack caused by the tutorial pause returns to the spawn
        // cell.
        startx = x;
        starty = y;
        // Entries read "trigger-name", and trigger "0" marks a prompt for level start. Only the
        // first such entry is shown; it is removed so it is not shown again, and the loop breaks
        // so the removal cannot disturb the index.
        for (var i = 0; i < levelLoader.tutorialData.Count; i++)
        {
            // Split("-"[0]) splits on the '-' character, so "0-Tutorial1" gives "0" and
            // "Tutorial1".
            var currTut = levelLoader.tutorialData[i].Split("-"[0]);
            if (currTut[0] == "0")
            {
                levelLoader.tutorialData.RemoveAt(i);
                // Any earlier prompt and its timer are cleared before the new prompt is shown and
                // its required controls are set.
                overlayManager.HideTutorial();
                tutorialTimer = -1;
                overlayManager.ShowTutorial(currTut[1], 0);
                SetTutorial(currTut[1]);
                break;
            }
        }
    }

    /// <summary>
    /// Outside binding to allow button controls to emulate physical movement on platforms without one.
    /// ONLY FOR MOBILE PLATFORMS!
    /// </summary>
    /// <param name="direction">Direction we are going to move.</param>
    public void StartRoll(string direction)
    {
        // Maps "up", "right", "down" and "left" to directions 1 to 4; any other string does
        // nothing. Routing through Swipe keeps tutorial logging and every movement rule.
        if (direction == "up")
        {
            Swipe(1);
        }
        if (direction == "right")
        {
            Swipe(2);
        }
        if (direction == "down")
        {
            Swipe(3);
        }
        if (direction == "left")
        {
            Swipe(4);
        }
    }

    /// <summary>
    /// Show the stink mask.
    /// </summary>
    private void ShowMask()
    {
        playerSpiffy.ShowGroup("Mask");
    }

    /// <summary>
    /// Hide the stink mask.
    /// </summary>
    private void HideMask()
    {
        playerSpiffy.HideGroup("Mask");
    }

    private void HideGun()
    {
        playerSpiffy.ShowGroup("No Gun");
        playerSpiffy.HideGroup("Gun");
    }

    private void ShowGun(int gun)
    {
        playerSpiffy.ShowGroup("Gun");
        playerSpiffy.HideGroup("No Gun");
        AdjustGun(gun);
    }

    private void AdjustFoot()
    {
        // Freezes every animated sprite in "FootParts" on frame 2.
        var foot = 2;
        var sGroup = playerSpiffy.groups["FootParts"];
        foreach (var sprite in sGroup.sprites)
        {
            if (sprite.animatedSprite)
            {
                sprite.animatedSprite.SetFrame(foot);
                sprite.animatedSprite.Stop();
            }
        }
    }

    private void AdjustGun(int gun)
    {
        var sGroup = playerSpiffy.groups["GunParts"];
        foreach (var sprite in sGroup.sprites)
        {
            if (sprite.animatedSprite)
            {
                // The frame index equals the weapon number, so the pea (1) shows frame 1 and the
                // missile (4) frame 4.
                sprite.animatedSprite.SetFrame(gun);
                sprite.animatedSprite.Stop();
            }
        }
    }

    private void ToggleSlowMo()
    {
        // Any time scale other than exactly 1 goes back to 1, so the toggle also recovers from
        // other values.
        UnityEngine.Time.timeScale = (UnityEngine.Time.timeScale == 1) ? 0.1f : 1;
    }

    private void BeganPhase(UnityEngine.Vector2 position, int touchNum = -1)
    {
        // Debug builds toggle slow motion when four fingers are down as a touch begins.
        if (SaveManager.DebugBuild)
        {
            if (UnityEngine.Input.touches.Length == 4)
            {
                ToggleSlowMo();
            }
        }
        // Touches that land on a UI button never start a gesture.
        if (DidTapButton())
        {
            return;
        }

        //process only current touch
        if (touchNum == 0)
        {
            // Only the first touch starts a gesture: it may still become a swipe or a tap, and its
            // first swipe may boost.
            canBoostSwipe = true;
            couldBeSwipe = true;
            couldBeTap = true;
            doubleTapDuration = 0.0f;
            startPos = position;
        }
    }

    private void MovedPhase(UnityEngine.Vector2 position, int touchNum = -1)
    {
        if (DidTapButton())
        {
            return;
        }

        //process only current touch
        if (touchNum != 0)
        {
            return;
        }
        if (couldBeSwipe)
        {
            // Example: minSwipeDist is 4.5% of screen width, 48.6 px on a 1080-px screen; a drag
            // of (60, 20) px has length 63.2, passes the threshold, is mostly horizontal and
            // positive, and becomes Swipe(2).
            var realtouch = position - startPos;
            float realDistance = realtouch.magnitude;
            if (realDistance > minSwipeDist)
            {
                // The larger axis decides the direction; an exact tie counts as vertical.
                if (UnityEngine.Mathf.Abs(realtouch.x) > UnityEngine.Mathf.Abs(realtouch.y))
                {
                    if (UnityEngine.Mathf.Sign(realtouch.x) > 0)
                    {
                        // Cumulative Swipe
                        if (UnityEngine.Input.touchCount == 2)
                        {
                            // With exactly two fingers down the drag becomes DoubleSwipe and
                            // startPos is not moved.
                            DoubleSwipe(2);
                       }
                        else
                        {
                            Swipe(2);
                            // Moving startPos to the current point lets one long drag produce a
                            // further swipe each time it covers minSwipeDist again.
                            this.startPos = position;
                        }
                    }
                    else
                    {
                        // Cumulative Swipe
                        if (UnityEngine.Input.touchCount == 2)
                        {
                            DoubleSwipe(4);
                        }
                        else
                        {
                            Swipe(4);
                            this.startPos = position;
                        }
                    }
                }
                else
                {
                    if (UnityEngine.Mathf.Sign(realtouch.y) > 0)
                    {
                        // Cumulative Swipe
                        if (UnityEngine.Input.touchCount == 2)
                        {
                            DoubleSwipe(1);
                        }
                        else
                        {
                            Swipe(1);
                            this.startPos = position;
                        }
                    }
                    else
                    {
                        // Cumulative Swipe
                        if (UnityEngine.Input.touchCount == 2)
                        {
                            DoubleSwipe(3);
                        }
                        else
                        {
                            Swipe(3);
                            this.startPos = position;
                        }
                    }
                }
                couldBeTap = false;
                //if we've moved too far it couldn't possibly be a tap.
            }
        }
    }

    private void EndedPhase(UnityEngine.Vector2 position, int touchNum = -1)
    {
        if (DidTapButton())
        {
            return;
        }

        // Touches other than the first keep a distance of 0, so for them only couldBeTap decides
        // whether a tap fires.
        var realtouch = new UnityEngine.Vector2(0, 0);
        float realDistance = 0;

        //process only current touch
        if (touchNum == 0)
        {
            realtouch = position - startPos;
            realDistance = realtouch.magnitude;
        }
        if (couldBeTap && realDistance < minSwipeDist)
        {
            // A tap counts as double when two fingers are still down at release and they were down
            // together for at least 0.025 s of the touch.
            if (UnityEngine.Input.touchCount == 2 && doubleTapDuration >= doubleTapDurationThreshold)
            {
                DoubleTap();
            }
            else
            {
                Tap();
            }
        }
        // Every ended or cancelled touch clears the gesture flags, so a second finger lifting also
        // ends the first finger's gesture.
        ClearTouches();

        // we're done, process
    }

    private void ClearTouches()
    {
        // Clear any controls that have been pressed
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
            // On touch platforms the control log is emptied after each gesture; elsewhere it is
            // kept.
            controlsPressed.Clear();
        }
        canBoostSwipe = false;
        couldBeSwipe = false;
        couldBeTap = false;
    }

    private void AddControl(string control)
    {
        // Each control is logged even while paused, which is how tutorials see inputs the paused
        // game does not act on.
        controlsPressed.Add(control);
        if (isTutorial)
        {
            // While a tutorial prompt is up, each new control is checked at once.
            CheckControl();
        }
    }

    public void CheckControl()
    {
        //We're periodically checking while tutorial animations are playing
        //just have to block control checks
        if (OverlayManager.isTutorialAnimating)
        {
            return;
        }
        //Has the player been told before enough to just skip this tutorial?
        skipTutorialCountdown--;
        // When the countdown runs out the prompt passes whatever was pressed, with skipped set so
        // the replay can be suppressed.
        if (skipTutorialCountdown <= 0)
        {
            CheckControlSuccess(true);
            return;
        }
        // Compares the newest log entries with checkControls from the end backwards. Example:
        // checkControls {"Swipe-2", "Swipe-1"} and a log ending "Tap", "Swipe-2", "Swipe-1"
        // compares "Swipe-1" and then "Swipe-2" and succeeds; a log shorter than the list is not
        // compared here.
        if (controlsPressed.Count >= checkControls.Length)
        {
            bool success = true;
            var idx = controlsPressed.Count - 1;

            for (var i = checkControls.Length - 1; i >= 0; i--)
            {
                if (controlsPressed[idx] != checkControls[i])
                {
                    success = false;
                }
                // Special calculation for the (DSwipe)
                if (controlsPressed[idx].IndexOf("DSwipe") != -1 && checkControls[i] == "DSwipe")
                {
                    // "DSwipe" accepts a logged double swipe in any direction, such as "DSwipe-3".
                    success = true;
                }
                // Special calculation for the (Swipe-2-Quick)
                if (controlsPressed[idx] == "Swipe-2" && checkControls[i] == "Swipe-2-Quick")
                {
                    // "Swipe-2-Quick" accepts a plain "Swipe-2"; only the replay differs.
                    success = true;
                }
                idx--;
            }

            if (success)
            {
                CheckControlSuccess();
            }
        }
        else if (checkControls[0] == string.Empty)
        {
            // Reached only when the log is shorter than the required list; a tutorial that
            // requires nothing passes here, which with its one empty entry means an empty log.
            CheckControlSuccess();
        }
    }

    private void CheckControlSuccess(bool skipped = false)
    {
        // Unpauses and leaves tutorial mode before replaying, because the inputs that passed the
        // prompt were only logged while paused; handleTutorialControls performs them now so the
        // move the player made still happens.
        overlayManager.HideTutorial();
        gamePaused = false;
        isTutorial = false;
        StartCoroutine(handleTutorialControls(checkControls, skipped));
    }

    private void SetTutorial(string tutorialName)
    {
        // stopPlayer decides whether the prompt pauses the player and hops back to the start cell;
        // Tutorial3 keeps the player where it is.
        bool stopPlayer = true;
        // Each prompt starts with no skip limit; only Tutorial4 lowers it.
        skipTutorialCountdown = int.MaxValue;
        currentTutorialName = tutorialName;
        switch (tutorialName)
        {
            case "Tutorial6": // Prompt do a single tap.
                checkControls = new [] {"Tap"};
                break;
            case "Tutorial7":
                checkControls = new [] {"Tap"};
                break;
            case "Tutorial11":
                checkControls = new [] {"Tap"};
                break;
            case "Tutorial8": // Prompt do a double tap.
                checkControls = new [] {"Double Tap"};
                break;
            case "Tutorial1": // Prompt to swipe right until we hit a wall
                checkControls = new [] {"Swipe-2"};
                break;
            case "Tutorial5": // Prompt to swipe down until we hit a wall
                checkControls = new [] {"Swipe-3"};
                break;
            case "Tutorial2": // Prompt to swipe up until we hit a wall
                checkControls = new [] {"Swipe-1"};
                break;
            case "Tutorial9": // Prompt to use a double swipe until we move in that direction
                checkControls = new [] {"DSwipe"};
                break;
            case "Tutorial3": // Prompt to swipe left until we hit the barrier
                stopPlayer = false; // Don't scold the player for going left
                checkControls = new [] {"Swipe-4"};
                break;
            case "Tutorial4": // Prompt to swipe right then up, first world first level is known tutorial
                checkControls = new [] {"Swipe-2", "Swipe-1"};
                skipTutorialCountdown = 2;
                useTutorialControlsOnSkip = false;
                break;
            case "Tutorial12":
            case "Tutorial13":
            case "Tutorial14":
            case "Tutorial15":
                checkControls = new [] { "Tap"};
                break;
            case "Tutorial16":
                checkControls = new[] { "Swipe-2-Quick" };
                break;
            case "Popup1":
            case "Popup2":
            case "Tutorial17":
            case "Tutorial10":
                checkControls = new[] { string.Empty };
                break;
            default:
                // Names without a case close the overlay, unpause and require nothing, returning
                // before any pausing.
                overlayManager.HideTutorial();
                gamePaused = false;
                isTutorial = false;
                checkControls = new [] {string.Empty};
                return;
        }
        // Prompts with nothing to perform do not pause; they start the 3 s timer that Update
        // counts, after which they close themselves.
        if (checkControls.Length <= 0)
        {
            tutorialTimer = 0;
            return;
        }
        if (checkControls[0] == string.Empty)
        {
            tutorialTimer = 0;
            return;
        }
        if (stopPlayer)
        {
            // Pauses, enters tutorial mode, clears any queued turn and tapStop, stops every
            // running coroutine including Movement, and hops back to startx and starty while the
            // prompt shows. HopBack does not check gamePaused, so it completes during the pause.
            gamePaused = true;
            isTutorial = true;
            // if rolling, move back to starting position
            if (SoundManager.isPlayingSound("rolling_loop"))
            {
                SoundManager.PlaySound("skid");
            }
            isHopping = true;
            isMoving = true;
            tapStop = false;
            potentialMovement = 0;
            StopAllCoroutines();
            StartCoroutine(HopBack());
        }
        else
        {
            // Without the hop, a cell already being crossed is finished; the next Movement sees
            // gamePaused, sets isMoving and ends, and handleTutorialControls later resumes the
            // roll.
            gamePaused = true;
            isTutorial = true;
            tapStop = false;
        }
    }

    private System.Collections.IEnumerator handleTutorialControls(string[] controls, bool skipped = false)
    {
        // Skipped prompts replay nothing when useTutorialControlsOnSkip is false, and prompts
        // requiring nothing have nothing to replay.
        if (skipped && !useTutorialControlsOnSkip)
        {
            yield break;
        }
        if (controls.Length <= 0)
        {
            yield break;
        }
        if (controls[0] == string.Empty)
        {
            yield break;
        }
        if (controls.Length > 1)
        {
            // Multi-step sequences start from an empty log, since each replayed Swipe logs itself
            // again.
            controlsPressed.Clear();
        }
        // Real input is shut out of Update until the replay ends.
        InputsDisabled = true;
        if (isMoving)
        {
            // Resumes a roll that stalled on the pause, in the current facing, before the replayed
            // controls are applied.
            StartCoroutine(Movement(currFacing));
        }
        foreach (var con in controls)
        {
            switch (con)
            {
                case "Tap":
                    UnityEngine.Debug.Log(currentTutorialName);
                    // The Tutorial11 tap is not replayed; the tutorial name is written to the log
                    // either way.
                    if (currentTutorialName != "Tutorial11")
                    {
                           Tap();
                    }
                    break;
                case "Double Tap":
                    DoubleTap();
                    break;
                case "DSwipe-1":
                    DoubleSwipe(1);
                    break;
                case "DSwipe-2":
                    DoubleSwipe(2);
                    break;
                case "DSwipe-3":
                    DoubleSwipe(3);
                    break;
                case "DSwipe-4":
                    DoubleSwipe(4);
                    break;
                case "Swipe-1":
                    Swipe(1);
                    // Replayed swipes are spaced by 0.25 s, so in a sequence like Tutorial4 the
                    // second swipe arrives after the first has set the player rolling and is
                    // treated as a turn request if the roll has not stopped.
                    yield return new UnityEngine.WaitForSeconds(0.25f);
                    break;
                case "Swipe-2":
                    Swipe(2);
                    yield return new UnityEngine.WaitForSeconds(0.25f);
                    break;
                case "Swipe-3":
                    Swipe(3);
                    yield return new UnityEngine.WaitForSeconds(0.25f);
                    break;
                case "Swipe-4":
                    Swipe(4);
                    yield return new UnityEngine.WaitForSeconds(0.25f);
                    break;
                // The quick variant swipes right without any wait.
                case "Swipe-2-Quick":
                    Swipe(2);
                    break;
            }
        }
        // Yields at least one frame before real input is read again.
        yield return new UnityEngine.WaitForSeconds(0);
        InputsDisabled = false;
    }

    private void Bomb()
    {
        if (gamePaused)
        {
            return;
        }
        if (inputDisabled)
        {
            return;
        }

        // A bomb is placed only where neither list already has one.
        var dropBomb = true;


        // Check to see if a bomb exists at this location.
        for (var i = 0; i < bombs.Count; i++)
        {
            // Destroyed bombs compare equal to null in Unity; they are removed and i is stepped
            // back so the next entry is not skipped.
            if (bombs[i] == null)
            {
                bombs.RemoveAt(i);
                i--;
            }
            else if (bombs[i].x == x && bombs[i].y == y)
            {
                dropBomb = false;
                break;
            }
        }

        // Check to see if a megabomb exists at this location.
        for (var i = 0; i < megabombs.Count; i++)
        {
            if (megabombs[i] == null)
            {
                megabombs.RemoveAt(i);
                i--;
            }
            else if (megabombs[i].x == x && megabombs[i].y == y)
            {
                dropBomb = false;
                break;
            }
        }

        // Megabombs take priority: with 1 megabomb and 3 bombs the megabomb is dropped first and
        // the bombs wait.
        if (dropBomb && megabombAmmo > 0)
        {
            SoundManager.PlaySound("drop_bomb");
            megabombAmmo--;
            // Placed under levelLoader at (x * 128 + 64, y * 128 - 16, y), so cell (2, 3) gives
            // (320, 368, 3), and the component is given the cell as x and y.
            var megaBombGameObject = new UnityEngine.GameObject("MegaBomb");
            megaBombGameObject.transform.parent = levelLoader.transform;
            // Set our position here, because we're going to use it for all our bombing needs.
            megaBombGameObject.transform.localPosition = new UnityEngine.Vector3((x * 128)+64, (y * 128)-16, y);
            megaBombGameObject.AddComponent<Weapon_MegaBomb>();
            var megaBomb = megaBombGameObject.GetComponent<Weapon_MegaBomb>();
            megaBomb.x = x;
            megaBomb.y = y;
            megabombs.Add(megaBomb);

            // particles[16] is parented to the bomb object so it moves and is destroyed with it.
            var particle = UnityEngine.Object.Instantiate(levelLoader.particles[16]) as UnityEngine.GameObject;
            particle.transform.parent = megaBombGameObject.transform;
            particle.transform.localPosition = new UnityEngine.Vector3(-30, 42, -1);
            particle.transform.localRotation = UnityEngine.Quaternion.Euler(300, -90, 0);
        }
        else if (dropBomb && bombAmmo > 0)
        {
            SoundManager.PlaySound("drop_bomb");
            bombAmmo--;
            var bombGameObject = new UnityEngine.GameObject("Bomb");
            bombGameObject.transform.parent = levelLoader.transform;
            // Set our position here, because we're going to use it for all our bombing needs.
            bombGameObject.transform.localPosition = new UnityEngine.Vector3((x * 128)+64, (y * 128)-16, y);
            bombGameObject.AddComponent<Weapon_Bomb>();
            var bomb = bombGameObject.GetComponent<Weapon_Bomb>();
            bomb.x = x;
            bomb.y = y;
            bombs.Add(bomb);

            var particle = UnityEngine.Object.Instantiate(levelLoader.particles[16]) as UnityEngine.GameObject;
            particle.transform.parent = bombGameObject.transform;
            particle.transform.localPosition = new UnityEngine.Vector3(-30, 42, -1);
            particle.transform.localRotation = UnityEngine.Quaternion.Euler(300, -90, 0);
        }
        // The HUD is refreshed even when nothing was dropped.
        UpdateAmmo();
    }

    public void SmartBomb()
    {
        if (gamePaused)
        {
            return;
        }
        if (inputDisabled)
        {
            return;
        }
    }

    private bool DidTapButton()
    {
        // Only runs while a finger is down, so with no touches nothing counts as a button tap.
        if (UnityEngine.Input.touchCount > 0)
        {
            // Checks the HUD camera, then the overlay camera: the first touch on Android and
            // iPhone, or the mouse position elsewhere, becomes a world point, a ray is cast along
            // the camera's forward from its near plane, and any hit object whose name contains
            // "Button" returns true.
            var mainCam =
            UnityEngine.GameObject.Find("GameUIManager").transform.Find("tk2dCamera").
            GetComponent<UnityEngine.Camera>();
            UnityEngine.Vector3 position;
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android ||
            UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                position = mainCam.ScreenToWorldPoint(UnityEngine.Input.GetTouch(0).position);
            }
            else
            {
                position = mainCam.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
            }
            UnityEngine.GameObject hitObject = null;
            UnityEngine.RaycastHit[] hit;
            //do a ray cast...
            var ray = new UnityEngine.Ray(position + mainCam.transform.forward * mainCam.nearClipPlane,
            mainCam.transform.forward);
            hit = UnityEngine.Physics.RaycastAll(ray);
            // Draws the ray for 10 s in the Scene view; it has no effect on the result.
            UnityEngine.Debug.DrawRay(ray.origin, ray.direction * 9999, UnityEngine.Color.red, 10);
            // to iterate all the hitObjects thrown back by the ray cast
            for (var i = 0; i < hit.Length; i++)
            {
                var h = hit[i];
                hitObject = h.transform.gameObject;
                if (hitObject.name.IndexOf("Button", System.StringComparison.Ordinal) != -1)
                {
                    return true;
                }
            }

            mainCam =
            UnityEngine.GameObject.Find("Overlay Manager").transform.Find("overlayCamera").
            GetComponent<UnityEngine.Camera>();
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android ||
            UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                position = mainCam.ScreenToWorldPoint(UnityEngine.Input.GetTouch(0).position);
            }
            else
            {
                position = mainCam.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
            }
            hitObject = null;
            //do a ray cast...
            ray = new UnityEngine.Ray(position + mainCam.transform.forward * mainCam.nearClipPlane,
            mainCam.transform.forward);
            hit = UnityEngine.Physics.RaycastAll(ray);
            UnityEngine.Debug.DrawRay(ray.origin, ray.direction * 9999, UnityEngine.Color.red, 10);
            // to iterate all the hitObjects thrown back by the ray cast
            for (var i = 0; i < hit.Length; i++)
            {
                var h = hit[i];
                hitObject = h.transform.gameObject;
                if (hitObject.name.IndexOf("Button", System.StringComparison.Ordinal) != -1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void Tap()
    {
        // In a tutorial the tap is only logged, and this happens before the button test, so a tap
        // on a button also counts toward the prompt.
        if (isTutorial)
        {
            AddControl("Tap");
            return;
        }

        if (DidTapButton())
        {
            return;
        }

        if (gamePaused)
        {
            return;
        }

        // A tap during a teleport only asks the move after it to stop.
        if (isTeleporting)
        {
            tapStop = true;
            return;
        }
        if (inputDisabled)
        {
            return;
        }

        // Every accepted tap requests a stop at the next cell boundary.
        tapStop = true;
        // Check current movement.
        if (isMoving && !isHopping && canHop && !isConveyoring)
        {
            // if rolling, move back to starting position
            if (SoundManager.isPlayingSound("rolling_loop"))
            {
                SoundManager.PlaySound("skid");
            }
            // During the first half of a cell (canHop) and off a conveyor, the tap reverses at
            // once: the skid plays if rolling, every coroutine stops and HopBack returns to the
            // start cell. Past the midpoint only tapStop applies.
            isHopping = true;
            isMoving = true;
            StopAllCoroutines();
            StartCoroutine(HopBack());
        }
        else if (!isMoving && !isHopping)
            //Otherwise if we're not moving, fire a round from our currently active weapon.
        {
            // Standing still, a tap fires the current weapon instead.
            fireWeapon(currWeapon);
        }
    }

    private void DoubleTap()
    {
        // Logged before any guard, unlike Tap's own early return, so it is recorded while paused
        // and reaches CheckControl in tutorials.
        AddControl("Double Tap");
        // Drop all bombs
        if (gamePaused)
        {
            return;
        }
        if (inputDisabled)
        {
            return;
        }
        // Bomb repeats the pause and input checks itself.
        Bomb();
    }

    private void ForcedSwipe(int Direction)
    {
        // Ghost mode ignores conveyor pushes.
        if (GhostMode)
        {
            return;
        }

        tapStop = false;
        // The direction is parked in conveyorMovement; a running Movement chain picks it up on its
        // next cell, so a new coroutine starts only when the player is idle.
        conveyorMovement = Direction;
        if (!isHopping && !isMoving)
        {
            StartCoroutine(Movement(Direction));
        }
    }

    private void Swipe(int Direction)
    {
        // Logged first, so paused tutorials still see the swipe.
        AddControl("Swipe-" + Direction);
        // Calculate a movement if we're not moving or hopping.
        if (gamePaused)
        {
            return;
        }

        // Break any game rules if we're currently preforming a tap.

        if (isConveyoring)
        {
            // While riding a conveyor, a swipe toward an adjacent wormhole tile ends the ride so
            // the swipe is handled normally below; the bounds tests keep edge cells from reading
            // outside tileMap.
            if (Direction == 1)
            {
                if (y + 1 < levelLoader.mapHeight && levelLoader.tileMap[x, y + 1].objectLayer == LevelLoader.tWorm)
                {
                    isConveyoring = false;
                }
            }
            else if (Direction == 2)
            {
                if (x + 1 < levelLoader.mapWidth && levelLoader.tileMap[x + 1, y].objectLayer == LevelLoader.tWorm)
                {
                    isConveyoring = false;
                }
            }
            else if (Direction == 3)
            {
                if (y - 1 >= 0 && levelLoader.tileMap[x, y - 1].objectLayer == LevelLoader.tWorm)
                {
                    isConveyoring = false;
                }
            }
            else if (Direction == 4)
            {
                if (x - 1 >= 0 && levelLoader.tileMap[x - 1, y].objectLayer == LevelLoader.tWorm)
                {
                    isConveyoring = false;
                }
            }
        }

        if (isTeleporting || isConveyoring)
        {
            // During a teleport or conveyor ride a swipe only turns an idle player, or queues the
            // direction and cancels a pending stop.
            if (!isMoving)
            {
                currFacing = Direction;
                PlayAnimation("idle", Direction);
            }
            else
            {
                tapStop = false;
                potentialMovement = Direction;
            }
            return;
        }

        if (inputDisabled)
        {
            return;
        }

        // Firing roots the player for weaponRooted seconds.
        if (weaponRooted > 0)
        {
            return;
        }

        tapStop = false;
        // Any accepted swipe sets levelLoader.stinkStarted.
        levelLoader.stinkStarted = true;
        // Set our new potential movement, if we're already moving or hopping.
        if (!isHopping)
        {
            // Idle: drop any stale queue and start the first Movement. Example: rolling right and
            // swiping up queues 1 as a turn; swiping right again with the touch's first swipe sets
            // a boost, and the following cells run at moveSpeedBoost.
            if (!isMoving)
            {
                potentialMovement = 0;
                // This is where we initiate movement for the first time.
                StartCoroutine(Movement(Direction));
            }
            else
                if (currFacing != Direction || allowConveyorPotential)
                {
                    // A different direction, or any direction after CheckPotential saw a conveyor,
                    // becomes the queued turn.
                    potentialMovement = Direction;
                }
                else
                    if (currFacing == Direction && canBoostSwipe)
                    {
                        boostedDirection = Direction;
                    }
        }
        else
            if (currFacing != Direction || allowConveyorPotential)
            {
                // While hopping back, the swipe is queued and HopBack starts it on arrival.
                potentialMovement = Direction;
            }
        // Any swipe that reaches here uses up the touch's single chance to boost.
        canBoostSwipe = false;
    }

    private void DoubleSwipe(int Direction)
    {
        // Logged as "DSwipe-" plus the direction, which CheckControl accepts for a "DSwipe"
        // requirement.
        AddControl("DSwipe-" + Direction);
        if (gamePaused)
        {
            return;
        }

        if (inputDisabled)
        {
            return;
        }
        // If we're not already moving forward, just face the direction

        if (!isMoving)
        {
            // Idle: turn in place without moving.
            currFacing = Direction;
            PlayAnimation("idle", Direction);
        }
        else
            // Otherwise, transition to hopping.
        {
            if (SoundManager.isPlayingSound("rolling_loop"))
            {
                SoundManager.PlaySound("skid");
            }
            // Moving: face the new direction and hop back to the start cell, where the hop
            // animation already shows the new facing.
            currFacing = Direction;
            isHopping = true;
            isMoving = true;
            StopAllCoroutines();
            StartCoroutine(HopBack());
        }
    }

    /// <summary>
    /// Returns the logical position to startx and starty at once and animates the body there over
    /// about 0.2 s, since t grows by 5 per second, then clears the move flags, handles the tile and
    /// runs any queued direction. Every caller stops all coroutines first, so it is the only mover
    /// while it runs.
    /// </summary>
    public System.Collections.IEnumerator HopBack(string anim = "hop")
    {
        x = startx;
        y = starty;
        // Target at the resting height, (x * 128 + 64, y * 128 + 24, y); cell (2, 3) gives (320,
        // 408, 3).
        var start = new UnityEngine.Vector3((startx*128)+64, (starty*128) + 24, starty);
        // Lets us kill the tween to set the position if we plan on moving too soon
        if (switchTween != null)
        {
            switchTween.Kill();
        }
        // On a switch tile the sprite is raised by switchOffset instantly, since the switch tween
        // was just killed.
        if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tSwitch)
        {
            // We set the position to position instantly so there's no delay check
            playerSpiffy.transform.localPosition =
                    new UnityEngine.Vector3(0f,switchOffset, 0f);
        }
        else
        {
            playerSpiffy.transform.localPosition = UnityEngine.Vector3.zero;
        }

        PlayAnimation(anim, currFacing);
        var t = 0.0f;
        // end holds the current position, so the lerp runs from here to start.
        var end = transform.localPosition;
        while (t < 1)
        {
            t += UnityEngine.Time.deltaTime * 5;
            if (t > 1)
            {
                t = 1;
            }
            transform.localPosition = UnityEngine.Vector3.Lerp(end, start, t);
            yield return null;
        }
        // Clearing both flags before the tile check lets conveyors and wormholes start fresh
        // Movements.
        isHopping = false;
        isMoving = false;

        // Just in case we're where a special tile is.
        CheckCurrentTileHop();

        // Zero differs from every direction, so the next Movement resets
        // spacesMovedInCurrentDirection.
        lastMovedDirection = 0;

        // IF WE HAVE A POTENTIAL MOVEMENT, GET IT IN HERE!
        if (potentialMovement != 0)
        {
            // A direction queued during the hop starts now; the coroutine runs up to its first
            // yield before potentialMovement is cleared here.
            StartCoroutine(Movement(potentialMovement));
            potentialMovement = 0;
        }
    }

    private void CheckCurrentTileHop()
    {
        // Immidiately check if we're a portal
        if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tExit)
        {
            // After a hop, an exit is entered, or a one-way conveyor pushes the player on; unlike
            // CheckConveyor this path does not set isConveyoring.
            EnterExit();
        }
        else if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayUp)
        {
            ForcedSwipe(1);
        }
        else if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayRight)
        {
            ForcedSwipe(2);
        }
        else if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayDown)
        {
            ForcedSwipe(3);
        }
        else if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayLeft)
        {
            ForcedSwipe(4);
        }
        // On a wormhole, the map is scanned column by column for another tile with the same object
        // and value layers; the first one found is the destination, and the tile's own x and y are
        // compared with the player's to skip the entrance.
        if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tWorm)
        {
            TileData currentTile;
            var tileArray = levelLoader.tileMap;
            var x0 = 0;
            var width = tileArray.GetLength(0);
            var y0 = 0;
            var height = tileArray.GetLength(1);
            for (var i = x0; i < width; i++)
            {
                for (var j = y0; j < height; j++)
                {
                    currentTile = tileArray[i, j];
                    if (levelLoader.tileMap[x, y].objectLayer == currentTile.objectLayer
                        && currentTile.valueLayer == levelLoader.tileMap[x, y].valueLayer)
                    {
                        if (currentTile.x != x || currentTile.y != y)
                        {
                            StartCoroutine(Teleport(currentTile.x, currentTile.y,
                                                    currentTile.objectSprite.GetComponent<Boid>()));
                            return;
                        }
                    }
                }
            }
        }
    }

    private System.Collections.IEnumerator Teleport(int tx, int ty, Boid boid)
    {
        // Does nothing while paused.
        if (gamePaused)
        {
            yield break;
        }
        // The collider is off for the whole trip, so no triggers fire until Movement turns it back
        // on.
        GetComponent<UnityEngine.Collider>().enabled = false;
        tapStop = false;

        inputDisabled = true;
        isTeleporting = true;
        PlayAnimation("roll", currFacing);
        // Exit animation: rise 75 units in 0.15 s, then drop to 45 below the start and shrink to 0
        // over 0.3 s; the 0.6 s wait covers both.
        Holoville.HOTween.HOTween.To(transform, 0.15f,
                                     new Holoville.HOTween.TweenParms().Prop("localPosition",
                                                                             transform.localPosition +
                                                                             UnityEngine.Vector3.up*75).
                                     Ease(Holoville.HOTween.EaseType.EaseOutCubic));
        Holoville.HOTween.HOTween.To(transform, 0.30f,
                                     new Holoville.HOTween.TweenParms().Delay(0.15f).Prop("localPosition",
                                                                                          transform.localPosition -
                                                                                          UnityEngine.Vector3.up*45).
                                     Prop("localScale", new UnityEngine.Vector3(0, 0, 0)).Ease(
                                     Holoville.HOTween.EaseType.EaseInCubic));
        SoundManager.PlaySound("in_wormhole");
        yield return new UnityEngine.WaitForSeconds(0.6f);
        SoundManager.PlaySound("out_wormhole");
        // The logical cell changes only after the wait; the body reappears 45 units below the
        // destination's resting point.
        x = tx;
        y = ty;
        transform.localPosition = new UnityEngine.Vector3((x*128)+64, (y*128)+24, y) - UnityEngine.Vector3.up*45.0f;
        // particles[15] marks the arrival point, one unit closer in z.
        var particle = UnityEngine.Object.Instantiate(levelLoader.particles[15]) as UnityEngine.GameObject;
        particle.transform.position = new UnityEngine.Vector3(transform.position.x,
                                                              transform.position.y + 16.0f,
                                                              transform.position.z - 1);

        // Arrival: grow back while rising 95 units, ending 50 above the resting point, then drop
        // to (x * 128 + 64, y * 128 + 24, y) after 0.3 s and call TeleportComplete.
        Holoville.HOTween.HOTween.To(transform, 0.30f,
                                     new Holoville.HOTween.TweenParms().Prop("localPosition",
                                                                             transform.localPosition +
                                                                             UnityEngine.Vector3.up*95).
                                     Prop("localScale", new UnityEngine.Vector3(1, 1, 1)).Ease(
                                     Holoville.HOTween.EaseType.EaseOutCubic));
        Holoville.HOTween.HOTween.To(transform, 0.15f,
                                     new Holoville.HOTween.TweenParms().Delay(0.30f).Prop("localPosition",
                                                                                          new UnityEngine.Vector3((x*128)+64,
                                                                                                                  (y*128)+24,
                                                                                                                  y)).
                                     Ease(Holoville.HOTween.EaseType.EaseInCubic).OnComplete(TeleportComplete));
    }

    public bool CheckPushable(int Direction)
    {
        // Casts one cell, 128 units, from the world position in world up, right, down or left and
        // reports whether any collider on the ray carries a pushable Block; other direction values
        // return false.
        var p = transform.position;
        if (Direction == 1)
        {
            UnityEngine.Debug.DrawRay(p,UnityEngine.Vector3.up*128, UnityEngine.Color.red, 2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(p, UnityEngine.Vector3.up, 128))
            {
                if (hit.collider.GetComponent<Block>() &&
                    hit.collider.GetComponent<Block>().pushable)
                {
                return true;
                }
            }
        }
        else if (Direction == 2)
        {
            UnityEngine.Debug.DrawRay(p,UnityEngine.Vector3.right*128, UnityEngine.Color.red, 2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(p, UnityEngine.Vector3.right, 128))
            {
                if (hit.collider.GetComponent<Block>() &&
                    hit.collider.GetComponent<Block>().pushable)
                {
                return true;
                }
            }
        }
        else if (Direction == 3)
        {
            UnityEngine.Debug.DrawRay(p,UnityEngine.Vector3.down*128, UnityEngine.Color.red, 2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(p, UnityEngine.Vector3.down, 128))
            {
                if (hit.collider.GetComponent<Block>() &&
                    hit.collider.GetComponent<Block>().pushable)
                {
                return true;
                }
            }
        }
        else if (Direction == 4)
        {
            UnityEngine.Debug.DrawRay(p,UnityEngine.Vector3.left*128, UnityEngine.Color.red, 2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(p, UnityEngine.Vector3.left, 128))
            {
                if (hit.collider.GetComponent<Block>() &&
                    hit.collider.GetComponent<Block>().pushable)
                {
                return true;
                }
            }
        }
        return false;
    }

    private void TeleportComplete(Holoville.HOTween.TweenEvent e)
    {
        // Arrival clears the move flags, then rolls on in the current facing if that neighbour is
        // free and not a pushable block; otherwise in the first such direction in the order up,
        // right, down, left. If none qualifies the player stays put.
        isMoving = false;
        isHopping = false;

        var Potent = new System.Collections.Generic.List<int>();
        Potent.Add(1);
        Potent.Add(2);
        Potent.Add(3);
        Potent.Add(4);
        if (CheckPotential(currFacing, false) == 0 && !CheckPushable(currFacing))
        {
            StartCoroutine(Movement(currFacing));
        }
        else
        {
            foreach (var direction in Potent)
            {
                if (CheckPotential(direction, false) == 0 && !CheckPushable(direction))
                {
                    StartCoroutine(Movement(direction));
                    break;
                }
            }
        }
        // Input returns here, but isTeleporting stays set until the next Movement completes a
        // cell.
        inputDisabled = false;
    }

    /// <summary>
    /// Rolls exactly one cell, then restarts itself for the next, so a continuous roll is a chain
    /// of coroutines. Each run picks its direction from a conveyor push, a queued turn or its
    /// argument, checks the target cell, moves there frame by frame, takes the cell at the midpoint
    /// and handles the tile on arrival. Blocks, stop requests and damage end the chain with yield
    /// break or hand off to HopBack.
    /// </summary>
    public System.Collections.IEnumerator Movement(int Direction)
    {
        bool directionDefinedByConveyor = false;
        // Changing direction restarts the count used for early turns.
        if (Direction != lastMovedDirection)
        {
            spacesMovedInCurrentDirection = 0;
        }

        // Paused: isMoving is set so handleTutorialControls knows to resume the roll.
        if (gamePaused)
        {
            isMoving = true;
            yield break;
        }

        if (conveyorMovement != 0)
        {
            // A conveyor push overrides the requested direction and disables early turns for this
            // cell.
            Direction = conveyorMovement;
            conveyorMovement = 0;
            directionDefinedByConveyor = true;
        }

        // Cleared here; CheckPotential below may set it again for the next neighbour.
        allowConveyorPotential = false;

        // The cell this run leaves from; HopBack returns here if interrupted before the midpoint.
        startx = x;
        starty = y;

        // Before we do anything, are we changing directions?
        if (potentialMovement != 0 && potentialMovement != Direction && !isTeleporting && !isConveyoring &&
            CheckPotential(potentialMovement, true, false) == 0)
        {
            // A queued turn replaces the direction at a cell boundary when the player could enter
            // that neighbour, judged with the player's collision list; teleports and conveyor
            // rides keep their direction.
            Direction = potentialMovement;
            potentialMovement = 0;
        }

        // Temporary
        var tempx = x;
        var tempy = y;

        // CheckPotential codes: 0 free, 1 blocked or off the map, 2 spike facing the player, 3
        // breaching wormhole, 5 occupied. Codes 2 and 3 still start the move so the damage lands
        // at the midpoint.
        var CheckMove = CheckPotential(Direction); // Pass 2 if we hit a spike, 0 if nothing

        if (CheckMove == 0 || CheckMove == 2 || CheckMove == 3)
        {
            // A pending stop ends the roll here unless teleporting; like a block, it leaves the
            // player facing the queued turn if any, otherwise the travel direction.
            if (!tapStop || isTeleporting)
            {
                isMoving = true;
                if (Direction == 1)
                {
                    tempy++;
                }
                else if (Direction == 2)
                {
                    tempx++;
                }
                else if (Direction == 3)
                {
                    tempy--;
                }
                else if (Direction == 4)
                {
                    tempx--;
                }
            }
            else
            {
                isMoving = false;
                tapStop = false;
                boostedDirection = -1;
                if (potentialMovement != 0)
                {
                    currFacing = potentialMovement;
                }
                else
                {
                    currFacing = Direction;
                }
                PlayAnimation("idle", currFacing);
                yield break;
            }
        }
        else
        {
            // Blocked: stop and face the queued turn or the travel direction, clearing the stop
            // request and the boost.
            isMoving = false;
            tapStop = false;
            boostedDirection = -1;
            if (potentialMovement != 0)
            {
                currFacing = potentialMovement;
            }
            else
            {
                currFacing = Direction;
            }
            PlayAnimation("idle", currFacing);
            yield break;
        }
        // PlayAnimation also sets currFacing to Direction.
        PlayAnimation("roll", Direction);


        // Lets us kill the tween to set the position if we plan on moving too soon
        if (switchTween != null)
        {
            switchTween.Kill();
        }
        // Brings the sprite back down from any switch offset over 0.1 s while rolling.
        switchTween =
            Holoville.HOTween.HOTween.To(playerSpiffy.transform, 0.1f,
                                         new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                         Holoville.HOTween.EaseType.Linear).Prop("localPosition",
                                                                                 UnityEngine.Vector3.zero));

        // Tap can hop back until the midpoint is passed.
        canHop = true;
        var changed = false;

        // Target world position; moving right from (2, 3) gives (384, 408, 3).
        var end = new UnityEngine.Vector3((tempx*128)+64, (tempy*128)+24, tempy);

        // Distances are taken from where this run starts, usually a cell centre: 128 units puts
        // the midpoint 64 from the end and the early-turn threshold at 76.8, so a turn may cut in
        // only within the first 51.2 units.
        var distanceBetweenCells = UnityEngine.Vector3.Distance(transform.localPosition, end);
        var halfDistanceBetweenCells = distanceBetweenCells * 0.5f;

        var changeDirectionThreshold = distanceBetweenCells * 0.6f;

        // Loops until the exact target is reached; MoveTowards returns the target itself once it
        // is within one step.
        while (transform.localPosition != end)
        {
            var distanceFromEnd = UnityEngine.Vector3.Distance(transform.localPosition, end);

            if (distanceFromEnd < halfDistanceBetweenCells)
            {
                // The midpoint work runs once per cell, guarded by changed.
                if (!changed)
                {
                    spacesMovedInCurrentDirection++;
                    var currX = x;
                    var currY = y;

                    if (Direction == 1)
                    {
                        currY++;
                    }
                    else if (Direction == 2)
                    {
                        currX++;
                    }
                    else if (Direction == 3)
                    {
                        currY--;
                    }
                    else if (Direction == 4)
                    {
                        currX--;
                    }

                    // Spike ahead: 34 damage and back to the start cell, unless a stop was
                    // requested.
                    if (CheckMove == 2 && !tapStop)
                    {
                        HitFlash(34);
                        isHopping = true;
                        isMoving = true;
                        StopAllCoroutines();
                        StartCoroutine(HopBack());
                        yield break;
                    }

                    // Breaching wormhole ahead: 15 damage and back, unless a stop was requested.
                    if (CheckMove == 3 && !tapStop)
                    {
                        HitFlash(15);
                        isHopping = true;
                        isMoving = true;
                        StopAllCoroutines();
                        StartCoroutine(HopBack());
                        yield break;
                    }

                    // A laser door ahead always sends the player back; its damage applies only
                    // without a pending stop.
                    if (CheckForgive(currX, currY))
                    {
                        isHopping = true;
                        isMoving = true;
                        StopAllCoroutines();
                        StartCoroutine(HopBack());
                        yield break;
                    }

                    // The new cell becomes the logical position and the start cell for later hop
                    // backs; past here, Tap only stops at the next boundary.
                    canHop = false;
                    changed = true;
                    if (Direction == 1)
                    {
                        y++;
                    }
                    else if (Direction == 2)
                    {
                        x++;
                    }
                    else if (Direction == 3)
                    {
                        y--;
                    }
                    else if (Direction == 4)
                    {
                        x--;
                    }
                    startx = x;
                    starty = y;

                    // Lets us kill the tween to set the position if we plan on moving too soon
                    if (switchTween != null)
                    {
                        switchTween.Kill();
                    }
                    // Taking a switch cell raises the sprite by switchOffset over 0.1 s.
                    if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tSwitch)
                    {
                        switchTween =
                            Holoville.HOTween.HOTween.To(playerSpiffy.transform, 0.1f,
                                             new Holoville.HOTween.TweenParms()
                                                 .AutoKill(true).Ease(Holoville.HOTween.EaseType.Linear)
                                                 .Prop("localPosition",new UnityEngine.Vector3(0f,switchOffset, 0f)));
                    }
                }
            }
            else if (!directionDefinedByConveyor && spacesMovedInCurrentDirection > 0 &&
                     isPerpendicular(potentialMovement, lastMovedDirection) &&
                     distanceFromEnd > changeDirectionThreshold &&
                     potentialMovement != 0 &&
                     potentialMovement != Direction
                     && CheckPotential(potentialMovement, true, true) == 0 &&
                     CheckPotentialFuture(Direction, potentialMovement, true, true) != 0)
            {
                // Early turn: within the first 40% of the cell, with at least one cell behind in
                // this direction and a queued turn perpendicular to it, the roll restarts in the
                // new direction from the current cell when that neighbour is passable and empty
                // but the same turn would be blocked one cell further on. This keeps the player
                // from overshooting a side opening.
                StopAllCoroutines();
                StartCoroutine(Movement(potentialMovement));
                yield break;
            }

            // Moves along the travel axis at moveSpeedCurr while easing the other axis back onto
            // the lane at the same rate, which straightens the path after an early turn. At 600
            // units per second and 60 frames per second each step is 10 units.
            var currentPosition = transform.localPosition;
            var correctedPosition = transform.localPosition;

            if (Direction == 1 || Direction == 3)
            {
                correctedPosition.x = end.x;
            }
            else
            {
                correctedPosition.y = end.y;
            }

            var movePosition = UnityEngine.Vector3.MoveTowards(correctedPosition,
                                                               end,
                                                               moveSpeedCurr*UnityEngine.Time.deltaTime);

            if (Direction == 1 || Direction == 3)
            {
                movePosition.x = UnityEngine.Vector3.MoveTowards(currentPosition,
                                                                 correctedPosition,
                                                                 moveSpeedCurr*UnityEngine.Time.deltaTime).x;
            }
            else
            {
                movePosition.y = UnityEngine.Vector3.MoveTowards(currentPosition,
                                                                 correctedPosition,
                                                                 moveSpeedCurr*UnityEngine.Time.deltaTime).y;
            }

            transform.localPosition = movePosition;

            yield return null;
        }

        // A boost survives only while the next cell continues the boosted direction.
        if (boostedDirection != Direction)
        {
            boostedDirection = -1;
        }

        if (boostedDirection != -1)
        {
            moveSpeedCurr = moveSpeedBoost;
        }
        else
        {
            moveSpeedCurr = moveSpeed;
        }

        // Conveyor riding ends per cell; CheckCurrentTile sets it again if the new cell is also a
        // conveyor.
        isConveyoring = false;

        // True when the tile took over through a wormhole teleport or an end-game stop, so the
        // chain ends. A conveyor instead sets conveyorMovement, and since isMoving is still true
        // it starts nothing itself; the Movement started below reads it.
        if (CheckCurrentTile())
        {
            yield break;
        }
        isMoving = false;

        // If we were teleporting turn it off when the tick finishes.
        if (isTeleporting)
        {
            // The first finished cell after a teleport ends it and re-enables the collider.
            isTeleporting = false;
            GetComponent<UnityEngine.Collider>().enabled = true;
        }

        // detect if we turned left, right, up, or down and reset that counter
        // last direction
        lastMovedDirection = Direction;
        // Recording the direction before chaining lets the next run tell a turn from a straight
        // continuation.
        StartCoroutine(Movement(Direction));
    }
    
    bool isPerpendicular(int dirA, int dirB)
    {
        // True when one direction is vertical (1 or 3) and the other horizontal (2 or 4); 0 or any
        // other value is never perpendicular.
        if ((dirA == 1 || dirA == 3) && (dirB == 2 || dirB == 4))
        {
            return true;
        }
        if ((dirB == 1 || dirB == 3) && (dirA == 2 || dirA == 4))
        {
            return true;
        }
        return false;
    }

    private UnityEngine.Vector3 SmoothApproach(UnityEngine.Vector3 pastPosition, UnityEngine.Vector3 pastTargetPosition, UnityEngine.Vector3 targetPosition,
                                               float speed)
    {
        // Exponential follow of a moving target: v is the target's step scaled by 1/t, and f, the
        // previous offset plus v, decays by e^-t. For a still target 100 units away with t = 0.1
        // it returns a point 90.5 units away.
        var t = UnityEngine.Time.deltaTime*speed;
        var v = (targetPosition - pastTargetPosition)/t;
        var f = pastPosition - pastTargetPosition + v;
        return targetPosition - v + f*UnityEngine.Mathf.Exp(-t);
    }

    // Destroy the Crud Block. Since we might be near it, it's best to use this as a delegate.
    private void DestroyCrudBlock(Holoville.HOTween.TweenEvent e)
    {
        SoundManager.PlaySound("bomb_explode");
        // The crud coordinates are floats, truncated to index the tile map.
        levelLoader.tileMap[(int)levelLoader.crudData.x, (int)levelLoader.crudData.y].objectSprite.
        GetComponent<Block>().KillBlock();
    }

    // Enable movement after we defeat the crud block.
    private void EnableMoveAfterCrudFind(Holoville.HOTween.TweenEvent e)
    {
        gamePaused = false;
    }

    private void EnterExit()
    {
        // Only the first arrival counts.
        if (gameOver)
        {
            return;
        }

        // Pauses play and freezes the current animation before the fall.
        gameOver = true;
        gamePaused = true;

        // Finish the animation
        playerSpiffy.PauseSequence();

        transform.localPosition += UnityEngine.Vector3.forward*0.5f;

        // Rise 75 units in 0.15 s, then sink to 65 below the start and shrink to 0 over 0.3 s;
        // WinGame runs when the sink ends.
        Holoville.HOTween.HOTween.To(transform, 0.15f,
                                     new Holoville.HOTween.TweenParms().Prop("localPosition",
                                                                             transform.localPosition +
                                                                             UnityEngine.Vector3.up*75).
                                     Ease(Holoville.HOTween.EaseType.EaseOutCubic));
        Holoville.HOTween.HOTween.To(transform, 0.3f,
                                     new Holoville.HOTween.TweenParms().Delay(0.15f).Prop("localPosition",
                                                                                          transform.localPosition -
                                                                                          UnityEngine.Vector3.up*65).
                                     Prop("localScale", new UnityEngine.Vector3(0, 0, 0)).Ease(
                                     Holoville.HOTween.EaseType.EaseInCubic).OnComplete(WinGame));
        // Started by name; it times the sounds alongside the tweens.
        StartCoroutine("PortalClosing");
    }

    private System.Collections.IEnumerator PortalClosing()
    {
        // Sounds at 0.15 s, when the rise ends, and at 0.65 s, just after the sink ends.
        yield return new UnityEngine.WaitForSeconds(0.15f);
        SoundManager.PlaySound("in_the_hole");
        yield return new UnityEngine.WaitForSeconds(0.5f);
        SoundManager.PlaySound("portal_close");
        // The boss level's trophy exit has no portal animator to close.
        var portal = levelLoader.tileMap[x, y].objectSprite.GetComponent<tk2dSpriteAnimator>();
        if (portal != null) portal.Play("close");
    }

    public void CheckConveyor(string type = "Both")
    {
        if (GhostMode)
        {
            // No problems while in ghost mode!
            return;
        }
        // type filters by axis: "UpDown" handles only up and down conveyors, "LeftRight" only left
        // and right, and the default "Both" all four; any other string handles none.
        if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayUp)
            // UP Conveyor
        {
            if (type == "Both" || type == "UpDown")
            {
                isConveyoring = true;
                ForcedSwipe(1);
            }
        }
        else if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayRight)
            // RIGHT Converyor
        {
            if (type == "Both" || type == "LeftRight")
            {
                isConveyoring = true;
                ForcedSwipe(2);
            }
        }
        else if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayDown)
            // DOWN Conveyor
        {
            if (type == "Both" || type == "UpDown")
            {
                isConveyoring = true;
                ForcedSwipe(3);
            }
        }
        else if (levelLoader.tileMap[x, y].collisionLayer == LevelLoader.tUnderOneWayLeft)
            // LEFT conveyor
        {
            if (type == "Both" || type == "LeftRight")
            {
                isConveyoring = true;
                ForcedSwipe(4);
            }
        }
    }

    private void EndTheGame()
    {
        gamePaused = true;
        GameComplete = true;
        // A 2 s tween of the dummy TweenFloat acts as a timer; with GameComplete set, WinGame
        // sends the player to the outro.
        Holoville.HOTween.HOTween.To(this, 2f,
                                     new Holoville.HOTween.TweenParms().AutoKill(true).Prop("TweenFloat", 0f).
                                     OnComplete(WinGame));
    }

    /// <summary>
    /// Handles the tile the player has just taken and returns true only when it took over movement,
    /// through a wormhole teleport or an end-game stop, so Movement does not chain. Exit or
    /// conveyor comes first, then tutorial triggers, switches and wormholes.
    /// </summary>
    private bool CheckCurrentTile()
    {
        // Immidiately check if we're a portal

        if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tExit) // Phil is resting on the portal
        {
            EnterExit();
        }
        else
        {
            // Any non-exit tile is offered to CheckConveyor for both axes.
            CheckConveyor();
        }

        // Check if we have tutorial data.
        if (levelLoader.tileMap[x, y].backgroundLayer == LevelLoader.tUnderTrigger)
        {
            // On a trigger tile, tOption1 to tOption12 select trigger numbers 1 to 12, and an
            // entry "N-Name" fires when N matches. Example: a tOption2 tile with entry
            // "2-Tutorial5" shows Tutorial5.
            for (var i = 0; i < levelLoader.tutorialData.Count; i++)
            {
                var shouldDo = false;
                var currTut = levelLoader.tutorialData[i].Split("-"[0]);
                switch (levelLoader.tileMap[x, y].valueLayer)
                {
                    case LevelLoader.tOption1:
                        if (int.Parse(currTut[0]) == 1) shouldDo = true;
                        break;
                    case LevelLoader.tOption2:
                        if (int.Parse(currTut[0]) == 2) shouldDo = true;
                        break;
                    case LevelLoader.tOption3:
                        if (int.Parse(currTut[0]) == 3) shouldDo = true;
                        break;
                    case LevelLoader.tOption4:
                        if (int.Parse(currTut[0]) == 4) shouldDo = true;
                        break;
                    case LevelLoader.tOption5:
                        if (int.Parse(currTut[0]) == 5) shouldDo = true;
                        break;
                    case LevelLoader.tOption6:
                        if (int.Parse(currTut[0]) == 6) shouldDo = true;
                        break;
                    case LevelLoader.tOption7:
                        if (int.Parse(currTut[0]) == 7) shouldDo = true;
                        break;
                    case LevelLoader.tOption8:
                        if (int.Parse(currTut[0]) == 8) shouldDo = true;
                        break;
                    case LevelLoader.tOption9:
                        if (int.Parse(currTut[0]) == 9) shouldDo = true;
                        break;
                    case LevelLoader.tOption10:
                        if (int.Parse(currTut[0]) == 10) shouldDo = true;
                        break;
                    case LevelLoader.tOption11:
                        if (int.Parse(currTut[0]) == 11) shouldDo = true;
                        break;
                    case LevelLoader.tOption12:
                        if (int.Parse(currTut[0]) == 12) shouldDo = true;
                        break;
                }
                if (shouldDo)
                {
                    // "EndGame" starts the automatic upward roll; "EndGameStop" hops back to the
                    // start cell, starts the end timer and reports a takeover.
                    if (currTut[1] == "EndGame")
                    {
                        AutoRollEnding();
                    }
                    else if (currTut[1] == "EndGameStop")
                    {
                        // if rolling, move back to starting position
                        if (SoundManager.isPlayingSound("rolling_loop"))
                        {
                            SoundManager.PlaySound("skid");
                        }
                        isHopping = true;
                        isMoving = true;
                        tapStop = false;
                        potentialMovement = 0;
                        StopAllCoroutines();
                        StartCoroutine(HopBack());
                        EndTheGame();
                        return true;
                    }
                    else
                    {
                        // Other names shrink the trigger sprite, remove the entry so it fires
                        // once, reset the prompt and the control log, and set the required
                        // controls only if the overlay accepts the tutorial.
                        Holoville.HOTween.HOTween.To(levelLoader.tileMap[x, y].backgroundSprite, 0.25f,
                                                     new Holoville.HOTween.TweenParms().AutoKill(true).
                                                     Ease(Holoville.HOTween.EaseType.EaseInBack).Prop("scale",
                                                                                                      new UnityEngine.
                                                                                                      Vector3(0f, 0f, 0f)));
                        levelLoader.tutorialData.RemoveAt(i);
                        overlayManager.HideTutorial();
                        tutorialTimer = -1;
                        controlsPressed.Clear();
                        if (overlayManager.ShowTutorial(currTut[1], 0))
                        {
                            SetTutorial(currTut[1]);
                        }
                    }
                }
            }
        }

        if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tSwitch) // Check Receiver
        {
            TileData temp;
            var tileArray = levelLoader.tileMap;
            var x0 = 0;
            var width = tileArray.GetLength(0);
            var y0 = 0;
            var height = tileArray.GetLength(1);
            for (var i = x0; i < width; i++)
            {
                for (var j = y0; j < height; j++)
                {
                    temp = tileArray[i, j];
                    // Every other door tile sharing the switch's value is opened: its hum source
                    // is removed, the laser hidden, the switch shown off, and the tile's object
                    // layer set to 0 with no sprite, so CheckPotential treats it as free. Opened
                    // doors no longer match, so each door opens once.
                    if (temp.x == x && temp.y == y)
                        continue;
                    if (temp.objectLayer == LevelLoader.tDoorHorizontal || temp.objectLayer == LevelLoader.tDoorVertical)
                    {
                        if (levelLoader.tileMap[x, y].valueLayer == temp.valueLayer)
                        {
                            if (temp.objectSprite.transform.Find("laserhum").GetComponent<UnityEngine.AudioSource>())
                            {
                                UnityEngine.Object.Destroy(temp.objectSprite.transform.Find("laserhum").GetComponent<UnityEngine.AudioSource>());
                            }
                            SoundManager.PlaySound("gate_switch");
                            temp.objectSprite.transform.Find("laser").gameObject.SetActive(false);
                            levelLoader.tileMap[x, y].objectSprite.transform.Find("on").gameObject.SetActive(false);
                            levelLoader.tileMap[x, y].objectSprite.transform.Find("off").gameObject.SetActive(true);
                            levelLoader.tileMap[temp.x, temp.y].objectLayer = 0;
                            levelLoader.tileMap[temp.x, temp.y].objectSprite = null;
                        }
                    }
                }
            }
        }

        if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tWorm) // Check for Portal
        {
            TileData temp;
            var tileArray = levelLoader.tileMap;
            var x0 = 0;
            var width = tileArray.GetLength(0);
            var y0 = 0;
            var height = tileArray.GetLength(1);
            for (var i = x0; i < width; i++)
            {
                for (var j = y0; j < height; j++)
                {
                    temp = tileArray[i, j];
                    // Wormholes pair by value layer: the first other tile with the same object and
                    // value layers, in column-major order, becomes the destination.
                    if ((levelLoader.tileMap[x, y].objectLayer == temp.objectLayer) &&
                        (temp.valueLayer == levelLoader.tileMap[x, y].valueLayer))
                    {
                        if (temp.x != x || temp.y != y)
                        {
                            StartCoroutine(Teleport(temp.x, temp.y, temp.objectSprite.GetComponent<Boid>()));
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    private void ShowHUD()
    {
        // Slides each HUD element to its local origin over 1 s; the "Fade" element goes to (0,
        // 267, -255) instead.
        foreach (var inner in gameuimanager.HUD)
        {
            if (inner.name != "Fade")
            {
                Holoville.HOTween.HOTween.To(inner, 1f,
                                             new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                             Holoville.HOTween.EaseType.EaseOutCubic).Prop("localPosition",
                                                                                           UnityEngine.Vector3.zero));
            }
            else
            {
                Holoville.HOTween.HOTween.To(inner, 1f,
                                             new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                             Holoville.HOTween.EaseType.EaseOutCubic).Prop("localPosition",
                                                                                           new UnityEngine.Vector3(
                                                                                               0f, 267f, -255f)));
            }
        }
    }

    private void HideHUD()
    {
        foreach (var inner in gameuimanager.HUD)
        {
            // Slides each element 250 units up from its current position over 1 s.
            Holoville.HOTween.HOTween.To(inner, 1f,
                                         new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                         Holoville.HOTween.EaseType.EaseOutCubic).Prop("localPosition",
                                                                                       inner.localPosition +
                                                                                       UnityEngine.Vector3.up*250));
        }
    }

    /// <summary>
    /// Invoked one second after PhilDeath. In the editor the Game scene simply reloads; otherwise
    /// sounds stop, the game is saved, the HUD slides away and the defeat screen shows with 0
    /// coins.
    /// </summary>
    public void LoseGame()
    {
        overlayManager.HideTutorial();
        isTutorial = false;
        if (mainController.isEditor)
        {
            mainController.FadeOutToScene("Game");
            return;
        }
        SoundManager.StopAmbient();
        SoundManager.StopLoopingSounds();
        SaveManager.SaveGame();
        HideHUD();
        overlayManager.ShowCoins(true, 0);
        overlayManager.ShowDefeat();
        overlayManager.ShowFade(false, "Fade");
    }

    private int[] DetermineStats()
    {
        // Completion alone gives 1 star, three or more pillbugs add one and reaching the required
        // score adds one; 4 pillbugs with a score below requiredScore gives 2.
        var currentRating = 0;
        currentRating++; // Score We Have Completed It So It's 1 Star
        if (pillbugsPickedUp >= 3) currentRating++;
        if (scoring.currentScore >= scoring.requiredScore) currentRating++;

        // Previous values are read before SaveStats so the results screen can compare old and new.
        var previousRating = SaveManager.FindStat("stars");
        var previousScore = SaveManager.FindStat("score");

        var finalScore = scoring.currentScore;
        var finalPillbug = pillbugsPickedUp;
        var finalRating = currentRating;

        if (crudCollected)
        {
            SaveManager.SaveCrud(levelLoader.Crud[0]);
        }

        SaveManager.SaveStats(finalPillbug, finalScore, finalRating);

        // Order matters: WinGame passes these to StoreLevelStats as previous score, score,
        // previous stars, stars and pillbugs.
        return new[] { previousScore, finalScore, previousRating, finalRating, pillbugsPickedUp };
    }

     private int[] GetScores(int world, string levelName)
         {
             // Sums scores from the slot's LevelStats lines, which are colon-separated with the
             // world in field 0, the level name in field 1 and the score in field 3; world 1 also
             // counts world 0. Example: lines "1:A:_:100", "0:T:_:50" and "2:B:_:70" for world 1
             // give a world total of 150 and a game total of 220.
             var totalWorldScore = 0;
             var totalGameScore = 0;
             var levelScore = 0;
             var AllLevelStats = SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelStats;
             foreach (var line in AllLevelStats)
             {
                 var stat = line.Split(':');
                 if (int.Parse(stat[0]) == world || (world == 1 && int.Parse(stat[0]) == 0))
                 {
                     totalWorldScore += int.Parse(stat[3]); //Stat 3 is the level score on this stat line: 
                     // The level score is that of the last line in this world with the given level
                     // name, or 0 if none.
                     if (stat[1] == levelName)
                     {
                         levelScore = int.Parse(stat[3]);
                     }
                 }
                 totalGameScore += int.Parse(stat[3]);
             }
             //We removed TutorialWorld, so if we're doing the first world, also add those scores in.
             return new[] { totalWorldScore, totalGameScore, levelScore };
         }

    /// <summary>
    /// Runs as a tween callback when the exit sink or the EndTheGame timer ends.
    /// </summary>
    private void WinGame(Holoville.HOTween.TweenEvent e)
    {
        overlayManager.HideTutorial();
        isTutorial = false;
        SoundManager.StopAmbient();
        SoundManager.StopLoopingSounds();
        // In the editor, play simply reloads the Game scene without saving stats.
        if (mainController.isEditor)
        {
            mainController.FadeOutToScene("Game");
            return;
        }

        HideHUD();
        // Stats are saved before the leaderboard totals are read.
        var previousStats = DetermineStats();
        // The level number is the third '_'-separated part of levelName, so a name shaped like
        // a_b_07 gives 7.
        var levelNum = int.Parse(mainController.levelName.Split("_"[0])[2]);

        // Update leaderboard scores
        var scores = GetScores(mainController.worldIndex, mainController.levelName);
         // Leaderboard ids: "lb" + world for the world total, "lb" + world + "_" + level for the
         // level and "lbtotalscores" for all levels; world 2 level 7 gives "lb2" and "lb2_7".
         var _lb_world = "lb" + mainController.worldIndex;
         var _lb_world_score = scores[0];
         var _lb_game = "lbtotalscores";
         var _lb_game_score = scores[1];
         var _lb_level = "lb" + mainController.worldIndex + "_" + levelNum;
         var _lb_level_score = scores[2];
         
         var debug_submittingScores = "Submitting Scores: (";
         debug_submittingScores += _lb_level + ": " + _lb_level_score + ", ";
         debug_submittingScores += _lb_world + ": " + _lb_world_score + ", ";
         debug_submittingScores += _lb_game + ": " + _lb_game_score + ")";
         UnityEngine.Debug.Log(debug_submittingScores);
         CloudOnceManager.SubmitScore(_lb_level_score, _lb_level);
         CloudOnceManager.SubmitScore(_lb_world_score, _lb_world);
         CloudOnceManager.SubmitScore(_lb_game_score, _lb_game);


        overlayManager.StoreLevelStats(previousStats[0], previousStats[1],
            previousStats[2], previousStats[3], previousStats[4],
            this.levelLoader.Crud[0], this.levelLoader.Crud[1], this.levelLoader.Crud[2]);
        
        // The analytics path pads the level to two digits, such as "2-07".
        var eventPath = mainController.worldIndex+"-"+levelNum.ToString("D2");
        Analytics.gua.sendEventHit("Level", "Victory", eventPath);
        
        SaveManager.UnlockNextLevel();

        // Outcome: a completed game pays coins and loads the outro; otherwise a crud pickup shows
        // the crud screen, and anything else the victory screen.
        if (GameComplete)
        {
            EarnCoins();
            mainController.FadeOutToScene("Outro");
        }
        else if (crudCollected)
        {
            overlayManager.ShowCoins(true, 0);
            overlayManager.ShowCrud();
            overlayManager.ShowFade(false, "Fade");
            Analytics.gua.sendEventHit("Level", "Crud", eventPath);
        }
        else
        {
            overlayManager.ShowCoins(true, 0);
            overlayManager.ShowVictory();
            overlayManager.ShowFade(false, "Fade");
        }
    }

    public void EarnCoins()
    {
        SoundManager.PlaySound("purchase");
        // Saves CoinsEarned under both "Coin" and "AchievementCoin" for the current slot, then
        // shows the amount.
        SaveManager.Save(SaveManager.CurrentSlot, "Coin", CoinsEarned, true);
        // Track coins for this game here!
        SaveManager.Save(SaveManager.CurrentSlot, "AchievementCoin", CoinsEarned, true);
        overlayManager.ShowCoins(true, CoinsEarned);
    }

    private bool CheckForgive(int currX, int currY)
    {
        var hitLaser = false;
        // Looks at the cell being entered; a horizontal or vertical laser door counts as a hit
        // and, without a pending stop, shocks for 15 tinted with the laser's colour. The return
        // value alone sends Movement back.
        var tile = levelLoader.tileMap[currX, currY];
        if (tile.objectLayer == LevelLoader.tDoorHorizontal || tile.objectLayer == LevelLoader.tDoorVertical)
        {
            hitLaser = true;
            if (!tapStop)
            {
                HitFlash(15, true, tile.objectSprite.transform.Find("laser").GetComponent<tk2dSprite>().color);
            }
        }
        return hitLaser;
    }

    private int CheckPotentialFuture(int currentDirection, int checkDirection, bool potential = false,
                                     bool requireEmpty = false)
    {
        // Temporarily shifts x and y one cell in currentDirection, asks CheckPotential about
        // checkDirection from there and restores them. Example: at (2, 3) moving right, checking
        // up tests (3, 4). Nothing yields in between, so no other code sees the shift.
        var tempx = x;
        var tempy = y;
        // move
        if (currentDirection == 1)
        {
            y++;
        }
        else if (currentDirection == 2)
        {
            x++;
        }
        else if (currentDirection == 3)
        {
            y--;
        }
        else if (currentDirection == 4)
        {
            x--;
        }
        var value = CheckPotential(checkDirection, potential, requireEmpty);
        // return to current
        x = tempx;
        y = tempy;
        return value;
    }

    private int CheckPotential(int Direction, bool potential = false, bool requireEmpty = false)
    {
        // Used To Determine Of We Should Init Movement
        var collideCheck = levelLoader.collidable;
        // potential switches to levelLoader.collidablePlayer, the player's own blocking list;
        // otherwise levelLoader.collidable is used.
        if (potential)
        {
            collideCheck = levelLoader.collidablePlayer;
        }
        // Off the map the result is 1 and temp stays a default TileData for the checks below.
        var temp = new TileData();
        var TileCheck = 0;
        if (Direction == 1)
        {
            if (y + 1 < levelLoader.mapHeight)
            {
                temp = levelLoader.tileMap[x, y + 1];
            }
            else
            {
                TileCheck = 1;
            }
        }
        else if (Direction == 2)
        {
            if (x + 1 < levelLoader.mapWidth)
            {
                temp = levelLoader.tileMap[x + 1, y];
            }
            else
            {
                TileCheck = 1;
            }
        }
        else if (Direction == 3)
        {
            if (y - 1 >= 0)
            {
                temp = levelLoader.tileMap[x, y - 1];
            }
            else
            {
                TileCheck = 1;
            }
        }
        else if (Direction == 4)
        {
            if (x - 1 >= 0)
            {
                temp = levelLoader.tileMap[x - 1, y];
            }
            else
            {
                TileCheck = 1;
            }
        }
        // Later checks override earlier ones: 1 for a blocking object, then 3, 2 and 5 in that
        // order, so a blocking tile with a facing spike reports 2.
        foreach (var check in collideCheck)
        {
            if (temp.objectLayer == check)
            {
                TileCheck = 1;
            }
        }

        if (!GhostMode)
        {
            if (temp.collisionLayer == LevelLoader.tUnderOneWayUp || temp.collisionLayer == LevelLoader.tUnderOneWayDown || temp.collisionLayer == LevelLoader.tUnderOneWayLeft ||
                temp.collisionLayer == LevelLoader.tUnderOneWayRight)
            {
                // Side effect: a conveyor neighbour sets allowConveyorPotential, which lets Swipe
                // queue the current direction.
                allowConveyorPotential = true;
            }
        }

        // A breaching wormhole reports 3 only for real moves, not for potential checks.
        if (temp.objectLayer == LevelLoader.tWorm && !potential && temp.objectSprite.GetComponent<Boid>().isBreaching)
        {
            TileCheck = 3;
        }

        if (System.Array.IndexOf(levelLoader.collidableSpikes, temp.backgroundLayer) != -1 && !potential &&
            temp.objectSprite != null)
        {
            // Spike tiles report 2 when the spike sprite faces the mover: moving up meets
            // spikes_3, right spikes_4, down spikes_1 and left spikes_2.
            foreach (UnityEngine.Transform inner in temp.objectSprite.transform)
            {
                if (inner.name == "Spike")
                {
                    if (Direction == 1 && inner.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name == "spikes_3")
                    {
                        TileCheck = 2;
                        break;
                    }
                    if (Direction == 2 && inner.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name == "spikes_4")
                    {
                        TileCheck = 2;
                        break;
                    }
                    if (Direction == 3 && inner.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name == "spikes_1")
                    {
                        TileCheck = 2;
                        break;
                    }
                    if (Direction == 4 && inner.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name == "spikes_2")
                    {
                        TileCheck = 2;
                        break;
                    }
                }
            }
        }

        if (requireEmpty)
        {
            // requireEmpty reports 5 for any object except a wormhole.
            if (temp.objectLayer != 0 && temp.objectLayer != LevelLoader.tWorm)
            {
                TileCheck = 5;
            }
        }

        return TileCheck;
    }

    private void OnGUI()
    {
        if (SaveManager.DebugBuild)
        {
            // Debug builds only; the GUI is scaled to a 768-unit-wide layout, so a 1536-pixel
            // screen uses scale 2, and HP and coins are drawn at the top right.
            var scale = UnityEngine.Screen.width / 768f;
            var matrix = UnityEngine.Matrix4x4.Scale(new UnityEngine.Vector3(scale, scale, scale));
            UnityEngine.GUI.matrix = matrix;
            UnityEngine.GUI.skin.label.alignment = UnityEngine.TextAnchor.UpperRight;
            // Display Current Player's Level State.
            UnityEngine.GUI.Label(new UnityEngine.Rect(563, 60, 200, 25), UnityEngine.Mathf.Round(playerHP).ToString());
            UnityEngine.GUI.Label(new UnityEngine.Rect(563, 80, 200, 25), SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin.ToString("N0"));
        }
    }

    public void HitFlash(int damage = 0, bool shock = false, UnityEngine.Color laserColor = new UnityEngine.Color())
    {
        // Ghost mode takes no damage.
        if (GhostMode)
        {
            return;
        }
        if (!invulnerable)
        {
            // Damage is applied first; if it ended the game, no flash starts.
            UpdateHealth(-damage);
            if (gameOver)
            {
                return;
            }
            // invulnerable lasts until EndFlash.
            invulnerable = true;
            if (shock)
            {
                SoundManager.PlaySound("electrocuted");
                // Disable all of Phil's sprites. Replace them with shocked versions of them.
                foreach (var inner in GetComponentsInChildren<tk2dSkewSprite>(true))
                {
                    inner.gameObject.SetActive(false);
                }
                // Shock: the normal sprites are hidden and the shock sprites shown, front and back
                // tinted with the laser colour at full alpha; any queued turn is dropped and input
                // stays off until the 1 s timer ends.
                transform.Find("ShockFront").GetComponent<tk2dSprite>().color = new UnityEngine.Color(laserColor.r,
                                                                                                      laserColor.g,
                                                                                                      laserColor.b,
                                                                                                      1);
                transform.Find("ShockBack").GetComponent<tk2dSprite>().color = new UnityEngine.Color(laserColor.r,
                                                                                                     laserColor.g,
                                                                                                     laserColor.b, 1);
                transform.Find("ShockFront").gameObject.SetActive(true);
                transform.Find("ShockMid").gameObject.SetActive(true);
                transform.Find("ShockBack").gameObject.SetActive(true);
                inputDisabled = true;
                potentialMovement = 0;
            }
            if (shock)
            {
                Holoville.HOTween.HOTween.To(this, 1f,
                                             new Holoville.HOTween.TweenParms().AutoKill(true).Prop("TweenFloat", 0f).
                                             OnComplete(EndFlash, shock));
            }
            else
            {
                // Plain hit: every active skew sprite yoyos to red 24 times at 0.05 s, about 1.2
                // s, and each sprite's tween calls EndFlash when done.
                foreach (var inner in transform.GetComponentsInChildren<tk2dSkewSprite>())
                {
                    var iTemp = new Holoville.HOTween.TweenParms();
                    iTemp.Prop("color", new UnityEngine.Color(1, 0, 0, 1));
                    iTemp.Loops(24, Holoville.HOTween.LoopType.Yoyo);
                    iTemp.Ease(Holoville.HOTween.EaseType.Linear);
                    iTemp.OnComplete(EndFlash, shock);
                    Holoville.HOTween.HOTween.To(inner, 0.05f, iTemp);
                }
            }
        }
    }

    private void EndFlash(Holoville.HOTween.TweenEvent e)
    {
        // The shock flag arrives as the first OnComplete parameter; a shock undoes the sprite swap
        // and restores input, and either case ends invulnerability.
        var shock = (bool) e.parms[0];
        if (shock)
        {
            foreach (var inner in GetComponentsInChildren<tk2dSkewSprite>(true))
            {
                inner.gameObject.SetActive(true);
            }
            transform.Find("ShockFront").gameObject.SetActive(false);
            transform.Find("ShockMid").gameObject.SetActive(false);
            transform.Find("ShockBack").gameObject.SetActive(false);
            inputDisabled = false;
        }
        invulnerable = false;
    }

    private void CheckPunch(int Direction)
    {
        // Finds a blocking object in the faced neighbour cell; id and hitObject come from the last
        // matching entry of levelLoader.collidable.
        var collideCheck = levelLoader.collidable;
        var TileCheck = false;
        var id = 0;
        tk2dSprite hitObject = null;
        if (Direction == 1)
        {
            if (y + 1 < levelLoader.mapHeight)
            {
                foreach (var check in collideCheck)
                {
                    if (levelLoader.tileMap[x, y + 1].objectLayer == check)
                    {
                        id = check;
                        hitObject = levelLoader.tileMap[x, y + 1].objectSprite;
                        // A tStenchman background only changes the miss sound later.
                        if (levelLoader.tileMap[x, y + 1].backgroundLayer == LevelLoader.tStenchman)
                        {
                            TileCheck = true;
                        }
                    }
                }
            }
        }
        else if (Direction == 2)
        {
            if (x + 1 < levelLoader.mapWidth)
            {
                foreach (var check in collideCheck)
                {
                    if (levelLoader.tileMap[x + 1, y].objectLayer == check)
                    {
                        id = check;
                        hitObject = levelLoader.tileMap[x + 1, y].objectSprite;
                        if (levelLoader.tileMap[x + 1, y].backgroundLayer == LevelLoader.tStenchman)
                        {
                            TileCheck = true;
                        }
                    }
                }
            }
        }
        else if (Direction == 3)
        {
            if (y - 1 >= 0)
            {
                foreach (var check in collideCheck)
                {
                    if (levelLoader.tileMap[x, y - 1].objectLayer == check)
                    {
                        id = check;
                        hitObject = levelLoader.tileMap[x, y - 1].objectSprite;
                        if (levelLoader.tileMap[x, y - 1].backgroundLayer == LevelLoader.tStenchman)
                        {
                            TileCheck = true;
                        }
                    }
                }
            }
        }
        else if (Direction == 4)
        {
            if (x - 1 >= 0)
            {
                foreach (var check in collideCheck)
                {
                    if (levelLoader.tileMap[x - 1, y].objectLayer == check)
                    {
                        id = check;
                        hitObject = levelLoader.tileMap[x - 1, y].objectSprite;
                        if (levelLoader.tileMap[x - 1, y].backgroundLayer == LevelLoader.tStenchman)
                        {
                            TileCheck = true;
                        }
                    }
                }
            }
        }

        var missCheck = false;

        if (hitObject != null)
        {
            var c = hitObject.GetComponent<Block>();
            if (c != null)
            {
                // The punched Block takes weapon 0 damage.
                c.CalcDamage(0);
            }
            //override punch, charge up attacks
            if (id == LevelLoader.tWood) // Reset Wood Punch To 0
            {
                // Counts punches on wood; the 13th since the last reset, while DynamicTutorials[0]
                // is below 3, saves a DynamicTutorials update for index 0 and shows Popup1.
                punchDidNoDmgWood++;
                if (punchDidNoDmgWood > 12 && SaveManager.PlayerSlots[SaveManager.CurrentSlot].DynamicTutorials[0] < 3)
                {
                    SaveManager.Save(SaveManager.CurrentSlot, "DynamicTutorials", 1, 0, true);
                    punchDidNoDmgWood = 0;
                    overlayManager.HideTutorial();
                    tutorialTimer = -1;
                    overlayManager.ShowTutorial("Popup1", 0);
                    SetTutorial("Popup1");
                }
            }
            else if (id == LevelLoader.tStone) // Reset Stone Punch To 0
            {
                // Same for stone, with DynamicTutorials index 1 and Popup2.
                punchDidNoDmgStone++;
                if (punchDidNoDmgStone > 12 && SaveManager.PlayerSlots[SaveManager.CurrentSlot].DynamicTutorials[1] < 3)
                {
                    SaveManager.Save(SaveManager.CurrentSlot, "DynamicTutorials", 1, 1, true);
                    punchDidNoDmgStone = 0;
                    overlayManager.HideTutorial();
                    tutorialTimer = -1;
                    overlayManager.ShowTutorial("Popup2", 0);
                    SetTutorial("Popup2");
                }
            }
        }
            //We're likely actually hitting nothing
        else
        {
            missCheck = true;
        }

        // CheckHitRay with weapon 0 tests the player's own spot and then a short ray toward the
        // facing, 128 - 32 = 96 units sideways or 128 - 16 = 112 up or down, and deals the punch
        // damage to enemies it meets.
        var punchRayRes = CheckHitRay(transform.position, Direction, 0, false, -32, -16);
        // A miss sound plays only when no blocking object was found and the ray hit neither an
        // enemy nor a block.
        if (missCheck && !(punchRayRes == 1 || punchRayRes == 2))
        {
            if (TileCheck) // If its an indestructable tile
            {
                SoundManager.PlaySound("stenchmen_empty");
            }
            else //Just whooshing through the air
            {
                SoundManager.PlaySound("punch_miss");
            }
        }
    }

    public int CheckHitPoint(UnityEngine.Vector3 source, int weapon, bool dontReturn = false)
    {
        // Casts along +z from 2500 units behind the point, covering objects at that x and y.
        // Stenchlings, slugs, breaching worms and Hank take weapon damage and return 2; a Tile
        // with a Block returns 1. With dontReturn every hit is damaged and the result is 0.
        UnityEngine.Debug.DrawRay(source + UnityEngine.Vector3.back * 2500,
                                  UnityEngine.Vector3.forward * 9999,
                                  UnityEngine.Color.magenta,
                                  2);
        foreach (var hit in UnityEngine.Physics.RaycastAll(source + UnityEngine.Vector3.back * 2500,
                                                           UnityEngine.Vector3.forward,
                                                           9999))
        {
            if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
            {
                hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                if (!dontReturn)
                {
                    return 2;
                }
            }
            if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
            {
                hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                if (!dontReturn)
                {
                    return 2;
                }
            }
            if (hit.collider.name == "Hank")
            {
                hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                if (!dontReturn)
                {
                    return 2;
                }
            }
            if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
            {
                hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);
                if (!dontReturn)
                {
                    return 1;
                }
            }
        }
        return 0;
    }

    public int CheckHitRay(UnityEngine.Vector3 source, int Direction, int weapon, bool dontReturn = false, float offsetX = 0,
                           float offsetY = 0, bool returnEnemiesHit = false)
    {
        // Returns 2 on the first enemy, 1 on the first block tile, otherwise 0, or the enemy count
        // when returnEnemiesHit is set; with dontReturn every hit in range is damaged.
        int enemiesHit = 0;
        // Reach in cells; only weapon 2 reads its range from weaponData.
        int range = 1; // Additional spaces to be hit.
        if (weapon == 2) // Rainbow Laser
        {
            range = LevelLoader.weaponData[weapon].range;
        }
        // Weapon 0 first damages whatever overlaps the source point, through a 300-unit ray along
        // +z.
        if (weapon == 0)
        {
            UnityEngine.Debug.DrawRay(source + UnityEngine.Vector3.back*300,
                                      UnityEngine.Vector3.forward*300,
                                      UnityEngine.Color.blue,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source + UnityEngine.Vector3.back*300,
                                                               UnityEngine.Vector3.forward, 300))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        // Cardinal directions cast (128 + offset) * range units, using offsetY for up and down and
        // offsetX for right and left, and pass the direction on to CalcDamage.
        if (Direction == 1)
        {
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.up*(128 + offsetY)*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.up,
                                                               (128 + offsetY)*range))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    // Hits are handled in the order RaycastAll returns them, which is not sorted
                    // by distance.
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 1);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 1);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        else if (Direction == 2)
        {
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.right*(128 + offsetX)*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.right,
                                                               (128 + offsetX)*range))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 2);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 2);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        else if (Direction == 3)
        {
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.down*(128 + offsetY)*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.down,
                                                               (128 + offsetY)*range))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 3);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 3);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        else if (Direction == 4)
        {
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.left*(128 + offsetX)*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.left,
                                                               (128 + offsetX)*range))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 4);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon, 4);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        else if (Direction == 5)
        {
            // Directions 5 to 8 are up-right, down-right, down-left and up-left; the ray reaches
            // 128 * range units along the diagonal, and no direction is passed to CalcDamage.
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.up*128*range + UnityEngine.Vector3.right*128*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.up + UnityEngine.Vector3.right,
                                                               (128*range)))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        else if (Direction == 6)
        {
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.down*128*range + UnityEngine.Vector3.right*128*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.down + UnityEngine.Vector3.right,
                                                               (128*range)))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        else if (Direction == 7)
        {
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.down*128*range + UnityEngine.Vector3.left*128*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.down + UnityEngine.Vector3.left,
                                                               (128*range)))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }
        else if (Direction == 8)
        {
            UnityEngine.Debug.DrawRay(source,
                                      UnityEngine.Vector3.up*128*range + UnityEngine.Vector3.left*128*range,
                                      UnityEngine.Color.red,
                                      2);
            foreach (var hit in UnityEngine.Physics.RaycastAll(source,
                                                               UnityEngine.Vector3.up + UnityEngine.Vector3.left,
                                                               (128*range)))
            {
                if (hit.collider.name == "Stenchling" || hit.collider.name == "Slug")
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Worm" && hit.collider.gameObject.GetComponent<Boid>().isBreaching)
                {
                    hit.collider.gameObject.GetComponent<Boid>().CalcDamage(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Hank")
                {
                    hit.collider.gameObject.GetComponent<Hank>().UpdateHealth(weapon);
                    enemiesHit++;
                    if (!dontReturn)
                    {
                        return 2;
                    }
                }
                if (hit.collider.name == "Tile" && hit.collider.gameObject.GetComponent<Block>())
                {
                    hit.collider.gameObject.GetComponent<Block>().CalcDamage(weapon);

                    if (!dontReturn)
                    {
                        return 1;
                    }
                }
            }
        }

        if (returnEnemiesHit)
        {
            return enemiesHit;
        }

        return 0;
    }

    private void fireWeapon(int weapon)
    {
        if (gamePaused)
        {
            return;
        }

        if (inputDisabled)
        {
            return;
        }
        // Cooldown blocks firing.
        if (weaponCooldown > 0)
        {
            return;
        }

        // No firing while an untuck animation plays.
        if (playerSpiffy.currentSequence.name == "Untuck" || playerSpiffy.currentSequence.name == "ForwardUntuck" ||
            playerSpiffy.currentSequence.name == "BackwardUntuck")
        {
            return;
        }
        // Firing cancels any boost and returns to base speed.
        boostedDirection = -1;
        moveSpeedCurr = moveSpeed;
        // How do we fire?
        PlayAnimation("idle", currFacing);
        switch (weapon)
        {
            case 0:
            {
                // Punches alternate A and B.
                if (punchType == "A")
                {
                    punchType = "B";
                }
                else
                {
                    punchType = "A";
                }
                PlayAnimation("punch" + punchType, currFacing);
                CheckPunch(currFacing);
                break;
            }
            case 1:
            {
                // Weapons 1 to 4 each spend one shot: a sound, the fire animation and a new
                // projectile object under levelLoader at its local origin, whose StartMovement
                // takes the facing and cell. Cooldown and rooting come from weaponData. With no
                // ammo nothing fires, though the idle animation has already played.
                if (weaponAmmo > 0)
                {
                    SoundManager.PlaySound("pea_shooter");
                    weaponAmmo--;
                    PlayAnimation("fire", currFacing);
                    var peaGameObject = new UnityEngine.GameObject("Pea");
                    peaGameObject.transform.parent = levelLoader.transform;
                    // Set our position here, because we're going to use it for all our bombing needs.
                    peaGameObject.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
                    peaGameObject.AddComponent<Projectile_Pea>();
                    var pea = peaGameObject.GetComponent<Projectile_Pea>();
                    pea.StartMovement(currFacing, x, y);
                    weaponCooldown = LevelLoader.weaponData[weapon].cooldown;
                    weaponRooted = LevelLoader.weaponData[weapon].rooted;
                }
                break;
            }
            case 2:
            {
                if (weaponAmmo > 0)
                {
                    SoundManager.PlaySound("rainbow_cannon");
                    weaponAmmo--;
                    PlayAnimation("fire", currFacing);
                    var laserGameObject = new UnityEngine.GameObject("Laser");
                    laserGameObject.transform.parent = levelLoader.transform;
                    // Set our position here, because we're going to use it for all our bombing needs.
                    laserGameObject.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
                    laserGameObject.AddComponent<Projectile_Laser>();
                    var laser = laserGameObject.GetComponent<Projectile_Laser>();
                    laser.StartMovement(currFacing, x, y);
                    weaponCooldown = LevelLoader.weaponData[weapon].cooldown;
                    weaponRooted = LevelLoader.weaponData[weapon].rooted;
                }
                break;
            }
            case 3:
            {
                if (weaponAmmo > 0)
                {
                    SoundManager.PlaySound("barf_cannon");
                    weaponAmmo--;
                    PlayAnimation("fire", currFacing);
                    var barfGameObject = new UnityEngine.GameObject("Barf");
                    barfGameObject.transform.parent = levelLoader.transform;
                    // Set our position here, because we're going to use it for all our bombing needs.
                    barfGameObject.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
                    barfGameObject.AddComponent<Projectile_Barf>();
                    var barf = barfGameObject.GetComponent<Projectile_Barf>();
                    barf.StartMovement(currFacing, x, y);
                    weaponCooldown = LevelLoader.weaponData[weapon].cooldown;
                    weaponRooted = LevelLoader.weaponData[weapon].rooted;
                }
                break;
            }
            case 4:
            {
                if (weaponAmmo > 0)
                {
                    SoundManager.PlaySound("missile_launcher");
                    weaponAmmo--;
                    PlayAnimation("fire", currFacing);
                    var missileGameObject = new UnityEngine.GameObject("Missile");
                    missileGameObject.transform.parent = levelLoader.transform;
                    // Set our position here, because we're going to use it for all our bombing needs.
                    missileGameObject.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
                    missileGameObject.AddComponent<Projectile_Missile>();
                    var missile = missileGameObject.GetComponent<Projectile_Missile>();
                    missile.StartMovement(currFacing, x, y);
                    weaponCooldown = LevelLoader.weaponData[weapon].cooldown;
                    weaponRooted = LevelLoader.weaponData[weapon].rooted;
                }
                break;
            }
        }
        UpdateAmmo();
    }

    private void PlayAnimation(string animation, int Direction = 0, bool force = false)
    {
        // Every call also sets currFacing, so playing an animation turns the player; Direction 0
        // sets facing 0 and starts no sequence.
        currFacing = Direction;
        switch (animation)
        {
            case "roll":
            {
                SoundManager.PlaySound("rolling_loop", false, true);
                if (Direction == 1)
                {
                    flip.flipSide(1);
                    // The first roll call tucks; later calls, once a tuck or roll is playing,
                    // switch to the roll loop. Example: on the first cell an idle sequence becomes
                    // BackwardTuck, and on the next cell BackwardTuck becomes BackwardRoll.
                    if (playerSpiffy.currentSequence.name != "BackwardTuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Roll", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("BackwardTuck");
                    }
                    else
                        if (playerSpiffy.currentSequence.name != "BackwardRoll")
                        {
                            playerSpiffy.StartSequence("BackwardRoll");
                        }
                }
                else if (Direction == 2)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "Tuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Roll", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("Tuck");
                    }
                    else
                        if (playerSpiffy.currentSequence.name != "Roll")
                        {
                            playerSpiffy.StartSequence("Roll");
                        }
                }
                else if (Direction == 3)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "ForwardTuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Roll", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("ForwardTuck");
                    }
                    else
                        if (playerSpiffy.currentSequence.name != "ForwardRoll")
                        {
                            playerSpiffy.StartSequence("ForwardRoll");
                        }
                }
                else if (Direction == 4)
                {
                    // Left reuses the right-facing sequences, mirrored with flipSide(-1).
                    flip.flipSide(-1);
                    if (playerSpiffy.currentSequence.name != "Tuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Roll", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("Tuck");
                    }
                    else
                        if (playerSpiffy.currentSequence.name != "Roll")
                        {
                            playerSpiffy.StartSequence("Roll");
                        }
                }
                break;
            }
            case "idle":
            {
                // Idle stops the rolling sound; the first call untucks, and a later call while
                // untucking or in another idle settles on this direction's idle sequence.
                SoundManager.StopSound("rolling_loop");
                if (Direction == 1)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "BackwardUntuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Idle", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("BackwardUntuck", 0);
                    }
                    else
                        if (playerSpiffy.currentSequence.name != "BackwardIdle")
                        {
                            playerSpiffy.StartSequence("BackwardIdle", 0);
                        }
                }
                else if (Direction == 2)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "Untuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Idle", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("Untuck", 0);
                    }
                    else if (playerSpiffy.currentSequence.name != "Idle")
                            playerSpiffy.StartSequence("Idle", 0);
                }
                else if (Direction == 3)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "ForwardUntuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Idle", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("ForwardUntuck", 0);
                    }
                    else if (playerSpiffy.currentSequence.name != "ForwardIdle")
                            playerSpiffy.StartSequence("ForwardIdle", 0);
                }
                else if (Direction == 4)
                {
                    flip.flipSide(-1);
                    if (playerSpiffy.currentSequence.name != "Untuck" &&
                        playerSpiffy.currentSequence.name.IndexOf("Idle", System.StringComparison.Ordinal) == -1)
                    {
                        playerSpiffy.StartSequence("Untuck", 0);
                    }
                    else if (playerSpiffy.currentSequence.name != "Idle")
                            playerSpiffy.StartSequence("Idle", 0);
                }
                break;
            }
            case "hop":
            {
                SoundManager.StopSound("rolling_loop");
                // Hop plays one of two skid sounds at random.
                var hopSkids = new[] {"short_skid_1", "short_skid_2"};
                SoundManager.PlaySound(hopSkids[UnityEngine.Random.Range(0, hopSkids.Length)]);
                if (Direction == 1)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "BackwardHop")
                        playerSpiffy.StartSequence("BackwardHop");
                }
                else if (Direction == 2)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "Hop")
                        playerSpiffy.StartSequence("Hop");
                }
                else if (Direction == 3)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "ForwardHop")
                        playerSpiffy.StartSequence("ForwardHop");
                }
                else if (Direction == 4)
                {
                    flip.flipSide(-1);
                    if (playerSpiffy.currentSequence.name != "Hop")
                        playerSpiffy.StartSequence("Hop");
                }
                break;
            }
            case "punchA":
            {
                if (Direction == 1)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "BackwardPunchA")
                    {
                        playerSpiffy.StartSequence("BackwardPunchA");
                    }
                }
                else if (Direction == 2)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "PunchA")
                    {
                        playerSpiffy.StartSequence("PunchA");
                    }
                }
                else if (Direction == 3)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "ForwardPunchA")
                    {
                        playerSpiffy.StartSequence("ForwardPunchA");
                    }
                }
                else if (Direction == 4)
                {
                    flip.flipSide(-1);
                    if (playerSpiffy.currentSequence.name != "PunchA")
                    {
                        playerSpiffy.StartSequence("PunchA");
                    }
                }
                break;
            }
            case "punchB":
            {
                if (Direction == 1)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "BackwardPunchB")
                    {
                        playerSpiffy.StartSequence("BackwardPunchB");
                    }
                }
                else if (Direction == 2)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "PunchB")
                    {
                        playerSpiffy.StartSequence("PunchB");
                    }
                }
                else if (Direction == 3)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "ForwardPunchB")
                    {
                        playerSpiffy.StartSequence("ForwardPunchB");
                    }
                }
                else if (Direction == 4)
                {
                    flip.flipSide(-1);
                    if (playerSpiffy.currentSequence.name != "PunchB")
                    {
                        playerSpiffy.StartSequence("PunchB");
                    }
                }
                break;
            }
            case "fire":
            {
                // Firing rearms the battlecry, which Update plays about a second later.
                battlecryHeard = false; // Reset Battlecry
                battlecryIncrement = 0;
                battlecryTimer = 0;
                if (Direction == 1)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "FireGunBackward")
                    {
                        playerSpiffy.StartSequence("FireGunBackward");
                    }
                }
                else if (Direction == 2)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "FireGun")
                    {
                        playerSpiffy.StartSequence("FireGun");
                    }
                }
                else if (Direction == 3)
                {
                    flip.flipSide(1);
                    if (playerSpiffy.currentSequence.name != "FireGunForward")
                    {
                        playerSpiffy.StartSequence("FireGunForward");
                    }
                }
                else if (Direction == 4)
                {
                    flip.flipSide(-1);
                    if (playerSpiffy.currentSequence.name != "FireGun")
                    {
                        playerSpiffy.StartSequence("FireGun");
                    }
                }
                break;
            }
        }
    }

    public void AutoRollEnding()
    {
        // Locks input, drops any queued turn and pushes the player upward as a conveyor would.
        inputDisabled = true;
        potentialMovement = 0;
        ForcedSwipe(1);
    }
    private void changeWeapon(int weaponNum)
    {
        // A new weapon replaces the ammo with its weaponData amount and swaps the gun visual,
        // hiding it for the fist; picking up the same weapon adds that amount on top. Update's
        // changeWeapon(0) loads weaponData[0]'s ammo for the fist.
        if (currWeapon != weaponNum)
        {
            currWeapon = weaponNum;
            if (currWeapon > 0)
            {
                ShowGun(currWeapon);
            }
            else
            {
                HideGun();
            }
            weaponAmmo = LevelLoader.weaponData[weaponNum].ammo;
            UpdateAmmo();
        }
        else
        {
            weaponAmmo += LevelLoader.weaponData[weaponNum].ammo;
            UpdateAmmo();
        }
    }

    private void CoinBurst(Holoville.HOTween.TweenEvent e)
    {
        // Tween callback for a collected coin: the rising coin object arrives as the first
        // parameter, particles[6] burst one unit in front of it and the coin is destroyed.
        var animGameObject = e.parms[0] as UnityEngine.GameObject;
        var explode = UnityEngine.Object.Instantiate(levelLoader.particles[6]) as UnityEngine.GameObject;
        explode.transform.position = new UnityEngine.Vector3(animGameObject.transform.position.x,
                                                             animGameObject.transform.position.y,
                                                             animGameObject.transform.position.z - 1);
        UnityEngine.Object.Destroy(animGameObject);
    }

    /// <summary>
    /// Shared by OnTriggerEnter and OnTriggerStay, so it runs on every physics step while
    /// overlapping; pickups disable their collider so they count once, and spike damage repeats
    /// only after a hit flash ends.
    /// </summary>
    private void TriggerCheck(UnityEngine.Collider collide, bool onEnter)
    {
        // Colliders on layer 9 are ignored.
        if (collide.gameObject.layer == 9)
        {
            return;
        }

        // Dispatch is by the collider's current tk2dSprite name, so every trigger object reaching
        // here needs a tk2dSprite.
        var colSpriteName = collide.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;

        // Simulate movement board movement.
        switch (colSpriteName)
        {
            case "Coin":
                {
                    SoundManager.PlaySound("coin");
                    // Coin: a spinning copy rises 64 units over 1 s and bursts in CoinBurst while
                    // the original is destroyed; the coin adds to CoinsEarned and the score.
                    var newCoin = new UnityEngine.GameObject("Coin");
                    newCoin.transform.position = collide.transform.position;
                    newCoin.AddComponent<tk2dSprite>();
                    var inner = newCoin.GetComponent<tk2dSprite>();
                    inner.SetSprite(levelLoader.GameCollection, "CoinSpin0001");
                    inner.SortingOrder = 1;
                    newCoin.AddComponent<tk2dSpriteAnimator>();
                    var animator = newCoin.GetComponent<tk2dSpriteAnimator>();
                    animator.Library = levelLoader.CoinAnimation;
                    animator.Play("spin");
                    Holoville.HOTween.HOTween.To(newCoin.transform, 1f,
                                                 new Holoville.HOTween.TweenParms().Prop("position",
                                                                                         newCoin.transform.position + UnityEngine.Vector3.up*64).
                                                 Ease(Holoville.HOTween.EaseType.EaseOutCubic).AutoKill(true).
                                                 OnComplete(CoinBurst, newCoin));
                    collide.enabled = false;
                    UnityEngine.Object.Destroy(collide.gameObject);
                    CoinsEarned++;
                    scoring.AddPoints("CoinPickup");
                }
            break;
            case "GasMask_Icon":
                SoundManager.PlaySound("weapon_pickup");
                collide.enabled = false;
                UnityEngine.Object.Destroy(collide.gameObject);
                scoring.AddPoints("GasMaskPickup");
                break;
            case "Health_Icon":
                SoundManager.PlaySound("weapon_pickup");
                // Restores full health, bypassing invulnerability but not ghost mode or a pause.
                UpdateHealth(0, true, true);
                collide.enabled = false;
                UnityEngine.Object.Destroy(collide.gameObject);
                scoring.AddPoints("HealthPickup");
                break;
            case "Bomb_Icon":
                SoundManager.PlaySound("weapon_pickup");
                // Weapon pickups are hidden by scale and collider rather than destroyed and
                // remembered in PickedUpObjects so a continue can restore them; a WeaponRespawn
                // component, if present, starts its timer.
                PickedUpObjects.Add(collide.gameObject);
                Holoville.HOTween.HOTween.Kill(collide.transform);
                collide.transform.localScale = UnityEngine.Vector3.zero;
                collide.enabled = false;
                if (collide.GetComponent<WeaponRespawn>())
                {
                    collide.GetComponent<WeaponRespawn>().StartRespawnTimer();
                }
                // Bombs add weaponData[5]'s ammo.
                bombAmmo += LevelLoader.weaponData[5].ammo;
                UpdateAmmo();
                scoring.AddPoints("BombPickup");
                break;
            case "SmartBomb_Icon":
                SoundManager.PlaySound("weapon_pickup");
                PickedUpObjects.Add(collide.gameObject);
                collide.transform.localScale = UnityEngine.Vector3.zero;
                collide.enabled = false;
                scoring.AddPoints("SmartBombPickup");
                break;
            case "Pea_Icon":
                SoundManager.PlaySound("weapon_pickup");
                PickedUpObjects.Add(collide.gameObject);
                Holoville.HOTween.HOTween.Kill(collide.transform);
                collide.transform.localScale = UnityEngine.Vector3.zero;
                collide.enabled = false;
                if (collide.GetComponent<WeaponRespawn>())
                {
                    collide.GetComponent<WeaponRespawn>().StartRespawnTimer();
                }
                // changeWeapon replaces or tops up the ammo; the barf icon maps to 3, the missile
                // to 4 and the laser to 2.
                changeWeapon(1);
                scoring.AddPoints("PeaPickup");
                break;
            case "Barf_Icon":
                SoundManager.PlaySound("weapon_pickup");
                PickedUpObjects.Add(collide.gameObject);
                Holoville.HOTween.HOTween.Kill(collide.transform);
                collide.transform.localScale = UnityEngine.Vector3.zero;
                collide.enabled = false;
                if (collide.GetComponent<WeaponRespawn>())
                {
                    collide.GetComponent<WeaponRespawn>().StartRespawnTimer();
                }
                changeWeapon(3);
                scoring.AddPoints("BarfPickup");
                break;
            case "Missile_Icon":
                SoundManager.PlaySound("weapon_pickup");
                PickedUpObjects.Add(collide.gameObject);
                Holoville.HOTween.HOTween.Kill(collide.transform);
                collide.transform.localScale = UnityEngine.Vector3.zero;
                collide.enabled = false;
                if (collide.GetComponent<WeaponRespawn>())
                {
                    collide.GetComponent<WeaponRespawn>().StartRespawnTimer();
                }
                changeWeapon(4);
                scoring.AddPoints("MissilePickup");
                break;
            case "Laser_Icon":
                SoundManager.PlaySound("weapon_pickup");
                PickedUpObjects.Add(collide.gameObject);
                Holoville.HOTween.HOTween.Kill(collide.transform);
                collide.transform.localScale = UnityEngine.Vector3.zero;
                collide.enabled = false;
                if (collide.GetComponent<WeaponRespawn>())
                {
                    collide.GetComponent<WeaponRespawn>().StartRespawnTimer();
                }
                changeWeapon(2);
                scoring.AddPoints("RainbowPickup");
                break;
        }
        if (!GhostMode)
        {
            // Outside ghost mode, touching a spike costs 34. The player dies only when the spike's
            // block is not pushable, is moving, and its TravelDirection is not across the spike:
            // not 2 or 4 for spikes_1 and spikes_3, not 1 or 3 for spikes_2 and spikes_4.
            if (colSpriteName.IndexOf("spike", System.StringComparison.Ordinal) != -1) // Spikes
            {
                var bInner = collide.transform.parent.GetComponent<Block>();
                if (colSpriteName == "spikes_1")
                {
                    if (bInner.pushable || bInner.TravelDirection == 2 || bInner.TravelDirection == 4)
                    {
                        HitFlash(34);
                    }
                    else if (bInner.isMoving)
                    {
                        PhilDeath(true);
                    }
                    else
                    {
                        HitFlash(34);
                    }
                }
                else if (colSpriteName == "spikes_2")
                {
                    if (bInner.pushable || bInner.TravelDirection == 1 || bInner.TravelDirection == 3)
                    {
                        HitFlash(34);
                    }
                    else if (bInner.isMoving)
                    {
                        PhilDeath(true);
                    }
                    else
                    {
                        HitFlash(34);
                    }
                }
                else if (colSpriteName == "spikes_3")
                {
                    if (bInner.pushable || bInner.TravelDirection == 2 || bInner.TravelDirection == 4)
                    {
                        HitFlash(34);
                    }
                    else if (bInner.isMoving)
                    {
                        PhilDeath(true);
                    }
                    else
                    {
                        HitFlash(34);
                    }
                }
                else if (colSpriteName == "spikes_4")
                {
                    if (bInner.pushable || bInner.TravelDirection == 1 || bInner.TravelDirection == 3)
                    {
                        HitFlash(34);
                    }
                    else if (bInner.isMoving)
                    {
                        PhilDeath(true);
                    }
                    else
                    {
                        HitFlash(34);
                    }
                }
            }
        }

        // Only a rolling player stops for blocks whose sprite name contains Steel, Grass, Stone or
        // Wood.
        if (isMoving && !isHopping)
        {
            if ((colSpriteName.IndexOf("Steel", System.StringComparison.Ordinal) != -1) ||
                (colSpriteName.IndexOf("Grass", System.StringComparison.Ordinal) != -1) ||
                (colSpriteName.IndexOf("Stone", System.StringComparison.Ordinal) != -1) ||
                (colSpriteName.IndexOf("Wood", System.StringComparison.Ordinal) != -1))
                // Things we will immidiately stop for.
            {
                var bInner = collide.GetComponent<Block>();
                var pushedBlock = false;
                if (bInner.pushable)
                {
                    // A pushable block one cell away on one axis stops the roll in place with the
                    // idle animation and is pushed in the facing direction, unless a spike on it
                    // faces the push: spikes_1 refuses a push facing 3, spikes_2 facing 4,
                    // spikes_3 facing 1 and spikes_4 facing 2.
                    if ((UnityEngine.Mathf.Abs(bInner.x - x) == 1 && (bInner.y - y == 0)) ||
                        (UnityEngine.Mathf.Abs(bInner.y - y) == 1 && (bInner.x - x == 0)))
                    {
                        isHopping = true;
                        isMoving = true;
                        StopAllCoroutines();
                        isConveyoring = false;
                        potentialMovement = 0;
                        StartCoroutine(HopBack("idle"));
                        // In ghost mode the player still stops but does not push.
                        if (!GhostMode)
                        {
                            var shouldPush = true;
                            foreach (UnityEngine.Transform inner in bInner.transform)
                            {
                                if (inner.name == "Spike")
                                {
                                    var spikeName = inner.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name;
                                    if (spikeName == "spikes_1")
                                    {
                                        if (currFacing == 3)
                                        {
                                            shouldPush = false;
                                        }
                                    }
                                    else if (spikeName == "spikes_2")
                                    {
                                        if (currFacing == 4)
                                        {
                                            shouldPush = false;
                                        }
                                    }
                                    else if (spikeName == "spikes_3")
                                    {
                                        if (currFacing == 1)
                                        {
                                            shouldPush = false;
                                        }
                                    }
                                    else if (spikeName == "spikes_4")
                                    {
                                        if (currFacing == 2)
                                        {
                                            shouldPush = false;
                                        }
                                    }
                                }
                            }
                            if (shouldPush)
                                bInner.Push(currFacing);
                        }
                        pushedBlock = true;
                    }
                }
                // Any other stopping block bounces the player back with the hop animation; ghost
                // mode rolls through.
                if (!GhostMode && !pushedBlock)
                {
                    isHopping = true;
                    isMoving = true;
                    StopAllCoroutines();
                    isConveyoring = false;
                    potentialMovement = 0;
                    StartCoroutine(HopBack("hop"));
                }
            }
        }

        // Collect Pilbug
        if (colSpriteName.IndexOf("Pilbug Scared", System.StringComparison.Ordinal) != -1)
            // String name check for Pilbug
        {
            // Pillbug: counted, scored and shrunk away with a particle burst; its collider and
            // audio source are removed so it counts once.
            SoundManager.PlaySound("cheer");
            pillbugsPickedUp++;
            scoring.AddPoints("PillbugNormalPickup");

            var explode = UnityEngine.Object.Instantiate(levelLoader.particles[13]) as UnityEngine.GameObject;
            explode.transform.position = new UnityEngine.Vector3(collide.transform.position.x,
                                                                 collide.transform.position.y,
                                                                 collide.transform.position.z - 1);

            Holoville.HOTween.HOTween.To(collide.transform, 0.25f,
                                         new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                         Holoville.HOTween.EaseType.EaseInBack).Prop("localScale",
                                                                                     new UnityEngine.Vector3(0, 0, 0)));
            collide.enabled = false;
            UnityEngine.Object.Destroy(collide);
            UnityEngine.Object.Destroy(collide.GetComponent<UnityEngine.AudioSource>());
            // HUD icons up to the count are refreshed, so the third pillbug replays the shrink and
            // fill on icons 0, 1 and 2.
            for (var i = 0; i < gameuimanager.pillbughud.Length; i++)
            {
                if (pillbugsPickedUp > i)
                {
                    Holoville.HOTween.HOTween.To(gameuimanager.pillbughud[i].GetComponent<tk2dSprite>(), 0.5f,
                                                 new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                                 Holoville.HOTween.EaseType.EaseOutBack).Prop("scale",
                                                                                             new UnityEngine.Vector3(0,
                                                                                                                     0,
                                                                                                                     0)));
                    Holoville.HOTween.HOTween.To(gameuimanager.pillbughud[i].transform.Find("Fill"), 0.5f,
                                                 new Holoville.HOTween.TweenParms().Delay(0.25f).AutoKill(true).Ease(
                                                 Holoville.HOTween.EaseType.EaseOutBack).Prop("localScale",
                                                                                             new UnityEngine.Vector3(1,
                                                                                                                     1,
                                                                                                                     1)));
                }
            }
        }

        // Check Crud
        // If we're colliding with crud.
        if (collide.name == "Crud")
        {
            // Crud is matched by object name, not sprite; it marks the level's crud collected and
            // fills the crud HUD icon.
            SoundManager.PlaySound("crud_pickup");
            crudCollected = true;
            Holoville.HOTween.HOTween.To(collide.transform, 0.25f,
                                         new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                         Holoville.HOTween.EaseType.EaseInBack).Prop("localScale",
                                                                                     new UnityEngine.Vector3(0, 0, 0)));
            collide.enabled = false;
            UnityEngine.Object.Destroy(collide);
            Holoville.HOTween.HOTween.To(gameuimanager.crudhud.transform.Find("Fill"), 0.5f,
                                         new Holoville.HOTween.TweenParms().Delay(0.25f).AutoKill(true).Ease(
                                         Holoville.HOTween.EaseType.EaseOutBack).Prop("localScale",
                                                                                     new UnityEngine.Vector3(1, 1,
                                                                                                             1)));
        }
    }

    private void OnTriggerEnter(UnityEngine.Collider collide)
    {
        TriggerCheck(collide, true);
    }

    private void OnTriggerStay(UnityEngine.Collider collide)
    {
        TriggerCheck(collide, false);
    }

    private void PhilDeath(bool spikedeath = false) // Spike Death or Stink Death
    {
        // Ghost mode cannot die.
        if (GhostMode)
        {
            return;
        }
        // He's Dead Jim!
        if (!gameOver)
        {
            // gameOver is raised before the damage so CheckDeath inside UpdateHealth does not call
            // back here and no hurt sound plays; ignoreInvul lets the -1000 through.
            gameOver = true;
            UpdateHealth(-1000, false, true);
            if (spikedeath)
            {
                SoundManager.PlaySound("spike_death");
            }
            else
            {
                SoundManager.PlaySound("stink_death");
            }
            // Play the dead sound.
            var explode = UnityEngine.Object.Instantiate(levelLoader.particles[3]) as UnityEngine.GameObject;
            explode.transform.position = new UnityEngine.Vector3(transform.position.x,
                                                                 transform.position.y,
                                                                 transform.position.z - 1);
            // Kills tweens targeting the player, including the timers behind EndFlash and
            // EndTheGame, then hides every sprite, the shock ones included.
            Holoville.HOTween.HOTween.Kill(this);
            transform.Find("ShockFront").gameObject.SetActive(false);
            transform.Find("ShockMid").gameObject.SetActive(false);
            transform.Find("ShockBack").gameObject.SetActive(false);
            foreach (var inner in GetComponentsInChildren<tk2dSkewSprite>(true))
            {
                inner.gameObject.SetActive(false);
            }
            // The game is paused and LoseGame follows one second later.
            gamePaused = true;
            cantPause = true;
            Invoke("LoseGame", 1.0f);
        }
    }

    public void PhilContinue()
    {
        // Logs the continue, then picks gameplay track 1, 2 or 3, since Range excludes the upper
        // bound, and crossfades to it.
        var levelNum = int.Parse(mainController.levelName.Split("_"[0])[2]);
        var eventPath = mainController.worldIndex+"-"+levelNum.ToString("D2");
        Analytics.gua.sendEventHit("Level", "Continue", eventPath);
        
        var track = UnityEngine.Random.Range(1, 4);
        mainController.soundManager.StartCoroutine(mainController.soundManager.xFadeMusic("gameplay_" + track + "_loop"));
        SoundManager.PlaySound("cheer");
        // Three seconds of ghost mode, matched by the grey flash below.
        GhostMode = true;
        Invoke("EndGhostMode", 3);
        // The score restarts and every movement flag is reset so a fresh swipe starts cleanly.
        scoring.ResetScore();
        gameOver = false;
        gamePaused = false;
        isMoving = false;
        isHopping = false;
        tapStop = false;
        potentialMovement = 0;
        isConveyoring = false;
        conveyorMovement = 0;
       allowConveyorPotential = false;
        // Adds 50 to the emptied health, passing both the invulnerable and ghost guards;
        // gamePaused was cleared first so the update is not ignored.
        UpdateHealth(50, false, true, true);
        ShowHUD();
        PlayAnimation("idle", currFacing);
        // Restores weapon pickups whose collider is still off, growing them back over 0.5 s; ones
        // that have already respawned are just dropped from the list.
        while (PickedUpObjects.Count > 0)
        {
            if (!PickedUpObjects[0].GetComponent<UnityEngine.Collider>().enabled)
            {
                PickedUpObjects[0].transform.localScale = UnityEngine.Vector3.zero;
                Holoville.HOTween.HOTween.Kill(PickedUpObjects[0].transform);
                Holoville.HOTween.HOTween.To(PickedUpObjects[0].transform, 0.5f,
                                             new Holoville.HOTween.TweenParms().AutoKill(true).Ease(
                                             Holoville.HOTween.EaseType.EaseOutCubic).Prop("localScale",
                                                                                           UnityEngine.Vector3.one));
                PickedUpObjects[0].GetComponent<UnityEngine.Collider>().enabled = true;
            }
            PickedUpObjects.RemoveAt(0);
        }
        // Pushes the stink back to 800 units below the exit or the player whenever it is within
        // 200 of either. Example: player at y 3000 and stink at 2900 moves the stink to 2200.
        if (levelLoader.stinkY >= levelLoader.ExitPosition.y - 200)
        {
            levelLoader.stinkY = levelLoader.ExitPosition.y - 800;
        }

        if (levelLoader.stinkY >= transform.position.y - 200)
        {
            levelLoader.stinkY = transform.position.y - 800;
        }

        // Worm boids are reopened against the new stink height.
        foreach (var innerBoid in levelLoader.boids)
        {
            if (innerBoid.name == "Worm")
            {
                innerBoid.OpenWorms(levelLoader.stinkY);
            }
        }
        transform.Find("ShockFront").gameObject.SetActive(false);
        transform.Find("ShockMid").gameObject.SetActive(false);
        transform.Find("ShockBack").gameObject.SetActive(false);
        // Every sprite is shown again and flashes grey for 30 half-cycles of 0.1 s, 3 s in all,
        // the length of ghost mode.
        foreach (var inner in GetComponentsInChildren<tk2dSkewSprite>(true))
        {
            inner.gameObject.SetActive(true);
            var iTemp = new Holoville.HOTween.TweenParms();
            iTemp.Prop("color", new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f));
            iTemp.Loops(15*2, Holoville.HOTween.LoopType.Yoyo);
            iTemp.Ease(Holoville.HOTween.EaseType.Linear);
            Holoville.HOTween.HOTween.To(inner, 0.1f, iTemp);
        }
    }

    private void EndGhostMode()
    {
        GhostMode = false;
    }

    private void UpdateAmmo()
    {
        // Bomb / Mega Bomb
        if (megabombAmmo > 0)
        {
            // The bomb slot shows the megabomb icon and count while any megabomb remains,
            // otherwise the bomb icon and bomb count.
            gameuimanager.bombhud.GetComponent<tk2dSprite>().SetSprite("shopMegaBomb");
            gameuimanager.bombhud.transform.Find("Text").GetComponent<tk2dTextMesh>().text = "x" +
                                                                                             megabombAmmo;
        }
        else
        {
            gameuimanager.bombhud.GetComponent<tk2dSprite>().SetSprite("shopBomb");
            gameuimanager.bombhud.transform.Find("Text").GetComponent<tk2dTextMesh>().text = "x" +
                                                                                             bombAmmo;
        }

        // Weapon
        string currentBMPName = "shopFist";

        // The weapon icon follows currWeapon; the fist shows no count.
        switch (currWeapon)
        {
            case 0:
            currentBMPName = "shopFist";
            break;
            case 1:
            currentBMPName = "shopPea"; 
            break;
            case 2:
            currentBMPName = "shopRainbow";
            break;
            case 3:
            currentBMPName = "shopBarf";
            break;
            case 4:
            currentBMPName = "shopMissile";
            break;
        }


        gameuimanager.weaponhud.GetComponent<tk2dSprite>().SetSprite(currentBMPName);
        if (currentBMPName == "shopFist")
        {
            gameuimanager.weaponhud.transform.Find("Text").GetComponent<tk2dTextMesh>().text = "";
        }
        else
        {
            gameuimanager.weaponhud.transform.Find("Text").GetComponent<tk2dTextMesh>().text =
                "x" + weaponAmmo;
        }
    }

    public void UpdateHealth(float updated, bool resetHealth = false, bool ignoreInvul = false, bool ignoreGhost = false)
    {
        // Nothing changes while paused, healing included.
        if (gamePaused)
        {
            return;
        }
        // Invulnerability blocks changes unless ignoreInvul is set; ghost mode blocks them unless
        // ignoreGhost is set.
        if (invulnerable || powerInvul)
        {
            if (!ignoreInvul)
            {
                return;
            }
        }
        if (GhostMode && !ignoreGhost)
        {
            return;
        }

        // Hits of more than 5 damage play a hurt sound and, half the time, an extra voice line.
        if (!gameOver && updated < -5)
        {
            string[] hurtSounds = { "hurt_1", "hurt_2", "hurt_3", "hurt_4"};
            SoundManager.PlaySound(hurtSounds[UnityEngine.Random.Range(0, hurtSounds.Length)]);
            if (UnityEngine.Random.value > 0.5f)
            {
                string[] hitSounds = { "woa_1", "woa_2", "woa_3", "woa_4", "woa_5", "uh_oh", "no"};
                SoundManager.PlaySound(hitSounds[UnityEngine.Random.Range(0, hitSounds.Length)], true, false, 0.5f);
            }
        }

        // resetHealth overrides the change with full health; the result is clamped to 0 through
        // playerHPMax.
        playerHP += updated;
        if (resetHealth)
        {
            playerHP = playerHPMax;
        }
        if (playerHP > playerHPMax)
        {
            playerHP = playerHPMax;
        }
        if (playerHP < 0)
        {
            playerHP = 0;
        }
        // The HUD mask moves with the ratio: x = -140 + 220 * ratio, so 75 of 150 HP puts it at
        // -30 and 0 HP at -140.
        var ratio = playerHP/playerHPMax;
        var length = 220.0f*ratio;
        gameuimanager.hpmask.transform.localPosition = new UnityEngine.Vector3(-140 + length,
                                                                               gameuimanager.hpmask.transform.
                                                                                   localPosition.y,
                                                                               gameuimanager.hpmask.transform.
                                                                                   localPosition.z);
        // CheckDeath calls PhilDeath when HP is 0 and the game is not already over.
        CheckDeath();
    }

    private void CheckDeath()
    {
        if (playerHP <= 0 && !gameOver)
        {
            PhilDeath();
        }
    }

    private void Update()
    {
        if (SaveManager.DebugBuild)
        {
            // Debug builds toggle slow motion with Left Control.
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.LeftControl))
            {
                ToggleSlowMo();
            }
        }

        // Check for out of ammo
        if (playerSpiffy.currentSequence.name != "FireGun" && playerSpiffy.currentSequence.name != "FireGunForward" &&
            playerSpiffy.currentSequence.name != "FireGunBackward" && weaponAmmo <= 0 && currWeapon != 0)
        {
            // An empty weapon falls back to the fist once its fire animation has finished.
            changeWeapon(0);
        }

        if (tutorialTimer >= 0)
        {
            // Counts the 3 s display of a prompt with nothing to perform, then closes it and
            // unpauses.
            tutorialTimer += UnityEngine.Time.deltaTime;
            if (tutorialTimer >= tutorialDuration)
            {
                tutorialTimer = -1;
                overlayManager.HideTutorial();
                gamePaused = false;
                isTutorial = false;
            }
        }

        // Determines if the player is allowed to pause.
        if (isMoving)
        {
            // Pausing is barred while rolling on or beside an exit or wormhole tile, checking the
            // four neighbours that lie inside the map.
            if (levelLoader.tileMap[x, y].objectLayer == LevelLoader.tExit || levelLoader.tileMap[x, y].objectLayer == LevelLoader.tWorm)
            {
                cantPause = true;
            }
            else if (x + 1 < levelLoader.mapWidth && (levelLoader.tileMap[x + 1, y].objectLayer == LevelLoader.tExit || levelLoader.tileMap[x + 1, y].objectLayer == LevelLoader.tWorm))
            {
                cantPause = true;
            }
            else if (x - 1 >= 0 && (levelLoader.tileMap[x - 1, y].objectLayer == LevelLoader.tExit || levelLoader.tileMap[x - 1, y].objectLayer == LevelLoader.tWorm))
            {
                cantPause = true;
            }
            else if (y + 1 < levelLoader.mapHeight && (levelLoader.tileMap[x, y + 1].objectLayer == LevelLoader.tExit || levelLoader.tileMap[x, y + 1].objectLayer == LevelLoader.tWorm))
            {
                cantPause = true;
            }
            else if (y - 1 >= 0 && (levelLoader.tileMap[x, y - 1].objectLayer == LevelLoader.tExit || levelLoader.tileMap[x, y - 1].objectLayer == LevelLoader.tWorm))
            {
                cantPause = true;
            }
            else
            {
                cantPause = false;
            }
        }
        else
        {
            cantPause = false;
        }


        // SoundManager's transform follows the player every frame.
        SoundManager.Instance.transform.position = transform.position;

        if (!gamePaused)
        {
            // Weapon timers only run while unpaused.
            if (weaponCooldown > 0)
            {
                weaponCooldown -= UnityEngine.Time.deltaTime;
            }
            if (weaponRooted > 0)
            {
                weaponRooted -= UnityEngine.Time.deltaTime;
            }

            // Battlecry!
            if (!battlecryHeard)
            {
                // battlecryIncrement fills to 1 s, then battlecryTimer ticks once, so the line
                // plays about one second after firing.
                if (battlecryIncrement < 1)
                {
                    battlecryIncrement += UnityEngine.Time.deltaTime;
                }
                if (battlecryIncrement >= 1)
                {
                    battlecryIncrement = 0;
                    battlecryTimer++;
                }
                if (battlecryTimer >= 1)
                {
                    battlecryHeard = true;
                    string[] sounds = { "dijerdoo", "laugh_2", "laugh_4", "oops", "rigitidehh", "rip_torn", "yes", "yes_3"};
                    SoundManager.PlaySound(sounds[UnityEngine.Random.Range(0, sounds.Length)]);
                }
            }
        }
        // Only do input handling while playing
        if (!InputsDisabled)
        {
            // If the player goes into actual gameplay, disable editor controls.
            if (mainController.isEditor && !EditorDisabled)
            {
                // Return to editor
                if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Q))
                {
                    // Editor play: Q saves and returns to the editor and R restarts the level;
                    // EditorDisabled makes either act once.
                    EditorDisabled = true;
                    overlayManager.HideTutorial();
                    SoundManager.StopAmbient();
                    SoundManager.StopLoopingSounds();
                    SaveManager.SaveGame();
                    mainController.FadeOutToScene("Editor");
                }

                // Return To Other Level
                if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.R))
                {
                    EditorDisabled = true;
                    mainController.FadeOutToScene("Game");
                }
            }

            // Touch input
            if (UnityEngine.Input.touchCount > 0)
            {
                // While the touch could still be a tap, time with exactly two fingers down is
                // added toward the double-tap threshold.
                if (couldBeTap)
                {
                    if (UnityEngine.Input.touchCount == 2)
                    {
                        doubleTapDuration += UnityEngine.Time.deltaTime;
                    }
                }
                // The loop index is passed as touchNum, so only the first touch in the array
                // starts and steers gestures, while an ended or cancelled touch at any index still
                // clears them.
                for (var i = 0; i < UnityEngine.Input.touches.Length; i++)
                {
                    var inner = UnityEngine.Input.touches[i];
                    switch (inner.phase)
                    {
                        case UnityEngine.TouchPhase.Began:
                            {
                                BeganPhase(inner.position, i);
                            }
                            break;
                        case UnityEngine.TouchPhase.Moved:
                            {
                                MovedPhase(inner.position, i);
                            }
                            break;
                        case UnityEngine.TouchPhase.Ended:
                        case UnityEngine.TouchPhase.Canceled:
                            {
                                EndedPhase(inner.position, i);
                            }
                            break;
                    }
                }
            }

            // Device input feeds the same handlers: the Direction control calls Swipe, repeating
            // while held, the right stick calls DoubleSwipe, Action1, Action3 and the left trigger
            // and bumper call Tap, and Action2, Action4 and the right trigger and bumper call
            // DoubleTap.
            var device = InControl.InputManager.ActiveDevice;

            // Let's branch into our input system.
            if (device.Direction.Up.WasPressed || device.Direction.Up.WasRepeated)
            {
                Swipe(1);
            }
            if (device.Direction.Right.WasPressed || device.Direction.Right.WasRepeated)
            {
                Swipe(2);
            }
            if (device.Direction.Down.WasPressed || device.Direction.Down.WasRepeated)
            {
                Swipe(3);
            }
            if (device.Direction.Left.WasPressed || device.Direction.Left.WasRepeated)
            {
                Swipe(4);
            }

            if (device.RightStick.Up.WasPressed || device.RightStick.Up.WasRepeated)
            {
                DoubleSwipe(1);
            }
            if (device.RightStick.Right.WasPressed || device.RightStick.Right.WasRepeated)
            {
                DoubleSwipe(2);
            }
            if (device.RightStick.Down.WasPressed || device.RightStick.Down.WasRepeated)
            {
                DoubleSwipe(3);
            }
            if (device.RightStick.Left.WasPressed || device.RightStick.Left.WasRepeated)
            {
                DoubleSwipe(4);
            }

            if (device.Action1.WasPressed || device.Action3.WasPressed || device.LeftTrigger.WasPressed || device.LeftBumper.WasPressed)
            {
                Tap();
            }
            if (device.Action2.WasPressed || device.Action4.WasPressed || device.RightTrigger.WasPressed || device.RightBumper.WasPressed)
            {
                DoubleTap();
            }
        }
    }
}
