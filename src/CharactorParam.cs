/*
 * Holds one card's battle state for a boss fight: HP, a skill-point gauge, a single timed status
 * with a level, and timed effect levels that index tables in BossBattleParam. The constructor
 * reads the card master record once, deriving max HP and the attribute values used to match
 * characters. CheckCombo compares neighbours in a list and fills each character's combo list
 * through AddCombo. CalcDamage multiplies outgoing damage by those combos, and AddDamage applies
 * incoming damage and can set a status through ChangeStatus. TurnEnd counts down every timer,
 * turns the combo count into skill points and clears the list, so combos last only one turn.
 */
using System;
using System.Collections.Generic;

public class CharactorParam
{
	
	/// <summary>
	/// A level paired with a turn countdown; lv is used as an index into BossBattleParam tables, so
	/// level 0 means the effect is inactive.
	/// </summary>
	private struct CharactorSkillEffect
	{
		public int		lv;
		public int  	leftturn;

		/// <summary>
		/// Called once per turn from TurnEnd. A countdown of 0 is left alone, so an effect set with
		/// 0 turns keeps its level indefinitely; otherwise, for example, leftturn 1 drops to 0 and
		/// lv resets to 0 in the same call.
		/// </summary>
		public void check_leftturn() {
			if(leftturn > 0) {
				leftturn--;
				if(leftturn <= 0) {
					leftturn = 0;	/*切れたらLVをリセット*/
					lv = 0;
				}
			}
		}
		
		/// <summary>
		/// A new effect only takes hold while lv is 0 or below; an active effect is neither
		/// replaced nor refreshed, even by a higher level.
		/// </summary>
		public void set_skilleffect(int new_lv, int new_turn) {
			/*現在時効果無しなら時効効果をセット*/
			if(lv <= 0) {
				lv = new_lv;
				leftturn = new_turn;
			}
		}
	}

	private MCard	data;

	/// <summary>
	/// Level of the current status, used as an index into the status effect tables, so it must stay
	/// within their bounds.
	/// </summary>
	private int		statusLV;

	/*特性系効果*/
	private CharactorSkillEffect MaxComboCount;					/*つながりの最大人数増減*/
	private CharactorSkillEffect ComboEffect;					/*つながりの数値増減*/
	private CharactorSkillEffect ComboProbability;				/*つながりの発生率*/
	public const int baseMaxComboCount = 4;						/*つながりの最大人数定数*/
	private CharactorSkillEffect Critical;						/*クリティカル発生率*/
	private CharactorSkillEffect Dodge;							/*回避発生率*/
	/// <summary>
	/// Ten slots indexed by the integer value of a SubjectID, as CalcDamage and AddDamage cast it.
	/// </summary>
	private CharactorSkillEffect[] SubjectResistanceEffect = new CharactorSkillEffect[10];			/*教科耐性*/
	private CharactorSkillEffect[] SubjectSpecialEffectEffect = new CharactorSkillEffect[10];		/*教科得意*/

	/// <summary>
	/// Base levels that index SubjectResistanceBase and SubjectSpecialEffectBase; the constructor
	/// sets every one to 2 before status modifiers shift it.
	/// </summary>
	private int[]	SubjectResistanceBaseLV = new int[10];
	private int[]	SubjectSpecialEffectBaseLV = new int[10];

	/*血液型の文字列とその値*/
	private static Dictionary<string, int> BloodMap = new Dictionary<string, int>(){{"A", 1}, {"B", 2}, {"O", 3}, {"AB", 4}};
	/// <summary>
	/// Keys connected this turn, each with a value added into the damage multiplier; filled by
	/// AddCombo and cleared in TurnEnd.
	/// </summary>
	private Dictionary<BossBattleUtils.ComboKey, float> MyComboList = new Dictionary<BossBattleUtils.ComboKey, float>();				/*つながり一覧(KizunaLVも含む)*/
	/// <summary>
	/// Attribute values compared key by key in CheckComboCore; filled once in the constructor.
	/// </summary>
	public readonly Dictionary<BossBattleUtils.ComboKey, int> ComboDataDict = new Dictionary<BossBattleUtils.ComboKey, int>();			/*つながり対象項目群*/

