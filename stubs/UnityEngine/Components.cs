// Stand-in for Unity's rendering, camera, particle and audio components. Nothing is drawn or
// heard: each holds its values, a sound or particle system plays for its set length, then stops.
using System;

namespace UnityEngine
{
    /// <summary>Components that give a renderer its size (the tk2d sprites and text meshes).</summary>
    internal interface IBoundsSource
    {
        Bounds LocalBounds { get; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }

        /// <summary>
        /// Unity computes this from the renderer's mesh; here it comes from the first component on
        /// the object that is an IBoundsSource and is not destroyed, with its eight local corners
        /// transformed to world space, and it is a zero-size box at the position when there is no
        /// such component.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                IBoundsSource src = null;
                foreach (Component c in gameObject.m_components)
                    if (c is IBoundsSource s && !c.m_destroyed) { src = s; break; }
                if (src == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = src.LocalBounds;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>Seen by a camera: enabled, active and inside some active camera's view.</summary>
        public bool isVisible
        {
            get
            {
                // Unity sets isVisible from actual rendering; here it is a rectangle test of the
                // bounds against the orthographic view of each active, enabled camera, using
                // Screen's aspect ratio, so perspective plays no part.
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (GameObject go in Engine.SceneObjects)
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam == null || !cam.enabled || !go.activeInHierarchy) continue;
                    Vector3 p = go.transform.position;
                    float h = cam.orthographicSize, w = h * Screen.width / Screen.height;
                    if (b.max.x >= p.x - w && b.min.x <= p.x + w && b.max.y >= p.y - h && b.min.y <= p.y + h) return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        /// <summary>Half the view's height in world units: pixel-perfect by default.</summary>
        internal float orthographicSize = Screen.height / 2f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
        }

        internal Vector3 WorldToScreenPoint(Vector3 w)
        {
            float k = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f, w.z - c.z);
        }
    }

    public class ParticleSystem : Component
    {
        enum State { Stopped, Playing, Paused }
        // Playing from when it is made (Unity's play-on-awake), also for a copy of a prefab.
        [NonSerialized] State state = State.Playing;
        [NonSerialized] float startedAt = Time.time;
        internal float duration = 5f;
        internal bool loop = true;
        public float startLifetime { get; set; } = 5f;

        public bool isPlaying { get { return state == State.Playing && (loop || Time.time - startedAt < duration); } }
        public void Play()
        {
            if (state != State.Paused) startedAt = Time.time;
            state = State.Playing;
        }
        public void Pause() { state = State.Paused; }
        public void Stop() { state = State.Stopped; }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool bypassEffects, bypassListenerEffects, bypassReverbZones;
        public float dopplerLevel = 1f, maxDistance = 500f, minDistance = 1f, spatialBlend, spread;
        public AudioRolloffMode rolloffMode;
        float startedAt = -1f;
        float delay;

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0 || clip == null) return false;
                return loop || Time.time < startedAt + delay + clip.length;
            }
        }
        public void Play() { delay = 0; startedAt = Time.time; }
        public void PlayDelayed(float seconds) { delay = seconds; startedAt = Time.time; }
        public void Stop() { startedAt = -1f; }
    }
}
