/*
 * Wraps the live server's account, wallet and push endpoints in static methods that each build a
 * RequestMessage, send it and react in callbacks. Login chooses guest or account login from
 * Environ.Username. Both logins store the returned token in Environ.Token, which
 * VerifyReceiptAndTopup and PushNotificationBindDevice later send, so those calls need a finished
 * login. The singleton instance holds only the in-flight flags and the callbacks waiting on a
 * running login.
 */
using System;
using HTTP;

namespace HTTP
{
    public class GalnovoLiveManager : Singleton<GalnovoLiveManager>
    {
		/// <summary>
		/// Each flag is set before its request is sent and cleared in both its success and failure
		/// handlers, so it blocks a duplicate request of that kind while one is in flight.
		/// </summary>
		public bool isGuestLoginSending{ get; private set; }
	    public bool isGalnovoLoginSending{ get; private set; }
		public bool isGalnovoSignupSending{ get; private set; }
		// ログイン中に届いたコールバック (そのログインの結果で呼ぶ)
		private GalnovoLiveCallback pendingCallback;
	    
	    public GalnovoLiveManager() : base()
	    {
		    this.isGuestLoginSending = false;
		    this.isGalnovoLoginSending = false;
		    this.isGalnovoSignupSending = false;
	    }
	    
		/// <summary>
		/// A null Username means no account is stored, so the device logs in as a guest; any other
		/// value, even an empty string, takes the account login.
		/// </summary>
		public static void Login( GalnovoLiveCallback callback ) {
			if( Environ.Username == null ) {
				GuestLogin ( callback );
			}else {
				GalnovoLogin ( callback );
			}
		}
        
        public static void GuestLogin( GalnovoLiveCallback callback )
        {
			// A call made while a guest login runs sends nothing: its callback is added to the
			// multicast delegate pendingCallback, which the running request's success handler will
			// invoke.
			if( Singleton<GalnovoLiveManager>.instance.isGuestLoginSending ) {
				Singleton<GalnovoLiveManager>.instance.pendingCallback += callback;
				return;
			}
			Singleton<GalnovoLiveManager>.instance.isGuestLoginSending = true;

	        string relativeURL = "/accounts/login/guest/";
			string absoluteURL = Singleton<ServerManager>.instance.getGalnovoLiveServer() + relativeURL;
		
			RequestMessage req = new RequestMessage( "GET", absoluteURL );
			req.SetParam( "dn", string.Empty );
			req.SetParam( "dp", Environ.DevicePlatform );
			req.SetParam( "vid", Environ.VID );
			req.SetParam( "v", Environ.OS );
			req.SetParam( "ak", Singleton<ServerManager>.instance.getGalnovoLiveApplicationKey() );
			req.Send( 
				delegate(ResponseMessage response) {
					Singleton<GalnovoLiveManager>.instance.isGuestLoginSending = false;
					// Merging the queued delegates into this call's callback lets one response
					// serve every caller. If A started the login and B then C arrived meanwhile,
					// callback becomes A+B+C and each runs once, in that order. Clearing the queue
					// keeps them from running again on a later login.
					callback += Singleton<GalnovoLiveManager>.instance.pendingCallback;
					Singleton<GalnovoLiveManager>.instance.pendingCallback = null;
					// Only a status of "successful" stores the token and invokes the callbacks;
					// any other status leaves every waiting callback uncalled.
					if( response.json["status"].ToString() == "successful" ) {
						
						Environ.Token   = response.json["token"].ToString();
						
						// The token is stored before the callbacks run, so they can already send
						// it, and push binding is sent after them with the same token.
						callback(response);

						//PUSH通知に使うデバイストークンの登録
						PushNotificationBindDevice(GlobalObject.Config.deviceToken);

						// The game user id from the response becomes the analytics user id.
						string user_id = response.json["game_user_id"].ToString();
						FiveRocksUnity.FiveRocks.SetAppDataVersion(Seisyunhime.bundleVersion + string.Empty);
						FiveRocksUnity.FiveRocks.SetUserId(user_id);
						FiveRocksUnity.FiveRocks.SetUserCohortVariable(1, "Android");
					}
				}, delegate(ResponseMessage response) /* failure callback */ {
					// On failure the queued callbacks are dropped without being called.
					Singleton<GalnovoLiveManager>.instance.isGuestLoginSending = false;
					Singleton<GalnovoLiveManager>.instance.pendingCallback = null;
				}
				);
        }
        
        
        public static void GalnovoLogin( GalnovoLiveCallback callback )
        {
			if( Singleton<GalnovoLiveManager>.instance.isGalnovoLoginSending ) {
				Singleton<GalnovoLiveManager>.instance.pendingCallback += callback;
				return;
			}
			Singleton<GalnovoLiveManager>.instance.isGalnovoLoginSending = true;

	        string relativeURL = "/accounts/login/galnovo/";
			string absoluteURL = Singleton<ServerManager>.instance.getGalnovoLiveServer() + relativeURL;
		
			// Unlike the guest login this is a POST whose JSON body carries the stored
			// credentials; the query parameters are the same.
			RequestMessage req = new RequestMessage( "POST", absoluteURL );
			req.SetHeader( "Content-Type", "application/json" );
			req.SetParam( "dn", string.Empty );
			req.SetParam( "dp", Environ.DevicePlatform );
			req.SetParam( "vid", Environ.VID );
			req.SetParam( "v", Environ.OS );
			req.SetParam( "ak", Singleton<ServerManager>.instance.getGalnovoLiveApplicationKey() );
			req.SetData( "username", Environ.Username );
			req.SetData( "password", Environ.Password );
			req.Send( 
				delegate(ResponseMessage response) {
					Singleton<GalnovoLiveManager>.instance.isGalnovoLoginSending = false;
					callback += Singleton<GalnovoLiveManager>.instance.pendingCallback;
					Singleton<GalnovoLiveManager>.instance.pendingCallback = null;
					if( response.json["status"].ToString() == "successful" ) {
						
						Environ.Token   = response.json["token"].ToString();
						
						callback(response);

						//PUSH通知に使うデバイストークンの登録
						PushNotificationBindDevice(GlobalObject.Config.deviceToken);
					}
				}, delegate(ResponseMessage response) /* failure callback */ {
					Singleton<GalnovoLiveManager>.instance.isGalnovoLoginSending = false;
					Singleton<GalnovoLiveManager>.instance.pendingCallback = null;
				}
				);
        }

        
        
