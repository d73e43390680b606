using System.Collections.Generic;
using UnityEngine;
using JSON;
using HTTP;

/// <summary>
/// デッキ編成画面。クラス（授業デッキ）、お気に入り、ギルドバトルの3タブを持ち、
/// 表示中のタブひとつにサイドメニューのボタンイベントを渡す。
/// </summary>
public class DeckScene : SceneBase, UIReceiver
{
	/// <summary>
	/// タブ間で共有するデータとサイドメニューのボタン
	/// </summary>
	public class CommonData
	{
		// 所持カード（IDをキー）
		public Dictionary<string, MPlayerCard> _playerCardList;
		// 所持戦術（tactics_idをキー）
		public Dictionary<int, MPlayerTactics> _playerTacticsList;
		// キャラクター（charactor_idをキー）
		public Dictionary<int, PlayerCharactor> _playerCharactorList;
		// カード選択リストの行
		public List<DeckCardData> _playerCardDataList;
		// 戦術選択リストの行
		public List<DeckTacticsData> _playerTacticsDataList;
		// carddeck/detail の結果
		public JsonParse _playerDeckList;

		// カード選択、戦術選択の画面
		public GameObject _selectCardObject;
		public GameObject _selectTacticsObject;

		// サイドメニューのボタン
		public GameObject _sideOkBTObject;
		public GameObject _sideDecideBTObject;
		public GameObject _sideReleaseBTObject;
		public GameObject _sideDeckSelectBTObject;

		public void SetSideOKButtonActive(bool active)
		{
			SetButtonActive(_sideOkBTObject, "sideOkBtnMC", active);
		}

		public void SetSideDesideButtonActive(bool active)
		{
			SetButtonActive(_sideDecideBTObject, "sideDecideBtnMC", active);
		}

		public void SetSideReleaseButtonActive(bool active)
		{
			SetButtonActive(_sideReleaseBTObject, "sideReleaseBtnMC", active);
		}

		// ボタンの有効・無効（無効時は deactivate フレーム）
		private static void SetButtonActive(GameObject button, string mcName, bool active)
		{
			if (button == null) {
				return;
			}
			LWFParts parts = button.GetComponent<LWFParts>();
			if (parts == null) {
				return;
			}
			if (active) {
				parts.SetEnableButtonMC(mcName, true, 1);
			} else {
				parts.SetEnableButtonMC(mcName, false, "deactivate");
			}
		}
	}

	// タブ
	public DeckTabClass tabClass;
	public DeckTabFavorite tabFavorite;
	public DeckTabGvg tabGvg;

	// カード選択、戦術選択
	public DeckCardBase selectCard;
	public DeckTacticsBase selectTactics;

	// サイドメニューのボタン
	public LWFParts sideOkBT;
	public LWFParts sideDecideBT;
	public LWFParts sideReleaseBT;
	public LWFParts sideDeckSelectBT;

	// タブ切り替えボタン
	public LWFParts tabMenu;

	private CommonData m_data;

	// 表示中のタブ
	private MonoBehaviour m_currentTab = null;

	public void UIReceiverReset() {}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// 結果の順番：0 カード一覧、1 デッキ詳細、2 戦術一覧、3 キャラクター一覧
	/// </summary>
	public static RequestMessage GetSendAPI(object[] args)
	{
		BulkRequest bulk = RequestManager.API.bulk();
		bulk.AddGet("/api/card/list/", null);
		bulk.AddGet("/api/carddeck/detail/", null);
		bulk.AddGet("/api/tactics/list/", null);
		bulk.AddGet("/api/charactor/list", null);
		return bulk;
	}

	public override void Init()
	{
		base.Init();

		m_data = new CommonData();
		m_data._selectCardObject = selectCard.gameObject;
		m_data._selectTacticsObject = selectTactics.gameObject;
		m_data._sideOkBTObject = sideOkBT.gameObject;
		m_data._sideDecideBTObject = sideDecideBT.gameObject;
		m_data._sideReleaseBTObject = sideReleaseBT.gameObject;
		m_data._sideDeckSelectBTObject = sideDeckSelectBT.gameObject;

		returnButtonCallback = e_side_returnBT;
	}

	public override void startTo(object[] args)
	{
		resetRecivers(gameObject);
		SceneManager sm = Singleton<SceneManager>.instance;
		sm.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sm.enableBackground();

		LoadData();

		tabClass.Init(ref m_data);
		tabFavorite.Init(ref m_data);
		tabGvg.Init(ref m_data);

		m_currentTab = null;
		SwitchTab(tabClass);
		// sceneData は読み終えたので捨てる
		sceneData = null;
	}

	public override void backTo(object[] args)
	{
		base.backTo(args);
		startTo(args);
	}

