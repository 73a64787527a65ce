/*
 * Drives a horizontally swiping menu of three pages of items. Each item is shown bright when its
 * name is in the current save slot's Crud list, and dimmed otherwise. Pressing an item starts a
 * drag that Update follows frame by frame. On release the menu snaps to a page, chosen by the drag
 * position or by a flick, and a tap that was not a swipe opens an overlay for an unlocked item.
 * Focus changes from FocusManager also slide to the page holding the focused item, and everything
 * pauses while the info overlay is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrudUIManager : MonoBehaviour {

	public GameObject LightPrefab;
	public GameObject MainAnchor;
	/// <summary>
	/// The pages are children of mainAnchor, which is the object that moves; the lights are
	/// parented to MainAnchor.
	/// </summary>
	public GameObject mainAnchor;
	public tk2dUIItem[] buttons;
	public tk2dUIItem backButton;
	
	private MainController mainController;
	private OverlayManager overlayManager;
	private float cameraSpeed = 25f;
	private float snapBackSpeed = 5f;
	private bool didSwipe;
	private Vector3 position;
	private bool isDown;
	private bool didChangePage;
	/// <summary>
	/// Index of the last page, not a count: pages run from 0 to totalPages, so 2 means three pages.
	/// </summary>
	private int totalPages = 2;
	private int startPage;
	/// <summary>
	/// Page n rests at anchor x = -n * pageSpacing, so page 2 sits at -3072.
	/// </summary>
	private int pageSpacing = 1536;
	/// <summary>
	/// Horizontal pointer movement during the latest frame, in screen pixels; its sign picks the
	/// flick direction on release.
	/// </summary>
	private float inertiaDistance;
	private Vector2 startPos;
	private Vector2 mainAnchorPos;
	private Vector2 mainAnchorPosEnd;
	private int currentPage;
	/// <summary>
	/// Kept across overlay openings so that focus returns to the item that was last opened.
	/// </summary>
	public tk2dUIItem selectedItem;
	private bool infoShowing;
	
	private Vector3 previousMousePosition;
	private Vector3 currentMousePosition;

	public void Start () 
	{
		previousMousePosition = Input.mousePosition;
		currentMousePosition = Input.mousePosition;
		mainController = FindObjectOfType(typeof(MainController)) as MainController;
		overlayManager = FindObjectOfType(typeof(OverlayManager)) as OverlayManager;
		CreateLights();
		CreateButtons();
	}
	
	/// <summary>
	/// Hooks drag handlers and focus registration onto every child of Page1 to Page3, and tints
	/// each one by whether its name is in the Crud list. It must alternate with DisableButtons,
	/// because two calls in a row subscribe each handler twice.
	/// </summary>
	private void CreateButtons()
	{
		if(backButton != null)
		{
			FocusManager.AddItem(backButton);
		}
		List<string> crud = SaveManager.PlayerSlots[SaveManager.CurrentSlot].Crud;
		
		tk2dUIItem focusButton = null;
		
		foreach(Transform t in mainAnchor.transform.Find("Page1"))
		{
			t.GetComponent<tk2dUIItem>().OnDownUIItem += HandleDown;
			t.GetComponent<tk2dUIItem>().OnReleaseUIItem += HandleUp;
			// The default focus target is the first child of Page1, used only when nothing was
			// selected before.
			if(focusButton == null)
			{
				focusButton = t.GetComponent<tk2dUIItem>();
			}
			if(crud.Contains(t.name))
			{
				t.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
			}
			else
			{
				// Locked items get half alpha; HandleUp relies on this by opening only items whose
				// alpha is at least 1.
				t.GetComponent<tk2dSprite>().color = new Color(0f,0f,0f,.5f);
			}
			FocusManager.AddItem(t.GetComponent<tk2dUIItem>());
			
		}
		
		foreach(Transform t in mainAnchor.transform.Find("Page2"))
		{
			t.GetComponent<tk2dUIItem>().OnDownUIItem += HandleDown;
			t.GetComponent<tk2dUIItem>().OnReleaseUIItem += HandleUp;
			if(crud.Contains(t.name))
			{
				t.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
			}
			else
			{
				t.GetComponent<tk2dSprite>().color = new Color(0f,0f,0f,.5f);
			}
			
			FocusManager.AddItem(t.GetComponent<tk2dUIItem>());
		}
		
		foreach(Transform t in mainAnchor.transform.Find("Page3"))
		{
			t.GetComponent<tk2dUIItem>().OnDownUIItem += HandleDown;
			t.GetComponent<tk2dUIItem>().OnReleaseUIItem += HandleUp;
			if(crud.Contains(t.name))
			{
				t.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,1f);
			}
			else
			{
				t.GetComponent<tk2dSprite>().color = new Color(0f,0f,0f,.5f);
			}
			FocusManager.AddItem(t.GetComponent<tk2dUIItem>());
		}
		
		if(selectedItem == null && focusButton != null)
		{
			selectedItem = focusButton;
		}
		if(selectedItem != null)
		{
			FocusManager.SetFocus(selectedItem);
		}
	}
	
	private void DisableButtons()
	{
		if(backButton != null)
		{
			FocusManager.RemoveItem(backButton);
		}
		foreach(Transform t in mainAnchor.transform.Find("Page1"))
		{
			t.GetComponent<tk2dUIItem>().OnDownUIItem -= HandleDown;
			t.GetComponent<tk2dUIItem>().OnReleaseUIItem -= HandleUp;
			FocusManager.RemoveItem(t.GetComponent<tk2dUIItem>());
		}
		
		foreach(Transform t in mainAnchor.transform.Find("Page2"))
		{
			t.GetComponent<tk2dUIItem>().OnDownUIItem -= HandleDown;
			t.GetComponent<tk2dUIItem>().OnReleaseUIItem -= HandleUp;
			FocusManager.RemoveItem(t.GetComponent<tk2dUIItem>());
		}
		
		foreach(Transform t in mainAnchor.transform.Find("Page3"))
		{
			t.GetComponent<tk2dUIItem>().OnDownUIItem -= HandleDown;
			t.GetComponent<tk2dUIItem>().OnReleaseUIItem -= HandleUp;
			FocusManager.RemoveItem(t.GetComponent<tk2dUIItem>());
		}
	}
	
	/// <summary>
	/// Places one light per page, 150 units apart and centred on x = 0. With totalPages 2,
	/// lightStart is -150 and odd stays 0, so the lights land at -150, 0 and 150; with totalPages
	/// 3, odd is 75 and the four lights land at -225, -75, 75 and 225.
	/// </summary>
	private void CreateLights()
	{
		int lightOffset = 150;
		int lightStart = (lightOffset * (totalPages/2)) * -1;
		int odd = 0;
		if((totalPages+1)%2 == 0)
		{
			odd = lightOffset/2;
		}
		
		for(int i = 0; i <= totalPages;i++)
		{
			GameObject light = (GameObject)Instantiate(LightPrefab);
			// UpdateLights matches this name against currentPage.
			light.name = "Light-"+i;
			light.transform.parent = MainAnchor.transform;
			light.transform.localPosition = new Vector3(lightStart+(i*lightOffset)-odd,-900,-32f);
			if(i==currentPage)
			{
				light.GetComponent<tk2dSprite>().SetSprite("pageLightOn");
			}
		}
	}
	
	/// <summary>
	/// Items in the buttons array also get click handling; page items get only down and up
	/// handlers, through CreateButtons.
	/// </summary>
	public void OnEnable()
	{
		foreach(tk2dUIItem item in buttons)
		{
			item.OnClickUIItem += HandleClick;
			item.OnDownUIItem += HandleDown;
			item.OnReleaseUIItem += HandleUp;
		}
		FocusManager.OnBackButton += GoBack;
		FocusManager.OnFocusChange += HandlefocusChange;
	}
	
	public void OnDisable()
	{
		foreach(tk2dUIItem item in buttons)
		{
			item.OnClickUIItem -= HandleClick;
			item.OnDownUIItem -= HandleDown;
			item.OnReleaseUIItem -= HandleUp;
		}
		DisableButtons();
		FocusManager.OnBackButton -= GoBack;
		FocusManager.OnFocusChange -= HandlefocusChange;
	}
	
	private void GoBack()
	{
		// The back action is ignored while any overlay is up.
		if(!overlayManager.IsOverlayShowing())
		{
			mainController.FadeOutToScene("Title");
		}
	}
	
	private void HandlefocusChange(tk2dUIItem previousItem, tk2dUIItem focusItem)
	{
		GotoPageWithItem(focusItem);
	}
	
	private void HandleClick(tk2dUIItem clickedItem)
	{
		switch(clickedItem.name)
		{
			case "CloseButton":
				GoBack();
				break;
		}
	}
	
	private void UpdateLights()
	{
		foreach(Transform child in MainAnchor.transform)
		{
			if(child.name == "Light-"+currentPage)
			{
				child.GetComponent<tk2dSprite>().SetSprite("pageLightOn");
			}
			else if(child.name.IndexOf("Light")!=-1)
			{
				child.GetComponent<tk2dSprite>().SetSprite("pageLightOff");
			}
		}
	}
	
	/// <summary>
	/// Starts a drag by recording the page, pointer position and anchor position that Update
	/// measures the drag against. CloseButton is skipped so that pressing it starts no drag.
	/// </summary>
	private void HandleDown(tk2dUIItem clickedItem)
	{	
		if(clickedItem.name == "CloseButton")
		{
			return;
		}
		didSwipe = false;
		isDown = true;
		didChangePage = false;
		startPage = currentPage;
		startPos = position;
		mainAnchorPos = mainAnchor.transform.localPosition;
	}
	
	private void HandleUp(tk2dUIItem clickedItem)
	{
		if(clickedItem.name == "CloseButton")
		{
			return;
		}
		isDown = false;
		// A flick of more than 10 pixels in the last frame moves one page, with leftward
		// (negative) motion going to the next page. This applies only if the drag itself did not
		// already reach a different page.
		if(Mathf.Abs(inertiaDistance)>10 && !didChangePage)
		{
			if(inertiaDistance<0)
			{
				currentPage++;
				if(currentPage>totalPages)
				{
					currentPage = totalPages;
				}
			}
			else
			{
				currentPage--;
				if(currentPage<0)
				{
					currentPage = 0;
				}
			}
		}
		// Update eases the anchor toward this target; for example, page 1 gives x = -1536.
		mainAnchorPosEnd = new Vector2 (currentPage*-pageSpacing,0);
		
		List<string> crud = SaveManager.PlayerSlots[SaveManager.CurrentSlot].Crud;
		// Only a tap, not a swipe, opens an item, and the overlay is keyed by the item's name.
		if(!didSwipe)
		{
			if(clickedItem.name != "ScrollButton" && crud.Contains(clickedItem.name))
			{
				if(clickedItem.GetComponent<tk2dSprite>().color.a>=1f)
				{
					selectedItem = clickedItem;
					// Page input is released before the overlay shows; CrudInfoHidden restores it.
					DisableButtons();
					infoShowing = true;
					overlayManager.ShowCrudInfo(clickedItem.name);
					overlayManager.ShowFade(false,"Fade",1,0.6f);
				}
			}
		}
		else
		{
			SoundManager.PlaySound("woosh",true,true);
		}
	}
	
	/// <summary>
	/// Resumes Update and re-registers the pages, refocusing selectedItem; it must be called when
	/// the info overlay closes.
	/// </summary>
	public void CrudInfoHidden()
	{
		infoShowing = false;
		CreateButtons();
	}
	
	/// <summary>
	/// Picks the page whose rest position is nearest the anchor. For x = -900 the distances are
	/// 900, 636 and 2172, so page 1 wins. If the anchor is 9999 or more from every page,
	/// currentPage keeps its old value.
	/// </summary>
	private void CheckPage()
	{
		float smallestDistance = 9999;
		
		for(int i = 0; i <= totalPages;i++)
		{
			if(Vector3.Distance(mainAnchor.transform.localPosition,new Vector3(i*-pageSpacing,0))<smallestDistance)
			{
				smallestDistance = Vector3.Distance(mainAnchor.transform.localPosition,new Vector3(i*-pageSpacing,0));
				currentPage = i;
			}
		}
		if(currentPage!=startPage)
		{
			didChangePage = true;
		}
	}
	
	private void Update () 
	{
		if(infoShowing)
		{
			return;
		}
		
		UpdateLights();
		currentMousePosition = Input.mousePosition;
		
		// With exactly one touch, that touch's delta is used; a touch that is not moving leaves
		// the previous value in place.
		if(Input.touchCount == 1)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
				inertiaDistance = Input.GetTouch(0).deltaPosition.x;
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer
		 || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			inertiaDistance = (currentMousePosition-previousMousePosition).x;	
		}
		else
		{
			inertiaDistance = 0;
		}
		
		if(isDown)
		{
			// position still holds last frame's sample, because it is refreshed at the end of
			// Update, so the drag trails the pointer by one frame.
			Vector2 totalDistance = startPos-(Vector2)position;
			Vector3 mainAnchorPosLerp = new Vector3(mainAnchorPos.x-totalDistance.x,mainAnchor.transform.localPosition.y,mainAnchor.transform.localPosition.z);
			mainAnchor.transform.localPosition = Vector3.Lerp(mainAnchor.transform.localPosition,mainAnchorPosLerp,cameraSpeed*Time.deltaTime);
			CheckPage();
			// Once the drag's x distance exceeds 5% of Screen.width, the release counts as a swipe
			// and will not open an item.
			if(Mathf.Abs(totalDistance.x)>Screen.width*.05f)
			{
				didSwipe = true;
			}
		}
		else
		{
			mainAnchor.transform.localPosition = Vector3.Lerp(mainAnchor.transform.localPosition,mainAnchorPosEnd,snapBackSpeed*Time.deltaTime);
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			if(Input.touchCount > 0)
			{
				position = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
			}
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer
		 || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		// Stored last so that next frame's mouse delta spans exactly one frame.
		previousMousePosition = currentMousePosition;
	}
	
	private void GotoPageWithItem(tk2dUIItem item)
	{
		// An item whose parent is not Page1, Page2 or Page3 causes no slide.
		switch(item.transform.parent.name)
		{
			case "Page1":
				GotoPage(0);
				break;
			case "Page2":
				GotoPage(1);
				break;
			case "Page3":
				GotoPage(2);
				break;
		}
	}
	
	/// <summary>
	/// Only the upper end is clamped, and the woosh plays even when the page does not change.
	/// </summary>
	private void GotoPage(int pageIndex)
	{
		currentPage = pageIndex;
		if(currentPage>totalPages)
		{
			currentPage = totalPages;
		}
		SoundManager.PlaySound("woosh",true,true);
		mainAnchorPosEnd = new Vector2 (currentPage*-pageSpacing,0);
	}
	
	private void RemoveWarnings()
	{
		Debug.Log(cameraSpeed);
		Debug.Log(isDown);
	}
}
