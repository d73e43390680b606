/*
 * Fills one information-tab row with a title, a two-line message and a blank time, and opens the
 * row's scene on press; chageScene returns false and does nothing when the entry names no scene.
 */
using UnityEngine;

public class UserHomeFeedInfoItem : MonoBehaviour{

	public LWFParts parts;

	private string change_scene_name;

	/// <summary>
	/// Feedデータから、表示するオブジェクトの情報を詰める
	/// </summary>
	/// <param name="data"></param>
	public void SetItem(JSON.JsonParse data){

		change_scene_name = data["feed_change_scene_name"].ToString();
		parts.SetTextFit("text_title", data["feed_title"].ToString());
		parts.SetTextFitLineCount("text_detail", 2,data["feed_message"].ToString());
		parts.SetTextFit("text_time", string.Empty);
	}

	public bool chageScene() {
		
		if (!string.IsNullOrEmpty(change_scene_name)) {
			
			Singleton<SceneManager>.instance.changeScene(change_scene_name, null);
			
			
			return true;
		}
		return false;
	}

}
