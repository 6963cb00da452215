// Stand-in for Unity's WWW (engine not rebuilt): a real HTTP request (System.Net.Http, on a
// background task) or a file read for file:// addresses. The result lands on the main loop through Host.Post,
// so isDone turns true at the start of a later frame (never inside the call, never on a pool thread).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed partial class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string address;
		byte[] data;
		string errorText;
		Texture2D textureValue;
		AudioClip clipValue;
		public bool isDone { get; private set; }

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) {}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			address = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers) {
			byte[] body = null;
			string err = null;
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
						if ((int)res.StatusCode >= 400) err = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				err = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
			}
			Host.Post(() => {
				data = body ?? new byte[0];
				errorText = err;
				isDone = true;
			});
		}

		public string error { get { return errorText; } }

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

		internal static string DecodeText(byte[] d) {
			if (d == null || d.Length == 0) return "";
			int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(d, skip, d.Length - skip);
		}
	}
}
