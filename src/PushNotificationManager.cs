/*
 * Registers the device with Google Cloud Messaging for push notifications and sends the resulting
 * token to the game server. init subscribes to the plugin's events, and OnDisable removes the same
 * subscriptions. Register either reuses a saved token or asks the plugin for a new one;
 * registrationSucceededEvent then saves that token and starts the binding coroutine. Binding waits
 * until Environ.Token exists, then posts the device token together with the device identifiers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PushNotificationManager : Singleton<PushNotificationManager> {
	
	//受信時に呼ばれる
	//AndroidでPendingインテントを受け取った時。（タップした時)
	private void notificationReceivedEvent(Dictionary<string, object> dict){
	}
	
	//登録時
	//こいつがgoogle cloud messaging の登録　この関数が呼ばれたら登録番号を送信する
	private void registrationSucceededEvent(string registrationId){
		//自分のDeivceToken取得
		Logger.debug("registrationSucceededEvent: " + registrationId);
		
		//処理
		GlobalObject.Config.deviceToken = registrationId;
		// Marks the saved token as obtained through this registration path, so that Register can
		// bind it directly next time instead of registering again.
		GlobalObject.Config.isFiveRocksToken = true;
		GlobalObject.Config.Save() ;

		// 通知を有効にする↑で登録したトークンを設定する
		StartCoroutine(PushNotificationBindDevice(GlobalObject.Config.deviceToken));
		
	}

	private void unregistrationFailedEvent(string error){
		Logger.debug("unregistrationFailedEvent: " + error);
	}
	private void registrationFailedEvent(string error){
		Logger.debug("registrationFailedEvent: " + error);
	}
	private void unregistrationSucceededEvent(){
	}
	
	
	/// <summary>
	/// A saved token is used only when the flag is also true. Otherwise registration starts again,
	/// and the result arrives through registrationSucceededEvent.
	/// </summary>
	public void Register(){
		//登録済みなら
		if(!string.IsNullOrEmpty(GlobalObject.Config.deviceToken) && GlobalObject.Config.isFiveRocksToken == true){
			// 通知を有効にする
			StartCoroutine(PushNotificationBindDevice(GlobalObject.Config.deviceToken));
		} else {
			Logger.debug("PushNotificationManager Register");
			GoogleCloudMessaging.register(Seisyunhime.SenderID);
			FiveRocksUnity.FiveRocks.SetGcmSender(Seisyunhime.SenderID);
		}

	}


	public void Unregister () {
		GoogleCloudMessaging.unRegister ();
	}
	public override void init ()
	{
		//親の処理
		base.init ();
		
		Logger.debug("PushNotificationManager init");

		GoogleCloudMessagingManager.notificationReceivedEvent += notificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent += registrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent += unregistrationFailedEvent;
		GoogleCloudMessagingManager.registrationFailedEvent += registrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent += unregistrationSucceededEvent;

	}
	
	/// <summary>
	/// Removes exactly the handlers added in init, so the static plugin events stop calling into a
	/// disabled manager.
	/// </summary>
	void OnDisable ()
	{
		GoogleCloudMessagingManager.notificationReceivedEvent -= notificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent -= registrationSucceededEvent;
		GoogleCloudMessagingManager.unregistrationFailedEvent -= unregistrationFailedEvent;
		GoogleCloudMessagingManager.registrationFailedEvent -= registrationFailedEvent;
		GoogleCloudMessagingManager.unregistrationSucceededEvent -= unregistrationSucceededEvent;

	}
	
	private IEnumerator PushNotificationBindDevice(string deviceToken)
	{
		// Polls every 10 seconds until Environ.Token is non-null and non-empty, so the post is
		// never sent before that token exists.
		while(Environ.Token == null || Environ.Token.Length == 0)
		{
			yield return new WaitForSeconds(10);
		}
		
		HTTP.RequestMessage request = HTTP.RequestManager.API.post("/api/device/push_notification/bind_device") ;
		request.SetData("device_token", deviceToken);
		request.SetData("uuid", Environ.UUID);
		request.SetData("udid", Environ.UDID);
		// The response callback is empty, so nothing here acts on the result of the bind request.
		request.Send(
		             delegate(HTTP.ResponseMessage response) {
		             },
		             null
		             );
		
		yield break;
	}
}
