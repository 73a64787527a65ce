/*
 * Wraps a tk2dClipPlayer: each call changes the player's state, then ShowFrame copies the player's
 * current frame onto this sprite, and Update advances the clip by frame time.
 */
using UnityEngine;

/// <summary>
/// A skew sprite that plays a clip of its animation library frame by frame, as the old
/// tk2dAnimatedSprite did.
/// </summary>
public class tk2dAnimatedSkewSprite : tk2dSkewSprite
{
    public tk2dSpriteAnimation anim;

    private tk2dClipPlayer player = new tk2dClipPlayer();

    public bool Playing { get { return player.Playing; } }
    public bool Paused { get { return player.Paused; } }

    public void Play(tk2dSpriteAnimationClip clip, float clipStartTime)
    {
        player.Play(clip, clipStartTime);
        ShowFrame();
    }

    public void Play()
    {
        // Restarts the last clip from its start; before any clip has played it does nothing.
        if (player.Clip != null)
            Play(player.Clip, 0f);
    }

    public void PlayFromFrame(int frame)
    {
        player.PlayFromFrame(player.Clip, frame);
        ShowFrame();
    }

    public void Stop() { player.Stop(); }
    public void Resume() { player.Resume(); }

    public void SetFrame(int frame)
    {
        player.SetFrame(frame);
        ShowFrame();
    }

    void Update()
    {
        // Advance sits left of the ||, so time is counted every frame; the sprite is redrawn while
        // playing or when Advance returns true.
        if (player.Advance(Time.deltaTime) || player.Playing)
            ShowFrame();
    }

    private void ShowFrame()
    {
        tk2dSpriteAnimationFrame frame = player.CurrentFrame;
        if (frame != null && frame.spriteCollection != null)
            SetSprite(frame.spriteCollection, frame.spriteId);
    }
}