	/// <summary>
	/// 変更を保存していなければ、破棄してよいか確認してから遷移する
	/// </summary>
	public override bool onSceneChange(System.Action continueFunc)
	{
		IDeckTabBase tab = m_currentTab as IDeckTabBase;
		if (tab == null || !tab.IsChange()) {
			return true;
		}
		GetText text = new GetText("ui_deck");
		Singleton<PopupManager>.instance.showPopup(text["MESSAGE_NOT_SAVED"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, string.Empty,
			(string name, PopupParts popup) => {
				tab.OkCallback(name, popup);
				Singleton<PopupManager>.instance.hidePopup();
				continueFunc();
			},
			(string name, PopupParts popup) => {
				tab.CancelCallback(name, popup);
				Singleton<PopupManager>.instance.hidePopup();
			});
		return false;
	}

	// sceneData からカード、戦術、キャラクター、デッキを作り直す
	private void LoadData()
	{
		m_data._playerCardList = new Dictionary<string, MPlayerCard>();
		m_data._playerCardDataList = new List<DeckCardData>();
		foreach (JsonParse json in sceneData["results"][0]["card_list"].ToArray()) {
			MPlayerCard card = new MPlayerCard(json);
			m_data._playerCardList[card.Data["id"].ToString()] = card;
			m_data._playerCardDataList.Add(new DeckCardData(card));
		}

		m_data._playerTacticsList = new Dictionary<int, MPlayerTactics>();
		m_data._playerTacticsDataList = new List<DeckTacticsData>();
		foreach (JsonParse json in sceneData["results"][2]["tactics_list"].ToArray()) {
			MPlayerTactics tactics = new MPlayerTactics(json);
			m_data._playerTacticsList[tactics.Data["tactics_id"].ToInt()] = tactics;
			m_data._playerTacticsDataList.Add(new DeckTacticsData(tactics));
		}

		m_data._playerCharactorList = new Dictionary<int, PlayerCharactor>();
		foreach (JsonParse json in sceneData["results"][3]["charactor_list"].ToArray()) {
			m_data._playerCharactorList[json["charactor_id"].ToInt()] = new PlayerCharactor(json);
		}

		m_data._playerDeckList = sceneData["results"][1];
		// デッキはカードと戦術の一覧から組み立てるので最後に設定する
		Singleton<MUserCore>.instance.CardDeck.SetData(m_data._playerDeckList, m_data._playerCardList, m_data._playerTacticsList);
	}

	/// <summary>
	/// タブを切り替える。選択画面は閉じ、サイドメニューは決定ボタンだけにする。
	/// </summary>
	private void SwitchTab(MonoBehaviour next)
	{
		if (m_currentTab != null) {
			(m_currentTab as IDeckTabBase).Hide();
		}
		m_currentTab = next;

		foreach (MonoBehaviour tab in new MonoBehaviour[] { tabClass, tabFavorite, tabGvg }) {
			tab.gameObject.SetActive(tab == next);
			if (tabMenu != null) {
				tabMenu.setMovieSelected(tab.GetType().Name + "MC", tab == next);
			}
		}

		m_data._selectCardObject.SetActive(false);
		m_data._selectTacticsObject.SetActive(false);
		m_data._sideOkBTObject.SetActive(true);
		m_data._sideDecideBTObject.SetActive(false);
		m_data._sideReleaseBTObject.SetActive(false);
		m_data._sideDeckSelectBTObject.SetActive(false);
		m_data.SetSideOKButtonActive(true);

		(m_currentTab as IDeckTabBase).Show();
	}

	/// <summary>
	/// 変更を保存していなければ、確認してから切り替える
	/// </summary>
	private void RequestSwitchTab(MonoBehaviour next)
	{
		if (next == m_currentTab) {
			return;
		}
		IDeckTabBase tab = m_currentTab as IDeckTabBase;
		if (!tab.IsChange()) {
			SwitchTab(next);
			return;
		}
		GetText text = new GetText("ui_deck");
		Singleton<PopupManager>.instance.showPopup(text["MESSAGE_NOT_SAVED"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT, string.Empty,
			(string name, PopupParts popup) => {
				tab.OkCallbackMyClass(name, popup);
				Singleton<PopupManager>.instance.hidePopup();
				SwitchTab(next);
			},
			(string name, PopupParts popup) => {
				tab.CancelCallbackMyClass(name, popup);
				Singleton<PopupManager>.instance.hidePopup();
			});
	}

	#region タブ切り替え
	private void e_tabClassBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		RequestSwitchTab(tabClass);
	}

	private void e_tabFavoriteBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		RequestSwitchTab(tabFavorite);
	}

	private void e_tabGvgBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();
		RequestSwitchTab(tabGvg);
	}
	#endregion

	#region 表示中のタブへ渡すイベント
	private IDeckTabBase CurrentTab
	{
		get { return m_currentTab as IDeckTabBase; }
	}

	private void e_okBT(UIEvent ev) { CurrentTab.e_okBT(ev); }
	private void e_sideOkBT(UIEvent ev) { CurrentTab.e_sideOkBT(ev); }
	private void e_SideReleaseBT(UIEvent ev) { CurrentTab.e_SideReleaseBT(ev); }
	private void e_SelectCardBT(UIEvent ev) { CurrentTab.e_SelectCardBT(ev); }
	private void e_selectTacticsBT(UIEvent ev) { CurrentTab.e_selectTacticsBT(ev); }
	private void e_inputClassNameBT(UIEvent ev) { CurrentTab.e_inputClassNameBT(ev); }
	private void e_deckSetBT(UIEvent ev) { CurrentTab.e_deckSetBT(ev); }

	/// <summary>
	/// 選択画面を開いているときは閉じ、そうでなければ前のシーンへ戻る
	/// </summary>
	private void e_side_returnBT(UIEvent ev)
	{
		if (m_data._selectCardObject.activeSelf || m_data._selectTacticsObject.activeSelf) {
			CurrentTab.e_side_returnBT(ev);
			return;
		}
		Singleton<SceneManager>.instance.backScene();
	}
	#endregion
}
