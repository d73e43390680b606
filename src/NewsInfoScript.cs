/*
 * Fills a popup's scroll area from the same notification list as NewsInfoScene, with row frames
 * cycling through the same index%5+1 pattern. It passes the popup so a row can hide it after
 * changing scene.
 */
using UnityEngine;
using LWF;
using HTTP;
public class NewsInfoScript : MonoBehaviour {
    public GameObject newsInfoScrollObj;

	public void setItem() {
        PopupParts popup = gameObject.GetComponent<PopupParts> ();
        RequestMessage requestMsg = RequestManager.API.get("/api/notification/list");
        requestMsg.Send((ResponseMessage responce) => {
            int index = 0;
            ScrollParts.setScroll(this.newsInfoScrollObj, responce.data["message_list"].ToArray(), (JSON.JsonParse item, UIParts parts)=>{
                index++;
                NewsInfoList itemObj = parts.gameObject.GetComponent<NewsInfoList>();
                if(itemObj == null) return;
                
                itemObj.setItem(item, index%5+1, popup);
            });
        });
    }
}
