// Stand-in for 2D Toolkit's UI: tk2dUIItem (down / release / click events; the host clicks an item
// by calling SimulateClick once it has found it), tk2dUIManager (InputEnabled), the item controls
// tk2dUIBaseItemControl, tk2dUITweenItem and tk2dUIUpDownButton, tk2dUIMask and tk2dUIScrollableArea.
using System;
using UnityEngine;

/// <summary>
/// A clickable UI item. SimulateClick fires down, release and click, in that order. The mouse
/// reaches items as tk2d's UI manager does: a press casts a ray through the pointer from each
/// camera and the nearest clickable item hit gets down; on release it gets release, and click
/// when the pointer is still over it.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;

    static tk2dUIItem pressed;

    static tk2dUIItem()
    {
        Engine.EarlyFrameHooks += Pointer;
        Engine.ResetHooks += () => pressed = null;
    }

    static void Pointer()
    {
        if (Input.mouseDown)
        {
            pressed = UnderPointer();
            pressed?.OnDownUIItem?.Invoke(pressed);
        }
        if (Input.mouseUp && pressed != null)
        {
            tk2dUIItem item = pressed;
            pressed = null;
            if (!item) return;
            item.OnReleaseUIItem?.Invoke(item);
            if (UnderPointer() == item) item.OnClickUIItem?.Invoke(item);
        }
    }

    static tk2dUIItem UnderPointer()
    {
        tk2dUIItem best = null;
        float bestDistance = float.MaxValue;
        foreach (GameObject go in Engine.SceneObjects.ToArray())
        {
            Camera cam = go.GetComponent<Camera>();
            if (cam == null || !cam.enabled || !go.activeInHierarchy) continue;
            Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
            foreach (RaycastHit hit in Physics.RaycastAll(new Vector3(p.x, p.y, go.transform.position.z - 100000f), Vector3.forward))
            {
                tk2dUIItem item = hit.collider.GetComponent<tk2dUIItem>();
                if (item != null && item.Clickable && hit.distance < bestDistance) { best = item; bestDistance = hit.distance; }
            }
        }
        return best;
    }

    public void SimulateClick()
    {
        OnDownUIItem?.Invoke(this);
        OnReleaseUIItem?.Invoke(this);
        OnClickUIItem?.Invoke(this);
    }

    /// <summary>
    /// HOST API. Whether a player's click would reach this item now: the item is enabled and active in
    /// the scene, and no active tk2dUIManager has InputEnabled off.
    /// </summary>
    public bool Clickable
    {
        get
        {
            Collider hit = GetComponent<Collider>();
            return !m_destroyed && enabled && gameObject.activeInHierarchy && (hit == null || hit.enabled) && tk2dUIManager.InputAllowed;
        }
    }
}

/// <summary>The UI input manager: InputEnabled false makes every item deaf to the player (see tk2dUIItem.Clickable).</summary>
public class tk2dUIManager : MonoBehaviour
{
    internal bool inputEnabled = true;

    public bool InputEnabled
    {
        get { return inputEnabled; }
        set { inputEnabled = value; }
    }

    /// <summary>True unless an active, enabled manager in the scene has input off.</summary>
    internal static bool InputAllowed
    {
        get
        {
            foreach (GameObject go in Engine.SceneObjects)
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                    if (c is tk2dUIManager m && !m.m_destroyed && m.enabled && !m.inputEnabled) return false;
            }
            return true;
        }
    }
}

/// <summary>The base of the item controls: listens to its uiItem while enabled.</summary>
public class tk2dUIBaseItemControl : MonoBehaviour
{
    public tk2dUIItem uiItem;
    [NonSerialized] tk2dUIItem listening;
    [NonSerialized] bool down;

    void OnEnable()
    {
        if (uiItem == null) uiItem = GetComponent<tk2dUIItem>();
        Listen(uiItem);
    }

    void OnDisable()
    {
        Listen(null);
        OnItemRelease(null);
    }

    void Listen(tk2dUIItem item)
    {
        if (!ReferenceEquals(listening, null))
        {
            listening.OnDownUIItem -= OnItemDown;
            listening.OnReleaseUIItem -= OnItemRelease;
        }
        listening = item;
        if (!ReferenceEquals(item, null))
        {
            item.OnDownUIItem += OnItemDown;
            item.OnReleaseUIItem += OnItemRelease;
        }
    }

