// Stand-in for 2D Toolkit's tk2dCamera: its target and native resolutions and its zoom, which sets the
// orthographic size of the UnityEngine.Camera on the same object (Screen.height / 2 / zoom).
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    /// <summary>The resolution the art is made for (inspector values; the game's limits use 1536 x 2048).</summary>
    public int nativeResolutionHeight = 2048;
    internal float zoomFactor = 1f;

    /// <summary>The resolution drawn at: the screen's.</summary>
    public Vector2 TargetResolution { get { return new Vector2(Screen.width, Screen.height); } }

    /// <summary>Larger values zoom in: the camera's orthographic size is Screen.height / 2 / ZoomFactor.</summary>
    public float ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = value; Apply(); }
    }

    void Awake() { Apply(); }

    internal void Apply()
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null) return;
        float zoom = zoomFactor > 0f ? zoomFactor : 1f;
        cam.orthographicSize = Screen.height / 2f / zoom;
    }
}
