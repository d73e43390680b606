/*
 * Fills one community-tab feed row from a feed entry and the card picked for it, and changes scene
 * when the row is pressed. SetItem shows the category name from master data, the card's medium
 * thumbnail at the given rank, the message fitted to two lines and the update time, and stores the
 * destination scene and target id for chageScene.
 */
using UnityEngine;

public class UserHomeFeedCommunityItem : MonoBehaviour{

	public LWFParts parts;

	/// <summary>
	/// シーン遷移先
	/// </summary>
	private string change_scene_name;

	/// <summary>
	/// 他ユーザーページへ遷移したときのユーザーID
	/// </summary>
	private string target_id;

	/// <summary>
	/// Feedデータから、表示するオブジェクトの情報を詰める
	/// </summary>
	/// <param name="data"></param>
	public void SetItem(JSON.JsonParse data, int card_id, int rank_id){
		//カテゴリー情報の取得
		JSON.JsonParse category_data = MasterData.Get("feed.feed_category", data["category"].ToInt());

		//カード情報の取得
		MCard card = MCard.Get( card_id);
		parts.SetTexture("0_itemImg", card.GetThumbnailPath(ImageSize.Medium, rank_id));

		parts.SetTextFit("text_title", category_data["name"].ToString());
		parts.SetTextFitLineCount("text_detail", 2,data["message"].ToString());
		Debug.Log(data.Contains("update_at_str"));
		parts.SetTextFit("text_time", data["updated_at_str"].ToString());
		//遷移先シーン情報格納
		change_scene_name = data["change_scene_name"].ToString();
		
		target_id = data["target_id"].ToString();
	}

	/// <summary>
	/// シーン遷移
	/// </summary>
	/// <returns></returns>
	public bool chageScene() {
		// An empty scene name means no navigation and returns false; othersPage gets target_id as
		// its only argument, and any other scene gets none.
		if (!string.IsNullOrEmpty(change_scene_name)) {
			
			if (change_scene_name == "othersPage") {
				
				Singleton<SceneManager>.instance.changeScene(change_scene_name, new object[] {target_id});
				
			}else {
				
				Singleton<SceneManager>.instance.changeScene(change_scene_name, null);
				
			}

			return true;
		}
		return false;
	}
}
