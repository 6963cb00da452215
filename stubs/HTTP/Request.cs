// Stand-in for the request class of the small HTTP library the game uses (library not rebuilt):
// one HTTP request sent with HttpClient on a background task; the callback runs on the main loop
// (UnityEngine.Host.Post). Only the members Server calls.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public string method;
		public string uri;
		public byte[] bytes;
		public Response response;
		public HTTPException exception;
		readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		public string Text {
			get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); }
			set { bytes = value == null ? null : Encoding.UTF8.GetBytes(value); }
		}

		public void SetHeader(string name, string value)
		{
			headers[name] = new List<string> { value };
		}

		/// <summary>Sends without blocking; callback runs on a later frame of the main loop.</summary>
		public void Send(Action<Request> callback = null)
		{
			Task.Run(async () => {
				try {
					using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri)) {
						string contentType = null;
						foreach (KeyValuePair<string, List<string>> header in headers) {
							if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
								contentType = header.Value[0];
							else
								message.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
						if (bytes != null) {
							message.Content = new ByteArrayContent(bytes);
							message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
						}
						using (HttpResponseMessage answer = await client.SendAsync(message).ConfigureAwait(false)) {
							byte[] body = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
							response = new Response((int)answer.StatusCode, body);
						}
					}
				} catch (Exception e) {
					exception = new HTTPException(e.Message);
				}
				Host.Post(() => {
					if (callback != null)
						callback(this);
				});
			});
		}
	}
}
