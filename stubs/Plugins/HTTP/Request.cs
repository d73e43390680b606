// Stand-in for UnityHTTP (HTTP.Request, HTTP.Response): a working HTTP client over HttpClient.
// Only URLs that the engine's host swap (EngineHost.MapUrl) maps to GAME_SERVER are called;
// redirects are not followed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

		readonly string method, uri;
		public string Text;
		public Exception exception;
		public Response response;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		volatile bool finished;
		bool reported;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		// Done once the answer (or the failure) is in. An answer's report line is written the first
		// time the frame loop sees it done, so it keeps its place among the other lines.
		public bool isDone {
			get {
				if (finished && !reported && response != null) {
					reported = true;
					EngineHost.Report("request " + method + " " + new Uri(uri).AbsolutePath + " " + response.status);
				}
				return finished;
			}
		}

		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		// Starts the request and returns at once; isDone tells when it has finished.
		public void Send()
		{
			finished = false;
			reported = false;
			response = null;
			exception = null;
			EngineHost.InFlight(Task.Run(Run));
		}

		async Task Run()
		{
			try {
				string target = EngineHost.MapUrl(uri);
				if (target == null) throw new HttpRequestException("no route to " + uri + " (only the game server is reached)");
				HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), target);
				if (Text != null) message.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(Text));
				foreach (KeyValuePair<string, string> h in headers)
					if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
						message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				using (HttpResponseMessage answer = await client.SendAsync(message)) {
					Dictionary<string, string> answerHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (KeyValuePair<string, IEnumerable<string>> h in answer.Headers.Concat(answer.Content.Headers))
						answerHeaders[h.Key] = string.Join(", ", h.Value);
					response = new Response((int)answer.StatusCode, answer.ReasonPhrase, await answer.Content.ReadAsByteArrayAsync(), answerHeaders);
				}
			} catch (Exception e) {
				exception = e;
			}
			finished = true;
		}
	}

	public class Response
	{
		public int status;
		public string message;
		public byte[] Bytes;
		readonly Dictionary<string, string> headers;

		public Response(int status, string message, byte[] bytes, Dictionary<string, string> headers)
		{
			this.status = status;
			this.message = message;
			Bytes = bytes;
			this.headers = headers;
		}

		public string Text { get { return Encoding.UTF8.GetString(Bytes); } }

		// The header's value, or an empty string when the answer has none.
		public string GetHeader(string name)
		{
			string value;
			return headers.TryGetValue(name, out value) ? value : string.Empty;
		}
	}
}
