/*
 * Two-page quest detail popup. SetData fills page 0 with the raid boss card and page 1 with a
 * scroll of rewards, each only when its key is present in the data. It then resets to page 0. The
 * arrow handlers step nowPage between 0 and 1, wrapping in both directions. setPage then shows
 * that page's object and hides the other.
 */
using UnityEngine;
using Quest;

public class QuestReadyDetailPopup : MonoBehaviour,UIReceiver {
	
	public LWFParts misson_boss_info;
	public GameObject misson_reward_info_scroll;
	
	
	private int nowPage;

	public void SetData(JSON.JsonParse data){
		GetText textDict = new GetText("ui_quest_detail_popup");

		//情報によってゲームオブジェクトをON OFFする感じ
		misson_boss_info.gameObject.SetActive(true);

		misson_reward_info_scroll.SetActive(true);

		if( data.Contains("raid_boss") ){
			MCard cardData =  MCard.Get( data["raid_boss"]["card_id"].ToInt() );
			misson_boss_info.SetTexture("0_itemImg480",cardData.GetImagePath(ImageSize.Short));
			misson_boss_info.SetTextFit("text_name",cardData.Name);
			misson_boss_info.SetTextFit("text_schoolName",cardData.Charactor.Text["GROUP_NAME"]);
			
			misson_boss_info.lwfSearchMovieInstance("attributeMarkMC").GotoAndStop( cardData.Charactor.Data["element_id"].ToInt() );
		}


		if( data.Contains("reward_list") ){
			ScrollParts.setScroll< JSON.JsonParse >(misson_reward_info_scroll, data["reward_list"].ToList(), (item, parts) => {
				LWFParts lwfParts =  parts as LWFParts;
				if (lwfParts == null) {
					return;
				}

				IEntityModel entity = MEntity.Get( item["entity_type"].ToInt(), item["entity_id"].ToInt() );

				// The reward_type string is used as a key into the popup's text dictionary to get
				// the title.
				lwfParts.SetTextFit("text_itemTitle",textDict[ item["reward_type"].ToString() ].ToString() );
				lwfParts.SetTextFit("text_itemComment",entity.GetNameWithQuantity(item["quantity"].ToInt()));
				lwfParts.SetTexture("0_itemImg200",entity.GetThumbnailPath(ImageSize.Medium));
			});
		}

		// The popup always opens on the boss page, even when the data has no raid_boss.
		nowPage = 0;

		setPage();

	}

	private void e_arrow_LBT(UIEvent ev){
		// With only two pages, either arrow toggles the page: stepping back from 0 gives -1, which
		// wraps to 1.
		nowPage--;
		if( nowPage < 0 ){
			nowPage = 1;
		}
		setPage();
	}

	private void e_arrow_RBT(UIEvent ev){
		nowPage++;
		if( nowPage > 1 ){
			nowPage = 0;
		}
		setPage();
	}
	
	
	
	/// <summary>
	/// Any nowPage other than 0 or 1 leaves both objects as they were.
	/// </summary>
	private void setPage(){
		switch( nowPage ){
		case 0:
			misson_boss_info.gameObject.SetActive(true);
			misson_reward_info_scroll.SetActive(false);
			break;
		case 1:
			misson_boss_info.gameObject.SetActive(false);
			misson_reward_info_scroll.SetActive(true);
			break;
		}
		
	}

	public GameObject getDelegateUIReceiver() {
		return null;
	}
	public void UIReceiverReset() {
	}
}
