/*
 * Shows the pre-battle screen for a quest boss. On entry it reads the boss record passed in
 * args[0] and fills in the boss portrait, HP bar, name, level, the player's battle point gauge and
 * the current deck's nine card slots. Update then keeps the battle point label and gauge in step
 * with the user record. Both start buttons post the same boss request and differ only in the
 * consume amount. On the response, either the battle point recovery popup opens or the scene
 * switches to raidBattle, naming a result scene and this scene as the return target.
 */
using System;
using HTTP;
using Quest;
using UnityEngine;

public class QuestBattlePrepare :  SceneBase, UIReceiver
{
	public CharactorParts bossImage;
	
	public QuestBattlePrepare()
	{
	}
	
	void Update ()
	{
		// The label and gauge are polled every frame but only rewritten when the user record
		// reports a change, such as a battle point recovery from the popup.
		MUser user = MUser.Get();
		if (user.IsModified()) {
			SetText("text_bp", user.Data["battle_point"].ToString()+"/"+user.Data["max_battle_point"].ToString());
			SetBar("gaugeMC", user.Data["battle_point"].ToLong(), user.Data["max_battle_point"].ToLong());
		}
	}
	
	public override void startTo(object[] args)
	{
		base.startTo (args);
		// args[0] must be the boss JSON, since a value of another type would make this cast throw.
		JSON.JsonParse data = (JSON.JsonParse)args[0];
		QuestBattlePrepareSceneInit(data);
	}
	
	public override void backTo(object[] args)
	{
		// Returning from another scene only restores the background, because the boss and deck
		// labels set at start are still on screen.
		base.backTo (args);
		Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
	}
	
	//QuestBattlePrepareScene初期化
	void QuestBattlePrepareSceneInit(JSON.JsonParse data)
	{
		Singleton<SceneManager>.instance.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		MUser user = MUser.Get();
		SetText("text_bp", user.Data["battle_point"].ToInt()+"/"+user.Data["max_battle_point"].ToString());
		SetBar("gaugeMC", user.Data["battle_point"].ToLong(), user.Data["max_battle_point"].ToLong());
		JSON.JsonParse bossData = MasterData.Get("raid.raidboss", data["raidboss_id"].ToInt());
		MCard card = MCard.Get(bossData["card_id"].ToInt());
		bossImage.changeId(card.Data["charactor_id"].ToString(), false);
		// The portrait pose id is derived from the card's pose, for example pose_id 3 gives 3*10+1
		// = 31.
		int pose_id = card.Data["pose_id"].ToInt() * 10 + 1;
		bossImage.changePoseId(pose_id.ToString(), true);
		
		SetBar("bossBar", data["hp"].ToLong(), data["max_hp"].ToLong());
		SetText("text_bossName", bossData["name"].ToString());
		SetText("text_bossLevel", "Lv."+data["level"].ToString());
		SetText("text_bossHpDefault", data["hp"].ToString()+"/"+data["max_hp"].ToString());
		
		var deck = Singleton<QuestManager>.instance.GetCurrentDeck();
        // The larger button shows three times the deck's Vit, for example Vit 120 shows 120 on the
        // smaller button and 360 on the larger one.
        var ap = deck.Vit * 3;
        
        SetText(MC("startBtn20PtMC"), "text_damage", deck.Vit);
		SetText(MC("startBtn50PtMC"), "text_damage", ap);
		
		// Slots are 1-based (card1MC to card9MC) and read deck[i] with the same index, and each
		// empty slot hides its container.
		for (var i = 1; i <= 9; ++i) {
			LWF.Movie container = MC("card" + i.ToString() + "MC");
			var card2 = deck[i];
			if (card2 != null) {
				container.SetVisible(true);
				SetTexture("0_cardImg", card2.GetImagePath(ImageSize.Short), "QuestBattleStartDeckCards", container);
			} else {
				container.SetVisible(false);
			}
		}
	}
	
	public GameObject getDelegateUIReceiver(){
		return null;
	}
	
	public void UIReceiverReset ()
	{
	}
	
	void e_start20PtBT (UIEvent ev)
	{
		// Only a single tap or a long press starts the battle, and any other UI event is ignored.
		if (!ev.singleTapEventp () && !ev.longPressEventp()) {
			return;
		}
		
		
        HTTP.RequestMessage msg = HTTP.RequestManager.API.post("/api/quest/boss/");

        msg.SetData("quest_id", Singleton<QuestManager>.instance.GetQuestID());
        msg.SetData("quest_type", Singleton<QuestManager>.instance.GetQuestType());
        msg.SetData("deck_name", Singleton<QuestManager>.instance.GetCurrentDeck().Type);
        msg.SetData("consume", 10);

        msg.Send((response) =>
        {
            var data = response.data;

            // When the server flags empty_bp, no scene change happens and the recovery popup opens
            // instead.
            if (data["empty_bp"].ToBoolean())
            {
                Singleton<PopupManager>.instance.showRecoveryBpPopup();
            }
            else
            {
            	// Quest index 8 sends the battle's result to questTotalResult and any other index
            	// to questResult1, while the last argument tells raidBattle which scene to come
            	// back to.
            	if(Singleton<QuestManager>.instance.GetCurrentQuestIndex() == 8) {
            	    Singleton<SceneManager>.instance.changeScene("raidBattle", new object[] { response.data, "questTotalResult", "questBattlePrepare"  }, true);
            	}else{
            	    Singleton<SceneManager>.instance.changeScene("raidBattle", new object[] { response.data, "questResult1", "questBattlePrepare" }, true);
            	}
            }
        });
	}
	
	void e_start50PtBT (UIEvent ev)
	{
		if (!ev.singleTapEventp () && !ev.longPressEventp()) {
			return;
		}
		
		HTTP.RequestMessage msg = HTTP.RequestManager.API.post("/api/quest/boss/");

        msg.SetData("quest_id", Singleton<QuestManager>.instance.GetQuestID());
        msg.SetData("quest_type", Singleton<QuestManager>.instance.GetQuestType());
        msg.SetData("deck_name", Singleton<QuestManager>.instance.GetCurrentDeck().Type);
        // Apart from this consume value of 25, this request and its response handling match
        // e_start20PtBT.
        msg.SetData("consume", 25);

        msg.Send((response) =>
        {
            var data = response.data;

            if (data["empty_bp"].ToBoolean())
            {
                Singleton<PopupManager>.instance.showRecoveryBpPopup();
            }
            else
            {
            	if(Singleton<QuestManager>.instance.GetCurrentQuestIndex() == 8) {
            	    Singleton<SceneManager>.instance.changeScene("raidBattle", new object[] { response.data, "questTotalResult", "questBattlePrepare"  }, true);
            	}else{
            	    Singleton<SceneManager>.instance.changeScene("raidBattle", new object[] { response.data, "questResult1", "questBattlePrepare" }, true);
            	}
            }
        });
	}
}
