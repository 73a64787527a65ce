// Stand-in for 2D Toolkit's sprite animation: tk2dSpriteAnimation (a library of clips),
// tk2dSpriteAnimationClip, tk2dSpriteAnimationFrame and tk2dSpriteAnimator. Clips advance with
// Time.deltaTime at their fps; a clip that does not loop ends after frames / fps seconds, stops and
// calls AnimationCompleted.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One frame of a clip: the sprite it shows.</summary>
[Serializable]
public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
}

/// <summary>A named run of frames played at fps, with a wrap mode.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        /// <summary>Plays the frames over and over.</summary>
        Loop,
        /// <summary>Plays the frames once, then stops on the last and completes.</summary>
        Once,
    }

    public string name;
    public float fps = 30f;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public WrapMode wrapMode = WrapMode.Loop;

    internal int FrameCount { get { return frames == null ? 0 : frames.Length; } }
}

/// <summary>A library of clips.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
    /// <summary>The clip of that name, or null.</summary>
    internal tk2dSpriteAnimationClip GetClipByName(string clipName)
    {
        if (clips != null)
            foreach (tk2dSpriteAnimationClip c in clips)
                if (c != null && c.name == clipName) return c;
        return null;
    }

    internal tk2dSpriteAnimationClip FirstClip
    {
        get
        {
            if (clips != null)
                foreach (tk2dSpriteAnimationClip c in clips)
                    if (c != null) return c;
            return null;
        }
    }

    // ---------------------------------------------------------------- host API (public for the host and tests)

    /// <summary>HOST API. Makes a library as an asset (outside the scene, so scene loads keep it).</summary>
    public static tk2dSpriteAnimation Create(string name)
    {
        using (Engine.AssetScope())
        {
            GameObject go = new GameObject(name);
            return go.AddComponent<tk2dSpriteAnimation>();
        }
    }

    /// <summary>
    /// HOST API. Adds (or replaces) a clip of frameCount frames that show no particular sprite; fill
    /// clip.frames[i].spriteCollection / spriteId to make the animator set sprites.
    /// </summary>
    public tk2dSpriteAnimationClip AddClip(string clipName, float fps, int frameCount, tk2dSpriteAnimationClip.WrapMode wrapMode)
    {
        tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip { name = clipName, fps = fps, wrapMode = wrapMode };
        clip.frames = new tk2dSpriteAnimationFrame[Math.Max(0, frameCount)];
        for (int i = 0; i < clip.frames.Length; i++) clip.frames[i] = new tk2dSpriteAnimationFrame();
        List<tk2dSpriteAnimationClip> list = new List<tk2dSpriteAnimationClip>(clips ?? new tk2dSpriteAnimationClip[0]);
        int at = list.FindIndex(c => c != null && c.name == clipName);
        if (at >= 0) list[at] = clip; else list.Add(clip);
        clips = list.ToArray();
        return clip;
    }
}

/// <summary>
/// Plays one clip: the time into it, the frame it is on, and whether it is playing or paused.
/// Shared by tk2dSpriteAnimator and open to the project's animated skew sprite (internal: the Game
/// assembly sees it). Frame i is shown from i / fps seconds; a Once clip ends at frames / fps.
/// </summary>
internal sealed class tk2dClipPlayer
{
    const float Epsilon = 1e-3f;

    internal tk2dSpriteAnimationClip Clip { get; private set; }
    internal bool Playing { get; private set; }
    internal bool Paused { get; private set; }
    /// <summary>Seconds since the clip's first frame.</summary>
    internal float ClipTime { get; private set; }
    /// <summary>The frame shown now (index into Clip.frames).</summary>
    internal int Frame { get; private set; }

    /// <summary>The frame record shown now, or null.</summary>
    internal tk2dSpriteAnimationFrame CurrentFrame
    {
        get
        {
            if (Clip == null || Clip.frames == null || Frame < 0 || Frame >= Clip.frames.Length) return null;
            return Clip.frames[Frame];
        }
    }

    /// <summary>Starts the clip at a time (seconds from its first frame); unpauses.</summary>
    internal void Play(tk2dSpriteAnimationClip clip, float startTime)
    {
        Clip = clip;
        Playing = clip != null;
        Paused = false;
        ClipTime = Math.Max(0f, startTime);
        UpdateFrame();
    }

    internal void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
    {
        Play(clip, clip != null && clip.fps > 0f ? Math.Max(0, frame) / clip.fps : 0f);
    }

    /// <summary>Jumps to a frame without changing whether the clip plays.</summary>
    internal void SetFrame(int frame)
    {
        if (Clip == null) return;
        ClipTime = Clip.fps > 0f ? Math.Max(0, frame) / Clip.fps : 0f;
        UpdateFrame();
    }

