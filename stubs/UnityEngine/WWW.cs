// Stand-in for Unity's WWW and WWWForm (engine not rebuilt): a real HTTP request (System.Net.Http, on a
// background task) or a file read for file:// addresses. The result lands on the main loop through Host.Post,
// so isDone turns true at the start of a later frame (never inside the call, never on a pool thread).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed partial class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string address;
		byte[] data;
		string errorText;
		Texture2D textureValue;
		AudioClip clipValue;
		public bool isDone { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public ThreadPriority threadPriority;

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) {}
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) {}
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) {}
		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) {}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			address = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		static Dictionary<string, string> ToDictionary(Hashtable h) {
			var d = new Dictionary<string, string>();
			if (h != null) foreach (DictionaryEntry e in h) d["" + e.Key] = "" + e.Value;
			return d;
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers) {
			byte[] body = null;
			string err = null;
			var got = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			try {
				if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
					body = File.ReadAllBytes(new Uri(url).LocalPath);
				} else {
					var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
					if (postData != null) req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
							if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) {
								if (req.Content == null) req.Content = new ByteArrayContent(new byte[0]);
								req.Content.Headers.Remove(h.Key);
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
					if (postData != null && (headers == null || !headers.ContainsKey("Content-Type")))
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					using (HttpResponseMessage res = await client.SendAsync(req)) {
						body = await res.Content.ReadAsByteArrayAsync();
						got["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
						foreach (var h in res.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (var h in res.Content.Headers) got[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						if ((int)res.StatusCode >= 400) err = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				err = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
			}
			Host.Post(() => {
				data = body ?? new byte[0];
				errorText = err;
				responseHeaders = new Dictionary<string, string>(got);
				isDone = true;
			});
		}

		public string url { get { return address; } }
		public string error { get { return errorText; } }
		public byte[] bytes { get { return isDone ? data : new byte[0]; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		public string text { get { return isDone ? DecodeText(data) : ""; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public int size { get { return bytes.Length; } }

		/// <summary>A blank placeholder sized from the image header when there is one (else 1x1); art is not shipped.</summary>
		public Texture2D texture {
			get {
				if (!isDone) return null;
				if (textureValue == null) {
					int[] s = Texture2D.ImageSize(data);
					textureValue = s != null ? new Texture2D(s[0], s[1]) : new Texture2D(1, 1);
					textureValue.name = Path.GetFileName(address ?? "");
				}
				return textureValue;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }
		public void LoadImageIntoTexture(Texture2D tex) { if (isDone && !tex.LoadImage(data)) tex.Resize(8, 8); }

		public AudioClip audioClip { get { return GetAudioClip(true); } }
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
		public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) {
			if (clipValue == null) clipValue = AudioClip.Create(Path.GetFileNameWithoutExtension(address ?? "clip"), SoundLength(isDone ? data : null));
			return clipValue;
		}

		/// <summary>The length of a WAV from its header; for other data a guess at 128 kbit/s (at least 0.5 s).</summary>
		static float SoundLength(byte[] d) {
			if (d == null || d.Length == 0) return 1f;
			if (d.Length > 44 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F') {
				int byteRate = BitConverter.ToInt32(d, 28);
				if (byteRate > 0) return (d.Length - 44) / (float)byteRate;
			}
			return Mathf.Max(0.5f, d.Length / 16000f);
		}

		public void Dispose() {}

		internal static string DecodeText(byte[] d) {
			if (d == null || d.Length == 0) return "";
			int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(d, skip, d.Length - skip);
		}
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
	}

	public sealed partial class WWWForm {
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }
		public byte[] data {
			get {
				var sb = new StringBuilder();
				foreach (var f in fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value)); }
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
