/*
 * Static helpers shared by the combine screens. TextDict loads the ui.ui_combine master text on
 * first use and keeps it for later calls. money holds the yen value that CombineTabTeacher
 * compares against a preview's cost. The other helpers wrap text in a color tag, build the
 * rare-medal result message and open a popup that leads to the story scene.
 */
using System.Linq;
using System.Collections;
using JSON;
public static class CombineUtil {
	private	static JsonParse m_textDict = null;
	public static int money = 0;

	public static JsonParse TextDict
	{
		get{
			if(m_textDict == null){
				m_textDict = MasterData.GetAll("ui.ui_combine");
			}
			return m_textDict;
		}
	}

	public static string colorTagString(string str, string colorStr="red")
	{
		// A null or empty color falls back to red. So colorTagString("12") returns
		// "<color=red>12</color>".
		if (colorStr == null || colorStr.Length == 0) {
			colorStr = "red";
		}
		return "<color=" + colorStr + ">" + str + "</color>";
	}

	//
	// レアメダル獲得メッセージを生成
	//
	public static System.Text.StringBuilder makeRareMedalResultText(JsonParse raremedal)
	{
		System.Text.StringBuilder obtainedText = new System.Text.StringBuilder();
		// When acquire_quantity is 0 or less, the builder is returned empty.
		if (raremedal["acquire_quantity"].ToInt() > 0)
		{
			obtainedText.AppendLine(TextDict["GET_RAREMEDAL_MESSAGE"].Trans(new Hashtable()
			{
				{"acquire_quantity", raremedal["acquire_quantity"].ToString()}
			}));

			int successCount = raremedal["success_count"].ToInt();
			int greatSuccessCount = raremedal["great_success_count"].ToInt();
			int superSuccessCount = raremedal["super_success_count"].ToInt();

			// Only the success tiers with a count above 0 are listed, each as text, "x" and the
			// count.
			if (successCount > 0)
			{
				obtainedText.Append(TextDict["SUCCESS_TEXT"].ToString() + "x" + successCount + " ");
			}
			if (greatSuccessCount > 0)
			{
				obtainedText.Append(TextDict["GREAT_SUCCESS_TEXT"].ToString() + "x" + greatSuccessCount + " ");
			}
			if (superSuccessCount > 0)
			{
				obtainedText.Append(TextDict["SUPER_SUCCESS_TEXT"].ToString() + "x" + superSuccessCount + " ");
			}
			obtainedText.AppendLine();

			// The after value is before plus acquired, so 3 before and 2 acquired shows 5.
			int quantity = raremedal["before_quantity"].ToInt() + raremedal["acquire_quantity"].ToInt();
			obtainedText.AppendLine(TextDict["GET_RAREMEDAL_COUNT"].Trans(new Hashtable()
			{
				{"before_quantity", raremedal["before_quantity"].ToString()},
				{"after_quantity", quantity}
			}));
		}

		return obtainedText;
	}

	//
	// ストーリーポップアップの表示
	//
	public static void showStoryPopup(MCard card, int beforeRankID)
	{
		string popupLabelText = TextDict["MESSAGE_COMFIRM_PLAY_STORY"].ToString();

		Singleton<PopupManager>.instance.showPopup(
			popupLabelText,
			Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT,
			string.Empty,
			delegate(string closeButton, PopupParts p)
			{
				Singleton<PopupManager>.instance.hidePopup();
				// Selecting in the popup hides it and changes to the story scene, passing 0 and
				// the card's pk as arguments.
				Singleton<SceneManager>.instance.changeScene("story", new object[] { 0, card.pk }, false, true, false);
			},
			null
		);
	}
}
