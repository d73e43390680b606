/*
 * Builds and shows the list of chain bonuses a deck meets. checkChainSkill sorts each card into
 * buckets by its character's attributes, then turns buckets that reach three into
 * ChainSkillDispData entries. setItem hands that list to the scroll, one ChainScrollItem per
 * entry. Entries come from four groupings in a fixed order: character group, element, character
 * name and club.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckPopup_ChainList : MonoBehaviour
{
	private GameObject scrollObject;

	public void setItem(MUserDeck.MDeck deck)
	{
		if (scrollObject == null)
        {
            // Found once and cached for later calls.
            scrollObject = base.gameObject.GetComponentInChildren<ScrollParts>().gameObject;
        }
        GetText txts = new GetText("ui_deck");
        // Shown when the deck has no chains.
        scrollObject.GetComponent<ScrollParts>().SetNoneDataText(txts["NONE_CHAIN"].ToString());
        ScrollParts.setScroll<ChainSkillDispData>(scrollObject, checkChainSkill(deck), (ChainSkillDispData item, UIParts parts) =>
        {
            ChainScrollItem item2 = parts.gameObject.GetComponent<ChainScrollItem>();
            if (item2 != null)
            {
                item2.setItem(item);
            }
        });
	}
	
	private List<ChainSkillDispData> checkChainSkill(MUserDeck.MDeck deck)
	{
		GetText txts = new GetText("ui_season");
		List<ChainSkillDispData> rt = new List<ChainSkillDispData>();
		// Decks under two cards return an empty list at once.
		if(deck.CardList.Length < 2){
			return rt;
		}
		
		Dictionary<string, List<MPlayerCard>> charactor_group = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> element = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<int, List<MPlayerCard>> rarity = new Dictionary<int, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> charactor = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> visual = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> personality = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> birthplace = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> club = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<int, List<MPlayerCard>> birthseason = new Dictionary<int, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> sign = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> bloodtype = new Dictionary<string, List<MPlayerCard>>();
		Dictionary<string, List<MPlayerCard>> favoritecharactor = new Dictionary<string, List<MPlayerCard>>();
		
		foreach(MPlayerCard card in deck.CardList){
			// A card lands in one bucket per key, so a group bucket can hold several cards of the
			// same character.
			var key_text = card.Charactor.Text["GROUP_NAME"];
			if(!charactor_group.ContainsKey(key_text)){
				charactor_group[key_text] = new List<MPlayerCard>();
			}
			charactor_group[key_text].Add(card);
		
			key_text = card.Charactor.Text["ELEMENT_NAME"];
			if(!element.ContainsKey(key_text)){
				element[key_text] = new List<MPlayerCard>();
			}
			element[key_text].Add(card);
			int key_int = card.Card.Data["rarity_id"].ToInt();
			if(!rarity.ContainsKey(key_int)){
				rarity[key_int] = new List<MPlayerCard>();
			}
			rarity[key_int].Add(card);
			key_text = card.Charactor.Name;
			if(!charactor.ContainsKey(key_text)){
				charactor[key_text] = new List<MPlayerCard>();
			}
			charactor[key_text].Add(card);
			// A card is added under each of its three visual categories; if two categories share a
			// text, the card appears twice in that bucket. Personality works the same way.
			key_text = card.Charactor.Text["VISUAL_CATEGORY_1"];
			if(!visual.ContainsKey(key_text)){
				visual[key_text] = new List<MPlayerCard>();
			}
			visual[key_text].Add(card);
			key_text = card.Charactor.Text["VISUAL_CATEGORY_2"];
			if(!visual.ContainsKey(key_text)){
				visual[key_text] = new List<MPlayerCard>();
			}
			visual[key_text].Add(card);
			key_text = card.Charactor.Text["VISUAL_CATEGORY_3"];
			if(!visual.ContainsKey(key_text)){
				visual[key_text] = new List<MPlayerCard>();
			}
			visual[key_text].Add(card);
			key_text = card.Charactor.Text["PERSONALITY_CATEGORY_1"];
			if(!personality.ContainsKey(key_text)){
				personality[key_text] = new List<MPlayerCard>();
			}
			personality[key_text].Add(card);
			key_text = card.Charactor.Text["PERSONALITY_CATEGORY_2"];
			if(!personality.ContainsKey(key_text)){
				personality[key_text] = new List<MPlayerCard>();
			}
			personality[key_text].Add(card);
			key_text = card.Charactor.Text["PERSONALITY_CATEGORY_3"];
			if(!personality.ContainsKey(key_text)){
				personality[key_text] = new List<MPlayerCard>();
			}
			personality[key_text].Add(card);
			key_text = card.Charactor.Text["BIRTHPLACE_CATEGORY"];
			if(!birthplace.ContainsKey(key_text)){
				birthplace[key_text] = new List<MPlayerCard>();
			}
			birthplace[key_text].Add(card);
			key_text = card.Charactor.Text["CLUB_CATEGORY"];
			if(!club.ContainsKey(key_text)){
				club[key_text] = new List<MPlayerCard>();
			}
			club[key_text].Add(card);
			key_int = card.Charactor.Data["birth_season"].ToInt();
			if(!birthseason.ContainsKey(key_int)){
				birthseason[key_int] = new List<MPlayerCard>();
			}
			birthseason[key_int].Add(card);
			key_text = card.Charactor.Text["CONSTELLATION"];
			if(!sign.ContainsKey(key_text)){
				sign[key_text] = new List<MPlayerCard>();
			}
			sign[key_text].Add(card);
			key_text = card.Charactor.Data["blood_type"].ToString();
			if(!bloodtype.ContainsKey(key_text)){
				bloodtype[key_text] = new List<MPlayerCard>();
			}
			bloodtype[key_text].Add(card);
			
			MUserDeck favoData = Singleton<MUserCore>.instance.CardDeck;
			// Checks favorite slots 1 to 3; a card is added once for each slot naming its
			// character, all under the empty-string key.
			for(var i=1; i<=3; i++){
				int favoChara = favoData.Favorite.GetCharactorID(i);
				if(favoChara == card.Charactor.pk){
					if(!favoritecharactor.ContainsKey(string.Empty)){
						favoritecharactor[string.Empty] = new List<MPlayerCard>();
					}
					favoritecharactor[string.Empty].Add(card);
				}
			}
		}
		List<MPlayerCard> nonedupchk = new List<MPlayerCard>();
		foreach(MPlayerCard card in deck.CardList){
			nonedupchk.Add(card);
		}
		//カードグループチェイン判定
		foreach(var charactorgroumkv in charactor_group){
			// Counts distinct characters, so repeat cards of one character add nothing. Example:
			// characters 5, 5, 7, 9 in one group give 3, a chain with in_count 3 and all four
			// cards in cardList.
			if(NotDupCharactorCount(charactorgroumkv.Value) >= 3){
				rt.Add(new ChainSkillDispData(1,charactorgroumkv.Key,NotDupCharactorCount(charactorgroumkv.Value),charactorgroumkv.Value));
			}
		}
		//属性チェイン判定
		foreach(var elementkv in element){
			if(NotDupCharactorCount(elementkv.Value) >= 3){
				rt.Add(new ChainSkillDispData(2,elementkv.Key,NotDupCharactorCount(elementkv.Value),elementkv.Value));
			}
		}
		//アイドル名チェイン判定
		foreach(var charactorkv in charactor){
			// Every card in a bucket here shares the name, so cards are counted directly: three
			// cards of one character make a chain.
			if(charactorkv.Value.Count >= 3){
				rt.Add(new ChainSkillDispData(3,charactorkv.Key,charactorkv.Value.Count,charactorkv.Value));
			}
		}
		//クラブチェイン判定
		foreach(var clubkv in club){
			if(NotDupCharactorCount(clubkv.Value) >= 3){
				rt.Add(new ChainSkillDispData(4,clubkv.Key,NotDupCharactorCount(clubkv.Value),clubkv.Value));
			}
		}
		return rt;
	}
	
	/// <summary>
	/// Counts distinct character pk values by linear search; an empty list gives 0.
	/// </summary>
	private int NotDupCharactorCount(List<MPlayerCard> list)
	{
		var ids = new List<int>();
		foreach( var t in list ){
			if(!ids.Contains(t.Charactor.pk)){
				ids.Add(t.Charactor.pk);
			}
		}
		return ids.Count;
	}
	
	/// <summary>
	/// One chain to show: chainskill_id is 1 for group, 2 element, 3 character name, 4 club;
	/// key_name is the bucket key; in_count is the count tested against 3.
	/// </summary>
	public struct ChainSkillDispData{
		public int chainskill_id;
		public string key_name;
		public List<MPlayerCard> cardList;
		public int in_count;
		
		public ChainSkillDispData(int id, string key, int count, List<MPlayerCard> card){
			chainskill_id = id;
			key_name = key;
			cardList = card;
			in_count = count;
		}
	}
}
