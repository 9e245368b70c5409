/*
 * Particle glow that fades out. Init collects the child legacy particle emitters and animators.
 * Update lowers maxEmission linearly from 300 to 0 over two seconds, then returns the object to
 * the "UpgradeGlow" pool. SetColor tints the first colour key.
 */
using UnityEngine;

public class PowerUpGlow : Poolable
{
    const float _maxEmit = 300.0f;

    private float _emit;
    private ParticleEmitter[] _particleEmitters;
    private ParticleAnimator[] _particleanimators;

    private float _emitTime = 2.0f;

    public override void Init()
    {
        base.Init();
        _emit = _maxEmit;
        _particleEmitters = GetComponentsInChildren<ParticleEmitter>();
        _particleanimators = GetComponentsInChildren<ParticleAnimator>();
    }
	
	// Update is called once per frame
	void Update () {
	
        // Emission drops by 150 per second, which is 2.5 per frame at 60 frames per second.
        _emit -= (Time.deltaTime / _emitTime) * _maxEmit;

        foreach (ParticleEmitter p in _particleEmitters)
	    {
	        p.maxEmission = _emit;
	    }

        if (_emit <= 0)
        {
            Pool.Return(gameObject, "UpgradeGlow");
        }
	}

    public void SetColor(Color col)
    {
        Color newCol = col;
        newCol.a = 1;

        foreach (ParticleAnimator p in _particleanimators)
        {
            // Replaces the first colour key with the given colour at alpha 1 and assigns the array
            // back.
            Color[] cols = p.colorAnimation;
            cols[0] = newCol;
            p.colorAnimation = cols;
        }
    }
}
