// Stand-in for NGUI's EventDelegate: a callback kept in a List<EventDelegate> and run by Execute.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	internal Callback mCallback;
	public bool oneShot = false;

	public EventDelegate(Callback call) { mCallback = call; }

	// False once the callback's MonoBehaviour has been destroyed.
	public bool isValid
	{
		get
		{
			if (mCallback == null) return false;
			UnityEngine.Object o = mCallback.Target as UnityEngine.Object;
			return (object)o == null || o != null;
		}
	}

	public bool Execute()
	{
		if (!isValid) return false;
		mCallback();
		return true;
	}

	internal bool Is(Callback call) { return mCallback == call; }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Is(callback)) return d;
		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
			if (list[i] != null && list[i].Is(callback)) { list.RemoveAt(i); return true; }
		return false;
	}

	// Runs each delegate in order; callbacks may change the list meanwhile. One-shot ones are removed after running.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate d = list[i];
			if (d != null)
			{
				d.Execute();
				if (i >= list.Count) break;
				if (list[i] != d) continue;
				if (d.oneShot) { list.RemoveAt(i); continue; }
			}
			i++;
		}
	}
}
