/*
 * Builds the vertical quest list. setNormalQuestList turns a JSON map of character entries into
 * sorted rows, and setSpecialQuestList adds one row for a daily, time or event group. Each row is
 * made by createItem, added through the addChild override, filled with LWF text, textures and
 * frames, and handed its data through QuestMainList. calcChildPosition works out each row's
 * position from the running totalHeight and itemCounter, and Reset rewinds both along with the
 * children. getScrollObjectHeight caches the list height, and both list builders zero that cache
 * before adding rows.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Quest;

public class QuestScroll : VScrollParts
{
	public GameObject normalQuestList;
	public GameObject normalQuestList_Pickup;
	public GameObject eventQuestList;
	public GameObject specialQuestList;
	public GameObject timeQuestList;
	public GameObject dailyQuestList;

	/// <summary>
	/// Cached total list height. A value of 0 means it has not been computed yet, so
	/// getScrollObjectHeight rebuilds it on the next call.
	/// </summary>
	private float scrollObjectHeight;
	/// <summary>
	/// Maps a quest type to the frame label listBaseMC shows in setSpecialQuestList. Only these
	/// three types have an entry.
	/// </summary>
	private Dictionary<int, string> TypeToFrameDict = new Dictionary<int, string>{
		{(int)QuestType.DailyQuest, "dairy"},
		{(int)QuestType.TimeQuest, "time"},
		{(int)QuestType.EventQuest, "event"}};
	
	/// <summary>
	/// Number of rows positioned so far. calcChildPosition adds one vMargin gap per earlier row and
	/// post-increments it.
	/// </summary>
	private int itemCounter;
	/// <summary>
	/// Running sum of topMargin and the heights of rows positioned so far. The next row's bottom
	/// edge sits this far below the scroll top.
	/// </summary>
	private float totalHeight;

	/// <summary>
	/// When false, addChild skips the slide-in tween. setNormalQuestList sets it from its argument,
	/// and setSpecialQuestList forces it on.
	/// </summary>
	private bool m_isAnime = true;

	/// <summary>
	/// Removes all rows and rewinds the layout, so the next row is placed as the first, one
	/// topMargin below the top.
	/// </summary>
	public void Reset()
	{
		this.ClearChildren();
		this.itemCounter = 0;
		this.totalHeight = this.topMargin;
	}

	/// <summary>
	/// カードスクロールリストの最終的なトータルの高さを取得する
	/// </summary>
	/// <returns>カードスクロールリストの最終的なトータルの高さ</returns>
	public override float getScrollObjectHeight()
	{
		// A non-zero cached value is returned as it is, so the cache must be zeroed after the rows
		// change, as the list builders do.
		if(this.scrollObjectHeight != 0.0f)
			return this.scrollObjectHeight;
		int child_count = this.children.Count;
		// An empty list returns 0 without caching anything.
		if(child_count == 0)
			return 0;
		// The height is topMargin, plus one vMargin between each pair of rows, plus every row's
		// height. For example, three rows of 100 with topMargin 10 and vMargin 5 give 10 + 2*5 +
		// 300 = 320.
		this.scrollObjectHeight = (child_count - 1) * this.vMargin + this.topMargin;
		foreach(GameObject child in this.children)
		{
			UIParts part = child.GetComponent<UIParts>();
			this.scrollObjectHeight += part.getHeight();
		}
		return this.scrollObjectHeight;
	}

	/// <summary>
	/// Instantiates the prefab at the origin and records it as itemPrefab before initRowGameObject
	/// sets the row up. The caller still has to add the row with addChild.
	/// </summary>
	public GameObject createItem (GameObject prefab)
	{
		GameObject item = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		this.itemPrefab = prefab;
		this.initRowGameObject(item);
		return item;
	}

	public override Vector3 calcChildPosition(GameObject o)
	{
        UIParts parts = o.GetComponent<UIParts>();
        // A row without a UIParts component is logged and placed at the origin, and totalHeight
        // and itemCounter are not advanced.
        if (parts == null)
        {
            Debug.Log ("Scroll child is not UIParts");
            return Vector3.zero;
        }
        
        float h = parts.getHeight();
        float w = parts.getWidth();
        this.totalHeight += h;
        Vector3 pos = Vector3.zero;
        // Centres rows whose width differs from 720. A 760-wide row is shifted right by (760 -
        // 720) / 2 = 20, and a 720-wide row is not shifted at all.
        float x = scrollObject.transform.position.x + (w - 720) / 2;
        // Y is the row's centre. With topMargin 10, vMargin 5 and rows 100 high, the first centre
        // is 110 - 50 = 60 below the top and the second is 210 - 50 + 5 = 165 below, leaving a gap
        // of 5 between them.
        pos = new Vector3 (x, scrollObject.transform.position.y - this.totalHeight + h / 2 - this.vMargin * this.itemCounter++, scrollObject.transform.position.z);
        return pos;
	}

	/// <summary>
	/// Hides the base addChild for calls made inside this class, so every row the list builders add
	/// goes through here.
	/// </summary>
	private GameObject addChild(GameObject go)
	{
		GameObject result = base .addChild(go);
        // A row slides in from x -1080 only while itemCounter is at most 4. The delay 0.1 *
        // (itemCounter - 1) + 0.2 staggers the rows, giving 0.2 s at a counter of 1 and 0.5 s at
        // 4.
        if (itemCounter <= 4 && m_isAnime)
        {
    		iTween tween = iTween.MoveFrom(result, iTween.Hash("easetype", "easeInQuad",
    																"x", -1080,
    																"time", 0.2f,
    																"delay", 0.1f * (itemCounter - 1) + 0.2f));
        }
		return result;
	}

	/// <summary>
	/// One character entry of the normal list, carrying the keys that setNormalQuestList sorts by.
	/// </summary>
	struct SortItem{
		public JSON.JsonParse json;
		public int charactor_id;
		public int display_order;
		public bool isPickup;

		public SortItem(KeyValuePair<string, JSON.JsonParse> pair, List<int> pickup_charactor)
		{
			// The JSON key is the character id. A non-numeric key makes int.Parse throw a
			// FormatException.
			this.charactor_id = int.Parse(pair.Key);
			this.json = pair.Value;
			this.isPickup = pickup_charactor.Contains(this.charactor_id);
			// The display order is looked up among normal-quest subjects using the entry's
			// group_id.
			this.display_order = QuestManager.instance.GetSubjectDisplayOrder((int)QuestType.NormalQuest, json["group_id"].ToInt());
		}
	}

	/// <summary>
	/// Rebuilds the normal list in order: it reads the pickup ids, sorts the entries, adds and
	/// fills one row per entry, and finally creates the scroll bar.
	/// </summary>
	public void setNormalQuestList(JSON.JsonParse data, JSON.JsonParse pickup_charactor, bool is_anime)
	{
		// Zeroing the cache makes getScrollObjectHeight recount the height with the new rows.
		this.scrollObjectHeight = 0;
		this.m_isAnime = is_anime;
		
		List<int > pickup_list = new List<int>();
		foreach (JSON.JsonParse pickup_chara in pickup_charactor.ToList()) {
			pickup_list.Add(pickup_chara.ToInt());
		}

		//list -> sortlist
		List<SortItem> datalist = new List<SortItem>();
		foreach (KeyValuePair<string, JSON.JsonParse> pair in data.Items) {
			datalist.Add(new SortItem(pair, pickup_list));
		}

		// Sort order is unlocked before locked, then pickup before the rest, then ascending
		// display_order, then ascending character id. For example, two unlocked pickup entries
		// with order 1 and ids 3 and 7 come out with 3 first, and both precede any locked entry.
		datalist.Sort((x,y)=>{
			if(x.json["unlocked"].ToBoolean() == y.json["unlocked"].ToBoolean()) {
				if(x.isPickup == y.isPickup) {
						if (x.display_order == y.display_order) {
						return x.charactor_id - y.charactor_id;
					} else {
						return x.display_order - y.display_order;
					}
				} else {
					if (x.isPickup) {
						return -1;
					} else if (y.isPickup) {
						return 1;
					}
				}
			} else {
				if(x.json["unlocked"].ToBoolean()){return -1;}
				if(y.json["unlocked"].ToBoolean()){return 1;}
			}
			return 0;
		});

		foreach(SortItem sortdata in datalist){
			MCharactor chara = MCharactor.Get (sortdata.charactor_id);
			GameObject go;
			// Pickup characters use their own row prefab.
			if (sortdata.isPickup)
				go = this.addChild (this.createItem (this.normalQuestList_Pickup));
			else
				go = this.addChild (this.createItem (this.normalQuestList));
			LWFParts parts = go.GetComponent<LWFParts> ();
			LWF.Movie messageMC = parts.lwfSearchMovieInstance ("noticeIconMC");
			parts.SetTexture ("0_itemImg", chara.GetThumbnailPath (ImageSize.Small),null);

			// デッキ内にいるカードの最大レアリティを取得
			int rarityId = this.getMaxRarity (sortdata.charactor_id);
			LWF.Movie rarityMC = parts.lwfSearchMovieInstance ("rarityMC");
			// A rarity of 0 means the deck holds no card of this character, so the rarity mark is
			// hidden. Any other value is used as the mark's frame number.
			if (rarityId > 0 ) {
				rarityMC.SetVisible (true);
				rarityMC.GotoAndStop (rarityId);
			} else {
				rarityMC.SetVisible (false);
			}

			parts.SetText ("text_name", chara.Name);
			LWF.Movie elementMarkMC = parts.lwfSearchMovieInstance ("attributeMarkMC");
			if(elementMarkMC!=null)elementMarkMC.GotoAndStop( chara.Data["element_id"].ToInt());

			LWF.Movie listBaseMC = parts.lwfSearchMovieInstance ("normalQuestListMC");
			if(sortdata.json["unlocked"].ToBoolean()){
				if(listBaseMC!=null) listBaseMC.GotoAndStop ("unlock");
				bool is_open = true ;
				bool is_new = false;
				int clearCnt = 0;
				// サブキャラリストが開かれているか
				foreach (JSON.JsonParse subitem in sortdata.json["list"].ToArray()){
					if(subitem["is_new"].ToBoolean()){
						is_new = true;
					}
					// A sub-quest with any of its three clear counts at 0 keeps the row from
					// showing the clear mark.
					if (subitem["clear_count"].ToInt() == 0 || subitem["clear_count_noon"].ToInt() == 0 || subitem["clear_count_evening"].ToInt() == 0) {
						is_open = false ;
					}

					// clearCnt counts each non-zero clear count separately, so one sub-quest adds
					// between 0 and 3.
					if(subitem["clear_count"].ToInt()>0)
					{
						clearCnt++;
					}
					if(subitem["clear_count_noon"].ToInt()>0)
					{
						clearCnt++;
					}
					if(subitem["clear_count_evening"].ToInt()>0)
					{
						clearCnt++;
					}
				}
				if(is_new){
					messageMC.GotoAndStop ("new");
				}
				// This runs after the new mark is set, so a row that is both new and fully cleared
				// ends on the clear frame.
				if(is_open){
					messageMC.GotoAndStop ("clear");
				}
				// The percentage uses integer division and rounds down: 9 counted clears give 900
				// / 27 = 33, and 27 give 100.
				int clearrate = (clearCnt*100) / 27;

				parts.SetText ("text_limitTime",clearrate + "%");
			}else{
				// Locked rows show the unlock condition for the entry's group instead of a
				// percentage.
				if(listBaseMC!=null) listBaseMC.GotoAndStop ("lock");
				parts.SetTextFit ("text_unlock",QuestManager.instance.GetConditionText((int)QuestType.NormalQuest,sortdata.json["group_id"].ToInt() ) );
			}
			// ピックアップ中の場合はArrowを出す
			if(sortdata.isPickup){
				LWF.Movie arrow = parts.lwfSearchMovieInstance("pickUpMC");
				if(arrow!=null) arrow.GotoAndStop("show");

				// The bonus icon sits inside questInfoMC. Pickup rows show it on its drop frame,
				// and other rows hide it.
				LWF.Movie bonusMC = parts.lwfSearchMovieInstance("questInfoMC").SearchMovieInstance("bounusIcon", true);
				bonusMC.SetVisible(true);
				bonusMC.GotoAndStop("drop");
			}
			else {
				LWF.Movie bonusMC = parts.lwfSearchMovieInstance("questInfoMC").SearchMovieInstance("bounusIcon", true);
				bonusMC.SetVisible(false);
			}

			// QuestMainList receives the sub-quest array, the lock state, the character id and the
			// list type.
			go.GetComponent<QuestMainList> ().questData = sortdata.json["list"];
			go.GetComponent<QuestMainList> ().isUnlocked = sortdata.json["unlocked"].ToBoolean();
			go.GetComponent<QuestMainList> ().charactorID = sortdata.charactor_id;
			go.GetComponent<QuestMainList> ().subListType = (int)QuestType.NormalQuest;
		}

		// The scroll bar is created only after all rows have been added.
		this.createScrollBar();
	}
	/// <summary>
	/// Shows a single row that stands for a whole group of daily, time or event sub-quests, and
	/// hands the group's data to QuestMainList.
	/// </summary>
	public void setSpecialQuestList(JSON.JsonParse data, int type)
	{
		this.scrollObjectHeight = 0;
		this.m_isAnime = true;
		{
			GameObject go = this.addChild(this.createItem(this.specialQuestList));
			LWFParts parts = go.GetComponent<LWFParts>();
			LWF.Movie listBaseMC = parts.lwfSearchMovieInstance("listBaseMC");
			LWF.Movie messageMC = parts.lwfSearchMovieInstance("noticeIconMC");

			bool is_open = true;
			bool is_new = false;
			// サブキャラリストが開かれているか
			foreach (JSON.JsonParse subitem in data.ToArray()){
				if(subitem["is_new"].ToBoolean())
				{
					is_new = true;
				}
				if (subitem["clear_count"].ToInt() == 0)
				{
					is_open = false;
				}
			}
			
			LWF.Movie bonusMC = parts.lwfSearchMovieInstance("bounusIcon");
			bonusMC.SetVisible(false);

			// type must be a key of TypeToFrameDict. Any other value makes the indexer throw a
			// KeyNotFoundException.
			listBaseMC.GotoAndStop(TypeToFrameDict[type]);

			QuestMainList mainList = go.GetComponent<QuestMainList> ();
			mainList.questData = data;
			mainList.subListType = type;
		}

		this.createScrollBar();
	}

	/// <summary>
	/// 指定したキャラクターの最大レアリティを取得
	/// </summary>
	private int getMaxRarity(int charactorId)
	{
		int rarityId = 0;
		foreach(KeyValuePair<string, MPlayerCard> pair in MUserCore.instance.CardDeck.cardList){
			// Keeps the largest Rarity.pk among deck cards whose character matches. The result is
			// 0 when no card matches.
			if (pair.Value.Charactor.pk == charactorId && rarityId < pair.Value.Card.Rarity.pk) {
				rarityId = pair.Value.Card.Rarity.pk;
			}
		}
		return rarityId;
	}
}
