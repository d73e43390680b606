// Stand-in for the Unity engine: WWW over HttpClient. Only hosts that EngineHost.MapUrl swaps to
// GAME_SERVER are called; file:// URLs read the local file. Assets it hands back are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// The constructor starts the request, and every getter blocks on it, so results are ready at
	/// first read.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task task;
		byte[] body;
		string errorText;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url)
		{
			Uri u;
			if (Uri.TryCreate(url, UriKind.Absolute, out u) && u.IsFile) {
				task = Task.Run(() => {
					if (File.Exists(u.LocalPath)) body = File.ReadAllBytes(u.LocalPath);
					else errorText = "Couldn't open file " + u.LocalPath;
				});
				return;
			}
			string target = EngineHost.MapUrl(url);
			if (target == null) {
				errorText = "Cannot resolve destination host";
				Console.Error.WriteLine("WWW: not called (not a game server host): " + url);
				task = Task.CompletedTask;
				return;
			}
			task = Fetch(target);
		}

		async Task Fetch(string target)
		{
			try {
				using (HttpResponseMessage r = await client.GetAsync(target)) {
					body = await r.Content.ReadAsByteArrayAsync();
					headers["STATUS"] = "HTTP/" + r.Version + " " + (int)r.StatusCode + " " + r.ReasonPhrase;
					foreach (var h in r.Headers.Concat(r.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!r.IsSuccessStatusCode) errorText = (int)r.StatusCode + " " + r.ReasonPhrase;
					EngineHost.Report("request GET " + new Uri(target).AbsolutePath + " " + (int)r.StatusCode);
				}
			} catch (Exception e) {
				errorText = e.Message;
				body = null;
			}
		}

		// The request ends before the frame asks: every run sees the same frames.
		void Wait() { task.Wait(); }

		public bool isDone { get { Wait(); return true; } }
		public string error { get { Wait(); return errorText; } }
		public byte[] bytes { get { Wait(); return body; } }
		public string text { get { Wait(); return body == null ? "" : System.Text.Encoding.UTF8.GetString(body); } }
		public Dictionary<string, string> responseHeaders { get { Wait(); return headers; } }
		public Texture2D texture {
			get { Texture2D t = new Texture2D(1, 1); if (bytes != null) t.LoadImage(body); return t; }
		}
		public AssetBundle assetBundle { get { return error == null ? new AssetBundle { mainAsset = new Texture2D(1, 1) } : null; } }
		public AudioClip audioClip { get { return GetAudioClip(false); } }
		public AudioClip GetAudioClip(bool threeD, bool stream = false) { Wait(); return new AudioClip(); }
		public void Dispose() { }

		/// <summary>
		/// Unlike Unity, version is ignored and nothing is cached, so each call downloads again.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}
}
