/*
 * Runs a popup for choosing a card sort and filter, built once from the sort_filter prefab and
 * reused through Instance(). Callers seed the starting settings with setBoostParameter, call Show,
 * and receive results through okCallback. A sort tab and a filter tab share one ButtonInfo. Filter
 * buttons flip bits of filterKey and redraw their group through ResetButton. A sort button or the
 * close button calls Decide, which passes a new PlayerCardFilterParameter to okCallback, and then
 * hides the popup. Enabling and disabling the object reloads and releases the LWF textures of
 * every child part.
 */
using UnityEngine;
using System;

public class SortFilterPopup : MonoBehaviour, UIReceiver {
	/// <summary>
	/// Holds the sortTabBtnMC and filterTabBtnMC movies, whose selected state ResetButton sets on
	/// full redraws.
	/// </summary>
	public LWFParts		m_BaseParts;

	public GameObject	m_SortObj;
	public LWFParts		m_SortLineParts;
	/// <summary>
	/// Sort buttons in the column order of the sortFilter table; only parts that contain a
	/// sortBtnsMC movie use up a column.
	/// </summary>
	public LWFParts[]	m_SortParts;

	/// <summary>
	/// Shown only on the filter tab; its LWF holds every filter button movie, looked up by name.
	/// </summary>
	public LWFParts		m_FilterParts;

	/// <summary>
	/// Gets a freshly built parameter on each Decide; when it is null, nothing is reported.
	/// </summary>
	public System.Action<PlayerCardFilterParameter>	okCallback;
	public System.Action					cancelCallback;

	/// <summary>
	/// Picks which filter group ResetButton redraws; BUTTON_TYPE_ALL redraws the whole current tab
	/// and also the tab buttons.
	/// </summary>
	public enum BUTTON_TYPE {
		BUTTON_TYPE_YEAR	= 0,
		BUTTON_TYPE_ATTR,
		BUTTON_TYPE_SCHOOL,
		BUTTON_TYPE_RARE,
		BUTTON_TYPE_MAX,
		BUTTON_TYPE_ALL		= -1
	}

	/// <summary>
	/// The value is the row index into the sortFilter table, and SORT_KIND_PRESENT also moves
	/// sortLineMC to frame 2.
	/// </summary>
	public enum SORT_KIND {
		SORT_KIND_ALL = 0,
		SORT_KIND_PRESENT,
	}

	/// <summary>
	/// In this class only the year filter handlers read it, using its first three values as the bit
	/// numbers 0, 1 and 2.
	/// </summary>
	private enum SORT_TYPE {
		SORT_TYPE_NONE = -1,
		SORT_TYPE_GET = 0,
		SORT_TYPE_EXERCISE,
		SORT_TYPE_INTELLECT,
		SORT_TYPE_SENSITYVITY,
		SORT_TYPE_LV,
		SORT_TYPE_COST,
		SORT_TYPE_RERA,
		SORT_TYPE_NAME,
		SORT_TYPE_ALL_POWER,
		SORT_TYPE_SKILL_LV,
		SORT_TYPE_FRIEND_RANK,
		SORT_TYPE_SKILL_FRONT,
		SORT_TYPE_SKILL_BACK,
		SORT_TYPE_SKILL_SUPPORT,
		SORT_TYPE_MAX
	};

	/// <summary>
	/// Which tab is open; ResetButton shows the sort object or the filter parts from it.
	/// </summary>
	private enum BASE_TYPE {
		BASE_TYPE_SORT = 0,
		BASE_TYPE_FILTER
	};

	/// <summary>
	/// Popup state shared by all handlers: the open tab, the sort kind, and param with the current
	/// sort, order and filterKey bitmask. Reset leaves param untouched.
	/// </summary>
	class ButtonInfo {
		public BASE_TYPE baseType;
		public SORT_KIND sortKind;
		public PlayerCardFilterParameter param = new PlayerCardFilterParameter();

		public ButtonInfo() {
			Reset();
			return;
		}

		~ButtonInfo() {
			return;
		}

		public void Reset() {
			baseType = BASE_TYPE.BASE_TYPE_SORT;
			sortKind = SORT_KIND.SORT_KIND_ALL;
		}
	};

	ButtonInfo		m_ButtoInfo = new ButtonInfo();

