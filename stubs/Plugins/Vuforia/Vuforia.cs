// Stand-in for the Vuforia (QCAR) AR plug-in: an image target whose tracking status the run sets
// (SetMarker / SetStatus), its size, and the AR camera components with no camera video.
using System.Collections.Generic;
using UnityEngine;

public interface ITrackableEventHandler
{
    void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
}

public interface IVideoBackgroundEventHandler
{
    void OnVideoBackgroundConfigChanged();
}

public class TrackableBehaviour : MonoBehaviour
{
    public enum Status { UNKNOWN, NO_POSE, DETECTED, TRACKED }

    readonly List<ITrackableEventHandler> _handlers = new List<ITrackableEventHandler>();
    Status _status = Status.NO_POSE;

    public Status CurrentStatus { get { return _status; } }

    public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
    {
        _handlers.Add(handler);
    }

    /// <summary>Run hook: the camera sees or loses the target.</summary>
    public void SetStatus(Status status)
    {
        Status prev = _status;
        _status = status;
        Debug.Log("Vuforia: " + name + " " + prev + " -> " + status);
        foreach (ITrackableEventHandler h in _handlers.ToArray()) h.OnTrackableStateChanged(prev, status);
    }
}

public class ImageTargetBehaviour : TrackableBehaviour
{
    static readonly List<ImageTargetBehaviour> _all = new List<ImageTargetBehaviour>();
    Vector2 _size = new Vector2(1f, 1f);

    void Awake() { _all.Add(this); }
    void OnDestroy() { _all.Remove(this); }

    /// <summary>Run hook: every live image target becomes TRACKED (seen) or NO_POSE (lost).</summary>
    public static void SetMarker(bool seen)
    {
        _all.RemoveAll(t => t == null);
        foreach (ImageTargetBehaviour t in _all.ToArray()) t.SetStatus(seen ? Status.TRACKED : Status.NO_POSE);
    }

    public Vector2 GetSize() { return _size; }

    /// <summary>Scales the target uniformly so its width is the given size, keeping the aspect.</summary>
    public void SetWidth(float width)
    {
        _size = new Vector2(width, _size.y * width / _size.x);
        Resized();
    }

    public void SetHeight(float height)
    {
        _size = new Vector2(_size.x * height / _size.y, height);
        Resized();
    }

    void Resized()
    {
        transform.localScale = Vector3.one * _size.x;
        Debug.Log("Vuforia: image target " + name + " size " + _size.x + " x " + _size.y);
    }
}

public class QCARBehaviour : MonoBehaviour
{
    readonly List<IVideoBackgroundEventHandler> _videoHandlers = new List<IVideoBackgroundEventHandler>();

    public void RegisterVideoBgEventHandler(IVideoBackgroundEventHandler handler)
    {
        _videoHandlers.Add(handler);
    }
}

public class WebCamBehaviour : MonoBehaviour
{
}

/// <summary>The video background renderer; there is no camera video, so no texture info is available.</summary>
public class QCARRenderer
{
    public struct Vec2I { public int x, y; }
    public struct VideoTextureInfo { public Vec2I textureSize; public Vec2I imageSize; }

    static QCARRenderer _instance;
    public static QCARRenderer Instance { get { return _instance ?? (_instance = new QCARRenderer()); } }

    Texture2D _texture;
    public bool DrawVideoBackground { get; set; }

    QCARRenderer() { DrawVideoBackground = true; }

    public bool SetVideoBackgroundTexture(Texture2D texture)
    {
        _texture = texture;
        return texture != null;
    }

    public bool IsVideoBackgroundInfoAvailable() { return false; }

    public VideoTextureInfo GetVideoTextureInfo() { return new VideoTextureInfo(); }
}
