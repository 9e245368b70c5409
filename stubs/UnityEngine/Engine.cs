// Stand-in for the Unity 4 player loop: the object registry, script messages found by reflection, activation and
// enabling, the frame (Start, FixedUpdate + physics, Update, coroutines, Invoke, LateUpdate), end-of-frame
// destruction and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly List<(string name, bool additive, AsyncOperation op)> loads = new List<(string, bool, AsyncOperation)>();
		static readonly List<GameObject> pending = new List<GameObject>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static int building;

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (building > 0) { go.deferred = true; pending.Add(go); }
		}

		// ---- messages ----

		/// <summary>The script method a message calls: most derived first, any access; arg null = no argument.</summary>
		internal static MethodInfo Method(Type type, string name, Type arg)
		{
			var key = (type, name, arg);
			if (methods.TryGetValue(key, out MethodInfo best)) return best;
			int bestScore = 0;
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(all))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					int score = ps.Length == 0 ? (arg == null ? 3 : 1) : ps.Length != 1 ? 0 : arg == null ? 2 : ps[0].ParameterType.IsAssignableFrom(arg) ? 3 : 0;
					if (score > bestScore) { best = m; bestScore = score; }
				}
			return methods[key] = best;
		}

		internal static bool Send(Object target, string name, object arg = null)
		{
			MethodInfo m = Method(target.GetType(), name, arg?.GetType());
			if (m == null) return false;
			try
			{
				object r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
			catch (Exception ex) { Debug.LogException(ex); }
			return true;
		}

		// ---- activation ----

		internal static void SetActiveTree(GameObject go, bool on)
		{
			if (on)
			{
				if (!go.deferred) foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) WakeOne(mb);
				foreach (Transform t in go.transform.children.ToArray()) if (t.go.activeInHierarchy) SetActiveTree(t.go, true);
			}
			else
			{
				foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
				foreach (Coroutine co in routines) if (ReferenceEquals(co.owner.go, go)) co.done = true;
				foreach (Transform t in go.transform.children.ToArray()) if (t.go.active) SetActiveTree(t.go, false);
			}
		}

		internal static void WakeOne(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.go.activeInHierarchy) return;
			if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
			if (mb._enabled && !mb.onEnabled && !mb.destroyed && mb.go.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb._enabled) Disable(mb);
			else if (mb.awoken && !mb.go.deferred) WakeOne(mb);
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e, string method)
		{
			if (!mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			if (e == null) return null;
			var co = new Coroutine { owner = mb, method = method, first = e };
			co.stack.Push(e);
			routines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopRoutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in routines) if (ReferenceEquals(co.owner, mb) && which(co)) co.done = true;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				if (e.Current is IEnumerator sub) { co.stack.Push(sub); continue; }
				co.wait = e.Current;
				co.frame = Time.frameCount;
				if (co.wait is WaitForSeconds w) co.until = Time.now + w.seconds;
				return;
			}
		}

		static bool Due(Coroutine co)
		{
			if (co.frame >= Time.frameCount) return false;
			switch (co.wait)
			{
				case WaitForSeconds _: return Time.now >= co.until - 1e-9;
				case WWW w: w.Wait(); return true;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				default: return true;
			}
		}

		// ---- frame ----

		static void Each(string message, bool startFirst)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.destroyed || !b.onEnabled) continue;
				if (!b.started)
				{
					if (!startFirst) continue;
					b.started = true;
					Send(b, "Start");
					if (b.destroyed || !b.onEnabled) continue;
				}
				if (message != null) Send(b, message);
			}
		}

		internal static void Frame()
		{
			Input.NextFrame();
			Time.Advance();
			Each(null, true);
			while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-9)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				Each("FixedUpdate", true);
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			Each("Update", true);
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true;
				else if (Due(co)) Step(co);
			}
			routines.RemoveAll(c => c.done);
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.at > Time.now + 1e-9 || !invokes.Contains(i)) continue;
				if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
				if (!Send(i.owner, i.name)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
			}
			Each("LateUpdate", false);
			EndOfFrame();
		}

		// ---- destruction ----

		internal static void DestroyLater(Object o, float t) { doomed.Add(new KeyValuePair<Object, double>(o, Time.now + t)); }

		static void EndOfFrame()
		{
			for (int guard = 0; guard < 10000; guard++)
			{
				int i = doomed.FindIndex(d => d.Value <= Time.now + 1e-9);
				if (i >= 0) { Object o = doomed[i].Key; doomed.RemoveAt(i); DestroyNow(o); continue; }
				if (loads.Count == 0) break;
				var l = loads[0];
				loads.RemoveAt(0);
				Load(l.name, l.additive);
				if (l.op != null) { l.op.isDone = true; l.op.progress = 1f; }
			}
			Compact();
		}

		static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) SetActiveTree(go, false);
				Bury(go);
				Kill(go);
				go.transform.Link(null);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.awoken) Send(mb, "OnDestroy");
					StopRoutines(mb, x => true);
				}
				c.OnEngineRemoved();
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void Bury(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
			foreach (Transform t in go.transform.children.ToArray()) Bury(t.go);
		}

		static void Kill(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) Kill(t.go);
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				c.OnEngineRemoved();
				c.destroyed = true;
				if (c is MonoBehaviour mb) mb.onEnabled = false;
			}
			go.destroyed = true;
		}

		// ---- scenes ----

		internal static void Queue(string name, bool additive, AsyncOperation op) { loads.Add((name, additive, op)); }

		internal static void Load(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.transform.p is null && !go.keep) DestroyNow(go);
				Application.loadedLevelName = name;
				Time.levelStart = Time.now;
			}
			building++;
			try { Host.SceneBuilder?.Invoke(name); }
			finally { building--; }
			// OnLevelWasLoaded is never sent in this method, while Unity 4 sends it to the active
			// scripts once a level has loaded. Here the objects the builder made get only Awake
			// and OnEnable, and Start follows on the next Frame.
			if (building == 0)
			{
				GameObject[] list = pending.ToArray();
				pending.Clear();
				foreach (GameObject go in list) go.deferred = false;
				foreach (GameObject go in list)
					if (!go.destroyed && go.activeInHierarchy)
						foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) WakeOne(mb);
			}
			Compact();
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components) if (!c.destroyed) { c.OnEngineRemoved(); c.destroyed = true; }
				go.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear();
			doomed.Clear(); loads.Clear(); pending.Clear();
			building = 0;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			PlayerPrefs.Reload();
			Resources.Clear();
			QualitySettings.Reset();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			Host.QuitRequested = false;
		}
	}
}
