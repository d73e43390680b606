/*
 * Popup for choosing how many of one material item to use or sell. setItem shows the item,
 * switches the info panel between combine and sell, and sets two limits. One is a hard maximum: 10
 * when combining, 9999 when selling. The other is a usable quantity: the owned count when selling,
 * or the smaller of the owned count and what BuildupCalc says fills the base card. The minus,
 * plus, all and keyboard handlers keep selectedNumber within these limits, write it to text_point
 * and call setButtonStatus.
 */
using UnityEngine;
using System.Collections;
using System;

public class CombinePopupSelectTeacher : MonoBehaviour, UIReceiver {

	/// <summary>
	/// Count shown in text_point. setItem starts it at 1, then lowers it to the usable quantity,
	/// which may make it 0.
	/// </summary>
	public int selectedNumber = 1;
	public CombineBuildupMaterialData combineBuildupMaterialData;
	public bool isSell = false;
	/// <summary>
	/// Hard ceiling, chosen per mode in setItem.
	/// </summary>
	private int m_current_max = MAX_NUM;
	private const int MAX_NUM = 10;//最大数値
	private const int MAX_SELL_NUM = 9999;//売る時の最大数値
	private LWFParts lwfParts;

	private GetText textDict;
	private GetText _unitDict;

	/// <summary>
	/// Usable quantity set by setItem; every control caps selectedNumber by it.
	/// </summary>
	private int m_canConsumeQuantity;

	public void UIReceiverReset(){
	}

	public GameObject getDelegateUIReceiver() {
		return null;
	}

	void Awake( ){
		if( lwfParts == null ) lwfParts = this.gameObject.GetComponent<LWFParts>();

		textDict = new GetText("ui_combine");
		_unitDict   = new GetText("label_unit");
	}


	public void setItem(CombineBuildupMaterialData data, bool isSell){

		selectedNumber = 1;
		MBuildupMaterial material = data.BuildupMaterial;

		//教材画像
		lwfParts.SetTexture("0_cardImg", material.GetImagePath(ImageSize.Small));

		//教材名
		lwfParts.SetTextFit("text_teacherName_popUp", data.BuildupMaterial.Name);


		//表示画像チェンジ
		LWF.Movie movie = lwfParts.lwfSearchMovieInstance("teacherSellInfoMC");
		if(movie != null){
			
			string gotoMC = "combine";
			if(isSell){
				gotoMC = "sell";
			}
			movie.GotoAndStop(gotoMC);
		}
		if(isSell){
			//売る時
			m_current_max = MAX_SELL_NUM;
		} else {
			m_current_max = MAX_NUM;
		}

		//所属数
		lwfParts.SetTextFit("text_syozokuNum_popUp", textDict["TOKKUN_MATERIAL_NUMBER"].ToString() + data.quantity + _unitDict["UNIT_HUMAN"].ToString());
		//売値
		lwfParts.SetTextFit("text_teacherPrice_popUp", textDict.Trans("REWARD_MONEY_LABEL",new Hashtable{{"reward_money", data.BuildupMaterial.Data["sale_price"].ToInt()}}));

		// Owning 8 when 3 would fill the base card gives 3, and selling with 8 owned gives 8. If
		// the base card is already capped this is 0, so selectedNumber drops to 0 and every button
		// greys out.
		int maxQuantity = data.quantity;
		if(!isSell){
			maxQuantity = BuildupCalc.instance.CalcMaterialConsumption(data.BuildupMaterial);
		}
		if(maxQuantity<data.quantity)
			m_canConsumeQuantity = maxQuantity;
		else
			m_canConsumeQuantity = data.quantity;
		if(m_canConsumeQuantity < selectedNumber)
			selectedNumber = m_canConsumeQuantity;
		lwfParts.SetText("text_point", selectedNumber.ToString());
		// setButtonStatus below reads these limits and selectedNumber, so it must run after they
		// are set.
		this.isSell = isSell;
		combineBuildupMaterialData = data;
		setButtonStatus();
		lwfParts.ForceExec();

	}

