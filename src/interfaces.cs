/// <summary>
/// Declares the data model contracts and the tab contracts that scenes work through. IDataModel
/// supplies the key, name, description, parsed JSON data and a string-to-string text map.
/// IEntityModel adds an entity id, an entity type and image paths, and ICardModel and
/// IGiftEntityModel build on both. The tab interfaces bundle screen setup, showing and hiding, and
/// UI event handlers, so a scene can drive any tab through a single type.
/// </summary>
public interface ICardModel : IDataModel, IEntityModel {
	MCardRarity Rarity{ get; }
	string GetImagePathNF( ImageSize size );
}

public interface ICombineTab {
	/// <summary>
	/// Both lists default to null, so a caller may leave out either one.
	/// </summary>
	void setInitialScreen( System.Collections.Generic.List< CombineData > dataList = null, System.Collections.Generic.List< CombineBuildupMaterialData > material = null );
	CombineData getBaseCard();
	void setBaseCard( CombineData data );
	void setMaterialCard( System.Collections.Generic.List< object > dataList );
	/// <summary>
	/// Results come back through the callback, not a return value: the card data, a string list, a
	/// string-to-int dictionary and the parsed JSON.
	/// </summary>
	void executeUpdate( System.Action< CombineData, System.Collections.Generic.IList< string >, System.Collections.Generic.Dictionary< string, int >, JSON.JsonParse > callback );
	bool isIncludeRare();
	string getConfirmTitle();
	void setCheckBoxMC( bool is_enable );
}

public interface IDataModel {
	int pk{ get; }
	string Name{ get; }
	string Description{ get; }
	JSON.JsonParse Data{ get; }
	System.Collections.Generic.Dictionary< string, string > Text{ get; }
}

public interface IDeckTabBase {
	/// <summary>
	/// CommonData is passed by ref, so the implementation can change or replace the caller's
	/// variable.
	/// </summary>
	void Init( ref DeckScene.CommonData data );
	void Show();
	void Hide();
	bool IsChange();
	void OkCallback( string name, PopupParts popup );
	void CancelCallback( string name, PopupParts popup );
	void OkCallbackMyClass (string name, PopupParts popup);
	void CancelCallbackMyClass (string name, PopupParts popup);
	
	void e_okBT( UIEvent ev );
	void e_sideOkBT( UIEvent ev );
	void e_SideReleaseBT( UIEvent ev );
	void e_side_returnBT( UIEvent ev );
	void e_SelectCardBT( UIEvent ev );
	void e_selectTacticsBT( UIEvent ev );
	
	void e_inputClassNameBT (UIEvent ev);
	void e_deckSetBT (UIEvent ev);
}

public interface IEntityModel : IDataModel {
	int EntityId{ get; }
	int EntityType{ get; }
	string GetImagePath( ImageSize size );
	string GetThumbnailPath( ImageSize size );
	string GetQuantityText( int quantity );
	string GetNameWithQuantity( int quantity );
	string GetNameWithQuantityInnerText( int quantity );
	bool IsCard{ get; }
	bool IsTreasure{ get; }
}

public interface IFriendTab {
	string getBtnAreaMCName();
	void showList( System.Collections.Generic.List< JSON.JsonParse > jsonList );
	void showDropDown();
}

public interface IGiftEntityModel : IDataModel, IEntityModel {
	/// <summary>
	/// These hide the same members of IDataModel; a class that implements one public Name and one
	/// Description property covers both interfaces.
	/// </summary>
	string Name{ get; }
	string Description{ get; }
}

public interface IGuildInfoTab {
	void InitScreen();
}

public interface IGuildTopTab {
	void InitScreen();
}

public interface IRankingRewardTab {
	void showRewardList();
}

public interface IRankingTab {
	/// <summary>
	/// Every parameter is optional: with no arguments it shows MODE_TOP with is_last_week false on
	/// PAGE_DEFAULT.
	/// </summary>
	void showRanking( RANKING_MODE mode = RANKING_MODE.MODE_TOP, bool is_last_week=false ,RANKING_PAGE page = RANKING_PAGE.PAGE_DEFAULT );
	void updateSideBtn();
}

public interface ISQEventTabBase {
	/// <summary>
	/// Both JSON objects are passed by ref, so the implementation may replace the caller's
	/// references.
	/// </summary>
	void Init( ref JSON.JsonParse rankingData, ref JSON.JsonParse playerList, ScenarioQuestEventScene.ARG_KIND kind );
	void ShowSide();
	void HideSide();
	
	void e_playerRewardDetailBT( UIEvent ev );
	void e_sortBT( UIEvent ev );
	void e_next20BT( UIEvent ev );
	void e_prev20BT( UIEvent ev );
	void e_playerDetailBT( UIEvent ev );
}

public interface UIReceiver {
	void UIReceiverReset();
	UnityEngine.GameObject getDelegateUIReceiver();
}
