/*
 * Runs the raid help-request screen. Entering it with a JSON array builds the rescue list, while
 * coming back to it only restores the header and background.
 */
using UnityEngine;
using LWF;

public class RaidCallHelpScene : SceneBase , UIReceiver
{
	public GameObject scrollArea ;

	public override void Init()
    {
		base.Init();
	}
	
	public override void startTo(object[] args)
	{
		base.startTo (args);
		// args[0] must be the JSON array that SetData reads, because it is cast directly.
		this.RaidCallHelpSceneInit((JSON.JsonParse)args[0]);
	}
	public override void backTo(object[] args)
	{
		base.backTo(args);
		// Passing null on return skips SetData, so the list is not rebuilt.
		this.RaidCallHelpSceneInit(null);
	}

	private void RaidCallHelpSceneInit(JSON.JsonParse data)
	{
		SceneManager.instance.getGlobalMenuParts().SetSceneBackReturn(true, true);

		// 背景切り替え
		SceneManager.instance.setBackground("Images/Background/raid_bg", this.backgroundType);

		if (data != null) {
			this.SetData (data);
		}
	}
	
	private void SetData(JSON.JsonParse data)
	{
		// data[0] holds rescue_player_list, the player ids, and data[1] holds player_list, the
		// profiles those ids key into.
		JSON.JsonParse playerList = data[1]["player_list"];
		ScrollParts.setScroll<JSON.JsonParse>( scrollArea, data[0]["rescue_player_list"].ToList (),(item,parts)=>{
			RaidCallHelpItem o = parts.gameObject.GetComponent<RaidCallHelpItem>();
			// Rows without a RaidCallHelpItem are left unfilled.
			if(o == null) {
				return;
			}
			o.SetItem(item, playerList);
		});
	}

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

    public void UIReceiverReset()
    {
    }
    #region UICallback
	/// 全員協力バトル
	private void e_helpAllBT(UIEvent ev)
	{
		// Any event other than a single tap or a long press is ignored, and the other two handlers
		// check the same way.
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
	}


	/// 通常バトル協力依頼
	private void e_helpBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
	}
	
	/// シナリオクエスト
	private void e_scenarioQuestBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		Singleton<SceneManager>.instance.changeScene("scenarioSelect", null, false, false ,false);
	}
	#endregion
}
