/*
 * Shows the chosen base card in a popup titled by mode: MODE_TOKKUN gets the training title, any
 * other mode the awakening one. Awake loads the text table that setItem uses.
 */
using UnityEngine;

public class CombinePopupSelectBaseCard : MonoBehaviour {

	public enum BOOT_MODE : int
	{
		MODE_TOKKUN = 0,
		MODE_KAKUSEI,
	};

	public CombineData combineData;

	public LWFParts lwfBase;
	public CardDetail cardParts;
	
	private GetText textDict;


	// Use this for initialization
	void Awake( ){
		textDict = new GetText("ui_combine");
	}

	public void setItem(CombineData data, BOOT_MODE mode){
		
		combineData = data;

		if(mode == BOOT_MODE.MODE_TOKKUN){
			//特訓のタイトルセット
			lwfBase.SetText("text_popUpTitle", textDict["BASE_SELECT_TOKKUN_TITLE"].ToString());
		} else {
			//覚醒進化のタイトルセット
			lwfBase.SetText("text_popUpTitle", textDict["BASE_SELECT_KAKUSEI_TITLE"].ToString());
		}

		cardParts.setItem(combineData.PlayerCard);

	}
}
