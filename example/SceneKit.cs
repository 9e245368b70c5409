using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Helpers the scene builders share: objects, components with their serialized fields set, prefabs
/// kept under an inactive holder, assets from Resources.
/// </summary>
public static class SceneKit
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static GameObject _prefabRoot;

	/// <summary>Inactive holder of the scene being built; its children are prefabs and never run.</summary>
	static GameObject PrefabRoot
	{
		get
		{
			if (_prefabRoot == null)
			{
				_prefabRoot = new GameObject("Prefabs");
				_prefabRoot.SetActive(false);
			}
			return _prefabRoot;
		}
	}

	public static GameObject Go(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.SetActive(active);
		return go;
	}

	/// <summary>A new prefab: an object under the inactive holder.</summary>
	public static GameObject Prefab(string name)
	{
		return Go(name, PrefabRoot);
	}

	/// <summary>Adds a component and sets fields by name: Add&lt;T&gt;(go, "_field", value, ...).</summary>
	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		T c = go.GetComponent<T>() ?? go.AddComponent<T>();
		for (int i = 0; i + 1 < fields.Length; i += 2)
			Set(c, (string)fields[i], fields[i + 1]);
		return c;
	}

	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, Convert(value, f.FieldType));
				return;
			}
			PropertyInfo p = t.GetProperty(field, Fields | BindingFlags.DeclaredOnly);
			if (p != null && p.CanWrite)
			{
				p.SetValue(target, Convert(value, p.PropertyType));
				return;
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}

	public static object Get(object target, string field)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null)
				return f.GetValue(target);
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}

	/// <summary>Lets a GameObject stand where a component is wanted, and lists become arrays or lists.</summary>
	static object Convert(object value, Type type)
	{
		if (value is GameObject go && typeof(Component).IsAssignableFrom(type))
			return go.GetComponent(type);
		if (value is Array a && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			var list = (System.Collections.IList)Activator.CreateInstance(type);
			foreach (object o in a)
				list.Add(Convert(o, type.GetGenericArguments()[0]));
			return list;
		}
		if (value is Array b && type.IsArray && !type.IsInstanceOfType(b))
		{
			Array arr = Array.CreateInstance(type.GetElementType(), b.Length);
			for (int i = 0; i < b.Length; i++)
				arr.SetValue(Convert(b.GetValue(i), type.GetElementType()), i);
			return arr;
		}
		return value;
	}

	/// <summary>
	/// Gives each unset serialized field of a UI or GameObject type a child object of that type,
	/// named after the field, so a window's mediator finds its widgets.
	/// </summary>
	public static void Fill(Component c)
	{
		for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) as UnityEngine.Object != null)
					continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, Go(f.Name, c.gameObject));
				else if (typeof(UIWidget).IsAssignableFrom(f.FieldType) || typeof(UIButton).IsAssignableFrom(f.FieldType)
					|| typeof(UIGrid).IsAssignableFrom(f.FieldType) || typeof(UIScrollView).IsAssignableFrom(f.FieldType)
					|| typeof(UIPanel).IsAssignableFrom(f.FieldType) || typeof(UIToggle).IsAssignableFrom(f.FieldType)
					|| typeof(UIProgressBar).IsAssignableFrom(f.FieldType) || typeof(UIInput).IsAssignableFrom(f.FieldType))
				{
					GameObject child = Go(f.Name, c.gameObject);
					Component w = child.AddComponent(f.FieldType);
					if (w is UIButton || w is UIToggle)
						child.AddComponent<UISprite>();
					if (w is UIInput input)
						input.label = Add<UILabel>(Go("Label", child));
					f.SetValue(c, w);
				}
			}
		}
	}

	public static T Asset<T>(string path) where T : UnityEngine.Object
	{
		T asset = Resources.Load<T>(path);
		if (asset == null)
			throw new ArgumentException("missing asset " + path);
		return asset;
	}
}
