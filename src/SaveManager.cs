/*
 * Keeps the player's save slot, level progress and achievement counters in static lists and saves
 * them through CloudOnceManager. At start-up the first of three triggers (a five-second timer,
 * cloud init complete, cloud load complete) runs SetupAndGo once. SetupAndGo either shows a debug
 * panel or goes straight to Begin, which reads the score chart, loads or builds the slot, then
 * runs loadLevels before the Splash scene loads. loadLevels adds a colon-separated LevelStats
 * entry for each level file and a "world:name" entry to LevelList. Gameplay code then calls the
 * static helpers (Save overloads, SaveStats, UnlockNextLevel and others), which read
 * MainController.levelName and edit PlayerSlots[CurrentSlot], and SaveGame writes that slot and
 * re-reports every achievement. LoadGame and NewGame replace PlayerSlots and LevelList outright,
 * so loadLevels has to run after either one before level lookups work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

using Pribetor;
using Pribetor.CloudOnce;

/// <summary>
/// One instance survives scene loads through DontDestroyOnLoad in Awake; nearly all data and
/// helpers are static, so other scripts use them without holding a reference.
/// </summary>
public class SaveManager : MonoBehaviour
{

	/// <summary>
	/// Keys accepted by the Save overloads. Each switch compares the key against these strings, and
	/// a key that matches no case leaves the slot unchanged but still triggers SaveGame when save
	/// is true.
	/// </summary>
	public const string SAVE_NAME = "Name";
	public const string SAVE_COIN = "Coin";
	public const string SAVE_WORLDSUNLOCKED = "WorldsUnlocked";
	public const string SAVE_LEVELARMOR = "LevelArmor";
	public const string SAVE_LEVELPUNCH = "LevelPunch";
	public const string SAVE_LEVELSPEED = "LevelSpeed";
	public const string SAVE_SMARTBOMB = "Smartbomb";
	public const string SAVE_DYNAMICTUTORIALS = "DynamicTutorials";
	public const string SAVE_INTROSEEN = "IntroSeen";
	public const string SAVE_DAILYDATE = "DailyDate";
	/// <summary>
	/// Achievement counters are stored per slot through the int Save overload and turned into
	/// percentages in ReportAchievements.
	/// </summary>
	public const string ACHIEVEMENT_COIN = "AchievementCoin";
	public const string ACHIEVEMENT_DIRT = "AchievementDirt";
	public const string ACHIEVEMENT_WOOD = "AchievementWood";
	public const string ACHIEVEMENT_ROCK = "AchievementRock";
	public const string ACHIEVEMENT_SLUG = "AchievementSlug";
	public const string ACHIEVEMENT_STENCHLING = "AchievementStenchling";
	public const string ACHIEVEMENT_WORM = "AchievementWorm";
	public const string ACHIEVEMENT_STENCHMEN = "AchievementStenchmen";
	public const string ACHIEVEMENT_HANK = "AchievementHank";
	public const string ACHIEVEMENT_BOMB = "AchievementBomb";
	public const string ACHIEVEMENT_ROCKET = "AchievementRocket";
	public const string ACHIEVEMENT_LASER = "AchievementLaser";

	/// <summary>
	/// Index into PlayerSlots used by every static helper; LoadGame and NewGame each create a
	/// single slot, so any value other than 0 indexes past the list.
	/// </summary>
	public static int CurrentSlot = 0;
	/// <summary>
	/// Worlds unlocked on a new or deleted slot; Begin raises it to WorldsTotal (4) when UnlockAll
	/// is set.
	/// </summary>
	public static int WorldsStart = 1;
	/// <summary>
	/// Five star thresholds; forceEasyStars in SetupAndGo swaps in a much smaller set (3, 6, 9 in
	/// place of 36, 108, 184).
	/// </summary>
	public static int[] StarsNeeded = new int[] { 0, 0, 36, 108, 184 };
	public static bool AllowCheats = false;
	public static bool UnlockAll = false;
	/// <summary>
	/// OnlineEnabled and DebugBuild start true, but NormalStart turns both off, so they stay on
	/// only on the debug path unless toggled in the panel.
	/// </summary>
	public static bool OnlineEnabled = true;
	public static bool DebugBuild = true;
	public static bool ToNativeBounds = false;
	/// <summary>
	/// GoToChallengeLevel acts only when both of these flags are true, and it clears
	/// challengeAvailable so one challenge is entered once.
	/// </summary>
	public static bool challengeAvailable = false;
	public static bool reachedTitleScreen = false;

	public const int WorldsTotal = 4;
	/// <summary>
	/// Replaced wholesale by LoadGame and NewGame; holds one slot.
	/// </summary>
	public static List<PlayerSlot> PlayerSlots;
	/// <summary>
	/// "world:name" pairs in load order; CheckNextLevel and UnlockNextLevel treat the entry after
	/// the current level as the next level, which can cross into the next world.
	/// </summary>
	public static List<string> LevelList;
	/// <summary>
	/// Filled from the scorechart text asset by GenerateScoreValues and rebuilt on each call.
	/// </summary>
	public static Dictionary<string, int> ScoreValues;

	/// <summary>
	/// Inspector switches read in Awake and SetupAndGo; they only have effect during start-up.
	/// </summary>
	public bool clearPlayerPrefs;
	public bool useDebugStart;
	public bool forceNewGame;
	public bool forceUnlockAll;
	public bool forceEasyStars;
	public bool resetAchievements;
	public bool allowCheating;
	/// <summary>
	/// Shows the OnGUI debug panel; set by DebugStart, cleared by NormalStart or by the panel's
	/// Continue button.
	/// </summary>
	bool GUIEnabled = false;
	
	/// <summary>
	/// Combined into a Level_&lt;world&gt;_&lt;level&gt; name by GoToChallengeLevel; the world part
	/// must parse as an int.
	/// </summary>
	string challengeWorld;
	string challengelevel;
	
	public static SaveManager instance = null;
	/// <summary>
	/// Guards SetupAndGo so the first of its three callers does the setup and later callers only
	/// log.
	/// </summary>
	bool isSetup = false;

	/// <summary>
	/// Cheat target read by NewGame, DeleteGame and GenerateNewLevel when AllowCheats is on; set by
	/// CreateCheatGame and 0 until then.
	/// </summary>
	int cheatWorld;
	int cheatLevel;

	#region Initialization
	/// <summary>
	/// When clearPlayerPrefs is ticked, both plain and crypto prefs are deleted before anything is
	/// read or loaded.
	/// </summary>
	void Awake()
	{
		if (clearPlayerPrefs)
		{
			PlayerPrefs.DeleteAll();
			CryptoPlayerPrefs.DeleteAll();
		}

		AllowCheats = allowCheating;
		instance = this;
		DontDestroyOnLoad(gameObject);
		
		// All three cloud events are wired before the timer starts, so whichever of them or the
		// timer comes first reaches SetupAndGo.
		CloudOnceManager.OnInitializeComplete += HandleCloudOnInitializeComplete;
		CloudOnceManager.OnCloudLoadComplete += HandleCloudOnCloudLoadComplete;
		CloudOnceManager.OnNewCloudValues += HandleNewCloudValues;

		// If CloudOnce never reports back, setup still runs after five seconds.
		StartCoroutine(ShortWaitForCloud());
	}

	IEnumerator ShortWaitForCloud()
	{
		yield return new WaitForSeconds(5f);
		SetupAndGo();
	}

	void HandleCloudOnInitializeComplete()
	{
		Debug.Log("SaveManager.HandleCloudOnInitializeComplete");
		// Unsubscribes itself so a later init event cannot re-enter this handler.
		CloudOnceManager.OnInitializeComplete -= HandleCloudOnInitializeComplete;
		SetupAndGo();
	}

	/// <summary>
	/// Can fire more than once; the isSetup guard in SetupAndGo keeps repeated calls from redoing
	/// setup.
	/// </summary>
	void HandleCloudOnCloudLoadComplete()
	{
		Debug.Log("SaveManager.HandleCloudOnCloudLoadComplete");
		SetupAndGo();
	}
	
	/// <summary>
	/// LoadGame empties LevelList, so loadLevels has to run again to rebuild it and to add
	/// LevelStats entries for any level the freshly loaded cloud slot lacks.
	/// </summary>
	void HandleNewCloudValues()
	{
		Debug.Log("SaveManager.HandleNewCloudValues");
		LoadGame();
		StartCoroutine(loadLevels());
	}
	
	void OnEnable()
	{

	}

	void OnDisable()
	{
		CloudOnceManager.OnInitializeComplete -= HandleCloudOnInitializeComplete;
		CloudOnceManager.OnCloudLoadComplete -= HandleCloudOnCloudLoadComplete;
	}

	/// <summary>
	/// Runs one setup pass however many times the timer and cloud events call it; choices made
	/// here, such as easy stars or debug start, then hold for the session.
	/// </summary>
	void SetupAndGo()
	{
		Debug.Log("SetupAndGo: CloudOnceManager.initComplete: " + CloudOnceManager.initComplete + " && CloudOnceManager.cloudLoaded: " + CloudOnceManager.cloudLoaded);

			if (!isSetup)
			{
				if (forceEasyStars)
				{
					StarsNeeded = new int[] { 0, 0, 3, 6, 9 };
				}

				if (resetAchievements)
				{
					ResetAchievements();
				}

				// The debug path only shows the panel; Begin runs later from its Continue button
				// with whatever toggles were picked there.
				if (useDebugStart)
				{
					DebugStart();
				}
				else
				{
					NormalStart();
				}
				
				// Set after the branch, so the debug path also counts as set up even though no
				// game has been loaded yet.
				isSetup = true;
			}
	}
	#endregion

	#region Debug
	void DebugStart()
	{
		GUIEnabled = true; // Continue via button.
	}
	#endregion

	#region Normal
	/// <summary>
	/// Forces offline levels (loadLevels then reads Resources) and non-debug loading
	/// (LoadOrCreateGame may load an existing save) before Begin.
	/// </summary>
	void NormalStart()
	{
		GUIEnabled = false;
		UnlockAll = forceUnlockAll;
		OnlineEnabled = false;
		DebugBuild = false;
		Begin();
	}
	#endregion

	/// <summary>
	/// Order matters: WorldsStart must be raised before LoadOrCreateGame, because NewGame copies it
	/// into WorldsUnlocked.
	/// </summary>
	void Begin()
	{
		if (UnlockAll) { WorldsStart = WorldsTotal; }
		GenerateScoreValues();
		LoadOrCreateGame();
	}

	#region New Game
	/// <summary>
	/// LoadGame runs first so PlayerSlots exists. createNewGameCheat then replaces it through
	/// NewGame, using cheatWorld and cheatLevel to choose the unlocked worlds and levels. The
	/// coroutine is started by name, so that method must keep its name and stay parameterless.
	/// </summary>
	public void CreateCheatGame(int world, int level)
	{
		LoadGame();
		cheatWorld = world;
		cheatLevel = level;
		StartCoroutine("createNewGameCheat");
	}
	#endregion

	/// <summary>
	/// Works like createNewGame but returns to the Title scene through MainController, so a
	/// MainController must exist in the scene.
	/// </summary>
	public IEnumerator createNewGameCheat()
	{
		print("createNewGameCheat");
		NewGame();
		
		// Waits until every world's levels are listed before leaving the scene, so LevelStats and
		// LevelList are complete.
		yield return StartCoroutine(loadLevels());
		MainController mainController = FindObjectOfType(typeof(MainController)) as MainController;
		mainController.FadeOutToScene("Title", 0f, false);
	}


	#region New and Load games
	/// <summary>
	/// Loads first so PlayerSlots[CurrentSlot] can be checked below; a new game then replaces that
	/// list.
	/// </summary>
	void LoadOrCreateGame()
	{		
		bool GameSaved = true;
		LoadGame();
		
		// In a debug build every start is a fresh game, whatever is saved.
		if (DebugBuild)
		{
			StartCoroutine("createNewGame");
		}
		else
		{
			print((CryptoPlayerPrefs.HasKey("GameSaved") == GameSaved) + " || " + PlayerSlots[CurrentSlot].CloudSaving);
			// A save counts as existing if the local GameSaved key is present or the loaded slot
			// reports cloud saving; forceNewGame overrides both.
			if (CryptoPlayerPrefs.HasKey("GameSaved") || PlayerSlots[CurrentSlot].CloudSaving)
			{
				if (forceNewGame)
				{
					StartCoroutine("createNewGame");
				}
				else
				{
					StartCoroutine("createLoadGame");
				}
			}
			else
			{
				StartCoroutine("createNewGame");
			}
		}
	}


	/// <summary>
	/// NewGame builds the slot in memory only. It reaches the cloud when a later SaveGame runs, or
	/// at once through SaveCrud when UnlockAll is on.
	/// </summary>
	public IEnumerator createNewGame()
	{
		print("createNewGame");
		NewGame();
		
		yield return StartCoroutine(loadLevels());
		Continue();
		print("Saved Coins: " + PlayerSlots[CurrentSlot].Coin);
	}
	
	/// <summary>
	/// LoadGame runs again even though LoadOrCreateGame already called it, which also hands
	/// loadLevels a fresh, empty LevelList.
	/// </summary>
	public IEnumerator createLoadGame()
	{
		print("createLoadGame");
		LoadGame();
	
		yield return StartCoroutine(loadLevels());
		Continue();
		print("Saved Coins: " + PlayerSlots[CurrentSlot].Coin);
	}

	void Continue()
	{
		Application.LoadLevel("Splash");
	}
	#endregion

	#region Challenge Level Code
	public void GoToChallengeLevel()
	{
		if (reachedTitleScreen && challengeAvailable)
		{
			challengeAvailable = false;
			string newLevel = "Level_" + challengeWorld + "_" + challengelevel;
			// A level that is not in LevelStats gives an empty string, and one part: no challenge.
			string[] levelInfo = FindFullLevelName(newLevel).Split(new char[] {':'});
			bool canContinue = false;
			// Field 5 of a LevelStats entry is the unlocked flag; an entry with fewer fields never
			// opens.
			if (levelInfo.Length > 5 && int.Parse(levelInfo[5]) == 1)
			{
				canContinue = true;
			}
	
			if (canContinue)
			{
				MainController mainController = FindObjectOfType(typeof(MainController)) as MainController;
				OverlayManager overlayMngr = FindObjectOfType(typeof(OverlayManager)) as OverlayManager;
				// Hides the overlay's input block and coin display before leaving, but only if an
				// overlay exists in the scene.
				if (overlayMngr != null)
				{
					overlayMngr.InputBlock.SetActive(false);
					overlayMngr.HideCoins(null);
				}
				
				MainController.DidSeeContinue = false;
				if (mainController)
				{
					// int.Parse throws if challengeWorld is not numeric. The menu pages are reset
					// to the first page before the fade.
					mainController.worldIndex = int.Parse(challengeWorld);
					mainController.levelName = newLevel;
					mainController.worldPage = 0;
					mainController.levelPage = 0;
					mainController.FadeOutToScene("Game", 0f, true);
				}
			}
		}
	}
	#endregion

	#region Score Chart Values
	/// <summary>
	/// Each line is key:value, so "Key:250" gives ScoreValues["Key"] = 250. Reading stops at the
	/// first line with no colon, so anything after a blank line is ignored. A repeated key makes
	/// Dictionary.Add throw, and a non-numeric value makes int.Parse throw.
	/// </summary>
	public static void GenerateScoreValues()
	{
		ScoreValues = new Dictionary<string, int>();
		TextAsset scorechartContent = Resources.Load("Scores/scorechart") as TextAsset; 
		string data = scorechartContent.text;

		using (StringReader reader = new StringReader(data))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (line.Contains(":"))
				{
					// RemoveEmptyEntries drops empty pieces, so "Key::250" still yields Key and
					// 250; any pieces after the second are ignored.
					string[] result = line.Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);
					ScoreValues.Add(result[0], int.Parse(result[1]));
				}
				else {
					reader.Close();
					break;
				}
			}
		}
	}
	#endregion
 
	#region Save Functions
	/// <summary>
	/// Finds the slot whose Slot field equals slotNum, which is not necessarily its list index. It
	/// edits a copy and writes it back into the list, so the change holds even if PlayerSlot is a
	/// value type. Only Name and DailyDate are handled. SaveGame writes PlayerSlots[CurrentSlot],
	/// not the slot edited here.
	/// </summary>
	public static void Save(int slotNum, string key, string val, bool save = true)
	{
		for (int i = 0; i < PlayerSlots.Count; i++)
		{
			PlayerSlot playerSlot = PlayerSlots[i];
			if (playerSlot.Slot == slotNum)
			{
				switch (key)
				{
					case SAVE_NAME:
						playerSlot.Name = val;
						break;
					case SAVE_DAILYDATE:
						playerSlot.DailyDate = val;
						break;
				}
				PlayerSlots[i] = playerSlot;
				break;
			}
		}

		if (save)
		{
			SaveGame();
		}
	}

	/// <summary>
	/// No float keys are handled: the slot is written back unchanged, and only the save step has
	/// any effect.
	/// </summary>
	public static void Save(int slotNum, string key, float val, bool save = true)
	{
		for (int i = 0; i < PlayerSlots.Count; i++)
		{
			PlayerSlot playerSlot = PlayerSlots[i];
			if (playerSlot.Slot == slotNum)
			{
				switch (key)
				{
					default:
						break;
				}
				PlayerSlots[i] = playerSlot;
				break;
			}
		}

		if (save)
		{
			SaveGame();
		}
	}

	/// <summary>
	/// With added true the value is added, otherwise it replaces the old one. With Coin at 200,
	/// Save(0, SAVE_COIN, 50, true) gives 250 and Save(0, SAVE_COIN, 50) gives 50. A negative val
	/// with added subtracts.
	/// </summary>
	public static void Save(int slotNum, string key, int val, bool added = false, bool save = true)
	{
		for (int i = 0; i < PlayerSlots.Count; i++)
		{
			PlayerSlot playerSlot = PlayerSlots[i];
			if (playerSlot.Slot == slotNum)
			{
				switch (key)
				{
					case SAVE_COIN:
						if (added) { playerSlot.Coin += val; }
						else { playerSlot.Coin = val; }
						break;
					case SAVE_LEVELARMOR:
						if (added) { playerSlot.LevelArmor += val; }
						else { playerSlot.LevelArmor = val; }
						break;
					case SAVE_LEVELPUNCH:
						if (added) { playerSlot.LevelPunch += val; }
						else { playerSlot.LevelPunch = val; }
						break;
					case SAVE_LEVELSPEED:
						if (added) { playerSlot.LevelSpeed += val; }
						else { playerSlot.LevelSpeed = val; }
						break;
					case SAVE_SMARTBOMB:
						if (added) { playerSlot.SmartBomb += val; }
						else { playerSlot.SmartBomb = val; }
						break;
					case SAVE_WORLDSUNLOCKED:
						if (added) { playerSlot.WorldsUnlocked += val; }
						else { playerSlot.WorldsUnlocked = val; }
						break;
					case SAVE_INTROSEEN:
						if (added) { playerSlot.IntroSeen += val; }
						else { playerSlot.IntroSeen = val; }
						break;
					case ACHIEVEMENT_COIN:
						if (added) { playerSlot.AchieveCoin += val; }
						else { playerSlot.AchieveCoin = val; }
						break;
					case ACHIEVEMENT_DIRT:
						if (added) { playerSlot.AchieveDirt += val; }
						else { playerSlot.AchieveDirt = val; }
						break;
					case ACHIEVEMENT_WOOD:
						if (added) { playerSlot.AchieveWood += val; }
						else { playerSlot.AchieveWood = val; }
						break;
					case ACHIEVEMENT_ROCK:
						if (added) { playerSlot.AchieveRock += val; }
						else { playerSlot.AchieveRock = val; }
						break;
					case ACHIEVEMENT_SLUG:
						if (added) { playerSlot.AchieveSlug += val; }
						else { playerSlot.AchieveSlug = val; }
						break;
					case ACHIEVEMENT_STENCHLING:
						if (added) { playerSlot.AchieveStenchling += val; }
						else { playerSlot.AchieveStenchling = val; }
						break;
					case ACHIEVEMENT_WORM:
						if (added) { playerSlot.AchieveWorm += val; }
						else { playerSlot.AchieveWorm = val; }
						break;
					case ACHIEVEMENT_STENCHMEN:
						if (added) { playerSlot.AchieveStenchmen += val; }
						else { playerSlot.AchieveStenchmen = val; }
						break;
					case ACHIEVEMENT_HANK:
						if (added) { playerSlot.AchieveHank += val; }
						else { playerSlot.AchieveHank = val; }
						break;
					case ACHIEVEMENT_BOMB:
						if (added) { playerSlot.AchieveBomb += val; }
						else { playerSlot.AchieveBomb = val; }
						break;
					case ACHIEVEMENT_ROCKET:
						if (added) { playerSlot.AchieveRocket += val; }
						else { playerSlot.AchieveRocket = val; }
						break;
					case ACHIEVEMENT_LASER:
						if (added) { playerSlot.AchieveLaser += val; }
						else { playerSlot.AchieveLaser = val; }
						break;
				}
				PlayerSlots[i] = playerSlot;
				break;
			}
		}

		if (save)
		{
			SaveGame();
		}
	}
	
	/// <summary>
	/// Edits one element of DynamicTutorials. NewGame and DeleteGame make that array two long, so
	/// arrayNum must be 0 or 1 or the index throws. Only SAVE_DYNAMICTUTORIALS changes anything.
	/// </summary>
	public static void Save(int slotNum, string key, int val, int arrayNum, bool added = false, bool save = true)
	{
		for (int i = 0; i < PlayerSlots.Count; i++)
		{
			PlayerSlot playerSlot = PlayerSlots[i];
			if (playerSlot.Slot == slotNum)
			{
				int[] intArray = playerSlot.DynamicTutorials;
				switch (key)
				{
					case SAVE_DYNAMICTUTORIALS:
						if (added) { intArray[arrayNum] += val; }
						else { intArray[arrayNum] = val; }
						break;
				}
				playerSlot.DynamicTutorials = intArray;
				PlayerSlots[i] = playerSlot;
				break;
			}
		}

		if (save)
		{
			SaveGame();
		}
	}
	#endregion

	#region Achievements
	/// <summary>
	/// Sums field 4 (stars) of every LevelStats entry across all worlds; an entry with fewer than
	/// five fields, or a non-number in that field, throws.
	/// </summary>
	public static int GetTotalStarsEarned()
	{
		int totalStars = 0;
		List<string> levelStats = PlayerSlots[CurrentSlot].LevelStats;
		foreach(string line in levelStats)
		{
			string[] result = line.Split(new char[] { ':' });
			totalStars += int.Parse(result[4]);
		}
		
		return totalStars;
	}

	/// <summary>
	/// Returns a percentage, not a bool: stars earned over 3 per level for that world, and world 1
	/// also counts world 0 entries. For example, a world 2 with levels at 3, 3, 2 and 0 stars gives
	/// 8 / 12 * 100 = 66.7. A world with no entries divides 0 by 0 in float and yields NaN.
	/// </summary>
	public static float DidEarnAllStars(int world)
	{
		int currentStars = 0;
		int maxStars = 0;
		List<string> levelStats = PlayerSlots[CurrentSlot].LevelStats;
		foreach(string line in levelStats)
		{
			string[] result = line.Split(new char[] { ':' });
			if (int.Parse(result[0]) == world || (world == 1 && int.Parse(result[0]) == 0))
			{
				currentStars += int.Parse(result[4]);
				maxStars += 3;
			}
		}
		
		return ((float)currentStars / (float)maxStars) * 100f;
	}

	public static void ResetAchievements()
	{
	}

	/// <summary>
	/// Each value is progress over a fixed target times 100, with no cap. AchieveCoin at 350 gives
	/// 175, 70 and 11.7 for the three coin targets. Every achievement is reported on each call, and
	/// SaveGame calls this after every save.
	/// </summary>
	public static void ReportAchievements()
	{
		float coinAchieve1Percent = (((float)PlayerSlots[CurrentSlot].AchieveCoin / 200f) * 100f); // Won 200 Coins.
		float coinAchieve2Percent = (((float)PlayerSlots[CurrentSlot].AchieveCoin / 500f) * 100f); // Won 500 Coins.
		float coinAchieve3Percent = (((float)PlayerSlots[CurrentSlot].AchieveCoin / 3000f) * 100f); // Won 3000 Coins.
		
		int starsAll = GetTotalStarsEarned();
		float starsAchieve1Percent = (((float)starsAll / 30f) * 100f); // Earned 30 Stars.
		float starsAchieve2Percent = (((float)starsAll / 80f) * 100f); // Earned 80 Stars.
		float starsAchieve3Percent = (((float)starsAll / 150f) * 100f); // Earned 150 Stars.

		float dirtAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveDirt / 50f) * 100f); // Destroyed 50 Dirt Blocks.
		float woodAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveWood / 50f) * 100f); // Destroyed 50 Wood Blocks.
		float rockAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveRock / 50f) * 100f); // Destroyed 50 Rock Blocks.
		float slugsAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveSlug / 20f) * 100f); // Destroyed 20 Slugs.
		float stenchlingsAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveStenchling / 20f) * 100f); // Destroyed 20 Stenchlings.
		float wormsAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveWorm / 20f) * 100f); // Destroyed 20 Worms.
		float stenchmenAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveStenchmen / 10f) * 100f); // Destroyed 10 Stenchmen.
		float hankAchievePercent = (((float)PlayerSlots[CurrentSlot].AchieveHank / 1f) * 100f); // Destroyed 1 Hank.
	
		// DidEarnAllStars already returns a percentage, so these values go straight to
		// ReportAchievement.
		float world1AllStars = DidEarnAllStars(1);
		float world2AllStars = DidEarnAllStars(2);
		float world3AllStars = DidEarnAllStars(3);
		float world4AllStars = DidEarnAllStars(4);
		
		float bombAchieve1Percent = (((float)PlayerSlots[CurrentSlot].AchieveBomb / 2f) * 100f); // Destroyed 2 with 1 Bomb.
		float bombAchieve2Percent = (((float)PlayerSlots[CurrentSlot].AchieveBomb / 3f) * 100f); // Destroyed 3 with 1 Bomb.
		float bombAchieve3Percent = (((float)PlayerSlots[CurrentSlot].AchieveBomb / 4f) * 100f); // Destroyed 4 with 1 Bomb.
	
		float rocketAchieve1Percent = (((float)PlayerSlots[CurrentSlot].AchieveRocket / 2f) * 100f); // Destroyed 2 with 1 Rocket.
		float rocketAchieve2Percent = (((float)PlayerSlots[CurrentSlot].AchieveRocket / 3f) * 100f); // Destroyed 3 with 1 Rocket.
		float rocketAchieve3Percent = (((float)PlayerSlots[CurrentSlot].AchieveRocket / 4f) * 100f); // Destroyed 4 with 1 Rocket.
		
		float laserAchieve1Percent = (((float)PlayerSlots[CurrentSlot].AchieveLaser / 3f) * 100f); // Destroyed 3 with 1 Laser.
		float laserAchieve2Percent = (((float)PlayerSlots[CurrentSlot].AchieveLaser / 5f) * 100f); // Destroyed 5 with 1 Laser.
		float laserAchieve3Percent = (((float)PlayerSlots[CurrentSlot].AchieveLaser / 10f) * 100f); // Destroyed 10 with 1 Laser.
	
		CloudOnceManager.ReportAchievement(Achievements.coins1, coinAchieve1Percent);
		CloudOnceManager.ReportAchievement(Achievements.coins2, coinAchieve2Percent);
		CloudOnceManager.ReportAchievement(Achievements.coins3, coinAchieve3Percent);

		CloudOnceManager.ReportAchievement(Achievements.stars1, starsAchieve1Percent);
		CloudOnceManager.ReportAchievement(Achievements.stars2, starsAchieve2Percent);
		CloudOnceManager.ReportAchievement(Achievements.stars3, starsAchieve3Percent);

		CloudOnceManager.ReportAchievement(Achievements.blockskilleddirt, dirtAchievePercent);
		CloudOnceManager.ReportAchievement(Achievements.blockskilledwood, woodAchievePercent);
		CloudOnceManager.ReportAchievement(Achievements.blockskilledrock, rockAchievePercent);
		CloudOnceManager.ReportAchievement(Achievements.slugskilled, slugsAchievePercent);
		CloudOnceManager.ReportAchievement(Achievements.stenchlingskilled, stenchlingsAchievePercent);
		CloudOnceManager.ReportAchievement(Achievements.wormskilled, wormsAchievePercent);
		CloudOnceManager.ReportAchievement(Achievements.stenchmenkilled, stenchmenAchievePercent);
		CloudOnceManager.ReportAchievement(Achievements.hankkilled, hankAchievePercent);

		CloudOnceManager.ReportAchievement(Achievements.allstars1, world1AllStars);
		CloudOnceManager.ReportAchievement(Achievements.allstars2, world2AllStars);
		CloudOnceManager.ReportAchievement(Achievements.allstars3, world3AllStars);
		CloudOnceManager.ReportAchievement(Achievements.allstars4, world4AllStars);
		
		CloudOnceManager.ReportAchievement(Achievements.bombdestroy1, bombAchieve1Percent);
		CloudOnceManager.ReportAchievement(Achievements.bombdestroy2, bombAchieve2Percent);
		CloudOnceManager.ReportAchievement(Achievements.bombdestroy3, bombAchieve3Percent);
	
		CloudOnceManager.ReportAchievement(Achievements.rocketdestroy1, rocketAchieve1Percent);
		CloudOnceManager.ReportAchievement(Achievements.rocketdestroy2, rocketAchieve2Percent);
		CloudOnceManager.ReportAchievement(Achievements.rocketdestroy3, rocketAchieve3Percent);
		
		CloudOnceManager.ReportAchievement(Achievements.laserdestroy1, laserAchieve1Percent);
		CloudOnceManager.ReportAchievement(Achievements.laserdestroy2, laserAchieve2Percent);
		CloudOnceManager.ReportAchievement(Achievements.laserdestroy3, laserAchieve3Percent);
	}
	#endregion
	
	#region Save and Load
	void OnApplicationQuit()
	{
	}

	/// <summary>
	/// Writes only PlayerSlots[CurrentSlot] and then reports achievements. As a result each Save
	/// call, each level unlock and each new crud item sends both.
	/// </summary>
	public static void SaveGame()
	{			
		PlayerSlot saveSlot = PlayerSlots[CurrentSlot];
		CloudOnceManager.SavePlayerSlot(saveSlot);
		ReportAchievements();
	}
	
	/// <summary>
	/// Replaces both lists, so LevelList stays empty until loadLevels runs again; only slot 0 is
	/// loaded.
	/// </summary>
	public void LoadGame()
	{	
		PlayerSlots = new List<PlayerSlot>(); // our list of save games.
		LevelList = new List<string>();
		
		for (int i = 0; i < 1; i++)
		{
			PlayerSlot saveSlot = CloudOnceManager.LoadPlayerSlot(i);
			PlayerSlots.Add(saveSlot);
		}
	}

	/// <summary>
	/// Rebuilds slot i with NewGame's defaults but zero coins, and writes it over the existing list
	/// entry, so slot i must already exist. It saves straight to CloudOnce without reporting
	/// achievements. LevelStats starts empty, so loadLevels must run before levels can be looked
	/// up.
	/// </summary>
	public void DeleteGame(int i)
	{
		PlayerSlot playerSlot = new PlayerSlot(i);
		playerSlot.Name = "DEFAULT";
		playerSlot.Coin = 0;
		playerSlot.WorldsUnlocked = WorldsStart;
		playerSlot.LevelStats = new List<string>();
		playerSlot.Crud = new List<string>();
		playerSlot.LevelArmor = 1;
		playerSlot.LevelPunch = 1;
		playerSlot.LevelSpeed = 1;
		playerSlot.SmartBomb = 0;
		playerSlot.IntroSeen = 0;
		playerSlot.DailyDate = string.Empty;
		playerSlot.DynamicTutorials = new int[2];
		playerSlot.AchieveCoin = 0;
		playerSlot.AchieveDirt = 0;
		playerSlot.AchieveWood = 0;
		playerSlot.AchieveRock = 0;
		playerSlot.AchieveSlug = 0;
		playerSlot.AchieveStenchling = 0;
		playerSlot.AchieveWorm = 0;
		playerSlot.AchieveStenchmen = 0;
		playerSlot.AchieveHank = 0;
		playerSlot.AchieveBomb = 0;
		playerSlot.AchieveRocket = 0;
		playerSlot.AchieveLaser = 0;
		
		// With cheats on, the unlocked world count comes from the last CreateCheatGame call.
		if (AllowCheats)
		{
			playerSlot.WorldsUnlocked = cheatWorld;
		}
		
		PlayerSlots[i] = playerSlot;
		CloudOnceManager.SavePlayerSlot(playerSlot);
	}

	/// <summary>
	/// Builds one default slot in memory: 200 coins, armor, punch and speed at level 1,
	/// WorldsUnlocked from WorldsStart, and empty level stats and crud lists.
	/// </summary>
	public void NewGame()
	{
		PlayerSlots = new List<PlayerSlot>();
		LevelList = new List<string>();

		for (int i = 0; i < 1; i++)
		{
			PlayerSlot playerSlot = new PlayerSlot(i);
			playerSlot.Name = "DEFAULT";
			playerSlot.Coin = 200;
			playerSlot.WorldsUnlocked = WorldsStart;
			playerSlot.LevelStats = new List<string>();
			playerSlot.Crud = new List<string>();
			playerSlot.LevelArmor = 1;
			playerSlot.LevelPunch = 1;
			playerSlot.LevelSpeed = 1;
			playerSlot.SmartBomb = 0;
			playerSlot.IntroSeen = 0;
			playerSlot.DailyDate = string.Empty;
			playerSlot.DynamicTutorials = new int[2];
			playerSlot.AchieveCoin = 0;
			playerSlot.AchieveDirt = 0;
			playerSlot.AchieveWood = 0;
			playerSlot.AchieveRock = 0;
			playerSlot.AchieveSlug = 0;
			playerSlot.AchieveStenchling = 0;
			playerSlot.AchieveWorm = 0;
			playerSlot.AchieveStenchmen = 0;
			playerSlot.AchieveHank = 0;
			playerSlot.AchieveBomb = 0;
			playerSlot.AchieveRocket = 0;
			playerSlot.AchieveLaser = 0;
			
			// UnlockAll replaces the 200 starting coins with 999999, and below it also grants
			// every crud item.
			if (UnlockAll)
			{
				playerSlot.Coin = 999999;
			}
			
			if (AllowCheats)
			{
				playerSlot.WorldsUnlocked = cheatWorld;
			}
			
			PlayerSlots.Add(playerSlot); // add it to the list.

			// SaveCrud works on PlayerSlots[CurrentSlot], so this relies on CurrentSlot being 0,
			// the slot just added. Each of the 32 new items triggers its own SaveGame.
			if (UnlockAll)
			{
				SaveCrud("crudApple_fill");
				SaveCrud("crudBooger_fill");
				SaveCrud("crudCandycorn_fill");
				SaveCrud("crudChap_fill");
				SaveCrud("crudClipper_fill");
				SaveCrud("crudCog_fill");
				SaveCrud("crudDart_fill");
				SaveCrud("crudEraser_fill");
				SaveCrud("crudKnuckles_fill");
				SaveCrud("crudFedora_fill");
				SaveCrud("crudLollipop_fill");
				SaveCrud("crudFreshener_fill");
				SaveCrud("crudOilcan_fill");
				SaveCrud("crudGlaze_fill");
				SaveCrud("crudOpener_fill");
				SaveCrud("crudGum_fill");
				SaveCrud("crudPoop_fill");
				SaveCrud("crudHook_fill");
				SaveCrud("crudSandals_fill");
				SaveCrud("crudHorseshoe_fill");
				SaveCrud("crudScrunchy_fill");
				SaveCrud("crudIcecream_fill");
				SaveCrud("crudSlingshot_fill");
				SaveCrud("crudJar_fill");
				SaveCrud("crudSoldier_fill");
				SaveCrud("crudStache_fill");
				SaveCrud("crudThermo_fill");
				SaveCrud("crudTire_fill");
				SaveCrud("crudToilet_fill");
				SaveCrud("crudTooth_fill");
				SaveCrud("crudTusks_fill");
				SaveCrud("crudSnorkel_fill");
			}
		}
	}

	/// <summary>
	/// Walks worlds 0 to 4. For each level found, GenerateNewLevel adds a LevelStats entry if none
	/// exists, and LevelList gets "world:name". The first level found in each world is passed as
	/// firstLevel so it starts unlocked.
	/// </summary>
	public IEnumerator loadLevels()
	{		
		for (int world = 0; world <= 4; world++)
		{
			int num = 1;
			if (OnlineEnabled)
			{
				// The world folder's URL with the space encoded as %20; the response is read as an
				// HTML directory listing.
				string worldURL = MainController.levelURL + "World%20" + world + "/";
				// The query value is today's date as a file time, so it changes once a day and the
				// URL differs from the previous day's.
				string timeStamp = "?p=" + System.DateTime.Today.ToFileTimeUtc();
				WWW www = new WWW(worldURL + timeStamp); //Pulls the html from the HTTP address. 
				yield return www; //Waits and allows the http to complete. 
				// On a request error this world is skipped and gets no levels.
				if (www.error == null)
				{
					int startFile = www.text.IndexOf(".txt\">");
					int finalFile = www.text.LastIndexOf(".txt\">");
					int endFile = 0;			
					bool pastFirst = false;
					
					// This walks every ".txt\">" marker from the first to the last in the listing
					// page. 'pastFirst' stops the very first pass from skipping ahead, so the first
					// file is still read, even when it is the only one.
					while (startFile < finalFile || (!pastFirst && startFile != -1))
					{
						if (pastFirst)
						{
							startFile = www.text.IndexOf(".txt\">", startFile + 1);
						}
	
						endFile = www.text.IndexOf("</a>", startFile);
	
						// 6 is the length of the .txt"> marker, so the substring starts at the
						// link text and runs to just before </a>. For example, a marker at 100 and
						// </a> at 120 give Substring(106, 14), covering chars 106 to 119.
						string txt = www.text.Substring(startFile + 6, Mathf.Abs(startFile - (endFile - 6)));
						// ".txt"[0] is '.', so this splits on dots and txtName[0] is the text
						// before the first dot; realName also has its spaces removed.
						string[] txtName = txt.Split(new char[] {".txt"[0]});
						string realName = txtName[0].Replace(" ", string.Empty);
						
						// The config file is skipped but still counts as passing the first marker.
						if (txtName[0] == "masterlevelconfig") { pastFirst = true; continue; }
						
						if (num == 1)
						{
							GenerateNewLevel(world, realName, true);
						}
						else
						{
							GenerateNewLevel(world, realName);
						}
						LevelList.Add(world + ":" + realName);
						
						num++;
						
						pastFirst = true;
						// Yields one frame per level, so a long listing is spread over frames.
						yield return null;
					}
				}
			}
			else
			{
				// Offline mode reads every asset in Resources/Levels/World N; the asset names, not
				// their contents, become level names.
				UnityEngine.Object[] txts = Resources.LoadAll("Levels/World " + world); //Loads all the TextAssets from a folder.
				foreach (UnityEngine.Object txt in txts)
				{
					if (txt.name == "masterlevelconfig") { continue; }
					
					if (num == 1)
					{
						GenerateNewLevel(world, txt.name, true);
					}
					else
					{
						GenerateNewLevel(world, txt.name);
					}
					LevelList.Add(world + ":" + txt.name);
						
					num++;
				}
			}
		}
	}

	/// <summary>
	/// Adds a "world:name:pillbugs:score:stars:unlocked" entry for a level with no saved entry yet.
	/// Progress already saved is never overwritten, so reloading levels keeps scores.
	/// </summary>
	public void GenerateNewLevel(int worldNum, string txtName, bool firstLevel = false)
	{
		bool hasSaved = false;
		List<string> levelStats = PlayerSlots[CurrentSlot].LevelStats;
		foreach(string line in levelStats)
		{
			// A substring test: an entry whose text contains txtName anywhere counts as already
			// saved.
			if (line.IndexOf(txtName) != -1)
			{
				hasSaved = true;
				break;
			}
		}
		
		if (!hasSaved)
		{
			string unlocked = string.Empty;
			// World 0 levels and each world's first level start unlocked.
			if (firstLevel || worldNum == 0) { unlocked = "1"; }
			else { unlocked = "0"; }
			
			if (UnlockAll)
			{
				unlocked = "1";
			}
			
			if (AllowCheats)
			{
				// Cheat unlocking parses names shaped like Level_W_L, so parts 1 and 2 must be
				// numbers or int.Parse throws. With cheatWorld 2 and cheatLevel 3, Level_1_7 and
				// Level_2_3 unlock but Level_2_4 does not.
				string[] lvlInfo = txtName.Split(new char[] {'_'});
				int tempWorld = int.Parse(lvlInfo[1]);
				int tempLevel = int.Parse(lvlInfo[2]);
				
				if (tempWorld < cheatWorld || (tempWorld == cheatWorld && tempLevel <= cheatLevel))
				{
					unlocked = "1";
				}
			}
			
			// New entries start with zero pillbugs, score and stars, for example
			// "2:Level_2_4:0:0:0:0".
			string newLevel = worldNum + ":" + txtName + ":0:0:0:" + unlocked;
			List<string> tempLevelStats = PlayerSlots[CurrentSlot].LevelStats;
			tempLevelStats.Add(newLevel);
			PlayerSlots[CurrentSlot].LevelStats = tempLevelStats;
		}
	}
	
	/// <summary>
	/// Among the world's locked entries, picks the one with the lowest level number, taken from the
	/// third '_' part of its name. It returns that name together with the stars of the entry just
	/// before it in LevelStats, or null when the world has no locked entry. Level numbers of 99 or
	/// more are never picked, since num starts at 99.
	/// </summary>
	public static string[] CheckLatestLevel(int world)
	{
		bool found = false;
		int num = 99;
		int saveNum = 0;
		
		int levelStatsCount = PlayerSlots[CurrentSlot].LevelStats.Count;
		for (int i = 0; i < levelStatsCount; i++)
		{
			PlayerSlot playerSlot = PlayerSlots[CurrentSlot];
			string[] result = playerSlot.LevelStats[i].Split(new char[] { ':' });
			
			if (int.Parse(result[0]) == world && int.Parse(result[5]) == 0)
			{
				int tempNum = int.Parse(result[1].Split(new char[] { '_' })[2]);
				
				// Find the saved num that's locked and closest to 0.
				if (tempNum < num)
				{
					num = tempNum;
					saveNum = i;
					found = true;
				}
			}
		}

		if (found)
		{
			PlayerSlot playerSlot1 = PlayerSlots[CurrentSlot];
			PlayerSlot playerSlot2 = PlayerSlots[CurrentSlot];
			// The previous entry is found by list position, not level number, so this relies on
			// LevelStats order. Entries Level_1_1 (3 stars, unlocked) then Level_1_2 (locked) give
			// ["Level_1_2", "3"]. A locked entry at index 0 makes saveNum-1 negative and throws.
			string[] result1 = playerSlot1.LevelStats[saveNum-1].Split(new char[] { ':' });
			string[] result2 = playerSlot2.LevelStats[saveNum].Split(new char[] { ':' });
			return new string[] { result2[1], result1[4] };
		}
		return null;
	}
	
	/// <summary>
	/// Finds the LevelList entry after MainController.levelName and returns whether its LevelStats
	/// entry is unlocked, or false when no entry matches. For a world's last level, the next level
	/// is the next world's first, since LevelList runs across worlds in load order.
	/// </summary>
	public static bool CheckNextLevel()
	{
		MainController mainController = FindObjectOfType(typeof(MainController)) as MainController;
		
		string nextLevelName = string.Empty;
		bool nextLevel = false;
		int levelListCount = LevelList.Count;
		
		for (int j = 0; j < levelListCount; j++)
		{
			string[] levelInfo = LevelList[j].Split(new char[] {':'});
			if (nextLevel)
			{
				nextLevelName = levelInfo[1];
				break;
			}
			
			if (levelInfo[1] == mainController.levelName)
			{
				nextLevel = true;
			}
		}
		
		int levelStatsCount = PlayerSlots[CurrentSlot].LevelStats.Count;
		for (int i = 0; i < levelStatsCount; i++)
		{
			if (PlayerSlots[CurrentSlot].LevelStats[i].IndexOf(nextLevelName) != -1)
			{
				PlayerSlot playerSlot = PlayerSlots[CurrentSlot];
				string[] result = playerSlot.LevelStats[i].Split(new char[] { ':' });
				return int.Parse(result[5]) == 1 ? true : false;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the first LevelStats entry containing levelName as a substring, or an empty string
	/// when none does; callers split the result on ':'.
	/// </summary>
	public static string FindFullLevelName(string levelName)
	{
		int levelStatsCount = PlayerSlots[CurrentSlot].LevelStats.Count;
		for (int i = 0; i < levelStatsCount; i++)
		{
			if (PlayerSlots[CurrentSlot].LevelStats[i].IndexOf(levelName) != -1)
			{
				return PlayerSlots[CurrentSlot].LevelStats[i];
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Sets field 5 of the first matching entry to 1 and keeps the other fields; SaveGame runs even
	/// when nothing matched.
	/// </summary>
	public static void UnlockSpecificLevel(string levelName)
	{
		int levelStatsCount = PlayerSlots[CurrentSlot].LevelStats.Count;
		for (int i = 0; i < levelStatsCount; i++)
		{
			if (PlayerSlots[CurrentSlot].LevelStats[i].IndexOf(levelName) != -1)
			{
				PlayerSlot playerSlot = PlayerSlots[CurrentSlot];
				string[] result = playerSlot.LevelStats[i].Split(new char[] { ':' });
				List<string> levelStats = playerSlot.LevelStats;
				levelStats[i] = result[0] + ":" + result[1] + ":" + result[2] + ":" + result[3] + ":" + result[4] + ":1";
				playerSlot.LevelStats = levelStats;
				PlayerSlots[CurrentSlot] = playerSlot;
				break;
			}
		}

		SaveGame();
	}
	
	/// <summary>
	/// Uses the same next-level lookup as CheckNextLevel, then marks that entry unlocked, records
	/// it as MainController.lastPlayedLevel and saves.
	/// </summary>
	public static void UnlockNextLevel()
	{
		MainController mainController = FindObjectOfType(typeof(MainController)) as MainController;
		
		string nextLevelName = string.Empty;
		bool nextLevel = false;
		int levelListCount = LevelList.Count;
		
		for (int j = 0; j < levelListCount; j++)
		{
			string[] levelInfo = LevelList[j].Split(new char[] {':'});
			if (nextLevel)
			{
				nextLevelName = levelInfo[1];
				break;
			}
			
			if (levelInfo[1] == mainController.levelName)
			{
				nextLevel = true;
			}
		}
		
		int levelStatsCount = PlayerSlots[CurrentSlot].LevelStats.Count;
		for (int i = 0; i < levelStatsCount; i++)
		{
			if (PlayerSlots[CurrentSlot].LevelStats[i].IndexOf(nextLevelName) != -1)
			{
				PlayerSlot playerSlot = PlayerSlots[CurrentSlot];
				string[] result = playerSlot.LevelStats[i].Split(new char[] { ':' });
				List<string> levelStats = playerSlot.LevelStats;
				levelStats[i] = result[0] + ":" + result[1] + ":" + result[2] + ":" + result[3] + ":" + result[4] + ":1";
				playerSlot.LevelStats = levelStats;
				PlayerSlots[CurrentSlot] = playerSlot;
				mainController.lastPlayedLevel = nextLevelName;
				break;
			}
		}

		SaveGame();
	}
	
	/// <summary>
	/// Adds a name once; a duplicate is ignored and triggers no save.
	/// </summary>
	public static void SaveCrud(string crudName)
	{
		if (!PlayerSlots[CurrentSlot].Crud.Contains(crudName))
		{
			List<string> tempCrud = PlayerSlots[CurrentSlot].Crud;
			tempCrud.Add(crudName);
			PlayerSlots[CurrentSlot].Crud = tempCrud;
			SaveGame();
		}
	}

	/// <summary>
	/// Keeps each field's best value separately. Saved values of 5 pillbugs, 1200 score and 2 stars
	/// plus a run of 7, 900 and 3 store 7:1200:3. It returns {score, pillbugs, stars}, which is not
	/// the stored field order, and it does not call SaveGame. If no entry contains the current
	/// level name, the inputs come back unchanged.
	/// </summary>
	public static int[] SaveStats(int pillbugs, int score, int stars)
	{
		MainController mainController = FindObjectOfType(typeof(MainController)) as MainController;

		int tempScore = 0;
		int tempPillbugs = 0;
		int tempStars = 0;
		int[] statsArray = new int[3];

		List<string> levelStats = PlayerSlots[CurrentSlot].LevelStats;
		foreach(string line in levelStats)
		{
			if (line.IndexOf(mainController.levelName) != -1)
			{
				string[] result = line.Split(new char[] { ':' });				
				int savePillbugs = int.Parse(result[2]);
				int saveScore = int.Parse(result[3]);
				int saveStars = int.Parse(result[4]);
				// The unlocked flag is carried over unchanged into the rewritten entry.
				int saveUnlocked = int.Parse(result[5]);
				
				if (pillbugs > savePillbugs)
				{
					savePillbugs = pillbugs;
				}
				if (score > saveScore)
				{
					saveScore = score;
				}
				if (stars > saveStars)
				{
					saveStars = stars;
				}
				
				tempScore = saveScore;
				tempPillbugs = savePillbugs;
				tempStars = saveStars;
				
				// Every entry whose name field is the level's name is rewritten, not only the first
				// one found; a longer name that contains it (Level_1_10 for Level_1_1) is not.
				for (int i = 0, j = levelStats.Count; i < j; i++)
				{
					if (levelStats[i].Split(new char[] { ':' })[1] == mainController.levelName)
					{
						PlayerSlot playerSlot = PlayerSlots[CurrentSlot];						
						string[] result2 = playerSlot.LevelStats[i].Split(new char[] { ':' });
						
						List<string> tempLevelStats = playerSlot.LevelStats;
						tempLevelStats[i] = result2[0] + ":" + result2[1] + ":" + savePillbugs + ":" + saveScore + ":" + saveStars + ":" + saveUnlocked;
						playerSlot.LevelStats = tempLevelStats;
						PlayerSlots[CurrentSlot] = playerSlot;
					}
				}

				// Returning here, inside the foreach, means the outer enumerator is never advanced
				// after entries were rewritten.
				statsArray[0] = tempScore;
				statsArray[1] = tempPillbugs;
				statsArray[2] = tempStars;
				return statsArray;
			}
		}
		
		statsArray[0] = score;
		statsArray[1] = pillbugs;
		statsArray[2] = stars;
		return statsArray;
	}
	
	/// <summary>
	/// Reads one field of the first entry that contains the current level name: "score", "stars",
	/// "pillbugs" or "unlock". Any other statType, or no matching entry, gives 0.
	/// </summary>
	public static int FindStat(string statType)
	{
		MainController mainController = FindObjectOfType(typeof(MainController)) as MainController;

		int stat = 0;

		List<string> levelStats = PlayerSlots[CurrentSlot].LevelStats;
		foreach(string line in levelStats)
		{
			if (line.IndexOf(mainController.levelName) != -1)
			{
				string[] result = line.Split(new char[] { ':' });				
				int savePillbugs = int.Parse(result[2]);
				int saveScore = int.Parse(result[3]);
				int saveStars = int.Parse(result[4]);
				int saveUnlocked = int.Parse(result[5]);
				
				if (statType == "score") { stat = saveScore; }
				else if (statType == "stars") { stat = saveStars; }
				else if (statType == "pillbugs") { stat = savePillbugs; }
				else if (statType == "unlock") { stat = saveUnlocked; }
				return stat;
			}
		}
		
		print("Didn't Find Stat");
		return stat;
	}
	#endregion

	/// <summary>
	/// Drawn only while GUIEnabled. The toggles set static flags that Begin reads when Continue is
	/// pressed. DebugBuild forces a new game, OnlineEnabled makes loadLevels fetch listings over
	/// HTTP, and UnlockAll unlocks all worlds, levels and crud. On this path DebugBuild and
	/// OnlineEnabled keep their values rather than being turned off as NormalStart does.
	/// </summary>
	void OnGUI()
	{
		if (GUIEnabled)
		{
			GUILayout.BeginArea(new Rect(50, 50, 500, 700));
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Debug Mode: " + (DebugBuild ? "On" : "Off"), GUILayout.Width(150));
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			if (!DebugBuild)
			{
				if (GUILayout.Button("Enable Debug", GUILayout.Width(150), GUILayout.Height(50)))
				{
					DebugBuild = true;
				}
			}
			else
			{
				if (GUILayout.Button("Disable Debug", GUILayout.Width(150), GUILayout.Height(50)))
				{
					DebugBuild = false;
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Online Levels Mode: " + (OnlineEnabled ? "On" : "Off"), GUILayout.Width(150));
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			if (!OnlineEnabled)
			{
				if (GUILayout.Button("Enable Online Levels", GUILayout.Width(150), GUILayout.Height(50)))
				{
					OnlineEnabled = true;
				}
			}
			else
			{
				if (GUILayout.Button("Disable Online Levels", GUILayout.Width(150), GUILayout.Height(50)))
				{
					OnlineEnabled = false;
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Greed Is Good: " + (UnlockAll ? "Yes" : "No"), GUILayout.Width(150));
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			if (!UnlockAll)
			{
				if (GUILayout.Button("Enable Greed", GUILayout.Width(150), GUILayout.Height(50)))
				{
					UnlockAll = true;
				}
			}
			else
			{
				if (GUILayout.Button("Disable Greed", GUILayout.Width(150), GUILayout.Height(50)))
				{
					UnlockAll = false;
				}
			}
			GUILayout.EndHorizontal();


			// Sound Manager
			GUILayout.Space(50);
			
			GUILayout.BeginHorizontal();
			// The music and SFX toggles act on SoundManager at once, not at Continue.
			GUILayout.Label("Music: " + (SoundManager.musicMuted ? "Off" : "On"), GUILayout.Width(150));
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			if (SoundManager.musicMuted)
			{
				if (GUILayout.Button("Enable Music", GUILayout.Width(150), GUILayout.Height(50)))
				{
					SoundManager.UnmuteMusic();
				}
			}
			else
			{
				if (GUILayout.Button("Disable Music", GUILayout.Width(150), GUILayout.Height(50)))
				{
					SoundManager.MuteMusic();
				}
			}
			GUILayout.EndHorizontal();
			
			
			// SFX
			GUILayout.Space(50);
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("SFX: " + (SoundManager.sfxMuted ? "Off" : "On"), GUILayout.Width(150));
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			if (SoundManager.sfxMuted)
			{
				if (GUILayout.Button("Enable SFX", GUILayout.Width(150), GUILayout.Height(50)))
				{
					SoundManager.UnmuteSFX();
				}
			}
			else
			{
				if (GUILayout.Button("Disable SFX", GUILayout.Width(150), GUILayout.Height(50)))
				{
					SoundManager.MuteSFX();
				}
			}
			GUILayout.EndHorizontal();

			GUILayout.Space(50);

			// Load Game
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Continue", GUILayout.Width(150), GUILayout.Height(50)))
			{
				GUIEnabled = false;
				// Hides the panel before Begin, so it is no longer drawn while the game loads.
				Begin();
			}			
			GUILayout.EndHorizontal();
			
			GUILayout.EndArea();
		}
	}
}
