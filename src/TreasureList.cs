/*
 * Holds treasure series data and draws one series row. TreasureData, TreasureReward,
 * TreasureSeries and TreasureCompleateReward are plain holders filled through their constructors.
 * TreasureList.setItem writes a TreasureSeries's name, completion count, exchange points, six item
 * counts and seven images into LWF parts, using unit labels from the label_unit text table.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;

public class TreasureData
{
	public int id;
	public string name;
	public int num;
	
	public TreasureData(int treasure_id, string treasureName, int treasureNum)
	{
		id = treasure_id;
		name = treasureName;
		num = treasureNum;
	}
}

public class TreasureReward
{
	public string image_path;
	public int count;
	public string name;
	public string text;
	public int number;
	
	public TreasureReward(string itemImage, int itemCount, string itemName, string itemText, int rewardNumber)
	{
		image_path = itemImage;
		count = itemCount;
		name = itemName;
		text = itemText;
		number = rewardNumber;
	}
	
}

public class TreasureSeries
{
    public int id;
	public string name;
	public int pt;
	public int exp;
	public int status;
	/// <summary>
	/// Stored as a float though the constructor takes an int, so the value is converted on
	/// assignment.
	/// </summary>
	public float time;
	public TreasureData[] items;
    public List<TreasureReward> reward;
    public List<TreasureCompleateReward> compleateReward;
	public int completeCount;
	
	/// <summary>
	/// items, reward and compleateReward are not set here and stay null until assigned.
	/// </summary>
	public TreasureSeries(int series_id, string seriesName, int seriesPt, int seriesExp, int seriesStatus, int seriesTime, int seriesCompleteCount)
	{
		id = series_id;
		name = seriesName;
		pt = seriesPt;
		exp = seriesExp;
		status = seriesStatus;
		time = seriesTime;
		completeCount = seriesCompleteCount;
	}
}	

public class TreasureCompleateReward
{
	public int seriesId;
	public string description;
	public int completeCount;
	public int quantity;
	public string imagePath;
	public bool loopFlag;
	/// <summary>
	/// Not set by the constructor; they stay 0 unless assigned afterwards.
	/// </summary>
	public int loopCompleteCountStart;
	public int loopCompleteCount;

	public TreasureCompleateReward(int paramSeriesId, string paramDescription, int paramCompleteCount, int paramQuantity, string paramImagePath, bool paramLoopFlag)
	{
		seriesId = paramSeriesId;
		description = paramDescription;
		completeCount = paramCompleteCount;
		quantity = paramQuantity;
		imagePath = paramImagePath;
		loopFlag = paramLoopFlag;
	}
}

public class TreasureList : MonoBehaviour {
    
    GetText textDict;
    GetText _unitDict;

    private string seriesImage = "Images/TreasureSeries/Small/";
    private string image = "Images/Treasure/Small/";

	public LWFParts lwfParts;
	
	void Awake()
	{
		if(lwfParts == null)
			lwfParts = gameObject.GetComponent<LWFParts>();
        textDict = new GetText("ui_treasure");
        _unitDict = new GetText("label_unit");
	}
	
	/// <summary>
	/// items must hold at least six entries, or the indexing below throws.
	/// </summary>
	public void setItem(TreasureSeries series)
	{
		lwfParts.SetText("text_itemName", series.name);		
		lwfParts.SetTextFit("text_compNum", series.completeCount + _unitDict["UNIT_COUNT"].ToString());
		lwfParts.SetTextFit("text_exchangePt", series.pt + _unitDict["UNIT_POINT"].ToString());

		// Writes raw counts to labels 0 to 5; labels 1 to 6 are then rewritten below with a unit
		// suffix.
		for(int i = 0; i < 6; i++)
		{
            lwfParts.SetText("text_itemNum_" + i, series.items[i].num);	
		}
        // Labels are numbered from 1 while items start at 0, so text_itemNum_1 shows items[0];
        // e.g. a num of 3 gives 3 followed by the UNIT_ITEM text.
        lwfParts.SetTextFit("text_itemNum_1", series.items[0].num + _unitDict["UNIT_ITEM"].ToString());	
        lwfParts.SetTextFit("text_itemNum_2", series.items[1].num + _unitDict["UNIT_ITEM"].ToString());	
        lwfParts.SetTextFit("text_itemNum_3", series.items[2].num + _unitDict["UNIT_ITEM"].ToString());	
        lwfParts.SetTextFit("text_itemNum_4", series.items[3].num + _unitDict["UNIT_ITEM"].ToString());	
        lwfParts.SetTextFit("text_itemNum_5", series.items[4].num + _unitDict["UNIT_ITEM"].ToString());	
        lwfParts.SetTextFit("text_itemNum_6", series.items[5].num + _unitDict["UNIT_ITEM"].ToString());	

		// The large image is keyed by series id, e.g. id 12 loads Images/TreasureSeries/Small/12;
		// the six small images use each item's id under the treasure folder.
		lwfParts.SetTexture("0_list_itemImg_big", seriesImage + series.id);
		lwfParts.SetTexture("0_list_itemImg_1", image + series.items[0].id);
		lwfParts.SetTexture("0_list_itemImg_2", image + series.items[1].id);
		lwfParts.SetTexture("0_list_itemImg_3", image + series.items[2].id);
		lwfParts.SetTexture("0_list_itemImg_4", image + series.items[3].id);
		lwfParts.SetTexture("0_list_itemImg_5", image + series.items[4].id);
		lwfParts.SetTexture("0_list_itemImg_6", image + series.items[5].id);
    }
}
