/*
 * Updates the files of one named resource package. The constructor fetches a diff list, or the
 * latest list when no version is stored or the diff request fails. getList records which files to
 * update and remove. StartDownload then fetches each listed file from the static server into the
 * download directory, and Remove deletes the files the list marked as removed. The new version is
 * written to the config only after every listed file was processed without a hard error.
 * DLCManager calls these in that order, polling isRunning between steps and reading
 * downloadCounter for progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

using UnityEngine;


using JSON;
using HTTP;

public class	DLCDownloader
{
	private	string		name;

	/// <summary>
	/// Maps each relative local path to an array whose element 2 is the file's path on the static
	/// server.
	/// </summary>
	private	JsonParse	updateFiles;
	private	JsonParse	removeFiles;
	private	string		version;

	public	int			downloadCounter;
	public	int			removeCounter;


	#region fetch
	/// <summary>
	/// Sends the list request at once. isRunning stays true until getList runs or the list request
	/// fails outright; a retried error keeps it true. DLCManager polls it before summing sizes.
	/// </summary>
	public DLCDownloader(string name)
	{
		isRunning = true;
		
		downloadFileCount	= 0;
		removeFileCount		= 0;
		
		this.name = name;
		
		string	version	= null;
		
		if (GlobalObject.Config.packageList.TryGetValue(name, out version) && 
			!string.IsNullOrEmpty(version)) {
			
			getDiffList(version);
		}
		else {
			getLatestList();
		}	
	}

	public				bool		isRunning		{ get; private set; }
	public				int			downloadSize	{ get; private set; }
	public				int			removeSize		{ get; private set; }
	public				int			fileCount		{ get { return downloadFileCount + removeFileCount; } }
	public				int			downloadFileCount { get; private set; }
	public				int			removeFileCount { get; private set; }


	private	void		getDiffList(string version)
	{
		var request = RequestManager.API.get(string.Format("/data/resource/diff/{0}/{1}/{2}",
															Environ.DeviceLanguageLocale, 
															name,
															version));


		request.SetLoading(LOADING_TYPE.NONE);
		request.Send(getList, (response) => { getLatestList(); });
	}

	private	void		getLatestList()
	{
		var request = RequestManager.API.get(string.Format("/data/resource/latest/{0}/{1}",
															Environ.DeviceLanguageLocale, 
															name));

		request.SetLoading(LOADING_TYPE.NONE);
		request.Send(getList, (response) => { if (response != null) { isRunning = false; } });
	}

	private void	getList(ResponseMessage response)
	{
		// Counts are reset so a response without "resources" leaves fileCount at zero; in that
		// case version is not updated either.
		downloadFileCount = removeFileCount = 0;

		if (response.data.Contains("resources")) {
			var resources = response.data["resources"];
			if (resources.Contains("update_files")) {
				updateFiles = resources["update_files"];
				downloadFileCount = updateFiles.Count;
			}

			if (resources.Contains("remove_files")) {
				removeFiles = resources["remove_files"];
				removeFileCount = removeFiles.Count;
			}

			version = response.data["latest_version"].ToString();
			downloadSize = response.data["download_size"].ToInt();
			removeSize = response.data["remove_size"].ToInt();
		}

		isRunning = false;
	}
	#endregion

	#region download
	public void StartDownload()
	{
		// Ignored while the list request is still pending or a download is already running.
		if (isRunning) {
			return;
		}

		isRunning = true;

		Singleton<DLCManager>.instance.StartCoroutine(_StartDownload());
	}

	private	IEnumerator	_StartDownload()
	{
		bool isError = false;

		if (updateFiles != null && updateFiles.Count > 0) {
			foreach (var kv in updateFiles.Items) {
				var pathValue	= kv.Value;

				string	localPath	= Calc.DownloadDir + Path.DirectorySeparatorChar + kv.Key;

				string	serverPath	= pathValue[2].ToString();

				int		retry_count	= 0;

				while (true) {
					// Rejects keys that resolve outside the download directory, such as ones
					// containing "..", before any request is made.
					if (!IsInsideDirectory(Calc.DownloadDir + Path.DirectorySeparatorChar, localPath)) {
						Logger.error("{0} is outside the download directory", kv.Key);
						isError = true;
						break;
					}
					// retry_count runs from 0 to 10 before this gives up, so a file gets up to 11
					// attempts before the package is marked as failed.
					if (retry_count > 10) {
						Logger.error("{0} dont download", serverPath);
						isError = true;
						break;
					}
					WWW	www	= new WWW(Singleton<ServerManager>.instance.getApplicationStaticServer() + serverPath);
					
					while (!www.isDone) {
						yield return null;
					}
					
					if (!string.IsNullOrEmpty(www.error)) {
						Debug.Log(www.error);
						// The status line, e.g. "HTTP/1.1 404 Not Found", splits into at most
						// three parts with the code second. A 404 ends this file's attempts
						// without setting isError, so it does not block the version update.
						if (www.responseHeaders.ContainsKey("STATUS")) {
							var status		= www.responseHeaders["STATUS"].Split(new char[]{' '}, 3);
							var statusCode	= int.Parse(status[1]);
							if (statusCode == 404) {
								break;
							}
							Logger.warn(www.error);
						}

						www.Dispose();
						++retry_count;
						continue;
					}
					// A response with no error but null bytes also counts as a failed attempt.
					if (www.bytes == null) {
						www.Dispose();
						++retry_count;
						continue;
					}
					
					SaveFile(localPath, www);
					www.Dispose();
					break;
				}

				// Only the pass that reaches downloadFileCount clears isRunning. An isError set by
				// any earlier file keeps the old version stored.
				if (++downloadCounter >= downloadFileCount) {
					isRunning = false;
					if (isError == false) {
						GlobalObject.Config.packageList[name] = version;
					}
				}
			}
		}
		else {
			// With nothing to update, the stored version is left unchanged.
			isRunning		= false;
			Logger.info("DLC version is latest. So skip download.");
		}
	}
	
	/// <summary>
	/// Both paths are made absolute so ".." segments collapse. The trailing separator on the root
	/// stops a sibling folder such as "dl2" from passing as inside "dl".
	/// </summary>
	private	static	bool	IsInsideDirectory(string baseDir, string path)
	{
		string	root	= Path.GetFullPath(baseDir);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
			root += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
	}

	private	void	SaveFile(string localPath, WWW www)
	{
		byte[] bytes	= www.bytes;
		
		// Creates any missing parent folders; FileMode.Create then overwrites an existing file.
		Directory.CreateDirectory(Path.GetDirectoryName(localPath));
		
		using (FileStream writer = new FileStream(localPath, FileMode.Create, FileAccess.Write)) {
			writer.Write(bytes, 0, bytes.Length);
		}
	}
	#endregion


	#region remove
	/// <summary>
	/// Deletes each listed path that resolves inside the download directory and exists. It returns
	/// removeFileCount, the listed count rather than the number actually deleted, and DLCManager
	/// adds this to its progress.
	/// </summary>
	public	int Remove()
	{
		if (removeFiles != null && removeFiles.Count > 0) {
			string	localDirPath = Calc.DownloadDir + Path.DirectorySeparatorChar;

			foreach (JsonParse removePath in removeFiles) {
				string	path = localDirPath + removePath.ToString();

				if (IsInsideDirectory(localDirPath, path) && File.Exists(path)) {
					File.Delete(path);
				}
			}
		}

		return removeFileCount;
	}
	#endregion
}
