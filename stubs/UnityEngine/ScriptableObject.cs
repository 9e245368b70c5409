// Stand-in for Unity 4's ScriptableObject: a data asset created by CreateInstance (or loaded by Resources.Load).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		internal static ScriptableObject Make(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}

		internal static ScriptableObject Awaken(ScriptableObject so)
		{
			Engine.Send(so, "Awake");
			Engine.Send(so, "OnEnable");
			return so;
		}

		public static ScriptableObject CreateInstance(Type type) { return Awaken(Make(type)); }
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(Resources.FindType(className)); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
