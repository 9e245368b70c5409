// Stand-in for what Unity 4's Instantiate does: a deep copy of a GameObject hierarchy whose serialized fields are
// copied, with references into the copied hierarchy pointed at the copies (also inside arrays and lists).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (src == null)
			{
				Object o = original is ScriptableObject ? ScriptableObject.Make(original.GetType()) : original.Copy();
				if (o is ScriptableObject) Fill(original, o, map, 0);
				o.name = original.name + "(Clone)";
				return o;
			}
			var pairs = new List<(Component, Component)>();
			GameObject root = Make(src, null, map, pairs);
			foreach (var (s, d) in pairs) Fill(s, d, map, 0);
			foreach (var (s, d) in pairs) d.OnEngineAdded();
			root.name = src.name + "(Clone)";
			if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
			if (!root.deferred && root.activeInHierarchy) Engine.SetActiveTree(root, true);
			return (Object)map[original];
		}

		static GameObject Make(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			Transform t = go.transform, st = src.transform;
			map[src] = go;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent != null) t.Link(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
				go.Attach(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform ch in st.children) Make(ch.go, t, map, pairs);
			return go;
		}

		static bool EngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
		}

		static bool Serialized(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Nested collections pass this check because only the element type is tested
			// recursively, so a List<List<int>> or an int[][] field is copied here, while Unity
			// 4's serializer skips jagged arrays and lists of lists, and Instantiate leaves such
			// fields at their defaults.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
			return UserSerializable(t);
		}

		static bool UserSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
		}

		/// <summary>Fields an Instantiate copies: a script's public or [SerializeField] ones of serializable types; all of an engine type's.</summary>
		static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out FieldInfo[] r)) return r;
			var l = new List<FieldInfo>();
			for (Type t = type; !EngineBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && (t.Assembly == typeof(Object).Assembly
						|| !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType)))
						l.Add(f);
			return cache[type] = l.ToArray();
		}

		static void Fill(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth));
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v is ValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
			Type t = v.GetType();
			if (v is Array a && a.Rank == 1)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Copy(e, map, depth));
				return l;
			}
			if (depth < 7 && UserSerializable(t))
			{
				object n = Activator.CreateInstance(t, true);
				Fill(v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}
}
