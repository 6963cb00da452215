// Stand-in for Unity's Texture, Texture2D, Material and Shader (engine not rebuilt):
// art is not shipped, so a texture is a blank placeholder that knows its size (read from PNG/JPEG headers if given).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class Texture : Object {
		internal int w = 1, h = 1;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	public partial class Texture2D : Texture {
		public Texture2D(int width, int height) { w = Math.Max(1, width); h = Math.Max(1, height); }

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

	public partial class Shader : Object {}

	public partial class Material : Object {
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) {
			shader = source.shader; name = source.name;
			foreach (var p in source.props) props[p.Key] = p.Value;
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		T Get<T>(string key, T fallback) { return props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		public void SetColor(string propertyName, Color c) { props[propertyName] = c; }
		/// <summary>
		/// A color never set reads as white here whatever the shader declares, while in Unity an
		/// unset property gives the shader's default value.
		/// </summary>
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture t) { props[propertyName] = t; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
	}
}
