// Stand-in for Unity's Texture, Texture2D, RenderTexture, Material, Shader and Font (engine not rebuilt):
// art is not shipped, so a texture is a blank placeholder that knows its size (read from PNG/JPEG headers if given).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Texture : Object {
		internal int w = 1, h = 1;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
		public int anisoLevel = 1;
		public float mipMapBias;
		public Vector2 texelSize { get { return new Vector2(1f / w, 1f / h); } }
	}

	public partial class Texture2D : Texture {
		public TextureFormat format = TextureFormat.ARGB32;
		public int mipmapCount { get { return 1; } }
		public Texture2D(int width, int height) { w = Math.Max(1, width); h = Math.Max(1, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { this.format = format; }
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "white" }; } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4) { name = "black" }; } }

		public Color GetPixel(int x, int y) { return Color.clear; }
		public Color GetPixelBilinear(float u, float v) { return Color.clear; }
		public Color[] GetPixels() { return new Color[w * h]; }
		public Color32[] GetPixels32() { return new Color32[w * h]; }
		public void SetPixel(int x, int y, Color color) {}
		public void SetPixels(Color[] colors) {}
		public void SetPixels(int x, int y, int bw, int bh, Color[] colors) {}
		public void SetPixels32(Color32[] colors) {}
		public void Apply() {}
		public void Apply(bool updateMipmaps) {}
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) {}
		public bool Resize(int width, int height) { w = width; h = height; return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
		public void Compress(bool highQuality) {}
		public byte[] EncodeToPNG() { return new byte[0]; }
		public void ReadPixels(Rect source, int destX, int destY) {}
		public bool LoadImage(byte[] data) {
			int[] size = ImageSize(data);
			if (size == null) return false;
			w = size[0]; h = size[1];
			return true;
		}

		/// <summary>Width and height from a PNG or JPEG header, else null.</summary>
		internal static int[] ImageSize(byte[] d) {
			if (d == null) return null;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
				return new[] { (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19], (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23] };
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8) {
				int i = 2;
				while (i + 9 < d.Length) {
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
						return new[] { (d[i + 7] << 8) | d[i + 8], (d[i + 5] << 8) | d[i + 6] };
					i += 2 + len;
				}
			}
			return null;
		}
	}

	public partial class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth) { w = width; h = height; }
		public static RenderTexture active;
		public bool Create() { return true; }
		public void Release() {}
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, PVRTC_RGB2 = 30, PVRTC_RGBA2, PVRTC_RGB4, PVRTC_RGBA4, ETC_RGB4 }

	public partial class Shader : Object {
		public int renderQueue = 3000;
		public bool isSupported { get { return true; } }
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		public static Shader Find(string name) {
			lock (found) {
				if (!found.TryGetValue(name, out Shader s) || !s) found[name] = s = new Shader { name = name };
				return s;
			}
		}
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public partial class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = -1;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) {
			shader = source.shader; name = source.name; renderQueue = source.renderQueue;
			foreach (var p in source.props) props[p.Key] = p.Value;
		}
		public Material(string contents) { shader = Shader.Find("Standard"); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { props["_MainTex_Offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { props["_MainTex_Scale"] = value; } }
		public int passCount { get { return 1; } }
		T Get<T>(string key, T fallback) { return props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		public bool HasProperty(string propertyName) { return true; }
		public void SetColor(string propertyName, Color c) { props[propertyName] = c; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture t) { props[propertyName] = t; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetFloat(string propertyName, float v) { props[propertyName] = v; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetInt(string propertyName, int v) { props[propertyName] = v; }
		public int GetInt(string propertyName) { return Get(propertyName, 0); }
		public void SetVector(string propertyName, Vector4 v) { props[propertyName] = v; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetTextureOffset(string propertyName, Vector2 o) { props[propertyName + "_Offset"] = o; }
		public void SetTextureScale(string propertyName, Vector2 s) { props[propertyName + "_Scale"] = s; }
		public void SetPass(int pass) {}
		public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m.props) props[p.Key] = p.Value; }
	}

	public partial class Font : Object {
		public Material material;
		public string[] fontNames = new string[0];
		public bool dynamic { get { return true; } }
		public Font() {}
		public Font(string name) { this.name = name; }
		public void RequestCharactersInTexture(string characters) {}
		public void RequestCharactersInTexture(string characters, int size) {}
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) {}
		public bool HasCharacter(char c) { return true; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) {
			int s = size > 0 ? size : 16;
			info = new CharacterInfo { index = ch, size = s, style = style, width = s * 0.6f, vert = new Rect(0, 0, s * 0.6f, -s) };
			return true;
		}
		public static event Action<Font> textureRebuilt;
		internal static void RaiseRebuilt(Font f) { textureRebuilt?.Invoke(f); }
	}

	public partial struct CharacterInfo {
		public int index, size;
		public float width;
		public Rect uv, vert;
		public bool flipped;
		public FontStyle style;
	}
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