	/// <summary>
	/// Max HP is the sum of p_vit, p_int and p_chr, for example 10 + 20 + 30 gives 60, and the
	/// character starts at full HP with 0 of 24 SP.
	/// </summary>
	public CharactorParam(int id) {
		data = MCard.Get(id);

		/*パラメーター初期化*/
		this.maxHP	= data.Data["p_vit"].ToInt()+data.Data["p_int"].ToInt()+data.Data["p_chr"].ToInt();
		this.maxSP = 24;
		this.isDodge = false;
		this.isMiss = false;
		this.currentHP = this.maxHP;
		this.currentSP = 0;
		this.change_statusID = BossBattleUtils.CharactorStatus.CharactorStatus_None;
		this.statusID = BossBattleUtils.CharactorStatus.CharactorStatus_None;
		this.statusLV = 0;
		this.statusLeftTurn = 0;
		
		/*ゲーム固有のデータをセットする*/
		/*各種効果*/
		this.MaxComboCount.set_skilleffect(0, 0);
		// Each effect starts at level 0 with no turns, so the lookups below read index 0 of each
		// BossBattleParam table.
		this.ComboEffect.set_skilleffect(0, 0);
		this.ComboProbability.set_skilleffect(0, 0);
		this.Critical.set_skilleffect(0, 0);
		this.Dodge.set_skilleffect(0, 0);
		for(int i = 0; i < 10; i++) {
			this.SubjectResistanceBaseLV[i] = 2;
			this.SubjectSpecialEffectBaseLV[i] = 2;
			this.SubjectResistanceEffect[i].set_skilleffect(0, 0);
			this.SubjectSpecialEffectEffect[i].set_skilleffect(0, 0);
		}
		
		/*つながり*/
		ComboDataDict.Add(BossBattleUtils.ComboKey.school,			data.Charactor.Data["group_id"].ToInt()		);
		ComboDataDict.Add(BossBattleUtils.ComboKey.element,			data.Charactor.Data["element_id"].ToInt()	);
		ComboDataDict.Add(BossBattleUtils.ComboKey.series,			data.Data["series_code"].ToInt()			);
		ComboDataDict.Add(BossBattleUtils.ComboKey.reality,			data.Data["rarity_id"].ToInt()				);
		// favotite starts at 0 for every character, and CheckComboCore only links it when both
		// values are nonzero, so freshly built characters never match on it.
		ComboDataDict.Add(BossBattleUtils.ComboKey.favotite,		0											);
		ComboDataDict.Add(BossBattleUtils.ComboKey.visual_1,		data.Charactor.Data["visual_category1"].ToInt());
		ComboDataDict.Add(BossBattleUtils.ComboKey.visual_2,		data.Charactor.Data["visual_category2"].ToInt());
		ComboDataDict.Add(BossBattleUtils.ComboKey.visual_3,		data.Charactor.Data["visual_category3"].ToInt());
		ComboDataDict.Add(BossBattleUtils.ComboKey.personality_1,	data.Charactor.Data["personality_category1"].ToInt());
		ComboDataDict.Add(BossBattleUtils.ComboKey.personality_2,	data.Charactor.Data["personality_category2"].ToInt());
		ComboDataDict.Add(BossBattleUtils.ComboKey.personality_3,	data.Charactor.Data["personality_category3"].ToInt());
		ComboDataDict.Add(BossBattleUtils.ComboKey.birth_place,		data.Charactor.Data["birthplace_category"].ToInt()		);
		ComboDataDict.Add(BossBattleUtils.ComboKey.club,			data.Charactor.Data["club_category"].ToInt()			);
		ComboDataDict.Add(BossBattleUtils.ComboKey.seasons,			data.Charactor.Data["birth_season"].ToInt()				);
		
		ComboDataDict.Add(BossBattleUtils.ComboKey.constellation,	data.Charactor.Data["constellation_id"].ToInt()			);	/*星座マスター*/
		// The BloodMap lookup throws KeyNotFoundException for any blood_type string other than A,
		// B, O or AB.
		ComboDataDict.Add(BossBattleUtils.ComboKey.blood_type,		BloodMap[data.Charactor.Data["blood_type"].ToString()]	);	/*血液型マスター*/
	}
	
