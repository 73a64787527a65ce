/*
 * Persists across scene loads and runs every screen transition: FadeOut tweens a black background
 * and circle-wipe sprites to full opacity while showing a random tooltip, and FadeIn tweens them
 * back to transparent. The end of each fade fires a delegate chain. FadeOutToScene hooks
 * LoadNextScene onto that chain, which either adds the next scene at once or switches to a
 * "Loading" scene first. LoadNextSceneComplete adds the scene additively, picks its music, reports
 * it to analytics, then fades in unless told to wait. Start sets a zoom factor from the screen
 * aspect, finds the managers and runs the first fade-in, which starts the splash.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class MainController : MonoBehaviour
{
    /// <summary>
    /// Invoked when a fade-in finishes. Handlers add themselves with += and may remove themselves
    /// when they run.
    /// </summary>
    public delegate void FadeInCallback();

    public delegate void FadeOutCallback();

    /// <summary>
    /// PlaySceneMusic compares levelName with this to choose the boss track for the "Game" scene.
    /// </summary>
    public const string bossLevel = "Level_4_25";

    [HideInInspector]
    public bool isEditor = false;
    [HideInInspector]
    public EditorLoader currentEditor = null;

    [HideInInspector]
    public int worldPage = 0;
    [HideInInspector]
    public int levelPage = 0;

    [HideInInspector]
    public bool playMovies = false;
    [HideInInspector]
    public bool firstTimeMovies = false;

    [HideInInspector]
    public int previousGame = 0;
    [HideInInspector]
    public int endType = 0;

    public GameObject FPS = null;
    public tk2dCamera cam = null;

    public Splash splash = null;
    public tk2dSprite[] fades = null;
    public tk2dSlicedSprite tooltipBG = null;

    public float loaderPercent = 0;

    public static bool DidSeeContinue = false;

    [HideInInspector]
    public string editorLevel = string.Empty;
    [HideInInspector]
    public string levelName = string.Empty;
    [HideInInspector]
    public int worldIndex = 1;
    [HideInInspector]
    public int currentSlot = -1;
    [HideInInspector]
    public string lastPlayedLevel = string.Empty;

    [HideInInspector]
    public string movieName = string.Empty;
    [HideInInspector]
    public string movieGame = string.Empty;

    private TweenParms fadeInTweenParms;
    private TweenParms fadeOutTweenParms;

    [HideInInspector]
    public bool firstLoad;
    private float faderTime = 0.75f;
    private string nextSceneName;
    /// <summary>
    /// Set in LoadNextSceneComplete; OnGUI checks it for "Game" before showing the level name.
    /// </summary>
    public static string loadedScene = string.Empty;

    /// <summary>
    /// A negative value turns idle counting off. Zero or more collects fractions of a second in
    /// idleMachine.
    /// </summary>
    [HideInInspector]
    public float inactiveIncrement = -1;
    [HideInInspector]
    public float inactiveTimer = 0;

    [HideInInspector]
    public bool WaitUntilFullyLoaded = false;

	/// <summary>
	/// Set in Start: 1.25 when height/width is above 1.34, otherwise 1.
	/// </summary>
	public static float GameZoom = 1f;
	
	public static string unityAdsID_Android = "YOUR_UNITY_ADS_ANDROID_ID";
	public static string unityAdsID = "YOUR_UNITY_ADS_IOS_ID";
	
	public static string levelURL = "http://levels.example/public/cmd/ptp/";
	public static string flurryID = "YOUR_FLURRY_API_KEY";
	
    [HideInInspector]
    public SaveManager saveManager = null;
    [HideInInspector]
    public SoundManager soundManager = null;

    /// <summary>
    /// Several handlers can be chained. DoSplash, KillSplash and LoadNextScene each unsubscribe on
    /// their first call, so they fire for one fade only.
    /// </summary>
    public FadeInCallback OnFadeInCallback { set; get; }

    public FadeOutCallback OnFadeOutCallback { set; get; }

    void OnGUI()
    {
        if (SaveManager.DebugBuild)
        {
            // Layout coordinates assume a 768-pixel-wide screen. For example, a width of 1536
            // gives a ratio of 2, so a label at x 563 is drawn at 1126.
            float ratio = ((float)Screen.width / 768f);
			
            Matrix4x4 scale = Matrix4x4.Scale(new Vector3(ratio, ratio, ratio));
			
            GUI.matrix = scale;
            
			GUI.skin.label.alignment = TextAnchor.UpperRight;
    
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GUI.Label(new Rect(563, 0, 200, 25), "iOS");
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GUI.Label(new Rect(563, 0, 200, 25), "Android");
            }
            else
            {
                GUI.Label(new Rect(563, 0, 200, 25), "Editor");
            }

            GUI.Label(new Rect(563, 20, 200, 25), "Quality - " + QualitySettings.GetQualityLevel());
            
            if (loadedScene.IndexOf("Game") != -1)
            {
                GUI.Label(new Rect(563, 40, 200, 25), levelName);
            }
        }
    }

    private void idleMachine()
    {
        // Example: 0.6 plus a 0.5 frame gives 1.1, which resets to 0 and adds one to
        // inactiveTimer. The leftover 0.1 is dropped, so each counted second can take a little
        // longer than a real second.
        if (inactiveIncrement >= 0)
        {
            inactiveIncrement += Time.deltaTime;

            if (inactiveIncrement >= 1)
            {
                inactiveIncrement = 0;
                inactiveTimer += 1;
            }
        }
    }

    void Update()
    {
        idleMachine();
    }

    public void Start()
    {
        // Keeps this controller and its fade sprites alive when Application.LoadLevel("Loading")
        // replaces the scene.
        DontDestroyOnLoad(this);

        // Disable FPS on release build
        if (!SaveManager.DebugBuild)
        {
            // FPS must be assigned in release builds, or this line throws.
            FPS.SetActive(false);
        }

		//SET GameZoom
		Debug.LogWarning("screenRatio: " + ((float)Screen.height / (float)Screen.width));
		
		// Examples: 1024x768 gives 1.333, so zoom 1; 1136x640 gives 1.775, so zoom 1.25.
		if(((float)Screen.height / (float)Screen.width) > 1.34f)
			MainController.GameZoom = 1.25f;
		else
			MainController.GameZoom = 1f;
		
		print("Zoom Level: " + MainController.GameZoom);
		
        // Get the managers
        soundManager = FindObjectOfType(typeof(SoundManager)) as SoundManager;
        saveManager = FindObjectOfType(typeof(SaveManager)) as SaveManager;

        // First drama
        OnFadeInCallback += new FadeInCallback(DoSplash);
        OnFadeOutCallback += new FadeOutCallback(KillSplash);

        FadeIn();
    }

    private void OnApplicationQuit()
    {
        print("Quit App");
    }

    private void OnApplicationPause(bool  pauseStatus)
    {
        print("Paused App: " + pauseStatus);
    }

    void DoSplash()
    {
        // Unsubscribes so later fade-ins don't restart the splash.
        OnFadeInCallback -= DoSplash;

        splash.Go();
    }

    void KillSplash()
    {
        OnFadeOutCallback -= KillSplash;

        // Guards against the splash being already gone.
        if (splash != null)
            Destroy(splash.gameObject);
    }

    public void FadeIn()
    {
        // Fades out the tooltip shown during the previous fade-out. That tween's completion
        // destroys the tooltip.
        FadeInTooltip();

        // Fade in the black background
        HOTween.Kill(tooltipBG.name);

        fadeInTweenParms = new TweenParms();
        fadeInTweenParms.Ease(EaseType.EaseInOutQuad);
        fadeInTweenParms.Prop("color", new Color(tooltipBG.color.r, tooltipBG.color.g, tooltipBG.color.b, 0));
        // Only the background tween has OnComplete, so FadeInComplete runs once per fade-in and
        // not once per wipe sprite. All of them share faderTime.
        fadeInTweenParms.OnComplete(FadeInComplete);
        fadeInTweenParms.Id(tooltipBG.name);

        HOTween.To(tooltipBG, faderTime, fadeInTweenParms);

        // Fade in the that fancy circle wipe
        foreach (tk2dSprite fade in fades)
        {
            HOTween.Kill(fade.name);

            fadeInTweenParms = new TweenParms();
            fadeInTweenParms.Ease(EaseType.EaseInOutQuad);
            fadeInTweenParms.Prop("color", new Color(fade.color.r, fade.color.g, fade.color.b, 0));
            fadeInTweenParms.Id(fade.name);

            HOTween.To(fade, faderTime, fadeInTweenParms);
        }
    }

    private void FadeInComplete()
    {
        // Hidden once fully transparent. FadeOut turns them back on.
        tooltipBG.gameObject.SetActive(false);

        foreach (tk2dSprite fade in fades)
        {
            fade.gameObject.SetActive(false);
        }

        // re-enable the UI's buttons
        FocusManager.Enable();

        // A delegate instance is immutable, so a handler that unsubscribes during this call still
        // lets the rest of the current chain run. The removal takes effect on the next fade.
        if (OnFadeInCallback != null)
            OnFadeInCallback();
    }

    void SetTooltip()
    {
        // set random tooltip
        List<string> tooltips = new List<string>();
        // Duplicates weight the pick. Of the 17 base entries, "1" and "4" each appear five times,
        // so each has a 5/17 chance outside world 4. World 4 adds two entries, making 19.
        tooltips.Add("0");
        tooltips.Add("1");
        tooltips.Add("2");
        tooltips.Add("3");
        tooltips.Add("4");
        tooltips.Add("5");
        tooltips.Add("6");
        tooltips.Add("7");
        tooltips.Add("8");
        tooltips.Add("1");
        tooltips.Add("1"); // really like this one, let's do it more!
        tooltips.Add("1"); // oh yeah, one more time! ...I'm so easy ...
        tooltips.Add("1"); // don't hate me
        tooltips.Add("4");
        tooltips.Add("4"); // if only for the sake of variance ...even at the cost of a little house keeping
        tooltips.Add("4"); // i just can't help myself, how do you say no to these faces????
        tooltips.Add("4"); // seriously I'm not that special. hahaha


        if (worldIndex == 2)
            tooltips.Add("0_w2");

        if (worldIndex == 3)
            tooltips.Add("0_w3");

        if (worldIndex == 4)
        {
            tooltips.Add("0_w4");
            tooltips.Add("1_w4");
        }
        
        // The integer overload of Random.Range excludes its upper bound, so every index from 0 to
        // Count-1 can be picked.
        string chosenTip = tooltips[UnityEngine.Random.Range(0, tooltips.Count)];

        // The loaded prefab must have children named "FaderTooltip" and "FaderPicture"; the Find
        // calls below depend on them.
        GameObject o = Instantiate(Resources.Load("Tooltips/" + chosenTip)) as GameObject;
        o.name = "Tooltip";
        o.transform.parent = tooltipBG.transform;
        // z of -1 puts the tooltip in front of the background it is parented to.
        o.transform.localPosition = new Vector3(0, 0, -1);

        tk2dTextMesh tooltipMesh = o.transform.Find("FaderTooltip").GetComponent<tk2dTextMesh>();
        // Starts transparent so FadeOutTooltip can raise it to opaque together with the screen
        // fade.
        tooltipMesh.color = new Color(tooltipMesh.color.r, tooltipMesh.color.g, tooltipMesh.color.b, 0);

        tk2dSprite tooltipPic = o.transform.Find("FaderPicture").GetComponent<tk2dSprite>();
        tooltipPic.color = new Color(tooltipPic.color.r, tooltipPic.color.g, tooltipPic.color.b, 0);
    }

    /// <summary>
    /// Raises the tooltip's alpha to 1, matching the screen fade-out. It uses the same delay, so
    /// both start together.
    /// </summary>
    void FadeOutTooltip(float delay = 0)
    {
        if (!tooltipBG.transform.Find("Tooltip"))
            return;

        tk2dTextMesh tooltipMesh = tooltipBG.transform.Find("Tooltip").Find("FaderTooltip").GetComponent<tk2dTextMesh>();
        tk2dSprite tooltipPic = tooltipBG.transform.Find("Tooltip").Find("FaderPicture").GetComponent<tk2dSprite>();

        // fade in the tooltip mesh
        fadeOutTweenParms = new TweenParms();
        fadeOutTweenParms.Delay(delay);
        fadeOutTweenParms.Ease(EaseType.EaseInOutQuad);
        fadeOutTweenParms.Prop("color", new Color(tooltipMesh.color.r, tooltipMesh.color.g, tooltipMesh.color.b, 1));

        HOTween.To(tooltipMesh, faderTime, fadeOutTweenParms);


        // fade in the picture
        fadeOutTweenParms = new TweenParms();
        fadeOutTweenParms.Delay(delay);
        fadeOutTweenParms.Ease(EaseType.EaseInOutQuad);
        fadeOutTweenParms.Prop("color", new Color(tooltipPic.color.r, tooltipPic.color.g, tooltipPic.color.b, 1));

        HOTween.To(tooltipPic, faderTime, fadeOutTweenParms);
    }

    /// <summary>
    /// Lowers the tooltip's alpha to 0. RemoveTooltip runs when the picture tween completes.
    /// </summary>
    void FadeInTooltip()
    {
        if (!tooltipBG.transform.Find("Tooltip"))
            return;

        tk2dTextMesh tooltipMesh = tooltipBG.transform.Find("Tooltip").Find("FaderTooltip").GetComponent<tk2dTextMesh>();
        tk2dSprite tooltipPic = tooltipBG.transform.Find("Tooltip").Find("FaderPicture").GetComponent<tk2dSprite>();

        // fade in the tooltip mesh
        fadeInTweenParms = new TweenParms();
        fadeInTweenParms.Ease(EaseType.EaseInOutQuad);
        fadeInTweenParms.Prop("color", new Color(tooltipMesh.color.r, tooltipMesh.color.g, tooltipMesh.color.b, 0));

        HOTween.To(tooltipMesh, faderTime, fadeInTweenParms);


        // fade in the picture
        fadeInTweenParms = new TweenParms();
        fadeInTweenParms.Ease(EaseType.EaseInOutQuad);
        fadeInTweenParms.Prop("color", new Color(tooltipPic.color.r, tooltipPic.color.g, tooltipPic.color.b, 0));
        fadeInTweenParms.OnComplete(RemoveTooltip);

        HOTween.To(tooltipPic, faderTime, fadeInTweenParms);

    }

    /// <summary>
    /// The TweenEvent parameter lets this serve as an OnComplete handler. FadeOut calls it directly
    /// with null.
    /// </summary>
    void RemoveTooltip(TweenEvent e)
    {
        // remove old tooltips (assuming there is only ever one)
        if (tooltipBG.transform.Find("Tooltip"))
        {
            // DestroyImmediate removes the old "Tooltip" before SetTooltip adds a new one with the
            // same name. With a deferred Destroy both would exist, and Find could return the old
            // one.
            DestroyImmediate(tooltipBG.transform.Find("Tooltip").gameObject);
        }
    }

    public void FadeOut(float delay = 0)
    {
        // disable all the input
        FocusManager.Disable();
        FocusManager.RemoveAllItems();

        // Clears any tooltip left over from an interrupted fade-in before a new one is created.
        RemoveTooltip(null);
        SetTooltip();
        FadeOutTooltip(delay);

        // fade in the black background
        HOTween.Kill(tooltipBG.name);
        // The background is shown only when the pending scene is "Game". Otherwise only the wipes
        // cover the screen, and the tooltip, a child of the background, stays hidden.
        // nextSceneName is set by FadeOutToScene, so a direct FadeOut uses the previous value.
        tooltipBG.gameObject.SetActive(nextSceneName == "Game");

        fadeOutTweenParms = new TweenParms();
        fadeOutTweenParms.Delay(delay);
        fadeOutTweenParms.Ease(EaseType.EaseInOutQuad);
        fadeOutTweenParms.Prop("color", new Color(tooltipBG.color.r, tooltipBG.color.g, tooltipBG.color.b, 1));
        fadeOutTweenParms.Id(tooltipBG.name);
        // As in FadeIn, only the background tween drives the completion callback.
        fadeOutTweenParms.OnComplete(FadeOutComplete);

        HOTween.To(tooltipBG, faderTime, fadeOutTweenParms);


        // fade in the that fancy circle wipe
        foreach (tk2dSprite fade in fades)
        {
            HOTween.Kill(fade.name);

            // Reactivated because FadeInComplete deactivated them.
            fade.gameObject.SetActive(true);

            fadeOutTweenParms = new TweenParms();
            fadeOutTweenParms.Delay(delay);
            fadeOutTweenParms.Ease(EaseType.EaseInOutQuad);
            fadeOutTweenParms.Prop("color", new Color(fade.color.r, fade.color.g, fade.color.b, 1));
            fadeOutTweenParms.Id(fade.name);

            HOTween.To(fade, faderTime, fadeOutTweenParms);
        }
    }

    void PlayMovie()
    {
        if (movieName != string.Empty)
        {
            // First-time movies play with controls hidden and can't be skipped. Later ones play
            // only if playMovies is set, and cancel on input.
            if (firstTimeMovies)
            {
                Handheld.PlayFullScreenMovie("Videos/" + movieGame + "/" + movieName + ".mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFit);
            }
            else if (playMovies)
            {
                Handheld.PlayFullScreenMovie("Videos/" + movieGame + "/" + movieName + ".mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
            }
        }

        // Cleared whether or not a movie played, so each request plays at most once.
        movieName = string.Empty;
    }

    private void FadeOutComplete()
    {
        // Voice-over stops before any movie and before the scene change.
        SoundManager.StopVoiceOver(false);
        PlayMovie();

        if (OnFadeOutCallback != null)
            OnFadeOutCallback();
    }

    public void FadeOutToScene(string sceneName, float delay = 0, bool WaitUntilLoaded = false)
    {
        // store data for loading screen
		WaitUntilFullyLoaded = WaitUntilLoaded;
        
		// restore timescale
        Time.timeScale = 1;
		
		// store the scene
        nextSceneName = sceneName;
		
		// load!
        OnFadeOutCallback += LoadNextScene;
		
		// fade out!
        FadeOut(delay);
    }

    private void LoadNextScene()
    {
        OnFadeOutCallback -= LoadNextScene;

        // When firstLoad is set, the next scene is added at once. Otherwise the "Loading" scene
        // replaces the current one, and the next scene appears only when LoadNextSceneComplete is
        // called later.
        if (firstLoad)
        {
            LoadNextSceneComplete();
        }
        else
        {
            Application.LoadLevel("Loading");
        }
    }

    public void LoadNextSceneComplete()
    {
        if (nextSceneName != null)
        {
            // Additive loading keeps existing objects, such as this persistent controller.
            Application.LoadLevelAdditive(nextSceneName);
            loadedScene = nextSceneName;

            PlaySceneMusic(loadedScene);
            TrackScene(loadedScene);
        }
        
		// at this point the next scene has been added
        // start fading it in if told to do so
        if (!WaitUntilFullyLoaded)
        {
            FadeIn();
        }
    }

    void TrackScene(string sceneName)
    {
        Analytics.gua.sendAppScreenHit(sceneName);
    }
    
    public void PlaySceneMusic(string musicScene)
    {
        string musicPath = string.Empty;
        bool stopVO = false;

        // "Editor" and "Intro" get no music and stop voice-over. "Game" picks gameplay_1_loop to
        // gameplay_3_loop, since the integer Range excludes 4, unless it is the boss level. Any
        // other scene gets menu_loop.
        switch(musicScene)
        {
            case "Editor":
            case "Intro":
                musicPath = string.Empty;
                stopVO = true;
                break;
            case "Title":
                musicPath = "title_loop";
                break;
            case "Game":
                if (levelName == bossLevel)
                {
                    musicPath = "bossmain_loop";
                }
                else
                {
                    musicPath = "gameplay_" + UnityEngine.Random.Range(1, 4) + "_loop";
                }
                break;
            default:
                musicPath = "menu_loop";
                break;
        }

        // The crossfade coroutine runs on the SoundManager rather than on this component.
        soundManager.StartCoroutine(soundManager.xFadeMusic(musicPath, stopVO));
    }
    
	public void ToggleMute()
    {
        Debug.Log("ToggleMute");
    }
}
