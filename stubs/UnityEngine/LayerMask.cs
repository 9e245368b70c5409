// Stand-in for Unity 4's LayerMask: a layer bit mask, with layer names from the host's table (Host.Layers).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int _mask;

		public int value { get { return _mask; } set { _mask = value; } }

		public static implicit operator int(LayerMask m) { return m._mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { _mask = i }; }

		public static int NameToLayer(string name)
		{
			int layer;
			return name != null && Host.Layers != null && Host.Layers.TryGetValue(name, out layer) ? layer : -1;
		}

		public static string LayerToName(int layer)
		{
			if (Host.Layers != null)
				foreach (KeyValuePair<string, int> kv in Host.Layers)
					if (kv.Value == layer) return kv.Key;
			return "";
		}

		public static int GetMask(params string[] names)
		{
			int m = 0;
			foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}
}
