/*
 * Computes the previews for powering up one base card: the experience each selected material card
 * or material item gives, the money earned from the cards' sale prices, the money the buildup
 * costs, and how many of a material would fill the base card's remaining growth. The constructor
 * loads four level tables from master data into static arrays that every instance shares, sorted
 * by level. The shared instance starts with no base card. SetBaseCard clears the selection, and
 * each Touch call edits it and reruns Calc, which rebuilds ConsumeMoney and AcquireMoney.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildupCalc
{
	/// <summary>
	/// Card being powered up. While it is null, Calc gives cards no experience and
	/// CalcMaterialConsumption returns 0.
	/// </summary>
	public MPlayerCard BaseCard{get;private set;}
	/// <summary>
	/// Selected material cards. Touch keeps this at no more than MAX_CARD entries.
	/// </summary>
	public List<MPlayerCard> PlayerCardList = new List<MPlayerCard>();
	/// <summary>
	/// Maps each material item to its chosen quantity. Touch overwrites the quantity for an
	/// existing key rather than adding to it.
	/// </summary>
	public Dictionary<MBuildupMaterial,int> MaterialDict = new Dictionary<MBuildupMaterial, int>();

	/// <summary>
	/// Rebuilt by Calc: consume_money times quantity for type 2 and 3 materials, plus a level-based
	/// charge for each experience source.
	/// </summary>
	public int ConsumeMoney{get;private set;}
	/// <summary>
	/// Sum of sale_price over the selected cards.
	/// </summary>
	public int AcquireMoney{get;private set;}
	public int AddExperience{get;private set;}
	public int AddAbilityExperience{get;private set;}

	/// <summary>最大カード数</summary>
	public const int MAX_CARD = 10;

	/// <summary>
	/// Static caches filled on first construction and sorted by ascending level. CalcConsumeMoney
	/// and CalcMaterialConsumption rely on that order, for example by treating the last element as
	/// the highest level.
	/// </summary>
	private static JSON.JsonParse[] cardExperienceList = null;
	private static JSON.JsonParse[] cardAbilityExperienceList = null;
	private static JSON.JsonParse[] cardAbilityExperienceListFront = null;
	private static JSON.JsonParse[] cardAbilityExperienceListBack = null;

	public BuildupCalc(MPlayerCard BaseCard){
		this.BaseCard = BaseCard;
		//初期化処理
		if(cardExperienceList == null) {
			cardExperienceList = MasterData.GetAll("experience.cardexperience").Values;
			Array.Sort(cardExperienceList,(a, b)=>{
				return a["level"].ToInt() - b["level"].ToInt();
			});
		}
		if(cardAbilityExperienceList == null)
		{
			cardAbilityExperienceList = MasterData.GetAll("experience.cardabilityexperience").Values;
			Array.Sort(cardAbilityExperienceList,(a, b)=>{
				return a["level"].ToInt() - b["level"].ToInt();
			});
		}
		if(cardAbilityExperienceListFront == null)
		{
			cardAbilityExperienceListFront = MasterData.GetAll("experience.cardfrontabilityexperience").Values;
			Array.Sort(cardAbilityExperienceListFront,(a, b)=>{
				return a["level"].ToInt() - b["level"].ToInt();
			});
		}
		if(cardAbilityExperienceListBack == null)
		{
			cardAbilityExperienceListBack = MasterData.GetAll("experience.cardbackabilityexperience").Values;
			Array.Sort(cardAbilityExperienceListBack,(a, b)=>{
				return a["level"].ToInt() - b["level"].ToInt();
			});
		}

	}

	/// <summary>
	/// Lazily created with a null base card; the first access also fills the static tables.
	/// </summary>
	public static BuildupCalc _instance = null;
	public static BuildupCalc instance{
		get{
			if( _instance == null )
			{
				_instance = new BuildupCalc(null);
			}
			return _instance;
		}
	}
	/// <summary>計算初期化処理</summary>
	public void Reset(){
		// BaseCard is kept; SetBaseCard assigns it just before calling this.
		PlayerCardList.Clear();
		MaterialDict.Clear();
		ConsumeMoney = 0;
		AcquireMoney = 0;
		AddExperience = 0;
		AddAbilityExperience = 0;
	}
	/// <summary>計算</summary>
	private void Calc(){
		// Money totals start from zero on every call. Experience amounts are gathered into lists
		// for the cost pass below.
		ConsumeMoney = 0;
		AcquireMoney = 0;
		List<double> exps = new List<double>();
		List<double> abilityExps = new List<double>();
		int materialMax = 0;
		//カード計算
		foreach( MPlayerCard pc in PlayerCardList )
		{
			// Without a base card, cards still add sale money but give no experience, because the
			// element bonus compares against the base card.
			if( BaseCard != null )
			{
				double exp = CalcExperience(pc);
				exp = CalcElementBonus(exp,pc.Charactor.Data["element_id"].ToInt());
				exps.Add(exp);
			}

			AcquireMoney += pc.Card.Data["sale_price"].ToInt();
		}
		//教材計算
		foreach( KeyValuePair<MBuildupMaterial,int> mc in MaterialDict )
		{
			switch(mc.Key.Data["type"].ToInt())
			{
			case 1:
			{
				//経験値教材
				double exp = CalcExperience(mc.Key,mc.Value);
				exp = CalcElementBonus(exp,mc.Key.Data["element_id"].ToInt());
				exps.Add(exp);
				break;
			}
			case 2:
			{
				//レア度教材
				materialMax += mc.Value;
				// Rarity materials give no experience but cost consume_money per item, e.g. 300 ×
				// 2 = 600.
				ConsumeMoney += mc.Key.Data["consume_money"].ToInt() * mc.Value;
				break;
			}
			case 3:
			{
				//アビリティ経験値教材
				abilityExps.Add(CalcExperience(mc.Key,mc.Value));
				ConsumeMoney += mc.Key.Data["consume_money"].ToInt() * mc.Value;
				break;
			}
			}
		}
		//カードと教材の経験値から必要なお金を計算
		if( 0 < exps.Count )
		{
			// Ascending order applies the smaller amounts first, so each amount is charged at the
			// level the smaller ones before it have reached.
			exps.Sort(); //昇順ソート
			// Index into the level table, carried across calls by ref. It starts at 1 because
			// CalcConsumeMoney reads the entry before it.
			int expListIndex = 1;
			double nextTotalExp = BaseCard.Data["experience"].ToDouble();//開始経験値
			foreach( double exp in exps )
			{
				// Each amount costs 100 × the level the running total sits in before that amount
				// is added. For example, at level 3 the first amount costs 300, and the next is
				// charged at whatever level total+first lands in.
				ConsumeMoney += CalcConsumeMoney(nextTotalExp,ref expListIndex);
				nextTotalExp += exp;
			}
		}
	}
	/// <summary>ベースになるカードを選ぶ</summary>
	/// <param name="baseCard">Base card.</param>
	public void SetBaseCard( MPlayerCard baseCard ){
		// A new base drops all selected cards and materials, since their experience and costs
		// depend on it.
		BaseCard = baseCard;
		Reset();
	}
	/// <summary>カードをタッチ</summary>
	public bool Touch( MPlayerCard playerCard ){
		// Toggle: an already selected card is removed. Once MAX_CARD cards are selected, a new
		// card is refused with false and nothing is recalculated.
		if( PlayerCardList.Contains(playerCard) )
			PlayerCardList.Remove(playerCard);
		else
		{
			if( PlayerCardList.Count >= MAX_CARD ){
				return false;
			}
			PlayerCardList.Add(playerCard);
		}
		Calc();
		return true;
	}
	/// <summary>教材の数を変更</summary>
	public void Touch( MBuildupMaterial material, int quantity ){
		// Sets rather than adds the quantity; a key set to 0 stays in the dictionary.
		MaterialDict[material] = quantity;
		Calc();
	}
	/// <summary>カードの経験値をつくるよ</summary>
	public double CalcExperience( MPlayerCard playerCard )
	{
		int Const_A = playerCard.Card.Rarity.Data["const_C"].ToInt();
		int Const_B = playerCard.Card.Rarity.Data["const_D"].ToInt();
		int cost = playerCard.Card.Data["cost"].ToInt();
		int level = playerCard.Data["level"].ToInt();
		// Grows 2% per level above 1, e.g. const_C 100, const_D 10, cost 5: 150 at level 1, about
		// 182.8 at level 11.
		return (Const_A + cost * Const_B) * Math.Pow(1.02f,level-1);
	}
	/// <summary>教材の経験値をつくるよ</summary>
	public double CalcExperience(MBuildupMaterial material, int quantity )
	{
		double exp;
		int mat_type = material.Data["type"].ToInt();
		// Types 1, 3, 4 and 5 give value per item times quantity, e.g. 500 × 3 = 1500. Type 2 and
		// any other type give 0.
		if(mat_type == 1 || mat_type == 3 || mat_type == 4 || mat_type == 5) {
			//base経験値加算タイプ
			exp = material.Data["value"].ToDouble() * quantity;
		} else {
			exp = 0.0;
		}
		return exp;
	}
	/// <summary>属性ボーナス</summary>
	public double CalcElementBonus( double baseValue, int elementId ){
		// A matching element multiplies by about 1.2 (a float literal), e.g. 600 becomes 720.
		// BaseCard must be non-null here.
		if( BaseCard.Charactor.Data["element_id"].ToInt() == elementId )
			return baseValue * 1.2f;
		return baseValue;
	}
	/// <summary>カードを進化させるのに必要なお金を計算します</summary>
	public int CalcConsumeMoney( double exp, ref int expListIndex ){
		JSON.JsonParse cardExp = null;
		// Advances to the first level whose total_experience exceeds exp and takes the level
		// before it. With totals 0, 100 and 250 for levels 1 to 3 and exp 120, the loop stops at
		// index 2 and returns level 2 × 100 = 200. The index is never reset, so callers must pass
		// non-decreasing exp.
		while( expListIndex < cardExperienceList.Length ){
			if( exp < cardExperienceList[expListIndex]["total_experience"].ToDouble() ){
				cardExp = cardExperienceList[expListIndex-1];
				break;
			}
			expListIndex++;
		}
		// Experience at or beyond the last threshold is charged at the highest level.
		if( cardExp == null )
			cardExp = cardExperienceList[cardExperienceList.Length-1];
		return cardExp["level"].ToInt() * 100;
	}
	/// <summary>教材を使い切るのに必要な数を計算する</summary>
	///<return>
	/// 0 : 使う必要がない
	/// 1 over : 必要な数
	///</return>
	public int CalcMaterialConsumption( MBuildupMaterial material )
	{
		// Stays 0 with no base card, for unknown types, or when the base card is already at its
		// cap.
		int value = 0;
		if(BaseCard == null) return value;
		
		switch(material.Data["type"].ToInt()){
			case 1:
				double exp = CalcExperience(material,1);
				exp = CalcElementBonus(exp, material.Data["element_id"].ToInt());
				double maxExp = 0.0;
				// Finds the total needed for the base card's max_level. If no row matches, maxExp
				// stays 0 and the result is 0.
				foreach(JSON.JsonParse couponExp in cardExperienceList) {
					if(couponExp["level"].ToInt() == BaseCard.Data["max_level"].ToInt()) {
						maxExp = couponExp["total_experience"].ToDouble();
						break;
					}
				}
				//残り経験値から必要数を計算
				if(maxExp > BaseCard.Data["experience"].ToDouble()) {
					// Rounds up, so the last item may overshoot: 6000 remaining at 600 per item
					// gives 10, and 6100 gives 11.
					value = (int)Math.Ceiling( (maxExp - BaseCard.Data["experience"].ToDouble() ) / exp );
				} else {
					value = 0;
				}
				break;
			case 2:
				int value2 = material.Data["value"].ToInt();//教材１つ当たりの上昇値
				int charaLimitMax = 5;//キャラ個別上限(現在は5)
				// The rank cap of 5 is fixed here, e.g. rank 2 with value 2 needs ceil(3 / 2) = 2
				// items.
				if(charaLimitMax > BaseCard.Data["rank_id"].ToInt()) {
					//キャラ上限より現在値が低ければ必要数を計算
					value = (int)Math.Ceiling((double)(charaLimitMax - BaseCard.Data["rank_id"].ToInt()) / value2);
				} else {
					value = 0;
				}
				break;
			case 3:
				double exp2 = CalcExperience(material,1);//教材1つ当たりの経験値
				// The last row of the sorted table is the highest level, so its total is the cap
				// for ability experience.
				double maxExp2 = cardAbilityExperienceList[cardAbilityExperienceList.Length-1]["total_experience"].ToDouble();//最終ベース経験値
				//残り経験値から必要数を計算
				if(maxExp2 > BaseCard.Data["ability_experience"].ToDouble()){
					value = (int)Math.Ceiling((maxExp2 - BaseCard.Data["ability_experience"].ToDouble()) / exp2);
				} else {
					value = 0;
				}
			break;
			case 4:
				double exp3 = CalcExperience(material,1);//教材1つ当たりの経験値
				// Same calculation against the front table and front_ability_experience.
				double maxExp3 = cardAbilityExperienceListFront[cardAbilityExperienceListFront.Length-1]["total_experience"].ToDouble();//最終ベース経験値
				//残り経験値から必要数を計算
				if(maxExp3 > BaseCard.Data["front_ability_experience"].ToDouble()){
					value = (int)Math.Ceiling((maxExp3 - BaseCard.Data["front_ability_experience"].ToDouble()) / exp3);
				} else {
					value = 0;
				}
		
				break;
			case 5:
				double exp4 = CalcExperience(material,1);//教材1つ当たりの経験値
				// Same calculation against the back table and back_ability_experience.
				double maxExp4 = cardAbilityExperienceListBack[cardAbilityExperienceListBack.Length-1]["total_experience"].ToDouble();//最終ベース経験値
				//残り経験値から必要数を計算
				if(maxExp4 > BaseCard.Data["back_ability_experience"].ToDouble()){
					value = (int)Math.Ceiling((maxExp4 - BaseCard.Data["back_ability_experience"].ToDouble()) / exp4);
				} else {
					value = 0;
				}

				break;
			default:
				break;
		}		
		return value;
	}
}
