/*
 * Base for pooled components. Awake runs Init only if it has not run yet, and ReturnToPool sends
 * the object back under the name Pool assigned during reset.
 */
using UnityEngine;

public class Poolable : MonoBehaviour
{
    private bool _initialised;

    [HideInInspector]
    public string _poolName;

    public virtual bool Pooled { get; set; }

    public virtual void Init()
    {
        _initialised = true; //in case we manually inited it
        Pooled = false;
    }

    public virtual void Awake()
    {
        if (!_initialised)
        {
            Init();
            _initialised = true;
        }
    }

    public virtual void ReturnToPool()
    {
        Pool.Return(gameObject, _poolName);
    }
}
