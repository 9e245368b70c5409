// Stand-in for Unity 4's Material and Shader: named shader properties kept in dictionaries.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; renderQueue = source.renderQueue;
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
			_textures = new Dictionary<string, Texture>(source._textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { _colors[name] = value; }
		public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { float f; return _floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetTexture(string name, Texture value) { _textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return _textures.TryGetValue(name, out t) ? t : null; }
		/// <summary>
		/// HasProperty is true here only for names set on this material through the setters, unlike
		/// Unity, which checks the properties the shader declares.
		/// </summary>
		public bool HasProperty(string name) { return _colors.ContainsKey(name) || _floats.ContainsKey(name) || _textures.ContainsKey(name); }
	}

	public sealed class Shader : Object
	{
		Shader() { }
		/// <summary>
		/// Find gives a new Shader for any name in this stub, unlike Unity, which returns null when
		/// no shader of that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
}
