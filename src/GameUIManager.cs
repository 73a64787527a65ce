/*
 * Runs the in-game HUD buttons and the pause flow. Start finds the scene's MainController and
 * OverlayManager, shows the smart-bomb HUD only when the current save slot holds one or more, and
 * hides the buttons in editor mode. OnEnable and OnDisable add and remove the same handlers, so
 * subscriptions stay paired. The pause button, the play/pause input and, on an Apple remote, the
 * back button all lead to PauseGame.
 */
using UnityEngine;
using Holoville.HOTween;

public class GameUIManager : MonoBehaviour {
	public tk2dUIItem[] buttons;
	public tk2dClippedSprite hpbar;
	public GameObject hpmask;
	public Transform[] HUD;

	public GameObject smartbombhud;
	public GameObject bombhud;
	public GameObject weaponhud;
	public GameObject[] pillbughud;
	public GameObject crudhud;

	private MainController mainController;
	private OverlayManager overlayManager;

	/// <summary>
	/// Whether the tab panel is slid out; each TabButton click flips it to choose the tween target.
	/// </summary>
	private bool tabOut;

	public void Start() {
		mainController = (MainController)FindObjectOfType(typeof(MainController));
		overlayManager = (OverlayManager)FindObjectOfType(typeof(OverlayManager));

		if(SaveManager.PlayerSlots[SaveManager.CurrentSlot].SmartBomb > 0){
			smartbombhud.SetActive(true);
		} else {
			smartbombhud.SetActive(false);
		}

		if(mainController.isEditor){
			foreach(tk2dUIItem button in buttons){
				button.gameObject.SetActive(false);
			}
		}
	}

	public void OnEnable() {
		foreach (tk2dUIItem button in buttons) {
			button.OnClickUIItem += HandleClick;
		}
		FocusManager.OnPlayPauseButton	+= HandlePausePlayButton;
		FocusManager.OnBackButton		+= HandleMenuButton;
	}

	public void OnDisable() {
		foreach (tk2dUIItem button in buttons) {
			button.OnClickUIItem -= HandleClick;
		}
		FocusManager.OnPlayPauseButton	-= HandlePausePlayButton;
		FocusManager.OnBackButton		-= HandleMenuButton;
	}

	private void HandlePausePlayButton()
	{
		PauseGame();
	}

	private void HandleMenuButton()
	{
		if(FocusManager.usingAppleRemote) {
			PauseGame();
		}
	}

	/// <summary>
	/// Does nothing while the overlay is animating or showing controls, or while the game is over,
	/// pausing is blocked, or ghost mode or a tutorial is active. Unpausing is left to PauseClose;
	/// pausing first silences ambient and looping sounds, then shows the pause, fade and coin
	/// overlays.
	/// </summary>
	private void PauseGame(){
		if(overlayManager.isAnimating){
			return;
		}
		if(overlayManager.isShowingControls){
			return;
		}
		var player = (Player)FindObjectOfType(typeof(Player));
		if(player.gameOver){
			return;
		}
		if(player.cantPause){
			return;
		}
		if(player.GhostMode){
			return;
		}
		if(player.isTutorial){
			return;
		}
		if(player.gamePaused){
			overlayManager.PauseClose();
		} else {
			SoundManager.StopAmbient();
			SoundManager.MuteLoopingSounds();
			overlayManager.HideTutorial();
			player.gamePaused = true;
			overlayManager.ShowPause(0f);
			overlayManager.ShowFade(false, "Fade", 1, 0.6f, 0f, string.Empty);
			overlayManager.ShowCoins(true);
		}
	}

	private void HandleClick(tk2dUIItem clickedItem)
	{
		var player = (Player)FindObjectOfType(typeof(Player));

		// Buttons are matched by GameObject name, so a renamed button falls through every case and
		// does nothing.
		switch (clickedItem.name){
			case "PauseButton":
				PauseGame();
			break;
			case "TabButton":
				if(player.gamePaused){
					return;
				}
				if(player.isTutorial){
					return;
				}
				if(tabOut){
					tabOut = false;
					// Tweens only the parent panel's x over half a second, to 225 when closing and
					// to 50 when opening.
					HOTween.To(clickedItem.transform.parent, 0.5f, new TweenParms().Ease(EaseType.EaseOutCubic)
						.AutoKill(true)
						.Prop("localPosition", new Vector3(225, clickedItem.transform.parent.localPosition.y, clickedItem.transform.parent.localPosition.z)));
				} else {
					tabOut = true;
					HOTween.To(clickedItem.transform.parent, 0.5f, new TweenParms().Ease(EaseType.EaseOutCubic)
						.AutoKill(true)
						.Prop("localPosition", new Vector3(50, clickedItem.transform.parent.localPosition.y, clickedItem.transform.parent.localPosition.z)));
				}
			break;
			case "SmartbombButton":
				if(player.gamePaused){
					return;
				}
				if(player.isTutorial){
					return;
				}
				player.SmartBomb();
			break;
		}
	}
}