    internal void Stop() { Playing = false; Paused = false; }
    internal void Resume() { Paused = false; }

    /// <summary>Moves the clip on by dt seconds. Returns true when a clip that ends reached its end now (it stops).</summary>
    internal bool Advance(float dt)
    {
        if (!Playing || Paused || Clip == null) return false;
        if (Clip.fps > 0f) ClipTime += dt;
        return UpdateFrame(true);
    }

    /// <summary>Works out the frame for ClipTime; only a step of Advance (mayEnd) ends a clip.</summary>
    bool UpdateFrame(bool mayEnd = false)
    {
        tk2dSpriteAnimationClip clip = Clip;
        if (clip == null) return false;
        int n = clip.FrameCount;
        if (mayEnd && clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && Playing && ClipTime * clip.fps >= n - Epsilon)
        {
            Frame = Math.Max(0, n - 1);
            Playing = false;
            Paused = false;
            return true;
        }
        if (n == 0) { Frame = 0; return false; }
        int step = clip.fps > 0f ? (int)Math.Floor(ClipTime * clip.fps + Epsilon) : 0;
        Frame = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once ? Math.Min(step, n - 1) : step % n;
        return false;
    }
}

/// <summary>
/// Plays clips of its Library and sets the sprite on the same object to each frame's sprite (when the
/// frame names a collection). Advances in LateUpdate by Time.deltaTime while enabled and active.
/// Play / Play(name) leave a clip that is already playing running; PlayFromFrame always restarts.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    internal tk2dSpriteAnimation library;
    /// <summary>Prefab / builder settings: play this clip (or the library's first) on Start.</summary>
    internal bool playAutomatically;
    internal string defaultClipName;

    /// <summary>Called when a clip that does not loop reaches its end, after the animator stops.</summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    readonly tk2dClipPlayer player = new tk2dClipPlayer();
    [NonSerialized] tk2dSpriteAnimationFrame appliedFrame;
    [NonSerialized] tk2dSpriteAnimationClip appliedClip;

    public tk2dSpriteAnimation Library
    {
        get { return library; }
        set { library = value; }
    }

    /// <summary>The clip last played (it stays after the clip stops or ends).</summary>
    public tk2dSpriteAnimationClip CurrentClip { get { return player.Clip; } }

    /// <summary>The library's clip of that name, or null.</summary>
    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return library == null ? null : library.GetClipByName(name);
    }

    public bool IsPlaying(string name)
    {
        return player.Playing && player.Clip != null && player.Clip.name == name;
    }

    /// <summary>Plays the current clip (else the default or the library's first) unless it is already playing.</summary>
    public void Play()
    {
        tk2dSpriteAnimationClip clip = player.Clip;
        if (clip == null && library != null)
            clip = (defaultClipName != null ? library.GetClipByName(defaultClipName) : null) ?? library.FirstClip;
        if (clip == null) return;
        Play(clip);
    }

    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = GetClipByName(name);
        if (clip == null)
        {
            Debug.LogWarning("tk2d: no clip named '" + name + "' in the library of '" + this.name + "'" +
                (library == null ? " (no library)" : ""));
            return;
        }
        Play(clip);
    }

    internal void Play(tk2dSpriteAnimationClip clip)
    {
        if (player.Playing && player.Clip == clip)
        {
            player.Resume();
            return;
        }
        player.Play(clip, 0f);
        Apply();
    }

    public void PlayFromFrame(string name, int frame)
    {
        tk2dSpriteAnimationClip clip = GetClipByName(name);
        if (clip == null)
        {
            Debug.LogWarning("tk2d: no clip named '" + name + "' in the library of '" + this.name + "'" +
                (library == null ? " (no library)" : ""));
            return;
        }
        player.PlayFromFrame(clip, frame);
        Apply();
    }

    public void Stop() { player.Stop(); }

    void Start()
    {
        if (playAutomatically && !player.Playing) Play();
    }

    void LateUpdate()
    {
        tk2dSpriteAnimationClip clip = player.Clip;
        bool ended = player.Advance(Time.deltaTime);
        Apply();
        if (ended) AnimationCompleted?.Invoke(this, clip);
    }

    /// <summary>Sets the sprite on this object to the current frame's sprite, when it changed.</summary>
    void Apply()
    {
        tk2dSpriteAnimationFrame f = player.CurrentFrame;
        if (f == appliedFrame && player.Clip == appliedClip) return;
        appliedFrame = f;
        appliedClip = player.Clip;
        if (f == null || f.spriteCollection == null) return;
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null && f.spriteCollection.GetDefinition(f.spriteId) != null) sprite.SetSprite(f.spriteCollection, f.spriteId);
    }
}