	GetText		textDict;

	/// <summary>
	/// Holds the instantiated prefab GameObject rather than the component, so Instance() looks the
	/// component up on every call.
	/// </summary>
	static GameObject		instance = null;

	/// <summary>
	/// Creates the popup on first use and hides it at once, so it stays invisible until Show; later
	/// calls return the same component. textDict is set only here, so GetSortText needs a popup
	/// obtained through this method.
	/// </summary>
	public static SortFilterPopup Instance()
	{
		if( instance == null ) {
			instance = Instantiate( Resources.Load( "Prefabs/sort_filter" ) ) as GameObject;
			SortFilterPopup	gm = instance.GetComponent<SortFilterPopup>();
			gm.Hide();

			gm.InitText();
		}

		return instance.GetComponent<SortFilterPopup>();
	}
	
	private void InitText()
	{
		textDict = new GetText( "parts_sortFilter" );
	}

	/// <summary>
	/// Always opens on the sort tab with the chosen kind, and the full redraw also sets the tab
	/// highlight. Filter buttons are drawn only once the filter tab is picked.
	/// </summary>
	public void Show( SORT_KIND mode = SORT_KIND.SORT_KIND_ALL )
	{
		this.gameObject.SetActive( true );
		m_ButtoInfo.sortKind = mode;
		m_ButtoInfo.baseType = BASE_TYPE.BASE_TYPE_SORT;
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_ALL );
	}

	public void Hide( bool save = false )
	{
		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// Seeds the stored parameter read by the close button and by filter drawing. With null, a
	/// default of SORT_TYPE_TAKE, SORT_ORDER_TYPE_DOWN and filterKey 0 (no filter bits) is built
	/// and returned; otherwise the caller's own object is passed to param.Copy and returned.
	/// </summary>
	public PlayerCardFilterParameter setBoostParameter( PlayerCardFilterParameter param = null )
	{
		PlayerCardFilterParameter	boostData = param;
		if( boostData == null ) {
			boostData = new PlayerCardFilterParameter();
			boostData.sortType = PlayerCardSort.SORT_TYPE.SORT_TYPE_TAKE;
			boostData.sortOrderType = PlayerCardSort.SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
			boostData.filterKey = 0;
		}

		m_ButtoInfo.param.Copy( boostData );

		return boostData;
	}

	// Use this for initialization
	void Awake()
	{
		return;
	}
	
	// Update is called once per frame
	void Update()
	{
		return;
	}

	private void	ResetButtonSort()
	{
		// One row per SORT_KIND, one column per counted sort part. Each entry is a zero-based
		// frame index for sortBtnsMC, and -1 hides that part. For example, with SORT_KIND_PRESENT
		// the fifth counted part gets 5 and shows frame 6, while the ninth gets -1 and is hidden.
		int[,]	sortFilter = {
			{ 0,1,2,3,4,5,6,7,8,10,-1,-1,11,12,13,-1 },
			{ 0,1,2,3,5,6,7,8,-1,-1,-1,-1,-1,-1,-1,-1 },
		};
		// A SORT_KIND without a row leaves the sort buttons as they were.
		if( sortFilter.GetLength( 0 ) <= (int)m_ButtoInfo.sortKind ) {
			return;
		}

		// Frame 2 of sortLineMC for the present kind, frame 1 otherwise.
		int		frameCnt = ( m_ButtoInfo.sortKind == SORT_KIND.SORT_KIND_PRESENT ) ? 2 : 1;
		m_SortLineParts.lwfSearchMovieInstance( "sortLineMC" ).GotoAndStop( frameCnt );
		m_SortLineParts.ForceExec();

		// no advances only for parts that have sortBtnsMC, so a part without that movie neither
		// takes a column nor is shown or hidden.
		int	no = 0;
		foreach( LWFParts pt in m_SortParts ) {
			LWF.Movie	mv = pt.lwfSearchMovieInstance( "sortBtnsMC" );
			if( mv != null ) {
				int	frameName = sortFilter[(int)m_ButtoInfo.sortKind,no++];
				if( frameName == -1 ) {
					pt.gameObject.SetActive( false );
				} else {
					pt.gameObject.SetActive( true );
					// LWF frames count from 1, hence the +1.
					mv.GotoAndStop( frameName+1 );
				}
				pt.ForceExec();
			}
		}

		return;
	}

	/// <summary>
	/// Sets each button in a group to frame 1 when its bit in flag is set and to frame 3 when it is
	/// clear; button i reads bit i+offset. An id from 0 to max-1 redraws only that button, any
	/// other id the whole group. Example: the school group uses offset 8, so sakuraFilterBtnMC at
	/// i=2 reads bit 10 (value 1024).
	/// </summary>
	private void	ResetButtonFilter( int flag,
										int offset,
										int id,
										string[] MCName,
										int max )
	{
		// Reads the LWFParts on m_FilterParts' own GameObject; without one, nothing is drawn.
		LWFParts	pt = m_FilterParts.gameObject.GetComponent<LWFParts>();
		if( pt == null ) {
			return;
		}

		int	startCnt = 0;
		int	endCnt = max;
		if( id >= 0 && id < max ) {
			startCnt = id;
			endCnt = id+1;
		}
		for( int i = startCnt;i < endCnt;i++ ) {
			LWF.Movie	mv = pt.lwfSearchMovieInstance( MCName[i] );
			if( mv != null ) {
				if( ( flag & ( 1<<( i + offset ) ) ) != 0 ) {
					mv.GotoAndStop( 1 );
				} else {
					mv.GotoAndStop( 3 );
				}
			}
		}

		return;
	}

	public void	ResetButton(
		BUTTON_TYPE	type = BUTTON_TYPE.BUTTON_TYPE_ALL,
		int		id = -1
	)
	{
		// A full redraw covers every button, so any given id is dropped.
		if( type == BUTTON_TYPE.BUTTON_TYPE_ALL ) {
			id = -1;
		}
		if( ( m_ButtoInfo.baseType == BASE_TYPE.BASE_TYPE_SORT ) ) {
			// ソートボタンの表示
			m_SortObj.SetActive( true );
			m_FilterParts.gameObject.SetActive( false );
			ResetButtonSort();
		} else {
			// フィルタボタンの表示
			m_SortObj.SetActive( false );
			m_FilterParts.gameObject.SetActive( true );
			// 学年フィルタの表示
			if( type == BUTTON_TYPE.BUTTON_TYPE_YEAR || type == BUTTON_TYPE.BUTTON_TYPE_ALL ) {
				string[]		gakunen = {
					"gakunen1FilterBtnMC",
					"gakunen2FilterBtnMC",
					"gakunen3FilterBtnMC",
				};
				// filterKey layout: year bits 0 to 2, attribute 4 to 6, school 8 to 14, rarity 16
				// to 21. Each call's offset and name count must match the bits its handlers
				// toggle.
				ResetButtonFilter( m_ButtoInfo.param.filterKey, 0, id, gakunen, gakunen.Length );
			}
			// 属性フィルタの表示
			if( type == BUTTON_TYPE.BUTTON_TYPE_ATTR || type == BUTTON_TYPE.BUTTON_TYPE_ALL ) {
				string[]		attr = {
					"sportsFilterBtnMC",
					"knowledgeFilterBtnMC",
					"senseFilterBtnMC",
				};
				ResetButtonFilter( m_ButtoInfo.param.filterKey, 4, id, attr, attr.Length );
			}
			// 学校フィルタの表示
			if( type == BUTTON_TYPE.BUTTON_TYPE_SCHOOL || type == BUTTON_TYPE.BUTTON_TYPE_ALL ) {
				string[]		school = {
					"tubakiFilterBtnMC",
					"yuriFilterBtnMC",
					"sakuraFilterBtnMC",
					"kotyoranFilterBtnMC",
					"rozarioFilterBtnMC",
					"kikyouFilterBtnMC",
					"himawariFilterBtnMC",
				};
				ResetButtonFilter( m_ButtoInfo.param.filterKey, 8, id, school, school.Length );
			}
			// レアフィルタの表示
			if( type == BUTTON_TYPE.BUTTON_TYPE_RARE || type == BUTTON_TYPE.BUTTON_TYPE_ALL ) {
				string[]		rare = {
					"normalFilterBtnMC",
					"hnFilterBtnMC",
					"rFilterBtnMC",
					"srFilterBtnMC",
					"urFilterBtnMC",
					"prFilterBtnMC",
				};
				ResetButtonFilter( m_ButtoInfo.param.filterKey, 16, id, rare, rare.Length );
			}

			m_FilterParts.ForceExec();
		}
		
		// 表示カテゴリの場合、タブボタンも処理する
		if( type == BUTTON_TYPE.BUTTON_TYPE_ALL ) {
			// The tab highlight follows baseType and is changed only on full redraws; if either
			// tab movie is missing, neither is touched.
			LWFParts	pt = m_BaseParts.gameObject.GetComponent<LWFParts>();
			if( pt != null ) {
				LWF.Movie	sortBtn = pt.lwfSearchMovieInstance( "sortTabBtnMC" );
				LWF.Movie	filterBtn = pt.lwfSearchMovieInstance( "filterTabBtnMC" );
				if( sortBtn != null && filterBtn != null ) {
					if( ( m_ButtoInfo.baseType == BASE_TYPE.BASE_TYPE_SORT ) ) {
						pt.setMovieSelected( sortBtn, true );
						pt.setMovieSelected( filterBtn, false );
					} else {
						pt.setMovieSelected( sortBtn, false );
						pt.setMovieSelected( filterBtn, true );
					}
				}
			}
			m_BaseParts.ForceExec();
		}

		return;
	}

	/// <summary>
	/// Builds a new parameter from the given sort and order plus the current filterKey. param keeps
	/// its own sort type, so a later close reports the seeded sort again.
	/// </summary>
	public void	Decide(
		PlayerCardSort.SORT_TYPE	sortType,
		PlayerCardSort.SORT_ORDER_TYPE	sortOrderType )
	{

		if( okCallback != null ) {
			PlayerCardFilterParameter	parameter = new PlayerCardFilterParameter();
			parameter.sortType = sortType;
			parameter.sortOrderType = sortOrderType;
			parameter.filterKey = m_ButtoInfo.param.filterKey;
			okCallback( parameter );
		}
	}

	/// <summary>
	/// Maps a sort type to a textDict key by its numeric value, so PlayerCardSort.SORT_TYPE numbers
	/// must follow this table's order; a value below 0 or above 13 falls back to the first key.
	/// </summary>
	public	string	GetSortText( PlayerCardFilterParameter parameter )
	{
		string[]	tbl = {
			"SORT_TAKE",
			"SORT_NAME",
			"SORT_RARITY",
			"SORT_COST",
			"SORT_TOTALPARAM",
			"SORT_VIT",
			"SORT_INT",
			"SORT_CHR",
			"SORT_LV",
			"SORT_SKILL",
			"SORT_TOKIMEKI",
			"SORT_SKILL_FRONT",
			"SORT_SKILL_BACK",
			"SORT_SKILL_SUPPORT",
			""
		};
		int	num = (int)parameter.sortType;
		if( num < 0 || num >= 14 ) {
			num = 0;
		}
		return	textDict[tbl[num]].ToString( null );
	}

	/// <summary>
	/// Closing still reports through Decide, with the stored sort and order and any filter bits
	/// changed while the popup was open.
	/// </summary>
	private void	e_closeBT( UIEvent ev )
	{
		Decide( m_ButtoInfo.param.sortType, m_ButtoInfo.param.sortOrderType );
		Hide( false );
	}

	/// <summary>
	/// Pressing the tab that is already open does nothing; otherwise the full redraw swaps the
	/// visible panel and the tab highlight.
	/// </summary>
	private void	e_sortTabBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType == BASE_TYPE.BASE_TYPE_SORT ) {
			return;
		}
		m_ButtoInfo.baseType = BASE_TYPE.BASE_TYPE_SORT;
		ResetButton();
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	/// <summary>
	/// Switching to the filter tab redraws every filter group from the current filterKey.
	/// </summary>
	private void	e_filterTabBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType == BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.baseType = BASE_TYPE.BASE_TYPE_FILTER;
		ResetButton();
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	/// <summary>
	/// Each sort button handler applies its own sort type with the stored order, reports it at once
	/// and closes the popup.
	/// </summary>
	private void	e_getBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_TAKE, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}
	
	private void	e_sportsBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_VIT, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_knowledgeBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_INT, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_senseBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_CHR, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_lvBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_LV, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_costBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_COST, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	/// <summary>
	/// The order is never changed by these buttons, only carried over from param.
	/// </summary>
	private void	e_rarityBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_RARITY, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_sutudentNameBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_NAME, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_totalBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_TOTALPARAM, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}
	
	private void	e_skillLvBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_SKILL, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_loveRankBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_TOKIMEKI, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_frontSkillBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_SKILL_FRONT, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_backSkillBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_SKILL_BACK, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_supportSkillBT( UIEvent ev )
	{
		Decide( PlayerCardSort.SORT_TYPE.SORT_TYPE_SKILL_SUPPORT, m_ButtoInfo.param.sortOrderType );
		Hide( true );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	/// <summary>
	/// Filter toggles act only while the filter tab is open. XOR flips one bit, so pressing twice
	/// restores it: filterKey 0 becomes 1 and then 0 again. Nothing is reported until a sort button
	/// or close.
	/// </summary>
	private void	e_gakunen1FilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		// SORT_TYPE_GET is 0, so this flips bit 0, the first year button.
		m_ButtoInfo.param.filterKey ^= (int)( 1 << (int)SORT_TYPE.SORT_TYPE_GET );
		// Only the year group is redrawn, since no other bit changed.
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_YEAR );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_gakunen2FilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		// SORT_TYPE_EXERCISE is 1, the second year bit.
		m_ButtoInfo.param.filterKey ^= (int)( 1 << (int)SORT_TYPE.SORT_TYPE_EXERCISE );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_YEAR );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_gakunen3FilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		// SORT_TYPE_INTELLECT is 2, the third year bit.
		m_ButtoInfo.param.filterKey ^= (int)( 1 << (int)SORT_TYPE.SORT_TYPE_INTELLECT );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_YEAR );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_sportsFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		// Attribute bits start at 4, matching offset 4 in ResetButton; no handler here sets bit 3.
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 4 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_ATTR );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_knowledgeFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 5 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_ATTR );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_senseFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 6 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_ATTR );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_tubakFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		// School bits run from 8 to 14, and tubakiFilterBtnMC is drawn from this first one.
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 8 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_SCHOOL );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_yuriFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 9 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_SCHOOL );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_sakuraFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 10 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_SCHOOL );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_kotyoranFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 11 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_SCHOOL );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_rozarioFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 12 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_SCHOOL );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_kikyouFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 13 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_SCHOOL );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_himawariFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 14 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_SCHOOL );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_normalFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		// Rarity bits run from 16 to 21; a filterKey given to setBoostParameter is read with the
		// same layout.
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 16 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_RARE );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_hnFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 17 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_RARE );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_rFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 18 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_RARE );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_srFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 19 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_RARE );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_urFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 20 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_RARE );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	private void	e_prFilterBT( UIEvent ev )
	{
		if( m_ButtoInfo.baseType != BASE_TYPE.BASE_TYPE_FILTER ) {
			return;
		}
		// Bit 21 is the highest one used, drawn on prFilterBtnMC, the sixth rarity button.
		m_ButtoInfo.param.filterKey ^= (int)( 1 << 21 );
		ResetButton( BUTTON_TYPE.BUTTON_TYPE_RARE );
		Singleton<LWFManager>.instance.SetPushedButton();
	}

	public	void	UIReceiverReset()
	{
		return;
	}

	public GameObject	getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// The true argument includes inactive children, so the hidden sort or filter panel gets its
	/// textures back too.
	/// </summary>
	void OnEnable()
	{
		LWFParts[] v = gameObject.GetComponentsInChildren<LWFParts>(true);
		for (int i=0, iMax = v.Length; i<iMax; i++) {
			v[i].ReloadTexture();
		}
	}
	/// <summary>
	/// Mirrors OnEnable for every child, then clears the disk texture cache and asks Unity to
	/// unload unused assets, so each Hide frees the popup's textures and the next Show reloads
	/// them.
	/// </summary>
	void OnDisable()
	{
		LWFParts[] v = gameObject.GetComponentsInChildren<LWFParts>(true);
		for (int i=0, iMax = v.Length; i<iMax; i++) {
			v[i].UnloadTexture();
		}
		GlobalObject.Disk.TextureCacheClear();

		Resources.UnloadUnusedAssets();
	}
}
