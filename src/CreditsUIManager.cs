/*
 * Runs the credits screen. While enabled, it hooks the buttons and the back action into
 * FocusManager and hides the overlay's input block, and OnDisable undoes each of these steps.
 * After a short delay, Update scrolls the credits slowly downward. Auto-scroll stops for good once
 * the user scrolls or the end is reached. The close button and the back action both fade out to
 * the "Title" scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Pribetor.CloudOnce.CloudPrefs;

public class CreditsUIManager : MonoBehaviour 
{
    public tk2dUIItem[] buttons;
    public tk2dUIScrollableArea scroller;
    public tk2dUIItem backButton;

    MainController mainController;
    /// <summary>
    /// Holds the input block's active state from before OnEnable turned it off, so OnDisable can
    /// restore that state instead of forcing it on.
    /// </summary>
    bool inputBlockWasActive;

    /// <summary>
    /// Seconds left before auto-scroll starts. Update counts it down and then keeps it at 0, so the
    /// delay happens only once per component instance.
    /// </summary>
    float AutoScrollDelay = 2.0f;
    /// <summary>
    /// Scroll fraction per second: 0.05 means a full pass from 0 to 1 takes about 20 seconds.
    /// </summary>
    float AutoScrollSpeed = 5.0f / 100.0f;

    /// <summary>
    /// Turned off by a user scroll or on reaching the end; nothing here turns it back on.
    /// </summary>
    bool AutoScroll = true;

    // Use this for initialization
    public void Start()
    {
        mainController = FindObjectOfType(typeof(MainController)) as MainController;
        scroller.OnScroll += HandleOnScroll;
    }

    void HandleOnScroll(tk2dUIScrollableArea obj)
    {
        // Update moves the area with SetScrollPercentWithoutEvent, so only scrolls from outside
        // reach this handler and cancel auto-scroll.
        AutoScroll = false;
    }
    
    public void OnEnable()
    {
        foreach (tk2dUIItem b in buttons)
        {
            b.OnClickUIItem += HandleClick;
        }

        FocusManager.OnBackButton += GoBack;
        FocusManager.StopBlocking();

        OverlayManager overlayManager = FindObjectOfType(typeof(OverlayManager)) as OverlayManager;
        // Read before the block is turned off below; reading it afterwards would always give
        // false.
        inputBlockWasActive = overlayManager.InputBlock.activeSelf;

        overlayManager.InputBlock.SetActive(false);

        FocusManager.AddItem(backButton);
        FocusManager.SetFocus(backButton);
    }
    
    public void OnDisable()
    {
        foreach (tk2dUIItem b in buttons)
        {
            b.OnClickUIItem -= HandleClick;
        }

        FocusManager.OnBackButton -= GoBack;
        FocusManager.StartBlocking();

        OverlayManager overlayManager = FindObjectOfType(typeof(OverlayManager)) as OverlayManager;

        // The block is restored only if an OverlayManager can still be found at disable time.
        if (overlayManager != null)
        {
            overlayManager.InputBlock.SetActive(inputBlockWasActive);
        }

        FocusManager.RemoveItem(backButton);
    }

    void HandleClick(tk2dUIItem clickedItem)
    {
        // Dispatch goes by GameObject name, so renaming a button in the scene silently stops its
        // case from matching.
        switch (clickedItem.name)
        {
            case "CloseButton":
                GoBack();
                break;
            case "EULABtn":
                Application.OpenURL("http://publisher.example/game/license-agreement/");
                break;
            default:
                break;
        }
    }

    void Update()
    {
        if (!AutoScroll)
            return;

        // Trace: with 2.0 and frames of 0.5 s, the value drops to 1.5, 1.0, 0.5, 0.0 and then
        // -0.5. Only that last frame passes the check and starts scrolling.
        AutoScrollDelay -= Time.deltaTime;
        if (AutoScrollDelay < 0.0f)
        {
            AutoScrollDelay = 0;
            if (scroller.Value < 1.0f)
            {
                // Trace: at Value 0.5 with a 0.02 s frame, the new value is 0.5 + 0.02 × 0.05 =
                // 0.501.
                scroller.SetScrollPercentWithoutEvent(scroller.Value + (Time.deltaTime * AutoScrollSpeed));
            }
            else
            {
                AutoScroll = false;
            }
        }
    }

    void GoBack()
    {
        mainController.FadeOutToScene("Title", 0f, false);
    }
}
