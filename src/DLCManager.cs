/*
 * Runs a full content update as a chain of coroutines on the singleton: Prepare, Download, Unzip,
 * Remove. Package names are queued with setPackage or Update. Prepare creates a PackageDownloader
 * for each name absent from the config and a DLCDownloader for each present one, and the "starter"
 * package also brings in MasterData and the CardVersionChecker. Each stage polls those sources'
 * isRunning flags and counters every 0.16 s, drives the loading percentage from totalFiles, and
 * moves on once none is running. The success callback receives false when nothing needed fetching
 * and true after a full run.
 */
using System;
using	System.Collections;
using	System.Collections.Generic;

using	UnityEngine;


using	JSON;
using	HTTP;

using	System.Security.Cryptography;




public class DLCManager : Singleton<DLCManager> {
	private	bool			_isRunning;
	private	bool			_isDone;

	private	Action<bool>	_successCallback;
	private	Action			_failCallback;

	private	List<string>			packageList			= new List<string>();
	private	List<PackageDownloader>	packageDownloadList	= new List<PackageDownloader>();
	private	List<DLCDownloader>		dlcDownloadList		= new List<DLCDownloader>();
	private	CardVersionChecker		cardVersionChecker	= new CardVersionChecker();
	private	Color					backColor			= new Color(0f, 0f, 0f, 0.5f);


	/// <summary>
	/// Progress counts shared across stages. totalFiles is the denominator of the percentage, and
	/// Unzip replaces it with the unzip total.
	/// </summary>
	public					int				completedCount;
	public					int				totalFiles;
	public					int				totalSize;
	public					float			elapsedTime;

	#region unity
	private static bool isInit = false;
	/// <summary>
	/// Resets the queues, flags, callbacks and counters on the singleton; the card checker instance
	/// is kept.
	/// </summary>
	public	static	void	Init()
	{
		Singleton<DLCManager>.instance.packageList			= new List<string>();
		Singleton<DLCManager>.instance.packageDownloadList	= new List<PackageDownloader>();
		Singleton<DLCManager>.instance.dlcDownloadList		= new List<DLCDownloader>();
		Singleton<DLCManager>.instance._isDone				= false;
		Singleton<DLCManager>.instance._isRunning			= false;
		Singleton<DLCManager>.instance._successCallback		= null;
		Singleton<DLCManager>.instance._failCallback		= null;

		Singleton<DLCManager>.instance.completedCount		= 0;
		Singleton<DLCManager>.instance.totalFiles			= 0;
		Singleton<DLCManager>.instance.totalSize			= 0;
		Singleton<DLCManager>.instance.backColor 			= new Color(0f, 0f, 0f, 0.5f);
	}

	public	static	bool	isDone()
	{
		return Singleton<DLCManager>.instance._isDone;
	}

	public static bool isRunning()
	{
		return Singleton<DLCManager>.instance._isRunning;
	}

	private	void	showLoading()
	{
		Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.DOWNLOADING, this);
		Singleton<LoadingManager>.instance.SetParcent(0);

		// Keeps the device awake while files download; removeLoading restores the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	private	void	updateLoading(int count)
	{
		// Integer percentage: 7 of 9 files gives 700 / 9 = 77. totalFiles must not be zero here,
		// and Download only starts when it is above zero.
		int		parcent = count * 100 / totalFiles;
	
		Singleton<LoadingManager>.instance.SetParcent(parcent);
	}