	public int						maxHP			{get; private set;}
	public int						maxSP			{get; private set;}
	public int						currentHP		{get; private set;}
	public int						currentSP		{get; private set;}
	public BossBattleUtils.CharactorStatus	change_statusID	{get; private set;}
	public BossBattleUtils.CharactorStatus	statusID		{get; private set;}
	public int						statusLeftTurn	{get; private set;}

	public bool						isDodge			{get; private set;}
	public bool						isMiss			{get; private set;}
	
	/// <summary>
	/// チームメンバーの最大人数を取得する
	/// </summary>
	/// <returns>
	/// 最大人数
	/// </returns>
	public int GetMaxComboCount() {
		// Table lookup by the current level, for example level 0 gives 4 plus addMaxComboCount[0];
		// CheckComboCore stops linking a pair once this many keys have connected.
		return baseMaxComboCount + BossBattleParam.addMaxComboCount[MaxComboCount.lv];
	}

	/// <summary>
	/// つながり指定した発生率を取得する
	/// </summary>
	/// <returns>
	/// 発生率
	/// </returns>
	/// <param name='base_pro'>
	/// Base_pro.
	/// </param>
	public int GetComboProbability(int base_pro, int kizunaLv ) {
		// The table bonus for the current level is added to the per-key base probability;
		// CheckComboCore compares the sum with GetRandom(100), and the link fails when the roll
		// exceeds it.
		return base_pro + BossBattleParam.addComboProbability[ComboProbability.lv];
	}

	/// <summary>
	/// つながり指定した効果値を取得する
	/// </summary>
	/// <returns>
	/// 効果値
	/// </returns>
	public float GetAddComboEffect() {
		float eff = BossBattleParam.addComboEffect[ComboEffect.lv];
		return eff;
	}

	/// <summary>
	/// 繋がっている数を取得する
	/// </summary>
	/// <returns>
	/// 繋がっている数
	/// </returns>
	public int GetComboCount() {
		// Number of distinct keys connected this turn, since AddCombo merges repeats; TurnEnd adds
		// this same count to SP.
		return MyComboList.Count;
	}

