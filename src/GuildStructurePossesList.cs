/*
 * Shows one treasure row with its name, acquire points plus the localized unit label, and a small
 * image, and lets the player toggle it. Each toggle adds or removes the row's JSON in the
 * checkedList of the GuildStructureInfo component on the "structure" object. Awake must run before
 * setItem, because setItem reads the unit dictionary Awake creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuildStructurePossesList : MonoBehaviour,UIReceiver{
	
	public LWFParts lwfParts;
	
	public JSON.JsonParse treasureData;
	GetText _unitDict;
	
	public void UIReceiverReset(){
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
	
	void Awake(){
		if ( lwfParts == null ){
			lwfParts = gameObject.GetComponent<LWFParts>();
		}
		_unitDict = new GetText ("label_unit");
	}	
	
	//===========================================================
	//リストに値を挿入
	//============================================================
	public void setItem( JSON.JsonParse data ){
		
		MTreasure treasure = new MTreasure(data["treasure_id"].ToInt());
		//概要情報
		lwfParts.SetText("text_name"			, treasure.Name);
		lwfParts.SetText("text_structurePoint"	, treasure.acquirePoint+_unitDict["UNIT_POINT"].ToString());
		lwfParts.SetTexture("0_treasureImg", treasure.GetImagePath(ImageSize.Small));
		
		treasureData = data;
	}
	
	
	public void e_treasureListBT( UIEvent ev ){
		if( ev.singleTapEventp() || ev.longPressEventp() ){
			GuildStructurePossesList instance = ev.parts.gameObject.GetComponent<GuildStructurePossesList>();
			LWF.Movie movieCheck = lwfParts.lwfSearchMovieInstance("treasureListMC");
			// Flips the row's selected state; the state read back afterwards decides whether to
			// add or remove.
			lwfParts.setMovieSelected( movieCheck,!lwfParts.movieSelectedp(movieCheck),string.Empty );
			
			//選択したらデータに保持
			GuildStructureInfo info = GameObject.Find("structure").GetComponent<GuildStructureInfo>();
			
			// The key is the last dot-separated segment of the part name, so a part named "List.3"
			// gives 3; int.Parse throws if that segment is not a number.
			string[] splitname = ev.parts.name.Split('.');
			int num = int.Parse(splitname[splitname.Length-1]);
			
			bool check = false;
			if( lwfParts.movieSelectedp(movieCheck) ){
				check = true;
			}
			
			if( check ){
				// An existing key is left as it is, so selecting twice does not overwrite, and
				// removing an absent key is skipped.
				if( !info.checkedList.ContainsKey(num) ){
					info.checkedList[num] = instance.treasureData;
				}
			}else{
				if( info.checkedList.ContainsKey(num) ){
					info.checkedList.Remove(num);
				}
			}
		}
	}
	
}
