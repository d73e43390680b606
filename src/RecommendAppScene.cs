using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲームモードアイコンデータ
/// </summary>
public class RecommendAppData
{
	/// <summary>
	/// 遷移ID
	/// </summary>
	public string appStoreID;
	
	/// <summary>
	/// バナー画像パス
	/// </summary>
	public string bannerImagePath;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RecommendAppData(string storeID, string imagePath)
	{
		appStoreID = storeID;
		bannerImagePath = imagePath;
	}
}

/// <summary>
/// ゲームモード用アイテムリストクラス
/// </summary>
public class RecommendAppItemList : MonoBehaviour
{
	/// <summary>
	/// データ
	/// </summary>
	public RecommendAppData data;
	
	/// <summary>
	/// LWFパーツ
	/// </summary>
	private LWFParts lwfParts;
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// The LWFParts is fetched once in Awake. SetItem uses it, so rows must be awake before
		// they are filled.
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}
	
	/// <summary>
	/// アイテムセット
	/// </summary>
	public void SetItem(RecommendAppData item,int type)
	{
		// The data is always stored. Type 0 sets the banner texture and type 1 sets the community
		// texture. Any other type only stores the data.
		data = item;
		if (type == 0) {
			lwfParts.SetTexture("0_bannerImg", "LWF/recommendApp/" + item.bannerImagePath);
		} else if (type == 1) {
			lwfParts.SetTexture("0_communityImg", "LWF/recommendApp/" + item.bannerImagePath);
		}
	}
}

/// <summary>
/// レコメンドシーン
/// </summary>
public class RecommendAppScene : SceneBase,UIReceiver
{
	/// <summary>
	///スクロールオブジェクト
	/// </summary>
	public GameObject _scrollObject;
	/// <summary>
	/// This is the root of the community scroll. SwitchScroll shows it or _scrollObject, never
	/// both.
	/// </summary>
	public GameObject _scrollObjectCommunity;
	
	/// <summary>
	/// タブLWFパーツ
	/// </summary>
	public LWFParts TabsParts;
	
	/// <summary>
	/// gemeオブジェクトリストデータ
	/// </summary>
	private List<RecommendAppData> _recommendAppDataList;
	private List<RecommendAppData> recommendAppDataListCommunity;
	
	/// <summary>
	/// UIReceiverリセット
	/// </summary>
	public void UIReceiverReset ()
	{
		
	}
	
	/// <summary>
	/// delegateオブジェクト取得。
	/// </summary>
	/// <returns>delegate。</returns>
	public GameObject getDelegateUIReceiver ()
	{
		return null;
	}
	
	/// <summary>
	/// 初期化。
	/// </summary>
	public override void Init ()
	{
		// 基底クラス呼び出し
		base.Init ();
		// The first value is what e_appBT passes to Device.OpenStore. The second is an image name
		// under LWF/recommendApp/.
		_recommendAppDataList = new List<RecommendAppData>() 
		{
			new RecommendAppData("com.example.recommendapp1", "bannerImg"),
			new RecommendAppData("com.example.recommendapp2", "brave_banner_852_314")
		};
		recommendAppDataListCommunity = new List<RecommendAppData>()
		{
			new RecommendAppData("lobi://", "communityImg_lobi"),
			new RecommendAppData("http://gamegift.jp/web/share/0000", "communityImg_gameGift"),
			new RecommendAppData("https://www.facebook.com/examplegame", "communityImg_facebook"),
			new RecommendAppData("https://twitter.com/example_staff", "communityImg_twitter")
		};
	}
	
