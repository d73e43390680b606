/*
 * Brings master data tables up to date. Prepare fetches the server's table list with versions,
 * queues each table whose stored version is missing or different, deletes local files of tables
 * the server no longer lists, and clears isRunning. StartDownload then requests every queued table
 * at once and writes each response into the Master folder, recording its version. Payment product
 * data is built once no table is left pending. A separate path loads quest data once behind a
 * loading screen.
 */
using	System;
using	System.Collections;
using	System.Collections.Generic;
using	System.IO;

using	UnityEngine;





using	JSON;
using	HTTP;

public partial class MasterData : Singleton<MasterData> {
	public	void	Prepare()
	{
		// The counter is reset even when a run is already in progress.
		downloadCounter = 0;

		if (isRunning) {
			return;
		}

		isRunning = true;
		
		versionList = GlobalObject.Config.masterdataList;
		
		updateList = new Dictionary<string, string>();


		var request = RequestManager.API.get("/data/list");
		
		request.SetLoading(LOADING_TYPE.NONE);
		
		request.Send((response) => {
			foreach (KeyValuePair<string, JsonParse> item in response.data["datalist"].Items) {
				// Queues the server's version for each new or changed table, e.g. a stored "3"
				// against a listed "4".
				if (!versionList.ContainsKey(item.Key) || versionList[item.Key] != item.Value.ToString()) {
					updateList[item.Key]	= item.Value.ToString();
				}
			}
			
			foreach (KeyValuePair<string, string> item in versionList) {
				if (!response.data["datalist"].Contains(item.Key) &&
					IsInsideDirectory(directory, directory + item.Key)) {
					File.Delete(directory + item.Key);
				}
			}
			
			fileCount = updateList.Count;
			
			Environ.MasterDataUpdatedTime = response.data["data_update_at"].ToString();
			
			
			// With nothing to fetch, product data is built at once; otherwise the last download
			// builds it.
			if (updateList.Count > 0) {
				isRunning = false;
			}
			else {
				PaymentProductManager.CreateProductData();
				isRunning = false;
			}
		}, null);
	}

	public	void	StartDownload()
	{
		// Requires Prepare to have finished and queued at least one table. All requests are sent
		// without waiting for each other.
		if (isRunning == false && updateList.Count > 0) {
			isRunning = true;
			
			foreach (KeyValuePair<string, string> item in updateList) {
				Download(item.Key, item.Value);
			}
		}
	}

	/// <summary>
	/// Collects garbage before and after running the quest loader. The loader runs as its own
	/// coroutine, and this method waits for it to finish.
	/// </summary>
	private	IEnumerator	QuestDataLoad()
	{
		System.GC.Collect();
		yield return null;
		
		var	questmanager = Singleton<Quest.QuestManager>.instance;
			
		yield return StartCoroutine(questmanager.QuestDataLoader());

		System.GC.Collect();
		yield return null;

		Singleton<LoadingManager>.instance.RemoveLoading(null);
		isRunning	= false;
		is_initQuestData = true;
	}

	private	void	Download(string name, string version)
	{
		var request = RequestManager.API.get(string.Format("/data/latest/{0}/{1}",
															Environ.DeviceLanguageLocale, 
															name));
		
		request.SetLoading(LOADING_TYPE.NONE);
		// The response body is taken as raw bytes rather than parsed JSON.
		request.SetNotNeedJson(true);
		
		request.Send((response) => {
			byte[] bytes = response.response.Bytes;
			
			// A name that resolves outside the folder is not written and its version is not
			// recorded, but it still counts toward completion.
			if (IsInsideDirectory(directory, directory + name)) {
				using (FileStream writer = new FileStream(directory + name, FileMode.Create, FileAccess.Write)) {
					writer.Write(bytes, 0, bytes.Length);
				}
				
				versionList[name] = version;
			}
			else {
				Logger.warn("{0} is outside the master data directory", name);
			}
			
			// With fileCount 3, the third response builds product data and clears isRunning.
			if (++downloadCounter >= fileCount) {
				PaymentProductManager.CreateProductData();
				isRunning = false;
			}
		}, null);
	}

	private	static	bool	IsInsideDirectory(string baseDir, string path)
	{
		string	root	= Path.GetFullPath(baseDir);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
			root += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
	}

	/// <summary>
	/// Merges UI text from a JSON file at the given path or URL under the "ui." prefix; a load
	/// error leaves the cache unchanged.
	/// </summary>
	private	IEnumerator LoadLocalText(string path)
	{
		using (WWW	www	= new WWW(path)) {
			yield return www;
			if (string.IsNullOrEmpty(www.error)) {
				string json	= www.text;

				var	text	= new JsonParse(json);
				
				foreach (KeyValuePair<string, JsonParse> kv in text.Items) {
					dataList["ui." + kv.Key]	= kv.Value;
				}
			}
			www.Dispose();
		}
	}
	#region unity
	public	void	StartQuestDataLoad()
	{
		// Runs only once, because QuestDataLoad sets is_initQuestData. QuestDataLoad also clears
		// isRunning, the same flag the download path uses.
		if (is_initQuestData) {
			return;
		}

		Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING_LARGE, null);
		StartCoroutine("QuestDataLoad");
	}
	#endregion

}