	/// <summary>
	/// バフ（精神効果）の状態か
	/// </summary>
	/// <returns>
	/// バフの状態か
	/// </returns>
	public bool isBuff() {
		// Relies on enum order: every status at or above CharactorStatus_Buff counts as a buff.
		if(BossBattleUtils.CharactorStatus.CharactorStatus_Buff <= statusID) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// デバフ（精神効果）の状態か
	/// </summary>
	/// <returns>
	/// デバフ状態か
	/// </returns>
	public bool isDebuff() {
		// Only statuses strictly between None and Buff count as debuffs, so None is neither buff
		// nor debuff.
		if(BossBattleUtils.CharactorStatus.CharactorStatus_None < statusID && statusID < BossBattleUtils.CharactorStatus.CharactorStatus_Buff) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 攻撃時の与ダメージを取得する
	/// </summary>
	/// <returns>
	/// ダメージ値
	/// </returns>
	/// <param name='boss'>
	/// Boss.
	/// </param>
	public int CalcDamage(BossParam boss) { 
		// Base damage is the attribute for the subject: p_int for the five academic subjects,
		// p_vit for physical education, and p_chr for home economics, art and music; any other
		// subject leaves it at 0.
		int	damage = 0;
		/*現在使用する教科の値を取得する*/
		switch(boss.subject) {
		case BossBattleUtils.SubjectID.SubjectID_Japanese:
		case BossBattleUtils.SubjectID.SubjectID_Math:
		case BossBattleUtils.SubjectID.SubjectID_English:
		case BossBattleUtils.SubjectID.SubjectID_Science:
		case BossBattleUtils.SubjectID.SubjectID_SocialStudies:
			damage = data.Data["p_int"].ToInt();
			break;
		case BossBattleUtils.SubjectID.SubjectID_PhysicalEducation:
			damage = data.Data["p_vit"].ToInt();
			break;
		case BossBattleUtils.SubjectID.SubjectID_HomeEconomics:
		case BossBattleUtils.SubjectID.SubjectID_Art:
		case BossBattleUtils.SubjectID.SubjectID_Music:
			damage = data.Data["p_chr"].ToInt();
			break;
		}

		/*不調「ケアレスミス」状態ならば、空振りになる*/
		if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_Careless) {
			// A miss happens when the roll exceeds CarelessEffect at the status level; it returns
			// before the combo and critical steps and sets isMiss until TurnEnd clears it.
			if(BossBattleParam.CarelessEffect[statusLV] < BossBattleUtils.GetRandom(100)) {
				isMiss = true;
				return 0;
			}
		}

		/*教科得意*/
		float rate = SubjectSpecialEffect((int)boss.subject);
		/*つながり*/
		foreach(KeyValuePair<BossBattleUtils.ComboKey, float> val in MyComboList) {
			// Each connected key multiplies the rate, for example a rate of 1.2 with a key effect
			// of 0.1, an added combo effect of 0.05 and a stored value of 0 becomes 1.2 × 1.15 =
			// 1.38.
			rate *= ( 1 + BossBattleParam.ComboProbability[val.Key].effect + GetAddComboEffect() + val.Value);
		}
		// The cast truncates, for example 25 × 1.38 = 34.5 becomes 34.
		damage = (int)((float)damage * rate);

		/*クリティカル*/
		int roll = BossBattleUtils.GetRandom(100);
		// A critical lands when the roll is at or below the table value; the damage is then scaled
		// by the boss's defense factor and truncated again.
		if(roll <= BossBattleParam.CriticalBase[Critical.lv]) {
			damage = (int)((float)damage * boss.defense);
		}

		return damage;
	}

	
	/// <summary>
	/// 教科得意（攻撃力増減）のダメージ倍率を取得する
	/// </summary>
	/// <returns>
	/// 効果値
	/// </returns>
	/// <param name='boss_subject'>
	/// 対象教科
	/// </param>
	private float SubjectSpecialEffect(int boss_subject) {
		// The subject's base level is shifted by the Timid or BeConfident table at the status
		// level, then clamped and used to read SubjectSpecialEffectBase, which is multiplied by
		// the table entry for this subject's timed effect level.
		int reality = SubjectSpecialEffectBaseLV[boss_subject];
		/*不調「知識不足」か「バカ」状態ならば、教科得意効果が減少する*/
		if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_Timid) {
			reality -= BossBattleParam.TimidEffect[statusLV];
		}
		/*バフ「自身満々」状態ならば、教科得意効果が増幅する*/
		else if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_BeConfident) {
			reality += BossBattleParam.BeConfidentEffect[statusLV];
		}
		// Clamping keeps the index inside the table, for example level 7 on a five-entry table
		// becomes 4, and base 2 minus 3 becomes -1 and is raised to 0.
		if(reality >= BossBattleParam.SubjectSpecialEffectBase.Length) {
			reality = BossBattleParam.SubjectSpecialEffectBase.Length-1;
		}
		else if(reality < 0) {
			reality = 0;
		}

		/*補正値を算出する*/
		float effect = BossBattleParam.SubjectSpecialEffectBase[reality];
		/*教科得意効果（ゲーム固有加算効果）*/
		effect *= BossBattleParam.SubjectSpecialEffectEffect[SubjectSpecialEffectEffect[boss_subject].lv];

