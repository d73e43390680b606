/*
 * Quest list item. Tapping a locked item, with or without a button, changes to the "subject"
 * scene. On an unlocked item, tapping questDetailBT broadcasts e_showQuestDetail with charactorID;
 * any other button broadcasts e_showSubScroll with questData.
 */
using UnityEngine;

public class QuestMainList : QuestListBase
{
	public int subListType;
	public int charactorID;
	public bool isUnlocked;

	public override void singleTapCallback(Vector2 pos, LWF.Button button)
	{
		if (isUnlocked == false) {

			Singleton<LWFManager>.instance.SetPushedButton();
			Singleton<SceneManager>.instance.changeScene("subject", new object[] {true});
		} else if( button != null ){
			if( button.name == "questDetailBT" ){
				UIEvent ev = UIEvent.create(UIEvent.Kind.singleTap,lwfParts,charactorID);
				lwfParts.sendMessageAll("e_showQuestDetail", ev);
			}else{
				UIEvent ev = UIEvent.create(UIEvent.Kind.singleTap,lwfParts,questData);
				lwfParts.sendMessageAll("e_showSubScroll", ev);
			}
		}
	}
}
