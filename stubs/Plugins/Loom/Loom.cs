// Stand-in for the Loom threading helper: actions queued from any thread run on the main thread in
// the Loom object's Update. Initialize makes that object (kept across scene loads) if there is none.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
    static Loom _current;
    static readonly List<Action> _queue = new List<Action>();

    public static void Initialize()
    {
        if (_current != null) return;
        GameObject go = new GameObject("Loom");
        DontDestroyOnLoad(go);
        _current = go.AddComponent<Loom>();
    }

    public static void QueueOnMainThread(Action action)
    {
        lock (_queue) _queue.Add(action);
    }

    void Update()
    {
        Action[] run;
        lock (_queue)
        {
            run = _queue.ToArray();
            _queue.Clear();
        }
        foreach (Action a in run) a();
    }
}
