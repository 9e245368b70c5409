// Stand-in for Unity 4's Texture, Texture2D, RenderTexture and Cubemap: they keep their size and settings, no pixels.
namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;

		public int GetNativeTextureID() { return GetInstanceID(); }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public bool isCubemap, generateMips = true;

		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Cubemap : Texture
	{
		public TextureFormat format { get; private set; }

		public Cubemap(int size, TextureFormat format, bool mipmap) { width = height = size; this.format = format; }
	}
}
