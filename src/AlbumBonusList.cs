/*
 * Fills one row of the album bonus list through the row's LWFParts from an AlbumBonusData record.
 * setItem uses the record's kind (1 growth, 2 acquisition) to choose the master-data table, the
 * title dictionary and the image set. It then writes the current and next bonus texts, the icon
 * and a remaining-count line. Awake must run first so that lwfParts is resolved before setItem
 * uses it.
 */
using System.Collections;
using UnityEngine;

public class AlbumBonusList : MonoBehaviour
{
	/**変数設定**/
	public LWFParts lwfParts = null;
	public AlbumBonusScene.AlbumBonusData myData = default;

	/// <summary>
	/// Indexed directly by myData.type, so slot 0 is a placeholder and acquisition types run from 1
	/// to 7; a type outside the array's bounds throws when the texture is set.
	/// </summary>
	private static string[] AcquisitionTexturePath = new string[]
	{
		"",
		"Images/AlbumBonus/school_tsubakizaka",
		"Images/AlbumBonus/school_yurihime",
		"Images/AlbumBonus/school_sakuragi",
		"Images/AlbumBonus/school_kochoran",
		"Images/AlbumBonus/school_rosary",
		"Images/AlbumBonus/school_kikyo",
		"Images/AlbumBonus/school_himawari",
	};

	private static string[] GrowthTexturePath = new string[]
	{
		"",
		"Images/AlbumBonus/year1",
		"Images/AlbumBonus/year2",
		"Images/AlbumBonus/year3",
	};

	void Awake()
	{
		//変数設定
		if (lwfParts == null)
		{
			// Falls back to the component on the same GameObject when nothing was assigned in the
			// inspector.
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
	}

	public void setItem(AlbumBonusScene.AlbumBonusData data)
	{
		myData = data;

		// 表示

		LWF.Movie buttonMovie = lwfParts.lwfSearchMovieInstance("lvUpBtnMC");
		if (buttonMovie != null)
		{
			// The button goes to its deactivate state once the activated level reaches the
			// available level; otherwise it is left as it is.
			if (myData.activated_level >= myData.available_level)
			{
				buttonMovie.GotoAndPlay("deactivate");
			}
		}

		JSON.JsonParse curBonusData = null;
		JSON.JsonParse nxtBonusData = null;

		string[] imagePath = null;
		string titleName = null;

		// Any kind other than 1 or 2 leaves the title, both bonus records and the image set null,
		// so the row gets only the none-bonus texts and the counter.
		switch (myData.kind)
		{
		case 1:
			// 成長ボーナス
			curBonusData = MasterData.Get("archive.growthbonus", myData.activate_bonus_id);   //現在取得しているボーナス内容
			nxtBonusData = MasterData.Get("archive.growthbonus", myData.next_bonus_id);   //次取得可能なボーナス内容

			string id = "ALBUM_BONUS_GROWTH_" + myData.type.ToString();
			titleName = AlbumBonusScene.growth_titleDict[id].ToString();
			imagePath = GrowthTexturePath;
			break;
		case 2:
			// 獲得ボーナス
			curBonusData = MasterData.Get("archive.acquisitionbonus", myData.activate_bonus_id);   //現在取得しているボーナス内容
			nxtBonusData = MasterData.Get("archive.acquisitionbonus", myData.next_bonus_id);   //次取得可能なボーナス内容

			id = "ALBUM_BONUS_ACQUISITION_" + myData.type.ToString();
			titleName = AlbumBonusScene.acquisition_titleDict[id].ToString();
			imagePath = AcquisitionTexturePath;
			break;
		}

		if (titleName != null)
		{
			this.lwfParts.SetText("text_bonusName", titleName);
		}

		// Level 0 means nothing is active yet, so the none-bonus text is shown even when a record
		// was found.
		if (myData.activated_level > 0 &&
			curBonusData != null)
		{
			this.lwfParts.SetText("text_effect", curBonusData["effect_text"].ToString());
		}
		else
		{
			this.lwfParts.SetText("text_effect", AlbumBonusScene.textDict["NONE_BONUS"].ToString());
		}

		if (myData.next_bonus_id > 0 &&
			nxtBonusData != null)
		{
			this.lwfParts.SetText("text_nextRequirement", nxtBonusData["condition_text"].ToString());
			this.lwfParts.SetText("text_nextEffect", nxtBonusData["effect_text"].ToString());
		}
		else
		{
			this.lwfParts.SetText("text_nextRequirement", AlbumBonusScene.textDict["NONE_BONUS"].ToString());
			this.lwfParts.SetText("text_nextEffect", AlbumBonusScene.textDict["NONE_BONUS"].ToString());
		}

		if (imagePath != null)
		{
			lwfParts.SetTexture("0_itemImg", imagePath[myData.type]);
		}

		GetText.Value nextText = AlbumBonusScene.textDict["NEXTBONUS_REST_TEXT"];
		// The remaining count is clamped at zero: next_count 10 with cond_value 7 gives 3, and
		// with cond_value 12 gives 0.
		int remCount = myData.next_count - myData.cond_value;
		if (remCount < 0)
		{
			remCount = 0;
		}
		this.lwfParts.SetText("text_next", nextText.Trans(new
			System.Collections.Hashtable(){
			{ "rest_count", remCount },
			{ "cond_value", myData.cond_value },
			{ "cond_count", myData.next_count }
		}));

	}//setItem

}//class AlbumBonusList