		public static void GalnovoSignup( string username, string password, GalnovoLiveCallback callback )
        {
			// A duplicate signup is ignored outright: unlike the logins, its callback is not
			// queued and never runs.
			if( Singleton<GalnovoLiveManager>.instance.isGalnovoSignupSending ) {
				return;
			}
			Singleton<GalnovoLiveManager>.instance.isGalnovoSignupSending = true;

			string absoluteURL = "/accounts/bind/galnovo/";
		
			RequestMessage req = new RequestMessage( "POST", absoluteURL );
			req.SetHeader( "Content-Type", "application/json" );
			req.SetParam( "token", string.Empty );
			req.SetParam( "dn", string.Empty );
			req.SetParam( "dp", Environ.DevicePlatform );
			req.SetParam( "vid", Environ.VID );
			req.SetParam( "v", Environ.OS );
			req.SetParam( "ak", Singleton<ServerManager>.instance.getGalnovoLiveApplicationKey() );
			req.SetData( "username", username );
			req.SetData( "password", password );
			req.Send( 
				delegate(ResponseMessage response) {
					Singleton<GalnovoLiveManager>.instance.isGalnovoSignupSending = false;
					if( response.json["status"].ToString() == "successful" ) {
						
						// Credentials are saved only after the server accepts them, so a later
						// Login takes the account path.
						Environ.Token    = response.json["token"].ToString();
						Environ.Username = username;
						Environ.Password = password;
						
						callback(response);
					}
				}, delegate(ResponseMessage response) /* failure callback */ {
					Singleton<GalnovoLiveManager>.instance.isGalnovoSignupSending = false;
				}
				);
        }

        public static void VerifyReceiptAndTopup(string receiptData, string signature, System.Action<ResponseMessage> successCallback)
        {
	        string relativeURL = "/wallet/android_verify_receipt_and_topup/";
			string absoluteURL = Singleton<ServerManager>.instance.getGalnovoLiveServer() + relativeURL;
			// The receipt, its signature and the current token are sent together with the
			// application key.
			RequestMessage req = HTTP.RequestManager.get(absoluteURL);
	
			req.SetParam( "client_id",    "android_" + Seisyunhime.BundleIdentifier);
	        req.SetParam( "signature",    signature );
	        req.SetParam( "ak",           Singleton<ServerManager>.instance.getGalnovoLiveApplicationKey() );
			req.SetParam( "token",        Environ.Token );
			req.SetParam( "receipt",      receiptData );
			req.SetParam( "wallet_type",  Environ.DeviceLanguageLocale );
            req.SetNoError();
	
			req.Send( 
				delegate(ResponseMessage response) {
					// Only the success path reports back, because no failure handler is passed.
					successCallback(response);
				}, null
				);
        }

		public static void PushNotificationBindDevice( string deviceToken ) {
			
			// Without a device token there is nothing to bind; when one is present, the bind
			// result is ignored in both handlers.
			if( string.IsNullOrEmpty(deviceToken ) ) {
				return;
			}
			
			string relativeURL = "/push_notification/bind_device/";
			string absoluteURL = Singleton<ServerManager>.instance.getGalnovoLiveServer() + relativeURL;
			RequestMessage req = HTTP.RequestManager.get(absoluteURL);
			
			req.SetParam( "ak", Singleton<ServerManager>.instance.getGalnovoLiveApplicationKey() );
			req.SetParam( "token", Environ.Token );
			req.SetParam( "platform_type", Environ.DevicePlatform );
			req.SetParam( "device_token", deviceToken );
			
			req.Send( 
				delegate(ResponseMessage response) {
				}, 
				delegate(ResponseMessage response) {
				}
			);
		}
    }
}
