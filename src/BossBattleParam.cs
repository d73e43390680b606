/*
 * Holds static battle tuning data: five-entry arrays, so callers index them 0 to 4, plus a table
 * of combo chances and effects for each combo key. Nothing here changes at run time; other battle
 * code reads these values.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// チームコンボ用の共通パラメータクラスです。
/// </summary>
public static class BossBattleParam
{
	//バトルで使える各パラメータ情報
	public static float[] SubjectResistanceBase = {	1.4f,
													1.2f,
													1.0f,
													0.8f,
													0.6f };
	
	public static float[] SubjectSpecialEffectBase = {	0.6f,
														0.8f,
														1.0f,
														1.2f,
														1.4f };
	
	public static float[] SubjectResistanceEffect = {	1.0f,
														0.8f,
														0.6f,
														0.4f,
														0.2f };
	
	public static float[] SubjectSpecialEffectEffect = {	1.0f,
															1.2f,
															1.4f,
															1.6f,
															1.8f };
	
	/// <summary>
	/// CriticalBase and DodgeBase share the same steps; index 4 gives 100.
	/// </summary>
	public static int[] CriticalBase = {1, 2, 5, 25, 100};
	public static int[] DodgeBase = {1, 2, 5, 25, 100};
	/// <summary>
	/// Index 0 adds nothing to combo count, effect or chance; the higher indices add steadily more.
	/// </summary>
	public static int[] addMaxComboCount = {0,1,1,1,1};
	public static float[] addComboEffect = {0,0.05f,0.1f,0.15f,0.2f};
	public static int[] addComboProbability = {0,5,10,15,20};
		
	public static float[] TirednessEffect =	{0.03f, 0.06f, 0.09f, 0.12f, 0.15f};
	
	public static int[] CarelessEffect = {20, 30, 40, 50, 60};
	public static int[] TimidEffect = {1, 2, 3, 4, 4};
	public static int[] SkilllessEffect = {1, 2, 3, 4, 4};
	
	public static float[] HealingEffect = {	0.03f, 0.06f, 0.09f, 0.12f, 0.15f};
	public static int[] BeConfidentEffect = {1, 2, 3, 4, 4};
	public static int[] SkillfulEffect= {1, 2, 3, 4, 4};
	
	//スキル表示関係
	public struct ComboInfo
	{
		/// <summary>
		/// Calling this() lets a struct constructor assign auto-properties with private setters.
		/// </summary>
		public ComboInfo(int pro, float eff) : this()
		{
			probability = pro;
			effect = eff;
		}
		
		//確率
		public int probability{ get; private set; }
		//効果とか
		public float effect{ get; private set; }
	}
	
	/// <summary>
	/// Keyed by combo type; school has the highest chance at 70, and every entry has an effect of
	/// 0.01.
	/// </summary>
	public static Dictionary<BossBattleUtils.ComboKey, ComboInfo> ComboProbability = new Dictionary<BossBattleUtils.ComboKey, ComboInfo>()
	{
		{BossBattleUtils.ComboKey.school,			new ComboInfo(70, 0.01f)},
		{BossBattleUtils.ComboKey.element,			new ComboInfo(65, 0.01f)},
		{BossBattleUtils.ComboKey.series,			new ComboInfo(65, 0.01f)},
		{BossBattleUtils.ComboKey.reality,			new ComboInfo(65, 0.01f)},
		{BossBattleUtils.ComboKey.favotite,			new ComboInfo(65, 0.01f)},
		{BossBattleUtils.ComboKey.visual_1,			new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.visual_2,			new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.visual_3,			new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.personality_1,	new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.personality_2,	new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.personality_3,	new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.birth_place,		new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.club,				new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.seasons,			new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.constellation,	new ComboInfo(60, 0.01f)},
		{BossBattleUtils.ComboKey.blood_type,		new ComboInfo(60, 0.01f)}
	};
}