	/// <summary>
	/// シーンを開始します。
	/// </summary>
	/// <param name="args">引数</param>
	public override void startTo (object[] args)
	{
		// データ受信設定
		resetRecivers(gameObject);
		
		//背景表示設定
		SceneManager sm = Singleton<SceneManager>.instance;
		sm.setBackground ("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sm.enableBackground ();
		
		initScreen();
	}
	
	/// <summary>
	/// シーンバック
	/// </summary>
	/// <param name="args">シーン引数</param>
	public override void backTo (object[] args)
	{
		//背景表示設定
		SceneManager sm = Singleton<SceneManager>.instance;
		sm.setBackground ("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sm.enableBackground ();
		
		// Returning to the scene rebuilds both scrolls and goes back to the community tab.
		initScreen();
	}
	
	/// <summary>
	/// 各ボタンセット
	/// </summary>
	private void initScreen()
	{
		ScrollParts.setScroll<RecommendAppData>(_scrollObject, _recommendAppDataList, (item, parts) => 
		{
			var script = parts.gameObject.GetComponent<RecommendAppItemList>();
			if(script == null){
				return;
			}
			script.SetItem(item,0);
		});
		
		if(recommendAppDataListCommunity != null)
		{
			ScrollParts.setScroll<RecommendAppData>(_scrollObjectCommunity, recommendAppDataListCommunity, (item, parts) => 
			{
				var script = parts.gameObject.GetComponent<RecommendAppItemList>();
				if(script == null){
					return;
				}
				script.SetItem(item,1);
			});
		}
		// The community tab is selected every time the screen is built, whichever tab was open
		// before.
		SwitchScroll("community");
	}
	
	
	/// <summary>
	/// アプリボタン
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_appBT(UIEvent ev)
	{
		// Only a single tap or a long press acts. Every other event type is ignored.
		if(!ev.singleTapEventp()
		   && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		
		// The data comes from the RecommendAppItemList on the tapped row, which SetItem filled.
		RecommendAppData item = ev.parts.gameObject.GetComponent<RecommendAppItemList>().data;
		string str = item.appStoreID;
		Device.OpenStore(str);
	}
	/// <summary>
	/// コミュニティーボタン
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_communityBT(UIEvent ev)
	{
		if(!ev.singleTapEventp()
		   && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		
		RecommendAppData item = ev.parts.gameObject.GetComponent<RecommendAppItemList>().data;
		string str = item.appStoreID;
		// The special scheme is not opened as a URL. Instead, the install check decides between
		// launching the app and opening its web page.
		if(str == "lobi://" )
		{
			CheckLobiInstallation(Device.CheckInstalledPackage("com.kayac.nakamap"));
		} else {
			Application.OpenURL(str);
		}
	}
	
	/// <summary>
	/// コミュニティータブボタン
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_communityTabBT(UIEvent ev)
	{
		if(!ev.singleTapEventp()
		   && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		
		SwitchScroll("community");
		
	}
	
	/// <summary>
	/// おすすめアプリタブボタン
	/// </summary>
	/// <param name="ev">UIEvent.</param>
	private void e_recommendTabBT(UIEvent ev)
	{
		if(!ev.singleTapEventp()
		   && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		
		SwitchScroll("recommend");
		
	}
	
	/// <summary>
	/// スクロールの変更
	/// </summary>
	private void SwitchScroll(string str = "")
	{
		// Any string other than "community" or "recommend", including the default empty one,
		// leaves the tabs as they are.
		if(str == "community")
		{
			_scrollObjectCommunity.SetActive(true);
			_scrollObject.SetActive(false);
			TabsParts.setMovieSelected("communityTabBtnMC", true);
			TabsParts.setMovieSelected("recommendAppTabBtnMC", false);
		} 
		else if (str == "recommend")
		{
			_scrollObject.SetActive(true);
			_scrollObjectCommunity.SetActive(false);
			TabsParts.setMovieSelected("communityTabBtnMC", false);
			TabsParts.setMovieSelected("recommendAppTabBtnMC", true);
		}
	}
	
	/// <summary>
	/// Lobiのインストールチェック
	/// </summary>
	private void CheckLobiInstallation(bool installed)
	{
		// If the package is missing, the web page opens. If it is present,
		// Device.AndroidStartActivity is called.
		if (!installed) {
			// Lobiの公式ファンページへ飛ばす
			Application.OpenURL("https://lobi.co/sp/official/000000");
		} else {
			/// 起動
			Device.AndroidStartActivity();
		}
	}
}
