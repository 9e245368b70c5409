// Stand-in for the HTExplosion effect (Hedgehog Team sprite explosion): plays for a moment
// (duration seconds, nothing is drawn), then returns to its pool, or deactivates when not pooled.
using UnityEngine;

public class HTExplosion : Poolable
{
    public float multiplier = 1f;
    public float duration = 1f;
    float _elapsed;

    public override void Init()
    {
        base.Init();
        _elapsed = 0f;
    }

    void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed < duration) return;
        _elapsed = 0f;
        if (string.IsNullOrEmpty(_poolName)) gameObject.SetActive(false);
        else ReturnToPool();
    }
}
