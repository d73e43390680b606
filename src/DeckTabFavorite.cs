/*
 * Shows the user deck's three favorite members in center, left and right slots, lets the user swap
 * them through a choice popup, and sends the result to the server. Init or Show loads a
 * slot-to-character-id map from the deck and renders each slot. The change buttons open the choice
 * popup and remember the target slot. e_setBT writes the picked character into that slot, swapping
 * with any other slot that already held it, and raises the change flag. e_okBT sends the map only
 * when that flag is set, and the success callback copies the new members back into the deck.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckTabFavorite : MonoBehaviour, UIReceiver, IDeckTabBase
{
	/// <summary>
	/// One display per slot; SetFavoriteMember updates the display for the given slot, while all
	/// slot text goes into _favoriteParts.
	/// </summary>
	public CharactorParts _leftCharactorParts;
	public CharactorParts _centerCharactorParts;
	public CharactorParts _rightCharactorParts;
	public LWFParts _favoriteParts;

	// デッキ画面の共通データ
	private DeckScene.CommonData _data;

	// 表示しているデッキ
	private MUserDeck _userDeck;

	// 現在のFavoriteのデータ
	private Dictionary<int, int> _currentFavoriteData;

	// 現在のFavoriteのタイプ
	private eFavoriteType _currentFavoriteType;

	// 変更フラグ
	private bool _isChange;

	//-------------------------------------------------------------------------
	// public メソッド
	//-------------------------------------------------------------------------

	/*
	 * 初期化処理
	 */
	public void Init(ref DeckScene.CommonData data)
	{
		_data = data;
		_userDeck = Singleton<MUserCore>.instance.CardDeck;
		// The map is created only here and only cleared later, so Init must run before Show or any
		// callback that reads it.
		_currentFavoriteData = new Dictionary<int, int>();
		_isChange = false;

		SetFavoriteMember();
	}

	/*
	 * 表示設定
	 */
	public void Show() 
	{
		// Re-reading the deck and rebuilding the map drops slot edits not yet sent, so the tab
		// shows what the deck currently holds.
		_userDeck = Singleton<MUserCore>.instance.CardDeck;
		SetFavoriteMember();

		_data.SetSideOKButtonActive(true);
		_data.SetSideDesideButtonActive(false);
		_data.SetSideReleaseButtonActive(false);

		Singleton<SceneManager>.instance.getGlobalMenuParts().SetSceneBackReturn(false, true);
	}

	public void Hide() {}

	/*
	 * 変更フラグ
	 */
	public bool IsChange() { return _isChange; }

	/*
	 * 警告ポップアップコールバック
	 */
	public void OkCallback(string name, PopupParts popup) { _isChange = false; }
	/// <summary>
	/// Confirming the warning popup, here or in OkCallbackMyClass, clears only the change flag, so
	/// e_okBT will not send; the map keeps its edits until Show or Init rebuilds it. Cancelling
	/// does nothing.
	/// </summary>
	public void CancelCallback(string name, PopupParts popup) {}
	public void OkCallbackMyClass(string name, PopupParts popup) { _isChange = false; }
	public void CancelCallbackMyClass(string name, PopupParts popup) {}

	//-------------------------------------------------------------------------
	// private メソッド
	//-------------------------------------------------------------------------

	/*
	 * お気に入りメンバーのセット処理
	 */
	private void SetFavoriteMember()
	{
		_currentFavoriteData.Clear();
		// Keys 1 to 3 match the eFavoriteType values center, left and right, so slot lookups cast
		// the enum to int.
		for(int i = 1; i <= 3; ++i)
		{
			_currentFavoriteData.Add(i, _userDeck.Favorite.GetCharactorID(i));
		}

		SetFavoriteMember(eFavoriteType.FAVORITE_LEFT);
		SetFavoriteMember(eFavoriteType.FAVORITE_CENTER);
		SetFavoriteMember(eFavoriteType.FAVORITE_RIGHT);
	}
	private void SetFavoriteMember(eFavoriteType type)
	{
		//--- メンバーの取得
		int cardId = _currentFavoriteData[(int)type];
		// The slot's character id is used directly as the key into the shared character list.
		PlayerCharactor player = _data._playerCharactorList[cardId];

		switch(type)
		{
		case eFavoriteType.FAVORITE_LEFT:
		{
			// The display takes the id as a string with pose "11"; the slot text shows name,
			// popularity, rank level and specialty skill name.
			_leftCharactorParts.changeId(_currentFavoriteData[(int)type].ToString(), false);
			_leftCharactorParts.changePoseId("11", true);
			_favoriteParts.SetTextFit("text_leftMemberName", player.Charactor.Name);
			_favoriteParts.SetTextFit("text_leftPopularity", player.Data["popularity"].ToString());
			_favoriteParts.SetTextFit("text_leftSpecialSkill", player.Data["rank_level"].ToInt());
			_favoriteParts.SetTextFit("text_leftSpecialSkillName", player.Charactor.SpecialtySkill.Name);
			break;
		}
		case eFavoriteType.FAVORITE_CENTER:
		{
			_centerCharactorParts.changeId(_currentFavoriteData[(int)type].ToString(), false);
			_centerCharactorParts.changePoseId("11", true);
			_favoriteParts.SetTextFit("text_centerMemberName", player.Charactor.Name);
			_favoriteParts.SetTextFit("text_centerPopularity", player.Data["popularity"].ToString());
			_favoriteParts.SetTextFit("text_centerSpecialSkill", player.Data["rank_level"].ToInt());
			_favoriteParts.SetTextFit("text_centerSpecialSkillName", player.Charactor.SpecialtySkill.Name);
			break;
		}
		case eFavoriteType.FAVORITE_RIGHT:
		{
			_rightCharactorParts.changeId(_currentFavoriteData[(int)type].ToString(), false);
			_rightCharactorParts.changePoseId("11", true);
			_favoriteParts.SetTextFit("text_rightMemberName", player.Charactor.Name);
			_favoriteParts.SetTextFit("text_rightPopularity", player.Data["popularity"].ToString());
			_favoriteParts.SetTextFit("text_rightSpecialSkill", player.Data["rank_level"].ToInt());
			_favoriteParts.SetTextFit("text_rightSpecialSkillName", player.Charactor.SpecialtySkill.Name);
			break;
		}
		}
	}

	/*
	 * 詳細ポップアップの表示
	 */
	void ShowCharactorDetail(eFavoriteType type)
	{
		//--- 詳細ポップアップを表示
		ShowCharactorDetail(_currentFavoriteData[(int)type]);
	}

	/*
	 * 詳細ポップアップの表示
	 */
	void ShowCharactorDetail(int cardId)
	{
		//--- 詳細ポップアップを表示
		PopupParts popup = Singleton<PopupManager>.instance.show("Popup.DeckcharaDetailMC", gameObject);
		// The detail script is looked up among the popup's children, while the choice popup's
		// script is read from the popup object itself.
		DeckPopup_FavoriteBase script = popup.GetComponentInChildren<DeckPopup_FavoriteBase>();
		script.setItem(_data._playerCharactorList[cardId]);
	}

	/*
	 * キャラクター選択の表示
	 */
	void ShowCharactorChange(eFavoriteType type)
	{
		//--- キャラクター選択ポップアップを表示
		PopupParts popup = Singleton<PopupManager>.instance.show("Popup.DeckFavoriteChoice", gameObject);
		DeckPopup_FavoriteChoice script = popup.GetComponent<DeckPopup_FavoriteChoice>();
		
		// Every character except the one already in this slot is offered; members of the other two
		// slots stay listed and are handled by the swap in e_setBT.
		List<PlayerCharactor> cardKeyList = new List<PlayerCharactor>();
		foreach(PlayerCharactor data in _data._playerCharactorList.Values)
		{
			if(data.Data["charactor_id"].ToInt() != _currentFavoriteData[(int)type])
			{
				cardKeyList.Add(data);
			}
		}

		// The target slot is stored after the list is filled; e_setBT reads it when an item is
		// picked.
		script.SetData(cardKeyList);

		//--- 対象のタイプセット
		_currentFavoriteType = type;
	}

	/*
	 * 設定を送信
	 */
	private void SendData()
	{
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/carddeck/update/FAVORITE/");
		// The whole map is sent, keyed by slot number 1 to 3, not just the changed slot.
		request.SetData("card_list", _currentFavoriteData);
		// The first callback handles success, the second failure, which shows the response's
		// exception_message in an error popup.
		request.Send((HTTP.ResponseMessage response) =>
		{   
			//--- 変更判定をfalse
			_isChange =false;

			// Each slot's id is matched against charactor_id in the shared list to set the deck's
			// Favorite entry; an id with no match leaves that entry as it was. Afterwards slot 1,
			// the center, becomes the Live2D display id.
			for(int i = 1; i <= 3; ++i)
			{
				int cardId = _currentFavoriteData[i];
				foreach(PlayerCharactor player in _data._playerCharactorList.Values)
				{
					if(player.Data["charactor_id"].ToInt() == cardId)
					{
						_userDeck.Favorite[i] = player.Charactor;
						break;
					}
				}
			}

			//--- IDルームのLive2D表示用IDを更新
			UserHomeScene.SetLive2DCharaID(_currentFavoriteData[1]);
		}, 
		(HTTP.ResponseMessage response) =>
		{
			//--- エラー表示
			Singleton<PopupManager>.instance.showErrorPopup( response.json["exception_message"].ToString());
		});
	}

	//-------------------------------------------------------------------------
	// コールバック関数
	//-------------------------------------------------------------------------

	//--- 左部分 ---
	void e_leftDetailBT(UIEvent ev)
	{
		// The pushed-button call runs for every event; only a single tap or long press goes on to
		// open a popup.
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		ShowCharactorDetail(eFavoriteType.FAVORITE_LEFT);
	}
	void e_leftChangeBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		ShowCharactorChange(eFavoriteType.FAVORITE_LEFT);
	}

	//--- 真ん中部分 ---
	void e_centerDetailBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		ShowCharactorDetail(eFavoriteType.FAVORITE_CENTER);
	}
	void e_centerChangeBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		ShowCharactorChange(eFavoriteType.FAVORITE_CENTER);
	}

	//--- 右部分 ---
	void e_rightDetailBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		ShowCharactorDetail(eFavoriteType.FAVORITE_RIGHT);
	}
	void e_rightChangeBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;
		ShowCharactorChange(eFavoriteType.FAVORITE_RIGHT);
	}

	/*
	 * 選択部分決定
	 */
	void e_setBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;

		//--- 決定の処理
		int type = (int)_currentFavoriteType;
		FavoriteScrollItem script = ev.parts.gameObject.GetComponent<FavoriteScrollItem>();
		// _currentFavoriteType is 0 until a change popup sets it, and 0 is no enum member, so type
		// > 0 skips the update when no slot was chosen.
		if(script != null && type > 0)
		{
			//--- 現在メンバーにいるか判定
			int changeType = 0;
			// Looks for another slot already holding the picked character. Example: center 10,
			// left 20, right 30; changing left (2) to 30 finds right (3).
			foreach(KeyValuePair<int,int> data in _currentFavoriteData)
			{
				if(type != data.Key)
				{
					if(script.myData.Data["charactor_id"].ToInt() == data.Value)
					{
						changeType = data.Key;
					}
				}
			}

			//--- いた場合は置き換えを行う
			if(changeType > 0)
			{
				// That slot takes this slot's old character, so in the example right becomes 20,
				// then left becomes 30, keeping the three ids distinct.
				_currentFavoriteData[changeType] = _currentFavoriteData[type];
				SetFavoriteMember((eFavoriteType)changeType);
			}
			

			//--- メンバー情報決定
			_currentFavoriteData[type] = script.myData.Data["charactor_id"].ToInt();
			SetFavoriteMember(_currentFavoriteType);

			//--- 変更
			_isChange = true;
		}

		// The choice popup closes whether or not a member was set.
		Singleton<PopupManager>.instance.hide("Popup.DeckFavoriteChoice");
	}

	/*
	 * 詳細ボタンクリックコールバック
	 */
	void e_detailBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;

		//--- ポップアップ表示
		FavoriteScrollItem script = ev.parts.gameObject.GetComponent<FavoriteScrollItem>();
		// This detail button belongs to a list item and shows that item's character, not a slot's.
		ShowCharactorDetail(script.myData.Data["charactor_id"].ToInt());
	}

	/*
	 * 閉じるボタンクリックコールバック
	 */
	public void e_okBT(UIEvent ev)
	{
		Singleton<LWFManager>.instance.SetPushedButton();

		// Events from an object whose name contains deckPopUpRenameClass return before the gesture
		// check and never send.
		if(ev.parts.gameObject.name.Contains("deckPopUpRenameClass"))
		{
			return;
		}

		// Only a single tap or long press with pending changes leads to SendData.
		if( !ev.singleTapEventp() && !ev.longPressEventp() )
			return;

		//--- 変更がない場合はリターン
		if(!_isChange) return;
		
		//--- 送信処理
		SendData();
	}

	/// <summary>
	/// サイドメニューの決定ボタンコールバック
	/// </summary>
	public void e_sideOkBT(UIEvent ev) {}
	/// <summary>
	/// サイドメニューの戻るボタンコールバック
	/// </summary>
	public void e_side_returnBT(UIEvent ev) {}
	/// <summary>
	/// カード選択コールバック
	/// </summary>
	public void e_SelectCardBT(UIEvent ev) {}
	/// <summary>
	/// 戦術選択コールバック
	/// </summary>
	public void e_selectTacticsBT(UIEvent ev) {}
	/// <summary>
	/// サイドメニューの解除ボタンコールバック
	/// </summary>
	public void e_SideReleaseBT(UIEvent ev) {}
	/// <summary>
	/// クラス名入力コールバック
	/// </summary>
	public void e_inputClassNameBT(UIEvent ev) {}

	/*
	 * デッキセット画面を開くコールバック
	 */
	public void e_deckSetBT(UIEvent ev) {}

	/*
	 * UIReceiver関数
	 */
	public void UIReceiverReset() { }
	public GameObject getDelegateUIReceiver() { return null; }

	/*
	 * お気に入りの位置
	 */
	private enum eFavoriteType : int
	{
		/// <summary>
		/// These values double as the slot keys in _currentFavoriteData and in the card_list sent
		/// to the server; center is slot 1, the one passed to SetLive2DCharaID.
		/// </summary>
		FAVORITE_CENTER = 1,
		FAVORITE_LEFT = 2,
		FAVORITE_RIGHT = 3,
		FAVORITE_MAX = 4,
	}
}
