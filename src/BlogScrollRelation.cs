/*
 * Fills one relation row for a character with the friend's name and icon, a relation line of text,
 * and a label of friend, acquaintance or rival. The text and label come from matching the friend
 * against nine relation slots of the character, and each slot is tied to one relation kind code
 * from 0 to 8 read at the given index of RelationKindALL. The row's go-to-blog button is shown
 * only when inHand is true.
 */
using System.Collections.Generic;
using UnityEngine;
using JSON;

public class BlogScrollRelation : MonoBehaviour {
	
	public LWFParts lwfParts;
	
	public MCharactor charactor;
	
	public MCharactor friend;

#region Unity callback

	void Awake(){
		// LWFParts参照取得
		if (this.lwfParts == null) {
			this.lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}
#endregion

#region 公開関数
	/// <summary>
	/// 関係リストアイテムの作成
	/// </summary>
	public void setItemBlogRelation(MCharactor charactor, MCharactor friend, int index, bool inHand) {

		this.charactor = charactor;
		this.friend = friend;

		this.lwfParts.SetText("text_relationStudentName", friend.Data["name"].ToString());

		string relationSerif = string.Empty;
    string relationType = string.Empty;
		// index selects one entry of this list, so it must be within the list's range for the
		// comparisons below.
		IList<int> relationKindList = charactor.RelationKindALL;

		// A slot matches only when it is set, its pk equals the friend's pk, and the kind at index
		// equals that slot's code, so a friend listed in two slots is told apart by the kind.
		// Example: kind 4 with Friend2 matching takes friend_2_text and the acquaintance label.
		if(charactor.BestFriend1 != null && friend.pk == charactor.BestFriend1.pk && relationKindList[index] == 0){
			relationSerif = charactor.Data["best_friend_1_text"].ToString();
			relationType = "friend";
		}else if(charactor.BestFriend2 != null && friend.pk == charactor.BestFriend2.pk && relationKindList[index] == 1){
			relationSerif = charactor.Data["best_friend_2_text"].ToString();
			relationType = "friend";
		}else if(charactor.BestFriend3 != null && friend.pk == charactor.BestFriend3.pk && relationKindList[index] == 2){
			relationSerif = charactor.Data["best_friend_3_text"].ToString();
			relationType = "friend";
		}else if(charactor.Friend1 != null && friend.pk == charactor.Friend1.pk && relationKindList[index] == 3){
			relationSerif = charactor.Data["friend_1_text"].ToString();
			relationType = "acquaintance";
		}else if(charactor.Friend2 != null && friend.pk == charactor.Friend2.pk && relationKindList[index] == 4){
			relationSerif = charactor.Data["friend_2_text"].ToString();
			relationType = "acquaintance";
		}else if(charactor.Friend3 != null && friend.pk == charactor.Friend3.pk && relationKindList[index] == 5){
			relationSerif = charactor.Data["friend_3_text"].ToString();
			relationType = "acquaintance";
		}else if(charactor.Rival1 != null && friend.pk == charactor.Rival1.pk && relationKindList[index] == 6){
			relationSerif = charactor.Data["rival_friend_1_text"].ToString();
			relationType = "rival";
		}else if(charactor.Rival2 != null && friend.pk == charactor.Rival2.pk && relationKindList[index] == 7){
			relationSerif = charactor.Data["rival_friend_2_text"].ToString();
			relationType = "rival";
		}else if(charactor.Rival3 != null && friend.pk == charactor.Rival3.pk && relationKindList[index] == 8){
			relationSerif = charactor.Data["rival_friend_3_text"].ToString();
			relationType = "rival";
		}

		this.lwfParts.SetText("text_serif", relationSerif);
		this.lwfParts.SetTexture("0_studentImg", string.Format("Images/CharactorIcon/Small/{0}-01", friend.pk));

		// When no slot matched, the text is empty and the label movie stays on whatever frame it
		// already had.
		if(relationType != string.Empty){
			this.lwfParts.lwfSearchMovieInstance("relationLabelMC").GotoAndStop(relationType);
		}

		this.lwfParts.lwfSearchMovieInstance("goBlogBtnMC").SetVisible(inHand);
	}
#endregion
}
