/*
 * Shared enums, a combo bit map, a digit renderer and a random source for the boss battle.
 * ComboCheckBit gives each ComboKey its own bit (1 << key), so a set of matching attributes fits
 * in one int, and ComboKeyCheckBitMap looks the bit up by key. SetNumbers draws an integer with
 * per-digit textures on an LWF movie, choosing the frame by digit count. GetRandom wraps one
 * System.Random that is shared by all callers and seeded from the clock.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BossBattleUtils
{
	/// <summary>
	/// Values 0, 1 and 2. BossSkillParam reads effect_param for any value above 0.
	/// </summary>
	public enum BossAttackType
	{
		BossAttackType_Normal  = 0x00 ,
		BossAttackType_Debuff	,
		BossAttackType_Healing		,
	}

	/// <summary>
	/// Aliases share values: Debuff and Tiredness are 1, and Buff and Healing are 7. So Careless
	/// through Skillless lie between Debuff and Buff, Concentration through Skillful lie between
	/// Buff and Max, and Max is 11.
	/// </summary>
	public enum CharactorStatus
	{
		CharactorStatus_None = 0x00	,
		CharactorStatus_Debuff, CharactorStatus_Tiredness	= CharactorStatus_Debuff ,	// 疲れ
		CharactorStatus_Careless,		// 不注意
		CharactorStatus_Doze,		// うとうと
		CharactorStatus_FeelDown,	// 落ち込み
		CharactorStatus_Timid,		// 自信無い
		CharactorStatus_Skillless,	// スキルダウン
		CharactorStatus_Buff, 	CharactorStatus_Healing = CharactorStatus_Buff ,	// まきかえし
		CharactorStatus_Concentration,				// 集中
		CharactorStatus_BeConfident,				// 自信
		CharactorStatus_Skillful,					// スキルアップ
		CharactorStatus_Max,
	}

	/// <summary>
	/// BossParam casts the JSON subject number straight to this enum; values run 0 to 9, and Max is
	/// 10.
	/// </summary>
	public enum SubjectID
	{
		SubjectID_Japanese = 0x00,	// 国語
		SubjectID_Math			,	// 算数
		SubjectID_English		,	// 英語
		SubjectID_Science		,	// 理科
		SubjectID_SocialStudies	,	// 社会
		SubjectID_PhysicalEducation	,	// 体育
		SubjectID_HomeEconomics		,	// 家庭
		SubjectID_Art				,	// 図工
		SubjectID_Music				,	// 音楽
		SubjectID_Other				,	// その他
		SubjectID_Max				,
	}

	public enum ComboKey
	{
		school		= 0,		// 学年(同じ)
		element		= 1,		// 属性(同じ)
		series		= 2,		// シリーズ(同じ)
		reality		= 3,		// リアリティ(同じ)
		favotite	= 4,	// 好きな食べ物(同じ)
		visual_1	= 5,	// 見た目1(同じ)
		visual_2	= 6,	// 見た目2(同じ)
		visual_3	= 7,	// 見た目3(同じ)
		personality_1	= 8,	// 性格1(同じ)
		personality_2	= 9,	// 性格2(同じ)
		personality_3	= 10,	// 性格3(同じ)
		birth_place	= 11,	// 出身(同じ)
		club		= 12,		// 部活(同じ)
		seasons		= 13,		// 季節(同じ)
		constellation	= 14,	// 星座(同じ)
		blood_type	= 15,	// 血液型(同じ)
	}

	/// <summary>
	/// Flags enum built from ComboKey. For example, club is 12, so ComboCheck_Club is 4096, and
	/// bits combine with |.
	/// </summary>
	[System.FlagsAttribute]
	public enum ComboCheckBit
	{
		ComboCheck_None = 0x0,
		ComboCheck_School = 1 << (int)ComboKey.school,					// 学年(同じ)
		ComboCheck_Element = 1 << (int)ComboKey.element,					// 属性(同じ)
		ComboCheck_Series = 1 << (int)ComboKey.series,					// シリーズ(同じ)
		ComboCheck_Reality = 1 << (int)ComboKey.reality,					// リアリティ(同じ)
		ComboCheck_Favotite = 1 << (int)ComboKey.favotite,				// 好きな食べ物(同じ)
		ComboCheck_Visual_1 = 1 << (int)ComboKey.visual_1,				// 見た目1(同じ)
		ComboCheck_Visual_2 = 1 << (int)ComboKey.visual_2,				// 見た目2(同じ)
		ComboCheck_Visual_3 = 1 << (int)ComboKey.visual_3,				// 見た目3(同じ)
		ComboCheck_Personality_1 = 1 << (int)ComboKey.personality_1,		// 性格1(同じ)
		ComboCheck_Personality_2 = 1 << (int)ComboKey.personality_2,		// 性格2(同じ)
		ComboCheck_Personality_3 = 1 << (int)ComboKey.personality_3,		// 性格3(同じ)
		ComboCheck_BirthPlace = 1 << (int)ComboKey.birth_place,			// 出身(同じ)
		ComboCheck_Club = 1 << (int)ComboKey.club,						// 部活(同じ)
		ComboCheck_Seasons = 1 << (int)ComboKey.seasons,					// 季節(同じ)
		ComboCheck_Constellation = 1 << (int)ComboKey.constellation,		// 星座(同じ)
		ComboCheck_BloodType = 1 << (int)ComboKey.blood_type,			// 血液型(同じ)
	}

	/// <summary>
	/// Lists each ComboKey exactly once; the order of entries has no effect on lookups.
	/// </summary>
	public static Dictionary<ComboKey, ComboCheckBit> ComboKeyCheckBitMap =
		new Dictionary<ComboKey, ComboCheckBit> {

		{ComboKey.birth_place	,		ComboCheckBit.ComboCheck_BirthPlace		}, // 出身(同じ)
		{ComboKey.blood_type	,		ComboCheckBit.ComboCheck_BloodType		}, // 血液型(同じ)
		{ComboKey.club			,		ComboCheckBit.ComboCheck_Club			}, // 部活(同じ)
		{ComboKey.constellation	,		ComboCheckBit.ComboCheck_Constellation	}, // 星座(同じ)
		{ComboKey.element		,		ComboCheckBit.ComboCheck_Element		}, // 属性(同じ)
		{ComboKey.favotite		,		ComboCheckBit.ComboCheck_Favotite		}, // 好きな食べ物(同じ)
		{ComboKey.personality_1	,		ComboCheckBit.ComboCheck_Personality_1	}, // 性格1(同じ)
		{ComboKey.personality_2	,		ComboCheckBit.ComboCheck_Personality_2	}, // 性格2(同じ)
		{ComboKey.personality_3	,		ComboCheckBit.ComboCheck_Personality_3	}, // 性格3(同じ)
		{ComboKey.reality		,		ComboCheckBit.ComboCheck_Reality		}, // リアリティ(同じ)
		{ComboKey.school		,		ComboCheckBit.ComboCheck_School			}, // 学年(同じ)
		{ComboKey.seasons		,		ComboCheckBit.ComboCheck_Seasons		}, // 季節(同じ)
		{ComboKey.series		,		ComboCheckBit.ComboCheck_Series			}, // シリーズ(同じ)
		{ComboKey.visual_1		,		ComboCheckBit.ComboCheck_Visual_1		}, // 見た目1(同じ)
		{ComboKey.visual_2		,		ComboCheckBit.ComboCheck_Visual_2		}, // 見た目2(同じ)
		{ComboKey.visual_3		,		ComboCheckBit.ComboCheck_Visual_3		}, // 見た目3(同じ)

	};

	private const string numberTexturesPath = "LWF/BossBattle/number/";
	public const string numberTextureRed = "numRed";
	public const string numberTextureBlue = "numBlue";
	public const string numberTextureOrange = "numOrange";

	/// <summary>
	/// Splits val into five decimal digits and picks frame 1 to 5 by how many digits follow the
	/// first nonzero one. It then fills numberImg0 onward from the most significant digit, using
	/// path, color and digit. For example, 407 gives frame 3 with digits 4, 0 and 7, and 0 gives
	/// frame 1 with a single 0. Digits above the ten-thousands place are dropped by % 10, so 123456
	/// draws 23456.
	/// </summary>
	public static void SetNumbers(LWFParts parts, LWF.Movie mc, string color, int val)
	{
		int val0 = (val / 10000) % 10;
		int val1 = (val / 1000) % 10;
		int val2 = (val / 100) % 10;
		int val3 = (val / 10) % 10;
		int val4 = (val / 1) % 10;

		if (val0 > 0) {
			mc.GotoAndStop (5);

			parts.SetTexture ("numberImg0",  numberTexturesPath + color + val0.ToString(), mc);
			parts.SetTexture ("numberImg1",  numberTexturesPath + color + val1.ToString(), mc);
			parts.SetTexture ("numberImg2",  numberTexturesPath + color + val2.ToString(), mc);
			parts.SetTexture ("numberImg3",  numberTexturesPath + color + val3.ToString(), mc);
			parts.SetTexture ("numberImg4",  numberTexturesPath + color + val4.ToString(), mc);

		} else if (val1 > 0) {
			mc.GotoAndStop (4);

			parts.SetTexture ("numberImg0",  numberTexturesPath + color + val1.ToString(), mc);
			parts.SetTexture ("numberImg1",  numberTexturesPath + color + val2.ToString(), mc);
			parts.SetTexture ("numberImg2",  numberTexturesPath + color + val3.ToString(), mc);
			parts.SetTexture ("numberImg3",  numberTexturesPath + color + val4.ToString(), mc);

		} else if (val2 > 0) {
			mc.GotoAndStop (3);

			parts.SetTexture ("numberImg0",  numberTexturesPath + color + val2.ToString(), mc);
			parts.SetTexture ("numberImg1",  numberTexturesPath + color + val3.ToString(), mc);
			parts.SetTexture ("numberImg2",  numberTexturesPath + color + val4.ToString(), mc);

		} else if (val3 > 0) {
			mc.GotoAndStop (2);

			parts.SetTexture ("numberImg0",  numberTexturesPath + color + val3.ToString(), mc);
			parts.SetTexture ("numberImg1",  numberTexturesPath + color + val4.ToString(), mc);

		} else {
			mc.GotoAndStop (1);

			parts.SetTexture ("numberImg0",  numberTexturesPath + color + val4.ToString(), mc);
		}
	}

	/// <summary>
	/// Seeded once from the clock ticks, truncated to int.
	/// </summary>
	private static System.Random rand = new System.Random((int)System.DateTime.Now.Ticks);

	public static int GetRandom()
	{
		return rand.Next();
	}
	/// <summary>
	/// Returns 0 up to max - 1; a max of 0 gives 0.
	/// </summary>
	public static int GetRandom(int max)
	{
		return rand.Next(max);
	}
	/// <summary>
	/// min is inclusive and max exclusive.
	/// </summary>
	public static int GetRandom(int min, int max)
	{
		return rand.Next(min, max);
	}
}
