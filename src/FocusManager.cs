/*
 * Keeps one persistent focus manager that lets an input device or keyboard move a highlighted
 * focus between registered tk2dUIItem objects. UI code registers items through AddItem and
 * RemoveItem, and each change runs VerifyFocusItem, so afterwards the focused item is one of the
 * list or null. Each frame Update reads the active InControl device and the keyboard. Direction
 * presses go to MoveFocus, which picks the nearest item in that direction and hands it to
 * SetFocus; select presses click the focused item. Back and play/pause presses leave through
 * static actions, and all state is static, so the list and focus outlive scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using InControl;

public class FocusManager : MonoBehaviour {
    /// <summary>
    /// Raised by SetFocus with the previous and the new focus item, only when the new item is in
    /// the registered list.
    /// </summary>
    public static Action<tk2dUIItem, tk2dUIItem> OnFocusChange;
    public static Action OnBackButton;
    public static Action OnPlayPauseButton;
    
    /// <summary>
    /// The first manager created; any later copy destroys itself in Awake.
    /// </summary>
    private static FocusManager instance;
    /// <summary>
    /// Registered focus candidates; Awake creates the list through RemoveAllItems, and it must
    /// exist before AddItem, RemoveItem or VerifyFocusItem run.
    /// </summary>
    private static List<tk2dUIItem> items;
    private static tk2dUIItem focusItem;
    private static bool isTVNoTouch;
    /// <summary>
    /// Chooses how remote stick directions map to focus moves; loaded from PlayerPrefs in Awake and
    /// cycled by ToggleRemoteOrientation.
    /// </summary>
    public static RemoteOrientation appleRemoteOrientation;
    
    /// <summary>
    /// BoxCollider on the manager's own GameObject, switched by StartBlocking and StopBlocking.
    /// </summary>
    private static BoxCollider blocker;
    
    /// <summary>
    /// True while a valid input device is active; SetFocus pulses the new item only when it is set,
    /// and Update clears it when no device is valid.
    /// </summary>
    private static bool shouldAnimateFocus;
    /// <summary>
    /// Set each frame in Update from the device name and read by GetDeviceName.
    /// </summary>
    public static bool usingAppleRemote;
    
    public void Awake () {
        // Only the first manager survives; it is kept across scene loads and starts with an empty
        // item list, which the static methods need before any item is added.
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
            RemoveAllItems();
        } else {
            Destroy(gameObject);
            return;
        }
        
        appleRemoteOrientation = (RemoteOrientation) PlayerPrefs.GetInt("AppleRemoteOrientation", 0);
        
        isTVNoTouch = false;
        
        blocker = instance.GetComponent<BoxCollider>();
        // Because isTVNoTouch was just set false, this leaves the blocker collider disabled.
        StartBlocking();

    }
    
    /// <summary>
    /// Turning the component on or off starts or stops its Update, and with it all input handling;
    /// the static item and focus state is untouched.
    /// </summary>
    public static void Enable () {
        if (instance != null) { instance.enabled = true; }
    }
    
    public static void Disable () {
        if (instance != null) { instance.enabled = false; }
    }
    
    public static void StartBlocking () {
        // The collider is on only when isTVNoTouch is true.
        blocker.enabled = isTVNoTouch;
    }
    
    public static void StopBlocking () {
        blocker.enabled = false;
    }
    
    public static List<tk2dUIItem> GetItemsList () {
        return items;
    }
    
    public static void AddItem (tk2dUIItem item) {
        
        // Duplicates are ignored, so an item appears at most once and a single RemoveItem takes it
        // out.
        if (!items.Contains(item)) items.Add(item);
        
        VerifyFocusItem();
        
    }
    
    public static void RemoveItem (tk2dUIItem item) {
        
        if (items.Contains(item)) items.Remove(item);
        
        VerifyFocusItem();
        
    }
    
    public static void RemoveAllItems () {
        
        // A fresh list replaces the old one, and VerifyFocusItem then drops any focus because the
        // old focus item is no longer in it.
        items = new List<tk2dUIItem>();
        
        VerifyFocusItem();
        
    }
    
    /// <summary>
    /// Keeps focus on registered items only: when the focused item has left the list, the pulse
    /// tween is stopped, the item's scale snaps back to one and focus is cleared, with no
    /// OnFocusChange event.
    /// </summary>
    private static void VerifyFocusItem () {
        if (focusItem != null && !items.Contains(focusItem)) {
            HOTween.Kill("focusTween");
            focusItem.transform.localScale = Vector3.one;
            focusItem = null;
        }
    }
    
    public static void SetFocus (tk2dUIItem item) {
        
        tk2dUIItem oldItem = focusItem;
        
        // reset old item scale
        if (oldItem != null) {
            HOTween.Kill("focusTween");
            // This shrink-back tween has no id, so Kill calls for focusTween do not cancel it; it
            // eases the old item to scale one over 0.125 seconds.
            HOTween.To(oldItem.transform, 0.125f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutQuad));
        }
        
        // Focus is assigned before the list check; an unregistered item is cleared again by
        // VerifyFocusItem at the end, and no event is raised for it.
        focusItem = item;
        
        // show focus for new item
        if (items.Contains(item)){
            if (focusItem != null && shouldAnimateFocus) {
                HOTween.Kill("focusTween");
                // The pulse starts at 1.2 times size and yoyos to normal size and back every 0.5
                // seconds without end (loops of -1); the id lets the other methods stop it.
                focusItem.transform.localScale = Vector3.one * 1.2f;
                HOTween.To(focusItem.transform, 0.5f, new TweenParms().Id("focusTween").Prop("localScale", Vector3.one).Ease(EaseType.EaseInOutQuad).Loops(-1, LoopType.Yoyo));
            }
            
            if (OnFocusChange != null) OnFocusChange(oldItem, focusItem);
        }
        
        VerifyFocusItem();
        
    }
    
    public static tk2dUIItem GetFocusItem () {
        
        VerifyFocusItem();
        
        return focusItem;
        
    }
    
    /// <summary>
    /// Only the four exact unit vectors up, down, left and right can find a candidate; any other
    /// direction leaves focus unchanged. Null, inactive, disabled or already focused items are
    /// skipped, and only the item's own active flag is checked, not its parents'.
    /// </summary>
    private static void MoveFocus (Vector2 focusDirection) {
        // With no focus the search starts at the world origin; the z coordinate is dropped when
        // positions become Vector2.
        Vector2 focusStart = Vector2.zero;
        if (focusItem != null) {
            focusStart = focusItem.transform.position;
        }
        
        // find nearest candidate in direction
        
        tk2dUIItem bestCandidate = null;
        // A zero value marks that no candidate is chosen yet, which works because zero-length
        // travels are skipped; with equal lengths the earlier item in the list keeps its place.
        Vector2 bestCandidateTravel = Vector2.zero;
        //loop all the items
        foreach (tk2dUIItem item in items) {
            
            if (item != null &&
                item != focusItem &&
                item.gameObject.activeSelf &&
                item.enabled) {
                
                // Travel is measured from focusStart, the origin when nothing is focused.
                Vector2 travel = (Vector2)item.transform.position - focusStart;
                // Items at exactly the start point are skipped.
                if (travel.magnitude > 0f) {
                    
                    // A candidate must lie mostly along the axis of the direction and on its side,
                    // and the shortest travel wins. Example: from (0,0) going up, an item at (1,3)
                    // qualifies with travel about 3.16, while one at (2,1) fails because its x
                    // offset is larger; an item at exactly (2,2) fails in every direction.
                    if (focusDirection == Vector2.up) {
                        
                        if (Mathf.Abs(travel.y) > Mathf.Abs(travel.x)) { //if the items are vertically forward from each other rather than, say, one being far to both (now and) North East
                            if (item.transform.position.y > focusStart.y) { //if the current item is North of the item prior
                                
                                if (travel.magnitude < bestCandidateTravel.magnitude || bestCandidateTravel == Vector2.zero) { //if the travel is shorter than the previous shortest travel or if it's the first candidate (so far)…
                                    bestCandidateTravel = travel; //…set it as the bestCandidateTravel so far
                                    bestCandidate = item;
                                }
                                
                            }
                        }
                        
                        
                    } else if (focusDirection == Vector2.down) {
                        
                        if (Mathf.Abs(travel.y) > Mathf.Abs(travel.x)) {
                            if (item.transform.position.y < focusStart.y) {
                                
                                if (travel.magnitude < bestCandidateTravel.magnitude || bestCandidateTravel == Vector2.zero) {
                                    bestCandidateTravel = travel;
                                    bestCandidate = item;
                                }
                                
                            }
                        }
                        
                        
                    } else if (focusDirection == Vector2.right) {
                        
                        if (Mathf.Abs(travel.x) > Mathf.Abs(travel.y)) {
                            if (item.transform.position.x > focusStart.x) {
                                
                                if (travel.magnitude < bestCandidateTravel.magnitude || bestCandidateTravel == Vector2.zero) {
                                    bestCandidateTravel = travel;
                                    bestCandidate = item;
                                }
                                
                            }
                        }
                        
                        
                    } else if (focusDirection == Vector2.left) {
                        
                        if (Mathf.Abs(travel.x) > Mathf.Abs(travel.y)) {
                            if (item.transform.position.x < focusStart.x) {
                                
                                if (travel.magnitude < bestCandidateTravel.magnitude || bestCandidateTravel == Vector2.zero) {
                                    bestCandidateTravel = travel;
                                    bestCandidate = item;
                                }
                                
                            }
                        }
                        
                        
                    }
                    
                    
                }
                
            }
        }
        
        // move to best candidate in direction
        if (bestCandidate != null) {
            // SetFocus raises OnFocusChange and starts the pulse; when no item fits, focus stays
            // where it was.
            SetFocus(bestCandidate);
        }
        
        
    }
    
    private void SelectFocusItem () {
        
        if (focusItem != null) {
            // The select press is forwarded to the item as a simulated click.
            focusItem.SimulateClick();
        }
        
    }

    private void Update()
    {
        var device = InputManager.ActiveDevice;
        // A device counts only when it exists and is not named None; on the four desktop player
        // and editor platforms it counts regardless.
        var validDevice = device != null && device.Name != "None";
        
        if (Application.platform == RuntimePlatform.OSXPlayer) {
            validDevice = true;
        }
        
        if (Application.platform == RuntimePlatform.OSXEditor) {
            validDevice = true;
        }
        
        if (Application.platform == RuntimePlatform.WindowsPlayer) {
            validDevice = true;
        }
        
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            validDevice = true;
        }
        
        if (!validDevice) {
            // Runs once per switch to an invalid device: the pulse is stopped and the focused item
            // is put back at scale one, after which only Escape is handled.
            if (shouldAnimateFocus) {
                shouldAnimateFocus = false;
                HOTween.Kill("focusTween");
                if (focusItem != null) {
                    focusItem.transform.localScale = Vector3.one;
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape)) {
                if (OnBackButton != null) OnBackButton();
            }
        } else {
            shouldAnimateFocus = true;

            // allow longer press before repeated action starts (default 0.1f)
            device.RightStick.StateThreshold = 0.75f;
            
            // The Apple remote is recognised only by this exact device name; the flag also changes
            // the label from GetDeviceName.
            usingAppleRemote = string.Equals("AppleTV Remote", device.Name);
            
            if (usingAppleRemote) {
                // The remote's stick directions get a 0.75 threshold and its D-pad 1.00;
                // navigation below reads only the stick.
                device.LeftStick.Up   .StateThreshold = 0.75f;
                device.LeftStick.Down .StateThreshold = 0.75f;
                device.LeftStick.Left .StateThreshold = 0.75f;
                device.LeftStick.Right.StateThreshold = 0.75f;
                device.DPad.Up    .StateThreshold = 1.00f;
                device.DPad.Down  .StateThreshold = 1.00f;
                device.DPad.Left  .StateThreshold = 1.00f;
                device.DPad.Right .StateThreshold = 1.00f;
                
                // Each orientation remaps stick directions: in Left, up moves focus left, down
                // right, right up and left down, and Right turns the other way. Only Native gives
                // Action3 to play/pause; the other two treat it as select. Stick input uses
                // WasPressed alone, so holding a direction does not repeat.
                switch (appleRemoteOrientation) {
                    case RemoteOrientation.Native:// return the current AppleTV Remote settings, in casual mode; when you don't mess with it :)
                        
                        if (device.LeftStick.Left .WasPressed) MoveFocus(Vector2.left);
                        if (device.LeftStick.Right.WasPressed) MoveFocus(Vector2.right);
                        if (device.LeftStick.Up   .WasPressed) MoveFocus(Vector2.up);
                        if (device.LeftStick.Down .WasPressed) MoveFocus(Vector2.down);
                        
                        if (device.Action1.WasPressed) SelectFocusItem(); //Select btn (on small side of remotes)
                        if (device.Action3.WasPressed) if (OnPlayPauseButton != null) OnPlayPauseButton();
                        
                        if (Input.GetKeyDown(KeyCode.Escape) || device.MenuWasPressed) {
                            if (OnBackButton != null) OnBackButton();
                        }
                        
                        break;
                    case RemoteOrientation.Left:
                        if (device.LeftStick.Up   .WasPressed) MoveFocus(Vector2.left);
                        if (device.LeftStick.Down .WasPressed) MoveFocus(Vector2.right);
                        if (device.LeftStick.Right.WasPressed) MoveFocus(Vector2.up);
                        if (device.LeftStick.Left .WasPressed) MoveFocus(Vector2.down);
                        
                        if (device.Action1.WasPressed || device.Action3.WasPressed) SelectFocusItem();
                        
                        if (Input.GetKeyDown(KeyCode.Escape) || device.MenuWasPressed) {
                            if (OnBackButton != null) OnBackButton();
                        }
                        
                        break;
                    case RemoteOrientation.Right:
                        if (device.LeftStick.Down .WasPressed) MoveFocus(Vector2.left);
                        if (device.LeftStick.Up   .WasPressed) MoveFocus(Vector2.right);
                        if (device.LeftStick.Left .WasPressed) MoveFocus(Vector2.up);
                        if (device.LeftStick.Right.WasPressed) MoveFocus(Vector2.down);
                        
                        if (device.Action1.WasPressed || device.Action3.WasPressed) SelectFocusItem();
                        
                        if (Input.GetKeyDown(KeyCode.Escape) || device.MenuWasPressed) {
                            if (OnBackButton != null) OnBackButton();
                        }
                        
                        break;
                }
                
                
            }else{

                // Keyboard arrows and the device direction both move focus, and WasRepeated lets a
                // held direction keep stepping. Several presses in one frame each move on from the
                // focus the previous one left.
                device.Direction.StateThreshold = 0.75f;

                if (Input.GetKeyDown(KeyCode.LeftArrow) ||
                    device.Direction.Left.WasPressed || device.Direction.Left.WasRepeated) MoveFocus(Vector2.left);
                if (Input.GetKeyDown(KeyCode.RightArrow) ||
                    device.Direction.Right.WasPressed || device.Direction.Right.WasRepeated) MoveFocus(Vector2.right);
                if (Input.GetKeyDown(KeyCode.UpArrow) ||
                    device.Direction.Up.WasPressed || device.Direction.Up.WasRepeated) MoveFocus(Vector2.up);
                if (Input.GetKeyDown(KeyCode.DownArrow) ||
                    device.Direction.Down.WasPressed || device.Direction.Down.WasRepeated) MoveFocus(Vector2.down);
                

                if (Input.GetKeyDown(KeyCode.Return) || device.Action1.WasPressed) SelectFocusItem();
                // On these devices the menu button is play/pause and Action2 is back, while on the
                // remote the menu button is back.
                if (Input.GetKeyDown(KeyCode.P) || device.MenuWasPressed) {
                    if (OnPlayPauseButton != null) OnPlayPauseButton();
                }
                if (Input.GetKeyDown(KeyCode.Escape) || device.Action2.WasPressed) {
                    if (OnBackButton != null) OnBackButton();
                }
            }
            
        }
        
    }
    
    /// <summary>
    /// Cycles Native, Left, Right and back to Native; other values stay unchanged. Only the static
    /// field changes, not the PlayerPrefs value Awake reads.
    /// </summary>
    public static void ToggleRemoteOrientation () {
        switch (appleRemoteOrientation) {
            case RemoteOrientation.Native:
                appleRemoteOrientation = RemoteOrientation.Left;
                break;
            case RemoteOrientation.Left:
                appleRemoteOrientation = RemoteOrientation.Right;
                break;
            case RemoteOrientation.Right:
                appleRemoteOrientation = RemoteOrientation.Native;
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// Reads the active device's name and, when the last Update saw the Apple remote, adds the
    /// orientation label, as in AppleTV Remote : Classic Left.
    /// </summary>
    public static string GetDeviceName () {
        
        var device = InputManager.ActiveDevice;
        string name = device.Name;
        
        if (usingAppleRemote) {
            
            switch (appleRemoteOrientation) {
                case RemoteOrientation.Native:
                    name += " : Casual";
                    break;
                case RemoteOrientation.Left:
                    name += " : Classic Left";
                    break;
                case RemoteOrientation.Right:
                    name += " : Classic Right";
                    break;
                default:
                    break;
            }
            
        }
        
        return name;
        
    }
}