	/// <summary>
	/// Branches are checked in order. Nothing usable disables everything, zero selected disables
	/// minus and OK, and reaching the hard maximum or the usable quantity disables plus and all.
	/// For example, selling 12000 owned items at 9999 takes the hard-maximum branch.
	/// </summary>
	private void setButtonStatus(){

		int maxQuantity = m_canConsumeQuantity;
		if(maxQuantity < 1){
			lwfParts.SetEnableButtonMC("minusBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("plusBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("allBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("okMC", false, "deactive");
		}else if( selectedNumber < 1 ) {
			lwfParts.SetEnableButtonMC("minusBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("plusBtnMc", true, 1);
			lwfParts.SetEnableButtonMC("allBtnMc", true, 1);
			lwfParts.SetEnableButtonMC("okMC", false, "deactive");
		}
		else if( selectedNumber == m_current_max ) {
			lwfParts.SetEnableButtonMC("minusBtnMc", true, 1);
			lwfParts.SetEnableButtonMC("plusBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("allBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("okMC", true, 1);
		}
		else if( selectedNumber == maxQuantity ) {
			lwfParts.SetEnableButtonMC("minusBtnMc", true, 1);
			lwfParts.SetEnableButtonMC("plusBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("allBtnMc", false, "deactive");
			lwfParts.SetEnableButtonMC("okMC", true, 1);
		}
		else {
			lwfParts.SetEnableButtonMC("minusBtnMc", true, 1);
			lwfParts.SetEnableButtonMC("plusBtnMc", true, 1);
			lwfParts.SetEnableButtonMC("allBtnMc", true, 1);
			lwfParts.SetEnableButtonMC("okMC", true, 1);
		}
	}

	private void e_minusBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		// Stops at 0, where OK is greyed out.
		if( selectedNumber > 0 ) {
			selectedNumber --;
		}
		else {
			selectedNumber = 0;
		}

		lwfParts.SetText("text_point", selectedNumber.ToString());
		
		setButtonStatus();
	}
	private void e_plusBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();

		int maxQuantity = m_canConsumeQuantity;

		// Grows by one only while under both limits. Otherwise it snaps to the smaller limit, e.g.
		// limits 10 and 3 give 3.
		if( selectedNumber < m_current_max && selectedNumber < maxQuantity ) {
			selectedNumber ++;
		}
		else {
			if(maxQuantity > m_current_max){
				selectedNumber = m_current_max;
			}else{
				selectedNumber = maxQuantity;
			}
		}

		lwfParts.SetText("text_point", selectedNumber.ToString());
		
		setButtonStatus();
	}
	private void e_editTextBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();
		int pawNum = m_canConsumeQuantity;

		Singleton<KeyboardManager>.instance.OpenKeyboard(delegate(int kmSelect, string input) {
			//アップデートで表示
			lwfParts.SetText("text_point", input);
			if(kmSelect == KeyboardManager.INPUT_OK){
				int num = 0;

				try{
					// Non-numeric input keeps the current count.
					num = int.Parse(input);
				} catch (Exception){
					//数字以外を入力した場合は数字のままで入力
					num = selectedNumber;
				}

				// Clamped to the usable quantity, then the hard maximum, then 0. For example,
				// input 50 with 12 usable and a maximum of 10 gives 10.
				if( num > m_canConsumeQuantity ) {
					num = m_canConsumeQuantity;
				}

				if(num > m_current_max){
					num = m_current_max;
				} else if( num < 0 ){
					num = 0;
				}
				selectedNumber = num;

				lwfParts.SetText("text_point", selectedNumber.ToString());
				
				setButtonStatus();

			} else if(kmSelect == KeyboardManager.INPUT_CANCEL){
				lwfParts.SetText("text_point", selectedNumber.ToString());
			}
		}, selectedNumber.ToString(), TouchScreenKeyboardType.NumberPad);
		Singleton<KeyboardManager>.instance.SetLimit( 4 );
	}
	private void e_allBT(UIEvent ev) {
		Singleton<LWFManager>.instance.SetPushedButton();

		int maxQuantity = m_canConsumeQuantity;

		// Jumps to the usable quantity, lowered to the hard maximum if it is larger.
		selectedNumber = maxQuantity;

		if(maxQuantity > m_current_max){
			selectedNumber = m_current_max;
		}

		lwfParts.SetText("text_point", selectedNumber.ToString());
		
		setButtonStatus();
	}



}
