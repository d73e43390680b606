/*
 * Fetches and installs one named data package in three caller-driven phases. The constructor
 * requests the file list, StartDownload fetches each listed chunk and appends it to one local zip,
 * and unzip extracts that zip and records the package version in the config. isRunning is true
 * while a phase runs, so callers poll it before starting the next. isFailed is set only by a
 * failed extraction.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class PackageDownloader
{
	string name;
	string localPath;
	public int downloadCounter;
	JSON.JsonParse filelist;
	ZipProxy proxy;

	public PackageDownloader (string name)
	{
		this.name = name;
		isRunning = true;
		isFailed = false;
		HTTP.RequestMessage rm = HTTP.RequestManager.API.get (string.Format ("/data/package/{0}", name));
		rm.SetLoading (LOADING_TYPE.NONE);
		rm.Send (getList);
	}

	public bool isRunning { get; private set; }

	public bool isFailed { get; private set; }

	public int extractFileSize { get; private set; }

	public int fileCount { get; private set; }

	public int downloadSize { get; private set; }

	public string version { get; private set; }

	/// <summary>
	/// Response callback that stores the list and sizes. It deletes any existing zip at the target
	/// path because chunks are later appended to it.
	/// </summary>
	void getList (HTTP.ResponseMessage response) {
		filelist = response.data ["filelist"];
		version = response.data ["version"].ToString();
		extractFileSize = response.data ["extract_file_size"].ToInt ();
		downloadSize = response.data ["compress_size"].ToInt ();
		fileCount = filelist.Count;
		localPath = Calc.DownloadDir + Path.DirectorySeparatorChar + name + ".zip";
		if(File.Exists(localPath)) {
			File.Delete(localPath);
		}
		isRunning = false;
	}

	/// <summary>
	/// Ignored while a phase is running, including before the file list has arrived.
	/// </summary>
	public void StartDownload () {
		if (!isRunning) {
			isRunning = true;
			Singleton<DLCManager>.instance.StartCoroutine(_StartDownload());
		}
	}

	IEnumerator _StartDownload () {
		foreach (JSON.JsonParse file_data in filelist) {
			string uri = file_data [0].ToString ();
			//リトライ
			while (true) {
				// Retries a failed chunk with no limit or delay until it succeeds, so chunks reach
				// the file strictly in list order.
				WWW www = new WWW (Singleton<HTTP.ServerManager>.instance.getApplicationStaticServer () + uri);
				while (!www.isDone) {
					yield return null;
				}
				if (!string.IsNullOrEmpty(www.error) || www.bytes == null) {
					Logger.warn(www.error);
					www.Dispose ();
					continue;
				} else {
					AppendFile (www);
					www.Dispose ();
					break;
				}
			}
			downloadCounter ++;
		}
		isRunning = false;
	}

	void AppendFile (WWW www)
	{
		byte[] file = www.bytes;
		Directory.CreateDirectory(Path.GetDirectoryName(localPath));
		using (FileStream fileStream = new FileStream(localPath, FileMode.Append, FileAccess.Write)) {
			fileStream.Write (file, 0, file.Length);
		}
	}

	public int unzipTotalCount {
		get { return proxy == null ? 0: proxy.m_totalCount;}
	}

	public int unzipDecomplessCount {
		get { return proxy == null ? 0: proxy.m_decomplessCount;}
	}

	public void unzip () {
		// With an empty file list nothing starts and isRunning stays false. Until extraction
		// starts, the unzip counters read 0.
		if (fileCount > 0) {
			isRunning = true;
			proxy = Singleton<ZipManager>.instance.uncompless (localPath, Calc.DownloadDir, (object obj) => {
				GlobalObject.Config.packageList[name] = version;
				isRunning = false;
			}, (Exception execption) => {
				isRunning = false;
				isFailed = true;
			});
		}
	}
}
