/*
 * Builds a deck popup that lists the skills of a deck's cards under three top tabs (front, back,
 * support), where front and back are each split into three sub-lists by the skill's command value.
 * setItem is the entry point: it caches the LWF tab movies, builds the front and back dictionaries
 * and the support list once, fills the back and support scrolls, then opens the front tab. Top-tab
 * handlers go through setTabButton; sub-tab handlers go through changeSkillKind, which refills
 * from the cached data using the stored tab type. setItem must run before any handler, since all
 * of them read lwfParts and the cached lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckPopup_SkillList : MonoBehaviour, UIReceiver
{
	/// <summary>
	/// Scroll views assigned from the scene; setTabButton leaves exactly one of these three active.
	/// </summary>
	public GameObject _frontSkillScrollObject;

	public GameObject _backSkillScrollObject;

	public GameObject _supportSkillScrollObject;

	/// <summary>
	/// Top-level tab button movies, looked up in setItem and toggled by setTabButton.
	/// </summary>
	private LWF.Movie _frontTabButtonMC;

	private LWF.Movie _backTabButtonMC;

	private LWF.Movie _supportTabButtonMC;

	private LWF.Movie _infoButtonMC;

	private bool _isDispInfo;

	/// <summary>
	/// Current top tab; changeSkillKind reads it to decide which scroll to refill.
	/// </summary>
	private eSelectSkillType _eSelectSkillType;

	private eSelectSkillKind _eSelectSkillKind;

	/// <summary>
	/// Sorted rows per sub-tab, keyed by (int)eSelectSkillKind with only the keys 0 to 2; built
	/// once in setItem and read on every sub-tab switch.
	/// </summary>
	private Dictionary<int, List<GvgSkillDispData>> frontSkillData;

	private Dictionary<int, List<GvgSkillDispData>> backSkillData;

	// デリケートキャッシュ
	private LWFParts lwfParts;

	/// <summary>
	/// Display row for one card skill, filled from the card's data and the skill's data; the
	/// constructor overload decides which level field is read.
	/// </summary>
	public class GvgSkillDispData
	{
		public int Level{ get; private set; }

		public string Name{ get; private set; }

		public string Description{ get; private set; }

		public string CardIcon{ get; private set; }

		public string CardImg{ get; private set; }

		public int AP{ get; private set; }

		public int LimitCount{ get; private set; }

		public int ParamType{ get; private set; }

		/// <summary>
		/// Front slot: level comes from front_ability_level, AP from consume_point and the limit
		/// from limit_count of the skill data.
		/// </summary>
		public GvgSkillDispData( MPlayerCard card, MCard.MCardFrontSkill skill )
		{
			this.Level = card.Data["front_ability_level"].ToInt();
			this.Name = skill.Name;
			this.Description = skill.Description;
			this.CardIcon = card.GetThumbnailPath( ImageSize.Small );
			this.CardImg = card.GetImagePath( ImageSize.Short );
			this.AP = skill.Data["consume_point"].ToInt();
			this.LimitCount = skill.Data["limit_count"].ToInt();
			this.ParamType = skill.ParamType;
		}

		/// <summary>
		/// Back slot: same as the front overload except that the level is read from
		/// back_ability_level.
		/// </summary>
		public GvgSkillDispData( MPlayerCard card, MCard.MCardBackSkill skill )
		{
			this.Level = card.Data["back_ability_level"].ToInt();
			this.Name = skill.Name;
			this.Description = skill.Description;
			this.CardIcon = card.GetThumbnailPath( ImageSize.Small );
			this.CardImg = card.GetImagePath( ImageSize.Short );
			this.AP = skill.Data["consume_point"].ToInt();
			this.LimitCount = skill.Data["limit_count"].ToInt();
			this.ParamType = skill.ParamType;
		}

		/// <summary>
		/// Support slot: level comes from ability_level, while AP and LimitCount are fixed at 0 and
		/// ParamType at 4, so these rows carry no per-skill cost values.
		/// </summary>
		public GvgSkillDispData( MPlayerCard card, MCard.MCardSkill skill )
		{
			this.Level = card.Data["ability_level"].ToInt();
			this.Name = skill.Name;
			this.Description = skill.Description;
			this.CardIcon = card.GetThumbnailPath( ImageSize.Small );
			this.CardImg = card.GetImagePath( ImageSize.Short );
			this.AP = 0;
			this.LimitCount = 0;
			this.ParamType = 4;
		}
	}

	/// <summary>
	/// Sets the empty-list text on the front and back scrolls; the support scroll is not given one
	/// here.
	/// </summary>
	void Awake()
	{
		GetText t = new GetText( "ui_deck" );
		_frontSkillScrollObject.GetComponent<ScrollParts>().SetNoneDataText( t["NONE_SKILL"].ToString() );
		_backSkillScrollObject.GetComponent<ScrollParts>().SetNoneDataText( t["NONE_SKILL"].ToString() );
	}

	public void setItem( MUserDeck.MGVGDeck deck )
	{
		// lwfParts is cached here and used by every later tab call, so setItem must run before any
		// touch handler.
		this.lwfParts = base.gameObject.GetComponent<LWFParts>();
		this._frontTabButtonMC = this.lwfParts.lwfSearchMovieInstance( "frontTabBtnMC" );
		this._backTabButtonMC = this.lwfParts.lwfSearchMovieInstance( "backTabBtnMC" );
		this._supportTabButtonMC = this.lwfParts.lwfSearchMovieInstance( "supportTabBtnMC" );
		List<List<GameObject>> frontSkillObjs = new List<List<GameObject>>();

		// Front and back data are kept in fields so sub-tab switches can refill scrolls without
		// rebuilding; the support list is only needed once.
		this.frontSkillData = this.CheckFrontSkillData( deck );

		this.backSkillData = this.CheckBackSkillData( deck );

		List<GvgSkillDispData> supportSkillData = this.CheckSupportSkillData( deck );

		// The back scroll starts on key 0 (NORMAL_APPEAL); it stays hidden until the back tab
		// opens, which refills it from the same dictionary.
		ScrollParts.setScroll( _backSkillScrollObject, backSkillData[0], delegate(GvgSkillDispData item, UIParts parts) {
			// Rows without a SkillListScrollItem are skipped rather than failing.
			SkillListScrollItem script = parts.gameObject.GetComponent<SkillListScrollItem>();
			if ( script == null ) {
				return;
			}
			script.setItem( item );
		});

		ScrollParts.setScroll( _supportSkillScrollObject, supportSkillData, delegate(GvgSkillDispData item, UIParts parts) {
			SkillListScrollItem script = parts.gameObject.GetComponent<SkillListScrollItem>();
			if ( script == null ) {
				return;
			}
			script.setItem( item );
		});

		// Opening the front tab also fills the front scroll through setTabFrontSkill, which is why
		// setItem never fills it directly.
		setTabButton( eSelectSkillType.FRONT_SKILL, eSelectSkillKind.NORMAL_APPEAL );
	}

	/// <summary>
	/// Marks exactly one of the three front sub-tab movies as selected for kind and refills the
	/// front scroll from frontSkillData; a kind outside the three cases selects none and then
	/// throws on the dictionary lookup.
	/// </summary>
	private void setTabFrontSkill( LWF.Movie movie, eSelectSkillKind kind )
	{
		LWF.Movie normalTabButtonMC = movie.SearchMovieInstance( "normalAttackTabBtnMC", true );
		LWF.Movie allTabButtonMC = movie.SearchMovieInstance( "allAttackTabBtnMC", true );
		LWF.Movie healTabButtonMC = movie.SearchMovieInstance( "healTabBtnMC", true );

		switch ( kind )
		{
		case eSelectSkillKind.NORMAL_APPEAL:
			this.lwfParts.setMovieSelected( normalTabButtonMC, true, string.Empty );
			this.lwfParts.setMovieSelected( allTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( healTabButtonMC, false, string.Empty );
			break;
		case eSelectSkillKind.ALL_APPEAL:
			this.lwfParts.setMovieSelected( normalTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( allTabButtonMC, true, string.Empty );
			this.lwfParts.setMovieSelected( healTabButtonMC, false, string.Empty );
			break;
		case eSelectSkillKind.SUPPORT_APPEAL:
			this.lwfParts.setMovieSelected( normalTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( allTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( healTabButtonMC, true, string.Empty );
			break;
		}

		ScrollParts.setScroll( _frontSkillScrollObject, this.frontSkillData[(int)kind], delegate(GvgSkillDispData item, UIParts parts) {
			SkillListScrollItem script = parts.gameObject.GetComponent<SkillListScrollItem>();
			if ( script == null )  {
				return;
			}
			script.setItem( item );
		});
	}

	/// <summary>
	/// Back counterpart of setTabFrontSkill; its middle button is assistTabBtnMC, still tied to
	/// ALL_APPEAL, and it refills the back scroll from backSkillData.
	/// </summary>
	private void setTabBackSkill( LWF.Movie movie, eSelectSkillKind kind )
	{
		LWF.Movie normalTabButtonMC = movie.SearchMovieInstance( "normalAttackTabBtnMC", true );
		LWF.Movie assistTabButtonMC = movie.SearchMovieInstance( "assistTabBtnMC", true );
		LWF.Movie healTabButtonMC = movie.SearchMovieInstance( "healTabBtnMC", true );

		switch ( kind )
		{
		case eSelectSkillKind.NORMAL_APPEAL:
			this.lwfParts.setMovieSelected( normalTabButtonMC, true, string.Empty );
			this.lwfParts.setMovieSelected( assistTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( healTabButtonMC, false, string.Empty );
			break;
		case eSelectSkillKind.ALL_APPEAL:
			this.lwfParts.setMovieSelected( normalTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( assistTabButtonMC, true, string.Empty );
			this.lwfParts.setMovieSelected( healTabButtonMC, false, string.Empty );
			break;
		case eSelectSkillKind.SUPPORT_APPEAL:
			this.lwfParts.setMovieSelected( normalTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( assistTabButtonMC, false, string.Empty );
			this.lwfParts.setMovieSelected( healTabButtonMC, true, string.Empty );
			break;
		}

		ScrollParts.setScroll( _backSkillScrollObject, this.backSkillData[(int)kind], delegate(GvgSkillDispData item, UIParts parts) {
			SkillListScrollItem script = parts.gameObject.GetComponent<SkillListScrollItem>();
			if ( script == null )  {
				return;
			}
			script.setItem( item );
		});
	}

	/// <summary>
	/// Records the selection, then hides all three scrolls and deselects all three tab buttons
	/// first, so only the chosen tab ends up selected and visible.
	/// </summary>
	private void setTabButton( eSelectSkillType type, eSelectSkillKind kind )
	{
		this._eSelectSkillType = type;
		this._eSelectSkillKind = kind;
		this._frontSkillScrollObject.SetActive( false );
		this._backSkillScrollObject.SetActive( false );
		this._supportSkillScrollObject.SetActive( false );
		this.lwfParts.setMovieSelected( this._frontTabButtonMC, false, string.Empty );
		this.lwfParts.setMovieSelected( this._backTabButtonMC, false, string.Empty );
		this.lwfParts.setMovieSelected( this._supportTabButtonMC, false, string.Empty );
		// One shared sub-tab movie serves both the front and back tabs by frame; it is hidden for
		// the support tab, which has no sub-lists.
		LWF.Movie commandTypeTabMC = this.lwfParts.lwfSearchMovieInstance( "commandTypeTabMC" );

		switch ( type )
		{
		case eSelectSkillType.FRONT_SKILL:
			this.lwfParts.setMovieSelected( this._frontTabButtonMC, true, string.Empty );
			this._frontSkillScrollObject.SetActive( true );
			commandTypeTabMC.SetVisible( true );
			// ForceExec is called after the frame change and before setTabFrontSkill searches for
			// the nested sub-tab buttons inside this movie.
			commandTypeTabMC.GotoAndStop( "front" );
			this.lwfParts.ForceExec();
			setTabFrontSkill( commandTypeTabMC, kind );
			break;
		case eSelectSkillType.BACK_SKILL:
			this.lwfParts.setMovieSelected( this._backTabButtonMC, true, string.Empty );
			this._backSkillScrollObject.SetActive( true );
			commandTypeTabMC.SetVisible( true );
			commandTypeTabMC.GotoAndStop( "back" );
			this.lwfParts.ForceExec();
			setTabBackSkill( commandTypeTabMC, kind );
			break;
		// Any type other than front or back, including SKILL_TYPE_MAX, falls into the support
		// view, and kind is ignored.
		default:
			this.lwfParts.setMovieSelected( this._supportTabButtonMC, true, string.Empty );
			this._supportSkillScrollObject.SetActive( true );
			commandTypeTabMC.SetVisible( false );
			break;
		}
	}

	/// <summary>
	/// Orders by ParamType ascending, then AP ascending, then Level descending. Example:
	/// x(ParamType 1, AP 3, Lv 5) against y(1, 3, Lv 7) gives 7 - 5 = 2, so the level 7 row comes
	/// first.
	/// </summary>
	private int skillSortFunc( GvgSkillDispData x, GvgSkillDispData y )
	{
		if (x.ParamType == y.ParamType) {
			if (x.AP == y.AP) {
				return y.Level - x.Level;
			} else {
				return x.AP - y.AP;
			}
		}
		return x.ParamType - y.ParamType;
	}

	/// <summary>
	/// Sorts every deck card that has a front skill into three lists by the skill's command value
	/// (11, 12, anything else), keeping one row per card EntityId in each list.
	/// </summary>
	private Dictionary<int, List<GvgSkillDispData>> CheckFrontSkillData( MUserDeck.MGVGDeck deck )
	{
		var list = new Dictionary<int, List<GvgSkillDispData>>();
		List<GvgSkillDispData> normalList = new List<GvgSkillDispData>();
		List<GvgSkillDispData> allList = new List<GvgSkillDispData>();
		List<GvgSkillDispData> healList = new List<GvgSkillDispData>();
		Dictionary<int, GvgSkillDispData> normalDic = new Dictionary<int, GvgSkillDispData>();
		Dictionary<int, GvgSkillDispData> allDic = new Dictionary<int, GvgSkillDispData>();
		Dictionary<int, GvgSkillDispData> healDic = new Dictionary<int, GvgSkillDispData>();
		foreach ( MPlayerCard card in deck.CardList )
		{
			// 表(前衛)のスキルが有効な時
			if ( card.Card.FrontSkill.IsHaveSkill )
			{
				GvgSkillDispData data = new GvgSkillDispData( card, card.Card.FrontSkill );
				int id = card.Card.EntityId;

				if ( card.Card.FrontSkill.Command == 11 )
				{
					// When an EntityId repeats, the row with the higher level is kept, and on
					// equal levels the later card in CardList replaces the earlier one: Lv 3, then
					// Lv 5, then Lv 5 keeps the second Lv 5 row.
					if ( !normalDic.ContainsKey( id ) ) {
						normalDic[id] = data;
					} else if ( data.Level >= normalDic[id].Level ) {
						normalDic[id] = data;
					}
				}
				else if ( card.Card.FrontSkill.Command == 12 )
				{
					if ( !allDic.ContainsKey( id ) ) {
						allDic[id] = data;
					} else if ( data.Level >= allDic[id].Level ) {
						allDic[id] = data;
					}
				}
				else
				{
					if ( !healDic.ContainsKey( id ) ) {
						healDic[id] = data;
					} else if ( data.Level >= healDic[id].Level ) {
						healDic[id] = data;
					}
				}
			}
		}

		// Dictionary order is discarded by the sorts below; rows that tie on ParamType, AP and
		// Level may come out in any order, since List.Sort is not stable.
		foreach( var pair in normalDic ) {
			normalList.Add( pair.Value );
		}

		foreach( var pair in allDic ) {
			allList.Add( pair.Value );
		}

		foreach( var pair in healDic ) {
			healList.Add( pair.Value );
		}

		normalList.Sort( skillSortFunc );
		allList.Sort( skillSortFunc );
		healList.Sort( skillSortFunc );
		// Keys match the casts used in setTabFrontSkill, so each of the three kinds always has a
		// list, possibly an empty one.
		list.Add( (int)eSelectSkillKind.NORMAL_APPEAL, normalList );
		list.Add( (int)eSelectSkillKind.ALL_APPEAL, allList );
		list.Add( (int)eSelectSkillKind.SUPPORT_APPEAL, healList );
		return list;
	}

	/// <summary>
	/// Same grouping and per-EntityId level rule as CheckFrontSkillData, but for back skills, with
	/// command values 21 and 22 and every other value going to the third list.
	/// </summary>
	private Dictionary<int, List<GvgSkillDispData>> CheckBackSkillData( MUserDeck.MGVGDeck deck )
	{
		var list = new Dictionary<int, List<GvgSkillDispData>>();
		List<GvgSkillDispData> normalList = new List<GvgSkillDispData>();
		List<GvgSkillDispData> allList = new List<GvgSkillDispData>();
		List<GvgSkillDispData> healList = new List<GvgSkillDispData>();
		Dictionary<int, GvgSkillDispData> normalDic = new Dictionary<int, GvgSkillDispData>();
		Dictionary<int, GvgSkillDispData> allDic = new Dictionary<int, GvgSkillDispData>();
		Dictionary<int, GvgSkillDispData> healDic = new Dictionary<int, GvgSkillDispData>();
		foreach ( MPlayerCard card in deck.CardList )
		{
			// 裏(後衛)のスキルが有効な時
			if ( card.Card.BackSkill.IsHaveSkill )
			{
				GvgSkillDispData data = new GvgSkillDispData( card, card.Card.BackSkill );
				int id = card.Card.EntityId;

				if ( card.Card.BackSkill.Command == 21 )
				{
					if ( !normalDic.ContainsKey( id ) ) {
						normalDic[id] = data;
					} else if ( data.Level >= normalDic[id].Level ) {
						normalDic[id] = data;
					}
				}
				else if ( card.Card.BackSkill.Command == 22 )
				{
					if ( !allDic.ContainsKey( id ) ) {
						allDic[id] = data;
					} else if ( data.Level >= allDic[id].Level ) {
						allDic[id] = data;
					}
				}
				else
				{
					if ( !healDic.ContainsKey( id ) ) {
						healDic[id] = data;
					} else if ( data.Level >= healDic[id].Level ) {
						healDic[id] = data;
					}
				}
			}
		}

		foreach( var pair in normalDic ) {
			normalList.Add( pair.Value );
		}

		foreach( var pair in allDic ) {
			allList.Add( pair.Value );
		}

		foreach( var pair in healDic ) {
			healList.Add( pair.Value );
		}

		normalList.Sort( skillSortFunc );
		allList.Sort( skillSortFunc );
		healList.Sort( skillSortFunc );
		list.Add( (int)eSelectSkillKind.NORMAL_APPEAL, normalList );
		list.Add( (int)eSelectSkillKind.ALL_APPEAL, allList );
		list.Add( (int)eSelectSkillKind.SUPPORT_APPEAL, healList );
		return list;
	}

	/// <summary>
	/// Unlike front and back, support rows are neither grouped nor deduplicated by EntityId: each
	/// card with a support skill adds one row.
	/// </summary>
	private List<GvgSkillDispData> CheckSupportSkillData( MUserDeck.MGVGDeck deck )
	{
		List<GvgSkillDispData> list = new List<GvgSkillDispData>();
		foreach ( MPlayerCard card in deck.CardList )
		{
			// サポートスキルが有効な時
			if ( card.Card.Skill.IsHaveSkill )
			{
				GvgSkillDispData data = new GvgSkillDispData( card, card.Card.Skill );
				list.Add( data );
			}
		}
		// Sorted by Level only, highest first; all support rows share ParamType 4 and AP 0, so
		// skillSortFunc would give the same ordering.
		list.Sort( ( GvgSkillDispData x, GvgSkillDispData y ) => y.Level - x.Level );
		return list;
	}

	/// <summary>
	/// UIReceiver hooks: reset does nothing, and no delegate receiver is supplied.
	/// </summary>
	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// Touch handlers ignore events where touchEventp is false; switching the top tab always resets
	/// the sub-tab to NORMAL_APPEAL.
	/// </summary>
	void e_frontTabBT( UIEvent ev )
	{		
		if ( !ev.touchEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		setTabButton( eSelectSkillType.FRONT_SKILL, eSelectSkillKind.NORMAL_APPEAL );
	}

	void e_backTabBT( UIEvent ev )
	{		
		if ( !ev.touchEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		setTabButton( eSelectSkillType.BACK_SKILL, eSelectSkillKind.NORMAL_APPEAL );
	}

	void e_supportTabBT( UIEvent ev )
	{
		if ( !ev.touchEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		setTabButton( eSelectSkillType.SUPPORT_SKILL, eSelectSkillKind.NORMAL_APPEAL );
	}

	/// <summary>
	/// Refills the open front or back scroll for kind and does nothing on the support tab; the
	/// movie looked up is the same commandTypeTabMC that setTabButton moved to the matching frame.
	/// </summary>
	private void changeSkillKind( eSelectSkillKind kind )
	{
		LWF.Movie commandTypeTabMC = this.lwfParts.lwfSearchMovieInstance( "commandTypeTabMC" );

		switch ( this._eSelectSkillType )
		{
		case eSelectSkillType.FRONT_SKILL:
			setTabFrontSkill( commandTypeTabMC, kind );
			break;
		case eSelectSkillType.BACK_SKILL:
			setTabBackSkill( commandTypeTabMC, kind );
			break;
		}
	}

	void e_normalAttackTabBT( UIEvent ev )
	{
		if ( !ev.touchEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		changeSkillKind( eSelectSkillKind.NORMAL_APPEAL );
	}

	void e_allAttackTabBT( UIEvent ev )
	{			
		if ( !ev.touchEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		changeSkillKind( eSelectSkillKind.ALL_APPEAL );
	}

	/// <summary>
	/// The back view's assist button shares ALL_APPEAL with the front view's all-attack button, so
	/// both index the second list.
	/// </summary>
	void e_assistTabBT( UIEvent ev )
	{
		if ( !ev.touchEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		changeSkillKind( eSelectSkillKind.ALL_APPEAL );
	}

	/// <summary>
	/// Heal maps to SUPPORT_APPEAL, the third list of whichever tab is open.
	/// </summary>
	void e_healTabBT( UIEvent ev )
	{		
		if ( !ev.touchEventp() ) {
			return;
		}

		Singleton<LWFManager>.instance.SetPushedButton();
		changeSkillKind( eSelectSkillKind.SUPPORT_APPEAL );
	}

	private enum eSelectSkillType
	{
		FRONT_SKILL,
		BACK_SKILL,
		SUPPORT_SKILL,
		SKILL_TYPE_MAX
	}

	/// <summary>
	/// Values 0 to 2 double as the dictionary keys in frontSkillData and backSkillData;
	/// SKILL_KIND_MAX has no key.
	/// </summary>
	private enum eSelectSkillKind
	{
		NORMAL_APPEAL,
		ALL_APPEAL,
		SUPPORT_APPEAL,
		SKILL_KIND_MAX
	}
}