		return effect;
	}
	

	/// <summary>
	/// 攻撃判定時の与ダメージを取得する
	/// </summary>
	/// <returns>
	/// ダメージ値
	/// </returns>
	/// <param name='subject'>
	/// Subject.
	/// </param>
	/// <param name='attackInfo'>
	/// Attack info.
	/// </param>
	public int AddDamage(BossBattleUtils.SubjectID subject, BossSkillParam attackInfo) {
		/*回避するか判定*/
		if(BossBattleParam.DodgeBase[Dodge.lv] > BossBattleUtils.GetRandom(100)) {
			// The dodge check comes first: when the table value at the dodge level exceeds the
			// roll, there is no damage and no status change, and isDodge stays true until TurnEnd.
			isDodge = true;
			return 0;
		}

		/*教科に対する受けるダメージ*/
		float damage = SubjectResistance((int)subject);
		
		/*ボスの技が「弱体化攻撃」の場合、成功判定成功ならば 状態変化 を付与する*/
		if(attackInfo.effect_id == BossBattleUtils.BossAttackType.BossAttackType_Debuff) {
			/*成功したか確認*/
			if(attackInfo.effect_param["probability"] > BossBattleUtils.GetRandom(100)) {
				// ChangeStatus may still refuse the new status by its own rules; the resistance
				// factor was already taken above, so a status gained here only affects later hits.
				ChangeStatus ((BossBattleUtils.CharactorStatus)attackInfo.effect_param["status"], attackInfo.effect_param["lv"], attackInfo.effect_param["turn"]);
			}
		}

		/*技HPそのものの数値になる*/
		int calc_damage = (int)((float)attackInfo.power * damage);
		currentHP -= calc_damage;
		if(currentHP < 0) {
			currentHP = 0;
		}

		return calc_damage;
	}
	
	/// <summary>
	/// 教科耐性（被ダメージ増減）のダメージ倍率を取得する
	/// </summary>
	/// <returns>
	/// 効果値
	/// </returns>
	/// <param name='boss_subject'>
	/// 対象教科
	/// </param>
	private float SubjectResistance(int boss_subject) {
		// Mirrors SubjectSpecialEffect with the Skillless and Skillful tables: the shifted level
		// is clamped into SubjectResistanceBase, then multiplied by the subject's timed effect
		// entry.
		int reality = SubjectResistanceBaseLV[boss_subject];
		/*不調「勉強不足」か「アホ」状態ならば、 教科耐性 効果が減少する*/
		if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_Skillless) {
			reality -= BossBattleParam.SkilllessEffect[statusLV];
		}
		/*バフ「完璧」状態ならば、 教科耐性 効果が増幅する*/
		else if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_Skillful) {
			reality += BossBattleParam.SkillfulEffect[statusLV];
		}


		if(reality >= BossBattleParam.SubjectResistanceBase.Length) {
			reality = BossBattleParam.SubjectResistanceBase.Length-1;
		}
		else if(reality < 0) {
			reality = 0;
		}

		/*補正値を算出する*/
		float effect = BossBattleParam.SubjectResistanceBase[reality];
		/*教科耐性効果（ゲーム固有加算効果）*/
		effect *= BossBattleParam.SubjectResistanceEffect[SubjectResistanceEffect[boss_subject].lv];

		return effect;
	}

	/// <summary>
	/// 繋がりを登録する
	/// </summary>
	/// <param name='combo_id'>
	/// Combo_id.
	/// </param>
	public void AddCombo(BossBattleUtils.ComboKey combo_id, float kizuna = 0.0f) {
		// A key seen for the first time stores its value; a repeat stores the average, for example
		// 0.4 then 0.2 gives 0.3, so the key is still counted once.
		if(!MyComboList.ContainsKey(combo_id)) {
			MyComboList.Add(combo_id, kizuna);
		}
		else {
			MyComboList[combo_id] = (MyComboList[combo_id] + kizuna) / 2; 
		}
	}

	/// <summary>
	/// リストの中のキャラクター間でつながっているか確かめる
	/// </summary>
	/// <param name='charaParamList'>
	/// Chara param list.
	/// </param>
	public static void CheckCombo(List<CharactorParam> charaParamList) {
		// Only adjacent characters are compared, so an empty or one-member list has no links.
		if(charaParamList.Count <= 1) {
			return;
		}

		/*比較するキャラクター分ループする*/
		for(int i = 0; i < (charaParamList.Count-1); i++) {
			BossBattleUtils.ComboCheckBit yet = BossBattleUtils.ComboCheckBit.ComboCheck_None;
			// Each pass starts with ComboCheck_None, which makes CheckComboCore roll the
			// probability for each matching key.
			yet = CheckComboCore(yet, charaParamList[i], charaParamList[i+1], 0);

			/*つながっていた場合は残りのキャラクターと比較*/
			if(yet != BossBattleUtils.ComboCheckBit.ComboCheck_None) {
				/*現在チェックした分は省く*/
				for(int j = (i+1); j < (charaParamList.Count-1); j++) {
					// The bits from the previous pair are passed on, which limits the next pair to
					// those keys and skips the probability roll; the chain runs until a pair
					// matches none. Later passes of the outer loop compare these pairs again, so a
					// character can collect a key more than once, and AddCombo averages the
					// values.
					yet = CheckComboCore(yet, charaParamList[j], charaParamList[j+1], 0);
					if(yet == BossBattleUtils.ComboCheckBit.ComboCheck_None) {
						break;
					}
				}
			}
		}

		return;
	}
	
	/// <summary>
	/// ここより下はゲーム固有のパラメーターをセットする
	/// </summary>
	/// <param name='check'>
	/// Check.
	/// </param>
	/// <param name='charaParam1'>
	/// Chara param1.
	/// </param>
	/// <param name='charaParam2'>
	/// Chara param2.
	/// </param>
	/// <param name='kizunaLV'>
	/// Kizuna LV.
	/// </param>
	private static BossBattleUtils.ComboCheckBit CheckComboCore(BossBattleUtils.ComboCheckBit check, CharactorParam charaParam1, 
											CharactorParam charaParam2, int kizunaLV) {
		// Walks every ComboKey; with a nonzero check mask, a key is skipped unless all of its bits
		// are in the mask.
		int combo_num = 0;

		Dictionary<BossBattleUtils.ComboKey, int> C_1 = charaParam1.ComboDataDict;
		Dictionary<BossBattleUtils.ComboKey, int> C_2 = charaParam2.ComboDataDict;
		
		// Collects the bits of the keys that linked, which CheckCombo passes on as the next pair's
		// mask.
		BossBattleUtils.ComboCheckBit ret = BossBattleUtils.ComboCheckBit.ComboCheck_None;

		/*キーの項目数分ループする*/
		foreach(BossBattleUtils.ComboKey key in Enum.GetValues(typeof(BossBattleUtils.ComboKey))) {
			/*調査済みのものはチェックしない*/
			if(check != BossBattleUtils.ComboCheckBit.ComboCheck_None &&
				(check&BossBattleUtils.ComboKeyCheckBitMap[key]) != BossBattleUtils.ComboKeyCheckBitMap[key]) {
				continue;
			}

			// check_key records which slot of the second character matched. For example, visual_2
			// of the first matching visual_1 of the second links visual_2 to the first character
			// and visual_1 to the second.
			BossBattleUtils.ComboKey check_key = key;
			/*特殊な判定をするキーを検査*/
			bool ret_key = false;
			/*外見→　いずれかと適合すれば良い*/
			if(key == BossBattleUtils.ComboKey.visual_1 ||
				key == BossBattleUtils.ComboKey.visual_2 ||
				key == BossBattleUtils.ComboKey.visual_3) {
				if(C_1[key] == C_2[BossBattleUtils.ComboKey.visual_1]) {
					check_key = BossBattleUtils.ComboKey.visual_1;
					ret_key = true;
				}
				else if(C_1[key] == C_2[BossBattleUtils.ComboKey.visual_2]) {
					check_key = BossBattleUtils.ComboKey.visual_2;
					ret_key = true;
				}
				else if(C_1[key] == C_2[BossBattleUtils.ComboKey.visual_3]) {
					check_key = BossBattleUtils.ComboKey.visual_3;
					ret_key = true;
				}
			}
			
			/*性格→　いずれかと適合すれば良い*/
			else if(key == BossBattleUtils.ComboKey.personality_1 ||
				key == BossBattleUtils.ComboKey.personality_2 ||
				key == BossBattleUtils.ComboKey.personality_3) {
				if(C_1[key] == C_2[BossBattleUtils.ComboKey.personality_1]) {
					check_key = BossBattleUtils.ComboKey.personality_1;
					ret_key = true;
				}
				else if(C_1[key] == C_2[BossBattleUtils.ComboKey.personality_2]) {
					check_key = BossBattleUtils.ComboKey.personality_2;
					ret_key = true;
				}
				else if(C_1[key] == C_2[BossBattleUtils.ComboKey.personality_3]) {
					check_key = BossBattleUtils.ComboKey.personality_3;
					ret_key = true;
				}
			}

			/*趣味*/
			else if(key == BossBattleUtils.ComboKey.favotite) {
				// favotite links when both values are nonzero, whether or not they are equal.
				if(C_1[key] != 0 && C_2[key] != 0) {
					ret_key = true;
				}
			}


			/*同キー検査*/
			else if(C_1[key] == C_2[key]) {
				ret_key = true;
			}

			/*チェック*/
			if(ret_key) {
				/*成功したよ*/
				
				/*成功率抽選のチェックだったら、失敗していないかチェックする*/
				if(check == BossBattleUtils.ComboCheckBit.ComboCheck_None) {
					// Only an unchained check rolls, and the link fails when the roll exceeds
					// GetComboProbability; chained checks link on any match.
					int roll = BossBattleUtils.GetRandom(100);
					BossBattleParam.ComboInfo combo_info = BossBattleParam.ComboProbability[key];
					if(roll > charaParam1.GetComboProbability(combo_info.probability, kizunaLV)) {
						/*失敗したので飛ばす*/
						continue;
					}
				}
				
				charaParam1.AddCombo(key, 0.0f);/*絆を使わない場合は0.0を渡す*/
				charaParam2.AddCombo(check_key, 0.0f);/*絆を使わない場合は0.0を渡す*/
				// The bit stored is for the second character's slot, so for visual and personality
				// keys the next pair's mask follows the slot that matched.
				ret |= BossBattleUtils.ComboKeyCheckBitMap[check_key];
				combo_num++;
				
				/*繋がっている個人数をチェックする*/
				if(combo_num >= charaParam1.GetMaxComboCount()) {
					break;
				}
			}
		}
		
		/*調査済みのものがあったら、調査済みのものを返す*/
		return ret;
	}

	/// <summary>
	/// 状態変化
	/// </summary>
	/// <param name="new_status">変化後の状態</param>
	/// <param name="new_statusLV">変化後の状態の効果</param>
	/// <param name="new_turn">変化後の状態の継続ターン</param>
	public void ChangeStatus(BossBattleUtils.CharactorStatus new_status, int new_statusLV, int new_turn) {
		/*「自信満々」状態のときは、継続ターンに関わらず 状態変化 無効になるので、現在の「自信満々」でい続ける*/
		if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_BeConfident) {
			// BeConfident blocks every change, including another BeConfident, until TurnEnd
			// expires it.
			return;
		}
		else {
			/*既に異常状態である場合、状態を書き換えられるかチェックする*/
			if(statusID != BossBattleUtils.CharactorStatus.CharactorStatus_None) {
				/*書き換え後の状態の方が重複され無い状態 or 書き換え後の効果の方が低い、効果は良い になる状態は変更不可*/
				if(statusLV > new_statusLV || 
					(statusLV == new_statusLV && (int)new_status >= (int)BossBattleUtils.CharactorStatus.CharactorStatus_Buff &&
					(int)statusID <(int)BossBattleUtils.CharactorStatus.CharactorStatus_Buff)) {
					// An active status is kept when its level is higher, or when levels are equal,
					// it is a debuff and the new one is a buff or above. Otherwise, for example
					// level 1 replaced by level 2, the new status, level and turns overwrite it.
					return;
				}
			}
			
			/*異常状態を変更できる*/
			change_statusID = new_status;
			statusID = new_status;
			statusLV = new_statusLV;
			statusLeftTurn = new_turn;
		}
	}
	
    /// <summary>
    /// 捕捉：コマンド攻撃ではなくスキル攻撃時に不調・精神系が発動できるかを判定しスキルに返す
    /// </summary>
    /// <returns>
    /// 発動できるかの判定値
    /// </returns>
	public BossBattleUtils.CharactorStatus AttackStatusEffect() {
		// Returns the current status as it is; no roll or check is made here.
		return statusID;
	}
	
	/// <summary>
	/// 捕捉：コマンド攻撃でのターン時の不調・精神系が発動できるかを判定し、ダメージ計算に返す
	/// </summary>
	/// <returns>
	/// 発動できるかの判定値
	/// </returns>
	public BossBattleUtils.CharactorStatus DefenseStatusEffect() {
		// Returns the current status as it is, the same value as AttackStatusEffect.
		return statusID;
	}
	

	/// <summary>
	///ターン終了時の自分に対しての不調効果を処理する
	/// </summary>
	/// <param name="effect_val">効果値handle_effectに依り効果値が入る</param>
	/// <returns>
	/// 発動できるかの判定値
	/// </returns>
	public BossBattleUtils.CharactorStatus EndTurnStatusEffect(out int effect_val) {
		/*初期化*/
		effect_val = 0;
	
		/*活力が回復*/
		if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_Buff) {
			// Buff heals a fraction of max HP, truncated, for example max 60 × 0.1 gives 6, capped
			// at max HP; effect_val reports the amount before the cap.
			effect_val = (int)((float)maxHP * BossBattleParam.HealingEffect[statusLV]);
			currentHP += effect_val;
			if(currentHP > maxHP) {
				currentHP = maxHP;
			}
		}
        
		/*疲労増幅*/
		else if(statusID == BossBattleUtils.CharactorStatus.CharactorStatus_Debuff) {
			// Debuff drains a fraction of max HP in the same way, and HP floors at 0.
			effect_val = (int)((float)maxHP * BossBattleParam.TirednessEffect[statusLV]);
			currentHP -= effect_val;
			if(currentHP < 0) {
				currentHP = 0;
			}
		}

		// The status is returned unchanged; turns are counted down only in TurnEnd.
		return statusID;
	}
	
    /// <summary>
    /// ターン終了時の状態変化系のTurn減少などを処理する
    /// </summary>
	public void TurnEnd() {
		/*ターン経過による異常状態判定*/
		isMiss = false;
		// Clears the per-turn flags set by CalcDamage, AddDamage and ChangeStatus.
		isDodge = false;
		change_statusID = BossBattleUtils.CharactorStatus.CharactorStatus_None;

		// A status set with 0 turns never expires here; with 1 turn left it drops to 0 and clears
		// statusID, while statusLV keeps its value until the next ChangeStatus.
		if(statusLeftTurn > 0) {
			statusLeftTurn--;

			if(statusLeftTurn <= 0) {
				statusLeftTurn = 0;	/*症状回復→ターンカウントが終わったら初期化*/
				statusID = BossBattleUtils.CharactorStatus.CharactorStatus_None;
			}
		}
	
		/*ゲーム固有パラメーターによるターン経過カウント*/
		MaxComboCount.check_leftturn();
		// Each timed effect counts down on its own and drops back to level 0 when its turns run
		// out.
		ComboEffect.check_leftturn();
		ComboProbability.check_leftturn();
		Critical.check_leftturn();
		Dodge.check_leftturn();
		for(int i = 0; i < 10; i++) {
			SubjectResistanceEffect[i].check_leftturn();
			SubjectSpecialEffectEffect[i].check_leftturn();
		}

		/*絆ポイント算出*/
		currentSP += MyComboList.Count;
		// Each connected key adds one SP, capped at maxSP, for example 22 plus 3 becomes 24.
		if(currentSP > maxSP) {
			currentSP = maxSP;
		}
		// Clearing means CheckCombo must run again in the next turn before CalcDamage sees any
		// combos.
		MyComboList.Clear();
	}
}
