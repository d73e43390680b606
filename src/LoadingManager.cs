/*
 * Shows one loading overlay, built from a prefab, and tears it down once every counted
 * StartLoading has been matched by a RemoveLoading. The typed StartLoading picks an LWF animation
 * and background color, or for DOWNLOADING starts a coroutine that swaps comic textures about
 * every disp_time seconds, using CompleateLoad as the async load callback. The scene-name
 * StartLoading shows one fixed comic, chosen by the scene name's prefix. A non-null lock object,
 * once stored, blocks later starts and lets only a RemoveLoading with that same object through.
 * SetText, SetParcent and SetFrame reach the overlay only while a DOWNLOADING overlay exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ローディングの管理を行う
/// </summary>
public class LoadingManager : Singleton<LoadingManager>
{

	/// <summary>
	/// 切り替わる時間
	/// </summary>
	const float disp_time = 10.0f;

	/// <summary>
	/// ローディングのオブジェクト
	/// </summary>
	private GameObject loadingObject;

	/// <summary>
	/// ローディングのオブジェクトにアタッチしたスクリプト
	/// </summary>
	private LoadingObject loadingObjectScript;

	/// <summary>
	/// C#の乱数
	/// </summary>
	private System.Random rand = new System.Random();

	/// <summary>
	/// ローディングの構成ファイル
	/// </summary>
	private static string[] loadingDir = new string[] { "Loading", "Loading", "Loading" ,"Loading"};

	/// <summary>
	/// ローディングの構成ファイル
	/// </summary>
	private static string[] loading_Lwf_name = new string[] { "loading", "loading", "download", "download" };
	
	/// <summary>
	/// 現在表示しているローディングの種類
	/// </summary>
	private LOADING_TYPE nowType;

	/// <summary>
	/// Set by a StartLoading call. While it is non-null, every StartLoading returns at once, and
	/// RemoveLoading ignores calls that pass a different object. A start that passes null leaves it
	/// null, so that start takes no lock.
	/// </summary>
	private object lockObj;

	/// <summary>
	/// スタックしている回数
	/// </summary>
	private int ref_counter;

	/// <summary>
	/// Inits this instance.
	/// </summary>
	public override void init()
	{
		// Only the nesting count is reset here; the overlay, the lock and the coroutine flags keep
		// their values.
		ref_counter = 0;

	}

	/// <summary>
	/// Starts the loading.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="color">color</param>
	public void StartLoading(LOADING_TYPE type, Color color, object lockObj)
	{
		// A negative type is rejected before it can index loadingDir and loading_Lwf_name.
		if ((int)type < 0)
		{
			return;
		}

		// While a lock is held, the call returns before ref_counter changes, so it must not be
		// matched by a RemoveLoading.
		if( this.lockObj != null ) {
			return;
		}
		
		this.lockObj = lockObj;
		
		//スタックしている回数を記録
		ref_counter++;

		//ローディングが出ていれば
		if (loadingObject != null)
		{
			// An overlay already on screen is reused: the count still rises, but the type, color
			// and animation stay those of the first call.
			return;
		}

		//ローディングの種類を求める
		nowType = type;

		// Both StartLoading overloads instantiate this same prefab; the type only chooses the LWF
		// files and the starting frame.
		loadingObject = Instantiate(Resources.Load("Prefabs/DownloadingPrefab")) as GameObject;
		loadingObjectScript = loadingObject.GetComponent<LoadingObject>();

		// The type indexes both four-entry arrays, so its value must lie from 0 to 3.
		loadingObjectScript.CreateLWF(loadingDir[(int)type], loading_Lwf_name[(int)type]);
		if (type == LOADING_TYPE.LOADING)
        {
			//アニメーションを設定する
			loadingObjectScript.SetFrame("connecting");

			LoadingBackGround back = loadingObject.GetComponentInChildren<LoadingBackGround>();
			back.SetBackground(color);
		}
        else if (type == LOADING_TYPE.LOADING_LARGE)
        {
			//アニメーションを設定する
			loadingObjectScript.SetFrame("loading");

			LoadingBackGround back = loadingObject.GetComponentInChildren<LoadingBackGround>();
			back.SetBackground(color);
		}
        else if (type == LOADING_TYPE.DOWNLOADING)
        {
			//アニメーションを設定する
			loadingObjectScript.SetFrame("download");
			// The downloading overlay is offset and pushed far back in z; its background is then
			// placed separately in world space.
			loadingObject.transform.localPosition = new Vector3(359,-325, -4900);

			LoadingBackGround back = loadingObject.GetComponentInChildren<LoadingBackGround>();

			//4コマ漫画の背景-----------------------------
			//背景を設定する
			disp_count = 1;
			// The first panel (index 0) is loaded straight from Resources, and disp_count starts
			// at 1. The coroutine therefore loads index 1 at once and swaps it in about disp_time
			// seconds later.
			back.SetBackground(Resources.Load("Images/FourPanelComic/"+FourPanelCommicName[0]) as Texture2D);

			//オブジェクトの位置を最背面にもっていく
			back.gameObject.transform.position = new Vector3(0, 0, -4900);

			//回転開始
			is_running = true;
			// The coroutine is started by its string name, so that RemoveLoading can stop it with
			// the same name.
			StartCoroutine("DownladingBackgroundChange");
			//---------------------------------------------
		}
	}

    /// <summary>
    /// 4コマの名前
    /// </summary>
    private string[] FourPanelCommicName = new string[] {
        "sekigae-1","gakkyuiin-1", "gakkyuhoushin-1", 
        "jugyo-1", "jugyo-2", "story-1", "tokubetsujugyo-1", "taikosen-1","seishunishi-1",
        "rareseal-1","tokkuntenko-1","kakusei-1","kinkyu-1","otoshimono-1","seitomeibo-1",
        "shinmitsudoseiseki-1","gakuen-1"
    };

    /// <summary>
    /// シーン名に対応した背景データ
    /// </summary>
    private class LoadingBackgroundData
    {
        /// <summary>
        /// 対象ファイルリスト
        /// </summary>
        private List<string> file_list;

        /// <summary>
        /// 現在表示中のファイルのインデックス
        /// </summary>
        private int now_index;

        /// <summary>
        /// The files list must hold at least one name, because filename takes the index modulo its
        /// count.
        /// </summary>
        public LoadingBackgroundData(List<string> files)
        {
            now_index = 0;
            this.file_list = files;
        }

        /// <summary>
        /// Returns the current name and advances the index cyclically, so repeated loads of a scene
        /// rotate through its list; with four files the indices returned run 0, 1, 2, 3, 0.
        /// </summary>
        public string filename()
        {
            int ret = now_index;

            //次のインデックスを設定
            now_index = (now_index + 1) % file_list.Count;

            return file_list[ret];
        }
    }

    /// <summary>
    /// シーン名に対する背景テーブル
    /// </summary>
    private Dictionary<string, LoadingBackgroundData> sceneChangeBackgroung = new Dictionary<string, LoadingBackgroundData>(){
        {"deck",       new LoadingBackgroundData(new List<string>(){
                                                                        "sekigae-1", "gakkyuiin-1","gakkyuhoushin-1",
                                                                        "kinkyu-1"
                                                                    })},
        {"quest",      new LoadingBackgroundData(new List<string>(){
                                                                        "jugyo-1", "jugyo-2","tokubetsujugyo-1"
                                                                    })},
        {"story",      new LoadingBackgroundData(new List<string>(){"story-1"})},
        {"pvp",        new LoadingBackgroundData(new List<string>(){"taikosen-1"})},
        {"shop",       new LoadingBackgroundData(new List<string>(){"seishunishi-1","rareseal-1"})},
        {"gacha",      new LoadingBackgroundData(new List<string>(){"seishunishi-1"})},
        {"raid",       new LoadingBackgroundData(new List<string>(){"kinkyu-1"})},
        {"treasure",   new LoadingBackgroundData(new List<string>(){"otoshimono-1"})},
        {"guild",      new LoadingBackgroundData(new List<string>(){"gakuen-1"})},
        {"freeGuild",  new LoadingBackgroundData(new List<string>(){"gakuen-1"})},
        {"otherGuild", new LoadingBackgroundData(new List<string>(){"gakuen-1"})},
        {"combine",    new LoadingBackgroundData(new List<string>(){"tokkuntenko-1","kakusei-1"})},
        {"blog",       new LoadingBackgroundData(new List<string>(){"shinmitsudoseiseki-1"})},
    };

	/// <summary>
	/// ローディングを開始する
	/// </summary>
	/// <param name="scene_name">シーン名</param>
	public void StartLoading(string scene_name, object lockObj)
	{
		// This is the same lock rule as in the typed overload: while a lock is held, nothing is
		// counted or shown.
		if( this.lockObj != null ) {
			return;
		}
		
		this.lockObj = lockObj;
		
		//スタックしている回数を記録
		ref_counter++;
		
		//ローディングが出ていれば
		if (loadingObject)
		{
			// An existing overlay keeps its current background; the scene name is not used.
			return;
		}
		
		//ローディングの種類を求める
		nowType = LOADING_TYPE.LOADING_FOURPANEL;
		
		loadingObject = Instantiate(Resources.Load("Prefabs/DownloadingPrefab")) as GameObject;
		loadingObjectScript = loadingObject.GetComponent<LoadingObject>();
		
		// LOADING_FOURPANEL indexes the same four-entry arrays, so its value must also lie from 0
		// to 3.
		loadingObjectScript.CreateLWF(loadingDir[(int)nowType], loading_Lwf_name[(int)nowType]);
		loadingObjectScript.SetFrame("loading");
		loadingObject.transform.localPosition = new Vector3(359,-325, -4900);
		LoadingBackGround back = loadingObject.GetComponentInChildren<LoadingBackGround>();
		
		//4コマ漫画の背景-----------------------------
		//背景を設定する
		string file_name = string.Empty;
		// No coroutine is started on this path, so the chosen comic stays fixed until the overlay
		// is removed.
		disp_count = 1;
		// Keys are tried in dictionary enumeration order and the first prefix match wins; for
		// example, "guildTop" matches "guild", while "freeGuildTop" matches only "freeGuild".
		foreach( string prefix_name in sceneChangeBackgroung.Keys ) {
			if( scene_name.StartsWith(prefix_name) == true ) {
				file_name = sceneChangeBackgroung[prefix_name].filename();
				break;
			}
		}
		// When no prefix matches, a random comic is picked from the full list; the upper bound of
		// Next is exclusive, so the index runs from 0 to 16.
		if( string.IsNullOrEmpty(file_name) == true ) {
			//ランダムでファイルを選ぶ
			int ran = rand.Next(0, FourPanelCommicName.Length);
			file_name = FourPanelCommicName[ran];
		}
		back.SetBackground(GlobalObject.Disk.LoadTexture("Images/FourPanelComic/"+file_name));

		//オブジェクトの位置を最背面にもっていく
		back.gameObject.transform.position = new Vector3(0,0, -4900);
		//---------------------------------------------
	}

	/// <summary>
	/// ローディングを開始する
	/// </summary>
	/// <param name="type">表示するType</param>
	public void StartLoading(LOADING_TYPE type, object lockObj = null)
	{
		// The default background is black at half opacity.
		StartLoading(type, new Color(0f,0f,0f,0.5f), lockObj);
	}

	/// <summary>
	/// ローディングを終了する
	/// </summary>
	public void RemoveLoading(object lockObj = null)
	{
		// A call with a different object, or with none, is ignored while a lock is held. The
		// matching call releases the lock before the overlay checks below.
		if( this.lockObj != null ) {
			if( this.lockObj != lockObj ) {
				return;
			}
			this.lockObj = null;
		}

		//ローディングが出ていなければ
		if (loadingObject == null || loadingObjectScript == null)
		{
			return;
		}

		//スタックしている回数を記録
		ref_counter--;
		// The overlay goes away only when the count falls to zero or below; the count is then
		// reset to 0.
		if (ref_counter <= 0)
		{
			// Comic overlays are destroyed at once, after their swapping is stopped. Other types
			// fade out over 0.5 s. Both fields are cleared right away, so a new start can create a
			// fresh overlay while the old one is still fading.
			if (nowType == LOADING_TYPE.DOWNLOADING || nowType == LOADING_TYPE.LOADING_FOURPANEL)
			{
				// Cleared so that a texture arriving later in CompleateLoad is unloaded instead of
				// being kept.
				is_running = false;
				StopCoroutine("DownladingBackgroundChange");

				Destroy(loadingObject);
			}
			else
			{
				loadingObjectScript.RemoveSelf(0.5f);
			}

			loadingObject = null;
			loadingObjectScript = null;

			ref_counter = 0;
		}
	}
	/// <summary>
	/// This setter and the two below it silently do nothing unless the current overlay is
	/// DOWNLOADING.
	/// </summary>
	public void SetText(string name, string text)
	{
		if (loadingObject != null && loadingObjectScript != null)
		{
			if (nowType == LOADING_TYPE.DOWNLOADING)
			{
				loadingObjectScript.SetText(name,text);
			}
		}
	}
	public void SetParcent(int parcent)
	{
		if (loadingObject != null && loadingObjectScript != null)
		{
			if (nowType == LOADING_TYPE.DOWNLOADING)
			{
				loadingObjectScript.SetParcent(parcent);
			}
		}
	}
	public void SetFrame(string frame)
	{
		if (loadingObject != null && loadingObjectScript != null)
		{
			if (nowType == LOADING_TYPE.DOWNLOADING)
			{
				loadingObjectScript.SetFrame(frame);
			}
		}
	}

    private Texture2D texture = null;
    /// <summary>
    /// This is the callback for LoadTextureAsync. It hands the texture to the coroutine through the
    /// texture field and clears is_loading to end the coroutine's wait loop.
    /// </summary>
    private void CompleateLoad(Texture2D tex)
    {
        texture = tex;
        is_loading = false;

        //もし回転は終了していればアンロードする
        if (!is_running)
        {
            GlobalObject.Disk.UnloadTexture(texture);
            texture = null;
        }

        tex = null;
    }

    /// <summary>
    /// 表示中のバックグラウンドの番号
    /// </summary>
    private int disp_count;
	/// <summary>
	/// バックグラウンドの変更
	/// </summary>
	/// <returns>The background change.</returns>
	IEnumerator DownladingBackgroundChange()
	{
		//分割テクスチャの切替--------------------------------

		LoadingBackGround back = loadingObject.GetComponentInChildren<LoadingBackGround>();
		while (true)
		{
			is_loading = true;
            // loading_time measures how long this load takes, so the wait below can subtract it.
            loading_time = 0;

            GlobalObject.Disk.LoadTextureAsync(CompleateLoad, "Images/FourPanelComic/" + FourPanelCommicName[disp_count]);
            
            while (is_loading)
            {
                yield return null;
                loading_time += Time.deltaTime;
            }
		
            // Load time counts toward the display period. If a load takes 3 s, the wait is 7 s, so
            // each panel shows about 10 s; a load longer than 10 s swaps with no extra wait.
            if (loading_time < disp_time)
            {
                yield return new WaitForSeconds(disp_time - loading_time);
            }

            // The index wraps around; with 17 names, index 16 is followed by index 0.
            disp_count = (disp_count + 1) % FourPanelCommicName.Length;
			
            back.ChangeTexture(texture);
            texture = null;

            // Clearing the disk cache and unloading unreferenced assets lets the replaced panel's
            // texture be freed.
            GlobalObject.Disk.TextureCacheClear();
            Resources.UnloadUnusedAssets();

            yield return null;
		}
	}

    /// <summary>
    /// Starts as true, so isLoading reports true before any coroutine load has finished.
    /// </summary>
    bool is_loading = true;
    float loading_time = 0.0f;
    bool is_running = false;
	/// <summary>
	/// Reports the state of the coroutine's texture load, not whether an overlay is on screen.
	/// </summary>
	public bool isLoading()
	{
		return is_loading;
	}
}
