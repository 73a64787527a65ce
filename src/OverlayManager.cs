/*
 * Shows and animates the game's overlay popups (pause, victory, defeat, crud reward and crud info,
 * info, tutorial, fade and vignette) and the coin counter, each built from a Resources prefab
 * placed under centerAnchor and animated with HOTween. Each Show method instantiates a prefab,
 * names it, fills its text, subscribes its buttons to HandleClick and registers them with
 * FocusManager. The matching Hide method finds the overlay again by that name, unregisters its
 * buttons, tweens it away and destroys it in a completion callback. HandleClick turns button names
 * into actions: paid actions check and deduct the save slot's Coin, play a fly-coin while
 * InputBlock is active, then run a delayed coroutine that hides overlays, saves and changes scene.
 * Tween start and completion callbacks toggle the shared isAnimating flag, and Update runs the
 * defeat countdown that decides whether the continue button is usable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Overlays are children of centerAnchor, and later calls can only reach them through the names
/// their Show methods gave them: "Pause", "Victory", "Defeat", "Crud", "CrudInfo", "Info",
/// "Tutorial", plus whatever fade and vignette names callers pass in.
/// </summary>
public class OverlayManager : MonoBehaviour {

    [HideInInspector]
    private LevelLoader levelLoader;

    /// <summary>
    /// Parent of every overlay. IsOverlayShowing counts its children, and every Find by overlay
    /// name searches only its direct children, so two overlays with the same name make Find return
    /// just one of them.
    /// </summary>
    public GameObject centerAnchor;
    /// <summary>
    /// Coin counter panel. Start hides it, ShowCoins slides it in from the left and HideCoins
    /// slides it back out. Its "Text" child holds the formatted balance, and the length of that
    /// text sets how far off screen the panel is parked.
    /// </summary>
    public GameObject coins;
    /// <summary>
    /// Prefab cloned by ShowCoins for the floating "+n" or "-n" label next to the coin panel. It
    /// needs a tk2dTextMesh on its root.
    /// </summary>
    public GameObject flytext;
    /// <summary>
    /// Prefab cloned by ShowFlyCoin at a clicked button. It needs "Text" and "Particle" children
    /// and a Renderer on its root, because FlyCoinComplete uses all three.
    /// </summary>
    public GameObject flycoin;
    /// <summary>
    /// Activated when a paid action starts its one-second fly-coin delay. The delayed coroutine
    /// that follows deactivates it first thing.
    /// </summary>
    public GameObject InputBlock;

    /// <summary>
    /// Most recent slide tween created by ShowCoins or HideCoins. Both give it the id "coinsTween",
    /// which lets ShowCoins kill a running slide by id before starting a new one.
    /// </summary>
    private Holoville.HOTween.Tweener coinsTween;

    /// <summary>
    /// These stats are filled by StoreLevelStats and read by ShowVictory. Because this object
    /// survives scene loads, skipping StoreLevelStats makes ShowVictory show the previous level's
    /// values.
    /// </summary>
    private int _oldScore = 0;      //-------- Level Victory
    private int _newScore = 0;
    private int _oldStars = 0;
    private int _newStars = 0;
    private int _pillbugs = 0;
    /// <summary>
    /// Crud code of the finished level. ShowVictory draws its picture only when the current save
    /// slot's Crud collection contains it.
    /// </summary>
    private string _crudCode;

    /// <summary>
    /// Store records keyed by their uncleaned second field. Each value holds the first and third
    /// fields after RemoveEmpties. Rebuilt by LoadStore.
    /// </summary>
    private Dictionary<string, string[]> _items = new Dictionary<string, string[]>();
    /// <summary>
    /// Tutorial texts keyed by the first field with spaces removed. Rebuilt by LoadTutorials.
    /// </summary>
    private Dictionary<string, string> _tutorials = new Dictionary<string, string>();

    //Defeat
    private float DefeatedTimer;

    //Trasition
    private float animationSpeed = 0.5f;
    /// <summary>
    /// Seconds for the coin panel slides in ShowCoins and HideCoins. Overlay slides, scales and
    /// fades use animationSpeed (0.5 s) instead.
    /// </summary>
    private float coinAnimationSpeed = 0.25f;
    /// <summary>
    /// Fade time passed to MainController.FadeOutToScene when returning to the Levels scene or
    /// starting the next game.
    /// </summary>
    private float loadSpeed = 0.25f;
    /// <summary>
    /// ShowCrud copies these from levelLoader.Crud so that FacebookShare and the analytics events
    /// in its three callbacks describe the crud that was just shown.
    /// </summary>
    private string shareCrudFile = string.Empty;
    private string shareCrudName = string.Empty;
    private string shareCrudDescription = string.Empty;

    /// <summary>
    /// Static, so other classes can read it without a reference. It is true from ShowTutorial until
    /// the scale-in tween finishes in TutorialVisible.
    /// </summary>
    public static bool isTutorialAnimating = false;

    /// <summary>
    /// Coins a defeat continue costs. Update greys out the continue button and removes it from
    /// focus while the slot holds fewer coins than this.
    /// </summary>
    public static int ContinueCost = 100;
    /// <summary>
    /// Price of VictoryNext and VictoryRestart. With the default 0, both take their free path: no
    /// purchase sound, no fly-coin and no one-second delay.
    /// </summary>
    public static int LevelCost = 0;
    /// <summary>
    /// Price of the restart buttons on the pause and defeat overlays. With the default 0, their
    /// free path runs.
    /// </summary>
    public static int RestartCost = 0;
    public static int AdCoinsEarned = 100;
    /// <summary>
    /// Coins added to the slot by FacebookSuccess.
    /// </summary>
    public static int FacebookShareEarned = 100;

    /// <summary>
    /// Unlock price per world, indexed by worldIndex - 1: world 1 costs 50 and world 4 costs 200. A
    /// worldIndex outside 1 to 4 makes the lookups in HandleClick, ShowVictory and
    /// VictoryNextUnlock throw IndexOutOfRangeException.
    /// </summary>
    public static int[] LevelWorldCosts = new int[4] { 50, 100, 150, 200 };
    /// <summary>
    /// Horizontal travel distance of the sliding overlays. Show methods place them at x +1536 and
    /// slide them to 0; Hide methods slide them to -1536. Each overlay therefore enters from the
    /// right and leaves to the left.
    /// </summary>
    private int transitionOffset = 1536;

    /// <summary>
    /// Set by the OnStart callbacks and cleared by the OnComplete callbacks of overlay tweens.
    /// There is one flag for all overlays, so when two tweens overlap, whichever finishes first
    /// clears it while the other is still moving.
    /// </summary>
    public bool isAnimating = false;
    public bool isShowingControls = false;

    /// <summary>
    /// DontDestroyOnLoad keeps this object, its children and the parsed tables alive through every
    /// scene load, including the loads this class starts itself. The coin panel stays hidden until
    /// the first ShowCoins call.
    /// </summary>
    void Start() {
        DontDestroyOnLoad(gameObject);
        coins.SetActive(false);

        LoadStore();
        LoadTutorials();
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed manager off
    /// the invocation list of the static FocusManager event.
    /// </summary>
    void OnEnable() {
        FocusManager.OnPlayPauseButton += HandlePlayPauseButton;
    }

    void OnDisable() {
        FocusManager.OnPlayPauseButton -= HandlePlayPauseButton;
    }

    void HandlePlayPauseButton() {
    }

    /// <summary>
    /// Returns true only when centerAnchor has two or more children, so a single child does not
    /// count as an overlay showing.
    /// </summary>
    public bool IsOverlayShowing() {
        if(centerAnchor.transform.childCount > 1){
            return true;
        }else{
            return false;
        }    
    }

    /// <summary>
    /// The scene's LevelLoader is looked up once and kept. This object outlives scenes, so this
    /// must be called again after each level load; otherwise the field still refers to the
    /// LevelLoader of a scene that has been unloaded.
    /// </summary>
    public void SetNewLevel() {
        levelLoader = (LevelLoader)GameObject.FindObjectOfType(typeof(LevelLoader));      
    }

    /// <summary>
    /// Parses Resources/Store/store into records split on '#' and fields split on ':'; for example
    /// "A:b:C" stores _items["b"] = { "A", "C" } after RemoveEmpties. Every record, including any
    /// text after a final '#', needs at least three fields and a second field not seen before.
    /// Otherwise indexing or Dictionary.Add throws and the remaining records are not read. A
    /// missing asset leaves the dictionary empty.
    /// </summary>
    private void LoadStore() {
        _items = new Dictionary<string, string[]>();

        TextAsset asset = (TextAsset)Resources.Load("Store/store", typeof(TextAsset));
        if (asset != null) {
            string[] content = asset.text.Split('#');
            foreach (string s in content) {
                string[] values = s.Split(':');
                _items.Add(values[1], new string[2] {RemoveEmpties(values[0], true), RemoveEmpties(values[2], true)});
            }
        }
    }

    /// <summary>
    /// Uses the same '#' and ':' record format as LoadStore, but only two fields. The key is the
    /// first field with full RemoveEmpties filtering, so spaces go too. The value is the second
    /// field with only the newline filter, so a ':' inside the text ends it there. A duplicate key
    /// or a record without ':' throws.
    /// </summary>
    private void LoadTutorials() {
        _tutorials = new Dictionary<string, string>();

        TextAsset asset = (TextAsset)Resources.Load("Tutorials/tutorial", typeof(TextAsset));
        if (asset != null) {
            string[] content = asset.text.Split('#');
            foreach (string s in content) {
                string[] values = s.Split(':');
                _tutorials.Add(RemoveEmpties(values[0]), RemoveEmpties(values[1], true));
            }
        }
    }

    /// <summary>
    /// Rebuilds the string character by character, comparing each character as a one-character
    /// string. With enterOnly, a character is dropped only if it equals Environment.NewLine;
    /// otherwise spaces are dropped as well, so "a b" becomes "ab".
    /// </summary>
    private string RemoveEmpties(string s, bool enterOnly = false) {
        string newString = string.Empty;
        foreach (char c in s) {
            if (enterOnly) {
                if (c.ToString() != Environment.NewLine) {
                    newString += c;
                }
            } else {
                if (c.ToString() != Environment.NewLine && c.ToString() != string.Empty && c.ToString() != " ") {
                    newString += c;
                }
            }
        }
        return newString;
    }

    /// <summary>
    /// Does nothing unless the player is paused. Otherwise it restores the ambient and looping
    /// sounds, slides away the coin panel and pause overlay, and fades out the "Fade" overlay
    /// before unpausing. HidePause needs a "Pause" child to exist.
    /// </summary>
    public void PauseClose() {

        Player player = (Player)GameObject.FindObjectOfType(typeof(Player));
        if (player.gamePaused) {
            // Play Sounds
            SoundManager.PlayAmbient();
            SoundManager.UnMuteLoopingSounds();

            // Overlay Stuff
            HideCoins(null);
            HidePause();
            HideFade();
            player.gamePaused = false;
            // Restarts the player's movement coroutine with the stored facing, so a player who was
            // moving when the game paused keeps moving afterwards.
            if (player.isMoving) {
                player.StartCoroutine(player.Movement(player.currFacing));
            }
        }
    }

    /// <summary>
    /// Single click handler for every overlay button. It switches on the clicked GameObject's name,
    /// so a renamed prefab button matches no case and does nothing. The called methods repeat the
    /// coin checks made here, and a click that fails the check is ignored.
    /// </summary>
    void HandleClick(tk2dUIItem clickedItem) {
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));
        switch (clickedItem.name) {
// Crud
            case "ShareButton":
                FacebookShare();
                break;
            case "CloseCrud":
                // Closing the crud popup goes straight into the victory overlay, so the crud popup
                // is shown ahead of victory.
                HideCrud();
                ShowVictory();
                break;
            case "CloseCrudInfo":
                // HideFade returns quietly when no "Fade" overlay exists, so this also works when
                // the crud info popup was opened without a fade.
                HideCrudInfo();
                HideFade();
                break;
// Pause
            case "PauseMenu":
                // Play Sounds
                SoundManager.StopLoopingSounds();
                SoundManager.UnMuteLoopingSounds();

                // Load Level
                HideCoins(null);
                HidePause();
                HideFade();

                // The game is saved before the fade to Levels starts, so the coin balance and
                // progress are written before the scene changes.
                SaveManager.SaveGame();
                mainController.FadeOutToScene("Levels", loadSpeed);
                break;
            case "PauseRestart":
                // RestartCost is checked here and again inside PauseRestart.
                if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= RestartCost) { // if can restart
                    PauseRestart(clickedItem);
                }
                break;
            case "PauseClose":
                PauseClose();
                break;
// Defeat
            case "DefeatContinue":
                // Update disables the continue button when this check would fail, but the check is
                // repeated here for clicks that arrive before that happens.
                if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= ContinueCost) { // if can continue
                    DefeatContinue(clickedItem);
                }
                break;
            case "DefeatRestart":
                if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= RestartCost) { // if can restart
                    DefeatRestart(clickedItem);
                }
                break;
            case "DefeatMenu":
                HideCoins(null);
                HideDefeat();
                HideFade();
                SaveManager.SaveGame();
                mainController.FadeOutToScene("Levels", loadSpeed);
                break;
            // Takes three seconds off the continue countdown. If the timer goes negative, Update
            // clamps it to 0 on the next frame, and that also disables the continue button.
            case "DefeatTimerDown":
                DefeatedTimer -= 3.0f;
                break;
// Victory
            case "VictoryRestart":
                if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= LevelCost) { // if can restart
                    VictoryRestart(clickedItem);
                }
                break;
            case "VictoryMenu":
                HideCoins(null);
                HideVictory();
                HideFade();
                SaveManager.SaveGame();
                mainController.FadeOutToScene("Levels", loadSpeed);
                break;
            case "VictoryNext":
                // Runs GoNextLevel with no delay. It finds the next level and either moves to the
                // Worlds scene or calls VictoryNext, which charges LevelCost.
                StartCoroutine(GoNextLevel(clickedItem, 0.0f));
                break;
            case "VictoryNextUnlock":
                // The unlock price depends on the current world, e.g. 150 coins in world 3.
                if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= LevelWorldCosts[mainController.worldIndex-1]) { // if can unlock
                    VictoryNextUnlock(clickedItem);
                }
                break;
// Close all info menus
            case "CloseInfo":
                // The info overlay is paired with a fade named "FadeInfo", not the default "Fade".
                HideInfo();
                HideFade("FadeInfo");
                break;
        }
    }

    /// <summary>
    /// Delayed tail of VictoryNext; the delay lets the fly-coin play while InputBlock is active. It
    /// clears MainController.DidSeeContinue, saves, then fades into the Game scene for the level
    /// GoNextLevel stored in mainController.levelName.
    /// </summary>
    IEnumerator NextGame(float delay = 0) {
        yield return new WaitForSeconds(delay);
        InputBlock.SetActive(false);
        HideCoins(null);
        HideVictory();
        HideFade();
        SaveManager.SaveGame();
        MainController.DidSeeContinue = false;

        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));
        mainController.FadeOutToScene("Game", loadSpeed, true);
    }

    /// <summary>
    /// Resumes the same run after a paid continue. Sounds return, the defeat overlay and "Fade" are
    /// removed, and Player.PhilContinue takes over. Nothing is saved and no scene is loaded.
    /// </summary>
    IEnumerator ContinueGame(float delay = 0) {
        yield return new WaitForSeconds(delay);
        InputBlock.SetActive(false);
        // Play Sounds
        SoundManager.PlayAmbient();
        SoundManager.UnMuteLoopingSounds();

        HideCoins(null);
        HideDefeat();
        HideFade();

        Player player = (Player)GameObject.FindObjectOfType(typeof(Player));
        player.PhilContinue();
    }

    /// <summary>
    /// Restart after defeat. After the optional delay it removes the overlays and saves. ShowFade
    /// with quickload "Game" then fades to opaque black at z -64 and reloads the Game scene when
    /// that fade completes.
    /// </summary>
    IEnumerator RestartGame(float delay = 0) {
        yield return new WaitForSeconds(delay);
        InputBlock.SetActive(false);
        HideCoins(null);
        HideDefeat();
        HideFade();
        SaveManager.SaveGame();
        ShowFade(false, "FadeRestart", -64, 1.0f, 0.0f, "Game");
    }

    /// <summary>
    /// Same sequence as RestartGame, but it removes the victory overlay instead of the defeat
    /// overlay.
    /// </summary>
    IEnumerator RestartGameVictory(float delay = 0) {
        yield return new WaitForSeconds(delay);
        InputBlock.SetActive(false);
        HideCoins(null);
        HideVictory();
        HideFade();
        SaveManager.SaveGame();
        ShowFade(false, "FadeRestart", -64, 1.0f, 0.0f, "Game");
    }

    /// <summary>
    /// Pause version of RestartGame. It also stops and unmutes the looping sounds, as the PauseMenu
    /// button does.
    /// </summary>
    IEnumerator RestartGamePause(float delay = 0) {
        yield return new WaitForSeconds(delay);
        InputBlock.SetActive(false);
        // Play Sounds
        SoundManager.StopLoopingSounds();
        SoundManager.UnMuteLoopingSounds();

        HideCoins(null);
        HidePause();
        HideFade();
        SaveManager.SaveGame();
        ShowFade(false, "FadeRestart", -64, 1.0f, 0.0f, "Game");
    }

    /// <summary>
    /// Finds the level after mainController.levelName in SaveManager.LevelList, whose entries are
    /// "world:levelName". The iteration that matches the current level only sets nextLevel; the
    /// next iteration acts on the following entry and exits. If the current level is last or not in
    /// the list, the code after the loop returns to the Levels scene.
    /// </summary>
    IEnumerator GoNextLevel(tk2dUIItem clickedItem, float delay) {       
            yield return new WaitForSeconds(delay);
            InputBlock.SetActive(false);
            MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));

            int i = 1;
            bool nextLevel = false;
            int oldWorldIndex = mainController.worldIndex; 
            foreach (string s in SaveManager.LevelList) {
                string[] levelSplit = s.Split(':');
                if (nextLevel) {
                    int worldCheck = int.Parse(levelSplit[0]);
                    // A world number of 0 is treated as world 1.
                    if (worldCheck == 0) {
                        worldCheck = 1;
                    }

                    // If new world
                    if (worldCheck != oldWorldIndex) {
                        // The next level is in a different world. Its world, name and pages are
                        // stored on mainController and the Worlds scene is loaded instead of the
                        // level.
                        mainController.worldIndex = worldCheck;
                        mainController.levelName = levelSplit[1];
                        mainController.worldPage = mainController.worldIndex - 1;
                        // A page holds 8 levels. The third '_' part of the level name is the level
                        // number n, and the page is (n - 1) / 8: levels 1 to 8 are page 0 and
                        // level 12 is page 1. That part must parse as an int or int.Parse throws.
                        mainController.levelPage = (int)Mathf.Floor((int.Parse(levelSplit[1].Split('_')[2]) - 1) / 8);

                        HideCoins(null);
                        HideVictory();
                        HideFade();
                        SaveManager.SaveGame();

                        mainController.FadeOutToScene("Worlds", 0.0f);
                    } else {                        
                        mainController.worldIndex = worldCheck;
                        mainController.levelName = levelSplit[1];
                        mainController.worldPage = mainController.worldIndex - 1;
                        mainController.levelPage = (int)Mathf.Floor((int.Parse(levelSplit[1].Split('_')[2]) - 1) / 8);

                        // Loads new level withouth popping in / out of level select
                        Debug.LogWarning("GoNextLevel VictoryNext");
                        // Same world: VictoryNext charges LevelCost if there is one and starts
                        // NextGame, loading the level without passing through level select.
                        VictoryNext(clickedItem);
                    }                    
                    // Ends after the entry that follows the current level, so the Levels fallback
                    // below does not run.
                    yield break;
                }
                if (levelSplit[1] == mainController.levelName) {
                    nextLevel = true;
                }
                i++;
            }
            HideCoins(null);
            HideVictory();
            HideFade();
            SaveManager.SaveGame();
            mainController.FadeOutToScene("Levels", loadSpeed);
    }

    /// <summary>
    /// Runs every frame even when no defeat overlay exists. DefeatedTimer counts down and is
    /// clamped at 0. While a "Defeat" child exists, its countdown text and continue button follow
    /// the timer and the coin balance.
    /// </summary>
    void Update() {
        // Defeat Timer Text
        if (DefeatedTimer > 0) {
            DefeatedTimer -= Time.deltaTime;
        } else {
            DefeatedTimer = 0;
        }
        if (centerAnchor.transform.Find("Defeat")) {
            GameObject defeatObj = centerAnchor.transform.Find("Defeat").gameObject;
            tk2dUIItem defeatContinue = defeatObj.transform.Find("DefeatContinue").GetComponent<tk2dUIItem>();
            tk2dUIItem defeatRestart = defeatObj.transform.Find("DefeatRestart").GetComponent<tk2dUIItem>();
            tk2dTextMesh defeatTimerObj = centerAnchor.transform.Find("Defeat").Find("CountdownBG").Find("Text").GetComponent<tk2dTextMesh>();
            // The number is rounded up, so it counts 10 down to 1; for example, 9.2 seconds left
            // shows "10".
            defeatTimerObj.text = Mathf.Ceil(DefeatedTimer).ToString();

            // The countdown background is visible only while time remains.
            centerAnchor.transform.Find("Defeat").Find("CountdownBG").gameObject.SetActive((DefeatedTimer > 0));

            tk2dSprite defeatContinueButton = centerAnchor.transform.Find("Defeat").Find("DefeatContinue").GetComponent<tk2dSprite>();
            tk2dSprite defeatContinueButtonUp = defeatContinueButton.transform.Find("UpState").GetComponent<tk2dSprite>();
            tk2dSprite defeatContinueButtonDown = defeatContinueButton.transform.Find("DownState").GetComponent<tk2dSprite>();
            // Enable the continue button only while the timer runs and coins suffice
            if (DefeatedTimer > 0 && SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= ContinueCost) {
                defeatContinueButton.GetComponent<Collider>().enabled = true;
                defeatContinueButton.color = new Color(1, 1, 1, 1);
                defeatContinueButtonUp.color = new Color(1, 1, 1, 1);
                defeatContinueButtonDown.color = new Color(1, 1, 1, 1);
            } else if (defeatContinue.enabled) {
                defeatContinue.enabled = false;

                // Focus moves to Restart before Continue is removed from FocusManager, so focus is
                // not left on an item that is no longer registered.
                if (FocusManager.GetFocusItem() == defeatContinue) {
                    FocusManager.SetFocus(defeatRestart);
                }
                FocusManager.RemoveItem(defeatContinue);

                defeatContinueButton.GetComponent<Collider>().enabled = false;
                defeatContinueButton.color = new Color(1, 1, 1, 0.5f);
                defeatContinueButtonUp.color = new Color(1, 1, 1, 0.5f);
                defeatContinueButtonDown.color = new Color(1, 1, 1, 0.5f);
            }
        }
    }

	/// <summary>
	/// Starts a feed post for the crud shown by ShowCrud, using the share fields copied there. The
	/// three handlers are added right after CleanAllCallbacks, and each handler unsubscribes all
	/// three when it runs, so a later attempt starts without this attempt's handlers. The result
	/// arrives later through FacebookSuccess, FacebookFailed or FacebookCanceled.
	/// </summary>
	private void FacebookShare() {
        Debug.Log("FacebookShare");

        string url = "http://www.game-studio.example/ptp";
        string sprite_url = "http://cdn.game-studio.example/public/ptp/crud/" + shareCrudFile + ".png";
        string message = "I just found the " + shareCrudName + "!";
        string description = shareCrudDescription;
        string name = "Phil The Pill";

        CuriousFacebook cf = CuriousFacebook.instance;
        cf.CleanAllCallbacks();
        CuriousFacebook.OnFacebookFeedSuccessCallback += FacebookSuccess;
        CuriousFacebook.OnFacebookFeedFailedCallback += FacebookFailed;
        CuriousFacebook.OnFacebookCanceledCallback += FacebookCanceled;

        cf.FacebookFeed(url, message, name, description, sprite_url);

        Analytics.gua.sendEventHit("Facebook", "Share Crud Attempt", shareCrudName);


    }

    /// <summary>
    /// Replaces the share prompt with the "Shared" label and hides the share button, so the share
    /// reward can be earned only once per popup. It then adds the reward to the slot and keeps the
    /// coin panel on screen without an auto-hide.
    /// </summary>
    private void FacebookSuccess() {
        Debug.Log("FacebookSuccess");
        CuriousFacebook.OnFacebookFeedSuccessCallback -= FacebookSuccess;
        CuriousFacebook.OnFacebookFeedFailedCallback -= FacebookFailed;
        CuriousFacebook.OnFacebookCanceledCallback -= FacebookCanceled;

        Analytics.gua.sendEventHit("Facebook", "Share Crud Success", shareCrudName);

        centerAnchor.transform.Find("Crud").Find("ShareInfo").gameObject.SetActive(false);
        centerAnchor.transform.Find("Crud").Find("Shared").gameObject.SetActive(true);
        centerAnchor.transform.Find("Crud").Find("ShareButton").gameObject.SetActive(false);
        centerAnchor.transform.Find("Crud").Find("CloseCrud").gameObject.SetActive(true);

        SoundManager.PlaySound("purchase");            
        // The popup text in ShowCrud says 100, so it must be changed together with
        // FacebookShareEarned.
        SaveManager.Save(SaveManager.CurrentSlot, "Coin", FacebookShareEarned, true);
        ShowCoins(true, FacebookShareEarned);
    }

    /// <summary>
    /// Only unsubscribes and reports the failure. The share button stays visible, so the player can
    /// try again.
    /// </summary>
    private void FacebookFailed() {
        Debug.Log("FacebookFailed");
        CuriousFacebook.OnFacebookFeedSuccessCallback -= FacebookSuccess;
        CuriousFacebook.OnFacebookFeedFailedCallback -= FacebookFailed;
        CuriousFacebook.OnFacebookCanceledCallback -= FacebookCanceled;

        Analytics.gua.sendEventHit("Facebook", "Share Crud Failed", shareCrudName);
    }

    /// <summary>
    /// Handled like a failure: the handlers are removed, the event is reported, and the share
    /// button stays available.
    /// </summary>
    private void FacebookCanceled() {
        Debug.Log("FacebookCanceled");
        CuriousFacebook.OnFacebookFeedSuccessCallback -= FacebookSuccess;
        CuriousFacebook.OnFacebookFeedFailedCallback -= FacebookFailed;
        CuriousFacebook.OnFacebookCanceledCallback -= FacebookCanceled;

        Analytics.gua.sendEventHit("Facebook", "Share Crud Canceled", shareCrudName);
    }

    /// <summary>
    /// Popup describing one crud, with its picture from Resources/Crud/&lt;infoName&gt; and its
    /// texts from LoadCrud. Unlike the sliding overlays, it scales up in place from zero to the
    /// prefab's own scale. infoName must match an entry in the crud table; otherwise the null
    /// returned by LoadCrud is indexed and throws.
    /// </summary>
    public void ShowCrudInfo(string infoName, float delay = 0.0f) {
        SoundManager.PlaySound("crud_share");

        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayCrudInfo"));
        obj.name = "CrudInfo";
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(0, 0, 0);

		GameObject obj2 = new GameObject("Graphic");
        obj2.transform.parent = obj.transform;
        obj2.transform.localPosition = new Vector3(0, 300, -2);
        obj2.layer = 9;
        tk2dSprite sprite = obj2.AddComponent<tk2dSprite>();
        tk2dSpriteFromTexture sftt = obj2.AddComponent<tk2dSpriteFromTexture>();
        sftt.texture = (Texture)Resources.Load("Crud/" + infoName);
        // One pixel per meter, followed by ForceBuild, builds the sprite from the texture
        // immediately, so GetBounds below measures the new picture.
        sftt.spriteCollectionSize.pixelsPerMeter = 1;
        sftt.ForceBuild();
        // The smaller ratio is used for both axes, so the larger half-extent becomes 350 and the
        // aspect ratio is kept. For example, half-extents of 500 by 250 give ratios 0.7 and 1.4,
        // and 0.7 is used.
        float scaleX = 350.0f / sprite.GetBounds().extents.x;
        float scaleY = 350.0f / sprite.GetBounds().extents.y;
        if(scaleX < scaleY){
            sprite.scale = new Vector3(scaleX, scaleX, 1);
        }else{
            sprite.scale = new Vector3(scaleY, scaleY, 1);
        }

        tk2dTextMesh title = obj.transform.Find("Title").GetComponent<tk2dTextMesh>();
        tk2dTextMesh info = obj.transform.Find("Info").GetComponent<tk2dTextMesh>();
        tk2dTextMesh level = obj.transform.Find("Level").GetComponent<tk2dTextMesh>();

        string[] content = LoadCrud(infoName);

        title.text = content[1];
        info.text = content[2];
        string[] tempLevelName = content[3].Split('_');
        // content[3] is the crud record's first field, a level name split on '_'. For example,
        // "a_2_5" shows "2-5"; no digit cleanup is done here.
        level.text = tempLevelName[1] + "-" + tempLevelName[2];

        tk2dUIItem closeCrudInfo = obj.transform.Find("CloseCrudInfo").GetComponent<tk2dUIItem>();
        // The close button is subscribed here and never unsubscribed. It is destroyed along with
        // the popup in HideCrudInfoComplete.
        closeCrudInfo.OnClickUIItem += HandleClick;

        FocusManager.AddItem(closeCrudInfo);
        FocusManager.SetFocus(closeCrudInfo);

        // The prefab's scale becomes the tween target, and the popup starts from zero scale.
        Vector3 localScale = obj.transform.localScale;
        obj.transform.localScale = new Vector3(0, 0, 0);

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localScale", localScale);
        parms.OnStart(StartAnimating);
        parms.OnComplete(DoneAnimating);
        Holoville.HOTween.HOTween.To(obj.transform, animationSpeed, parms);
    }

    /// <summary>
    /// Reads Resources/Crud/crud in the same '#' and ':' format. It returns the first record whose
    /// second field, stripped of spaces and newlines, equals infoName, reordered as [field 1, field
    /// 2, field 3, field 0], which is the layout ShowCrudInfo reads. It returns null when the asset
    /// is missing or nothing matches. Every record scanned before the match needs at least two
    /// fields, and the match needs four.
    /// </summary>
    private string[] LoadCrud(string infoName) {
        TextAsset asset = (TextAsset)Resources.Load("Crud/crud", typeof(TextAsset));
        if (asset != null) {
            string[] content = asset.text.Split('#');

            foreach (string s in content) {
                string[] pieces = s.Split(':');               
                if (RemoveEmpties(pieces[1], false) == infoName) {
                    return new string[4] { pieces[1], pieces[2], pieces[3], pieces[0] };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Needs a "CrudInfo" child. Shrinks it to zero and destroys it in HideCrudInfoComplete. The
    /// close button is removed from FocusManager at once, before the tween finishes.
    /// </summary>
    public void HideCrudInfo() {
        print("Leave Crud Info");

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localScale", new Vector3(0.0f, 0.0f, 0.0f));
        parms.OnComplete(HideCrudInfoComplete, centerAnchor.transform.Find("CrudInfo").gameObject);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find("CrudInfo"), animationSpeed, parms);

        tk2dUIItem closeCrudInfo = centerAnchor.transform.Find("CrudInfo").Find("CloseCrudInfo").GetComponent<tk2dUIItem>();
        FocusManager.RemoveItem(closeCrudInfo);
    }

    /// <summary>
    /// After destroying the popup, notifies a CrudUIManager in the scene that it closed, if one
    /// exists, and clears isAnimating.
    /// </summary>
    private void HideCrudInfoComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);

        CrudUIManager crudUIManager = GameObject.FindObjectOfType<CrudUIManager>();
        if (crudUIManager != null) {
            crudUIManager.CrudInfoHidden();
        }

        DoneAnimating();
    }

    /// <summary>
    /// Crud-found popup for the current level, read from levelLoader.Crud ([0] file, [1] name, [2]
    /// description). It slides in from the right. On arrival, EarnedCrud animates the earned label
    /// into the coin panel, and EarnCrud then awards the coins and only then hooks up the buttons,
    /// so clicking Share or Close does nothing until the sequence ends.
    /// </summary>
    public void ShowCrud(float delay = 0.0f) {
        SoundManager.PlaySound("crud_popup");
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));          
        mainController.soundManager.StartCoroutine(mainController.soundManager.xFadeMusic(string.Empty, true));

        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayCrud"));
        obj.name = "Crud";
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(transitionOffset, 0, 0);

        GameObject obj2 = new GameObject("Graphic");
        obj2.transform.parent = obj.transform;
        obj2.transform.localPosition = new Vector3(0, 325, -2);
        obj2.layer = 9;
        tk2dSprite sprite = obj2.AddComponent<tk2dSprite>();
        tk2dSpriteFromTexture sftt = obj2.AddComponent<tk2dSpriteFromTexture>();
        sftt.texture = (Texture)Resources.Load("Crud/" + levelLoader.Crud[0]);
        sftt.spriteCollectionSize.pixelsPerMeter = 1;
        sftt.ForceBuild();
        // Fits the picture so its larger half-extent is 250, using the same min-ratio rule as
        // ShowCrudInfo.
        float scaleX = 250.0f / sprite.GetBounds().extents.x;
        float scaleY = 250.0f / sprite.GetBounds().extents.y;
        if (scaleX < scaleY) {
            sprite.scale = new Vector3(scaleX, scaleX, 1);
        } else {
            sprite.scale = new Vector3(scaleY, scaleY, 1);
        }

        tk2dTextMesh title = obj.transform.Find("Title").GetComponent<tk2dTextMesh>();
        tk2dTextMesh info = obj.transform.Find("Info").GetComponent<tk2dTextMesh>();
        tk2dTextMesh shareInfo = obj.transform.Find("ShareInfo").GetComponent<tk2dTextMesh>();
        tk2dTextMesh shared = obj.transform.Find("Shared").GetComponent<tk2dTextMesh>();
        tk2dTextMesh earned = obj.transform.Find("Earned").GetComponent<tk2dTextMesh>();

        shareCrudFile = levelLoader.Crud[0];
        shareCrudName = levelLoader.Crud[1];
        shareCrudDescription = levelLoader.Crud[2];

        title.text = levelLoader.Crud[1];
        info.text = levelLoader.Crud[2];

        // These strings must match FacebookShareEarned, which FacebookSuccess stores and shows, and
        // the 50 awarded in EarnCrud.
        shareInfo.text = "SHARE ON FACEBOOK FOR 100 EXTRA COINS";
        shared.text = "+100";
        earned.text = "+50";
        // The earned label starts at zero scale so EarnedCrud can pop it up.
        earned.transform.localScale = new Vector3(0, 0, 0);

        obj.transform.Find("Shared").gameObject.SetActive(false);
        obj.transform.Find("ShareButton").gameObject.SetActive(true);
        obj.transform.Find("CloseCrud").gameObject.SetActive(true);

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3(0, 0, 0));
        parms.OnStart(StartAnimating);
        // The isAnimating flag set by OnStart stays true through EarnedCrud and is cleared only at
        // the end of EarnCrud.
        parms.OnComplete(EarnedCrud);
        Holoville.HOTween.HOTween.To(obj.transform, animationSpeed, parms);
    }

    /// <summary>
    /// Runs two tweens on the same label. One grows it to full size in 0.25 s. The other starts at
    /// 0.75 s and, over 0.75 s, shrinks it while moving it 100 right and 50 up from the coin
    /// panel's world position; when it finishes at 1.5 s, EarnCrud is called.
    /// </summary>
    private void EarnedCrud(Holoville.HOTween.TweenEvent e) {
        tk2dTextMesh earned = centerAnchor.transform.Find("Crud").Find("Earned").GetComponent<tk2dTextMesh>();
        Holoville.HOTween.HOTween.To(earned.transform, 0.25f, new Holoville.HOTween.TweenParms().AutoKill(true).Ease(Holoville.HOTween.EaseType.EaseOutCubic).Prop("localScale", new Vector3(1, 1, 1)));
        Holoville.HOTween.HOTween.To(earned.transform, 0.75f, new Holoville.HOTween.TweenParms().Delay(0.75f).AutoKill(true).Ease(Holoville.HOTween.EaseType.EaseOutCubic).Prop("localScale", new Vector3(0, 0, 0)).Prop("position", coins.transform.position + (Vector3.right * 100) + (Vector3.up * 50)).OnComplete(EarnCrud));
    }

    /// <summary>
    /// Final step of the ShowCrud sequence: hooks up Share and Close, focuses Close, adds 50 coins
    /// to the slot, and shows the coin panel permanently with a "+50" flytext.
    /// </summary>
    private void EarnCrud(Holoville.HOTween.TweenEvent e) {
        tk2dUIItem shareButton = centerAnchor.transform.Find("Crud").Find("ShareButton").GetComponent<tk2dUIItem>();
        tk2dUIItem closeCrud = centerAnchor.transform.Find("Crud").Find("CloseCrud").GetComponent<tk2dUIItem>();
        shareButton.OnClickUIItem += HandleClick;
        closeCrud.OnClickUIItem += HandleClick;

        FocusManager.AddItem(shareButton);
        FocusManager.AddItem(closeCrud);
        FocusManager.SetFocus(closeCrud);

        SoundManager.PlaySound("purchase");
        SaveManager.Save(SaveManager.CurrentSlot, "Coin", 50, true);
        ShowCoins(true, 50);

        DoneAnimating();
    }

    /// <summary>
    /// Needs a "Crud" child. Slides it out to the left and destroys it in HideCrudComplete,
    /// removing both buttons from FocusManager immediately.
    /// </summary>
    public void HideCrud() {
        print("Leave Crud");

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3((-transitionOffset), 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(HideCrudComplete, centerAnchor.transform.Find("Crud").gameObject);        
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find("Crud"), animationSpeed, parms);

        tk2dUIItem shareButton = centerAnchor.transform.Find("Crud").Find("ShareButton").GetComponent<tk2dUIItem>();
        tk2dUIItem closeCrud = centerAnchor.transform.Find("Crud").Find("CloseCrud").GetComponent<tk2dUIItem>();
        FocusManager.RemoveItem(shareButton);
        FocusManager.RemoveItem(closeCrud);
    }

    private void HideCrudComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
        DoneAnimating();
    }

    /// <summary>
    /// Slides the info overlay in at z -32. HideInfo keeps the same z when it slides the overlay
    /// out.
    /// </summary>
    public void ShowInfo(float delay = 0.0f) {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayInfo"));

        obj.name = "Info";
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(transitionOffset, 0, -32);

        tk2dUIItem closeInfo = obj.transform.Find("CloseInfo").GetComponent<tk2dUIItem>();
        closeInfo.OnClickUIItem += HandleClick;

        FocusManager.AddItem(closeInfo);
        FocusManager.SetFocus(closeInfo);

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3(0, 0, -32));
        parms.OnStart(StartAnimating);
        parms.OnComplete(DoneAnimating);
        Holoville.HOTween.HOTween.To(obj.transform, animationSpeed, parms);
    }

    /// <summary>
    /// Returns quietly when there is no "Info" overlay, so CloseInfo can be handled even after it
    /// is gone.
    /// </summary>
    public void HideInfo() {
        print("Leave Info");

        if (!centerAnchor.transform.Find("Info")) {
            return;
        }

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3((-transitionOffset), 0, -32));
        parms.OnStart(StartAnimating);
        parms.OnComplete(HideInfoComplete, centerAnchor.transform.Find("Info").gameObject);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find("Info"), animationSpeed, parms);

        tk2dUIItem closeInfo = centerAnchor.transform.Find("Info").Find("CloseInfo").GetComponent<tk2dUIItem>();
        FocusManager.RemoveItem(closeInfo);
    }

    private void HideInfoComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
        DoneAnimating();
    }

    /// <summary>
    /// Builds the victory overlay from the stats stored by StoreLevelStats and the level name on
    /// mainController, and calls Player.EarnCoins while doing so. It sets up the stars, best stars,
    /// score and pillbugs, then hooks up the four buttons. VictoryNext is shown and focused, while
    /// VictoryNextUnlock starts hidden with its price text already filled in.
    /// </summary>
    public void ShowVictory(float delay = 0.0f) {
        Player player = (Player)GameObject.FindObjectOfType(typeof(Player));
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));

        mainController.soundManager.StartCoroutine(mainController.soundManager.xFadeMusic(string.Empty, true));
        SoundManager.PlaySound("level_complete");

        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayVictory"));
        obj.name = "Victory";
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(transitionOffset, 0, 0);

        string[] splitLevelName = mainController.levelName.Split('_');
        string localLevelName = splitLevelName[1];
        // levelName needs at least three '_' parts. For example, "Level_3_07" shows "3-7", because
        // PureNumbers drops the leading zero.
        string localLevelNumber = PureNumbers(splitLevelName[2]);
        obj.transform.Find("Info").GetComponent<tk2dTextMesh>().text = localLevelName + "-" + localLevelNumber;

        player.EarnCoins();

        if (_crudCode != string.Empty && SaveManager.PlayerSlots[SaveManager.CurrentSlot].Crud.Contains(_crudCode)) {
            obj.transform.Find("Crud").gameObject.SetActive(true);

            GameObject obj2 = new GameObject("Graphic");
            obj2.transform.parent = obj.transform;
            // The crud thumbnail sits at the upper left of the overlay, tilted 15 degrees, and is
            // sized by the same min-ratio rule with a limit of 100.
            obj2.transform.localPosition = new Vector3(-410, 150, -1);
            obj2.transform.localRotation = Quaternion.Euler(0, 0, 15);
            obj2.layer = 9;
            tk2dSprite sprite = obj2.AddComponent<tk2dSprite>();
            tk2dSpriteFromTexture sftt = obj2.AddComponent<tk2dSpriteFromTexture>();
            sftt.texture = (Texture)Resources.Load("Crud/" + _crudCode);
            sftt.spriteCollectionSize.pixelsPerMeter = 1;
            sftt.ForceBuild();
            float scaleX = 100.0f / sprite.GetBounds().extents.x;
            float scaleY = 100.0f / sprite.GetBounds().extents.y;
            if (scaleX < scaleY) {
                sprite.scale = new Vector3(scaleX, scaleX, 1);
            } else {
                sprite.scale = new Vector3(scaleY, scaleY, 1);
            }
        } else {
            obj.transform.Find("Crud").gameObject.SetActive(false);
        }

        // Victory Stats
        print("OLD: " + _oldStars);
        print("NEW: " + _newStars);
        // Every star fill starts at zero scale. Each earned star's fill is moved 75 units down and
        // springs back to its place with EaseOutBack after i * 0.5 s (0.5, 1.0 and 1.5 s), and
        // StarSound fires as each tween starts. Stars above _newStars keep zero scale and look
        // empty.
        for (int i = 1; i <= 3; i++) {
            obj.transform.Find("Star" + i).Find("Fill").localScale = new Vector3(0, 0, 0);
            if (i <= _newStars){
                Vector3 position = obj.transform.Find("Star" + i).Find("Fill").localPosition;
                // The position captured before this shift is the target the tween returns to.
                obj.transform.Find("Star" + i).Find("Fill").localPosition = new Vector3(obj.transform.Find("Star" + i).Find("Fill").localPosition.x, obj.transform.Find("Star" + i).Find("Fill").localPosition.y - 75, obj.transform.Find("Star" + i).Find("Fill").localPosition.z);
                Holoville.HOTween.HOTween.To(obj.transform.Find("Star" + i).Find("Fill"), 0.5f, new Holoville.HOTween.TweenParms().AutoKill(true).Ease(Holoville.HOTween.EaseType.EaseOutBack).Delay(i * 0.5f).Prop("localPosition", position).Prop("localScale", new Vector3(1, 1, 1)).OnStart(StarSound, obj.transform.Find("Star" + i).Find("Burst").GetComponent<ParticleSystem>()));
            }
        }
        // Best stars light up to the higher of the old and new counts. Old 2 and new 1 light best
        // stars 1 and 2; old 0 and new 3 light all three.
        for (int i = 1; i <= 3; i++) {
            if (i <= _oldStars) {
                obj.transform.Find("BestStar" + i).GetComponent<tk2dSprite>().SetSprite("staron");
            }else if (i <= _newStars) {
                obj.transform.Find("BestStar" + i).GetComponent<tk2dSprite>().SetSprite("staron");
            } else {
                obj.transform.Find("BestStar" + i).GetComponent<tk2dSprite>().SetSprite("staroff");
            }
        }       

        obj.transform.Find("Score").GetComponent<tk2dTextMesh>().text = _newScore.ToString("N0");
        // A new best requires a strictly higher score; a tie shows the old score with no highscore
        // badge. "N0" uses the current culture's group separators, e.g. 12345 becomes "12,345"
        // under en-US.
        if (_newScore > _oldScore) {
            obj.transform.Find("Highscore").gameObject.SetActive(true);
            obj.transform.Find("BestScore").GetComponent<tk2dTextMesh>().text = "^cCD2FBEST ^cFFFF" + _newScore.ToString("N0");
        } else {
            obj.transform.Find("Highscore").gameObject.SetActive(false);
            obj.transform.Find("BestScore").GetComponent<tk2dTextMesh>().text = "^cCD2FBEST ^cFFFF" + _oldScore.ToString("N0");
        }
        // Shows the first _pillbugs of the three pillbug icons; 0 hides them all, and values above
        // 3 show all three.
        for (int i = 1; i <= 3; i++) {
            if (i <= _pillbugs){
                obj.transform.Find("Pillbug" + i).gameObject.SetActive(true);
            } else {
                obj.transform.Find("Pillbug" + i).gameObject.SetActive(false);
            }
        }

        tk2dUIItem victoryRestart = obj.transform.Find("VictoryRestart").GetComponent<tk2dUIItem>();
        tk2dUIItem victoryMenu = obj.transform.Find("VictoryMenu").GetComponent<tk2dUIItem>();
        tk2dUIItem victoryNext = obj.transform.Find("VictoryNext").GetComponent<tk2dUIItem>();
        tk2dUIItem victoryNextUnlock = obj.transform.Find("VictoryNextUnlock").GetComponent<tk2dUIItem>();
        victoryRestart.OnClickUIItem += HandleClick;
        victoryMenu.OnClickUIItem += HandleClick;
        victoryNext.OnClickUIItem += HandleClick;
        victoryNextUnlock.OnClickUIItem += HandleClick;

        FocusManager.AddItem(victoryRestart);
        FocusManager.AddItem(victoryMenu);
        FocusManager.AddItem(victoryNext);
        FocusManager.AddItem(victoryNextUnlock);

        victoryNext.gameObject.SetActive(true);
        victoryNextUnlock.gameObject.SetActive(false);

        FocusManager.SetFocus(victoryNext);

        // Set unlock level cost text
        tk2dTextMesh victoryNextUnlockText = obj.transform.Find("VictoryNextUnlock").Find("Text").GetComponent<tk2dTextMesh>();
        victoryNextUnlockText.text = LevelWorldCosts[mainController.worldIndex - 1].ToString();

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3(0, 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(DoneAnimating);
        Holoville.HOTween.HOTween.To(obj.transform, animationSpeed, parms);
    }

    /// <summary>
    /// OnStart callback for each star fill. It plays the star sound and that star's burst
    /// particles, which are passed in as the tween parameter.
    /// </summary>
    private void StarSound(Holoville.HOTween.TweenEvent e) {
        SoundManager.PlaySound("star");
        ParticleSystem parSys = (ParticleSystem)e.parms[0];
        parSys.Play();
    }

    /// <summary>
    /// Returns quietly when there is no "Victory" overlay, because the next-level and restart paths
    /// call this even after it has been removed.
    /// </summary>
    public void HideVictory() {
        print("Leave Victory");

        if (!centerAnchor.transform.Find("Victory")) {
            return;
        }

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3((-transitionOffset), 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(HideVictoryComplete, centerAnchor.transform.Find("Victory").gameObject);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find("Victory"), animationSpeed, parms);

        GameObject obj = centerAnchor.transform.Find("Victory").gameObject;
        tk2dUIItem victoryRestart = obj.transform.Find("VictoryRestart").GetComponent<tk2dUIItem>();
        tk2dUIItem victoryMenu = obj.transform.Find("VictoryMenu").GetComponent<tk2dUIItem>();
        tk2dUIItem victoryNext = obj.transform.Find("VictoryNext").GetComponent<tk2dUIItem>();
        tk2dUIItem victoryNextUnlock = obj.transform.Find("VictoryNextUnlock").GetComponent<tk2dUIItem>();
        FocusManager.RemoveItem(victoryRestart);
        FocusManager.RemoveItem(victoryMenu);
        FocusManager.RemoveItem(victoryNext);
        FocusManager.RemoveItem(victoryNextUnlock);
    }

    private void HideVictoryComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
        DoneAnimating();
    }

    /// <summary>
    /// Defeat overlay. The continue countdown starts at 10 s, and Update keeps its text and the
    /// continue button in step with it. Focus starts on Restart, not Continue. PlayDefeatMusic is
    /// started by name so that HideDefeat can stop it by name.
    /// </summary>
    public void ShowDefeat(float delay = 0.0f) {
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));
        mainController.soundManager.StartCoroutine(mainController.soundManager.xFadeMusic(string.Empty, true));

        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayDefeat"));    
        obj.name = "Defeat";
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(transitionOffset, 0, 0);

        SoundManager.PlaySound("death");

        string[] splitLevelName = mainController.levelName.Split('_');
        string localLevelName = splitLevelName[1];
        string localLevelNumber = PureNumbers(splitLevelName[2]);
        obj.transform.Find("Info").GetComponent<tk2dTextMesh>().text = localLevelName + "-" + localLevelNumber;        

        tk2dUIItem defeatContinue = obj.transform.Find("DefeatContinue").GetComponent<tk2dUIItem>();
        tk2dUIItem defeatRestart = obj.transform.Find("DefeatRestart").GetComponent<tk2dUIItem>();
        tk2dUIItem defeatMenu = obj.transform.Find("DefeatMenu").GetComponent<tk2dUIItem>();
        defeatContinue.OnClickUIItem += HandleClick;
        defeatRestart.OnClickUIItem += HandleClick;
        defeatMenu.OnClickUIItem += HandleClick;

        FocusManager.AddItem(defeatContinue);
        FocusManager.AddItem(defeatRestart);
        FocusManager.AddItem(defeatMenu);
        FocusManager.SetFocus(defeatRestart);

        DefeatedTimer = 10.0f;
        // When the slot cannot pay for a continue, the countdown background is hidden as soon as
        // the overlay appears.
        if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin < ContinueCost) {
            centerAnchor.transform.Find("Defeat").Find("CountdownBG").gameObject.SetActive(false);
        }

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3(0, 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(DoneAnimating);
        Holoville.HOTween.HOTween.To(obj.transform, animationSpeed, parms);

        StartCoroutine("PlayDefeatMusic");
    }

    /// <summary>
    /// Waits 3 s after the defeat overlay appears, then crossfades to the game-over loop, unless
    /// HideDefeat has stopped it first.
    /// </summary>
    IEnumerator PlayDefeatMusic() {
        yield return new WaitForSeconds(3.0f);
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));
        mainController.soundManager.StartCoroutine(mainController.soundManager.xFadeMusic("game_over_loop", false)); 
    }

    public void HideDefeat() {
        // StopCoroutine with a string only stops coroutines started with that same string, which
        // is how ShowDefeat starts PlayDefeatMusic. This method needs a "Defeat" child.
        StopCoroutine("PlayDefeatMusic");

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3((-transitionOffset), 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(HideDefeatComplete, centerAnchor.transform.Find("Defeat").gameObject);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find("Defeat"), animationSpeed, parms);

        GameObject obj = centerAnchor.transform.Find("Defeat").gameObject;
        tk2dUIItem defeatContinue = obj.transform.Find("DefeatContinue").GetComponent<tk2dUIItem>();
        tk2dUIItem defeatRestart = obj.transform.Find("DefeatRestart").GetComponent<tk2dUIItem>();
        tk2dUIItem defeatMenu = obj.transform.Find("DefeatMenu").GetComponent<tk2dUIItem>();
        FocusManager.RemoveItem(defeatContinue);
        FocusManager.RemoveItem(defeatRestart);
        FocusManager.RemoveItem(defeatMenu);
    }

    private void HideDefeatComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
        DoneAnimating();
    }

    /// <summary>
    /// Loads the prefab Resources/Tutorials/&lt;tutName&gt; and grows it from zero scale at y 600,
    /// or at y -600 for Tutorial3 and Tutorial5. It returns true in every case. isTutorialAnimating
    /// stays true until TutorialVisible runs.
    /// </summary>
    public bool ShowTutorial(string tutName, float delay = 0.0f) {
        SoundManager.PlaySound("info");

        GameObject obj = (GameObject)Instantiate(Resources.Load("Tutorials/" + tutName));

        obj.name = "Tutorial";
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(0, 600, 0);
        obj.transform.localScale = new Vector3(0, 0, 0);

        if (tutName == "Tutorial3" || tutName == "Tutorial5") {
            obj.transform.localPosition = new Vector3(0, -600, 0);
        }

        isTutorialAnimating = true;
        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localScale", new Vector3(1, 1, 1));
        parms.OnStart(StartAnimating);
        parms.OnComplete(TutorialVisible);
        Holoville.HOTween.HOTween.To(obj.transform, animationSpeed, parms);

        return true;
    }

    private void TutorialVisible(Holoville.HOTween.TweenEvent e) {
        isTutorialAnimating = false;
        DoneAnimating();
    }

    public void HideTutorial() {
        // Returns quietly when there is no "Tutorial" child. Otherwise it sets the tutorial's z to
        // 10 while keeping x and y, shrinks it to zero and destroys it in HideTutorialComplete.
        if (!centerAnchor.transform.Find("Tutorial")) {
            return;
        }

        print("Leave Tutorial");
        centerAnchor.transform.Find("Tutorial").localPosition = new Vector3(centerAnchor.transform.Find("Tutorial").localPosition.x, centerAnchor.transform.Find("Tutorial").localPosition.y, 10);

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localScale", new Vector3(0.0f, 0.0f, 0.0f));
        parms.OnStart(StartAnimating);
        parms.OnComplete(HideTutorialComplete, centerAnchor.transform.Find("Tutorial").gameObject);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find("Tutorial"), animationSpeed, parms);
    }

    private void HideTutorialComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);        
        DoneAnimating();
    }

    /// <summary>
    /// Keeps the digits 1 to 9 wherever they appear, and keeps '0' only when it is not the first
    /// character; every other character is dropped. For example, "07" gives "7", "010" gives "10",
    /// and "3a" gives "3".
    /// </summary>
    public static string PureNumbers(string s) {
        int charNum = 0;
        string newString = string.Empty;
        foreach (char c in s) {
            if (c.ToString() == "1" || c.ToString() == "2" || c.ToString() == "3" || c.ToString() == "4" || c.ToString() == "5" || c.ToString() == "6" || c.ToString() == "7" || c.ToString() == "8" || c.ToString() == "9") {
                newString += c;
            }
            if (charNum != 0 && c.ToString() == "0") {
                newString += c;
            }
            charNum++;
        }
        return newString;
    }

    /// <summary>
    /// Slides in like the other overlays. Focus goes to PauseClose, and the three buttons are
    /// registered with FocusManager only after the tween has been created.
    /// </summary>
    public void ShowPause(float delay = 0.0f) {
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));

        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayPause"));
        obj.name = "Pause";
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(transitionOffset, 0, 0);

        // Display Correct Level Name
        string[] splitLevelName = mainController.levelName.Split('_');
        string localLevelName = splitLevelName[1];
        string localLevelNumber = PureNumbers(splitLevelName[2]);
        obj.transform.Find("Info").GetComponent<tk2dTextMesh>().text = localLevelName + "-" + localLevelNumber;
                
        tk2dUIItem pauseMenu = obj.transform.Find("PauseMenu").GetComponent<tk2dUIItem>();
        tk2dUIItem pauseRestart = obj.transform.Find("PauseRestart").GetComponent<tk2dUIItem>();
        tk2dUIItem pauseClose = obj.transform.Find("PauseClose").GetComponent<tk2dUIItem>();
        pauseMenu.OnClickUIItem += HandleClick;
        pauseRestart.OnClickUIItem += HandleClick;
        pauseClose.OnClickUIItem += HandleClick;

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3(0, 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(DoneAnimating);
        Holoville.HOTween.HOTween.To(obj.transform, animationSpeed, parms);

        FocusManager.AddItem(pauseMenu);
        FocusManager.AddItem(pauseRestart);
        FocusManager.AddItem(pauseClose);
        FocusManager.SetFocus(pauseClose);
    }

    /// <summary>
    /// Needs a "Pause" child. After removing the three buttons it clears FocusManager's focus,
    /// because nothing on this overlay takes over.
    /// </summary>
    public void HidePause() {
        print("Leave Pause");

        GameObject obj = centerAnchor.transform.Find("Pause").gameObject;
        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3((-transitionOffset), 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(HidePauseComplete, obj);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find("Pause"), animationSpeed, parms);

        FocusManager.RemoveItem(obj.transform.Find("PauseMenu").GetComponent<tk2dUIItem>());
        FocusManager.RemoveItem(obj.transform.Find("PauseRestart").GetComponent<tk2dUIItem>());
        FocusManager.RemoveItem(obj.transform.Find("PauseClose").GetComponent<tk2dUIItem>());
        FocusManager.SetFocus(null);
    }

    private void HidePauseComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
        DoneAnimating();
    }

    /// <summary>
    /// Paid path: deducts RestartCost, shows the change on the coin panel and a fly-coin rising 140
    /// units above the button, activates InputBlock and restarts after 1 s. Free path: restarts at
    /// once, with no sound or animation.
    /// </summary>
    private void PauseRestart(tk2dUIItem clickedItem) {
        if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= RestartCost) { // if can restart
            if (RestartCost > 0) {
                SoundManager.PlaySound("purchase");
                // Save receives the already reduced balance with false, while the reward calls
                // pass only the earned amount with true.
                SaveManager.Save(SaveManager.CurrentSlot, "Coin", SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin - RestartCost, false);
                ShowCoins(true, -RestartCost);
                ShowFlyCoin(clickedItem.transform.position, -RestartCost, 140);

                InputBlock.SetActive(true);
                StartCoroutine(RestartGamePause(1.0f));
            } else {
                StartCoroutine(RestartGamePause(0.0f));
            }
        }
    }

    /// <summary>
    /// Same flow as PauseRestart, but it ends in RestartGame, which removes the defeat overlay
    /// instead of the pause overlay.
    /// </summary>
    private void DefeatRestart(tk2dUIItem clickedItem) {
        if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= RestartCost) { // if can restart
            if (RestartCost > 0) {
                SoundManager.PlaySound("purchase");
                SaveManager.Save(SaveManager.CurrentSlot, "Coin", SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin - RestartCost, false);
                ShowCoins(true, -RestartCost);
                ShowFlyCoin(clickedItem.transform.position, -RestartCost, 140);

                InputBlock.SetActive(true);
                StartCoroutine(RestartGame(1.0f));
            } else {
                StartCoroutine(RestartGame(0.0f));
            }
        }
    }

    /// <summary>
    /// Same purchase flow, priced by ContinueCost with the fly-coin rising 170 units. It ends in
    /// ContinueGame, which resumes the current run instead of reloading.
    /// </summary>
    private void DefeatContinue(tk2dUIItem clickedItem) {
        if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= ContinueCost){ // if can continue
            if (ContinueCost > 0) {
                SoundManager.PlaySound("purchase");
                SaveManager.Save(SaveManager.CurrentSlot, "Coin", SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin - ContinueCost, false);
                ShowCoins(true, -ContinueCost);
                ShowFlyCoin(clickedItem.transform.position, -ContinueCost, 170);

                InputBlock.SetActive(true);
                StartCoroutine(ContinueGame(1.0f));
            } else {
                StartCoroutine(ContinueGame(0.0f));
            }
        }
    }

    /// <summary>
    /// Same purchase flow, priced by LevelCost; it ends in RestartGameVictory.
    /// </summary>
    private void VictoryRestart(tk2dUIItem clickedItem) {
        if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= LevelCost) { // if can restart
            if (LevelCost > 0) {
                SoundManager.PlaySound("purchase");
                SaveManager.Save(SaveManager.CurrentSlot, "Coin", SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin - LevelCost, false);
                ShowCoins(true, -LevelCost);
                ShowFlyCoin(clickedItem.transform.position, -LevelCost, 140);

                InputBlock.SetActive(true);
                StartCoroutine(RestartGameVictory(1.0f));
            } else {
                StartCoroutine(RestartGameVictory(0.0f));
            }
        }
    }

    /// <summary>
    /// Charged step before NextGame, priced by LevelCost. GoNextLevel calls it when the next level
    /// is in the same world.
    /// </summary>
    private void VictoryNext(tk2dUIItem clickedItem) {
        if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= LevelCost) { // if can afford
            if (LevelCost > 0) {
                SoundManager.PlaySound("purchase");
                SaveManager.Save(SaveManager.CurrentSlot, "Coin", SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin - LevelCost, false);
                ShowCoins(true, -LevelCost);
                ShowFlyCoin(clickedItem.transform.position, -LevelCost, 170);

                InputBlock.SetActive(true);
                StartCoroutine(NextGame(1.0f));
            } else {
                StartCoroutine(NextGame(0.0f));
            }
        }
    }

    /// <summary>
    /// Charges the current world's price, e.g. 100 coins in world 2, and calls
    /// SaveManager.UnlockNextLevel before GoNextLevel. GoNextLevel runs after 1 s, or at once if
    /// the price is 0.
    /// </summary>
    private void VictoryNextUnlock(tk2dUIItem clickedItem) {
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));
        if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= LevelWorldCosts[mainController.worldIndex-1]) { // if can unlock
            if (LevelWorldCosts[mainController.worldIndex - 1] > 0) {
                SoundManager.PlaySound("purchase");
                SaveManager.Save(SaveManager.CurrentSlot, "Coin", SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin - LevelWorldCosts[mainController.worldIndex - 1], false);
                ShowCoins(true, -LevelWorldCosts[mainController.worldIndex - 1]);
                ShowFlyCoin(clickedItem.transform.position, -LevelWorldCosts[mainController.worldIndex - 1], 170);

                InputBlock.SetActive(true);
                SaveManager.UnlockNextLevel();
                StartCoroutine(GoNextLevel(clickedItem, 1.0f));
            } else {
                SaveManager.UnlockNextLevel();
                StartCoroutine(GoNextLevel(clickedItem, 0.0f));
            }
        }
    }

    /// <summary>
    /// Adds a fade overlay under centerAnchor at the given z, with both sprites fully transparent.
    /// Without bg, the black sliced sprite fades to fadeAmount alpha. The BG sprite tweens to
    /// opaque white even while inactive, and its completion passes quickload on to
    /// ShowFadeComplete. A fade shown under one name can only be removed by HideFade with the same
    /// name.
    /// </summary>
    public void ShowFade(bool bg = false, string fadeName = "Fade", int zLayer = 1, float fadeAmount = 0.75f, float delay = 0.0f, string quickload = "") {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayFade"));
        obj.name = fadeName;
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(0, 0, zLayer);

        obj.GetComponent<tk2dSlicedSprite>().color = new Color(0, 0, 0, 0);
        obj.transform.Find("BG").GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        obj.transform.Find("BG").gameObject.SetActive(bg);

        if(!bg){
            Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
            parms.Delay(delay);
            parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
            parms.Prop("color", new Color(0, 0, 0, fadeAmount));
            Holoville.HOTween.HOTween.To(obj.GetComponent<tk2dSlicedSprite>(), animationSpeed, parms);
        }        

        Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms();
        parms2.Delay(delay);
        parms2.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms2.Prop("color", new Color(1, 1, 1, 1));
        parms2.OnStart(StartAnimating);
        // Completion comes from the BG tween, which is created whether or not BG is active, so the
        // quickload scene loads after animationSpeed in both cases.
        parms2.OnComplete(ShowFadeComplete, quickload);
        Holoville.HOTween.HOTween.To(obj.transform.Find("BG").GetComponent<tk2dSprite>(), animationSpeed, parms2);
    }

    /// <summary>
    /// When quickload has any characters, starts the Game scene music and loads that scene;
    /// otherwise it only clears isAnimating.
    /// </summary>
    private void ShowFadeComplete(Holoville.HOTween.TweenEvent e) {
        MainController mainController = (MainController)GameObject.FindObjectOfType(typeof(MainController));
        DoneAnimating();
       
        string quickloadName = e.parms[0].ToString();
        if(quickloadName.Length > 0){
            mainController.PlaySceneMusic("Game");
            Application.LoadLevel(quickloadName);
        }
    }

    /// <summary>
    /// Returns quietly when no child has this name. Otherwise it fades both sprites to zero alpha
    /// and destroys the object when the sliced sprite's tween completes.
    /// </summary>
    public void HideFade(string fadeName = "Fade") {
        if (!centerAnchor.transform.Find(fadeName)) {
            return;
        }

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("color", new Color(0, 0, 0, 0));
        parms.OnStart(StartAnimating);
        parms.OnComplete(HideFadeComplete, centerAnchor.transform.Find(fadeName).gameObject);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find(fadeName).GetComponent<tk2dSlicedSprite>(), animationSpeed, parms);

        Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms();
        parms2.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms2.Prop("color", new Color(1, 1, 1, 0));
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find(fadeName).Find("BG").GetComponent<tk2dSprite>(), animationSpeed, parms2);
    }

    private void HideFadeComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
        DoneAnimating();
    }

    /// <summary>
    /// Refreshes the balance text and slides the panel in to x 0. When permenant is false, the
    /// panel slides out again 2 s after it arrives. A non-zero added value also floats a signed
    /// flytext above the panel.
    /// </summary>
    public void ShowCoins(bool permenant = false, int added = 0) {
        tk2dTextMesh coinText = coins.transform.Find("Text").GetComponent<tk2dTextMesh>();
        coinText.text = SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin.ToString("N0");        

        // The hidden x grows with the text length and has a minimum of 200. "50" gives 100 + 60 =
        // 160, raised to 200; "1,250" gives 100 + 150 = 250.
        int backX = 100 + (30 * coinText.text.Length);
        if(backX < 200){
            backX = 200;
        }
        // If a slide is still running, it is killed by id so the new slide starts from wherever
        // the panel is now. Otherwise the panel is first parked at -backX, so it always slides in
        // from off screen.
        if (coinsTween != null) {
            if(coinsTween.IsTweening(coins.transform)){
                Holoville.HOTween.HOTween.Kill("coinsTween");
            }else{
               coins.transform.localPosition = new Vector3(-(backX), coins.transform.localPosition.y, coins.transform.localPosition.z);
            }
        } else {
            coins.transform.localPosition = new Vector3(-(backX), coins.transform.localPosition.y, coins.transform.localPosition.z);
        }
        coins.SetActive(true);
        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.AutoKill(true);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3(0, coins.transform.localPosition.y, coins.transform.localPosition.z));
        if(!permenant){
            // Passes 2.0 to HideCoins as the tween parameter, which HideCoins reads as its delay,
            // so the panel leaves 2 s after arriving.
            parms.OnComplete(HideCoins, 2.0f);
        }
        coinsTween = Holoville.HOTween.HOTween.To(coins.transform, coinAnimationSpeed, parms);
        coinsTween.id = "coinsTween";

        // The flytext rises 100 units and fades out over 2 s, then DestroyFlyText removes it.
        // Positive values get a '+'; negative values already carry their '-'.
        if (added != 0) {
            GameObject obj = (GameObject)Instantiate(flytext);
            obj.name = "Flytext";
            obj.transform.parent = coins.transform.parent;
            obj.transform.localPosition = new Vector3(100.0f, 45, -1.0f);
            tk2dTextMesh text = obj.GetComponent<tk2dTextMesh>();
            if (added > 0) {
                text.text = "+" + added;
            } else {
                text.text = added.ToString();
            }

            Holoville.HOTween.HOTween.To(obj.transform, 2.0f, new Holoville.HOTween.TweenParms().AutoKill(true).Ease(Holoville.HOTween.EaseType.EaseOutCubic).Prop("localPosition", obj.transform.localPosition + Vector3.up * 100).OnComplete(DestroyFlyText, obj));
            Holoville.HOTween.HOTween.To(text, 2.0f, new Holoville.HOTween.TweenParms().AutoKill(true).Ease(Holoville.HOTween.EaseType.EaseOutCubic).Prop("color", new Color(1, 1, 1, 0)));
        }
    }

    /// <summary>
    /// Places a fly-coin at the button's world position, 50 lower on z, under this manager. It
    /// rises by offset over 0.5 s, then FlyCoinComplete takes over.
    /// </summary>
    public void ShowFlyCoin(Vector3 Pos, int added, float offset = 200) {
        GameObject obj = (GameObject)Instantiate(flycoin);
        obj.name = "FlyCoin";
        obj.transform.parent = transform;
        obj.transform.position = new Vector3(Pos.x, Pos.y, Pos.z - 50);

        tk2dTextMesh text = obj.transform.Find("Text").GetComponent<tk2dTextMesh>();
        if (added > 0) {
            text.text = "+" + added;
        } else {
            text.text = added.ToString();
        }

        Holoville.HOTween.HOTween.To(obj.transform, 0.5f, new Holoville.HOTween.TweenParms().AutoKill(true).Ease(Holoville.HOTween.EaseType.EaseOutCubic).Prop("position", obj.transform.position + Vector3.up * offset).OnComplete (FlyCoinComplete, obj));
    }

    /// <summary>
    /// Hides the coin's own renderer, plays its particles and shows its text, which fades over 1 s
    /// before the whole object is destroyed.
    /// </summary>
    private void FlyCoinComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        obj.GetComponent<Renderer>().enabled = false;
        obj.transform.Find("Particle").gameObject.SetActive(true);

        tk2dTextMesh text = obj.transform.Find("Text").GetComponent<tk2dTextMesh>();
        Holoville.HOTween.HOTween.To(text, 1.0f, new Holoville.HOTween.TweenParms().AutoKill(true).Ease(Holoville.HOTween.EaseType.EaseOutCubic).Prop("color", new Color(1, 1, 1, 0)).OnComplete(DestroyFlyText, obj));
    
        text.gameObject.SetActive(true);
    }

    private void DestroyFlyText(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
    }

    /// <summary>
    /// Takes a TweenEvent so it can serve as ShowCoins' completion callback, where parms[0] is the
    /// delay. Direct calls pass null for no delay. The slide-out also becomes coinsTween with the
    /// same id, so a later ShowCoins can kill it.
    /// </summary>
    public void HideCoins(Holoville.HOTween.TweenEvent e) {
        float delay = 0.0f;
        if (e != null) {
            delay = (float)e.parms[0];
        }

        tk2dTextMesh coinText = coins.transform.Find("Text").GetComponent<tk2dTextMesh>();
        // Uses the same width rule as ShowCoins, so the panel leaves to the same x it entered
        // from.
        int backX = 100 + (30 * coinText.text.Length);
        if (backX < 200) {
            backX = 200;
        }

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.AutoKill(true);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", new Vector3(-(backX), coins.transform.localPosition.y, coins.transform.localPosition.z));
        coinsTween = Holoville.HOTween.HOTween.To(coins.transform, coinAnimationSpeed, parms);
        coinsTween.id = "coinsTween";
    }

    /// <summary>
    /// Places the vignette, lets AutoPosition set both pieces, then pushes the top piece 333 up and
    /// the bottom piece 333 down and tweens each back. Both pieces move even when one is
    /// deactivated by top or bot.
    /// </summary>
    public void ShowVignette(bool top = true, bool bot = false, string vignetteName = "Vignette", int zLayer = 0, float delay = 0.0f) {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Overlays/OverlayVignette"));
        obj.name = vignetteName;
        obj.transform.parent = centerAnchor.transform;
        obj.transform.localPosition = new Vector3(0, 0, zLayer);

        obj.transform.Find("VignetteTop").GetComponent<AutoPosition>().SetPosition();
        obj.transform.Find("VignetteBottom").GetComponent<AutoPosition>().SetPosition();

        obj.transform.Find("VignetteTop").gameObject.SetActive(top);
        obj.transform.Find("VignetteBottom").gameObject.SetActive(bot);
        obj.transform.Find("VignetteTop").localPosition += Vector3.up * 333;
        obj.transform.Find("VignetteBottom").localPosition += Vector3.down * 333;

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Delay(delay);
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", obj.transform.Find("VignetteTop").localPosition + Vector3.down * 333);
        Holoville.HOTween.HOTween.To(obj.transform.Find("VignetteTop"), animationSpeed, parms);

        Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms();
        parms2.Delay(delay);
        parms2.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms2.Prop("localPosition", obj.transform.Find("VignetteBottom").localPosition + Vector3.up * 333);
        Holoville.HOTween.HOTween.To(obj.transform.Find("VignetteBottom"), animationSpeed, parms2);
    }

    /// <summary>
    /// Needs a child with this name. Moves both pieces 333 outward and destroys the vignette when
    /// the bottom piece's tween completes; isAnimating is not changed.
    /// </summary>
    public void HideVignette(string vignetteName = "Vignette") {
        print("Leave Vignette");
        
        Vector3 top = centerAnchor.transform.Find(vignetteName).Find("VignetteTop").localPosition + Vector3.up * 333;
        Vector3 bot = centerAnchor.transform.Find(vignetteName).Find("VignetteBottom").localPosition + Vector3.down * 333;

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms();
        parms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms.Prop("localPosition", top);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find(vignetteName).Find("VignetteTop"), animationSpeed, parms);

        Holoville.HOTween.TweenParms parms2 = new Holoville.HOTween.TweenParms();
        parms2.Ease(Holoville.HOTween.EaseType.EaseOutCubic);
        parms2.Prop("localPosition", bot);
        parms2.OnComplete(HideVignetteComplete, centerAnchor.transform.Find(vignetteName).gameObject);
        Holoville.HOTween.HOTween.To(centerAnchor.transform.Find(vignetteName).Find("VignetteBottom"), animationSpeed, parms2);
    }

    private void HideVignetteComplete(Holoville.HOTween.TweenEvent e) {
        GameObject obj = (GameObject)e.parms[0];
        Destroy(obj);
    }

    // Victory
    public void StoreLevelStats(int oldScore, int newScore, int oldStars, int newStars, int pillbugs, string crudCode, string crudName, string crudDesc) {
        // Must run before ShowVictory, which reads every field set here.
        _oldScore = oldScore;
        _newScore = newScore;
        _oldStars = oldStars;
        _newStars = newStars;
        _pillbugs = pillbugs;
        _crudCode = crudCode;
    }

    // Transitions
    private void StartAnimating() {
        // OnStart target for overlay tweens, and the only place isAnimating becomes true.
        isAnimating = true;
    }

    private void DoneAnimating() {
        // OnComplete target for overlay tweens; it runs directly or at the end of the Complete
        // callbacks after their objects are destroyed.
        isAnimating = false;
    }
}
