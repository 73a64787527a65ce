/*
 * Drives the world-select screen as a horizontally swiped carousel of pages, one per world, with
 * parallax layers that slide or rotate in step with the page. Start checks star-based unlocks,
 * builds one score card and indicator light per world, loads the starting page and snaps the
 * layers to it. While the scroll button is held, Update moves the layers by the finger or mouse
 * offset from the press point, and CheckPage follows the nearest page. On release, HandleUp may
 * flick one page, sets new rest targets, and treats a non-swipe as a tap on the world title. Keys,
 * pad and FocusManager give paging and back navigation, and MainController receives the chosen
 * world and page before the scene fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using InControl;

public class WorldUIManager : MonoBehaviour {
	
	//Public
	public tk2dTextMesh TapInfo;
	public GameObject LightPrefab;
	public GameObject MainAnchor;
	public GameObject LowerAnchor;
	public GameObject ScoreCard;
	public GameObject CardAnchor;
	public tk2dUIItem[] buttons;
	public GameObject scrollTitle;
	public GameObject scrollScore;
	public GameObject scrollDial;
	public GameObject scrollMountains;
	public GameObject scrollStink;	
	public GameObject scrollBG;
	public GameObject spotlight;
	public tk2dUIItem backButton;

	//Private
	private MainController mainController;
	/// <summary>
	/// Set once the pointer has moved more than 5% of the screen width since the press, so the
	/// release counts as a swipe rather than a tap.
	/// </summary>
	private bool didSwipe;
	/// <summary>
	/// True between a ScrollButton press and release; chooses drag-follow or snap-back in Update.
	/// </summary>
	private bool isDown;
	/// <summary>
	/// Set by CheckPage when dragging has already moved to another page, which stops HandleUp from
	/// also flicking one more page.
	/// </summary>
	private bool didChangePage;
	/// <summary>
	/// The page and pointer position captured at press time, which the drag offset is measured
	/// against.
	/// </summary>
	private int startPage;
	/// <summary>
	/// The x delta of the last single-touch move, or 0 when there are not exactly one touch;
	/// HandleUp reads it to detect a flick.
	/// </summary>
	private float inertiaDistance;
	private Vector2 startPos;
	/// <summary>
	/// Layer positions and rotations snapshotted on press; during the drag each layer is placed at
	/// its snapshot plus an offset scaled from the pointer distance.
	/// </summary>
	private Vector2 scrollTitlePos;
	private Vector2 scrollScorePos;
	private Vector3 scrollDialRot;
	private Vector3 scrollMountainsRot;
	private Vector3 scrollStinkRot;
	private Vector3 scrollBGRot;
	/// <summary>
	/// Rest targets that the layers ease toward while not held, always derived from currentPage.
	/// </summary>
	private Vector2 scrollTitlePosEnd;
	private Vector2 scrollScorePosEnd;
	private Vector3 scrollMountainsRotEnd;
	private int currentPage;
	/// <summary>
	/// Never filled here, so the unlock toggles in UnlockDown and UnlockUp loop over an empty list.
	/// </summary>
	private List<Transform> unlockButtons;
	/// <summary>
	/// Indexed by world number, filled by LoadWorld, and read by GotoPage to focus the play button
	/// of the shown page.
	/// </summary>
	private tk2dUIItem[] pagePlayButtons;

	//Settings
	float cameraSpeed = 25.0f;
	float snapBackSpeed = 5.0f;
	Vector3 position = Vector3.zero;
	/// <summary>
	/// Degrees per page for each rotating layer; moving one page turns the layer by its increment.
	/// </summary>
	float rotationIncrementMountains = 45f;
	float rotationIncrementBG = 90f;
	float rotationIncrement = 135f;
	float rotationIncrementStink = 165f;
	/// <summary>
	/// Cached on creation, so every array and loop on this screen is sized to the world count.
	/// </summary>
	int totalWorlds = SaveManager.WorldsTotal;
	float pageSpacing = 1536;  			// 256 * 8 * 0.75 (multiplier)

	// Use this for initialization
	public void Start () {
		// pagePlayButtons must exist before LoadWorld writes to it, and the card objects from
		// CreateScores must exist before LoadWorld looks them up by name.
		pagePlayButtons = new tk2dUIItem[totalWorlds];
		mainController = FindObjectOfType(typeof(MainController)) as MainController;
		currentPage = mainController.worldPage;
		// Resets the level page so the next scene starts on its first page, and clears the last
		// played level.
		mainController.levelPage = 0;
		CheckUnlocks();
		CreateScores();
		// Fills the starting page first; GotoPage then loads it again and places focus on its play
		// button without the whoosh sound.
		LoadWorld(currentPage % 4, currentPage);
		GotoPage(currentPage, false);
		mainController.lastPlayedLevel = string.Empty;
	}
	
	/// <summary>
	/// Unlocks every world whose star threshold the total stars reach. newUnlock ends as the last
	/// index whose threshold is met; for example, thresholds {0,10,30} with 12 stars give 1. The
	/// save is written only when this is above the stored value, so unlocks never go back down.
	/// </summary>
	private void CheckUnlocks() {
		int newUnlock = 0;
		int totalStars = SaveManager.GetTotalStarsEarned();
		for(int i = 0; i < SaveManager.StarsNeeded.Length;i++) {
			if(totalStars >= SaveManager.StarsNeeded[i]) {
				newUnlock = i;
			}
		}
		if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].WorldsUnlocked < newUnlock) {
			SaveManager.Save(SaveManager.CurrentSlot, "WorldsUnlocked", newUnlock, false, true);	//CurrentSlot, Key, Value, Save Slot Only, Save
			// Reaching the second world starts the AskHavingFun coroutine, which GoToLevel and
			// GoBack stop by name.
			if(newUnlock == 2) {	//Second World
				StartCoroutine("AskHavingFun");
			}
		}
	}
	
	IEnumerator AskHavingFun() {
		yield return new WaitForSeconds(1.0f);
	}
	
	void HandlealertButtonClickedEvent (string buttonName)
	{
	}
	
	/// <summary>
	/// Each handler added here is removed in OnDisable, so enabling the screen again does not
	/// register it twice.
	/// </summary>
	public void OnEnable() {
		foreach(tk2dUIItem button in buttons)
		{
			button.OnClickUIItem += HandleClick;
			button.OnDownUIItem += HandleDown;
			button.OnReleaseUIItem += HandleUp;
		}
		FocusManager.AddItem(backButton);
		FocusManager.OnBackButton += GoBack;
		FocusManager.OnFocusChange += HandlefocusChange;
	}
	
	public void OnDisable(){
		foreach(tk2dUIItem button in buttons)
		{
			button.OnClickUIItem -= HandleClick;
			button.OnDownUIItem -= HandleDown;
			button.OnReleaseUIItem -= HandleUp;
		}
		FocusManager.OnBackButton -= GoBack;
		FocusManager.OnFocusChange -= HandlefocusChange;
		// Clears every focusable item, including the back button and play buttons added while the
		// screen was active.
		FocusManager.RemoveAllItems();
	}
	
	void HandlefocusChange (tk2dUIItem previousItem, tk2dUIItem focusItem)
	{
	}
	
	private void HandleClick(tk2dUIItem clickedItem) {
		switch(clickedItem.name) {
			case "CloseButton":
				GoBack();
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Runs every frame. It lights the indicator named after the 1-based current page and dims
	/// every other child whose name contains "Light".
	/// </summary>
	private void UpdateLights() {
		foreach(Transform child in LowerAnchor.transform) {
			if(child.name == "Light-" + (currentPage + 1)) {
				child.GetComponent<tk2dSprite>().SetSprite("pageLightOn");
			} else if(child.name.IndexOf("Light") != -1) {
				child.GetComponent<tk2dSprite>().SetSprite("pageLightOff");
			}
		}
	}
	
	/// <summary>
	/// Makes one card and one light per world. Cards sit 3072 units apart, the same as the score
	/// layer's per-page step, so each card scrolls into view with its page.
	/// </summary>
	private void CreateScores() {
		int scoreSpacing = 150;
		// Centers the row of lights. With 4 worlds the offset is -300 and evenSpace 75, giving x =
		// -225, -75, 75, 225. With 5 worlds it gives -300 to 300 in 150 steps.
		int lightXOffset = -scoreSpacing * (totalWorlds / 2);
		
		//Add equal spacing on either side of the center point, if total score cards is even
		int evenSpace = 0;
		if(totalWorlds % 2 == 0) {
			evenSpace = scoreSpacing / 2;
		}
		
		unlockButtons = new List<Transform>();
		for( int i = 1; i <= totalWorlds; i++ ) {
			GameObject score = Instantiate(ScoreCard) as GameObject;
			score.transform.parent = CardAnchor.transform;
			score.name = "Score" + i;
			score.transform.localPosition = new Vector3((i - 1) * (pageSpacing * 2), 375, -1);
			score.transform.Find("Unlocked").Find("Score").GetComponent<tk2dTextMesh>().text = GetScore(i);
			score.transform.Find("Unlocked").Find("Stars").GetComponent<tk2dTextMesh>().text = GetStars(i) + "/" + GetStarsTotal(i);
			GameObject light = Instantiate(LightPrefab) as GameObject;
			light.name = "Light-" + i;
			light.transform.parent = LowerAnchor.transform;
			light.transform.localPosition = new Vector3(lightXOffset + (i - 1) * scoreSpacing + evenSpace, 100, -32);
			if(i == currentPage + 1) {
				light.GetComponent<tk2dSprite>().SetSprite("pageLightOn");
			}
						
			//Lock/Unlock Graphics
			if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].WorldsUnlocked >= i) {
				score.transform.Find("Unlocked").gameObject.SetActive(true);
				score.transform.Find("Locked").gameObject.SetActive(false);							
			} else {
				score.transform.Find("Unlocked").gameObject.SetActive(false);
				score.transform.Find("Locked").gameObject.SetActive(true);				
			}
		}
		//Create/Ease to our final scroll positions
		scrollTitlePosEnd = new Vector2(currentPage * -pageSpacing, 0);
		scrollScorePosEnd = new Vector2(currentPage * -(pageSpacing * 2), 0);
		scrollMountainsRotEnd = new Vector3(0, 0, currentPage * rotationIncrementMountains);
		
		scrollTitle.transform.localPosition = new Vector2(currentPage * -pageSpacing, 0);
		scrollScore.transform.localPosition = new Vector2(currentPage * -(pageSpacing * 2), 0);	
		scrollDial.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, currentPage * rotationIncrement));			
		scrollMountains.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, currentPage * rotationIncrementMountains));
		scrollBG.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, currentPage * rotationIncrementBG));
		
	}
	
	/// <summary>
	/// Sums field 3 of every colon-separated level record whose field 0 matches the world. Records
	/// with world 0 count toward world 1. A record "2:x:x:500:3" adds 500 to world 2. A field that
	/// is not an integer makes int.Parse throw.
	/// </summary>
	private string GetScore(int world) {
		int totalScore = 0;
		List<string> levels = SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelStats;
		foreach(string value in levels) {
			string[] values = value.Split(new char[]{':'});
			if(int.Parse(values[0]) == world || world == 1 && int.Parse(values[0]) == 0) {
				totalScore += int.Parse(values[3]);
			}
		}
		return totalScore.ToString();
	}
	
	/// <summary>
	/// Same match rule as GetScore, but sums field 4, the stars earned per record.
	/// </summary>
	private string GetStars(int world) {
		int totalstars = 0;
		List<string> levels = SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelStats;
		
		foreach(string value in levels) {
			string[] values = value.Split(new char[]{':'});
			if(int.Parse(values[0]) == world || world == 1 && int.Parse(values[0]) == 0) {
				totalstars += int.Parse(values[4]);
			}
		}
		return totalstars.ToString();
	}
	
	/// <summary>
	/// Counts the matching records and allows 3 stars for each, so 4 records give "12".
	/// </summary>
	private string GetStarsTotal(int world) {
		int totalstars = 0;
		List<string> levels = SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelStats;
		
		foreach(string value in levels) {
			string[] values = value.Split(new char[]{':'});
			if(int.Parse(values[0]) == world || world == 1 && int.Parse(values[0]) == 0) {
				totalstars += 3;
			}
		}
		return totalstars.ToString();
	}
	
	private void HandleDown(tk2dUIItem clickedItem) {
		switch(clickedItem.name) {
			case "CloseButton":
				break;
			// Starts a drag by recording the starting page, pointer position and every layer's
			// current transform.
			case "ScrollButton":
				didSwipe = false;
				isDown = true;
				didChangePage = false;
				startPage = currentPage;
				startPos = position;
				scrollTitlePos = scrollTitle.transform.localPosition;
				scrollScorePos = scrollScore.transform.localPosition;
				scrollDialRot = scrollDial.transform.localRotation.eulerAngles;
				scrollMountainsRot = scrollMountains.transform.localRotation.eulerAngles;
				scrollStinkRot = scrollStink.transform.localRotation.eulerAngles;
				scrollBGRot = scrollBG.transform.localRotation.eulerAngles;
				break;
			default:
				break;
		}
	}
	
	private void HandleUp(tk2dUIItem clickedItem) {
		switch(clickedItem.name) {
			case "CloseButton":
				break;
			case "ScrollButton":
				isDown = false;
				// A fast final flick of more than 10 pixels moves exactly one page, negative
				// (leftward) to the next page and positive to the previous one, clamped to the
				// valid range. It is skipped when dragging already changed the page.
				if(Mathf.Abs(inertiaDistance) > 10 && !didChangePage) {
					if(inertiaDistance < 0) {
						currentPage++;
						if(currentPage > totalWorlds - 1) {
							currentPage = totalWorlds - 1;
						}
					} else {
						currentPage--;
						if(currentPage < 0) {
							currentPage = 0;
						}
					}
					LoadWorld(currentPage % 4, currentPage);
				}
				
				// Targets are set again from currentPage whether or not a flick happened, so an
				// unfinished drag eases back to the nearest page.
				scrollTitlePosEnd = new Vector2(currentPage * -pageSpacing, 0);
				scrollScorePosEnd = new Vector2(currentPage * -(pageSpacing * 2), 0);
				scrollMountainsRotEnd = new Vector3(0, 0, currentPage * rotationIncrementMountains);
			
				// A tap casts a ray from the pointer along the camera's forward axis. The first
				// hit whose name contains "T" is read as a title. Its text "WORLD n" is split on
				// the space, so values[1] is n. An unlocked world is opened; a locked one plays
				// the unlock button press.
				if(!didSwipe) {
					GameObject clicked = null;
					Ray ray = new Ray(position + Camera.main.transform.forward * Camera.main.nearClipPlane, Camera.main.transform.forward);
				 	RaycastHit[] hits;
					hits = Physics.RaycastAll(ray);
					Debug.DrawRay(ray.origin, ray.direction * 9999, Color.red, 10.0f);
					foreach(RaycastHit loopHit in hits) {
						clicked = loopHit.transform.gameObject;
						if(clicked.name.IndexOf("T") != -1) {
							string[] values = clicked.GetComponent<tk2dTextMesh>().text.Split(new char[]{' '});
							if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].WorldsUnlocked >= int.Parse(values[1])) {
								GoToLevel(int.Parse(values[1]), "HandleUp");
							} else {
								UnlockDown();
							}
							break;
						}
					}
				} else {
					SoundManager.PlaySound("woosh", true, true, 0.0f);	//No delay
				}
				break;
			default:
				break;
		}
	}
	
	//Score cards no longer clickable - buttons added instead
	private void HandlePlayWorldClick(tk2dUIItem clickedItem) {
		// Opens the world stored on the card's StoreWorld, which LoadWorld sets to the page's
		// 1-based number.
		GoToLevel(clickedItem.GetComponent<StoreWorld>().world, "HandlePlayWorldClick");
	}

	//Go to the chosen world/level
	private void GoToLevel(int world, string source) {
		//Disable input of UI click manager
		GetComponent<tk2dUIManager>().InputEnabled = false;
		mainController.worldIndex = world;
		mainController.worldPage = currentPage;
		mainController.FadeOutToScene("Levels", 0.0f, false);
		StopCoroutine("AskHavingFun");
	}
		
	/// <summary>
	/// Switches each unlock button to its pressed graphic, and UnlockUp switches it back after 0.1
	/// seconds.
	/// </summary>
	private void UnlockDown()
	{
		foreach(Transform child in unlockButtons)
		{
			//Toggle for App Store
			child.transform.Find("UpState").gameObject.SetActive(false);
			child.transform.Find("DownState").gameObject.SetActive(true);
		}
		StartCoroutine(UnlockUp());
	}

	IEnumerator UnlockUp() {
		yield return new WaitForSeconds(0.1f);
		foreach(Transform child in unlockButtons)
		{
			//Toggle for App Store
			child.transform.Find("UpState").gameObject.SetActive(true);
			child.transform.Find("DownState").gameObject.SetActive(false);
		}
	} 
	
	/// <summary>
	/// Finds the page whose rest position is nearest to the title layer. Page i rests at x =
	/// -1536*i, so x = -2000 is nearest page 1. Each time the nearest page changes, that page is
	/// loaded. Comparing with startPage flags a page change made by dragging alone.
	/// </summary>
	private void CheckPage() {
		float distance = 9999.0f;
		for(int i = 0; i < totalWorlds; i++) {
			if(Vector3.Distance(scrollTitle.transform.localPosition, new Vector3(i * -pageSpacing, 0, 0)) < distance) {
				distance = Vector3.Distance(scrollTitle.transform.localPosition, new Vector3(i * -pageSpacing, 0, 0));
				if(currentPage != i) {
					currentPage = i;
					LoadWorld(currentPage % 4, currentPage);
				}
			}
		}
		if(currentPage != startPage) {
			didChangePage = true;
		}
	}
	
	//For looping
	private void LoadWorld(int graphicNum, int worldNum) {
		graphicNum++;
		if(worldNum >= 0 && worldNum <= totalWorlds - 1) {
			//Titles
			scrollTitle.transform.Find("T" + (worldNum + 1)).gameObject.SetActive(true);	
			scrollTitle.transform.Find("T" + (worldNum + 1)).GetComponent<tk2dTextMesh>().text = "WORLD " + (worldNum + 1);
			
			//BGs	
			for(int i = 1; i <= totalWorlds; i++) {
				if(scrollBG.transform.Find("W" + i + "BG")) {
					if(i == worldNum + 1 || i == worldNum || i == worldNum + 2) {
						scrollBG.transform.Find("W" + i + "BG").gameObject.SetActive(true);
					} else {
						scrollBG.transform.Find("W" + i + "BG").gameObject.SetActive(false);
					}
				}
			}
			
			//Dials	
			for(int i = 1; i <= totalWorlds; i++) {
				if(scrollDial.transform.Find("W" + i)) {
					if(i == worldNum + 1 || i == worldNum || i == worldNum + 2) {
						scrollDial.transform.Find("W" + i).gameObject.SetActive(true);
					} else {
						scrollDial.transform.Find("W" + i).gameObject.SetActive(false);
					}
				}
			}
		
			//Scores	
			tk2dUIItem playButton = CardAnchor.transform.Find("Score" + graphicNum).Find("PlayButton").GetComponent<tk2dUIItem>();	
			pagePlayButtons[worldNum] = playButton;
			CardAnchor.transform.Find("Score" + graphicNum).gameObject.SetActive(true);	
			CardAnchor.transform.Find("Score" + graphicNum).Find("Unlocked").Find("Score").GetComponent<tk2dTextMesh>().text = GetScore(worldNum + 1);
			CardAnchor.transform.Find("Score" + graphicNum).Find("Unlocked").Find("Stars").GetComponent<tk2dTextMesh>().text = GetStars(worldNum + 1) + "/" + GetStarsTotal(worldNum + 1);
			// The handler is removed before any add, so loading the same card again leaves at most
			// one subscription.
			CardAnchor.transform.Find("Score" + graphicNum).Find("PlayButton").GetComponent<tk2dUIItem>().OnClickUIItem -= HandlePlayWorldClick; 
			if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].WorldsUnlocked >= worldNum + 1) {
				CardAnchor.transform.Find("Score" + graphicNum).Find("PlayButton").gameObject.SetActive(true);		
				CardAnchor.transform.Find("Score" + graphicNum).Find("PlayButton").GetComponent<tk2dUIItem>().OnClickUIItem += HandlePlayWorldClick; 
				CardAnchor.transform.Find("Score" + graphicNum).Find("PlayButton").GetComponent<StoreWorld>().world = worldNum + 1;

				//Lock/Unlock Graphics
				CardAnchor.transform.Find("Score" + graphicNum).Find("Unlocked").gameObject.SetActive(true);		
				CardAnchor.transform.Find("Score" + graphicNum).Find("Locked").gameObject.SetActive(false);	
				//Dial
				scrollDial.transform.Find("W" + graphicNum).GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 1);
				// The play button joins the focus list only when its world is unlocked.
				FocusManager.AddItem(playButton);
			} else {
				CardAnchor.transform.Find("Score" + graphicNum).Find("PlayButton").gameObject.SetActive(false);	
				int totalStars = SaveManager.GetTotalStarsEarned();
				// Shows the stars still missing, padded to three digits. With a requirement of 30
				// and 7 earned, it shows "x 023".
				CardAnchor.transform.Find("Score" + graphicNum).Find("Locked").Find("Required").GetComponent<tk2dTextMesh>().text = "x " + (SaveManager.StarsNeeded[worldNum + 1] - totalStars).ToString("000");
				//Lock/Unlock Graphics
				CardAnchor.transform.Find("Score" + graphicNum).Find("Unlocked").gameObject.SetActive(false);		
				CardAnchor.transform.Find("Score" + graphicNum).Find("Locked").gameObject.SetActive(true);	
				//Dial
				scrollDial.transform.Find("W" + graphicNum).GetComponent<tk2dSprite>().color = new Color(0.1f, 0.1f, 0.1f, 1);
			}
		}
	}
	
	/// <summary>
	/// Each frame it refreshes the lights, spotlight and hint text, follows a drag or eases back to
	/// rest, and then reads the pointer and navigation input for the platform.
	/// </summary>
	private void Update() {
		var inputDevice = InputManager.ActiveDevice;
		UpdateLights();
		
		// The 0-based index of the last unlocked world. Spotlight alpha is 0 with the title at
		// that page and 1 one page further right. With 2 worlds unlocked and x = -3072, alpha =
		// (-3072 + 1536) / -1536 = 1.
		int startIndex = SaveManager.PlayerSlots[SaveManager.CurrentSlot].WorldsUnlocked - 1;
		spotlight.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, (scrollTitle.transform.localPosition.x + startIndex * pageSpacing) / -pageSpacing);	
		
		if(currentPage <= startIndex) {
			TapInfo.text = "TAP TO PLAY";
		} else {
			TapInfo.text = "EARN STARS TO UNLOCK!";
		}
		
		if(Input.touchCount == 1) { // user is touching the screen with a single touch
			if(Input.GetTouch(0).phase == TouchPhase.Moved) { // user just moved a finger touch
				inertiaDistance = Input.GetTouch(0).deltaPosition.x;
			}
		} else {
			inertiaDistance = 0;
		}		
		
		if(isDown) {
			// A drag past the first or last page is held to a quarter page (384 units), giving a
			// rubber-band limit instead of scrolling into empty space.
			Vector2 distance = startPos - (Vector2)position;
			float modifiedDistance = distance.x;
			if(modifiedDistance < -pageSpacing/4 && startPage == 0) {
				modifiedDistance = -pageSpacing/4;
			}
			if(modifiedDistance > pageSpacing/4 && startPage == totalWorlds - 1) {
				modifiedDistance = pageSpacing/4;
			}
			
			// Titles follow the pointer one to one, scores twice as fast, and each rotating layer
			// turns by its increment per 1536 units of drag. The double negation adds the scaled
			// offset to the snapshot angle.
			Vector3 scrollTitleNew = new Vector3(scrollTitlePos.x - modifiedDistance, scrollTitle.transform.localPosition.y, scrollTitle.transform.localPosition.z);
			scrollTitle.transform.localPosition = Vector3.Lerp(scrollTitle.transform.localPosition, scrollTitleNew, cameraSpeed * Time.deltaTime);	
			Vector3 scrollScoreNew = new Vector3(scrollScorePos.x - modifiedDistance * 2, scrollScore.transform.localPosition.y, scrollScore.transform.localPosition.z);
			scrollScore.transform.localPosition = Vector3.Lerp(scrollScore.transform.localPosition, scrollScoreNew, cameraSpeed * Time.deltaTime);	
			Vector3 scrollDialNew = new Vector3(scrollDial.transform.localRotation.eulerAngles.x, scrollDial.transform.localRotation.eulerAngles.y, scrollDialRot.z - -(modifiedDistance * (rotationIncrement / pageSpacing)));
			scrollDial.transform.localRotation = Quaternion.Lerp(scrollDial.transform.localRotation, Quaternion.Euler(scrollDialNew.x, scrollDialNew.y, scrollDialNew.z), cameraSpeed * Time.deltaTime);
			Vector3 scrollMountainsNew = new Vector3(scrollMountains.transform.localRotation.eulerAngles.x, scrollMountains.transform.localRotation.eulerAngles.y, scrollMountainsRot.z - -(modifiedDistance * (rotationIncrementMountains / pageSpacing)));
			scrollMountains.transform.localRotation = Quaternion.Lerp(scrollMountains.transform.localRotation, Quaternion.Euler(scrollMountainsNew.x, scrollMountainsNew.y, scrollMountainsNew.z), cameraSpeed * Time.deltaTime);
			Vector3 scrollStinkNew = new Vector3(scrollStink.transform.localRotation.eulerAngles.x, scrollStink.transform.localRotation.eulerAngles.y, scrollStinkRot.z - -(modifiedDistance * (rotationIncrementStink / pageSpacing)));
			scrollStink.transform.localRotation = Quaternion.Lerp(scrollStink.transform.localRotation, Quaternion.Euler(scrollStinkNew.x, scrollStinkNew.y, scrollStinkNew.z), cameraSpeed * Time.deltaTime);
			Vector3 scrollBGNew = new Vector3(scrollBG.transform.localRotation.eulerAngles.x, scrollBG.transform.localRotation.eulerAngles.y, scrollBGRot.z - -(modifiedDistance * (rotationIncrementBG / pageSpacing)));
			scrollBG.transform.localRotation = Quaternion.Lerp(scrollBG.transform.localRotation, Quaternion.Euler(scrollBGNew.x, scrollBGNew.y, scrollBGNew.z), cameraSpeed * Time.deltaTime);
			
			CheckPage();
	
			if(Mathf.Abs(distance.x) > Screen.width * 0.05f) {
				didSwipe = true;
			}
		
		//Ease back and correct any finger distances
		} else {
			scrollTitle.transform.localPosition = Vector3.Lerp(scrollTitle.transform.localPosition, scrollTitlePosEnd, snapBackSpeed * Time.deltaTime);	
			scrollScore.transform.localPosition = Vector3.Lerp(scrollScore.transform.localPosition, scrollScorePosEnd, snapBackSpeed * Time.deltaTime);	
		
			scrollMountains.transform.localRotation = Quaternion.Lerp(scrollMountains.transform.localRotation, Quaternion.Euler(0.0f, 0.0f, scrollMountainsRotEnd.z), snapBackSpeed * Time.deltaTime);
			// At rest only the mountains ease toward their target. The other layers are fixed
			// multiples of its angle (2, 3 and 4 times), so they arrive at the same moment.
			scrollBG.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, scrollMountains.transform.localRotation.eulerAngles.z * 2);						
			scrollDial.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, scrollMountains.transform.localRotation.eulerAngles.z * 3);
			scrollStink.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, scrollMountains.transform.localRotation.eulerAngles.z * 4);
		}
	
		// On mobile any touch moves the pointer and blocks the pad this frame. On desktop the
		// mouse always moves the pointer, and keys or pad also page.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {			
			if( Input.touchCount > 0 ) {
				position = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position); 				
			} else if(inputDevice.DPadRight.WasPressed || inputDevice.LeftStickRight.WasPressed) {
				GotoNextPage();
			} else if(inputDevice.DPadLeft.WasPressed || inputDevice.LeftStickLeft.WasPressed) {
				GotoPrevPage();
			} else if(inputDevice.Action1.WasPressed) {
			} else if(inputDevice.Action2.WasPressed) {
				GoBack();
			}
		} else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor ||
				Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer ||
				Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) {

			position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			//Cheat for web version
			if( Input.GetKeyDown("d") || Input.GetKeyDown("right") || inputDevice.DPadRight.WasPressed || inputDevice.LeftStickRight.WasPressed) {
				GotoNextPage();
			} else if( Input.GetKeyDown("a") || Input.GetKeyDown("left") || inputDevice.DPadLeft.WasPressed || inputDevice.LeftStickLeft.WasPressed) {
				GotoPrevPage();
			} else if(Input.GetKeyDown("return") || inputDevice.Action1.WasPressed) {
			} else if(Input.GetKeyDown("escape") || inputDevice.Action2.WasPressed) {
				GoBack();
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the focus list with the back button, loads the page (which may add its play
	/// button), and resets the rest targets. It focuses pagePlayButtons[currentPage] only when that
	/// world is unlocked, so LoadWorld must run before that lookup.
	/// </summary>
	private void GotoPage(int pageIndex, bool playSound = true) {
		currentPage = pageIndex;
		FocusManager.SetFocus(null);
		FocusManager.RemoveAllItems();
		FocusManager.AddItem(backButton);
		LoadWorld(currentPage % 4, currentPage);
		if(playSound) {
			SoundManager.PlaySound("woosh", true, true, 0);		//No delay
		}
			
		scrollTitlePosEnd = new Vector2(currentPage * -pageSpacing, 0);
		scrollScorePosEnd = new Vector2(currentPage * -(pageSpacing * 2), 0);
		scrollMountainsRotEnd = new Vector3(0, 0, currentPage * rotationIncrementMountains);
	
		if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].WorldsUnlocked >= currentPage + 1) {
			FocusManager.SetFocus(pagePlayButtons[currentPage]);
		}	
	}
	
	/// <summary>
	/// Does nothing on the last page. Otherwise it moves one page and plays the whoosh through
	/// GotoPage.
	/// </summary>
	private void GotoNextPage() {
		if(currentPage < totalWorlds - 1) {
			currentPage++;
			if(currentPage > totalWorlds - 1) {
				currentPage = totalWorlds - 1;
			}
			GotoPage(currentPage);
		}
	}
	
	/// <summary>
	/// Does nothing on the first page. Otherwise it moves back one page.
	/// </summary>
	private void GotoPrevPage() {
		if(currentPage > 0) {
			currentPage--;
			if(currentPage < 0) {
				currentPage = 0;
			}
			GotoPage(currentPage);
		}
	}
	
	/// <summary>
	/// Stops the pending AskHavingFun coroutine so it cannot run during the fade to the title
	/// scene.
	/// </summary>
	private void GoBack()
	{
		//Stop Having Fun?
		StopCoroutine("AskHavingFun");
		mainController.FadeOutToScene("Title", 0.0f, false);					
	}
	
	/// <summary>
	/// Opens the current page's 1-based world only when it is unlocked; locked pages are ignored.
	/// </summary>
	private void GotoCurrentPageWorld()
	{			
		if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].WorldsUnlocked >= currentPage + 1) {
			GoToLevel(currentPage + 1, "GotoCurrentPageWorld");
		}
	}
}
