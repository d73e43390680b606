/*
 * Shared constants and two path builders: voice file names, image size folder names, rarity codes,
 * reward entity codes and the voice type enumeration. GetImagePath and GetVoicePath each index a
 * static array directly, so an out-of-range value throws IndexOutOfRangeException.
 */
using UnityEngine;


public class CommonConst
{
	/// <summary>
	/// Holds 35 names in the same order as VOICE_TYPE, so a member's numeric value is its name's
	/// index; for example VOICE_TYPE_TAP_01 is 19 and entry 19 is tap1. A new voice has to go in at
	/// the same position in both.
	/// </summary>
	public readonly static string[] VOICE_FILE_NAMES = { // ボイスのファイル名（サーバーデータ・パス形式）
		"intro", "appeal", "hope", "battle", "win", "gacha",
		"comment1", "comment2", "comment3", "comment4", "comment5",
		"morning", "noon", "evening", "night",
		"grow", "love", "love_max", "evolution",
		"tap1", "tap2", "tap3", "tap4", "tap5", "tap6", "tap7", "tap8", "tap9", "tap10", // タップボイス記録しやすくしたい
		"title","angry","enjoy","glad","sad","teacher"  // 新規ボイス
	};
	
	/// <summary>
	/// The order here decides which folder each ImageSize value maps to in GetImagePath.
	/// </summary>
	public static string[] sizeStringList = {
		"Small",
		"Short",
		"Medium",
		"Large",
		"Huge"
	};
	
	public const int RARITY_NOMAL = 1;			// ノーマル
	public const int RARITY_HIGH_NOMAL = 2;		// ハイノーマル
	public const int RARITY_RARE = 3;			// レア
	public const int RARITY_S_RARE = 4;			// スーパーレア
	public const int RARITY_U_RARE = 5;			// ウルトラレア
	public const int RARITY_P_RARE = 6;			// プロモ
	
	/// <summary>
	/// An ImageSize whose int value is 2 gives Images/CardNF/Medium/rinko; values outside 0 to 4
	/// throw.
	/// </summary>
	public static string GetImagePath(ImageSize size) {
		// リンコを表示する場所の画像パスを返す
		return string.Format("Images/CardNF/{0}/rinko", CommonConst.sizeStringList[(int)size]);
	}
	
	/// <summary>
	/// 報酬アイテム種別
	/// </summary>
	public enum ENTITY_TYPE {
		/// <summary>
		/// Codes are not contiguous (2 to 4, 11, 12, 31, 32, 51, 52, 1000), so they cannot serve as
		/// array indexes.
		/// </summary>
		ENTITY_TYPE_POINT = 2,					/**< プレイヤーが持つクリスタ */
		ENTITY_TYPE_TREASURE = 3,				/**< GP */
		ENTITY_TYPE_TACTICS = 4,				/**< 戦法アイテム */
		ENTITY_TYPE_CARD = 11,					/**< キャラクター */
		ENTITY_TYPE_BUILDUPMATERIAL = 12,		/**< 強化素材 */
		ENTITY_TYPE_GASHAPON_TICKET = 31,		/**< オーブ交換券 */
		ENTITY_TYPE_RAID_GASHAPON_TICKET = 32,	/**< ハイパーオーブ交換券 */
		ENTITY_TYPE_HC = 1000,					/**< スターオーブ */
		ENTITY_TYPE_EVENT_ITEM = 51,			/**< イベントアイテム */
		ENTITY_TYPE_EVENT_POINT = 52			/**< レベルポイント */
	}
	
	public enum VOICE_TYPE {
		VOICE_TYPE_ABOUT_ME = 0,					// 自己紹介ボイス
		VOICE_TYPE_APPEAL,							// アピールボイス
		VOICE_TYPE_ASPIRATION,						// 抱負ボイス
		VOICE_TYPE_BATTLE_START,					// 戦闘開始ボイス
		VOICE_TYPE_BATTLE_WIN,						// 戦闘勝利ボイス
		VOICE_TYPE_GACHA,							// ガチャ引き当てボイス
		VOICE_TYPE_FREE_1,							// フリーボイス（ホーム画面遷移時）
		VOICE_TYPE_FREE_2,							// フリーボイス
		VOICE_TYPE_FREE_3,							// フリーボイス
		VOICE_TYPE_FREE_4,							// フリーボイス
		VOICE_TYPE_FREE_5,							// フリーボイス
		VOICE_TYPE_MONING,							// おはようボイス
		VOICE_TYPE_AFTERNOON,						// こんにちはボイス
		VOICE_TYPE_EVENING,							// こんばんはボイス
		VOICE_TYPE_NIGHT,							// おやすみボイス
		VOICE_TYPE_BUILD_UP,						// 強化（レベルアップ）中のボイス
		VOICE_TYPE_INTIMACY_MAX_ACCOMPLISHMENT,		// 親愛度（成長度）限界突破時ボイス
		VOICE_TYPE_INTIMACY_MAX,					// 親愛度最大時ボイス
		VOICE_TYPE_LIMIT_BREAK,						// リミットブレイク時ボイス
		VOICE_TYPE_TAP_01,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_02,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_03,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_04,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_05,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_06,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_07,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_08,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_09,								// ホーム画面タップ時ボイス
		VOICE_TYPE_TAP_10,								// ホーム画面タップ時ボイス
		VOICE_TYPE_EYE_CATCH,						// ホーム画面自然へんかんなど目を引くとき
		VOICE_TYPE_ANGRY,						// 怒ったとき
		VOICE_TYPE_ENJOY,						// 楽しい時
		VOICE_TYPE_GLAD,						// うれしい時
		VOICE_TYPE_SAD,						// 悲しい時
		VOICE_TYPE_TEACHER,						// 教えて
	}

public static readonly string[] NAVI_VOICE_FILE_NAMES = { // ボイスのファイル名（サーバーデータ・パス形式）
		"loginstamp"
	};
	/// <summary>
	/// NAVI_VOICE_FILE_NAMES has one entry, so only voice_type 0 is valid, giving
	/// Sound/Voice/Rinko/loginstamp.
	/// </summary>
	public static string GetVoicePath(int voice_type) {
		return string.Format("Sound/Voice/Rinko/{0}", NAVI_VOICE_FILE_NAMES[voice_type]);
	}
}