	private	void	removeLoading()
	{
		Singleton<LoadingManager>.instance.RemoveLoading(this);

		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	/// <summary>
	/// Ignored during a run, so the queue stays fixed while Prepare walks it, and ignored for names
	/// already queued.
	/// </summary>
	public static void setPackage(string name)
	{
		if (Singleton<DLCManager>.instance._isRunning || 
			Singleton<DLCManager>.instance.packageList.Contains(name)) {
			return;
		}

		Singleton<DLCManager>.instance.packageList.Add(name);
	}

	/// <summary>
	/// Queues every package known to the config, then starts a run.
	/// </summary>
	public	static	void	Update(Action<bool> successCallback = null, Action failCallback = null)
	{
		foreach (var name in GlobalObject.Config.packageList.Keys) {
			setPackage(name);
		}

		Start(successCallback, failCallback);
	}

	public	static	void	Start(Action<bool> successCallback = null, Action failCallback = null)
	{
		// A second call while running is ignored, and the first run's callbacks are kept.
		if (Singleton<DLCManager>.instance._isRunning) {
			return ;
		}

		Singleton<DLCManager>.instance._successCallback	= successCallback;
		Singleton<DLCManager>.instance._failCallback	= failCallback;

		Singleton<DLCManager>.instance._isRunning	= true;
		Singleton<DLCManager>.instance._isDone		= false;

		// Started by name so that StopCoroutine("Prepare") can address it.
		Singleton<DLCManager>.instance.StartCoroutine("Prepare");
		isInit = true;
	}

	private	IEnumerator		Prepare()
	{
		Singleton<LoadingManager>.instance.StartLoading(LOADING_TYPE.LOADING_LARGE, backColor, this);

		foreach (string name in Singleton<DLCManager>.instance.packageList) {
			// The card package is handled by cardVersionChecker, not by a downloader.
			if (name == "card") {
				continue;
			}

			// A stored version means an incremental DLCDownloader; otherwise the whole package
			// goes through PackageDownloader.
			if (GlobalObject.Config.packageList.ContainsKey(name)) {
				dlcDownloadList.Add(new DLCDownloader(name));
			}
			else {
				packageDownloadList.Add(new PackageDownloader(name));
			}
		}

		if (Singleton<DLCManager>.instance.packageList.Contains("starter")) {
			Singleton<MasterData>.instance.Prepare();
			cardVersionChecker.Prepare();
		}

		yield return new WaitForSeconds(1.0f);

		// Totals are summed again on each pass and kept only when every source has finished
		// fetching its list. MasterData and the card checker add file counts but no size. For
		// example, DLC lists of 3 and 2 files plus 4 master tables give totalFiles 9.
		while (true) {
			bool	isBreak		= true;
			int		fileCount	= 0;
			int		fileSize	= 0;

			foreach (PackageDownloader downloader in packageDownloadList) {
				if (downloader.isRunning) {
					isBreak		= false;
				}
				else {
					fileCount	+= downloader.fileCount;
					fileSize	+= downloader.downloadSize;
				}
			}

			foreach (DLCDownloader downloader in dlcDownloadList) {
				if (downloader.isRunning) {
					isBreak		= false;
				}
				else {
					fileCount	+= downloader.fileCount;
					fileSize	+= downloader.downloadSize;
				}
			}

			if (Singleton<DLCManager>.instance.packageList.Contains("starter")) {
				if (Singleton<MasterData>.instance.isRunning) {
					isBreak		= false;
				}
				else {
					fileCount	+= Singleton<MasterData>.instance.fileCount;
				}

				if (cardVersionChecker.isRunning) {
					isBreak		= false;
				}
				else {
					fileCount	+= cardVersionChecker.fileCount;
				}
			}

			if (isBreak) {
				totalFiles = fileCount;
				totalSize = fileSize;
				break;
			}

			yield return new WaitForSeconds(0.16f);
		}

		Singleton<LoadingManager>.instance.RemoveLoading(this);


		// With nothing to fetch, the run ends here with success(false) and no download screen.
		if (totalFiles > 0) {
			StartCoroutine("Download");
		}
		else {
			_isDone	= true;
			_isRunning = false;
			if (_successCallback != null) {
				_successCallback(false);
			}
		}

		StopCoroutine("Prepare");
	}

	private	IEnumerator	Download()
	{
		Singleton<DLCManager>.instance.showLoading();

		foreach (PackageDownloader downloader in packageDownloadList) {
			downloader.StartDownload();
		}

		foreach (DLCDownloader downloader in dlcDownloadList) {
			downloader.StartDownload();
		}

		if (Singleton<DLCManager>.instance.packageList.Contains("starter")) {
			Singleton<MasterData>.instance.StartDownload();
			cardVersionChecker.startCheckCard();
		}

		yield return new WaitForSeconds(0.16f);

		// Progress is the sum of every source's downloadCounter; the run moves on once none is
		// running.
		while (true) {
			bool	isBreak	= true;
			int		progressCount = 0;

			foreach (PackageDownloader downloader in packageDownloadList) {
				progressCount += downloader.downloadCounter;
				
				if (downloader.isRunning) {
					isBreak = false;
				}
			}

			foreach (DLCDownloader downloader in dlcDownloadList) {
				progressCount += downloader.downloadCounter;
				
				if (downloader.isRunning) {
					isBreak = false;
				}
			}

			if (Singleton<DLCManager>.instance.packageList.Contains("starter")) {
				progressCount += Singleton<MasterData>.instance.downloadCounter;

				if (Singleton<MasterData>.instance.isRunning) {
					isBreak = false;
				}

				progressCount += cardVersionChecker.downloadCounter;

				if (cardVersionChecker.isRunning) {
					isBreak = false;
				}
			}

			updateLoading(progressCount);

			if (isBreak) {
				// Waits one second after the last pass, then records the final count, which Remove
				// adds to.
				yield return new WaitForSeconds(1f);
				completedCount = progressCount;
				break;
			}

			yield return new WaitForSeconds(0.16f);
		}

		StartCoroutine("Unzip");
	}

	private	IEnumerator	Unzip()
	{
		// Only packages from PackageDownloader are unzipped; DLCDownloader saves files as they
		// were downloaded.
		if (packageDownloadList.Count > 0) {
			Singleton<LoadingManager>.instance.SetParcent(0);
			Singleton<LoadingManager>.instance.SetFrame("unzip");
			
			foreach (PackageDownloader package in packageDownloadList) {
				package.unzip();
			}

			yield return null;

			// Waits until every package reports a non-zero unzipTotalCount, then uses their sum as
			// the new totalFiles so the bar restarts for decompression.
			while (true) {
				int count = 0;
				totalFiles = 0;
				foreach (PackageDownloader package in packageDownloadList) {
					if (package.unzipTotalCount == 0) {
						continue;
					}
					totalFiles += package.unzipTotalCount;

					count++;
				}
				if (count == packageDownloadList.Count) {
					break;
				}
				yield return new WaitForSeconds(0.16f);
			}

			// Polls until no package is running, showing unzipDecomplessCount as progress.
			while (true) {
				int	progressCount = 0;
				bool	isRunning = false;
				foreach (PackageDownloader package in packageDownloadList) {
					progressCount += package.unzipDecomplessCount;
					isRunning |= package.isRunning;
				}
				updateLoading(progressCount);

				if (isRunning == false) {
					break;
				}

				yield return new WaitForSeconds(0.16f);
			}
		}

		yield return new WaitForSeconds(1f);

		StartCoroutine("Remove");
	}

	/// <summary>
	/// Lets each DLCDownloader delete its removed files, one downloader per frame, adding its
	/// removal count to the progress.
	/// </summary>
	private	IEnumerator	Remove()
	{
		foreach (DLCDownloader downloader in dlcDownloadList) {
			completedCount	+= downloader.Remove();
			
			updateLoading(completedCount);

			yield return null;
		}

		// Saving the config persists the versions that the downloaders and checkers stored during
		// the run.
		GlobalObject.Config.Save();

		_isDone		= true;
		_isRunning	= false;
		removeLoading();
		if (_successCallback != null) {
			_successCallback(true);
		}

		// The queue is emptied so the next run starts from fresh setPackage or Update calls.
		Singleton<DLCManager>.instance.packageList.Clear ();
	}
	#endregion

	#region system
	/// <summary>
	/// Sets the backdrop color for Prepare's loading overlay; Init resets it to half-transparent
	/// black.
	/// </summary>
	public static void LoadingColor(Color color)
	{
		Singleton<DLCManager>.instance.backColor = color;
	}
	#endregion
}
