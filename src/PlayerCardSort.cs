/*
 * Filters and sorts lists of player cards, given either as MPlayerCard objects or as JSON records
 * whose master card is looked up through "entity_value". Setup runs lazily on the first public
 * call. It builds a table that maps an (order, sort type) pair to a string key, and two
 * dictionaries that map those keys to comparison delegates, one per list type.
 * filterAndSortCardList filters first and then sorts with the comparator chosen through the table.
 * Filtering packs year, attribute, school and rarity choices into one int bitmask; if nothing
 * passes, a popup is shown, the caller's filter key is reset and the unfiltered list comes back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds all state in static fields, so every caller shares one table and one pair of comparator
/// dictionaries.
/// </summary>
public static class PlayerCardSort {
	/// <summary>
	/// The numeric values are the column indexes of SORT_TABLE, so entries here must stay in the
	/// same order as each row of that table; SORT_TYPE_MAX is its column count.
	/// </summary>
	public enum SORT_TYPE{
		SORT_TYPE_TAKE = 0,						// 取得順
		SORT_TYPE_NAME,							// 名前
		SORT_TYPE_RARITY,						// レア度
		SORT_TYPE_COST,							// コスト
		SORT_TYPE_TOTALPARAM,					// 合計ステータス
		SORT_TYPE_VIT,							// 体力
		SORT_TYPE_INT,							// 協調性
		SORT_TYPE_CHR,							// 性格
		SORT_TYPE_LV,							// レベル
		SORT_TYPE_SKILL,						// スキルLV、
		SORT_TYPE_TOKIMEKI,						// ときめきランク
		SORT_TYPE_SKILL_FRONT,					// 奥義LV
		SORT_TYPE_SKILL_BACK,					// フィッシュスキルLV
		SORT_TYPE_SKILL_SUPPORT,				// アシストスキルLV
		SORT_TYPE_MAX
	}

	/// <summary>
	/// Row index of SORT_TABLE: 0 picks the HIGH keys and 1 the LOW keys; SORT_ORDER_TYPE_MAX is
	/// the row count.
	/// </summary>
	public enum SORT_ORDER_TYPE{
		SORT_ORDER_TYPE_DOWN = 0,				// 降順
		SORT_ORDER_TYPE_UP = 1,					// 昇順
		SORT_ORDER_TYPE_MAX
	}

	/// <summary>
	/// Values compared against the character's "element_id" in FilterBase.
	/// </summary>
	public const int YEAR_1			= 1;
	public const int YEAR_2			= 2;
	public const int YEAR_3			= 3;

	/// <summary>
	/// Values compared against the card's "param_type" in FilterBase; the switch there maps 2, 1
	/// and 3 to the bits 0x10, 0x20 and 0x40 in that order.
	/// </summary>
	public const int PARAM_TYPE_EXERCISE	= 2;
	public const int PARAM_TYPE_INTELLECT	= 1;
	public const int PARAM_TYPE_SENSITYVITY	= 3;

	/// <summary>
	/// Values compared against the character's "group_id" in FilterBase.
	/// </summary>
	public const int SCHOOL_TSUBAKI			= 1;
	public const int SCHOOL_YURI			= 2;
	public const int SCHOOL_SAKURAGI		= 3;
	public const int SCHOOL_KOTYORAN		= 4;
	public const int SCHOOL_ROZARIO			= 5;
	public const int SCHOOL_KIKYOU			= 6;
	public const int SCHOOL_HIMAWARI		= 7;

	/// <summary>
	/// Values compared against "rarity_id" in FilterBase.
	/// </summary>
	public const int RARITY_NOMAL           = 1;
	public const int RARITY_HIGHNOMAL       = 2;
	public const int RARITY_RARE            = 3;
	public const int RARITY_SRARE           = 4;
	public const int RARITY_URARE           = 5;
	public const int RARITY_PRARE           = 6;

	/// <summary>
	/// Year choices take bits 0 to 2, attributes bits 4 to 6, schools bits 8 to 14 and rarities
	/// bits 16 to 21, so the four groups never overlap and can be tested with one AND.
	/// </summary>
	public const int	FILTER_YEAR_BIT_OFFSET			= 0;						// 学年
	public const int	FILTER_YEAR_1					= 0x1;
	public const int	FILTER_YEAR_2					= 0x2;
	public const int	FILTER_YEAR_3					= 0x4;
	public const int	FILTER_YEAR_ALL					= 0x7;
	
	public const int	FILTER_ATTR_BIT_OFFSET			= 4;						// 属性
	public const int	FILTER_ATTR_EXERCISE			= 0x10;
	public const int	FILTER_ATTR_INTELLECT			= 0x20;
	public const int	FILTER_ATTR_SENSITYVITY			= 0x40;
	public const int	FILTER_ATTR_ALL					= 0x70;
	
	public const int	FILTER_SCHOOL_BIT_OFFSET		= 8;						// 学校
	public const int	FILTER_SCHOOL_TSUBAKI			= 0x100;
	public const int	FILTER_SCHOOL_YURI				= 0x200;
	public const int	FILTER_SCHOOL_SAKURAGI			= 0x400;
	public const int	FILTER_SCHOOL_KOTYORAN			= 0x800;		
	public const int	FILTER_SCHOOL_ROZARIO			= 0x1000;	
	public const int	FILTER_SCHOOL_KIKYOU			= 0x2000;	
	public const int	FILTER_SCHOOL_HIMAWARI			= 0x4000;	
	public const int	FILTER_SCHOOL_ALL				= 0x7f00;

	public const int	FILTER_RARE_BIT_OFFSET			= 16;					// レア度
	/// <summary>
	/// Rarity bits are shifted by 16, so FILTER_RARE_R, for example, is 0x4 &lt;&lt; 16 = 0x40000.
	/// </summary>
	public const int	FILTER_RARE_N					= (0x1  << 16);
	public const int	FILTER_RARE_HN					= (0x2  << 16);
	public const int	FILTER_RARE_R					= (0x4  << 16);
	public const int	FILTER_RARE_SR					= (0x8  << 16);
	public const int	FILTER_RARE_UR					= (0x10 << 16);
	public const int	FILTER_RARE_PR					= (0x20 << 16);
	public const int	FILTER_RARE_ALL					= (0x3F << 16);

	/// <summary>
	/// Since the groups do not overlap, the sum equals their OR: 0x7 + 0x70 + 0x7F00 + 0x3F0000 =
	/// 0x3F7F77, the value CheckFilterKey returns when no bit is set.
	/// </summary>
	public const	int	FILTER_ALL						= (FILTER_YEAR_ALL + FILTER_ATTR_ALL + FILTER_SCHOOL_ALL + FILTER_RARE_ALL);


	
	/// <summary>
	/// These strings are the keys of both comparator dictionaries; each one named in SORT_TABLE
	/// must have an entry in both, or the dictionary lookup throws.
	/// </summary>
	public 	const	string	SORT_KEY_TAKE_HIGH			= "SORT_01_TAKE_HIGH";		// 取得順	（大きい順）
	public 	const	string	SORT_KEY_TAKE_LOW			= "SORT_02_TAKE_LOW";		// 取得順	（小さい順）
	public 	const	string	SORT_KEY_NAME_LOW			= "SORT_03_NAME_LOW";		// 名前		（小さい順）
	public 	const	string	SORT_KEY_NAME_HIGH			= "SORT_04_NAME_HIGH";		// 名前		（大きい順）
	public 	const	string	SORT_KEY_RARITY_HIGH		= "SORT_05_RARITY_HIGH";	// レア度	（大きい順）
	public 	const	string	SORT_KEY_RARITY_LOW			= "SORT_06_RARITY_LOW";		// レア度	（小さい順）
	public 	const	string	SORT_KEY_COST_HIGH			= "SORT_07_COST_HIGH";		// コスト	（大きい順）
	public 	const	string	SORT_KEY_COST_LOW			= "SORT_08_COST_LOW";		// コスト	（小さい順）
	public 	const	string	SORT_KEY_TOTAL_PARA_HIGH	= "SORT_09_TOTAL_PARA_HIGH";// 合計ステータス（大きい順）
	public 	const	string	SORT_KEY_TOTAL_PARA_LOW		= "SORT_10_TOTAL_PARA_LOW";	// 合計ステータス（小さい順）
	public 	const	string	SORT_KEY_VIT_PARA_HIGH		= "SORT_11_VIT_PARA_HIGH";	// 体力		（大きい順）
	public 	const	string	SORT_KEY_VIT_PARA_LOW		= "SORT_12_VIT_PARA_LOW";	// 体力		（小さい順）
	public 	const	string	SORT_KEY_INT_PARA_HIGH		= "SORT_13_INT_PARA_HIGH";	// 協調性	（大きい順）
	public 	const	string	SORT_KEY_INT_PARA_LOW		= "SORT_14_INT_PARA_LOW";	// 協調性	（小さい順）
	public 	const	string	SORT_KEY_CHR_PARA_HIGH		= "SORT_15_CHR_PARA_HIGH";	// 性格		（大きい順）
	public 	const	string	SORT_KEY_CHR_PARA_LOW		= "SORT_16_CHR_PARA_LOW";	// 性格		（小さい順）
	public 	const	string	SORT_KEY_LEVEL_HIGH			= "SORT_17_LEVEL_HIGH";		// レベル	（大きい順）
	public 	const	string	SORT_KEY_LEVEL_LOW			= "SORT_18_LEVEL_LOW";		// レベル	（小さい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_HIGH	= "SORT_19_SKILL_LEVEL_HIGH";// スキルLV（大きい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_LOW	= "SORT_20_SKILL_LEVEL_LOW";// スキルLV（小さい順）
	public 	const	string	SORT_KEY_TOKIMEKI_RANK_HIGH	= "SORT_21_TOKIMEKI_RANK_HIGH";	// ときめきランク（大きい順）
	public 	const	string	SORT_KEY_TOKIMEKI_RANK_LOW	= "SORT_22_TOKIMEKI_RANK_LOW"; // ときめきランク（小さい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_FRONT_HIGH	 = "SORT_23_SKILL_LEVEL_FRONT_HIGH"; // 奥義LV（大きい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_FRONT_LOW	 = "SORT_24_SKILL_LEVEL_FRONT_LOW";	 // 奥義LV（小さい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_BACK_HIGH	 = "SORT_25_SKILL_LEVEL_BACK_HIGH";	 // フィッシュスキルLV（大きい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_BACK_LOW	 = "SORT_26_SKILL_LEVEL_BACK_LOW";	 // フィッシュスキルLV（小さい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_SUPPORT_HIGH = "SORT_27_SKILL_LEVEL_SUPPORT_HIGH"; // アシストスキルLV（大きい順）
	public 	const	string	SORT_KEY_SKILL_LEVEL_SUPPORT_LOW  = "SORT_28_SKILL_LEVEL_SUPPORT_LOW";  // アシストスキルLV（小さい順）
	
	/// <summary>
	/// Set only at the end of setupInitialCondition; every public method checks it before touching
	/// the table or the dictionaries.
	/// </summary>
	static bool						is_init = false;
	
	/// <summary>
	/// Comparators for MPlayerCard lists, filled in setupInitialCondition.
	/// </summary>
	private	static	Dictionary< string, Comparison< MPlayerCard > > m_compares;	
	/// <summary>
	/// Comparators for JSON card lists, filled in setupInitialCondition; most read stats from the
	/// master card rather than from the record itself.
	/// </summary>
	private static Dictionary< string, Comparison< JSON.JsonParse             > > m_comparesJson;	

	/// <summary>
	/// Stays null until setup; indexed as [order, sort type].
	/// </summary>
	private	static	string[,]	SORT_TABLE = null;
	
	/// <summary>
	/// Must run before correctSortKey or correctSortKeyJson, which index the table and dictionaries
	/// built here without checking.
	/// </summary>
	static void setupInitialCondition(){
		// The explicit dimensions must match the initializer, so adding a SORT_TYPE without adding
		// a key to both rows will not compile.
		SORT_TABLE = new string[(int)SORT_ORDER_TYPE.SORT_ORDER_TYPE_MAX, (int)SORT_TYPE.SORT_TYPE_MAX]{
			{	// 降順
				SORT_KEY_TAKE_HIGH,							// 取得順
				SORT_KEY_NAME_HIGH,							// 名前
				SORT_KEY_RARITY_HIGH,						// レア度
				SORT_KEY_COST_HIGH,							// コスト
				SORT_KEY_TOTAL_PARA_HIGH,					// 合計ステータス
				SORT_KEY_VIT_PARA_HIGH,						// 体力
				SORT_KEY_INT_PARA_HIGH,						// 協調性
				SORT_KEY_CHR_PARA_HIGH,						// 性格
				SORT_KEY_LEVEL_HIGH,						// レベル
				SORT_KEY_SKILL_LEVEL_HIGH,					// スキルLV
				SORT_KEY_TOKIMEKI_RANK_HIGH,				// ときめきランク
				SORT_KEY_SKILL_LEVEL_FRONT_HIGH,		  // 奥義LV
				SORT_KEY_SKILL_LEVEL_BACK_HIGH,			  // フィッシュスキルLV
				SORT_KEY_SKILL_LEVEL_SUPPORT_HIGH		  // アシストスキルLV
			},
			{	// 昇順
				SORT_KEY_TAKE_LOW,							// 取得順
				SORT_KEY_NAME_LOW,							// 名前
				SORT_KEY_RARITY_LOW,						// レア度
				SORT_KEY_COST_LOW,							// コスト
				SORT_KEY_TOTAL_PARA_LOW,					// 合計ステータス
				SORT_KEY_VIT_PARA_LOW,						// 体力
				SORT_KEY_INT_PARA_LOW,						// 協調性
				SORT_KEY_CHR_PARA_LOW,						// 性格
				SORT_KEY_LEVEL_LOW,							// レベル
				SORT_KEY_SKILL_LEVEL_LOW,					// スキルLV
				SORT_KEY_TOKIMEKI_RANK_LOW,					// ときめきランク
				SORT_KEY_SKILL_LEVEL_FRONT_LOW, 	// 奥義LV
				SORT_KEY_SKILL_LEVEL_BACK_LOW,		// フィッシュスキルLV
				SORT_KEY_SKILL_LEVEL_SUPPORT_LOW	// アシストスキルLV
			},
		};

		// A negative result puts x first. Each HIGH comparator subtracts x from y and each LOW
		// comparator subtracts y from x, which flips the order.
		m_compares = new Dictionary<string, Comparison<MPlayerCard>>();
		
		// Acquisition order compares the Create values directly, with no tie-break.
		m_compares[SORT_KEY_TAKE_HIGH] 		= (MPlayerCard x, MPlayerCard y)=>{return (int)(y.Create - x.Create);};		// 取得順	（大きい順）
		m_compares[SORT_KEY_TAKE_LOW] 		= (MPlayerCard x, MPlayerCard y)=>{return (int)(x.Create - y.Create);};		// 取得順	（小さい順）
		// For object lists the name sort compares CharaID numbers and has no tie-break.
		m_compares[SORT_KEY_NAME_LOW] 		= (MPlayerCard x, MPlayerCard y)=>{return x.CharaID - y.CharaID;};				// 名前		（小さい順）
		m_compares[SORT_KEY_NAME_HIGH] 		= (MPlayerCard x, MPlayerCard y)=>{return y.CharaID - x.CharaID;};				// 名前		（大きい順）
		// Ties on the primary key fall through to sortByTakeKey, which orders by Create.
		m_compares[SORT_KEY_RARITY_HIGH] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(y.Rarity - x.Rarity, x, y);};	// レア度	（大きい順）
		m_compares[SORT_KEY_RARITY_LOW] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(x.Rarity - y.Rarity, x, y);};	// レア度	（小さい順）
		m_compares[SORT_KEY_COST_HIGH] 		= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(y.Cost - x.Cost, x, y);};		// コスト	（大きい順）
		m_compares[SORT_KEY_COST_LOW] 		= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(x.Cost - y.Cost, x, y);};		// コスト	（小さい順）
		// The total is Int + Vit + Chr. For example, totals 30 and 45 under HIGH give 45 - 30 = 15
		// when x is the 30 card, so the 45 card comes first.
		m_compares[SORT_KEY_TOTAL_PARA_HIGH]= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((y.Int+y.Vit+y.Chr) - (x.Int+x.Vit+x.Chr), x, y);};		// 合計ステータス（大きい順）
		m_compares[SORT_KEY_TOTAL_PARA_LOW] = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((x.Int+x.Vit+x.Chr) - (y.Int+y.Vit+y.Chr), x, y);};		// 合計ステータス（小さい順）
		m_compares[SORT_KEY_VIT_PARA_HIGH] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(y.Vit - x.Vit, x, y);};			// 体力		（大きい順）
		m_compares[SORT_KEY_VIT_PARA_LOW] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(x.Vit - y.Vit, x, y);};			// 体力		（小さい順）
		m_compares[SORT_KEY_INT_PARA_HIGH] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((y.Int - x.Int), x, y);};		// 協調性	（大きい順）
		m_compares[SORT_KEY_INT_PARA_LOW] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((x.Int - y.Int), x, y);};		// 協調性	（小さい順）
		m_compares[SORT_KEY_CHR_PARA_HIGH] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(y.Chr - x.Chr, x, y);};			// 性格		（大きい順）
		m_compares[SORT_KEY_CHR_PARA_LOW] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(x.Chr - y.Chr, x, y);};			// 性格		（小さい順）
		m_compares[SORT_KEY_LEVEL_HIGH] 	= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(y.Level - x.Level, x, y);};	// レベル	（大きい順）
		m_compares[SORT_KEY_LEVEL_LOW] 		= (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(x.Level - y.Level, x, y);};	// レベル	（小さい順）
		m_compares[SORT_KEY_SKILL_LEVEL_HIGH] = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((y.AbilityLevel - x.AbilityLevel), x, y);};	// スキルLV（大きい順）
		m_compares[SORT_KEY_SKILL_LEVEL_LOW]  = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((x.AbilityLevel - y.AbilityLevel), x, y);};	// スキルLV（小さい順）
		
		m_compares[SORT_KEY_TOKIMEKI_RANK_HIGH] = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(y.Rank - x.Rank, x, y);};	// ときめきランク（大きい順）
		m_compares[SORT_KEY_TOKIMEKI_RANK_LOW]  = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey(x.Rank - y.Rank, x, y);};	// ときめきランク（小さい順）
 
		m_compares[SORT_KEY_SKILL_LEVEL_FRONT_HIGH]   = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((y.AbilityLevelFront - x.AbilityLevelFront), x, y);};	// 奥義LV（大きい順）
		m_compares[SORT_KEY_SKILL_LEVEL_FRONT_LOW]    = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((x.AbilityLevelFront - y.AbilityLevelFront), x, y);};	// 奥義LV（小さい順）
		m_compares[SORT_KEY_SKILL_LEVEL_BACK_HIGH]    = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((y.AbilityLevelBack - x.AbilityLevelBack), x, y);};		// フィッシュスキルLV（大きい順）
		m_compares[SORT_KEY_SKILL_LEVEL_BACK_LOW]     = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((x.AbilityLevelBack - y.AbilityLevelBack), x, y);};		// フィッシュスキルLV（小さい順）
		m_compares[SORT_KEY_SKILL_LEVEL_SUPPORT_HIGH] = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((y.AbilityLevel - x.AbilityLevel), x, y);};		// アシストスキルLV（大きい順）
		m_compares[SORT_KEY_SKILL_LEVEL_SUPPORT_LOW]  = (MPlayerCard x, MPlayerCard y)=>{return sortByTakeKey((x.AbilityLevel - y.AbilityLevel), x, y);};		// アシストスキルLV（小さい順）
		
		
		
		
		// Same keys as m_compares, but the values come from JSON records and from the master card
		// found by Card().
		m_comparesJson = new Dictionary< string, Comparison< JSON.JsonParse > >();
		 
		// Acquisition order is a string comparison of "created_at", so the ordering is that of the
		// text, not of a parsed date.
		m_comparesJson[SORT_KEY_TAKE_HIGH] 		= (JSON.JsonParse x, JSON.JsonParse y)=>{return string.Compare(y["created_at"].ToString(), x["created_at"].ToString());};		// 取得順	（大きい順）
		m_comparesJson[SORT_KEY_TAKE_LOW] 		= (JSON.JsonParse x, JSON.JsonParse y)=>{return string.Compare(x["created_at"].ToString(), y["created_at"].ToString());};		// 取得順	（小さい順）
		// The JSON name sort compares the master character's "ruby" string instead of an ID.
		m_comparesJson[SORT_KEY_NAME_LOW] 		= (JSON.JsonParse x, JSON.JsonParse y)=>{return string.Compare(Card(x).Charactor.Data["ruby"].ToString(),	 Card(y).Charactor.Data["ruby"].ToString());};		// 名前		（小さい順）
		m_comparesJson[SORT_KEY_NAME_HIGH] 		= (JSON.JsonParse x, JSON.JsonParse y)=>{return string.Compare(Card(y).Charactor.Data["ruby"].ToString(),	 Card(x).Charactor.Data["ruby"].ToString());};		// 名前		（大きい順）
		// Rarity, cost and the stats are read from the master card's Data as ints; ties fall
		// through to sortByTakeKeyJson.
		m_comparesJson[SORT_KEY_RARITY_HIGH] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(y).Data["rarity_id"].ToInt() - Card(x).Data["rarity_id"].ToInt(), x, y);};	// レア度	（大きい順）
		m_comparesJson[SORT_KEY_RARITY_LOW] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(x).Data["rarity_id"].ToInt() - Card(y).Data["rarity_id"].ToInt(), x, y);};	// レア度	（小さい順）
		m_comparesJson[SORT_KEY_COST_HIGH] 		= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(y).Data["cost"].ToInt() - Card(x).Data["cost"].ToInt(), x, y);};				// コスト	（大きい順）
		m_comparesJson[SORT_KEY_COST_LOW] 		= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(x).Data["cost"].ToInt() - Card(y).Data["cost"].ToInt(), x, y);};				// コスト	（小さい順）
		// Sums p_int, p_vit and p_chr of each master card before subtracting, the same as the
		// object total sort.
		m_comparesJson[SORT_KEY_TOTAL_PARA_HIGH]= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson((Card(y).Data["p_int"].ToInt()+Card(y).Data["p_vit"].ToInt()+Card(y).Data["p_chr"].ToInt()) - (Card(x).Data["p_int"].ToInt()+Card(x).Data["p_vit"].ToInt()+Card(x).Data["p_chr"].ToInt()), x, y);};		// 合計ステータス（大きい順）
		m_comparesJson[SORT_KEY_TOTAL_PARA_LOW] = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson((Card(x).Data["p_int"].ToInt()+Card(x).Data["p_vit"].ToInt()+Card(x).Data["p_chr"].ToInt()) - (Card(y).Data["p_int"].ToInt()+Card(y).Data["p_vit"].ToInt()+Card(y).Data["p_chr"].ToInt()), x, y);};		// 合計ステータス（小さい順）
		m_comparesJson[SORT_KEY_VIT_PARA_HIGH] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(y).Data["p_vit"].ToInt() - Card(x).Data["p_vit"].ToInt(), x, y);};			// 体力		（大きい順）
		m_comparesJson[SORT_KEY_VIT_PARA_LOW] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(x).Data["p_vit"].ToInt() - Card(y).Data["p_vit"].ToInt(), x, y);};			// 体力		（小さい順）
		m_comparesJson[SORT_KEY_INT_PARA_HIGH] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(y).Data["p_int"].ToInt() - Card(x).Data["p_int"].ToInt(), x, y);};		// 協調性	（大きい順）
		m_comparesJson[SORT_KEY_INT_PARA_LOW] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(x).Data["p_int"].ToInt() - Card(y).Data["p_int"].ToInt(), x, y);};		// 協調性	（小さい順）
		m_comparesJson[SORT_KEY_CHR_PARA_HIGH] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(y).Data["p_chr"].ToInt() - Card(x).Data["p_chr"].ToInt(), x, y);};		// 性格		（大きい順）
		m_comparesJson[SORT_KEY_CHR_PARA_LOW] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(Card(x).Data["p_chr"].ToInt() - Card(y).Data["p_chr"].ToInt(), x, y);};		// 性格		（小さい順）
		
		m_comparesJson[SORT_KEY_LEVEL_HIGH] 	= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};				// レベル	（大きい順）
		m_comparesJson[SORT_KEY_LEVEL_LOW] 		= (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};				// レベル	（小さい順）
		m_comparesJson[SORT_KEY_SKILL_LEVEL_HIGH] = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};					// スキルLV（大きい順）
		m_comparesJson[SORT_KEY_SKILL_LEVEL_LOW]  = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};					// スキルLV（小さい順）
		
		m_comparesJson[SORT_KEY_TOKIMEKI_RANK_HIGH] = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};	// ときめきランク（大きい順）
		m_comparesJson[SORT_KEY_TOKIMEKI_RANK_LOW]  = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};	// ときめきランク（小さい順）
 
		m_comparesJson[SORT_KEY_SKILL_LEVEL_FRONT_HIGH]   = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};	// 奥義LV（大きい順）
		m_comparesJson[SORT_KEY_SKILL_LEVEL_FRONT_LOW]    = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};	// 奥義LV（小さい順）
		m_comparesJson[SORT_KEY_SKILL_LEVEL_BACK_HIGH]    = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};		// フィッシュスキルLV（大きい順）
		m_comparesJson[SORT_KEY_SKILL_LEVEL_BACK_LOW]     = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};		// フィッシュスキルLV（小さい順）
		m_comparesJson[SORT_KEY_SKILL_LEVEL_SUPPORT_HIGH] = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};		// アシストスキルLV（大きい順）
		m_comparesJson[SORT_KEY_SKILL_LEVEL_SUPPORT_LOW]  = (JSON.JsonParse x, JSON.JsonParse y)=>{return sortByTakeKeyJson(0, x, y);};		// アシストスキルLV（小さい順）
		
		// Set last, so the guard in the public methods stays false until both dictionaries are
		// complete.
		is_init					= true;
	}
	
	// ソートキー
	private static Comparison<MPlayerCard> correctSortKey(int sortType, int sortOrderType)
	{
		// An out-of-range sort type falls back to acquisition order.
		if(sortType < 0 || sortType >= (int)SORT_TYPE.SORT_TYPE_MAX){
			sortType = (int)SORT_TYPE.SORT_TYPE_TAKE;
		}
		
		// An out-of-range order falls back to descending. For example, sortType 99 with order 5
		// resolves to SORT_TABLE[0,0], SORT_KEY_TAKE_HIGH.
		if(sortOrderType < 0 || sortOrderType >= (int)SORT_ORDER_TYPE.SORT_ORDER_TYPE_MAX){
			sortOrderType = (int)SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
		}
		// Throws if setup has not run, since SORT_TABLE and m_compares are still null.
		return m_compares[SORT_TABLE[sortOrderType, sortType]];	
	}
	
	// ソートキー
	private static Comparison<JSON.JsonParse> correctSortKeyJson(int sortType, int sortOrderType)
	{
		if(sortType < 0 || sortType >= (int)SORT_TYPE.SORT_TYPE_MAX){
			sortType = (int)SORT_TYPE.SORT_TYPE_TAKE;
		}
		
		if(sortOrderType < 0 || sortOrderType >= (int)SORT_ORDER_TYPE.SORT_ORDER_TYPE_MAX){
			sortOrderType = (int)SORT_ORDER_TYPE.SORT_ORDER_TYPE_DOWN;
		}
		// Same fallback rules as correctSortKey, but reads the JSON comparator dictionary.
		return m_comparesJson[SORT_TABLE[sortOrderType, sortType]];	
	}
	
	/*
	 * ソートキーの第2優先順としての、取得順によるソート
	 */
	private static int sortByTakeKey(int compare, MPlayerCard x, MPlayerCard y)
	{
		// The tie-break is always ascending Create, whatever the direction of the primary key.
		if(compare == 0)
		{
			// For example, two rarity-4 cards with Create 10 and 25 under RARITY_HIGH give 0, then
			// 10 - 25 = -15, so the Create 10 card comes first.
			return (int)(x.Create - y.Create) ;
		}
		
		return compare;
	}
	/*
	 * ソートキーの第2優先順としての、取得順によるソート
	 */
	private static int sortByTakeKeyJson(int compare, JSON.JsonParse x, JSON.JsonParse y)
	{
		if(compare == 0)
		{
			// The JSON tie-break is always ascending "created_at" text, whatever the direction of
			// the primary key.
			return string.Compare(x["created_at"].ToString(), y["created_at"].ToString());
		}
		
		return compare;
	}
	
	/// データもらったからプレイヤーじゃなくてマスタから情報取る
	static MCard Card(JSON.JsonParse data)
	{
		// Looks up the master card by the record's "entity_value", so JSON sorting and filtering
		// use master data.
		var cardId = data["entity_value"].ToInt();
		return MCard.Get(cardId);
	}

	// フィルタとソートキーの解析、処理呼び出し
	public static	List< MPlayerCard >	filterAndSortCardList(ref PlayerCardFilterParameter parameter, List<MPlayerCard> base_list)
	{
		// Lazy setup guard; the same check appears in every public entry point.
		if(!is_init)	setupInitialCondition();
		// This may return base_list itself, or base_list after the parameter's filter key is
		// reset, so the Sort below can reorder the caller's list in place.
		List<MPlayerCard> ret = filterCardList(ref parameter, base_list);
		
		
		// The enum fields are cast to int so that correctSortKey can range-check them and fall
		// back when they are out of range.
		ret.Sort(correctSortKey((int)parameter.sortType, (int)parameter.sortOrderType));
		return ret;
	}
	// フィルタ
	public static List<MPlayerCard> filterCardList(ref PlayerCardFilterParameter parameter, List<MPlayerCard> base_list){
		if(!is_init)	setupInitialCondition();
		// Only used when a filter applies; in the other branches it is replaced by base_list.
		List<MPlayerCard>	ret	= new List<MPlayerCard>();
		
		// Normalises the key so that any group with no bit selected counts as fully selected.
		int filterKey = CheckFilterKey(parameter.filterKey);
		// Only the exact full mask skips filtering. A key that has every bit set in some groups
		// and none in others also normalises to this value.
		if(filterKey == PlayerCardSort.FILTER_ALL)
		{
			// すべてを選択する場合は全体を選択しているので、そのまま渡す
			ret = base_list;
		}
		else
		{
			// Keeps the order of base_list; sorting happens afterwards in filterAndSortCardList.
			foreach(var card in base_list)
			{
				// Filters on the master data reached through card.Card, not on the player card's
				// own stats.
				if(FilterBase(filterKey, card.Card))
				{
					ret.Add(card);
				}
			}
			// だめだった場合、NONE_LISTポップアップで失敗したことを知らす
			if(ret.Count == 0)
			{
				GetText locale_text = new GetText("playerCardSort");
				Singleton<PopupManager>.instance.showPopup(locale_text["NONE_LIST"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, "", null, null);
				// The reset goes through ref, so the caller's parameter shows no filter from now
				// on; 0 normalises to FILTER_ALL on the next call.
				parameter.filterKey = 0;	// 全体を有効化
				// When nothing passes, the whole unfiltered list is returned instead of an empty
				// one.
				ret = base_list;
			}
		}
		return ret;
	}
	
	// フィルタとソートキーの解析、処理呼び出し
	public static	List< JSON.JsonParse >	filterAndSortCardList(ref PlayerCardFilterParameter parameter, List<JSON.JsonParse> base_list)
	{
		if(!is_init)	setupInitialCondition();
		// Same flow as the MPlayerCard overload, but each record's master card is found through
		// Card().
		List<JSON.JsonParse> ret = filterCardList(ref parameter, base_list);
		// Uses the JSON comparators, chosen with the same fallbacks for out-of-range values.
		ret.Sort(correctSortKeyJson((int)parameter.sortType, (int)parameter.sortOrderType));
		return ret;
	}
	// フィルタ
	public static List<JSON.JsonParse> filterCardList(ref PlayerCardFilterParameter parameter, List<JSON.JsonParse> base_list){
		if(!is_init)	setupInitialCondition();
		// Only used when a filter applies; otherwise base_list is returned directly.
		List<JSON.JsonParse>	ret	= new List<JSON.JsonParse>();

		int filterKey = CheckFilterKey(parameter.filterKey);
		if(filterKey == PlayerCardSort.FILTER_ALL)
		{
			// すべてを選択する場合は全体を選択しているので、そのまま渡す
			ret = base_list;
		}
		else
		{
			if(filterKey != PlayerCardSort.FILTER_ALL)
			{
				foreach(var card in base_list)
				{
					// A master lookup is done for each record in the list.
					var c = Card(card);
					if(FilterBase(filterKey, c))
					{
						ret.Add(card);
					}
				}				
			}
			// だめだった場合、NONE_LISTポップアップで失敗したことを知らす
			if(ret.Count == 0)
			{
				GetText locale_text = new GetText("playerCardSort");
				Singleton<PopupManager>.instance.showPopup(locale_text["NONE_LIST"].ToString(), Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK, "", null, null);
				// As in the other overload, the caller's filter key is cleared through ref and the
				// full list is returned.
				parameter.filterKey = 0;	// 全体を有効化
				ret = base_list;
			}
		}
		return ret;
	}
	
	// フィルタキーの更新
	private static int CheckFilterKey(int filterKey)
	{
		// Built group by group, so the result always has at least one bit set in each of the four
		// groups.
		int	ret		= 0;
		// Worked example: input 0x2 (year 2 only) keeps 0x2 and fills attributes 0x70, schools
		// 0x7F00 and rarities 0x3F0000, giving 0x3F7F72.
		if( (filterKey & (FILTER_YEAR_ALL)) == 0 )
		{
			// 学年が未チェックの場合は、学年のすべてを選んだと解釈
			ret		|= FILTER_YEAR_ALL;
		}
		else
		{
			// Keeps only the year bits, which drops any bit of the input that lies outside the
			// four group masks.
			ret		|= filterKey & (FILTER_YEAR_ALL);
		}
		
		if( (filterKey & (FILTER_ATTR_ALL)) == 0 )
		{
			// 属性が未チェックの場合は、属性のすべてを選んだと解釈
			ret				|= FILTER_ATTR_ALL;
		}
		else
		{
			ret		|= filterKey & (FILTER_ATTR_ALL);
		}
		
		if( (filterKey & (FILTER_SCHOOL_ALL)) == 0 )
		{
			// 学校が未チェックの場合は、学校のすべてを選んだと解釈
			ret				|= FILTER_SCHOOL_ALL;
		}
		else
		{
			ret		|= filterKey & (FILTER_SCHOOL_ALL);
		}
		
		// Rarity is handled like the other groups: no rarity bit means every rarity.
		if( (filterKey & (FILTER_RARE_ALL)) == 0 )
		{
			// レア度が未チェックの場合は、レア度のすべてを選んだと解釈
			ret				|= FILTER_RARE_ALL;
		}
		else
		{
			ret		|= filterKey & (FILTER_RARE_ALL);
		}
		
		// Fed to FilterBase, which expects each group in it to be non-empty.
		return ret;
	}
	
	// キー絞り込み
	private static bool FilterBase(int filterKey, MCard card)
	{
		// Collects exactly one bit per group for this card, four bits in all if every switch
		// matches.
		int checkKey	= 0;
		
		// 学年フィルタ
		switch(card.Charactor.Data["element_id"].ToInt()){
		// Maps the character's "element_id" to a year bit by value, not by shifting.
		case YEAR_1:
			checkKey |= FILTER_YEAR_1;
			break;
		case YEAR_2:
			checkKey |= FILTER_YEAR_2;
			break;
		case YEAR_3:
			checkKey |= FILTER_YEAR_3;
			break;
		default:										// 学年データが既定に無かったら、そこで終了
			return false;
		}
		
		// 属性フィルタ
		switch(card.Data["param_type"].ToInt()){
		// Maps "param_type" to an attribute bit; a card with any other value fails the filter.
		case PARAM_TYPE_EXERCISE:
			checkKey |= FILTER_ATTR_EXERCISE;
			break;
		case PARAM_TYPE_INTELLECT:
			checkKey |= FILTER_ATTR_INTELLECT;
			break;
		case PARAM_TYPE_SENSITYVITY:
			checkKey |= FILTER_ATTR_SENSITYVITY;
			break;
		default:										// 属性データが既定に無かったら、そこで終了
			return false;
		}
		
		// 所属学校フィルタ
		switch(card.Charactor.Data["group_id"].ToInt()){
		// Maps the character's "group_id" to its school bit; an unknown school fails the filter.
		case SCHOOL_TSUBAKI:	
			checkKey |= FILTER_SCHOOL_TSUBAKI;			// 椿女学園
			break;
		case SCHOOL_YURI:	
			checkKey |= FILTER_SCHOOL_YURI;				// 百合学園
			break;
		case SCHOOL_SAKURAGI:	
			checkKey |= FILTER_SCHOOL_SAKURAGI;			// 櫻木女子校
			break;
		case SCHOOL_KOTYORAN:	
			checkKey |= FILTER_SCHOOL_KOTYORAN;			// 琴調学院
			break;
		case SCHOOL_ROZARIO:	
			checkKey |= FILTER_SCHOOL_ROZARIO;			// 聖ロザリオ学院
			break;
		case SCHOOL_KIKYOU:	
			checkKey |= FILTER_SCHOOL_KIKYOU;			// 翔沙学院
			break;
		case SCHOOL_HIMAWARI:	
			checkKey |= FILTER_SCHOOL_HIMAWARI;			// 向日葵台高校
			break;
		default:										// 所属学校データが既定に無かったら、そこで終了
			return false;
		}
		
		// レア度フィルタ
		switch(card.Data["rarity_id"].ToInt()){
		// Maps "rarity_id" 1 to 6 onto bits 16 to 21; any other value fails the filter.
		case RARITY_NOMAL:
			checkKey |= FILTER_RARE_N;
			break;
		case RARITY_HIGHNOMAL:
			checkKey |= FILTER_RARE_HN;
			break;
		case RARITY_RARE:
			checkKey |= FILTER_RARE_R;
			break;
		case RARITY_SRARE:
			checkKey |= FILTER_RARE_SR;
			break;
		case RARITY_URARE:
			checkKey |= FILTER_RARE_UR;
			break;
		case RARITY_PRARE:
			checkKey |= FILTER_RARE_PR;
			break;
		default:										// レア度データが既定に無かったら、そこで終了
			return false;
		}
		
		// 選択したフィルタにひっかったかをﾁｪｯｸ
		if((filterKey & checkKey) != checkKey)
		{
			// A card passes only if all four of its bits are selected. With the mask 0x3F7F72 from
			// CheckFilterKey, a year-2 card passes, while a year-1 card fails because bit 0x1 is
			// not set.
			return false;
		}
		
		// Returned only when the card's year, attribute, school and rarity are all selected.
		return true;
	}
}
