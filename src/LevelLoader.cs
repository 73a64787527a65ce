/*
 * Builds a playable level from a text map, then keeps the game camera and the rising stink cloud
 * running while the level is played. Start reads the level name and prepares the collectible crud,
 * the collision code sets and the weapon stats. It then starts the LoadLevel coroutine, which
 * fetches the map text and fills tileMap from its [settings] and [layer] blocks. LoadLevel then
 * walks every cell to spawn blocks, items, enemies, ground, caps and decorations before StartLevel
 * hands control to the player. tileMap is the shared state: creation methods store sprites back
 * into it, and DestroyBlock later clears cells, redraws neighbouring edges and shadows, and
 * reveals items hidden under removed blocks. LateUpdate then calls SetCamera each frame, which
 * clamps, smooths and shakes the camera and applies stink damage to the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine.UI;

/// <summary>
/// Start and LoadLevel use the inspector references (cameras, sprite collections, prefabs,
/// particles, gameuimanager) and the scene's MainController, Scoring and OverlayManager directly,
/// so all of them must be present before the level loads.
/// </summary>
public class LevelLoader : MonoBehaviour {

	#region tileMap
	/// <summary>
	/// Each tile code is a small index plus one of these offsets: option codes use their index as
	/// is, basic codes add 49 and under-layer codes add 98. For example, tGrass is 4 + 49 = 53 and
	/// tUnderPillbug is 2 + 98 = 100.
	/// </summary>
	public const int offsetOptions = 0;
	public const int offsetBasic = 49;
	public const int offsetUnder = 98;

	public const int tNone = 0 + offsetBasic;

	/// <summary>
	/// Block, item, door and enemy codes are compared with a cell's objectLayer in LoadLevel;
	/// tStart places the player rather than a tile.
	/// </summary>
	public const int tGrass = 4 + offsetBasic;
	public const int tStone = 6 + offsetBasic;
	public const int tSteel = 5 + offsetBasic;
	public const int tWood = 23 + offsetBasic;

	public const int tCoin = 3 + offsetBasic;
	public const int tStart = 1 + offsetBasic;
	public const int tExit = 2 + offsetBasic;
	public const int tGasField = 20 + offsetBasic;
	public const int tBomb = 7 + offsetBasic;
	public const int tLaser = 8 + offsetBasic;
	public const int tPea = 9 + offsetBasic;
	public const int tSmartBomb = 10 + offsetBasic;
	public const int tMissile = 11 + offsetBasic;
	public const int tGasMask = 14 + offsetBasic;
	public const int tBarf = 19 + offsetBasic;
	public const int tHealth = 25 + offsetBasic;

	public const int tDoorVertical = 27 + offsetBasic;
	public const int tDoorHorizontal = 28 + offsetBasic;
	public const int tSwitch = 29 + offsetBasic;

	public const int tWorm = 16 + offsetBasic;
	public const int tStenchling = 17 + offsetBasic;
	public const int tSlug = 18 + offsetBasic;

	/// <summary>
	/// Under-layer codes are compared with collisionLayer, except tUnderTrigger, which LoadLevel
	/// matches against backgroundLayer.
	/// </summary>
	public const int tUnderCoin = 0 + offsetUnder;
	public const int tUnderCrud = 1 + offsetUnder;
	public const int tUnderPillbug = 2 + offsetUnder;

	public const int tUnderOneWayRight = 4 + offsetUnder;
	public const int tUnderOneWayDown = 5 + offsetUnder;
	public const int tUnderOneWayLeft = 6 + offsetUnder;
	public const int tUnderOneWayUp = 7 + offsetUnder;
	public const int tUnderTrigger = 8 + offsetUnder;

	/// <summary>
	/// Spike codes are read from backgroundLayer by CalculateSpikes. The letters in each name are
	/// the sides that get spikes, so tSpikeRD puts spikes on the right and the bottom.
	/// </summary>
	public const int tSpikeAll = 17;
	public const int tSpikeD = 18;
	public const int tSpikeDL = 19;
	public const int tSpikeL = 20;
	public const int tSpikeR = 21;
	public const int tSpikeRD = 22;
	public const int tSpikeRDL = 23;
	public const int tSpikeRL = 24;
	public const int tSpikeU = 25;
	public const int tSpikeUD = 26;
	public const int tSpikeUDL = 27;
	public const int tSpikeUL = 28;
	public const int tSpikeUR = 29;
	public const int tSpikeURD = 30;
	public const int tSpikeURL = 31;

	/// <summary>
	/// Arrow codes come from optionsLayer, and LoadLevel maps them to different direction numbers:
	/// tArrowUp (4) becomes direction 1, right 2, down 3 and left 4.
	/// </summary>
	public const int tArrowDown = 1;
	public const int tArrowLeft = 2;
	public const int tArrowRight = 3;
	public const int tArrowUp = 4;

	/// <summary>
	/// Option codes come from valueLayer, and CheckTileIntValue turns the numbered ones into counts
	/// 1 to 12. The codes are not in count order (tOption7 is 35 while tOption10 is 32), so convert
	/// them through CheckTileIntValue and not by subtraction.
	/// </summary>
	public const int tOption1 = 5;
	public const int tOption2 = 6;
	public const int tOption3 = 7;
	public const int tOption4 = 8;
	public const int tOption5 = 9;
	public const int tOption6 = 10;
	public const int tOptionA = 11;
	public const int tOptionB = 12;
	public const int tOptionC = 13;
	public const int tOptionD = 14;
	public const int tOptionE = 15;
	public const int tOptionSS = 16;
	public const int tOption10 = 32;
	public const int tOption11 = 33;
	public const int tOption12 = 34;
	public const int tOption7 = 35;
	public const int tOption8 = 36;
	public const int tOption9 = 37;
	public const int tOptionInfinite = 43;
	public const int tOptionF = 38;
	public const int tOptionG = 39;
	public const int tOptionH = 40;
	public const int tOptionI = 41;
	public const int tOptionJ = 42;
	/// <summary>
	/// tPushable is matched against optionsLayer in LoadLevel, not against valueLayer like the
	/// option codes around it.
	/// </summary>
	public const int tPushable = 43;

	/// <summary>
	/// Matched against backgroundLayer; a neighbour carrying this code is also not treated as solid
	/// by CalculateShadow.
	/// </summary>
	public const int tStenchman = 500;

	/// <summary>
	/// Indexed [x, y] with y = 0 as the bottom row and sized from the map's width= and height=
	/// lines. Objects for cell (x, y) sit at about (x * 128, y * 128) in this object's local space
	/// and use y as their z.
	/// </summary>
	public TileData[,] tileMap;

	public tk2dSpriteCollectionData PhilCollection;
	public tk2dSpriteCollectionData PillbugCollection;
	public tk2dSpriteCollectionData PortalCollection;
	public tk2dSpriteCollectionData StenchlingCollection;
	public tk2dSpriteCollectionData SlugCollection;
	public tk2dSpriteCollectionData WormCollection;
	public tk2dSpriteCollectionData PrincessCollection;

	public tk2dSpriteAnimation PortalAnimation;
	public tk2dSpriteAnimation PillbugAnimation;
	public tk2dSpriteAnimation ConveyorAnimation;
	public tk2dSpriteAnimation CoinAnimation;
	public tk2dSpriteAnimation PrincessAnimation;
	public tk2dSpriteAnimation SlugAnimation;
	public tk2dSpriteAnimation WormAnimation;
	public tk2dSpriteAnimation StenchlingAnimation;
	public tk2dSpriteAnimation CoronaAnimation;

	public Material MaskMaterial;

	public GameUIManager gameuimanager;
	/// <summary>
	/// SetCamera instantiates element 7 as the stink cloud, so this array needs at least eight
	/// entries.
	/// </summary>
	public GameObject[] particles;

	public Camera UICamera;
	public Camera CrudCamera;
	public Camera GameCamera;

	public GameObject player_prefab;
	/// <summary>
	/// Assigned by CreatePlayer when LoadLevel meets the tStart cell; StartLevel, EnablePlayer and
	/// SetCamera all read it.
	/// </summary>
	[HideInInspector]
	public GameObject player;

	public GameObject stenchmanPrefab;
	public GameObject hankPrefab;

	public GameObject CapTile;

	public tk2dSpriteCollectionData GameCollection;
	private Scoring scoring;
	private OverlayManager overlayManager;
	private MainController mainController;

	[HideInInspector]
	public int mapHeight = 0;

	[HideInInspector]
	public int mapWidth = 0;

	/// <summary>
	/// World y of the stink line. Each instant SetCamera resets it from the cloud's position, and
	/// smooth SetCamera raises it every frame while stinkStarted is true.
	/// </summary>
	[HideInInspector]
	public float stinkY;

	[HideInInspector]
	public GameObject stinkcloud;
	[HideInInspector]
	public ParticleSystem stinkcloudParticles;

	/// <summary>
	/// Filled by LoadCollidables during Start. In this class, collidable is the solid set read by
	/// CalculateShadow and DestroyBlock.
	/// </summary>
	[HideInInspector]
	public int[] collidable;
	[HideInInspector]
	public int[] collidableSpikes;
	[HideInInspector]
	public int[] collidableBoid;
	[HideInInspector]
	public int[] collidablePlayer;
	[HideInInspector]
	public int[] collidablePush;
	[HideInInspector]
	public int[] collidableMoving;

	/// <summary>
	/// Offsets added to the camera target during smooth SetCamera; CameraShake writes them and sets
	/// them back to zero when it ends.
	/// </summary>
	private float CameraShakeX = 0f;
	private float CameraShakeY = 0f;

	//stink settings
	[HideInInspector]
	public Vector3 ExitPosition;

	/// <summary>
	/// Makes the stink voice line play once each time the player enters the cloud; it is cleared
	/// when the player is clear of the cloud.
	/// </summary>
	private bool playerEnteredStink = false;
	/// <summary>
	/// Copied from stinkautostart in StartLevel; while it is false, stinkY does not rise.
	/// </summary>
	public bool stinkStarted;

	/// <summary>
	/// These are defaults. A map with a [settings] block resets them to these same values and then
	/// lets CheckSetting overwrite them, so a map without that block keeps whatever values the
	/// inspector holds.
	/// </summary>
	public string startrolldirection = "none";
	public float stinkstartspeed = 1.0f;
	public float stinkrampspeed = 1.0f;
	public float stinkmaxspeed = 1.0f;
	public bool stinkautostart = false;
	/// <summary>
	/// Centre of the tUnderCrud cell, with the row as z. LoadLevel sets it even when the crud is
	/// already collected; crudData keeps the raw cell coordinates.
	/// </summary>
	public Vector3 crudPosition;
	public Vector2 crudData;

	/// <summary>
	/// Static, so all instances share it. It is rebuilt in each Start, so punch damage follows the
	/// current save slot.
	/// </summary>
	public static WeaponData[] weaponData;

	public List<string> tutorialData = new List<string>();

	/// <summary>
	/// The three fields from Crud/crud that match this level. Element 0 names the texture under
	/// Crud/ and is the key checked against the save slot's Crud list; all three stay empty when
	/// the level has no crud.
	/// </summary>
	public string[] Crud;

	/// <summary>
	/// Filled only on Level_4_25, with door cells whose valueLayer is option 1, 2 or 3
	/// respectively.
	/// </summary>
	public List<TileData> StoredBossDoors1;
	public List<TileData> StoredBossDoors2;
	public List<TileData> StoredBossDoors3;

	/// <summary>
	/// Every slug, stenchling and worm is added here while loading, and StartLevel calls StartBoid
	/// on each one.
	/// </summary>
	public List<Boid> boids = new List<Boid>();

	/// <summary>
	/// Set by LevelLoaded. Until then LateUpdate leaves the camera alone and SetCamera does not
	/// touch zoom.
	/// </summary>
	private bool levelLoaded = false;

	private int totalDecorations = 0;
	private int loadedDecorations = 0;

	[HideInInspector]
	public string tileSet = "Toxic";
	/// <summary>
	/// Used as the maximum hearing distance for the stenchman and Hank firing sounds.
	/// </summary>
	private int ambientScreenWidth = 4096;

	// Door colors
	private Color[] doorColors = new Color[]{
		new Color(0.45490196f, 0.9019608f, 0.95686275f, 1f), // 1 
		new Color(0.5254902f, 0.95686275f, 0.45490196f, 1f), // 2
		new Color(0.9607843f, 0.3254902f, 0.3254902f, 1f), // 3
		new Color(0.95686275f, 0.9254902f, 0.45490196f, 1f), // 4
		new Color(0.5882353f, 0.5176471f, 0.95686275f, 1f), // 5
		new Color(0.9372549f, 0.45490196f, 0.95686275f, 1f) // 6
	};

	/// <summary>
	/// Counts LateUpdate calls after loading, up to instantCameraFrames. With 3, the first two
	/// calls snap the camera (1 &lt; 3, 2 &lt; 3), and from the third call on it eases.
	/// </summary>
	private int cameraFrames = 0;
	private int instantCameraFrames = 3;

	#endregion

	/// <summary>
	/// The level name is split on '_': part 1 picks the tile set and part 2 is the level number. So
	/// "Level_3_5" gives tileSet "Toys" and the analytics label worldIndex + "-05". The name
	/// therefore needs at least three numeric-bearing parts.
	/// </summary>
	void Start () {
		GameCamera.GetComponent<tk2dCamera>().ZoomFactor = MainController.GameZoom;
		CrudCamera.GetComponent<tk2dCamera>().ZoomFactor = MainController.GameZoom;
		UICamera.GetComponent<tk2dCamera> ().ZoomFactor = MainController.GameZoom;

		// Reset so AddAmbientNoise collects only this level's looping sources.
		SoundManager.ambientSounds = new List<AudioSource>();

		mainController = FindObjectOfType (typeof(MainController)) as MainController;

		int levelNumber = int.Parse (mainController.levelName.Split ("_" [0]) [2]);

		mainController.lastPlayedLevel = mainController.levelName;

		Debug.Log("LevelLoader Start: " + mainController.worldIndex + "-" + levelNumber);
		string aEvent = mainController.worldIndex + "-" + levelNumber.ToString ("D2");
		Analytics.gua.sendEventHit ("Level", "Started", aEvent);

		// LoadCrud must run before LoadLevel because tile creation reads Crud, and LoadCollidables
		// must run before any CalculateShadow call.
		LoadCrud();
		LoadCollidables();
		scoring = FindObjectOfType (typeof(Scoring)) as Scoring;
		overlayManager = FindObjectOfType (typeof(OverlayManager)) as OverlayManager;
		overlayManager.SetNewLevel ();

		int sID = int.Parse (mainController.levelName.Split ("_" [0]) [1]);

		// An id outside 1 to 4 leaves tileSet at its current value, which is "Toxic" by default.
		switch (sID) {
			case 1:
				tileSet = "Toxic";
				break;
			case 2:
				tileSet = "Candy";
				break;
			case 3:
				tileSet = "Toys";
				break;
			case 4:
			tileSet = "Flora";
			break;
		}
			
		// GameUIManager is found by name and must exist in the scene.
		transform.parent = GameObject.Find ("GameUIManager").transform;

		CreateWeaponData ();
		// Started last, because tile creation reads tileSet, Crud and the collision sets set up
		// above.
		StartCoroutine("LoadLevel");
	}

	/// <summary>
	/// Fills the code sets that count as solid for different movers. collidablePush and
	/// collidableMoving hold the same eleven codes, and collidablePlayer holds steel only.
	/// </summary>
	private void LoadCollidables(){
		collidable = new int[]{
				tSteel,
				tGrass,
				tWood,
				tStone
			};

		collidableSpikes = new int[]{
				tSpikeAll,
				tSpikeD,
				tSpikeDL,
				tSpikeL,
				tSpikeR,
				tSpikeRD,
				tSpikeRDL,
				tSpikeRL,
				tSpikeU,
				tSpikeUD,
				tSpikeUDL,
				tSpikeUL,
				tSpikeUR,
				tSpikeURD,
				tSpikeURL
			};

		collidableBoid = new int[]{
				tSteel,
		        tGrass,
		        tWood,
		        tStone,
		        tExit,
		        tWorm,
				tUnderPillbug,
				tDoorHorizontal,
				tDoorVertical
			};

		collidablePlayer = new int[]{
				tSteel
			};

		collidablePush = new int[]{
		        tSteel,
		        tGrass,
		        tWood,
		        tStone,
				tExit,
				tWorm,
				tUnderPillbug,
				tCoin,
				tUnderCoin,
				tDoorVertical,
				tDoorHorizontal
			};

		collidableMoving = new int[]{
		        tSteel,
		        tGrass,
		        tWood,
		        tStone,
				tExit,
				tWorm,
				tUnderPillbug,
				tCoin,
				tUnderCoin,
				tDoorVertical,
				tDoorHorizontal
			};
	}

	/// <summary>
	/// Builds the stats for the seven weapons. Only punch depends on save data: its dirt damage is
	/// 4 at LevelPunch 3 or above, 2 at LevelPunch 2, and 1 otherwise.
	/// </summary>
	private void CreateWeaponData(){
		// PUNCH PEA LASER BARF MISSILE BOMB GAS

		int damageGrassPunch = 1;

		if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelPunch >= 3) {
			damageGrassPunch = 4;
		} else if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelPunch >= 2) {
			damageGrassPunch = 2;
		}

		WeaponData punch = new WeaponData ();
		punch.damageDirt = damageGrassPunch;
		punch.damageWood = 0;
		punch.damageStone = 0;
		punch.damageEnemies = 1;
		punch.range = 1;
		punch.cooldown = 0.0f;
		punch.rooted = 0.0f;
		punch.ammo = 0;

		WeaponData pea = new WeaponData();
		pea.damageDirt = 2;
		pea.damageWood = 1;
		pea.damageStone = 0;
		pea.damageEnemies = 1;
		pea.range = 4;
		pea.cooldown = 0.1f;
		pea.rooted = 0.1f;
		pea.ammo = 30;

		WeaponData laser = new WeaponData();
		laser.damageDirt = 98;
		laser.damageWood = 98;
		laser.damageStone = 98;
		laser.damageEnemies = 98;
		laser.range = 16;
		laser.cooldown = 0.5f;
		laser.rooted = 0.5f;
		laser.ammo = 1;

		WeaponData barf = new WeaponData();
		barf.damageDirt = 2;
		barf.damageWood = 1;
		barf.damageStone = 0;
		barf.damageEnemies = 2;
		barf.range = 2;
		barf.cooldown = 0.1f;
		barf.rooted = 0.1f;
		barf.ammo = 5;

		WeaponData missile = new WeaponData();
		missile.damageDirt = 4;
		missile.damageWood = 4;
		missile.damageStone = 4;
		missile.damageEnemies = 4;
		missile.range = 6;
		missile.cooldown = 0.1f;
		missile.rooted = 0.1f;
		missile.ammo = 1;

		WeaponData bomb = new WeaponData();
		bomb.damageDirt = 4;
		bomb.damageWood = 4;
		bomb.damageStone = 4;
		bomb.damageEnemies = 4;
		bomb.range = 1;
		bomb.cooldown = 0.0f;
		bomb.rooted = 0.0f;
		bomb.ammo = 1;

		WeaponData gas = new WeaponData();
		gas.damageDirt = 98;
		gas.damageWood = 98;
		gas.damageStone = 98;
		gas.damageEnemies = 98;
		gas.range = 98;
		gas.cooldown = 0.0f;
		gas.rooted = 0.0f;
		gas.ammo = 0;

		// Punch is stored at index 0 and gas at index 6.
		weaponData = new WeaponData[]
		{ punch, pea, laser, barf, missile, bomb, gas };
	}

	/// <summary>
	/// Returns a copy of s without spaces and without any character equal to the platform newline,
	/// so " 53 " becomes "53". Map cells, decoration keys and crud level names pass through it
	/// before they are compared or parsed.
	/// </summary>
	private string RemoveEmpties(string s) {
		var sb = "";
		foreach (var c in s) {
			if (c.ToString() != System.Environment.NewLine && c.ToString() != string.Empty && c.ToString() != " ") {
				sb += c;
			}
		}
		return sb;
	}

	/// <summary>
	/// Reads search line by line and returns the integer after the first '=' on the first line
	/// containing s, so "width=20" yields 20. If no line matches it returns 0, which gives tileMap
	/// zero size in that dimension.
	/// </summary>
	private int FindValue(string s, string search) {
		using (StringReader reader = new StringReader(search)) {
			string line;
			while ((line = reader.ReadLine()) != null) {
				if (line.Contains (s)) {
					return int.Parse (line.Split ("=" [0]) [1]);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Keys not listed are ignored. Floats are parsed with the invariant culture, so "1.5" reads
	/// the same on any device locale, and stinkautostart must be "true" or "false" in any letter
	/// case.
	/// </summary>
	private void CheckSetting(string setting, string val){
		// Only the text after the first newline in the key is kept.
		if (setting.IndexOf ("\n") != -1) {
			setting = setting.Split ("\n" [0]) [1];
		}

		switch (setting) {
			case "startrolldirection":
				startrolldirection = val.ToLower ();
				break;
			case "stinkstartspeed":
				stinkstartspeed = float.Parse (val, CultureInfo.InvariantCulture);
				break;
			case "stinkrampspeed":
				stinkrampspeed = float.Parse (val, CultureInfo.InvariantCulture);
				break;
			case "stinkmaxspeed":
				stinkmaxspeed = float.Parse (val, CultureInfo.InvariantCulture);
				break;
			case "stinkautostart":
				stinkautostart = bool.Parse (val);
				break;
			case "tutorials":
				// The value "none", in any letter case, leaves tutorialData as LoadLevel reset it;
				// any other value replaces the list with its ':'-separated parts.
				if (val.ToLower () != "none") {
					tutorialData = new List<string> ();

					string[] tutorials = val.Split(":" [0]);
					for (int i = 0; i < tutorials.Length; i++) {
						tutorialData.Add (tutorials [i]);
					}
				}
				break;
		}
	}

	#region LoadLevel 
	/// <summary>
	/// Reports progress through loaderPercent, from 0 to 0.2 after the text is read, 0.5 after the
	/// tiles are built, and 1 in LevelLoaded.
	/// </summary>
	IEnumerator LoadLevel(){
		mainController.loaderPercent = 0f;

		// Load level data
		string rawMap = string.Empty;

		if (SaveManager.OnlineEnabled) {
			// In the editor, a local copy under StreamingAssets is preferred; otherwise the map is
			// downloaded from levelURL.
			if (File.Exists (Application.streamingAssetsPath + "/Levels/World " + mainController.worldIndex + "/" + mainController.levelName + ".txt") && mainController.isEditor) {
				rawMap = File.ReadAllText (Application.streamingAssetsPath + "/Levels/World " + mainController.worldIndex + "/" + mainController.levelName + ".txt");
				yield return null;
			} else {
				// Today's date as a file time stays the same all day and changes the next day, so
				// the request URL changes once per day.
				string timestamp = "?p=" + System.DateTime.Today.ToFileTimeUtc ();
				WWW wwwLoader = new WWW (MainController.levelURL + "World%20" + mainController.worldIndex + "/" + mainController.levelName + ".txt" + timestamp);
				yield return wwwLoader;

				// On a download error, loading ends: the game fades back to the Levels scene, and
				// StopAllCoroutines with yield break stops this coroutine.
				if (wwwLoader.error == null) {
					rawMap = wwwLoader.text;
				} else {
					mainController.FadeOutToScene ("Levels");
					StopAllCoroutines ();
					yield break;
				}
			}
		} else {
			// When offline, maps come from Resources. A missing asset leaves rawMap empty, which
			// the next check sends back to Levels.
			TextAsset levelData = (TextAsset)Resources.Load ("Levels/World " + mainController.worldIndex + "/" + mainController.levelName);
			if (levelData != null) {
				rawMap = levelData.text;
			}
		}

		if (rawMap == "none" || string.IsNullOrEmpty (rawMap)) {
			mainController.FadeOutToScene ("Levels");
			StopAllCoroutines();
		} else {
			mainController.loaderPercent = 0.2f;

			//settings
			int settingsLine = 0;
			int settingsStart = -1;
			string line;

			if (rawMap.Contains ("[settings]")) {
				startrolldirection = "none";
				stinkstartspeed = 1.0f;
				stinkrampspeed = 1.0f;
				stinkmaxspeed = 1.0f;
				stinkautostart = false;
				tutorialData = new List<string> ();

				using (StringReader reader = new StringReader(rawMap)) {
					while ((line = reader.ReadLine()) != null) {
						settingsLine++;
						if (line.Contains("[settings]")) {
							settingsStart = settingsLine;
						}

						if (settingsLine >= settingsStart + 2 && settingsStart != -1) {
							if (line.Contains ("=")) {
								// A line must split into exactly two parts to be applied, so
								// "a=b=c" and "key=" are both ignored.
								string[] setting = line.Split (new string[]{ "=" }, System.StringSplitOptions.RemoveEmptyEntries);
								if (setting.Length == 2) {
									CheckSetting (setting[0], setting[1]);
								}
							} else {
								reader.Close ();
								break;
							}
						}
					}
				}
			}

			// The first lines containing these keys are used, wherever they appear in the text.
			mapWidth = FindValue ("width=", rawMap);
			mapHeight = FindValue ("height=", rawMap);

			tileMap = new TileData[mapWidth, mapHeight];

			settingsLine = 0;
			int layerStart = -1;
			string layerType = string.Empty;
			int tileXPos = 0;
			int tileYPos = 0;
			int intVal = 0;

			// Reads each [layer] block into one field of every cell. The line right after the
			// header gives the layer type after '=', the next line is skipped, and rows of
			// comma-separated codes follow until a line without a comma.
			using (StringReader reader = new StringReader(rawMap)) {
				while ((line = reader.ReadLine()) != null) {
					settingsLine++;
					if (line.Contains("[layer]")) {
						layerStart = settingsLine;
					}

					if (settingsLine == layerStart + 1 && layerStart != -1) {
						layerType = line.Split(new string[]{ "=" }, System.StringSplitOptions.RemoveEmptyEntries)[1];
						// Each layer starts filling at the top row, so the first row in the file
						// becomes y = mapHeight - 1.
						tileYPos = mapHeight - 1;
						tileXPos = 0;
					}

					if (settingsLine >= layerStart + 3 && layerStart != -1) {
						if (line.Contains(",")) {
							string[] tileVals = line.Split(","[0]);

							foreach (var val in tileVals){
								intVal = 0;
								// A cell that does not parse as an integer is skipped but still
								// advances x. With width 3, the row "1,2,3," yields a fourth empty
								// cell that moves x to 3 without writing, and then x resets for
								// the next row.
								if (int.TryParse(RemoveEmpties(val), out intVal)){
									switch (layerType) {
									case "object":
										tileMap[tileXPos, tileYPos].objectLayer = intVal;
										break;
									case "options":
										tileMap[tileXPos, tileYPos].optionsLayer = intVal;
										break;
									case "optionValues":
										tileMap[tileXPos, tileYPos].valueLayer = intVal;
										break;
									case "collision":
										tileMap[tileXPos, tileYPos].collisionLayer = intVal;
										break;
									case "background":
										tileMap[tileXPos, tileYPos].backgroundLayer = intVal;
										break;
									}
									// Each parsed cell records its own coordinates, which every
									// creation method later uses to find it in tileMap.
									tileMap[tileXPos, tileYPos].x = tileXPos;
									tileMap[tileXPos, tileYPos].y = tileYPos;
								}

								tileXPos++;
							}
							tileXPos = 0;
							tileYPos--;
						} else {
							layerStart = -1;
						}
					}
				}
			}

			StoredBossDoors1 = new List<TileData>();
			StoredBossDoors2 = new List<TileData>();
			StoredBossDoors3 = new List<TileData>();

			//loop through world
			foreach (TileData tile in tileMap){
				switch (tile.objectLayer) {
					case tSteel:
					CreateTile (tile, "Steel", 0, 0, 128);
					// Slice, shadow and spikes must follow CreateTile because they read the sprite
					// that CreateTile stored in tileMap.
					CalculateSlice (tile);
					CalculateShadow (tile);
					CalculateSpikes (tile);
						break;
					case tGrass:
					CreateTile (tile, "Grass", 0, 0, 128);
					scoring.BreakGrassTotal++;
					CalculateSlice (tile);
					CalculateShadow (tile);
					CalculateSpikes (tile);
						break;
					case tWood:
					CreateTile (tile, "Wood", 0, 0, 128);
					scoring.BreakWoodTotal++;
					CalculateSlice (tile);
					CalculateShadow (tile);
					CalculateSpikes (tile);
						break;
					case tStone:
					CreateTile (tile, "Stone", 0, 0, 128);
					scoring.BreakStoneTotal++;
					CalculateSlice (tile);
					CalculateShadow (tile);
					CalculateSpikes (tile);
						break;

					case tDoorHorizontal:
					CreateTile (tile, "HDoor", -4, 0, 128);

					// On Level_4_25, doors are grouped by their option 1 to 3 into the three
					// stored lists.
					if (mainController.levelName == "Level_4_25") {
						switch (tile.valueLayer) {
						case tOption1:
							StoredBossDoors1.Add(tile);
							break;
						case tOption2:
							StoredBossDoors2.Add(tile);
							break;
						case tOption3:
							StoredBossDoors3.Add(tile);
							break;
						}
					}
						break;
					case tDoorVertical:
					CreateTile (tile, "VDoor", -4, 0, 128);

					if (mainController.levelName == "Level_4_25") {
						switch (tile.valueLayer) {
						case tOption1:
							StoredBossDoors1.Add(tile);
							break;
						case tOption2:
							StoredBossDoors2.Add(tile);
							break;
						case tOption3:
							StoredBossDoors3.Add(tile);
							break;
						}
					}
						break;
					case tSwitch:
					CreateTile (tile, "Switch", 0, 64, 24, false, 0.5f);
						break;

					case tCoin:
					// Pickups get a trigger collider and add to their Scoring total as they are
					// placed.
					CreateTile (tile, "Coin", -1, 64, 48, true);
					scoring.CoinTotal+= 1;
						break;
					case tPea:
					CreateTile (tile, "Pea", -1, 64, 32, true);
					scoring.PeaTotal++;
						break;
					case tBomb:
					CreateTile (tile, "Bomb", -1, 64, 32, true);
					scoring.BombTotal++;
						break;
					case tLaser:
					CreateTile (tile, "Laser", -1, 64, 32, true);
					scoring.RainbowTotal++;
						break;
					case tSmartBomb:
					CreateTile (tile, "SmartBomb", -1, 64, 32, true);
					scoring.SmartBombTotal++;
						break;
					case tMissile:
					CreateTile (tile, "Missile", -1, 64, 32, true);
					scoring.MissileTotal++;
						break;
					case tGasMask:
					CreateTile (tile, "GasMask", -1, 64, 32, true);
					scoring.GasMaskTotal++;
						break;
					case tBarf:
					CreateTile (tile, "Barf", -1, 64, 32, true);
					scoring.BarfTotal++;
						break;
					case tHealth:
					CreateTile (tile, "Health", -1, 64, 32, true);
					scoring.HealthTotal++;
						break;
					case tExit:
					// The exit sits 160 above the cell's base, higher than any other tile.
					CreateTile (tile, "Exit", -1, 64 - 2, 96 + 64, false);
						break;
					case tStart:
						CreatePlayer (tile);
						break;

					case tSlug:
					CreateSlug (tile);
					scoring.SlugTotal++;
						break;
					case tStenchling:
					CreateStenchling (tile);
					scoring.StenchlingTotal++;
						break;
					case tWorm:
					CreateWorm (tile);
					scoring.WormTotal++;
						break;
				}

				// Under-layer coins and pillbugs count toward totals even when a block covers
				// them, so the totals include hidden items. The crud cell's position is recorded
				// whether or not the crud is drawn.
				switch (tile.collisionLayer) {
					case tUnderCoin:
					scoring.CoinTotal+= 1;
						break;
					case tUnderPillbug:
					scoring.PillbugNormalTotal++;
						break;
					
				case tUnderCrud:
					crudPosition = new Vector3(tile.x * 128 + 64, tile.y * 128 + 64, tile.y);
					crudData = new Vector2(tile.x, tile.y);
					break;
				}

				// Under-layer items are drawn only on cells with no object. Covered ones appear
				// later, when DestroyBlock clears the block above them.
				if (tile.objectLayer == 0){
					switch (tile.collisionLayer) {
						case tUnderCoin:
						CreateTile (tile, "Coin", -1, 64, 48, true);
							break;
						case tUnderPillbug:
						CreateTile (tile, "Pillbug", -1, 64, 24, true);
							break;
						case tUnderOneWayUp:
						CreateTile (tile, "ConveyorUp", -64, 0, 48);
							break;
						case tUnderOneWayRight:
						CreateTile (tile, "ConveyorRight", -64, 128, 48);
							break;
						case tUnderOneWayDown:
						CreateTile (tile, "ConveyorDown", -64, 0, 48);
							break;
						case tUnderOneWayLeft:
						CreateTile (tile, "ConveyorLeft", -64, 0, 48);
							break;

					case tUnderCrud:
						// Crud is drawn only when this level has one and the save slot does not
						// already hold it.
						if (Crud != null && Crud [0] != string.Empty && !SaveManager.PlayerSlots [SaveManager.CurrentSlot].Crud.Contains (Crud [0])) {
							CreateTile (tile, "Crud", -1, 64, 48, true);
						}
							break;
					}
				}

				switch (tile.optionsLayer) {
					case tArrowUp:
						// The amount is -1 when valueLayer is tOptionInfinite or not a numbered
						// option, and otherwise 1 to 12.
						CalculateMovement (tile, 1, CheckTileIntValue(tile.valueLayer));
						break;
					case tArrowRight:
						CalculateMovement (tile, 2, CheckTileIntValue(tile.valueLayer));
						break;
					case tArrowDown:
						CalculateMovement (tile, 3, CheckTileIntValue(tile.valueLayer));
						break;
					case tArrowLeft:
						CalculateMovement (tile, 4, CheckTileIntValue(tile.valueLayer));
						break;
					case tPushable:
							CalculatePushable (tile);
						break;
				}

				switch (tile.backgroundLayer) {
					case tUnderTrigger:
					CreateTile (tile, "Trigger", -32, 64, 32);
					break;
					case tStenchman:
					CreateStenchman (tile);
					break;
				}
			}

			// Hank is added once, after all tiles exist.
			if (mainController.levelName == "Level_4_25") {
				CreateHank ();
			}

			//fill in level ground
			float g_width = Mathf.Ceil(mapWidth / 3f);
			float g_height = Mathf.Ceil (mapHeight / 4f);
			for (int j = 0; j < g_height; j++) {
				for (int k = 0; k < g_width; k++) {
					CreateGround (k, j);
				}
			}

			// Draws 24 rows of steel filler above the map as one static batch of capRows *
			// mapWidth sprites. With mapHeight 10, the rows run from y = 33 * 128 + 128 = 4352
			// down to y = 10 * 128 + 128 = 1408.
			int capRows = 24;
			GameObject temp = new GameObject ("Batcher");
			temp.transform.parent = this.transform;
			temp.transform.localPosition = Vector3.zero;
			tk2dStaticSpriteBatcher batch = temp.AddComponent<tk2dStaticSpriteBatcher>();
			batch.batchedSprites = new tk2dBatchedSprite[capRows * mapWidth];

			int capNum = 0;
			int capY = mapHeight + capRows-1;

			int x = 0;
			int arrIndex = 0;
			while(arrIndex < capRows * mapWidth) {
				int[] cArr;
				// Edge columns draw from the same piece sets CalculateSlice uses for steel open on
				// the left (x == 0) or right (last column); inner columns use the fully joined
				// set.
				if (x == 0) {
					cArr = new int[]{
						8,
						14,
						20
					};
				} else if (x == mapWidth-1) {
					cArr = new int[]{
						12,
						18,
						24
					};
				} else {
					cArr = new int[]{
						9,
						10,
						11,
						15,
						16,
						17,
						21,
						22,
						23
					};
				}

				int i = cArr[UnityEngine.Random.Range(0, cArr.Length)];

				tk2dBatchedSprite temp2 = new tk2dBatchedSprite();

				temp2.spriteCollection = GameCollection;
				temp2.spriteId = GameCollection.GetSpriteIdByName ("Steel_" + tileSet + "_" + i);
				temp2.relativeMatrix.SetTRS(new Vector3(x * 128, capY * 128 + 128, capY), Quaternion.identity, Vector3.one);
				batch.batchedSprites[capNum] = temp2;

				capNum++;
				x++;

				// After the last column, the next sprite starts a new row one step lower.
				if (x > mapWidth-1) {
					x = 0;
					capY--;
				}
				arrIndex++;
			}

			// Build turns the filled array into a single combined mesh under the "Batcher" object.
			batch.Build();
			// mapWidth / 3 is integer division, so a width of 10 gives 3, CeilToInt leaves it at
			// 3, and widthNeeded becomes 4.
			CreateEndCap ((mapHeight + 1) * 128, Mathf.CeilToInt(mapWidth / 3) + 1,  mapHeight-1.5f);

			mainController.loaderPercent = 0.5f;

			// Decorations are optional, and the coroutine waits for them before LevelLoaded runs.
			if (rawMap.Contains ("[decorations]")) {
				yield return StartCoroutine (CreateDecorations(rawMap, (mapHeight-1) * 128));
			}

			LevelLoaded();
		}
	}

	/// <summary>
	/// Marks loading done, which lets LateUpdate start driving the camera, and unloads assets no
	/// longer referenced after building.
	/// </summary>
	void LevelLoaded(){
		mainController.loaderPercent = 1.0f;
		levelLoaded = true;

		Resources.UnloadUnusedAssets ();

		StartLevel ();
	}

	/// <summary>
	/// Order matters here. Boids start first, then SetCamera(true) snaps the camera and creates the
	/// stink cloud, and only then does stinkStarted decide whether stinkY rises. The map must
	/// contain a tStart cell, because player is used directly.
	/// </summary>
	public void StartLevel(){
		transform.parent = GameObject.Find ("GameUIManager").transform;

		StartBoids ();
		SetCamera (true);
		scoring.CreateScoring ();

		stinkStarted = stinkautostart;

		player.GetComponent<Player>().StartRoll(startrolldirection);

		StartCoroutine ("EnablePlayer");

		mainController.FadeIn();
		// PlayAmbient removes itself from the callback, so ambient audio starts once per fade-in.
		mainController.OnFadeInCallback += PlayAmbient;
		overlayManager.HideFade ("FadeRestart");
	}

	/// <summary>
	/// Covers the area above the map with a grid of cap sprites, each row holding widthNeeded + 1
	/// of them, 384 apart horizontally and 284 apart vertically. The first row alternates Cap-2 and
	/// Cap-3 with random horizontal flips; later rows use Cap-1 flipped at random on both axes.
	/// </summary>
	private void CreateEndCap(float y, int widthNeeded, float zPos){
		// CAP
		GameObject temp = new GameObject ("Batcher-Cap");
		temp.transform.parent = this.transform;
		temp.transform.localPosition = new Vector3(0, y, zPos);
		tk2dStaticSpriteBatcher batch = temp.AddComponent<tk2dStaticSpriteBatcher>();
		batch.batchedSprites = new tk2dBatchedSprite[widthNeeded * 16 + 1];

		int index = 2;

		int capNum = 0;
		int capY = 0;

		int x = 0;
		float w = 24 * 16;
		float h = 71 * 4;
		// The loop runs widthNeeded * 16 + 1 times, exactly the array length. With widthNeeded 4,
		// that is 65 sprites in rows of 5, giving 13 rows.
		for (int i = 0; i <= widthNeeded * 16; i++) {
			tk2dBatchedSprite temp2 = new tk2dBatchedSprite ();

			temp2.spriteCollection = GameCollection;
			Vector3 scale = Vector3.one;

			if (capY == 0) {
				temp2.spriteId = GameCollection.GetSpriteIdByName (tileSet + "-Cap-" + index);

				if (index == 2) {
					index = 3;
				} else {
					index = 2;
				}
				scale = new Vector3 (Random.value > 0.5f ? 1 : -1, 1, 1);
			} else {
				temp2.spriteId = GameCollection.GetSpriteIdByName (tileSet + "-Cap-1");
				scale = new Vector3 (Random.value > 0.5f ? 1 : -1, Random.value > 0.5f ? 1 : -1, 1);
			}
			temp2.relativeMatrix.SetTRS (new Vector3 (w * x, h * capY , 0), Quaternion.identity, scale);
			batch.batchedSprites[capNum] = temp2;

			x++;

			if (x > widthNeeded) {
				capY++;
				x = 0;
			}

			capNum++;
		}
		batch.Build();
	}

	/// <summary>
	/// Each boid receives its GameObject name ("Slug", "Stenchling" or "Worm") when started.
	/// </summary>
	private void StartBoids(){
		foreach (Boid boid in boids) {
			boid.StartBoid(boid.name);
		}
	}

	private void PlayAmbient(){
		mainController.OnFadeInCallback -= PlayAmbient;
		SoundManager.PlayAmbient ();
	}

	/// <summary>
	/// Input stays disabled for half a second after the level starts, then the voice line plays and
	/// the intro tutorial check runs.
	/// </summary>
	IEnumerator EnablePlayer(){
		yield return new WaitForSeconds (0.5f);
		SoundManager.PlaySound ("here_we_go", true, true);
		player.GetComponent<Player>().inputDisabled = false;
		player.GetComponent<Player>().CheckIntroTut ();
	}

	#endregion

	#region CreateDecorations
	/// <summary>
	/// Decorations come from Resources/Levels/Decorations as '#'-separated entries with
	/// ':'-separated fields. Field 0, with spaces removed, must occur somewhere in the level text;
	/// parsed as an integer, the same field is also the row counted from the top. Field 1 names a
	/// texture under Decorations/, and fields 3 and 4 are optional base scales that default to 1.
	/// </summary>
	IEnumerator CreateDecorations(string t, float ignoredY){
		Dictionary<string, Vector2> specialDecorations = new Dictionary<string, Vector2>(){
			{
				"pipe_v",
				new Vector2(2, 42)
			},
			{
				"pipe_h",
				new Vector2(11, 42)
			},
			{
				"arrow",
				new Vector2(4, 8)
			},
			{
				"ar_arrow",
				new Vector2(5, 4)
			},
			{
				"ar_left",
				new Vector2(8, 3)
			},
			{
				"ar_right",
				new Vector2(9.5f, 1.5f)
			},
			{
				"ar_forwards",
				new Vector2(4, 4)
			}
		};

		TextAsset levelData = (TextAsset)Resources.Load ("Levels/Decorations");

		if (levelData != null) {
			string[] settings = levelData.text.Split ("#" [0]);

			foreach (string setting in settings) {
				// for each decoration in text file
				var lineArr = setting.Split (":" [0]);

				// if this level contains a decoration
				if (t.Contains (RemoveEmpties(lineArr [0])) && RemoveEmpties(lineArr [0]) != string.Empty) {
					Vector2 petLoc = new Vector2 (0f, 0f);
					if (specialDecorations.ContainsKey (lineArr [1])) {
						petLoc = specialDecorations [lineArr [1]];
					}

					string temp2 = RemoveEmpties (lineArr [1]);

					int orienthor = int.Parse (lineArr [2]);

					Texture2D loadedTexture = Resources.Load ("Decorations/" + temp2) as Texture2D;
					GameObject loadedObj = new GameObject (temp2);
					// Parented to GameCamera, so each decoration moves with the camera.
					loadedObj.transform.parent = GameCamera.transform;
					loadedObj.transform.localPosition = new Vector3 (0, 0, 0);

					tk2dSprite tempSprite = loadedObj.AddComponent<tk2dSprite> ();
					tk2dSpriteFromTexture tempTexture = loadedObj.AddComponent<tk2dSpriteFromTexture> ();
					tempTexture.texture = loadedTexture;
					tempTexture.spriteCollectionSize.pixelsPerMeter = 1f;
					tempTexture.forceTextureScale = false;
					tempTexture.ForceBuild ();
					tempSprite.SortingOrder = 4;

					AutoScaleTexture temp3 = loadedObj.AddComponent<AutoScaleTexture> ();
					temp3.baseScale.x = lineArr.Length > 3 ? float.Parse (lineArr [3], CultureInfo.InvariantCulture) : 1f;
					temp3.baseScale.y = lineArr.Length > 4 ? float.Parse (lineArr [4], CultureInfo.InvariantCulture) : 1f;

					// Scales the sprite uniformly by the smaller ratio so its larger half-extent
					// becomes 6. Extents of 120 by 60 give ratios 0.05 and 0.1, so 0.05 is used.
					float widthMetersToObjectPixels = 6f / tempSprite.GetBounds ().extents.x;
					float heightMetersToObjectPixels = 6f / tempSprite.GetBounds ().extents.y;
					if (widthMetersToObjectPixels < heightMetersToObjectPixels) {
						loadedObj.transform.localScale = new Vector3 (widthMetersToObjectPixels, widthMetersToObjectPixels, 1);
					} else {
						loadedObj.transform.localScale = new Vector3 (heightMetersToObjectPixels, heightMetersToObjectPixels, 1);
					}

					int cProg = 0;
					using (StringReader reader = new StringReader(setting)) {
						string contents;
						while ((contents = reader.ReadLine()) != null) {
							cProg++;
							// From the entry's fourth line on, each comma-separated value above 0
							// marks the cell in that column on the entry's row. Every such line
							// writes to the same row, since areaIndex restarts per line while the
							// row comes from field 0.
							if (cProg >= 4){
								string[] vals = contents.Split ("," [0]);
								int areaIndex = 0;
								foreach (string val in vals) {
									if (int.Parse (val) > 0) {
										tileMap [areaIndex, mapHeight - 1 - int.Parse(lineArr[0])].decorationExists = true;
										tileMap [areaIndex, mapHeight - 1 - int.Parse(lineArr[0])].decoration = loadedObj;
									}
									areaIndex++;
								}
							}
						}
					}
				}
			}
		}

		yield return null;
	}
	#endregion

	#region CreateTile
	/// <summary>
	/// Maps option codes to counts 1 to 12. tOptionInfinite and any unlisted code, including 0,
	/// return -1, which gates and switches treat as no channel and movement treats as an unlimited
	/// amount.
	/// </summary>
	private int CheckTileIntValue(int check){
		int value = -1;
		switch (check) {
			case tOption1:
				value = 1;
				break;
			case tOption2:
				value = 2;
				break;
			case tOption3:
				value = 3;
				break;
			case tOption4:
				value = 4;
				break;
			case tOption5:
				value = 5;
				break;
			case tOption6:
				value = 6;
				break;
			case tOption7:
				value = 7;
				break;
			case tOption8:
				value = 8;
				break;
			case tOption9:
				value = 9;
				break;
			case tOption10:
				value = 10;
				break;
			case tOption11:
				value = 11;
				break;
			case tOption12:
				value = 12;
				break;
			case tOptionInfinite:
				value = -1;
				break;
		}
		return value;
	}

	/// <summary>
	/// Stands the player 24 above the cell's base and centred in x, so cell (2, 3) gives (320, 408,
	/// 3).
	/// </summary>
	private void CreatePlayer(TileData data){
		player = Instantiate (player_prefab);
		player.name = "Player";
		player.transform.parent = this.transform;
		player.transform.localPosition = new Vector3 (data.x * 128 + 64, data.y * 128 + 24, data.y);

		Player playerInfo = player.GetComponent<Player> ();
		playerInfo.x = data.x;
		playerInfo.y = data.y;
	}

	/// <summary>
	/// Places a tile at (x * 128 + xOffset, y * 128 + yOffset, y + zOffset), so a coin at (3, 5)
	/// sits at (448, 688, 5). Most tiles store their sprite as the cell's objectSprite; Help_Icon
	/// uses backgroundSprite instead, because it shares a cell with objects.
	/// </summary>
	private void CreateTile(TileData data, string type, int sorting, int xOffset = 0, int yOffset = 0, bool collider = false, float zOffset = 0){
		GameObject tile = new GameObject ("Tile");

		tile.transform.parent = this.transform;
		tile.transform.localPosition = new Vector3 (data.x * 128 + xOffset, data.y * 128 + yOffset, data.y + zOffset);

		int spriteName = 0;

		var levelBlock = string.Empty;

		Block blockScript;

		switch (type) {
			case "Steel":
			levelBlock = "Steel_" + tileSet + "_38";
				// Steel gets hp -1, and unlike the breakable blocks it is given no maxhp.
				blockScript = tile.AddComponent<Block> ();
				blockScript.scoring = scoring;
				blockScript.levelLoader = this;
				blockScript.hp = -1;
				blockScript.x = data.x;
				blockScript.y = data.y;
				blockScript.objectType = "Steel";
				break;
			case "Grass":
			levelBlock = "Grass_1_1";
				blockScript = tile.AddComponent<Block> ();
				blockScript.scoring = scoring;
				blockScript.levelLoader = this;
				blockScript.hp = 4;
				blockScript.maxhp = 4;
				blockScript.x = data.x;
				blockScript.y = data.y;
				blockScript.objectType = "Grass";
				break;
			case "Wood":
				// Random.Range with int bounds excludes the maximum, so wood and stone pick
				// variant 1, 2 or 3.
				spriteName = UnityEngine.Random.Range (1, 4);
				levelBlock = "Wood-Walls_" + spriteName;
				blockScript = tile.AddComponent<Block> ();
				blockScript.scoring = scoring;
				blockScript.levelLoader = this;
				blockScript.hp = 2;
				blockScript.maxhp = 2;
				blockScript.x = data.x;
				blockScript.y = data.y;
				blockScript.objectType = "Wood";
				break;
			case "Stone":
				spriteName = UnityEngine.Random.Range (1, 4);
				levelBlock = "Stone-Walls_" + spriteName;
				blockScript = tile.AddComponent<Block> ();
				blockScript.scoring = scoring;
				blockScript.levelLoader = this;
				blockScript.hp = 2;
				blockScript.maxhp = 2;
				blockScript.x = data.x;
				blockScript.y = data.y;
				blockScript.objectType = "Stone";
				break;
			case "HDoor":
				levelBlock = "Gate-Hor";
				break;
			case "VDoor":
				levelBlock = "Gate-Vert";
				break;
			case "Switch":
				levelBlock = "switch-base";
				break;
			case "Crud":
				levelBlock = "Crud";
				break;
			case "Coin":
				levelBlock = "Coin";
				break;
			case "Pillbug":
				levelBlock = "Pillbug";
				break;
			case "Pea":
				levelBlock = "Pea_Icon";
				// Pickups whose valueLayer is tOptionInfinite get WeaponRespawn; SmartBomb,
				// GasMask and Health never do.
				if ( data.valueLayer == tOptionInfinite ){
					tile.AddComponent<WeaponRespawn> ();
				}
				break;
			case "Bomb":
				levelBlock = "Bomb_Icon";
				if (data.valueLayer == tOptionInfinite) {
					tile.AddComponent<WeaponRespawn> ();
				}
				break;
			case "Laser":
				levelBlock = "Laser_Icon";
				if (data.valueLayer == tOptionInfinite){
					tile.AddComponent<WeaponRespawn> ();
				}
				break;
			case "SmartBomb":
				levelBlock = "SmartBomb_Icon";
				break;
			case "Missile":
				levelBlock = "Missile_Icon";
				if (data.valueLayer == tOptionInfinite) {
					tile.AddComponent<WeaponRespawn> ();
				}
					break;
			case "GasMask":
				levelBlock = "GasMask_Icon";
				break;
			case "Barf":
				levelBlock = "Barf_Icon";
				if (data.valueLayer == tOptionInfinite) {
					tile.AddComponent<WeaponRespawn> ();
				}
				break;
			case "Health":
				levelBlock = "Health_Icon";
				break;
			case "Exit":
				levelBlock = "warphole0001";
				break;
			case "ConveyorUp":
				levelBlock = "Conveyor-Belts_01";
				break;
			case "ConveyorRight":
				levelBlock = "Conveyor-Belts_02";
				break;
			case "ConveyorDown":
				levelBlock = "Conveyor-Belts_03";
				break;
			case "ConveyorLeft":
				levelBlock = "Conveyor-Belts_04";
				break;
			case "Trigger":
				levelBlock = "Help_Icon";
				break;
		}

		// Conveyors are pushed one unit further back in z than other tiles on the same row.
		if (type.Contains ("Conveyor")) {
			tile.transform.localPosition = tile.transform.localPosition + Vector3.forward;
		}

		// Trigger-only box 64 by 64 in plan and 512 deep, with a kinematic rigidbody so trigger
		// events are raised without physics moving it.
		if (collider == true) {
			tile.AddComponent<BoxCollider>();
			BoxCollider boxCollider = tile.GetComponent<BoxCollider> ();
			boxCollider.isTrigger = true;
			boxCollider.size = new Vector3 (64, 64, 512);
			tile.AddComponent<Rigidbody>();
			tile.GetComponent<Rigidbody> ().isKinematic = true;
			tile.GetComponent<Rigidbody> ().useGravity = false;
		}

		tk2dSprite tempSprite = null;

		if (levelBlock != "Crud") {
			tile.AddComponent<tk2dSprite>();
			tempSprite = tile.GetComponent<tk2dSprite>();
		
			// The sprite is set only when GameCollection has that name. Pillbug, Exit and Trigger
			// are then set or adjusted below.
			if (GameCollection.GetSpriteDefinition(levelBlock) != null) {
				tempSprite.SetSprite(GameCollection, levelBlock);
				tempSprite.SortingOrder = sorting;
			}

			if (levelBlock == "Help_Icon") {
				// The help icon is made fully transparent when a block covers its cell.
				if (tileMap [data.x, data.y].objectLayer != 0) {
					tempSprite.color = new Color(1, 1, 1, 0);
				}
				tileMap [data.x, data.y].backgroundSprite = tempSprite;
			} else {
				tileMap [data.x, data.y].objectSprite = tempSprite;
			}
		}

		if (levelBlock == "Crud") {
			tile.name = "Crud";
			tk2dSprite tempSprite2 = tile.AddComponent<tk2dSprite>();

			tileMap [data.x, data.y].objectSprite = tempSprite2;

			tk2dSpriteFromTexture tempTexture = tile.AddComponent<tk2dSpriteFromTexture> ();
			tempTexture.texture = Resources.Load ("Crud/" + Crud [0]) as Texture2D;
			tempTexture.spriteCollectionSize.pixelsPerMeter = 1f;
			tempTexture.ForceBuild ();
			tempSprite2.SortingOrder = sorting;

			// The crud sprite is scaled uniformly so its larger half-extent becomes 64, using the
			// same smaller-ratio rule as decorations.
			float widthMetersToObjectPixels = 64f / tempSprite2.GetBounds ().extents.x;
			float heightMetersToObjectPixels = 64f / tempSprite2.GetBounds ().extents.y;
			if (widthMetersToObjectPixels < heightMetersToObjectPixels) {
				tempSprite2.scale = new Vector3 (widthMetersToObjectPixels, widthMetersToObjectPixels, 1f);
			} else {
				tempSprite2.scale = new Vector3 (heightMetersToObjectPixels, heightMetersToObjectPixels, 1f);
			}
		}

		// The base pillbug renderer is hidden; the visible pillbug is the animated "Eyes" and
		// "Shake" children plus a looping chatter sound.
		if (levelBlock == "Pillbug") {
			tempSprite.SetSprite (PillbugCollection, "Pilbug Scared Bod0001");
			tile.GetComponent<Renderer>().enabled = false;
			GameObject obj2 = new GameObject ("Eyes");
			obj2.transform.parent = tile.transform;
			obj2.transform.localPosition = new Vector3 (0, 0, -1f);
			obj2.AddComponent<tk2dSprite>();
			tk2dSprite tempSprite3 = obj2.GetComponent<tk2dSprite>();
			tempSprite3.SetSprite (PillbugCollection, "Pilbug Scared Face0001");
			tempSprite3.SortingOrder = 1;

			obj2.AddComponent<tk2dSpriteAnimator>();
			tk2dSpriteAnimator tempSprite4 = obj2.GetComponent<tk2dSpriteAnimator>();
			tempSprite4.Library = PillbugAnimation;
			tempSprite4.Play ("eyes");

			obj2 = new GameObject ("Shake");
			obj2.transform.parent = tile.transform;
			obj2.transform.localPosition = new Vector3 (0, 0, 0f);
			obj2.AddComponent<tk2dSprite>();
			tempSprite3 = obj2.GetComponent<tk2dSprite>();
			tempSprite3.SetSprite (PillbugCollection, "Pilbug Scared Bod0001");
			tempSprite3.SortingOrder = 1;

			obj2.AddComponent<tk2dSpriteAnimator>();
			tempSprite4 = obj2.GetComponent<tk2dSpriteAnimator>();
			tempSprite4.Library = PillbugAnimation;
			tempSprite4.Play ("shake");

			AddAmbientNoise (tile, "scared_chatter_loop", 64, 256);
		} else if (levelBlock == "warphole0001") {
			// Level_4_25 replaces the portal with a trophy and an idle princess sprite above it.
			if (mainController.levelName == "Level_4_25") {
				tempSprite.SetSprite (PrincessCollection, "trophy");
				tempSprite.SortingOrder = sorting;

				GameObject pSprite = new GameObject ("Princess");
				pSprite.transform.parent = tile.transform;
				pSprite.transform.localPosition = new Vector3 (5, 90, 1f);
				pSprite.AddComponent<tk2dSprite>();
				tk2dSprite tempSprite3 = pSprite.GetComponent<tk2dSprite>();
				tempSprite3.SetSprite (PrincessCollection, "Poli0001");
				tempSprite3.SortingOrder = 1;

				pSprite.AddComponent<tk2dSpriteAnimator>();
				tk2dSpriteAnimator tempSprite4 = pSprite.GetComponent<tk2dSpriteAnimator>();
				tempSprite4.Library = PrincessAnimation;
				tempSprite4.Play ("Idle");
			} else {
				tempSprite.SetSprite (PortalCollection, levelBlock);
				tempSprite.SortingOrder = sorting;
				tempSprite.scale = new Vector3(0.9f, 1.0f, 1.0f);

				tile.AddComponent<tk2dSpriteAnimator> ();
				tk2dSpriteAnimator tempAnimator = tile.GetComponent<tk2dSpriteAnimator> ();
				tempAnimator.Library = PortalAnimation;
				tempAnimator.Play ("idle");
			}

			// Recorded as a world position for the stink kill check in SetCamera.
			ExitPosition = tile.transform.position;
		} else if (levelBlock == "Conveyor-Belts_01") {
			tile.AddComponent<tk2dSpriteAnimator> ();
			tk2dSpriteAnimator tempAnimator = tile.GetComponent<tk2dSpriteAnimator> ();
			tempAnimator.Library = ConveyorAnimation;
			tempAnimator.Play ("up");
			
		} else if (levelBlock == "Conveyor-Belts_02") {
			// The right conveyor mirrors the tile horizontally and plays the "left" clip.
			tile.transform.localScale = new Vector3 (-1f, 1f, 1f);

			tile.AddComponent<tk2dSpriteAnimator> ();
			tk2dSpriteAnimator tempAnimator = tile.GetComponent<tk2dSpriteAnimator> ();
			tempAnimator.Library = ConveyorAnimation;
			tempAnimator.Play ("left");
			
		} else if (levelBlock == "Conveyor-Belts_03") {
			tile.AddComponent<tk2dSpriteAnimator> ();
			tk2dSpriteAnimator tempAnimator = tile.GetComponent<tk2dSpriteAnimator> ();
			tempAnimator.Library = ConveyorAnimation;
			tempAnimator.Play ("down");
			
		} else if (levelBlock == "Conveyor-Belts_04") {
			tile.AddComponent<tk2dSpriteAnimator> ();
			tk2dSpriteAnimator tempAnimator = tile.GetComponent<tk2dSpriteAnimator> ();
			tempAnimator.Library = ConveyorAnimation;
			tempAnimator.Play ("left");

		} else if (levelBlock == "Gate-Hor"){
			// A door without a numbered channel is removed, and its cell is cleared so later
			// checks see an empty cell. Otherwise its laser is tinted with doorColors[channel -
			// 1], so channel 1 uses the first colour.
			if (CheckTileIntValue (data.valueLayer) == -1) {
				Destroy(tile);
				tileMap[data.x, data.y].objectLayer = 0;
				tileMap[data.x, data.y].objectSprite = null;
			} else {
				GameObject laserSprite = new GameObject ("laser");
				laserSprite.transform.parent = tile.transform;
				laserSprite.transform.localPosition = new Vector3 (0, 0, 0);

				tempSprite = laserSprite.AddComponent<tk2dSprite> ();
				tempSprite.SetSprite (GameCollection, "Laser-Hor-1");
				tempSprite.SortingOrder = 2;
				tempSprite.color = doorColors [CheckTileIntValue (data.valueLayer) - 1];

				laserSprite.AddComponent<Laser> ();

				GameObject obj2 = new GameObject ("laserhum");
				obj2.transform.parent = tile.transform;
				obj2.transform.localPosition = new Vector3 (64, -96, 0);

				AddAmbientNoise (obj2, "electric_gate_loop", 64, 196);
			}
		} else if (levelBlock == "Gate-Vert"){
			if (CheckTileIntValue (data.valueLayer) == -1) {
				Destroy(tile);
				tileMap[data.x, data.y].objectLayer = 0;
				tileMap[data.x, data.y].objectSprite = null;
			} else {
				GameObject laserSprite = new GameObject ("laser");
				laserSprite.transform.parent = tile.transform;
				laserSprite.transform.localPosition = new Vector3 (0, 0, 0);

				tempSprite = laserSprite.AddComponent<tk2dSprite> ();
				tempSprite.SetSprite (GameCollection, "Laser-Vert-1");
				tempSprite.SortingOrder = 2;
				tempSprite.color = doorColors [CheckTileIntValue (data.valueLayer) - 1];

				laserSprite.AddComponent<Laser> ();

				GameObject obj2 = new GameObject ("laserhum");
				obj2.transform.parent = tile.transform;
				obj2.transform.localPosition = new Vector3 (64, -96, 0);

				AddAmbientNoise (obj2, "electric_gate_loop", 64, 196);
			}
		} else if (levelBlock == "switch-base"){
			// A switch needs a channel too. It shows the "on" child tinted to the channel colour,
			// with the "off" child created but inactive.
			if (CheckTileIntValue (data.valueLayer) == -1) {
				Destroy(tile);
				tileMap[data.x, data.y].objectLayer = 0;
				tileMap[data.x, data.y].objectSprite = null;
			} else {
				tempSprite.SortingOrder = -32;

				GameObject obj2 = new GameObject ("on");
				obj2.transform.parent = tile.transform;
				obj2.transform.localPosition = new Vector3 (0, 0, 0);

				tempSprite = obj2.AddComponent<tk2dSprite> ();
				tempSprite.SetSprite (GameCollection, "switch-up");
				tempSprite.SortingOrder = -31;
				tempSprite.color = doorColors [CheckTileIntValue (data.valueLayer) - 1];
			
				GameObject obj3 = new GameObject ("off");
				obj3.transform.parent = tile.transform;
				obj3.transform.localPosition = new Vector3 (0, 0, 0);

				tempSprite = obj3.AddComponent<tk2dSprite> ();
				tempSprite.SetSprite (GameCollection, "switch-down");
				tempSprite.SortingOrder = -31;
				tempSprite.color = doorColors [CheckTileIntValue (data.valueLayer) - 1];

				obj3.SetActive (false);
			}
		} else if (levelBlock == "Help_Icon" && mainController.levelName == "Level_4_25") {
			tempSprite.color = new Color (1, 1, 1, 0);
		}
	}
	#endregion

	#region LoadCrud
	/// <summary>
	/// Finds this level's entry in Resources/Crud/crud by comparing field 0, with spaces removed,
	/// to the level name, and stops at the first match. The crud HUD is shown only when one is
	/// found. Both HUD sprites are scaled so their larger half-extent is 12, and the fill is reset
	/// to full scale when the save slot already holds this crud.
	/// </summary>
	void LoadCrud(){
		Crud = new string[3] {string.Empty, string.Empty, string.Empty};
		TextAsset levelData = (TextAsset)Resources.Load ("Crud/crud", typeof(TextAsset));
		if (levelData != null) {
			string[] critters = levelData.text.Split ("#" [0]);

			foreach (string critter in critters) {
				// for each critter in text file
				var lineArr = critter.Split (":" [0]);
				string critterLevel = RemoveEmpties (lineArr [0]);

				// if this level contains a crud
				if (critterLevel == mainController.levelName) {
					Crud = new string[3]{ lineArr [1], lineArr [2], lineArr [3] };

					break;
				}
			}
		}

		gameuimanager.crudhud.SetActive (false);

		if (Crud != null && Crud [0] != string.Empty) {
			gameuimanager.crudhud.SetActive (true);		
			tk2dSpriteFromTexture tempTexture = gameuimanager.crudhud.transform.Find("Fill").GetComponent<tk2dSpriteFromTexture> ();
			tk2dSpriteFromTexture tempTexture2 = gameuimanager.crudhud.GetComponent<tk2dSpriteFromTexture> ();
			tk2dSprite tempSprite = gameuimanager.crudhud.transform.Find("Fill").GetComponent<tk2dSprite> ();
			tk2dSprite tempSprite2 = gameuimanager.crudhud.GetComponent<tk2dSprite> ();
			tempTexture.texture = Resources.Load ("Crud/" + Crud [0]) as Texture2D;
			tempTexture.spriteCollectionSize.pixelsPerMeter = 1f;
			tempTexture.ForceBuild ();
			tempTexture2.texture = Resources.Load ("Crud/" + Crud [0]) as Texture2D;
			tempTexture2.spriteCollectionSize.pixelsPerMeter = 1f;
			tempTexture2.ForceBuild ();
			float widthMetersToObjectPixels = 12f / tempSprite.GetBounds ().extents.x;
			float heightMetersToObjectPixels = 12f / tempSprite.GetBounds ().extents.y;
			if (widthMetersToObjectPixels < heightMetersToObjectPixels) {
				tempSprite.scale = new Vector3 (widthMetersToObjectPixels, widthMetersToObjectPixels, 1f);
			} else {
				tempSprite.scale = new Vector3 (heightMetersToObjectPixels, heightMetersToObjectPixels, 1f);
			}
			widthMetersToObjectPixels = 12f / tempSprite2.GetBounds ().extents.x;
			heightMetersToObjectPixels = 12f / tempSprite2.GetBounds ().extents.y;
			if (widthMetersToObjectPixels < heightMetersToObjectPixels) {
				tempSprite2.scale = new Vector3 (widthMetersToObjectPixels, widthMetersToObjectPixels, 1f);
			} else {
				tempSprite2.scale = new Vector3 (heightMetersToObjectPixels, heightMetersToObjectPixels, 1f);
			}

			if (SaveManager.PlayerSlots [SaveManager.CurrentSlot].Crud.Contains (Crud [0])) {
				tempTexture.gameObject.transform.localScale = new Vector3(1,1,1);
			}
		}
	}
	#endregion

	#region Ambient Noise
	/// <summary>
	/// Adds a fully 3D source that fades linearly from minDist to maxDist, with no Doppler and
	/// effects bypassed. Every name except the three one-shot sounds is set to loop, stopped and
	/// registered in SoundManager.ambientSounds for PlayAmbient to start later.
	/// </summary>
	private void AddAmbientNoise(GameObject source, string noiseName, float minDist, float maxDist){
		AudioSource tempSound = source.AddComponent<AudioSource>();
		tempSound.spatialBlend = 1f;
		tempSound.bypassEffects = true;
		tempSound.bypassListenerEffects = true;
		tempSound.bypassReverbZones = true;
		tempSound.clip = Resources.Load ("Sounds/Ambient/" + noiseName) as AudioClip;

		tempSound.minDistance = minDist;
		tempSound.maxDistance = maxDist;
		tempSound.rolloffMode = AudioRolloffMode.Linear;
		tempSound.dopplerLevel = 0;
		tempSound.spread = 360;

		if (noiseName != "worm" && noiseName != "stenchmen_cannon_fire" && noiseName != "hank_fire") {
			tempSound.loop = true;
			tempSound.Stop ();

			SoundManager.ambientSounds.Add (tempSound);
		}
	}
	#endregion

	/// <summary>
	/// Cell (k, j) of the 3-by-4-tile ground grid, centred at (k * 384 + 192, j * 512 + 256) and
	/// pushed back to z 1024.
	/// </summary>
	private void CreateGround(int x, int y){
		GameObject temp = new GameObject ("Ground");
		temp.transform.parent = this.transform;
		temp.transform.localPosition = new Vector3(x * 384 + 192, y * 512 + 256, 1024);

		temp.AddComponent<tk2dSprite> ();
		tk2dSprite sprite = temp.GetComponent<tk2dSprite> ();
		sprite.SetSprite (GameCollection, "Ground");
	}

	#region CreateSlug
	/// <summary>
	/// With scale 0.6, trueScale is 1.4, so the local box is 179.2 wide. Multiplied by 0.6, that
	/// comes to about 107.5 in world size. The box centre is lowered 32 below the sprite's centre.
	/// </summary>
	private void CreateSlug(TileData data){
		GameObject temp = new GameObject ("Slug");
		temp.transform.localScale = new Vector3(0.6f, 0.6f, 1);
		temp.transform.parent = this.transform;
		temp.transform.localPosition = new Vector3 (data.x * 128 + 64, data.y * 128 + 64, data.y);
		float trueScale = 1.0f + (1.0f - temp.transform.localScale.x);
		temp.AddComponent<BoxCollider>();
		BoxCollider boxCollider = temp.GetComponent<BoxCollider> ();
		boxCollider.isTrigger = true;
		boxCollider.center = new Vector3(0, -32, 0);
		boxCollider.size = new Vector3 (128 * trueScale, 128 * trueScale, 512);
		temp.AddComponent<Rigidbody>();
		Rigidbody rigidBody = temp.GetComponent<Rigidbody> ();
		rigidBody.isKinematic = true;
		rigidBody.useGravity = false;

		temp.AddComponent<tk2dSprite> ();
		tk2dSprite sprite = temp.GetComponent<tk2dSprite> ();
		sprite.SetSprite (SlugCollection, "Slug_Forward_0036");
		sprite.SortingOrder = 32;

		temp.AddComponent<tk2dSpriteAnimator> ();
		tk2dSpriteAnimator tempAnimator = temp.GetComponent<tk2dSpriteAnimator> ();
		tempAnimator.Library = SlugAnimation;
		tempAnimator.Play ("Forward");

		temp.AddComponent<Boid> ();
		Boid boid = temp.GetComponent<Boid> ();
		boid.x = data.x;
		boid.y = data.y;
		boids.Add (boid);

		AddAmbientNoise (temp, "snail_trail_loop", 128, 512);
	}
	#endregion

	#region CreateStench
	private void CreateStenchling(TileData data){
		GameObject temp = new GameObject ("Stenchling");
		temp.transform.localScale = new Vector3(0.6f, 0.6f, 1);
		temp.transform.parent = this.transform;
		temp.transform.localPosition = new Vector3 (data.x * 128 + 64, data.y * 128 + 64, data.y);
		float trueScale = 1.0f + (1.0f - temp.transform.localScale.x);
		temp.AddComponent<BoxCollider>();
		BoxCollider boxCollider = temp.GetComponent<BoxCollider> ();
		boxCollider.isTrigger = true;
		boxCollider.center = new Vector3(0, -32, 0);
		boxCollider.size = new Vector3 (128 * trueScale, 128 * trueScale, 512);
		temp.AddComponent<Rigidbody>();
		Rigidbody rigidBody = temp.GetComponent<Rigidbody> ();
		rigidBody.isKinematic = true;
		rigidBody.useGravity = false;

		temp.AddComponent<tk2dSprite> ();
		tk2dSprite sprite = temp.GetComponent<tk2dSprite> ();
		sprite.SetSprite (StenchlingCollection, "StenchFrntWk0001");
		sprite.SortingOrder = 32;

		temp.AddComponent<tk2dSpriteAnimator> ();
		tk2dSpriteAnimator tempAnimator = temp.GetComponent<tk2dSpriteAnimator> ();
		tempAnimator.Library = StenchlingAnimation;
		tempAnimator.Play ("Forward");

		temp.AddComponent<Boid> ();
		Boid boid = temp.GetComponent<Boid> ();
		boid.x = data.x;
		boid.y = data.y;
		boids.Add (boid);

		AddAmbientNoise (temp, "stenchling_walk_loop", 128, 512);
	}

	/// <summary>
	/// Sits 108 above the cell centre. It depends on the same cell's object being a block already
	/// created earlier in the LoadLevel pass, because StartStenchman is called on that block's
	/// Block component.
	/// </summary>
	private void CreateStenchman(TileData data){
		GameObject temp = Instantiate(stenchmanPrefab);
		temp.name = "Stenchman";
		temp.transform.parent = this.transform;
		temp.transform.localPosition = new Vector3 (data.x * 128 + 64, data.y * 128 + 64 + 108, data.y);
		tk2dSprite tempSprite = temp.GetComponent<tk2dSprite> ();

		tileMap[data.x, data.y].backgroundSprite = tempSprite;
		tileMap[data.x, data.y].objectSprite.GetComponent<Block>().StartStenchman();

		AddAmbientNoise (temp, "stenchmen_cannon_fire", 128, ambientScreenWidth);
	}

	/// <summary>
	/// Hank is placed at a fixed local position (768, 2400, -16) rather than from a map cell. The
	/// firing sound is attached to its "Shooter1" child.
	/// </summary>
	private void CreateHank(){
		GameObject temp = Instantiate(hankPrefab);
		temp.name = "Hank";
		temp.transform.parent = this.transform;
		temp.transform.localPosition = new Vector3 (768, 2400, -16);

		AddAmbientNoise (temp, "hank_vehicle_loop", 128, 1024);
		AddAmbientNoise (temp.transform.Find ("Shooter1").gameObject, "hank_fire", 128, ambientScreenWidth);
	}
	#endregion

	#region CreateWorm
	/// <summary>
	/// A worm is built from a back sprite stored as the cell's objectSprite, plus Body, Cover,
	/// Closed and Mask children on layer 1. "Closed" starts with y scale 0, so it has no visible
	/// height until scaled. The 128 by 320 mask anchored at upper centre clips what is drawn inside
	/// the hole.
	/// </summary>
	private void CreateWorm(TileData data){
		GameObject temp = new GameObject ("Worm");
		temp.transform.localScale = new Vector3(1, 1, 1);
		temp.transform.parent = this.transform;
		temp.transform.localPosition = new Vector3 (data.x * 128 + 64, data.y * 128 + 0, data.y + 0.25f);
		temp.layer = 1;
		float trueScale = 1.0f + (1.0f - temp.transform.localScale.x);
		temp.AddComponent<BoxCollider>();
		BoxCollider boxCollider = temp.GetComponent<BoxCollider> ();
		boxCollider.isTrigger = true;
		boxCollider.center = new Vector3(0, 0, 0);
		boxCollider.size = new Vector3 (96 * trueScale, 96 * trueScale, 512);
		temp.AddComponent<Rigidbody>();
		Rigidbody rigidBody = temp.GetComponent<Rigidbody> ();
		rigidBody.isKinematic = true;
		rigidBody.useGravity = false;

		temp.AddComponent<tk2dSprite> ();
		tk2dSprite sprite = temp.GetComponent<tk2dSprite> ();
		sprite.SetSprite (WormCollection, "WormholeBack");
		sprite.SortingOrder = -64;

		tileMap[data.x, data.y].objectSprite = sprite;

		temp.AddComponent<Boid> ();
		Boid boid = temp.GetComponent<Boid> ();
		boid.x = data.x;
		boid.y = data.y;
		boids.Add (boid);

		AddAmbientNoise (temp, "worm", 128, 512);

		GameObject obj = new GameObject ("Body");
		obj.transform.parent = temp.transform;
		obj.transform.localPosition = new Vector3 (-5, -185, -0.1f);
		obj.layer = 1;
		sprite = obj.AddComponent<tk2dSprite> ();
		sprite.SetSprite (WormCollection, "WDefault0001");
		sprite.SortingOrder = 0;
		tk2dSpriteAnimator tempAnimator = obj.AddComponent<tk2dSpriteAnimator>();
		tempAnimator.Library = WormAnimation;
		tempAnimator.Play ("Idle");

		obj = new GameObject ("Cover");
		obj.transform.parent = temp.transform;
		obj.transform.localPosition = new Vector3 (0, -1, -0.2f);
		obj.layer = 1;

		sprite = obj.AddComponent<tk2dSprite> ();
		sprite.SetSprite (WormCollection, "WormholeFront");
		sprite.SortingOrder = 0;

		obj = new GameObject ("Closed");
		obj.transform.parent = temp.transform;
		obj.transform.localPosition = new Vector3 (0, -30, -0.1f);
		obj.transform.localScale = new Vector3 (1f, 0, 1);
		obj.layer = 1;
		sprite = obj.AddComponent<tk2dSprite> ();
		sprite.SetSprite (WormCollection, "WormholeClose");
		sprite.scale = new Vector3 (1.62f, 1.68f, 1);
		sprite.SortingOrder = -32;

		obj = new GameObject ("Mask");
		obj.transform.parent = temp.transform;
		obj.transform.localPosition = new Vector3 (0, -28, -0.05f);
		obj.layer = 1;

		tk2dUIMask mask = obj.AddComponent<tk2dUIMask> ();
		mask.anchor = tk2dBaseSprite.Anchor.UpperCenter;
		mask.size = new Vector2 (128, 320);
		mask.GetComponent<Renderer> ().material = MaskMaterial;
		mask.createBoxCollider = false;
		mask.depth = 0.1f;
		mask.Build();
	}
	#endregion

	#region CalculatePaths
	/// <summary>
	/// Picks the edge sprite for a grass or steel block from which of its four neighbours join it.
	/// A neighbour joins when it has the same objectLayer and no options code. Above the top row
	/// counts as joined; the other map edges do not. All 16 combinations map to a value. Wood and
	/// stone keep value 0, and their sprite names match neither branch at the end, so they are left
	/// unchanged.
	/// </summary>
	private void CalculateSlice(TileData data){
		bool top = false;
		bool right = false;
		bool bottom = false;
		bool left = false;

		if (data.y + 1 < mapHeight) {
			if (tileMap [data.x, data.y + 1].objectLayer == data.objectLayer) {
				top = true;
				if (tileMap [data.x, data.y + 1].optionsLayer != 0) {
					top = false;
				}
			}
		} else {
			top = true;
		}
		if (data.y - 1 >= 0 && tileMap [data.x, data.y - 1].objectLayer == data.objectLayer) {
			bottom = true;
			if (tileMap [data.x, data.y - 1].optionsLayer != 0) {
				bottom = false;
			}
		}

		if (data.x + 1 < mapWidth && tileMap [data.x + 1, data.y].objectLayer == data.objectLayer) {
			right = true;
			if (tileMap [data.x + 1, data.y].optionsLayer != 0) {
				right = false;
			}
		}
		if (data.x - 1 >= 0 && tileMap [data.x - 1, data.y].objectLayer == data.objectLayer) {
			left = true;
			if (tileMap [data.x - 1, data.y].optionsLayer != 0) {
				left = false;
			}
		}

		int value = 0;

		// Example: grass with grass to the right and below, and open cells above and to the left
		// inside the map, has top false, right true, bottom true and left false, so value is 2.
		if (data.objectLayer == tGrass) {
			if (top == false && right == false && bottom == false && left == false) {
				value = 1;
			} else if (top == false && right == true && bottom == true && left == false) {
				value = 2;
			} else if (top == false && right == true && bottom == true && left == true) {
				value = 3;
			} else if (top == false && right == false && bottom == true && left == true) {
				value = 4;
			} else if (top == false && right == false && bottom == true && left == false) {
				value = 5;
			} else if (top == true && right == true && bottom == true && left == false) {
				value = 6;
			} else if (top == true && right == true && bottom == true && left == true) {
				value = 7;
			} else if (top == true && right == false && bottom == true && left == true) {
				value = 8;
			} else if (top == true && right == false && bottom == true && left == false) {
				value = 9;
			} else if (top == true && right == true && bottom == false && left == false) {
				value = 10;
			} else if (top == true && right == true && bottom == false && left == true) {
				value = 11;
			} else if (top == true && right == false && bottom == false && left == true) {
				value = 12;
			} else if (top == true && right == false && bottom == false && left == false) {
				value = 13;
			} else if (top == false && right == true && bottom == false && left == false) {
				value = 14;
			} else if (top == false && right == true && bottom == false && left == true) {
				value = 15;
			} else if (top == false && right == false && bottom == false && left == true) {
				value = 16;
			}
		} else if (data.objectLayer == tSteel){
			if (top == false && right == false && bottom == false && left == false) {
				int[] cArr = new int[]{
					38,
					40
				};

				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == false && right == true && bottom == true && left == false) {
				value = 2;
			} else if (top == false && right == true && bottom == true && left == true) {
				int[] cArr = new int[]{
					3,
					4,
					5	
				};

				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == false && right == false && bottom == true && left == true) {
				value = 6;
			} else if (top == false && right == false && bottom == true && left == false) {
				value = 1;
			} else if (top == true && right == true && bottom == true && left == false) {
				int[] cArr = new int[]{
					8,
					14,
					20
				};

				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == true && right == true && bottom == true && left == true) {
				int[] cArr = new int[]{
					9,
					10,
					11,
					15,
					16,
					17,
					21,
					22,
					23
				};
				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == true && right == false && bottom == true && left == true) {
				int[] cArr = new int[]{
					12,
					18,
					24
				};
				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == true && right == false && bottom == true && left == false) {
				int[] cArr = new int[]{
					7,
					13,
					19
				};
				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == true && right == true && bottom == false && left == false) {
				value = 26;
			} else if (top == true && right == true && bottom == false && left == true) {
				int[] cArr = new int[]{
					27,
					28,
					29
				};
				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == true && right == false && bottom == false && left == true) {
				value = 30;
			} else if (top == true && right == false && bottom == false && left == false) {
				value = 25;
			} else if (top == false && right == true && bottom == false && left == false) {
				value = 32;
			} else if (top == false && right == true && bottom == false && left == true) {
				int[] cArr = new int[]{
					33,
					34,
					35
				};
				value = cArr[UnityEngine.Random.Range(0, cArr.Length)];
			} else if (top == false && right == false && bottom == false && left == true) {
				value = 36;
			}
		}

		// The current sprite name decides the family. Grass also rerolls a variant 1 to 4 each
		// time, so recalculating after a neighbour breaks can change its look.
		if (tileMap[data.x, data.y].objectSprite.GetCurrentSpriteDef().name.IndexOf("Grass") != -1) {
			int grassVariant = UnityEngine.Random.Range (1, 5);
			tileMap[data.x, data.y].objectSprite.SetSprite("Grass_" + grassVariant + "_" + value);
		} else if (tileMap[data.x, data.y].objectSprite.GetCurrentSpriteDef().name.IndexOf("Steel") != -1) {
			tileMap[data.x, data.y].objectSprite.SetSprite("Steel_" + tileSet + "_" + value);
		}
	}

	/// <summary>
	/// Rebuilds the shadow children of a solid block from which neighbours are solid (in
	/// collidable, with no options code and no stenchman background), including the cell
	/// below-left. An isolated block gets shadows_01, shadows_03 and shadows_07.
	/// </summary>
	private void CalculateShadow(TileData data){
		if (tileMap [data.x, data.y].objectSprite == null) {
			return;
		}

		// remove old shadows so they can be recalculated
		foreach (Transform child in tileMap [data.x, data.y].objectSprite.transform) {
			if (child.name == "Shadow") {
				Destroy (child.gameObject);
			}
		}

		bool tF = false;
		bool rF = false;
		bool bF = false;
		bool lF = false;
		bool blF = false;

		int[] t = collidable;

		if (data.y + 1 < mapHeight) {
			foreach (int i in t) {
				if (tileMap [data.x, data.y + 1].objectLayer == i && tileMap [data.x, data.y + 1].optionsLayer == 0 && tileMap [data.x, data.y + 1].backgroundLayer != tStenchman) {
					tF = true;
					break;
				}
			}
		}
		if (data.y - 1 >= 0) {
			foreach (int i in t) {
				if (tileMap [data.x, data.y - 1].objectLayer == i && tileMap [data.x, data.y - 1].optionsLayer == 0 && tileMap [data.x, data.y - 1].backgroundLayer != tStenchman) {
					bF = true;
					break;
				}
			}
		}
		if (data.x + 1 < mapWidth) {
			foreach (int i in t) {
				if (tileMap [data.x + 1, data.y].objectLayer == i && tileMap [data.x + 1, data.y].optionsLayer == 0 && tileMap [data.x + 1, data.y].backgroundLayer != tStenchman) {
					rF = true;
					break;
				}
			}
		}
		if (data.x - 1 >= 0){
			foreach (int i in t) {
				if (tileMap [data.x - 1, data.y].objectLayer == i && tileMap [data.x - 1, data.y].optionsLayer == 0 && tileMap [data.x - 1, data.y].backgroundLayer != tStenchman) {
					lF = true;
					break;
				}
			}
		}
		if (data.y - 1 >= 0 && data.x - 1 >= 0){
			foreach (int i in t) {
				if (tileMap [data.x - 1, data.y - 1].objectLayer == i && tileMap [data.x - 1, data.y - 1].optionsLayer == 0 && tileMap [data.x - 1, data.y - 1].backgroundLayer != tStenchman) {
					blF = true;
					break;
				}
			}
		}

		//top left
		GameObject temp;
		tk2dSprite tempSprite;

		int offsetx = 8;
		int offsety1 = -64 - 6;
		int offsety2 = offsety1 - 128;

		bool fin = false;

		if (tF == false && lF == false) {
			temp = new GameObject ("Shadow");
			temp.transform.parent = tileMap [data.x, data.y].objectSprite.transform;
			temp.transform.localPosition = new Vector3 (offsetx, offsety1, 512);
			temp.AddComponent<tk2dSprite> ();
			tempSprite = temp.GetComponent<tk2dSprite> ();
			tempSprite.SetSprite (GameCollection, "shadows_01");
			tempSprite.SortingOrder = 0;
			fin = true;
		} else if (tF && lF == false && data.x != 0) {
			temp = new GameObject ("Shadow");
			temp.transform.parent = tileMap [data.x, data.y].objectSprite.transform;
			temp.transform.localPosition = new Vector3 (offsetx, offsety1, 512);
			temp.AddComponent<tk2dSprite> ();
			tempSprite = temp.GetComponent<tk2dSprite> ();
			tempSprite.SetSprite (GameCollection, "shadows_02");
			tempSprite.SortingOrder = 0;
			fin = true;
		}
		if (bF == false && lF == false) {
			temp = new GameObject ("Shadow");
			temp.transform.parent = tileMap [data.x, data.y].objectSprite.transform;
			temp.transform.localPosition = new Vector3 (offsetx, offsety2, 512);
			temp.AddComponent<tk2dSprite> ();
			tempSprite = temp.GetComponent<tk2dSprite> ();
			tempSprite.SetSprite (GameCollection, "shadows_03");
			tempSprite.SortingOrder = 0;
			fin = true;
		} else if (bF == false && blF == true) {
			temp = new GameObject ("Shadow");
			temp.transform.parent = tileMap [data.x, data.y].objectSprite.transform;
			temp.transform.localPosition = new Vector3 (offsetx, offsety2, 512);
			temp.AddComponent<tk2dSprite> ();
			tempSprite = temp.GetComponent<tk2dSprite> ();
			tempSprite.SetSprite (GameCollection, "shadows_03");
			tempSprite.SortingOrder = 0;
			fin = true;
		}
		if (bF == false && rF == false) {
			temp = new GameObject ("Shadow");
			temp.transform.parent = tileMap [data.x, data.y].objectSprite.transform;
			temp.transform.localPosition = new Vector3 (offsetx, offsety2, 512);
			temp.AddComponent<tk2dSprite> ();
			tempSprite = temp.GetComponent<tk2dSprite> ();
			tempSprite.SetSprite (GameCollection, "shadows_07");
			tempSprite.SortingOrder = 0;
			fin = true;
		} else if (bF == false) {
			temp = new GameObject ("Shadow");
			temp.transform.parent = tileMap [data.x, data.y].objectSprite.transform;
			temp.transform.localPosition = new Vector3 (offsetx, offsety2, 512);
			temp.AddComponent<tk2dSprite> ();
			tempSprite = temp.GetComponent<tk2dSprite> ();
			tempSprite.SetSprite (GameCollection, "shadows_06");
			tempSprite.SortingOrder = 0;
			fin = true;
		}
		// Drawn at x offset 0 rather than 8, at the top-left height.
		if (lF == true && bF == false) {
			temp = new GameObject ("Shadow");
			temp.transform.parent = tileMap [data.x, data.y].objectSprite.transform;
			temp.transform.localPosition = new Vector3 (0, offsety1, 512);
			temp.AddComponent<tk2dSprite> ();
			tempSprite = temp.GetComponent<tk2dSprite> ();
			tempSprite.SetSprite (GameCollection, "shadows_08");
			tempSprite.SortingOrder = 0;
			fin = true;
		}
	}

	/// <summary>
	/// Reads the spike code from the block's backgroundLayer and adds one spike child per listed
	/// side. Any other background value adds none.
	/// </summary>
	private void CalculateSpikes(TileData data){
		if (tileMap [data.x, data.y].objectSprite == null) {
			return;
		}

		bool U = false;
		bool R = false;
		bool D = false;
		bool L = false;

		if (tileMap[data.x, data.y].backgroundLayer == tSpikeAll) {
			U = true;
			R = true;
			D = true;
			L = true;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeD) {
			U = false;
			R = false;
			D = true;
			L = false;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeDL) {
			U = false;
			R = false;
			D = true;
			L = true;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeL) {
			U = false;
			R = false;
			D = false;
			L = true;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeR) {
			U = false;
			R = true;
			D = false;
			L = false;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeRD) {
			U = false;
			R = true;
			D = true;
			L = false;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeRDL) {
			U = false;
			R = true;
			D = true;
			L = true;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeRL) {
			U = false;
			R = true;
			D = false;
			L = true;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeU) {
			U = true;
			R = false;
			D = false;
			L = false;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeUD) {
			U = true;
			R = false;
			D = true;
			L = false;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeUDL) {
			U = true;
			R = false;
			D = true;
			L = true;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeUL) {
			U = true;
			R = false;
			D = false;
			L = true;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeUR) {
			U = true;
			R = true;
			D = false;
			L = false;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeURD) {
			U = true;
			R = true;
			D = true;
			L = false;
		} else if (tileMap[data.x, data.y].backgroundLayer == tSpikeURL) {
			U = true;
			R = true;
			D = false;
			L = true;
		}

		if (U == true) {
			CreateSpikes (tileMap [data.x, data.y].objectSprite.transform, 1);
		}
		if (R == true) {
			CreateSpikes (tileMap [data.x, data.y].objectSprite.transform, 2);
		}
		if (D == true) {
			CreateSpikes (tileMap [data.x, data.y].objectSprite.transform, 3);
		}
		if (L == true) {
			CreateSpikes (tileMap [data.x, data.y].objectSprite.transform, 4);
		}
	}

	/// <summary>
	/// Directions are 1 up, 2 right, 3 down and 4 left, each with a fixed offset from the block
	/// sprite's origin. Only the downward spikes draw in front (sorting 1).
	/// </summary>
	private void CreateSpikes(Transform obj, int Direction){
		switch (Direction) {
			case 1:
				GameObject tempA = new GameObject ("Spike");
				tempA.transform.parent = obj;
				tempA.transform.localPosition = new Vector3 (64, -8, 0f);
				tempA.AddComponent<tk2dSprite> ();
				tk2dSprite tempB = tempA.GetComponent<tk2dSprite> ();
				tempB.SetSprite (GameCollection, "spikes_1");
				tempB.SortingOrder = -1;
				break;
			case 2:
				tempA = new GameObject ("Spike");
				tempA.transform.parent = obj;
				tempA.transform.localPosition = new Vector3 (124, -105, 0f);
				tempA.AddComponent<tk2dSprite> ();
				tempB = tempA.GetComponent<tk2dSprite> ();
				tempB.SetSprite (GameCollection, "spikes_2");
				tempB.SortingOrder = -1;
				break;
			case 3:
				tempA = new GameObject ("Spike");
				tempA.transform.parent = obj;
				tempA.transform.localPosition = new Vector3 (64, -172, 0f);
				tempA.AddComponent<tk2dSprite> ();
				tempB = tempA.GetComponent<tk2dSprite> ();
				tempB.SetSprite (GameCollection, "spikes_3");
				tempB.SortingOrder = 1;
				break;
			case 4:
				tempA = new GameObject ("Spike");
				tempA.transform.parent = obj;
				tempA.transform.localPosition = new Vector3 (4, -105, 0f);
				tempA.AddComponent<tk2dSprite> ();
				tempB = tempA.GetComponent<tk2dSprite> ();
				tempB.SetSprite (GameCollection, "spikes_4");
				tempB.SortingOrder = -1;
				break;
		}
	}

	/// <summary>
	/// Expects the cell's sprite to carry a Block, which only the steel, grass, wood and stone
	/// tiles add.
	/// </summary>
	private void CalculatePushable(TileData data){
		if (tileMap [data.x, data.y].objectSprite == null) {
			return;
		}

		tileMap [data.x, data.y].objectSprite.GetComponent<Block> ().StartPushable (data.x, data.y);
	}

	private void CalculateMovement(TileData data, int Direction, int amount){
		if (tileMap [data.x, data.y].objectSprite == null) {
			return;
		}

		tileMap [data.x, data.y].objectSprite.GetComponent<Block> ().StartMovement (data.x, data.y, Direction, amount);
	}
	#endregion

	#region Destroy
	/// <summary>
	/// Removes the block's object. Unless dontRemove is set, the cell is also cleared, so
	/// neighbours treat it as empty. Neighbouring grass is resliced and solid neighbours get new
	/// shadows.
	/// </summary>
	public void DestroyBlock (int x, int y, bool dontRemove = false){
		Destroy (tileMap [x, y].objectSprite.gameObject);
		if (dontRemove == false) {
			tileMap [x, y].objectLayer = 0;
		}
		tileMap [x, y].objectSprite = null;

		//Recalcuate area around tile
		if (y + 1 < mapHeight) {
			if (tileMap [x, y + 1].objectLayer == tGrass){
				CalculateSlice (tileMap [x, y + 1]);
			}

			if (System.Array.IndexOf(collidable, tileMap[x, y + 1].objectLayer) != -1) {
				CalculateShadow (tileMap [x, y + 1]);
			}
		}
		if (y - 1 >= 0) {
			if (tileMap [x, y - 1].objectLayer == tGrass){
				CalculateSlice (tileMap [x, y - 1]);
			}

			if (System.Array.IndexOf(collidable, tileMap[x, y - 1].objectLayer) != -1) {
				CalculateShadow (tileMap [x, y - 1]);
			}
		}
		if (x + 1 < mapWidth) {
			if (tileMap [x + 1, y].objectLayer == tGrass){
				CalculateSlice (tileMap [x + 1, y]);
			}

			if (System.Array.IndexOf(collidable, tileMap[x + 1, y].objectLayer) != -1) {
				CalculateShadow (tileMap [x + 1, y]);
			}
		}
		if (x - 1 >= 0) {
			if (tileMap [x - 1, y].objectLayer == tGrass){
				CalculateSlice (tileMap [x - 1, y]);
			}

			if (System.Array.IndexOf(collidable, tileMap[x - 1, y].objectLayer) != -1) {
				CalculateShadow (tileMap [x - 1, y]);
			}
		}

		// The up-right diagonal is included because CalculateShadow on that cell checks its
		// below-left neighbour, which is this cell.
		if (x + 1 < mapWidth && y + 1 < mapHeight && System.Array.IndexOf (collidable, tileMap [x + 1, y + 1].objectLayer) != -1){
				CalculateShadow (tileMap [x + 1, y + 1]);
		}

		// Items hidden under the removed block are created now, with the same rules as the loading
		// pass. With dontRemove set, this happens only if the cell was already empty.
		if (tileMap [x, y].objectLayer == 0) {
			switch (tileMap [x, y].collisionLayer) {
				case tUnderCoin:
				CreateTile (tileMap [x, y], "Coin", -1, 64, 48, true);
					break;
				case tUnderPillbug:
				CreateTile (tileMap [x, y], "Pillbug", -1, 64, 24, true);
					break;
				case tUnderOneWayUp:
				CreateTile (tileMap [x, y], "ConveyorUp", -64, 0, 48);
					break;
				case tUnderOneWayRight:
				CreateTile (tileMap [x, y], "ConveyorRight", -64, 128, 48);
					break;
				case tUnderOneWayDown:
				CreateTile (tileMap [x, y], "ConveyorDown", -64, 0, 48);
					break;
				case tUnderOneWayLeft:
				CreateTile (tileMap [x, y], "ConveyorLeft", -64, 0, 48);
					break;
				case tUnderCrud:
				if (Crud != null && Crud [0] != string.Empty && !SaveManager.PlayerSlots [SaveManager.CurrentSlot].Crud.Contains (Crud [0])) {
					CreateTile (tileMap [x, y], "Crud", -1, 64, 48, true);
				}
					break;
			}
		}
	}
	#endregion

	#region Update
	/// <summary>
	/// Before loading finishes, nothing runs. Afterwards, the first instantCameraFrames - 1 calls
	/// snap the camera and the rest ease it.
	/// </summary>
	void LateUpdate(){
		if (levelLoaded == true) {
			if (cameraFrames < instantCameraFrames) {
				cameraFrames++;
			}

			SetCamera (cameraFrames < instantCameraFrames);
		}
	}

	/// <summary>
	/// Every 0.05 s, both offsets are drawn from [-shake, shake] and shake drops by reduc. Shake 10
	/// with reduc 2 gives five steps of sizes 10, 8, 6, 4 and 2, then both offsets return to zero.
	/// </summary>
	public IEnumerator CameraShake(float shake, float reduc){
		while (shake > 0) {
			CameraShakeX = UnityEngine.Random.Range(-shake, shake);
			CameraShakeY = UnityEngine.Random.Range(-shake, shake);

			yield return new WaitForSeconds (0.05f);
			shake -= reduc;
		}
		CameraShakeX = 0f;
		CameraShakeY = 0f;
	}

	/// <summary>
	/// Keeps the camera on the player within the map. An instant call snaps it and resets the stink
	/// cloud. Otherwise the call raises the stink line, keeps the camera above it, adds shake,
	/// eases toward the target and applies stink damage. A paused game skips everything except
	/// instant calls.
	/// </summary>
	private void SetCamera(bool instant = false){
		if (player != null) {
			if (player.GetComponent<Player> ().gamePaused && !instant) { return; }

			float x = player.transform.position.x;
			float y = player.transform.position.y;

			float z = GameCamera.transform.position.z;

			// The limits are the largest camera centre in each axis before zoom margin. A map 20
			// wide gives 20 * 128 - 1536 = 1024.
			float widthCenterLimit = mapWidth * 128 - 1536;
			float heightCenterLimit = mapHeight * 128 - 2048;

			// The anchor's x gives the width and its y gives the height.
			float camHeight = Mathf.Abs(GameCamera.transform.Find("Anchor (LowerLeft)").localPosition.y) * MainController.GameZoom;
			float camWidth = Mathf.Abs(GameCamera.transform.Find("Anchor (LowerLeft)").localPosition.x) * MainController.GameZoom;

			// The extra room zoom allows past the limits. An anchor x of -1000 at zoom 1.5 gives
			// camWidth 1500 and cAW |1000 - 1500| = 500, so x may range from -500 to 1524 on a
			// 20-wide map.
			float cAW = Mathf.Abs (camWidth / MainController.GameZoom - camWidth);
			float cAH = Mathf.Abs (camHeight / MainController.GameZoom - camHeight);

			if (x < -cAW) {
				x = -cAW;
			} else if (x > widthCenterLimit + cAW) {
				x = widthCenterLimit + cAW;
			}

			if (y < -cAH) {
				y = -cAH;
			} else if (y > heightCenterLimit + cAH) {
				y = heightCenterLimit + cAH;
			}

			if (levelLoaded == true) {
				GameCamera.GetComponent<tk2dCamera> ().ZoomFactor = MainController.GameZoom;
				CrudCamera.GetComponent<tk2dCamera> ().ZoomFactor = MainController.GameZoom;
				UICamera.GetComponent<tk2dCamera> ().ZoomFactor = MainController.GameZoom;
			}

			if (instant) {
				GameCamera.transform.position = new Vector3 (x, y, z);

				// If stinkcloud doesn't exist, create it
				if (stinkcloud == null) {
					// The cloud is created once and reused; each instant call moves it back to 640
					// below and 256 in front of this object's origin and takes stinkY from there.
					stinkcloud = Instantiate(particles[7]);
					stinkcloud.name = "Stink Cloud";
					stinkcloud.transform.parent = this.transform;
				}

				stinkcloud.transform.localPosition = new Vector3 (0, -5 * 128, - 2 * 128);

				stinkY = stinkcloud.transform.position.y;
				stinkcloudParticles = stinkcloud.GetComponent<ParticleSystem>();
			} else {
				if (stinkStarted) {
					// The rise per frame grows by stinkrampspeed each frame up to stinkmaxspeed.
					// Start 1, ramp 1.1 and max 2 give rises of 1, 1.1, 1.21 … until 2.
					stinkY += stinkstartspeed * Time.timeScale;

					stinkstartspeed = stinkstartspeed * stinkrampspeed;
					if (stinkstartspeed >= stinkmaxspeed) {
						stinkstartspeed = stinkmaxspeed;
					}
				}

				Vector2 temp = GameCamera.transform.Find ("Anchor (LowerLeft)").localPosition;

				// Holds the camera centre at least the anchor's height above stinkY. This is
				// applied after clamping, so the stink line can push the camera past the top
				// limit.
				if (y < stinkY + Mathf.Abs (temp.y)) {
					y = stinkY + Mathf.Abs (temp.y);
				}

				x += CameraShakeX;
				y += CameraShakeY;

				float speed = 2.0f;
				if (player.GetComponent<Player> ().isTeleporting) {
					speed = 4.0f;
				}

				// Moves a fraction speed * deltaTime of the remaining distance each frame, about
				// 2/60 ≈ 0.033 at 60 fps, and twice that while the player teleports.
				GameCamera.transform.position = Vector3.Lerp (GameCamera.transform.position, new Vector3 (x, y, z), speed * Time.deltaTime);

				if (stinkcloud != null) {
					stinkcloud.transform.position = new Vector3 (GameCamera.transform.position.x, stinkcloud.transform.position.y, stinkcloud.transform.position.z);

					// A cloud at or below the stink line jumps up to it at once; one above it
					// eases down at the camera's rate.
					if (stinkcloud.transform.position.y <= stinkY) {
						stinkcloud.transform.position = new Vector3 (stinkcloud.transform.position.x, stinkY, stinkcloud.transform.position.z);
					} else {
						stinkcloud.transform.position = Vector3.Lerp (stinkcloud.transform.position, new Vector3 (stinkcloud.transform.position.x, stinkY, stinkcloud.transform.position.z), speed * Time.deltaTime);
					}

					if (!stinkcloudParticles.isPlaying) {
						stinkcloudParticles.Play ();
					}

					if (player != null) {
						// Once the cloud passes 196 above the exit, the player is dealt 9999
						// damage.
						if (stinkcloud.transform.position.y > ExitPosition.y + 196) {
							player.GetComponent<Player> ().UpdateHealth (-9999f, false, true);
						}

						if (stinkcloud.transform.position.y + 196 > player.transform.position.y) {
							if (!playerEnteredStink) {
								playerEnteredStink = true;

								string[] stinkers = { "it_smells", "that_stinks", "cough_1", "uh_oh" }; 
								SoundManager.PlaySound (stinkers [UnityEngine.Random.Range(0, stinkers.Length)], true, true);
							}

							// Damage per frame grows with depth: a cloud at 1000 and a player at
							// 1100 give (1196 - 1100) * 0.001 = 0.096, halved to 0.048 with
							// powerResist.
							float stinkAmount = (stinkcloud.transform.position.y + 196 - player.transform.position.y) * 0.001f;

							if (player.GetComponent<Player> ().powerResist) {
								stinkAmount = stinkAmount * 0.5f;
							}

							player.GetComponent<Player> ().UpdateHealth (-stinkAmount, false, true);
						} else {
							playerEnteredStink = false;
						}
					}
				}
			}
		}
	}
	#endregion
}
