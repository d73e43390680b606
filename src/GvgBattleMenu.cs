/*
 * Loads the battle UI text table and writes the menu popup's title into the base window when it
 * has LWFParts.
 */
using UnityEngine;

public class GvgBattleMenu : MonoBehaviour {
	public GameObject _baseWindows = null;
	private GetText _textDict = null;
	
	// Use this for initialization
	public void InitScreen() {
		LWFParts lp = _baseWindows.GetComponent<LWFParts>();
		_textDict = new GetText("ui_gvg_battle");
		// テキスト各種登録
		if(lp != null) {
			lp.SetText("text_popUpTitle", _textDict["MENU_POPUP_TITLE"].ToString());
		}
	}
}
