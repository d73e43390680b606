/*
 * Loads textures, raw bytes, materials and audio clips for the game. Each one comes from one of
 * four places: a downloaded copy under Calc.DownloadDir, a file at an absolute path, Unity
 * Resources, or the static server. A name that resolves to a path starting with '/' is read from
 * disk, and any other name goes to Resources.Load. Decoded textures go into a shared, size-limited
 * memory cache keyed by name, so repeat loads return the same instance. Async loads run as
 * coroutines on the HTTP.RequestManager singleton, and concurrent requests for one URL share one
 * coroutine through downloadRequests, whose waiters are all called when it ends.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System;

/// <summary>
/// 外部ディスクの入出力を行うクラス
/// </summary>
public class DiskClass
{
	/// <summary>
	/// GlobalObject.Init sets this to true.
	/// </summary>
	public bool isUseDLC = false;

	//Texture
	private static Action<Texture2D> pu;
	/// <summary>
	/// Holds decoded textures. Every SetCache call in this class passes width × height as the entry
	/// size, so a 512×512 texture counts as 262,144, and the first constructor argument evaluates
	/// to 26,214,400.
	/// </summary>
	private MemoryCacheClass<Texture2D> textureCache = new MemoryCacheClass<Texture2D>( (50 * 1024 * 1024) / 2, (Texture2D tex) => {
		// Disposeで破棄するとBUGとして報告されているため破棄は行わない
	});

	/// <summary>
	/// One waiter on a pending URL. The file and download coroutines call succes_callback or
	/// fail_callback, and the asset-bundle coroutine calls as_succes_callback. removeKey lets
	/// removeAsyncCallbacks drop the waiter before it is called.
	/// </summary>
	struct DownloadRequestData
	{
		public Action<WWW> succes_callback;
		public Action fail_callback;
		public Action<AssetBundle> as_succes_callback;
		public object removeKey;
	}
	
	/// <summary>
	/// Maps a URL to its waiters. A key exists only while a coroutine for that URL is running, so a
	/// second request for the same URL appends to the list instead of starting another transfer.
	/// The coroutine removes the key after notifying every waiter.
	/// </summary>
	private Dictionary<string, List<DownloadRequestData>> downloadRequests = new Dictionary<string, List<DownloadRequestData>>();

	//====================================================================

	//Texture cacheの破棄
	public void TextureCacheClear ()
	{
		textureCache.ClearCacheNonRefObject ();
	}
	
	/// <summary>
	/// With nonApplicationDependent, path + ext is used as given. Otherwise a downloaded copy wins
	/// if it exists; if not, the bare path without ext is passed on, and _loadBytes sends it to
	/// Resources.Load unless it starts with '/'. For example, ("Data/table", ".bytes") reads
	/// &lt;DownloadDir&gt;/Data/table.bytes if present, else the Resources asset "Data/table".
	/// </summary>
	public byte[] LoadBytes(string path,string ext, bool nonApplicationDependent = false) {
		
		if (nonApplicationDependent) {
			return _loadBytes (path + ext, null, true);
		} else {
			return _loadBytes (getPathWithDLC (path, ext), null, true);
		}
	}
	
	/// <summary>
	/// Resolves the name the same way as LoadBytes. Only absolute paths use the cache, keyed by the
	/// name without extension. A name that stays relative, such as "Images/Bg" with no downloaded
	/// copy, is loaded from Resources on every call, is not cached, and may return null.
	/// </summary>
	public Texture2D LoadTexture(string path, string ext = ".png", bool nonApplicationDependent = false) {
		string originalPath = path;
		if (nonApplicationDependent) {
			path += ext;
		} else {
			path = getPathWithDLC (path, ext);
		}

		if(path.StartsWith("/")) {
			Texture2D tex = null;
			if (!textureCache.GetCache (originalPath, out tex)) {
				// A prebuilt asset bundle beside the file, named path + ".Android.asset", takes
				// priority over decoding the raw image.
				string localAsset = path + ".Android.asset";
				
				if (System.IO.File.Exists(localAsset)) {
					AssetBundle image = AssetBundle.CreateFromFile (localAsset);
					tex = image.mainAsset as Texture2D;
					// Unload(false) frees the bundle but keeps alive the texture already taken
					// from it.
					image.Unload (false);
				} else {
					byte[] path_byte = _loadBytes(path, null, true);
					if (path_byte == null) {
                        tex = Resources.Load("Images/FileNotFound") as Texture2D;
					} else {
						// LoadImage resizes this 1×1 texture to the image's real size.
						tex = new Texture2D(1,1, TextureFormat.ARGB32, false);
						tex.LoadImage(path_byte);
						tex.name = originalPath;
						tex.wrapMode = UnityEngine.TextureWrapMode.Clamp;
						// Apply(false, true) uploads the texture without mipmaps and drops the
						// CPU-side copy, so its pixels can't be read back afterwards.
						tex.Apply(false,true);
					}
				}

				// The FileNotFound placeholder is cached here as well, so later calls for the same
				// name keep getting it while the cache entry lasts.
				textureCache.SetCache(originalPath, tex, true, tex.width * tex.height);
			}
            return tex;
		} else {
			Texture2D tex = Resources.Load(originalPath) as Texture2D;
				if (tex == null) {
					Logger.warn ("NULL Asset. load {}", originalPath);
				}
				return tex;
        }
	}
	
	/// <summary>
	/// Follows the same lookup, cache and fallback steps as LoadTexture.
	/// </summary>
	public Texture2D LoadTextureForLWF(string path, string ext = ".png", bool nonApplicationDependent = false) {
		string originalPath = path;
		if (nonApplicationDependent) {
			path += ext;
		} else {
			path = getPathWithDLC (path, ext);
		}

		if(path.StartsWith("/")) 
		{
			Texture2D tex = null;
            if (!textureCache.GetCache(originalPath, out tex))
			{
				string localAsset = path + ".Android.asset";

				if (System.IO.File.Exists(localAsset)) {
					AssetBundle image = AssetBundle.CreateFromFile (localAsset);
					tex = image.mainAsset as Texture2D;
					image.Unload (false);
                    textureCache.SetCache(originalPath, tex, true, tex.width * tex.height);
                }
				else
				{
					byte[] path_byte = _loadBytes(path, null, true);
					if (path_byte == null) 
					{
						tex = Resources.Load("Images/FileNotFound") as Texture2D;
					} 
					else 
					{
						tex = new Texture2D(1,1, TextureFormat.ARGB32, false);
						tex.LoadImage(path_byte);
						tex.name = originalPath;
						tex.wrapMode = UnityEngine.TextureWrapMode.Clamp;
						tex.Apply(false,true);
					}
				}

				textureCache.SetCache(originalPath, tex, true, tex.width * tex.height);
			}
            return tex;
		} else {
			Texture2D tex = Resources.Load(originalPath) as Texture2D;
				if (tex == null) {
					Logger.warn ("NULL Asset. load {}", originalPath);
				}
				return tex;
        }
	}
	
	/// <summary>
	/// Hands the texture back to the cache. Null is ignored, and the result of the cache's Unload
	/// is not acted on.
	/// </summary>
	public void UnloadTexture(Texture2D texture) {
		if(texture != null) {
			if (textureCache.Unload(texture) == false) {
			}
		}
	}
	
	/// <summary>
	/// ダウンロードデータ設置用に追加した関数です
	/// 読み込み済みの場合はキャッシュから。
	/// それ以外はローカルファイルから、無い場合にはダウンロードデータから読み込みを行います。
	/// </summary>
	/// <param name="callback">Callback.</param>
	/// <param name="path">Path.</param>
	/// <param name="ext">Ext.</param>
	public void LoadTextureAsyncFromAssetBundle(Action<Texture2D> callback, string path, string ext = ".png") {
		// Keys the cache by the full download path with extension. LoadTextureAsync keys by the
		// bare path instead, so the two methods don't see each other's entries.
		string localPath = getLocalPath(path, ext); 

		Texture2D tex;
		// On a cache hit the callback runs before this method returns; otherwise it runs later
		// from a coroutine.
		if (textureCache.GetCache (localPath, out tex)) {
			callback.Invoke(tex);
		} else if (System.IO.File.Exists (localPath)) {
			// LoadFile starts its own coroutine per call, so this branch shares no work with other
			// requests for the same file.
			LoadFile (localPath, (WWW www) => {
				Texture2D butai = null;
				
				butai = www.texture;
				
				// A file that can't be decoded yields the placeholder, and the placeholder is not
				// cached.
				if (butai != null) {
					textureCache.SetCache (localPath, butai, true, butai.width * butai.height);
				} else {
					Logger.warn ("File Not Found {}", path + ext);
					butai = Resources.Load ("Images/FileNotFound") as Texture2D;
				}
				callback (butai);
			});
		} else {
			// Not downloaded yet, so the asset bundle is fetched from the server as version 1. For
			// example, "Images/Card/c1" becomes <static
			// server>/assetbundle/Images/Card/c1.png.Android.asset.
			string url = GetAssetBudleURL (path, ext);
			
			LoadFromServerForAssetBundle (url, 1, (AssetBundle obj) => {
				Texture2D tex2 = null;
				
				if (obj != null) {
					tex2 = obj.mainAsset as Texture2D;
				}
				if (tex2 != null) {
					textureCache.SetCache (localPath, tex2, true, tex2.width * tex2.height);
				} else {
					// On server failure this falls back to a Resources asset of the same name,
					// then to the placeholder; neither result is cached.
					tex2 = Resources.Load (path) as Texture2D;
					if (tex2 == null) {
						tex2 = Resources.Load("Images/FileNotFound") as Texture2D;
					}
				}
				callback (tex2);
			});
		}
	}

	//Download対応
	public void LoadTextureAsync(Action<Texture2D> callback, string path, string ext = ".png", object removekey = null) {
		//まずはキャッシュから探し、無ければ通常ロード
		Texture2D tex;
		// localPath is only used to find or save the file; the cache key below is the bare path,
		// and the server path is /static/resource/singular/ + path + ext.
		string localPath = getLocalPath(path, ext);
		
		if (textureCache.GetCache (path, out tex)) {
			callback.Invoke (tex);
		} else {
			LoadFileOrDownload("/static/resource/singular/" + path + ext,
			                         localPath,
			                         (WWW www) => {
				if (textureCache.GetCache (path, out tex)) {
					callback.Invoke (tex);
				} else {
					tex = www.texture;
					tex.name = path;
					tex.wrapMode = UnityEngine.TextureWrapMode.Clamp;
					tex.Apply(false,true);
					textureCache.SetCache (path, tex, true, tex.width * tex.height);
					callback.Invoke (tex);
				}
			}, () => {
				// Reached when the file read or download failed, or when the path is not in a
				// download folder. Tries Resources, then the placeholder, without caching either.
				Texture2D butai = Resources.Load(path) as Texture2D;
				if(butai == null) {
					Logger.warn("File Not Found {}",path + ext);
					butai = Resources.Load("Images/FileNotFound") as Texture2D;
				}
				callback(butai);
			}, removekey);
		}
	}

	/*
	 * Material
	 */
	public Material LoadMaterial(string path, string ext = ".png") {
		// Each call builds a new Material on the LWF/Normal shader; only the texture comes from
		// the cache.
		return new Material(Shader.Find("LWF/Normal")) {
			name = path,
            mainTexture = LoadTexture(path, ext)
		}; 
	}
	
	/// <summary>
	/// The material is created inside the texture callback, so it is handed over either
	/// synchronously on a cache hit or later from a coroutine.
	/// </summary>
	public void LoadMaterialAsync(Action<Material> callback, string path, string ext = ".png", object removekey = null) {
		LoadTextureAsync((Texture2D texture)=>{
			var material = new Material(Shader.Find("LWF/Normal")) {
				name = path,
				mainTexture = texture
			}; 
			callback(material);
		}, path, ext, removekey);
	}

	/// <summary>
	/// Same as LoadMaterialAsync, but goes through the asset-bundle lookup keyed by the download
	/// path.
	/// </summary>
	public void LoadMaterialAsyncFromAssetBundle(Action<Material> callback, string path, string ext = ".png") {
		LoadTextureAsyncFromAssetBundle((Texture2D texture)=>{
			var material = new Material(Shader.Find("LWF/Normal")) {
				name = path,
				mainTexture = texture
			}; 
			callback(material);
		}, path, ext);
	}

	// AudioClip読込
	public void LoadAudioClip(string path, Action<AudioClip> callback, string ext = ".mp3") {
		// An absolute result means a downloaded copy was found or the path was absolute already;
		// otherwise localpath is the bare Resources name.
		string localpath = getPathWithDLC(path, ext);

		if(localpath.StartsWith("/")) {
			if(System.IO.File.Exists(localpath)) {
				LoadFile (localpath, (WWW www) => {
					// Clips whose path contains /BGM/ after its first character are opened as
					// streaming, and other clips are loaded whole.
					if (localpath.IndexOf ("/BGM/") > 0) {
						callback (www.GetAudioClip (false, true));
					} else {
						callback (www.GetAudioClip (false));
					}
				});

			} else {
				// Reached when the resolved absolute path is not an existing file.
				LoadFileOrDownload("/static/resource/singular/" + path + ext,
				                         localpath,
				                         (WWW www) => {
					if(www == null) {
						callback(Resources.Load(path) as AudioClip);
					} else {
						callback (www.GetAudioClip (false));
					}
				}, ()=>{
					callback(Resources.Load(path) as AudioClip);
				}, null);
			}
		} else {
			// No downloaded copy exists, so the clip is downloaded if it lies in a download
			// folder; otherwise Resources.Load(path) is used.
			LoadFileOrDownload("/static/resource/singular/" + path + ext, getLocalPath(path, ext), (WWW www) =>
			                         {
				if(www == null) {
					callback(Resources.Load(path) as AudioClip);
				} else {
					callback(www.audioClip);
				}
			}, ()=>{
				callback(Resources.Load(path) as AudioClip);
			}, null);
		}
	}

	//////////////////////////////////////////////////////////

	public bool TextureExists(string path, string ext = ".png") {
        path = getPathWithDLC(path, ext);

		if(path.StartsWith("/")) {
			return System.IO.File.Exists(path);
		} else {
			return true;
		}
	}

	public string GetAssetBudleURL (string path, string ext)
	{
		string temp_path = path;
		
		// The extension is appended only if it appears nowhere in the path, so "a.png/b" with
		// ".png" is left unchanged.
		if (temp_path.IndexOf(ext) < 0 ) {
			temp_path += ext;
		}
		
		string url = HTTP.ServerManager.instance.getApplicationStaticServer()+ "/assetbundle/"+ temp_path;
		return url + ".Android.asset";
	}

	public bool isExistDLCFiles (string path, string ext)
	{
		return File.Exists (getLocalPath (path, ext));
	}

	public string getLocalPath (string path, string ext)
	{
		// For example, ("Images/Card/c1", ".png") gives <DownloadDir>/Images/Card/c1.png.
		return Calc.DownloadDir + Path.DirectorySeparatorChar + path + ext;
	}

	/// <summary>
	/// Returns the downloaded file path, with extension, if that file exists; otherwise returns the
	/// input path with no extension added.
	/// </summary>
	private string getPathWithDLC(string path, string ext) {
			string local = getLocalPath (path, ext);

			if (File.Exists (local)) {
				return local;
			}

		return path;
	}

	/// <summary>
	/// Absolute paths are read whole from disk, and alternativePath is tried when the first file is
	/// missing. Other names load a TextAsset from Resources. Every failure case logs an error and
	/// returns null.
	/// </summary>
	private byte[] _loadBytes(string path, string alternativePath = null, bool canStoreCache = true) {
		if(path.StartsWith("/")) {
			if(System.IO.File.Exists(path))
			{
				byte[] bytes;
				using(System.IO.FileStream stream = new System.IO.FileStream(path, FileMode.Open)) {
					//ファイル全部を一括で読み込むメソッドがないので、委譲します
					System.IO.BinaryReader Reader = new System.IO.BinaryReader(stream);
					bytes = Reader.ReadBytes( (int)Reader.BaseStream.Length );
					Reader.Close();	
				}	
				return bytes;
			}
			else if(alternativePath != null) {
				return _loadBytes(alternativePath, null, canStoreCache);
            }
            Logger.error("NULL File. path = {}", path);
            return null;
		} else {
			TextAsset text = Resources.Load(path) as TextAsset;
			if(text == null) {
				Logger.error("NULL Asset. load {}", path);
				return null;
			}
			return text.bytes;
		}
	}

	/// <summary>
	/// コールバック要求を削除する。具体的にはチュートリアルで使用
	/// </summary>
	public void removeAsyncCallbacks(object removekey)
	{
		// Drops waiters whose removeKey is the very same object, compared by reference; null keys
		// never match. Running coroutines are not stopped, and the other waiters on the same URL
		// are still called.
		foreach (KeyValuePair<string, List<DownloadRequestData>> keys in downloadRequests) 
		{
			// Matches are collected first because removing items from a List while enumerating it
			// throws.
			List<DownloadRequestData> removeKeys = new List<DownloadRequestData>();
			foreach(DownloadRequestData key in keys.Value)
			{
				if(key.removeKey != null && key.removeKey == removekey)
				{
					removeKeys.Add(key);
				}
			}
			
			foreach(DownloadRequestData key in removeKeys)
			{
				keys.Value.Remove(key);
			}
			removeKeys = null;
		}
	}

	// Download対応
	private void LoadFile(string path, Action<WWW> callback) {
		// DiskClass is not a MonoBehaviour, so its coroutines are started on the
		// HTTP.RequestManager singleton.
		Singleton<HTTP.RequestManager>.instance.StartCoroutine (loadFile (path, callback));
	}
	
	/// <summary>
	/// Waiters made here have a null removeKey, so removeAsyncCallbacks never drops them.
	/// </summary>
	private void LoadFromServerForAssetBundle(string url, int version, Action<AssetBundle> callback) {
		if(downloadRequests.ContainsKey(url)) {
			DownloadRequestData data = new DownloadRequestData();
			data.succes_callback = null;
			data.fail_callback = null;
			data.as_succes_callback = callback;
			downloadRequests[url].Add(data);
		} else {
			DownloadRequestData data = new DownloadRequestData();
			data.succes_callback = null;
			data.fail_callback = null;
			data.as_succes_callback = callback;
			List<DownloadRequestData> list = new List<DownloadRequestData>();
			list.Add(data);
			downloadRequests.Add(url, list);
			
			Singleton<HTTP.RequestManager>.instance.StartCoroutine(loadFromServerForAssetBundle(url, version));
		}
	}

	/// <summary>
	/// Reads localPath if it exists. If not, downloads from serverPath into localPath when
	/// isDownloadPath accepts it. Otherwise calls failCallback at once, before returning.
	/// </summary>
	private void LoadFileOrDownload (string serverPath, string localPath, Action<WWW> callback, Action failCallback, object removekey) {
		if(File.Exists(localPath)) {
			loadFileAsync(localPath, (WWW www)=>
				{callback(www);}, failCallback, removekey);
		} else if(isDownloadPath(localPath)){
			downloadAndSaveFile(serverPath, localPath, (WWW www) =>
				{callback(www);}, failCallback, removekey);
		} else {
			failCallback();
		}
	}
	
	//外部リソースからの読み込みも行えるように対応
	//同一URLからの非同期ロード要求に対応
	void loadFileAsync(string localPath, Action<WWW> callback, Action failCallback = null, object removekey = null) {
		string url = "file://" + localPath;
		if(downloadRequests.ContainsKey(url)) {
			DownloadRequestData data;
			data.succes_callback = callback;
			data.fail_callback = failCallback;
			data.as_succes_callback = null;
			data.removeKey = removekey;
			downloadRequests[url].Add(data);
		} else {
			DownloadRequestData data;
			data.succes_callback = callback;
			data.fail_callback = failCallback;
			data.as_succes_callback = null;
			data.removeKey = removekey;
			List<DownloadRequestData> list = new List<DownloadRequestData>();
			list.Add(data);
			downloadRequests.Add(url, list);
			
			Singleton<HTTP.RequestManager>.instance.StartCoroutine(loadLocalFile(url));
		}
	}
	
	//ダウンロード対応
	//同一serverPathからの非同期ダウンロードに対応
	void downloadAndSaveFile(string serverPath, string localPath, Action callback, Action failCallback = null, object removekey = null) {
		// Adapts a parameterless callback to the WWW overload.
		downloadAndSaveFile(serverPath, localPath, (WWW _)=>{callback();}, failCallback, removekey);
	}
	
	void downloadAndSaveFile(string serverPath, string localPath, Action<WWW> callback, Action failCallback = null, object removekey = null) {
		// Keyed by the full server URL, so requests for the same serverPath share one download.
		// The file is written to the localPath of the request that started it.
		string url = HTTP.ServerManager.instance.getApplicationStaticServer () + serverPath;
		if(downloadRequests.ContainsKey(url)) {
			DownloadRequestData data;
			data.succes_callback = callback;
			data.fail_callback = failCallback;
			data.as_succes_callback = null;
			data.removeKey = removekey;
			downloadRequests[url].Add(data);
		} else {
			DownloadRequestData data;
			data.succes_callback = callback;
			data.fail_callback = failCallback;
			data.as_succes_callback = null;
			data.removeKey = removekey;
			List<DownloadRequestData> list = new List<DownloadRequestData>();
			list.Add(data);
			downloadRequests.Add(url, list);
			
			Singleton<HTTP.RequestManager>.instance.StartCoroutine(downloadAndSave (url, localPath));
		}
	}
	
	//ダウンロード対象かどうかを判定する
	public bool isDownloadPath(string path) {
		// Matches the substring anywhere in the path, so "<DownloadDir>/Images/CardIcon/a.png"
		// qualifies. Only paths in these folders are downloaded from the server.
		return
				path.Contains ("Images/Card/")
				|| path.Contains ("Images/CardIcon/")
				|| path.Contains ("Images/CardNF/")
				|| path.Contains ("Images/CharactorIcon/")
				|| path.Contains ("Images/BuildupMaterial/")
				|| path.Contains ("Images/BuildupMaterialNF/")
				|| path.Contains ("Images/FourPanelComic/")
				|| path.Contains ("Sound/Voice/")
				|| path.Contains ("live2d/");
	}
	//Story関連のDLCを見つける
	public bool isStoryPath(string path)
	{
		// True for any path containing Story/.
		return
			path.Contains ("Story/");		
	}
	//Assetbundle用のダウンロードコルーチン
	IEnumerator loadFromServerForAssetBundle(string url,int version) {
		// Tries up to 10 times with no pause between attempts. An error or a missing bundle counts
		// as a failure.
		int count = 0;
		bool is_success = false;
		WWW www = null;
		while(count < 10) {
			count++;
			www = WWW.LoadFromCacheOrDownload(url, version);
			while(!www.isDone) {
				yield return null;
			}
			if(!string.IsNullOrEmpty(www.error) || www.assetBundle == null) {
				www.Dispose();
				www = null;
			} else {
				is_success = true;
				break;
			}
		}
		if (is_success && www != null) {
				// The list is read only at the end, so waiters added while the download ran are
				// included.
				foreach(DownloadRequestData data in downloadRequests[url]) {
					// The bundle is unloaded after all callbacks with Unload(false). A callback
					// must take its assets out at once and must not keep the bundle.
					data.as_succes_callback(www.assetBundle);
				}
				if(www.assetBundle!=null)	//AssetBundleはアンロード可能
					www.assetBundle.Unload(false);
		} else {
				foreach(DownloadRequestData data in downloadRequests[url]) {
					// On failure every waiter receives null and falls back on its own.
					data.as_succes_callback(null);
				}
		}
			
		if(www != null) {
			www.Dispose();
			www = null;
		}
		// Removing the key lets the next request for this URL start a fresh transfer.
		downloadRequests[url].Clear();
		downloadRequests.Remove(url);

	}
	
	//ローカルファイルから読み込みを行います
	IEnumerator loadFile(string path, Action<WWW> callback) {
		// The callback gets the WWW even when it failed. The WWW is disposed right after the
		// callback returns, so callers must finish with it synchronously.
		using(WWW www = new WWW("file://" + path)) {
			while(!www.isDone) {
				yield return null;
			}
			callback(www);
			www.Dispose();
		}
	}

	//リモートからダウンロードし、ローカルファイルに保存します
	IEnumerator downloadAndSave(string url, string localPath) {
		// Makes up to 10 attempts. The first response without an error is written to localPath,
		// creating folders as needed and replacing any existing file.
		int count = 0;
		bool is_success = false;
		WWW www = null;
		while(count < 10) {
			count++;
			www = new WWW(url);
			while(!www.isDone) {
				yield return null;
			}
			if(!string.IsNullOrEmpty(www.error) || www.bytes == null) {
				www.Dispose();
				www = null;
			} else {
				byte[] bytes = www.bytes;
				Directory.CreateDirectory(Path.GetDirectoryName(localPath));
				using(FileStream fs = new FileStream(localPath,FileMode.Create,FileAccess.Write)) {
					fs.Write(bytes, 0, bytes.Length);
				}
				is_success = true;
				break;
			}
		}
		if (is_success && www != null) {
			foreach(DownloadRequestData data in downloadRequests[url]) {
					// Waiters get the downloaded WWW itself rather than the saved file, and it is
					// disposed after they return.
					data.succes_callback(www);
			}
		} else {
			// On failure, waiters without a fail callback are simply dropped.
			foreach(DownloadRequestData data in downloadRequests[url]) {
					if(data.fail_callback != null) {
						data.fail_callback();
				}
			}
		}
		if(www != null) {
			www.Dispose();
			www = null;
			
		}
		downloadRequests[url].Clear();
		downloadRequests.Remove(url);
	}
	IEnumerator loadLocalFile(string url) {
		int count = 0;
		bool is_success = false;
		WWW www = null;
		while(count < 10) {
			count++;
			www = new WWW(url);
			while(!www.isDone) {
				yield return null;
			}
			if(!string.IsNullOrEmpty(www.error) || www.bytes == null) {
				www.Dispose();
				www = null;
			} else {
				is_success = true;
				break;
			}
		}
		if (is_success && www != null) {

			foreach(DownloadRequestData data in downloadRequests[url]) {
				data.succes_callback(www);

			}
		} else {
			foreach(DownloadRequestData data in downloadRequests[url]) {
				if(data.fail_callback != null) {
					data.fail_callback();
				}
			}
		}
		if(www != null) {
			www.Dispose();
			www = null;
		}
		downloadRequests[url].Clear();
		downloadRequests.Remove(url);
	}
}
