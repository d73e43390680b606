/*
 * Turns a tap on a row's button into an e_showSuppoterList message carrying the row's quest data,
 * and ignores taps that hit no button.
 */
using UnityEngine;
using LWF;

public class QuestSubList : QuestListBase
{
	public override void singleTapCallback(Vector2 pos, Button button){
		UIEvent ev = UIEvent.create(UIEvent.Kind.singleTap, this.lwfParts, this.questData);
		if (button != null) {
			this.lwfParts.sendMessageAll ("e_showSuppoterList", ev);
		}
	}
}
