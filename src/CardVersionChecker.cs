/*
 * Checks downloaded card images against the server's checksum list for the "card" package. Prepare
 * asks for a diff from the stored package version, or for the latest list when no version is
 * stored or the diff request fails. getList then records the update list, file counts and sizes,
 * and clears isRunning. startCheckCard runs a coroutine on the DLCManager instance that hashes
 * each listed local file, deletes any whose MD5 differs, and then stores the new version in the
 * config. DLCManager polls isRunning, fileCount and downloadCounter between these steps.
 */
using	System;
using	System.IO;
using	System.Collections;
using	System.Collections.Generic;
using	System.Security.Cryptography;

using	UnityEngine;




using JSON;
using HTTP;

public class CardVersionChecker
{
	private const	string	package_name	= "card";


	private	string[]			cardDirPath	= new string[]{"Images/Card", "Images/CardIcon", "Images/CardNF"};

	private	List<string>	fileList;

	private	JsonParse		updateFiles;
	private	JsonParse		removeFiles;
	private	string			version;


	/// <summary>
	/// DLCManager reads this as progress. It counts every listed entry checked, whether or not a
	/// local file existed for it.
	/// </summary>
	public			int		downloadCounter;
	public			int		removeCounter;


	public				bool			isRunning		{ get; private set; }
	public				int				downloadSize	{ get; private set; }
	public				int				removeSize		{ get; private set; }
	public				int				fileCount		{ get { return downloadFileCount + removeFileCount; } }
	public				int				downloadFileCount { get; private set; }
	public				int				removeFileCount { get; private set; }


	#region getFile

	private	string		GetLocalPath(string path)
	{
		return (Calc.DownloadDir + Path.DirectorySeparatorChar + path);
	}

	public void Prepare()
	{
		isRunning = true;

		if (GlobalObject.Config.packageList.ContainsKey(package_name) &&
			!string.IsNullOrEmpty(GlobalObject.Config.packageList[package_name])) {

			getDiffList(GlobalObject.Config.packageList[package_name]);
		}
		else {
			getLatestList();
		}
	}

	private	void		getDiffList(string version)
	{
		var request = RequestManager.API.get(string.Format("/data/resource/diff/{0}/{1}/{2}",
															Environ.DeviceLanguageLocale, 
															package_name,
															version));
		
		request.SetLoading(LOADING_TYPE.NONE);
		request.Send(getList, (response) => { getLatestList(); });
	}

	private	void		getLatestList()
	{
		var request = RequestManager.API.get(string.Format("/data/resource/latest/{0}/{1}",
															Environ.DeviceLanguageLocale, 
															package_name));
		
		request.SetLoading(LOADING_TYPE.NONE);
		// Only a non-null failure response clears isRunning; with null it stays true, and pollers
		// keep waiting.
		request.Send(getList, (response) => { if (response != null) { isRunning = false; } });
	}

	private void	getList(ResponseMessage response)
	{
		// Takes a snapshot of every file under the three card directories, recursively, so the
		// check can skip listed entries that have no local copy.
		fileList = new List<string>();

		bool		isDirExists = false;

		foreach (var path in cardDirPath) {
			string	localPath = GetLocalPath(path);
			if (Directory.Exists(localPath)) {
				isDirExists = true;

				string[]	files = Directory.GetFiles(localPath, "*", SearchOption.AllDirectories);
			
				fileList.AddRange(files);
			}
		}

		// When none of the directories exist there is nothing to verify, so state is reset and the
		// latest version is stored at once. startCheckCard then returns early because the update
		// list is null.
		if (!isDirExists) {
			isRunning		= false;
			updateFiles		= null;
			removeFiles		= null;
			downloadCounter	= 0;
			removeCounter	= 0;

			if (fileList != null) {
				fileList	= null;
			}

			GlobalObject.Config.packageList[package_name] = response.data["latest_version"].ToString();

			return;
		}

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

	#region check
	public	void	startCheckCard()
	{
		// Does nothing while the list request is pending or when there is no update list to check
		// against.
		if (isRunning || updateFiles == null) {
			return;
		}

		isRunning = true;
		downloadCounter = 0;

		Singleton<DLCManager>.instance.StartCoroutine(_StartCheckCard());
	}

	/// <summary>
	/// Builds a lowercase hex digest with two digits per byte, so 0x0A becomes "0a".
	/// </summary>
	public	string	Md5Sum(byte[] bytes)
	{
		var hashAlgo = new MD5CryptoServiceProvider();
		
		byte[] checkSum	= hashAlgo.ComputeHash(bytes);
		string strRet	= string.Empty;
		
		for (int i = 0; i < checkSum.Length; ++i)
			strRet += Convert.ToString(checkSum[i], 16).PadLeft(2, '0');
		
		return strRet.PadLeft(32, '0');
	}

	private	IEnumerator	_StartCheckCard()
	{
		if (updateFiles != null && updateFiles.Count > 0) {
			foreach (var kv in updateFiles.Items) {
				string	path = GetLocalPath(kv.Key);

				// This is an exact string match against the paths Directory.GetFiles returned;
				// listed entries with no local file are only counted.
				if (fileList.Contains(path)) {
					byte[]	result;
					
					using (FileStream	fs = new FileStream(path, FileMode.Open)) {
						BinaryReader	bin	= new BinaryReader(fs);
						result		= bin.ReadBytes((int)bin.BaseStream.Length);
						bin.Close();
						bin			= null;
					}
					
					string	checksum	= Md5Sum(result);
					
					// A file whose checksum does not match is deleted here, not replaced.
					if (checksum != kv.Value.ToString()) {
						File.Delete(path);
					}
				}

				// Stops once the count reaches downloadFileCount, and yields a frame after every
				// 10th entry. With 25 entries it yields after the 10th and 20th and breaks at the
				// 25th.
				if (++downloadCounter >= downloadFileCount) {
					break;
				}

				if (downloadCounter % 10 == 0) {				
					yield return null;
				}
			}
		}
		isRunning = false;

		GlobalObject.Config.packageList[package_name] = version;

		updateFiles = null;
		removeFiles = null;

		if (fileList != null) {
			fileList.Clear();
			fileList = null;
		}
	}
	#endregion

}
