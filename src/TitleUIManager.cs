/*
 * Runs the title screen. On the first arrival it fades out two splash sprites before enabling
 * focus navigation; on later arrivals it skips straight to completion. Main buttons scale in when
 * the component is enabled and register click and focus handlers. An options menu fans the options
 * buttons, plus an optional sign-in/out button, upward with staggered tweens and collapses them
 * again, and MenuEnabled blocks toggling until the last options tween finishes. Clicks are
 * dispatched by GameObject name to scene changes through MainController, cloud overlays or menu
 * toggling.
 */
using System.Xml.Serialization;
using UnityEngine;
using System.Xml.XPath;
using Pribetor.CloudOnce.Cloud;

using Holoville.HOTween;

public class TitleUIManager : MonoBehaviour
{
  public tk2dBaseSprite splashCover;
  public tk2dBaseSprite splashFader;
  public tk2dUIItem[] buttons;
  public tk2dUIItem[] optionsButtons;
  public tk2dUIItem cheatButton;
  public tk2dUIItem signInOutButton;

  OverlayManager overlayManager;
  MainController mainController;

  /// <summary>
  /// Tracks whether the options buttons are fanned out; HandleBackButton and the menu cases of
  /// HandleClick read and flip it.
  /// </summary>
  bool MenuOpen = false;
  /// <summary>
  /// Set false at the start of OpenMenu and CloseMenu and back to true only by the completion
  /// callback on one options tween, so MenuButton and CloseButton clicks are ignored meanwhile.
  /// </summary>
  bool MenuEnabled = true;
  void Awake()
  {
    UpdateSignInOutButton();
  }

  // Update is called once per frame
  void Update()
  {
    // Polling every frame keeps the button art matching the provider's signed-in state whenever it
    // changes, including after SignIn or SignOut.
    UpdateSignInOutButton();
  }


  public void Start()
  {

    // The editor button stays visible only when the build is a debug build and online features are
    // enabled.
    if(!SaveManager.DebugBuild || !SaveManager.OnlineEnabled) {
      transform.Find("tk2dCamera").Find("Anchor (UpperRight)").Find("EditorButton").gameObject.SetActive(false);
    }

    if(cheatButton != null) {
      cheatButton.gameObject.SetActive(SaveManager.AllowCheats);
    }

    overlayManager = FindObjectOfType(typeof(OverlayManager)) as OverlayManager;

    mainController = FindObjectOfType(typeof(MainController)) as MainController;

    // While MainController still holds a splash object, this starts the title music crossfade and
    // destroys the splash.
    if (mainController.splash != null) {
      mainController.soundManager.StartCoroutine(mainController.soundManager.xFadeMusic("title_loop", false));
      Destroy(mainController.splash.gameObject);
    }

    // Resets navigation state so the world and level selection screens start again from page 0.
    mainController.firstLoad = false;
    mainController.worldPage = 0;
    mainController.levelPage = 0;
    mainController.lastPlayedLevel = string.Empty;

    overlayManager.HideCoins(null);

    FocusManager.Disable();

    // Options buttons sit at full scale but stay disabled and unsubscribed until OpenMenu
    // registers them.
    foreach(tk2dUIItem item in optionsButtons) {
      item.transform.localScale = Vector3.one;
      item.enabled = false;
    }
    if (signInOutButton != null) {
      signInOutButton.transform.localScale = Vector3.one;
      signInOutButton.enabled = false;
    }


    // SplashComplete sets reachedTitleScreen, so the fade plays once and later visits go straight
    // to completion.
    if(SaveManager.reachedTitleScreen) {
      SplashComplete();
    }else{
      FadeOutSplash();
    }

  }


  void FadeOutSplash()
  {
    splashCover.gameObject.SetActive(true);
    splashFader.gameObject.SetActive(true);

    // The cover fades to transparent white after a 1s delay, ending at 1.5s. The fader fades to
    // transparent black after 1.6s, ending at 2.1s, and calls SplashComplete.
    TweenParms parms = new TweenParms();
    parms.Ease(EaseType.EaseInOutQuad);

    parms.Delay(1f);
    parms.Prop("color", new Color(1,1,1,0));
    HOTween.To(splashCover, .5f, parms);

    parms.Prop("color", new Color(0,0,0,0));
    parms.Delay(1.6f);
    parms.OnComplete(SplashComplete);

    HOTween.To(splashFader, .5f, parms);
  }

  /// <summary>
  /// When a challenge is available the game jumps to it and focus is never re-enabled here;
  /// otherwise this undoes the FocusManager.Disable from Start.
  /// </summary>
  void SplashComplete()
  {
    SaveManager.reachedTitleScreen = true;
    Destroy(splashCover.gameObject);
    Destroy(splashFader.gameObject);
    if(SaveManager.challengeAvailable) {
      SaveManager.instance.GoToChallengeLevel();
    }else{
      FocusManager.Enable();
    }
  }