    void OnItemDown(tk2dUIItem item)
    {
        if (down) return;
        down = true;
        Pressed();
    }

    void OnItemRelease(tk2dUIItem item)
    {
        if (!down) return;
        down = false;
        Released();
    }

    /// <summary>The item went down (called once per press).</summary>
    internal virtual void Pressed() { }
    /// <summary>The item was released, or the control disabled while down.</summary>
    internal virtual void Released() { }
}

/// <summary>Shrinks the object while its item is held down, and restores it on release.</summary>
public class tk2dUITweenItem : tk2dUIBaseItemControl
{
    internal float onDownScale = 0.9f;
    [NonSerialized] Vector3 upScale;

    internal override void Pressed()
    {
        upScale = transform.localScale;
        transform.localScale = upScale * onDownScale;
    }

    internal override void Released() { transform.localScale = upScale; }
}

/// <summary>Shows downStateGO while its item is held down and upStateGO otherwise.</summary>
public class tk2dUIUpDownButton : tk2dUIBaseItemControl
{
    internal GameObject upStateGO;
    internal GameObject downStateGO;

    internal override void Pressed() { Show(true); }
    internal override void Released() { Show(false); }

    void Show(bool isDown)
    {
        if (upStateGO != null) upStateGO.SetActive(!isDown);
        if (downStateGO != null) downStateGO.SetActive(isDown);
    }
}

/// <summary>A rectangular mask (size at its anchor, depth deep). Build adds or sizes a BoxCollider when createBoxCollider.</summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dUIMask : MonoBehaviour, IBoundsSource
{
    public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
    public Vector2 size = new Vector2(1f, 1f);
    public float depth = 1f;
    public bool createBoxCollider = true;
    /// <summary>How many times Build ran (tests may look).</summary>
    [NonSerialized] internal int builds;

    public void Build()
    {
        builds++;
        if (!createBoxCollider) return;
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) box = gameObject.AddComponent<BoxCollider>();
        Vector2 c = tk2dBaseSprite.AnchorCenter(anchor, size.x, size.y);
        box.center = new Vector3(c.x, c.y, 0f);
        box.size = new Vector3(size.x, size.y, depth);
    }

    Bounds IBoundsSource.LocalBounds
    {
        get
        {
            Vector2 c = tk2dBaseSprite.AnchorCenter(anchor, size.x, size.y);
            return new Bounds(new Vector3(c.x, c.y, 0f), new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0f));
        }
    }
}

/// <summary>
/// A scrollable area: Value is the scroll position from 0 (start) to 1 (end), clamped; setting it to a
/// new value fires OnScroll, SetScrollPercentWithoutEvent does not. When contentContainer is set, the
/// content moves by Value x (contentLength - VisibleAreaLength) along the scroll axis (up for vertical,
/// left for horizontal).
/// </summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
    internal enum Axes { XAxis, YAxis }

    public event Action<tk2dUIScrollableArea> OnScroll;

    internal float m_value;
    internal GameObject contentContainer;
    internal float contentLength;
    internal float VisibleAreaLength;
    internal Axes scrollAxes = Axes.YAxis;
    [NonSerialized] bool haveStart;
    [NonSerialized] Vector3 contentStart;

    public float Value
    {
        get { return m_value; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == m_value) return;
            m_value = v;
            MoveContent();
            OnScroll?.Invoke(this);
        }
    }

    public void SetScrollPercentWithoutEvent(float percent)
    {
        m_value = Mathf.Clamp01(percent);
        MoveContent();
    }

    void MoveContent()
    {
        if (contentContainer == null) return;
        Transform t = contentContainer.transform;
        if (!haveStart) { haveStart = true; contentStart = t.localPosition; }
        float range = Math.Max(0f, contentLength - VisibleAreaLength);
        Vector3 p = contentStart;
        if (scrollAxes == Axes.YAxis) p.y += m_value * range;
        else p.x -= m_value * range;
        t.localPosition = p;
    }
}
