/*
 * Notification list scene. On entry it resets receivers, shows the schoolroom background and
 * requests the notification list, then fills ScrollArea with NewsInfoList rows. backTo only
 * restores the background.
 */
using UnityEngine;
using HTTP;

public class NewsInfoScene : SceneBase, UIReceiver
{
    
    JSON.JsonParse[] m_notificationList;
    
	public NewsInfoScene()
	{
	}
	
	public void UIReceiverReset () {}
	public GameObject getDelegateUIReceiver() { return null; }
	
    public override void Init()
    {
        base.Init();
    }
	
	public override void startTo(object[] args)
	{
		resetRecivers(this.gameObject);
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();
        
        // 通知情報取得処理
        newsInfoListDownload();
	}
	
	public override void backTo(object[] args)
	{
		SceneManager sceneManager = Singleton<SceneManager>.instance;
		sceneManager.setBackground("Images/Background/back_schoolroom", SceneManager.BackgroundType.PATTERN_RAND);
		sceneManager.enableBackground();
	}
    // スクロールを表示する
    private void newsInfoListDownload()
    {
        RequestMessage requestMsg = RequestManager.API.get("/api/notification/list");
        requestMsg.Send((ResponseMessage responce) => {
            // Keeps the downloaded list on the scene.
            m_notificationList = responce.data["message_list"].ToArray();
            int index = 0;
            ScrollParts.setScroll("ScrollArea", m_notificationList, (JSON.JsonParse item, UIParts parts)=>{
                index++;
                NewsInfoList itemObj = parts.gameObject.GetComponent<NewsInfoList>();
                if(itemObj == null) return;
                // The counter is incremented before use, so rows get frames 2, 3, 4, 5, 1 and so
                // on. The parent is null, so these rows hide no popup.
                itemObj.setItem(item, index%5+1, null);
            });
        });
    }
}
