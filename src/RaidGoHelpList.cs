/*
 * Fills one raid row from its JSON. The boss name and the reward card image come from the raidboss
 * master data, the finder's nickname comes from playerList by encounter_id, and the remaining
 * fields come from the row itself.
 */
using LWF;
using UnityEngine;

public class RaidGoHelpList : MonoBehaviour
{
	public JSON.JsonParse myData;
	private LWFParts lwfParts;
	
	private void Awake()
	{
		if(this.lwfParts == null)
		{
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
	
	public void SetItem(JSON.JsonParse item, JSON.JsonParse playerList)
	{
		// myData is stored before the null check, so a null item clears it and leaves the row's
		// text unchanged.
		this.myData = item;
		
		if(this.myData == null)
		{
			return;
		}

		// ボスマスター取得
		JSON.JsonParse boss_master = MasterData.Get("raid.raidboss", item["raidboss_id"].ToInt());
		MCard card = MCard.Get(boss_master["card_id"].ToInt());

		/// テキストと画像を更新する
		this.lwfParts.SetText("text_battleName", boss_master["name"].ToString());
		this.lwfParts.SetText("text_lv", "Lv."+item["level"].ToString());
		this.lwfParts.SetText("text_bossHp", item["hp"].ToString()+"/"+item["max_hp"].ToString());
		// The encounter_id must be a key in playerList for the finder's nickname to be found.
		this.lwfParts.SetTextFit("text_finder", playerList[item["encounter_id"].ToString()]["nickname"].ToString());
		this.lwfParts.SetText("text_time", Utils.StringUtils.StringForSeconds(item["countdown_time"].ToInt()));
		// The combo text reads Chance when is_enable_combo is true and is empty otherwise.
		this.lwfParts.SetText("comboTxtMC", item["is_enable_combo"].ToBoolean() ? "Chance" : string.Empty);
		this.lwfParts.SetTexture("0_rewardCardImg", card.GetImagePathNF(ImageSize.Medium, 1), null);
				
		// NEW表示
		LWF.Movie noticeNewMC = this.lwfParts.lwfSearchMovieInstance("noticeNewMC");
		if (noticeNewMC != null){
			// The NEW mark is visible while is_attacked is false.
			noticeNewMC.SetVisible(! this.myData["is_attacked"].ToBoolean() );
		}
	}
}
