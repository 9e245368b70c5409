/*
 * Shared base for collectible power-ups. Each frame it counts down TimeToLive and returns to the
 * pool when time runs out. It blinks its renderers during the last three seconds and keeps itself
 * flat and unrotated in its parent's space.
 */
using UnityEngine;

public abstract class PowerUp : Warpable
{
    public float TimeToLive { get; set; }

    private int _frameCounter;

    public override void Init()
    {
        base.Init();

        _frameCounter = 0;

        // Renderers are re-enabled because blinking may have left some off when the object was
        // pooled.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer ren in renderers)
        {
            ren.enabled = true;
        }
    }

    protected override  void Update() {

        base.Update();

        TimeToLive -= Time.deltaTime;

        if (TimeToLive <= 0)
        {
            ReturnToPool();
        }

        _frameCounter++;
        // Toggles every (int)(TimeToLive + 3) frames, so the blinking speeds up: every 5 frames at
        // 2.5 s left, every 3 frames at 0.5 s.
        if (TimeToLive < 3.0f && _frameCounter % (int)(TimeToLive + 3.0f) == 0)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer ren in renderers)
            {
                ren.enabled = !ren.enabled;
            }
        }

        // Resetting local rotation and forcing local y to 0 every frame keeps the power-up on its
        // parent's horizontal plane.
        gameObject.transform.localRotation = Quaternion.identity;
        Vector3 position = gameObject.transform.localPosition;
        position.y = 0;
        gameObject.transform.localPosition = position;
    }
}
