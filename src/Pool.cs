/*
 * Keeps named stacks of pooled instances behind static methods, creating its own host object on
 * first use if none exists. Get pops the newest live object from a pool or instantiates the
 * prefab, then re-initialises and enables every Poolable in its hierarchy. Return disables those
 * components, parks the object far away and makes its physics inert. Allocate fills a pool ahead
 * of time, and Generations counts the instantiations per pool name. The root of each pooled object
 * needs a Poolable, since Get sets its Pooled flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pool : MonoBehaviour
{
    [SerializeField]
    private Camera _preheatPoolCam;

    private Dictionary<string, List<GameObject>> _pools;
    private Dictionary<string, int> _generations;

    private static Pool _instance;
    /// <summary>
    /// These accessors go through Instance, so the dictionaries exist before first use: adding the
    /// component runs its Awake, which creates them.
    /// </summary>
    private static Dictionary<string, List<GameObject>> Pools { get { return Instance._pools; } }
    private static Dictionary<string, int> Generations { get { return Instance._generations; } }

    private static Pool Instance
    {
        get
        {
            // Also recreates the host when the previous one has been destroyed.
            if (_instance == null || _instance.gameObject == null)
            {
                GameObject poolGO = new GameObject("pool");
                _instance = poolGO.AddComponent<Pool>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;

        _pools = new Dictionary<string, List<GameObject>>();
        _generations = new Dictionary<string, int>();
    }

    public static GameObject Get(GameObject prefab, string poolName)
    {
        GameObject ret = null;
        if (Pools.ContainsKey(poolName))
        {
            List<GameObject> objList = Pools[poolName];
            // Entries destroyed while pooled compare equal to null and are discarded until a live
            // one is found or the stack is empty.
            while (objList.Count > 0)
            {
                ret = objList[objList.Count - 1];
                objList.RemoveAt(objList.Count - 1);
                if (ret == null)
                {
                    continue;
                }
                else
                {
                    Rigidbody rb = ret.GetComponentInChildren<Rigidbody>();
                    if (rb)
                    {
                        // Reverses the physics changes made by Return.
                        rb.detectCollisions = true;
                        rb.isKinematic = false;
                    }
                    break;
                }
            }
            if (ret == null)
            {
                // The pool was empty or held only destroyed objects, so a new instance is made.
                ret = (GameObject)Instantiate(prefab);
                Generations[poolName]++;
            }
        }
        else
        {
            ret = (GameObject)Instantiate(prefab);
            if (Generations.ContainsKey(poolName))
            {
                Generations[poolName]++;
            }
            else
            {
                Generations[poolName] = 1;
            }
        }

        ResetGO(ret, poolName);
        ret.SetActive(true);
        ret.GetComponent<Poolable>().Pooled = false;

        return ret;
    }

    /// <summary>
    /// Recurses into children so nested Poolables also get Init, are enabled, and record the pool
    /// name that ReturnToPool uses.
    /// </summary>
    static void ResetGO(GameObject go, string poolName)
    {
        Poolable[] poolables = go.GetComponents<Poolable>();

        foreach (Poolable p in poolables)
        {
            p.Init();
            p.enabled = true;
            p._poolName = poolName;
        }

        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            ResetGO(child, poolName);
        }
    }

    static void DisableGO(GameObject go)
    {
        Poolable[] poolables = go.GetComponents<Poolable>();

        foreach (Poolable p in poolables)
        {
            p.enabled = false;
            p.Pooled = true;
        }

        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            DisableGO(child);
        }
    }

    public static void Return(GameObject go, string poolName)
    {
        DisableGO(go);

        // The object stays active; it leaves play by moving to (1000, 1000, 1000) with its
        // Poolable scripts disabled. Only the first Rigidbody in the hierarchy is made kinematic
        // and non-colliding.
        go.transform.position = new Vector3(1000, 1000, 1000);
        Rigidbody rb = go.GetComponentInChildren<Rigidbody>();
        if (rb)
        {
            rb.detectCollisions = false;
            rb.isKinematic = true;
        }

        if (!Pools.ContainsKey(poolName))
        {
            Pools[poolName] = new List<GameObject>();
        }

        Pools[poolName].Add(go);
    }

    public static void Allocate(GameObject prefab, string poolName, int num)
    {
        int total = num;
        if (Pools.ContainsKey(poolName))
        {
            num -= Pools[poolName].Count;
        }

        if (total > 0)
        {
            // Instantiates num objects, resetting each one and then returning it so it starts out
            // pooled.
            for (int i = 0; i < total; i++)
            {
                GameObject go = (GameObject)Instantiate(prefab);
                ResetGO(go, poolName);

                if (Generations.ContainsKey(poolName))
                {
                    Generations[poolName]++;
                }
                else
                {
                    Generations[poolName] = 1;
                }

                Return(go, poolName);
            }
        }
    }

    public static void PreheatAllocatedMaterials()
    {
        _instance._preheatPoolCam.Render();
    }

    /// <summary>
    /// Removes all pools.
    /// </summary>
    public static void Clear()
    {
        foreach (KeyValuePair<string, List<GameObject>> pair in Pools)
        {
            foreach (GameObject go in pair.Value)
            {
                // Only objects currently sitting in pools are destroyed. Objects handed out by Get
                // are untouched, and the Generations counts are kept.
                Destroy(go);
            }
        }

        Pools.Clear();
    }
}