  /// <summary>
  /// Each main button starts at zero scale and grows to full size over 1s with EaseOutBack, using
  /// its name as the tween id; PlayButton receives initial focus.
  /// </summary>
  public void OnEnable()
  {
    GetComponent<tk2dUIManager>().InputEnabled = true;

    foreach(tk2dUIItem button in buttons) {
      button.OnClickUIItem += HandleClick;

      button.transform.localScale = new Vector3(0, 0, 0);
      HOTween.To(button.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1,1,1)).Ease(EaseType.EaseOutBack).Id(button.name));

      FocusManager.AddItem(button);

      if(button.name == "PlayButton") {
        FocusManager.SetFocus(button);
      }
    }

    FocusManager.OnFocusChange += HandleFocusChange;
    FocusManager.OnBackButton += HandleBackButton;
  }

  /// <summary>
  /// Also called directly before every scene change so no further clicks are handled. Removing a
  /// handler that was never added to a C# event does nothing, so options buttons are unsubscribed
  /// whether or not the menu is open.
  /// </summary>
  public void OnDisable()
  {
    GetComponent<tk2dUIManager>().InputEnabled = false;

    foreach(tk2dUIItem button in buttons) {
      button.OnClickUIItem -= HandleClick;
      FocusManager.RemoveItem(button);
    }
    foreach(tk2dUIItem button in optionsButtons) {
      button.OnClickUIItem -= HandleClick;
      FocusManager.RemoveItem(button);
    }
    if (signInOutButton != null) {
      signInOutButton.OnClickUIItem -= HandleClick;
      FocusManager.RemoveItem(signInOutButton);
    }

    FocusManager.OnFocusChange -= HandleFocusChange;
    FocusManager.OnBackButton -= HandleBackButton;
  }

  /// <summary>
  /// Back closes an open menu; otherwise it quits the application.
  /// </summary>
  void HandleBackButton()
  {
    if(MenuOpen) {
      MenuOpen = false;
      CloseMenu();
    }else{
      Application.Quit();
    }
  }

  void HandleFocusChange(tk2dUIItem previousItem, tk2dUIItem focusItem)
  {
  }

  /// <summary>
  /// With time .15, button i moves to y = 200+(i+1)*300 after a delay of .01875*i over .075*(i+1)
  /// seconds. For example, i=0 goes to y 500 in .075s and i=2 to y 1100 after .0375s over .225s.
  /// Only the last options button calls MenuOpened.
  /// </summary>
  void OpenMenu()
  {
    MenuEnabled = false;
    float time = .15f;
    int i = 0;

    foreach(tk2dUIItem item in optionsButtons) {

      TweenParms parms = new TweenParms().AutoKill(true).Ease(EaseType.EaseOutBack).Prop("localPosition", new Vector3(200, 200 + ((i+1) * 300), item.transform.localPosition.z));
      parms.Delay(time * .125f * i);
      parms.Prop("localScale", Vector3.one);

      if(i == optionsButtons.Length-1) {
        parms = parms.OnComplete(MenuOpened);
      }

      HOTween.To(item.transform, (time * (i+1) * .5f), parms);
      item.OnClickUIItem += HandleClick;

      FocusManager.AddItem(item);
      item.enabled = true;

      i++;
    }

    if (signInOutButton != null) {
      // The sign-in/out button takes the next slot after the options buttons, with i equal to
      // optionsButtons.Length.
      TweenParms parms = new TweenParms().AutoKill(true).Ease(EaseType.EaseOutBack).Prop("localPosition", new Vector3(200, 200 + ((i + 1) * 300), signInOutButton.transform.localPosition.z));
      parms.Delay(time * .125f * i);
      parms.Prop("localScale", Vector3.one);


      HOTween.To(signInOutButton.transform, (time * (i + 1) * .5f), parms);
      signInOutButton.OnClickUIItem += HandleClick;

      FocusManager.AddItem(signInOutButton);
      signInOutButton.enabled = true;
    }

  }

  /// <summary>
  /// i counts down, so the first array entry gets the longest delay and duration and carries the
  /// MenuClosed callback. With 3 buttons it gets a .0375s delay and .15s duration, while the last
  /// gets 0 for both. Every button returns to (200, 200).
  /// </summary>
  void CloseMenu()
  {
    MenuEnabled = false;
    float time = .15f;
    int i = optionsButtons.Length - 1;

    foreach(tk2dUIItem item in optionsButtons) {

      TweenParms parms = new TweenParms().AutoKill(true).Ease(EaseType.EaseInBack).Prop("localPosition", new Vector3(200, 200, item.transform.localPosition.z));
      parms.Delay(time * .125f * i);

      if(i == optionsButtons.Length-1) {
        parms = parms.OnComplete(MenuClosed);
      }

      HOTween.To(item.transform, (time * i * .5f), parms);
      item.OnClickUIItem -= HandleClick;

      FocusManager.RemoveItem(item);

      item.enabled = false;
      i--;
    }

    if (signInOutButton != null) {

      // The loop leaves i at -1, so this makes it 0 and the sign-in/out button collapses with no
      // delay and zero duration.
      i++;
      TweenParms parms = new TweenParms().AutoKill(true).Ease(EaseType.EaseInBack).Prop("localPosition", new Vector3(200, 200, signInOutButton.transform.localPosition.z));
      parms.Delay(time * .125f * i);


      HOTween.To(signInOutButton.transform, (time * i * .5f), parms);
      signInOutButton.OnClickUIItem -= HandleClick;

      FocusManager.RemoveItem(signInOutButton);

      signInOutButton.enabled = false;
      i--;
    }

  }

  void MenuOpened()
  {
    MenuEnabled = true;
  }

  void MenuClosed()
  {
    MenuEnabled = true;
  }

  void OnPlayButton()
  {
    OnDisable();

    mainController.isEditor = false;
    // Players in the current slot who have not seen the intro go to Intro first; the rest go to
    // Worlds.
    if (SaveManager.PlayerSlots[SaveManager.CurrentSlot].IntroSeen == 0)
    {
      mainController.FadeOutToScene("Intro", 0f, false);
    }
    else
    {
      mainController.FadeOutToScene("Worlds", 0f, false);
    }
  }


  void HandleClick(tk2dUIItem clickedItem)
  {
    // Names that match no case are ignored. Cases that change scene call OnDisable first to detach
    // every handler.
    switch (clickedItem.name)
    {
      case "EditorButton":
        OnDisable();
        mainController.FadeOutToScene("Editor", 0f, false);
        break;
      case "PlayButton":
        OnPlayButton();
        break;
      case "CheatButton":
       OnDisable();
        mainController.isEditor = false;
        mainController.FadeOutToScene("Cheats", 0f, false);
        break;
      case "RemoteButton":
      case "IntroButton":
       OnDisable();
        mainController.isEditor = false;
        mainController.FadeOutToScene("Intro", 0f, false);
        break;
      case "OutroButton":
        OnDisable();
        mainController.isEditor = false;
        mainController.FadeOutToScene("Outro", 0f, false);
        break;
      case "CloseButton":
      case "MenuButton":
        // Drops the toggle while an open or close tween is still running.
        if(!MenuEnabled) {
          return;
        }

        if(MenuOpen) {
          MenuOpen = false;
          CloseMenu();
        }else{
          MenuOpen = true;
          OpenMenu();
        }
        break;
      // Collapses the menu without checking MenuEnabled before showing the platform overlay.
      case "AchievementButton":
        print("Achievements");
         MenuOpen = false;
          CloseMenu();
        CloudOnceManager.ShowAchievementsOverlay();
        break;
      case "LeaderboardButton":
          MenuOpen = false;
          CloseMenu();
        CloudOnceManager.ShowLeaderboardsOverlay();
        break;
      case "CrudButton":
        OnDisable();
        mainController.FadeOutToScene("Crud", 0f, false);
        break;
      case "CreditsButton":
        OnDisable();
        mainController.FadeOutToScene("Credits", 0f, false);
        break;
      case "ControlsButton":
          MenuOpen = false;
          CloseMenu();
        break;
      case "SignInOutButton":
        if (Cloud.Provider.IsSignedIn) {
          SignOut();
        }else{
          SignIn();
        }
        break;
    }
  }


  static void SignIn() {
    Pribetor.CloudOnce.Internal.Providers.GooglePlayGamesCloudProvider.IsGuestUserDefault = false;
    Cloud.Provider.Initialize(true);
  }

  void SignOut() {
    Pribetor.CloudOnce.Internal.Providers.GooglePlayGamesCloudProvider.Instance.SignOut();
  }

  void UpdateSignInOutButton() {
    if (signInOutButton != null) {
      signInOutButton.gameObject.SetActive(false);
      signInOutButton.gameObject.SetActive(true);
      // Swaps the sprites on the UpState and DownState children to show the action opposite to the
      // current sign-in state.
      if (Cloud.Provider.IsSignedIn) {
        signInOutButton.transform.Find("UpState").GetComponent<tk2dSprite>().SetSprite("SignOutButton");
        signInOutButton.transform.Find("DownState").GetComponent<tk2dSprite>().SetSprite("SignOutButton_Pressed");
      }else{
        signInOutButton.transform.Find("UpState").GetComponent<tk2dSprite>().SetSprite("SignInButton");
        signInOutButton.transform.Find("DownState").GetComponent<tk2dSprite>().SetSprite("SignInButton_Pressed");
      }
    }
  }
}
