/*
 * Shows the monthly login bonus stamp card. GetSendAPI builds the POST request for the stamp
 * endpoint. startTo sets the campus background and passes sceneData to setStampList, which draws
 * every cell's reward icon and stamped state and then the month label.
 */
using UnityEngine;
using System.Collections.Generic;
using HTTP;

public class LoginBonusListScene : SceneBase, UIReceiver
{
    private GetText textDict;
    
	public LWFParts lwfParts = null;

	public LoginBonusListScene()
	{

	}
	public override void Init()
    {
        base.Init();
        textDict = new GetText("ui_navi");
        // The named object is looked up only when nothing was assigned in the inspector.
        lwfParts = lwfParts ?? GameObject.Find("LWFParts.loginBonusListLoginBonusList").GetComponent<LWFParts>();
    }
    public static RequestMessage GetSendAPI(object[] args)
    {   
       RequestMessage request = RequestManager.API.post("/api/loginbonus/stamp/");
       return request;
    }
	
	public override void startTo(object[] args)
	{
	    resetRecivers(this.gameObject);
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();
        setStampList(sceneData);
	}

	public override void backTo(object[] args)
	{
	    resetRecivers(this.gameObject);

        SceneManager sceneManager = Singleton<SceneManager>.instance;
        sceneManager.setBackground("Images/Background/back_campus", SceneManager.BackgroundType.PATTERN_RAND);
        sceneManager.enableBackground();
	}
    // イベントスタンプ表示用
    public void setStampList(JSON.JsonParse response_data)
    {
        // Rewards are indexed by day number. If two entries share a day, the later one wins.
        Dictionary<int, JSON.JsonParse> stamp_dict = new Dictionary<int, JSON.JsonParse>();
        foreach(JSON.JsonParse j in response_data["stamp_list"].ToList()){
            stamp_dict[j["day"].ToInt()] = j; 
        }
        // Draws cells 1 to 36. Each sheet first goes to frame i, then either gets the reward icon
        // or switches to "blank".
        for(int i =1; i < 37; i++)
        {
            // 白紙スタンプ設定
            lwfParts.lwfSearchMovieInstance("sheet" + i.ToString()).GotoAndStop(i);
            if(stamp_dict.ContainsKey(i))
            {
                // エンティティ作成
                IEntityModel model_item = MEntity.Get(stamp_dict[i]["entity_type"].ToInt(), stamp_dict[i]["entity_id"].ToInt());
                // アイコンテクスチャ設定
                lwfParts.SetTexture("0_itemImg", model_item.GetThumbnailPath(ImageSize.Small), lwfParts.lwfSearchMovieInstance("sheet" + i.ToString()));
            }
            else
            {
                // 報酬未設定
                lwfParts.lwfSearchMovieInstance("sheet" + i.ToString()).GotoAndStop("blank");
            }
            // Cell i shows a stamp when stamp_count is at least i. For example, a count of 5
            // stamps cells 1 to 5 and sets cells 6 to 36 to "none".
            if(response_data["stamp_count"].ToInt() >= i)
            {
                // スタンプ表示
                lwfParts.lwfSearchMovieInstance("stamp" + i.ToString()).GotoAndStop("stamp_done");
            }
            else
            {
                // スタンプ非表示
                lwfParts.lwfSearchMovieInstance("stamp" + i.ToString()).GotoAndStop("none");
            }
        }
        lwfParts.SetText("text_month", response_data["month"].ToInt());
    }

	public void UIReceiverReset () {}
	public GameObject getDelegateUIReceiver() { return null; }
	
}
