/*
 * Base for hittable objects: Init sets life to 1 and alive, and CauseDamage subtracts damage and
 * calls the subclass Die exactly once when life reaches zero or below.
 */
using UnityEngine;

public abstract class Shootable : Warpable {
    protected abstract void Die();

    protected float _life;
    public float Life {
        get { return _life; }
        set { _life = value; }
    }

    public bool Dead {
        get;
        private set;
    }

    public override void Init() {
        base.Init();
        _life = 1;
        Dead = false;
    }

    public void CauseDamage(float damage) {
        _life -= damage;
        if (_life <= 0 && !Dead) {
            Dead = true;
            Die();
        }
    }
}
