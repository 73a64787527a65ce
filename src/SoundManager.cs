/*
 * Loads clips by name from Resources and gives each effect or voice line its own child GameObject
 * and AudioSource. These are tracked in the playing list, so later calls can stop, mute or fade
 * them by clip name, loop flag or voice-over flag. Update frees finished one-shots, while loops
 * stay until a Stop call removes them. Music is one separate source swapped by the xFadeMusic
 * coroutine, which must be started on the instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds by name from Resources/Sounds: one-shot or looping effects, voice-over,
/// the level's ambient loops, and one music loop that xFadeMusic cross-fades. The game calls it
/// through statics; the single instance holds the audio sources and survives scene loads.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake. Most static methods skip their work while it is null, but the ambient ones
    /// only use the static list.
    /// </summary>
    public static SoundManager Instance = null;
    public static List<AudioSource> ambientSounds = new List<AudioSource>();
    public static bool musicMuted = false;
    public static bool sfxMuted = false;

    /// <summary>
    /// Each half drives one side of a cross-fade: with 1, the old music fades out over 0.5 s and
    /// then the new one fades in over 0.5 s. A faded voice-over uses the whole time.
    /// </summary>
    public float musicFadeTime = 1f;

    // Every effect or voice line that is playing, with whether it loops and whether it is voice-over.
    private class Playing
    {
        public AudioSource source;
        public bool loop;
        public bool voiceOver;
    }

    private List<Playing> playing = new List<Playing>();
    private AudioSource music;

    void Awake()
    {
        Instance = this;
        // Keeps the sources, and the children made for sounds, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // Finished one-shots give their source back.
        for (int i = playing.Count - 1; i >= 0; i--)
        {
            if (!playing[i].loop && !playing[i].source.isPlaying)
            {
                Destroy(playing[i].source.gameObject);
                playing.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Plays a named sound after the delay. oneShot false loops it until StopSound; isSFX false
    /// makes it voice-over, which StopVoiceOver cuts.
    /// </summary>
    public static void PlaySound(string name, bool oneShot = true, bool isSFX = true, float delay = 0f)
    {
        // sfxMuted blocks voice-over too, since both go through here.
        if (Instance == null || sfxMuted)
            return;

        AudioClip clip = Resources.Load("Sounds/" + name) as AudioClip;
        if (clip == null)
        {
            Debug.LogWarning("Sound not found: " + name);
            return;
        }

        GameObject obj = new GameObject(name);
        obj.transform.parent = Instance.transform;
        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = !oneShot;
        source.PlayDelayed(delay);

        Playing p = new Playing();
        p.source = source;
        p.loop = !oneShot;
        p.voiceOver = !isSFX;
        Instance.playing.Add(p);
        print("[sound] " + name);
    }

    /// <summary>
    /// True while a sound or the music of that name is playing.
    /// </summary>
    public static bool isPlayingSound(string name)
    {
        if (Instance == null)
            return false;

        // Music is checked first and matched by clip name, so a music name passed here is found as
        // well.
        if (Instance.music != null && Instance.music.clip.name == name && Instance.music.isPlaying)
            return true;

        foreach (Playing p in Instance.playing)
        {
            if (p.source.clip.name == name && p.source.isPlaying)
                return true;
        }
        return false;
    }

    public static void StopSound(string name)
    {
        StopWhere(p => p.source.clip.name == name);
    }

    public static void StopVoiceOver(bool fade)
    {
        // With a fade, FadeOut stops and destroys the voice lines but leaves them in the list.
        // Without one, they are stopped and removed at once.
        if (fade && Instance != null)
        {
            foreach (Playing p in Instance.playing)
            {
                if (p.voiceOver)
                    Instance.StartCoroutine(Instance.FadeOut(p.source, Instance.musicFadeTime));
            }
            return;
        }
        StopWhere(p => p.voiceOver);
    }

    public static void StopLoopingSounds()
    {
        StopWhere(p => p.loop);
    }

    public static void MuteLoopingSounds()
    {
        SetLoopVolume(0f);
    }

    public static void UnMuteLoopingSounds()
    {
        SetLoopVolume(1f);
    }

    /// <summary>
    /// Touches only looping effects; music and ambient sources keep their volume.
    /// </summary>
    private static void SetLoopVolume(float volume)
    {
        if (Instance == null)
            return;

        foreach (Playing p in Instance.playing)
        {
            if (p.loop)
                p.source.volume = volume;
        }
    }

    private static void StopWhere(System.Predicate<Playing> match)
    {
        if (Instance == null)
            return;

        // Backwards for the same reason as in Update.
        for (int i = Instance.playing.Count - 1; i >= 0; i--)
        {
            Playing p = Instance.playing[i];
            if (match(p))
            {
                p.source.Stop();
                Destroy(p.source.gameObject);
                Instance.playing.RemoveAt(i);
            }
        }
    }

    public static void PlayAmbient()
    {
        if (sfxMuted)
            return;

        foreach (AudioSource source in ambientSounds)
        {
            if (source != null)
                source.Play();
        }
    }

    public static void StopAmbient()
    {
        foreach (AudioSource source in ambientSounds)
        {
            if (source != null)
                source.Stop();
        }
    }

    public static void MuteMusic()
    {
        musicMuted = true;
        if (Instance != null && Instance.music != null)
            Instance.music.volume = 0f;
    }

    public static void UnmuteMusic()
    {
        musicMuted = false;
        if (Instance != null && Instance.music != null)
            Instance.music.volume = 1f;
    }

    public static void MuteSFX()
    {
        sfxMuted = true;
        // Stops and removes every effect, loop and voice line. UnmuteSFX only clears the flag, so
        // none of these restart until played again.
        StopWhere(p => true);
        StopAmbient();
    }

    public static void UnmuteSFX()
    {
        sfxMuted = false;
    }

    /// <summary>
    /// Fades the current music out and the named loop in; an empty name leaves silence. stopVO
    /// also cuts any voice-over.
    /// </summary>
    public IEnumerator xFadeMusic(string musicName, bool stopVO = false)
    {
        if (stopVO)
            StopVoiceOver(false);

        // Asking for the tune already playing leaves it alone instead of restarting it.
        if (music != null && music.clip.name == musicName && music.isPlaying)
            yield break;

        AudioSource old = music;
        // Clearing music before the fade-out ends the fade-in loop of an earlier call that is
        // still running, because its fading no longer equals music.
        music = null;
        if (old != null)
            yield return StartCoroutine(FadeOut(old, musicFadeTime / 2f));

        if (musicName == string.Empty)
            yield break;

        AudioClip clip = Resources.Load("Sounds/Music/" + musicName) as AudioClip;
        if (clip == null)
        {
            Debug.LogWarning("Music not found: " + musicName);
            yield break;
        }

        GameObject obj = new GameObject("music");
        obj.transform.parent = transform;
        music = obj.AddComponent<AudioSource>();
        music.clip = clip;
        music.loop = true;
        music.volume = 0f;
        music.Play();
        print("[music] " + musicName);

        // With musicFadeTime 1, the volume is 0.5 after 0.25 s, and the last pass clamps it to 1.
        // While musicMuted is set, it is held at 0.
        AudioSource fading = music;
        float t = 0f;
        while (t < musicFadeTime / 2f && fading == music)
        {
            t += Time.deltaTime;
            fading.volume = musicMuted ? 0f : Mathf.Clamp01(t / (musicFadeTime / 2f));
            yield return null;
        }
    }

    private IEnumerator FadeOut(AudioSource source, float time)
    {
        // Scales down from the starting volume: from 0.8 over 0.5 s, it is 0.4 after 0.25 s. The
        // loop also ends if the source is destroyed meanwhile.
        float start = source.volume;
        float t = 0f;
        while (t < time && source != null)
        {
            t += Time.deltaTime;
            source.volume = start * (1f - Mathf.Clamp01(t / time));
            yield return null;
        }
        if (source != null)
        {
            source.Stop();
            Destroy(source.gameObject);
        }
    }
}
