/*
 * Builds a paged, swipeable grid of level buttons for the current world and handles taps on them.
 * Start sizes the world background and runs loadLevel, which creates one button per available
 * level under mainAnchor; updateLevel then styles each button as locked or unlocked, and
 * CreateLights adds one page indicator per page. Update drags mainAnchor with the pointer while a
 * button is held, and otherwise eases it toward mainAnchorPosEnd. HandleDown and HandleUp decide
 * whether a press was a swipe, a page flick, a purchase of the next locked level or a level start.
 * currentPage, totalPages and mainAnchorPosEnd are shared by all of these paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelUIManager : MonoBehaviour {
	
	public tk2dSprite worldBG;
	
	private MainController mainController;
	private OverlayManager overlayManager;

	/// <summary>
	/// Lerp factors per second: a fast follow while dragging, and a slower ease toward the page
	/// target after release.
	/// </summary>
	private float cameraSpeed = 25f;
	private float snapBackSpeed = 5f;
	/// <summary>
	/// didSwipe is set once a drag passes 5% of the screen width; HandleUp then treats the release
	/// as a scroll rather than a tap.
	/// </summary>
	private bool didSwipe = false;
	private bool isDown = false;
	
	/// <summary>
	/// World-space point under the touch or mouse, refreshed at the end of each Update.
	/// </summary>
	private Vector3 position = Vector3.zero;
	
	private bool didChangePage = false;
	
	/// <summary>
	/// Page at the moment of the press; CheckPage compares against it to tell whether the drag
	/// itself already crossed to another page.
	/// </summary>
	private int startPage;
	
	/// <summary>
	/// Horizontal pointer movement in the last frame; HandleUp reads it as a flick.
	/// </summary>
	private float inertiaDistance;
	
	private Vector2 startPos;
	private Vector2 mainAnchorPos;
	private Vector2 scrollScorePos;
	private Vector3 scrollDialRot;
	
	private Vector2 mainAnchorPosEnd;
	private Vector2 scrollScorePosEnd;
	private Vector3 scrollDialRotEnd;
	
	/// <summary>
	/// Zero-based index of the last page, so the pages run 0..totalPages; loadLevel increments it
	/// each time a page fills.
	/// </summary>
	private int totalPages = 0;
	private int currentPage = 0;
	
	public GameObject LightPrefab;
	
	public GameObject MainAnchor;
	public GameObject LowerAnchor;
	public GameObject mainAnchor;
	
	private int maxPerPage = 8;

	public tk2dTextMesh title;
	
	public GameObject levelbutton;
	
	public tk2dUIItem[] buttons;
	public tk2dUIItem backButton;

	private string LatestLevel;

	private List<tk2dUIItem> levelButtons;
	
	/// <summary>
	/// Page i sits at local x = i * 1536 inside mainAnchor, so showing page i means moving the
	/// anchor to x = -i * 1536.
	/// </summary>
	private int pageSpacing = 1536;

	private Vector3 previousMousePosition;
	private Vector3 currentMousePosition;

	public void Start(){
		// Both mouse samples start equal, so the first frame's mouse delta is zero.
		previousMousePosition = Input.mousePosition;
		currentMousePosition = Input.mousePosition;
		levelButtons = new List<tk2dUIItem>();
		mainController = FindObjectOfType(typeof(MainController)) as MainController;
		overlayManager = FindObjectOfType(typeof(OverlayManager)) as OverlayManager;

		// Restores the page that GotoLevel stored before the level was entered.
		currentPage = mainController.levelPage;
		UpdateLatestLevel();
		worldBG.SetSprite("world" + mainController.worldIndex);

		// Worlds 1 to 4 get their own background scale, and 2 to 4 also a vertical offset; any
		// other index keeps the sprite's existing transform.
		switch (mainController.worldIndex) {
		case 1:
			worldBG.scale = Vector3.one * 1.99f;
			break;
		case 2:
			worldBG.scale = Vector3.one * 1.30f;
			worldBG.transform.localPosition = new Vector3(worldBG.transform.localPosition.x, -385f, worldBG.transform.localPosition.z);
			break;
		case 3:
			worldBG.scale = Vector3.one * 1.37f;
			worldBG.transform.localPosition = new Vector3(worldBG.transform.localPosition.x, -330f, worldBG.transform.localPosition.z);
			break;
		case 4:
			worldBG.scale = Vector3.one * 1.57f;
			worldBG.transform.localPosition = new Vector3(worldBG.transform.localPosition.x, -275f, worldBG.transform.localPosition.z);
			break;
		}

		StartCoroutine(loadLevel());
	}

	/// <summary>
	/// LatestLevel is the name of the next locked level that can be bought; it is an empty string
	/// when SaveManager returns null.
	/// </summary>
	private void UpdateLatestLevel(){
		string [] latest = SaveManager.CheckLatestLevel(mainController.worldIndex);
		if(latest != null){
			LatestLevel = latest[0];
		}else{
			LatestLevel = string.Empty;
		}
	}

	public void OnEnable() {
		
		// Each subscription here has a matching removal in OnDisable, so a disabled manager
		// receives no button or focus events.
		foreach (tk2dUIItem button in buttons) {
			button.OnClickUIItem += HandleClick;
			button.OnDownUIItem += HandleDown;
			button.OnReleaseUIItem += HandleUp;
		}
		FocusManager.AddItem(backButton);
		FocusManager.OnBackButton += GoBack;
		FocusManager.OnFocusChange += HandlefocusChange;
	}
	
	public void OnDisable() {
		
		foreach (tk2dUIItem button in buttons) {
			button.OnClickUIItem -= HandleClick;
			button.OnDownUIItem -= HandleDown;
			button.OnReleaseUIItem -= HandleUp;
		}
		FocusManager.RemoveItem(backButton);
		FocusManager.OnBackButton -= GoBack;
		FocusManager.OnFocusChange -= HandlefocusChange;
	}
	
	/// <summary>
	/// Keeps the page in step with keyboard or controller focus by scrolling to the page of the
	/// newly focused button.
	/// </summary>
	void HandlefocusChange(tk2dUIItem previousItem, tk2dUIItem focusItem){
		GotoPageWithItem(focusItem);
	}
	
	void HandleClick(tk2dUIItem clickedItem){
		switch (clickedItem.name) {
			case "CloseButton":
				GoBack();
				break;
		}
	}

	void UpdateLights(){
		foreach(Transform child in MainAnchor.transform){
			// A child named Light-N is lit only when N equals currentPage; other page lights are
			// switched off. The boss light, named BLight-N, is handled the same way with its own
			// sprites.
			if(child.name == ("Light-" + currentPage)){
				child.GetComponent<tk2dSprite>().SetSprite("pageLightOn");
			}else{
				if(child.name.IndexOf("Light") != -1)
					child.GetComponent<tk2dSprite>().SetSprite("pageLightOff");
			}
			
			if(child.name == ("BLight-" + currentPage)){
				child.GetComponent<tk2dSprite>().SetSprite("Boss_Icon_On");
			}else{
				if(child.name.IndexOf("BLight") != -1)
					child.GetComponent<tk2dSprite>().SetSprite("Boss_Icon_Off");
			}
		}		
	}
	
	/// <summary>
	/// Each child of mainAnchor is named after its level, and SaveManager gives back a
	/// colon-separated record for it: field 5 equal to 1 marks the level unlocked, and field 4
	/// holds its star count.
	/// </summary>
	void updateLevel(){
		int count = 0;
		tk2dTextMesh ttm;
		foreach(Transform child in mainAnchor.transform){
			string[] fullLevelName = SaveManager.FindFullLevelName(child.name).Split(new char[]{':'});
			bool unlocked = false;
			if(int.Parse(fullLevelName[5]) == 1){
				unlocked = true;
			}
			// count rises for locked children too, so the label shown is the button's position in
			// the grid, not its position among unlocked levels.
			count++;
			if(unlocked){
				child.GetComponent<Collider>().enabled = true;
				child.Find("UpState").GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
				child.Find("DownState").GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
				child.Find("Unlock").gameObject.SetActive(false);

				ttm = child.Find("UpState").Find("Number").GetComponent<tk2dTextMesh>();
				ttm.text = count.ToString();
				// When online, the label becomes the second and third underscore-separated parts
				// of field 1 joined by a dash, drawn at half scale.
				if(SaveManager.OnlineEnabled){
					ttm.scale = Vector3.one * 0.5f;
					ttm.text = fullLevelName[1].Split(new char[]{'_'})[1] + "-" + fullLevelName[1].Split(new char[]{'_'})[2];

				}
				
				ttm = child.Find("DownState").Find("Number").GetComponent<tk2dTextMesh>();
				ttm.text = count.ToString();
				if(SaveManager.OnlineEnabled){
					ttm.scale = Vector3.one * 0.5f;
					ttm.text = fullLevelName[1].Split(new char[]{'_'})[1] + "-" + fullLevelName[1].Split(new char[]{'_'})[2];
					
				}
				
				// Stars up to the saved count are filled; for example, a count of 2 fills Star1
				// and Star2 and leaves Star3 empty.
				for(int i = 1; i <= 3; i++){
					child.Find("Star" + i).gameObject.SetActive(true);
					
					if(i <= int.Parse(fullLevelName[4])){
						child.Find("Star" + i).GetComponent<tk2dSprite>().SetSprite("lstar_fill");
					}else{
						child.Find("Star" + i).GetComponent<tk2dSprite>().SetSprite("lstar");
					}	
				}
			}else{
				// Locked buttons are greyed, lose their number and stars, and show the unlock
				// graphic.
				child.GetComponent<Collider>().enabled = false;
				child.Find("Unlock").GetComponent<tk2dSprite>().SetSprite("SimpleUnlockLevelGraphic");
				child.Find("Unlock").Find("Text").GetComponent<Renderer>().enabled = false;
				child.Find("Unlock").Find("Graphic").GetComponent<Renderer>().enabled = false;
				// Only the next locked level (LatestLevel) can be tapped, to buy it.
				child.GetComponent<Collider>().enabled = child.name == LatestLevel;
				child.Find("UpState").GetComponent<tk2dSprite>().color = new Color(0.5f,0.5f,0.5f,1f);
				child.Find("DownState").GetComponent<tk2dSprite>().color = new Color(0.5f,0.5f,0.5f,1f);
				child.Find("Unlock").gameObject.SetActive(true);
				
				ttm = child.Find("UpState").Find("Number").GetComponent<tk2dTextMesh>();
				ttm.text = string.Empty;
				
				ttm = child.Find("DownState").Find("Number").GetComponent<tk2dTextMesh>();
				ttm.text = string.Empty;
				
				for(int i = 1; i <= 3; i++){
					child.Find("Star" + i).gameObject.SetActive(false);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Levels from the current save slot are kept when their world field matches the current world
	/// (world 1 also takes field 0) and their world:name pair is in SaveManager.LevelList.
	/// </summary>
	private IEnumerator loadLevel(){
		title.text = "WORLD " + mainController.worldIndex;
		int row = 1;
		int col = 1;
		int page = 1;
		
		int startX = -800;
		int startY = 900;
		
		int totalItems = 0;
		
		List<string> levelStats = SaveManager.PlayerSlots[SaveManager.CurrentSlot].LevelStats;

		tk2dUIItem itemToSelect = null;

		foreach(string s in levelStats){
			string[] splitLevel = s.Split(new char[]{':'});
			if(int.Parse(splitLevel[0]) == mainController.worldIndex || (mainController.worldIndex == 1 && int.Parse(splitLevel[0]) == 0)){
				if(SaveManager.LevelList.Contains(splitLevel[0]+":"+splitLevel[1])){ // check if the level is in the available level list
					
					// Pages hold maxPerPage buttons. On the ninth button, totalItems is 8 == 8 *
					// 1, so a new page starts one pageSpacing to the right and the row resets to
					// 1.
					if(totalItems == maxPerPage*page){
						row = 1;
						page ++;
						totalPages++;
						startX += pageSpacing;
					}		
					totalItems++;
					
					bool unlocked = false;
					
					if(int.Parse(splitLevel[5]) == 1){
						unlocked = true;
					}
					
					float offsetX = 0;
					if(row ==  2){
						offsetX = 200f;
					}
					
					GameObject newObject = Instantiate(levelbutton) as GameObject;
					newObject.transform.parent = mainAnchor.transform;
					// Example: on page 0, row 1, col 1 gives x = -800 + 400 = -400 and y = 900 -
					// 480 = 420; row 2 adds the 200 offset, so its first button sits at x = -200,
					// y = -60.
					newObject.transform.localPosition = new Vector3(startX + offsetX + (400 * col),startY - (480 * row),-10);	// A bit crooked
					newObject.name = splitLevel[1];
					
					// In world 4 the 25th button follows three full pages of eight, so it is
					// placed alone at the centre of page index 3 and redrawn as the boss icon.
					// CreateLights marks that same page with the boss light.
					if(mainController.worldIndex == 4 && totalItems == 25){
						foreach( Renderer r in newObject.GetComponentsInChildren<Renderer>(true) ) {
							r.enabled = false;
						}
						newObject.transform.localPosition = new Vector3(pageSpacing*3,0,-10);
						
						tk2dSpriteFromTexture tex = newObject.AddComponent<tk2dSpriteFromTexture>();
						tex.texture = Resources.Load("Images/Boss_Icon") as Texture;
						tex.spriteCollectionSize.pixelsPerMeter = 0.6f;
						tex.ForceBuild();
						if(unlocked){
							// When unlocked, the boss button swaps its collider for a BoxCollider,
							// drops the up/down button behaviour and gains a tween. When locked,
							// its sprite is tinted black and its collider turned off.
							Destroy(newObject.GetComponent<Collider>());
							
							newObject.AddComponent<BoxCollider>();
							Destroy(newObject.GetComponent<tk2dUIUpDownButton>());
							
							tk2dUITweenItem tt = newObject.AddComponent<tk2dUITweenItem>();
							tt.uiItem = newObject.GetComponent<tk2dUIItem>();
							// Toggling the tween off and on re-runs its OnEnable now that uiItem
							// has been set, since AddComponent enabled it before that.
							tt.enabled = false;
							tt.enabled = true;
							
							newObject.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
						}else{
							newObject.GetComponent<Collider>().enabled = false;
							newObject.GetComponent<tk2dSprite>().color = new Color(0,0,0,1f);
						}
					}
					
					tk2dUIItem item= newObject.GetComponent<tk2dUIItem>();
					levelButtons.Add(item);
					
					// Every button takes presses, so the next locked level can be bought once its
					// collider is on (updateLevel).
					item.OnDownUIItem += HandleDown;
					item.OnReleaseUIItem += HandleUp;
					// Only unlocked buttons join focus navigation. The button to focus is the last
					// played level, or, when none is recorded, an unlocked one: online the first
					// match wins, offline the last.
					if(unlocked){
						FocusManager.AddItem(item);
						if(mainController.lastPlayedLevel == string.Empty || mainController.lastPlayedLevel == null || mainController.lastPlayedLevel == newObject.name){
							if(SaveManager.OnlineEnabled){
								if(itemToSelect == null){
									itemToSelect = item;
								}
							}else{
								itemToSelect = item;
							}
						}
					}
					
					// Rows hold 3, 2 and 3 buttons in turn, which adds up to the 8 of maxPerPage;
					// the 200 offset on row 2 centres its two buttons.
					if((col >= 3 && row == 1) || (col >= 2 && row == 2) || col >=3 && row == 3){
						row++;
						col = 1;
					}else{
						col++;
					}
				}
			}
		}
		if(itemToSelect != null){
			FocusManager.SetFocus(itemToSelect);
		}
		updateLevel();
		CreateLights();
		// The anchor jumps straight to the stored page, and the end target matches it, so Update
		// does not slide it there.
		mainAnchorPosEnd = new Vector2((currentPage*-pageSpacing),0);
		mainAnchor.transform.localPosition = new Vector2((currentPage*-pageSpacing),0f);
		yield return null;
	}
	
	void CreateLights(){
		int spacing = 150;
		// The lights are centred on x = 0. With totalPages = 3 (four lights), start = -150 and
		// evenOffset = 75, which gives x = -225, -75, 75 and 225; with totalPages = 2 they fall at
		// -150, 0 and 150.
		int start = -spacing * (totalPages / 2);
		int evenOffset = 0;
		if((totalPages + 1) % 2 == 0){
			evenOffset = spacing / 2;
		}
		for(int i = 0; i <= totalPages; i++){
			GameObject light = Instantiate(LightPrefab) as GameObject;
			light.name = "Light-"+i;
			light.transform.parent = MainAnchor.transform;
			light.transform.localPosition = new Vector3(start - evenOffset + (i * spacing),-900,-32);
			if(i == currentPage){
				light.GetComponent<tk2dSprite>().SetSprite("pageLightOn");
			}
			if(mainController.worldIndex == 4 && i == 3){
				light.name = "BLight-"+i;
				light.GetComponent<tk2dSprite>().SetSprite("Boss_Icon_Off");
			}
		}
	}
	
	/// <summary>
	/// Records the drag's starting pointer point, anchor position and page; the close button is
	/// left to HandleClick.
	/// </summary>
	void HandleDown(tk2dUIItem clickedItem) {
		
		if(clickedItem.name == "CloseButton"){
			return;
		}
		
		didSwipe = false;
		isDown = true;
		
		didChangePage = false;
		
		startPage = currentPage;
		
		startPos = position;
		mainAnchorPos = mainAnchor.transform.localPosition;
	}
	
	void HandleUp(tk2dUIItem clickedItem) {
		
		if(clickedItem.name == "CloseButton"){
			return;
		}
		
		isDown = false;
		
		// A flick is more than 10 pixels of movement in the last frame. It steps one page only
		// when the drag has not already changed page; a leftward (negative) flick moves to the
		// next page, and the result is clamped to 0..totalPages.
		if(Mathf.Abs(inertiaDistance) > 10f){
			if(!didChangePage){
				if(inertiaDistance < 0){
					currentPage ++;
					if(currentPage > totalPages){
						currentPage = totalPages;
					}
				}else{
					currentPage --;
					if(currentPage < 0){
						currentPage = 0;
					}
				}
			}
		}
		
		mainAnchorPosEnd = new Vector2((currentPage*-pageSpacing),0);
		
		// A press without a swipe counts as a tap. ScrollButton taps only scroll, a tap on
		// LatestLevel tries to buy it, and any other button starts its level.
		if(!didSwipe){
			if(clickedItem.name != "ScrollButton"){
				
				if(clickedItem.name == LatestLevel){ // if the next level is locked
					// The price is this world's entry in LevelWorldCosts, at index worldIndex - 1.
					// The level is unlocked and the coins are deducted, then LatestLevel and the
					// button styling are refreshed so the next locked level becomes buyable.
					if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin >= OverlayManager.LevelWorldCosts[mainController.worldIndex-1]){ // if the player can afford this world's unlock cost, unlock the level!
						SaveManager.UnlockSpecificLevel(LatestLevel);
						SoundManager.PlaySound("purchase",true,true,0f);
						
						SaveManager.Save(SaveManager.CurrentSlot,"Coin",SaveManager.PlayerSlots[SaveManager.CurrentSlot].Coin - OverlayManager.LevelWorldCosts[mainController.worldIndex-1], false, true);
						
						overlayManager.ShowCoins(true, -OverlayManager.LevelWorldCosts[mainController.worldIndex-1]);
						overlayManager.ShowFlyCoin(clickedItem.transform.position,  -OverlayManager.LevelWorldCosts[mainController.worldIndex-1], 200);
						UpdateLatestLevel();
						updateLevel();
					}else{
						// Not enough money
					}
				}else{
					StartCoroutine(StartLevel(clickedItem, 0));
				}
			}
		}else{
			SoundManager.PlaySound("woosh",true,true,0f);
		}
	}
	
	IEnumerator StartLevel(tk2dUIItem clickedItem, float delay){
		yield return new WaitForSeconds(delay);
		GotoLevel(clickedItem);
	}
	
	/// <summary>
	/// Takes the page whose anchor position lies closest to the current anchor position; for
	/// example, anchor x = -900 is 900 from page 0 and 636 from page 1, so page 1 is chosen.
	/// </summary>
	private void CheckPage(){
		float smallestDstance = 9999;
		for (int i=0; i<=totalPages; i++){
			if(Vector3.Distance(mainAnchor.transform.localPosition,new Vector3((i*-pageSpacing),0,0)) < smallestDstance){
				smallestDstance = Vector3.Distance(mainAnchor.transform.localPosition,new Vector3((i*-pageSpacing),0,0));
				currentPage = i;
			}
		}
		
		if(currentPage != startPage){
			didChangePage = true;
		}
	}
	
	void Update () {
		
		currentMousePosition = Input.mousePosition;
		
		UpdateLights();

		// inertiaDistance is the horizontal change in pointer position since the previous frame, in pixels
		// the positive X axis is right
		if(Input.touchCount == 1){
			if(Input.GetTouch(0).phase == TouchPhase.Moved){
				inertiaDistance = Input.GetTouch(0).deltaPosition.x;
			}
		}else{
			if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer){
				inertiaDistance = (currentMousePosition - previousMousePosition).x; 
			}else{
				inertiaDistance = 0f;
			}
		}
	
		if(isDown){
			// The anchor follows the pointer's offset since the press: newPos.x is the anchor's
			// starting x plus how far the pointer has moved.
			Vector2 move = startPos - (Vector2)position;
			
			Vector3 newPos = new Vector3(mainAnchorPos.x - move.x, mainAnchor.transform.localPosition.y, mainAnchor.transform.localPosition.z);
			
			mainAnchor.transform.localPosition = Vector3.Lerp (mainAnchor.transform.localPosition, newPos , cameraSpeed * Time.deltaTime);
			
			CheckPage();
			
			if(Mathf.Abs(move.x) > Screen.width*0.05f){	// 5% of the screen width
				didSwipe = true;
			}
			
		}else{
			mainAnchor.transform.localPosition = Vector3.Lerp (mainAnchor.transform.localPosition, mainAnchorPosEnd, snapBackSpeed * Time.deltaTime);
		}
		
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if(Input.touchCount > 0){
				position = Camera.main.ScreenToWorldPoint( Input.GetTouch(0).position);
			}
			
		}else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer){
			position = Camera.main.ScreenToWorldPoint(currentMousePosition);
		}
		
		// Must run last, so the next frame's mouse delta covers exactly one frame.
		previousMousePosition = currentMousePosition;
	}
	
	bool firstGoto = true;
	/// <summary>
	/// Goto the page that an item is on
	/// </summary>
	/// <param name="item">Item.</param>
	void GotoPageWithItem(tk2dUIItem item){
		int itemIndex = levelButtons.IndexOf(item);
		// Integer division gives the page: index 13 / 8 = 1. An item not in levelButtons gives -1
		// / 8 = 0, which is page 0.
		int pageIndex = Mathf.FloorToInt(itemIndex / maxPerPage);
		
		GotoPage(pageIndex);
	}
	
	void GotoPage(int pageIndex){
		if(currentPage != pageIndex){
			currentPage = pageIndex;
			if(currentPage > totalPages){
				currentPage = totalPages;
			}
			// The first page change made through here is silent; later ones play the woosh.
			// firstGoto flips only when the page actually changes.
			if(!firstGoto){
				SoundManager.PlaySound("woosh",true,true,0f);
			}
			firstGoto = false;
			
			mainAnchorPosEnd = new Vector2((currentPage*-pageSpacing),0);
		}
	}

	/// <summary>
	/// Steps one page, clamped to the last page, and sets the target that Update eases toward.
	/// </summary>
	void GotoNextPage(){
		currentPage++;
		if(currentPage > totalPages){
			currentPage = totalPages;
		}
		SoundManager.PlaySound("woosh",true,true,0f);
		
		mainAnchorPosEnd = new Vector2((currentPage*-pageSpacing),0);
	}
	
	/// <summary>
	/// Steps back one page, clamped at 0.
	/// </summary>
	void GotoPrevPage(){
		currentPage--;
		if(currentPage < 0){
			currentPage = 0;
		}
		SoundManager.PlaySound("woosh",true,true,0f);
		
		mainAnchorPosEnd = new Vector2((currentPage*-pageSpacing),0);
	}

	void GoBack(){
		// Back is ignored while an overlay is showing.
		if(!overlayManager.IsOverlayShowing()){
			overlayManager.HideCoins(null);
			mainController.FadeOutToScene("Worlds", 0f, false);
		}
	}
	
	void GotoLevel(tk2dUIItem clickedItem){
		overlayManager.InputBlock.SetActive(false);
		overlayManager.HideCoins(null);
		// Turning off this object's UI input stops further taps during the fade, and levelPage
		// lets Start reopen this same page when the player returns.
		GetComponent<tk2dUIManager>().InputEnabled = false;
		MainController.DidSeeContinue = false;
		mainController.levelName = clickedItem.name;
		mainController.levelPage = currentPage;
		mainController.FadeOutToScene("Game", 0f, true);
	}
}
