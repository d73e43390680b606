/*
 * Shows one episode row's image, keeps its episode and area-info JSON for the tap handler, and
 * shows the detail parts only for event episodes.
 */
using UnityEngine;

public class ScenarioSelectEpisodeItem : MonoBehaviour
{
	public LWFParts lwfParts;
	public LWFParts detailParts;
	public JSON.JsonParse episodeData;
	public JSON.JsonParse areaInfoData;

	public void setItem(JSON.JsonParse data, JSON.JsonParse areaInfo, bool eventParts)
	{
		episodeData = data;
		areaInfoData = areaInfo;

		string img_path = "Images/ScenarioQuest/Episode/" + episodeData["id"].ToInt();
		lwfParts.SetTexture("0_episodeListImg", img_path);
		
		detailParts.gameObject.SetActive (eventParts);

		lwfParts.ForceExec();
	}
}
