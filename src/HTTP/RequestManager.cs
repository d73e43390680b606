/*
 * Runs one serial HTTP queue driven from Update: callers enqueue RequestMessage objects, and a
 * single hand-stepped coroutine takes them one at a time. For each message it applies the optional
 * pre-delay, sends, waits for completion and then branches on the status code. JSON replies first
 * run their interrupt events and then reach the message's own response handling. Other statuses
 * re-enqueue for a retry, log in and then retry, start a redirect polling loop, or raise an error
 * popup offering resend or quit. init must run before Update, because it creates the error texts
 * and the coroutine.
 */
namespace HTTP
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	
	/// <summary>RequestManager</summary>
	public class RequestManager : Singleton<RequestManager>
	{
		private GetText errorText;

		private IEnumerator httpRequestCoroutine;

		/// <summary> キュー </summary>
		private Queue webQueue = Queue.Synchronized( new Queue() );

		public RequestManager()	{}

		/// <summary>Live且德API Path</summary>
		public static class API
		{
			public static RequestMessage RequireApiHeaders (RequestMessage request)
			{
				// The authorization header is stored empty; create puts the current token in its
				// place when the request is built, so the token is read at send time.
				request.SetHeader("X-Accept", "application/json");
				request.SetHeader("UserAgent", Environ.UserAgent);
				request.SetHeader("X-Galnovo-Authorization", string.Empty);
				request.SetHeader("X-Device-Platform", Environ.DevicePlatform);
				request.SetHeader("X-Device-Version", Environ.DeviceVersion);
				request.SetHeader("X-Device-Language-Locale", Environ.DeviceLanguageLocale);
				request.SetHeader("X-Device-TimeZone", Environ.DeviceTimeZone);

				// Master-data and DLC version headers are added only for URIs under the
				// application server's /api/ prefix.
				if (request.uri.StartsWith(Singleton<ServerManager>.instance.getApplicationServer() + "/api/")) {
					request.SetHeader("X-Device-MDUpdated", Environ.MasterDataUpdatedTime);
					request.SetHeader("X-Device-DLCVersion", Environ.DLCVersion);
				}
				// Like every header left empty, this one is dropped when create builds the
				// request.
				request.SetHeader ("Expect", string.Empty);
				return request;
			}

			public static RequestMessage get (string path)
			{
				string uri = Singleton<ServerManager>.instance.getApplicationServer() + path;
				RequestMessage requestMessage = new RequestMessage("GET", uri);
				return RequireApiHeaders(requestMessage);
			}

			public static RequestMessage post (string path)
			{
				string uri = Singleton<ServerManager>.instance.getApplicationServer() + path;
				RequestMessage requestMessage = new RequestMessage("POST", uri);
				requestMessage.SetHeader ("Content-Type", "application/json");
				return RequireApiHeaders(requestMessage);
			}

			public static BulkRequest bulk ()
			{
				string uri = Singleton<ServerManager>.instance.getApplicationServer() + "/api/bulk/";
				BulkRequest requestMessage = new BulkRequest("POST", uri);
				requestMessage.SetHeader ("Content-Type", "application/json");
				// The cast back holds because RequireApiHeaders returns the same object it was
				// given.
				return (BulkRequest)RequireApiHeaders(requestMessage);
			}
		}

		/// <summary>Static MethodのがValue等叩いた時に楽Wrapしているのはまずかった</summary>
		public static RequestMessage get( string uri )
		{
			// Unlike API.get, these take a full URI rather than a path and add none of the
			// standard headers.
			return new RequestMessage( "GET", uri );
		}

		/// <summary>Static MethodのがValue等叩いた時に楽Wrapしているのはまずかった</summary>
		public static RequestMessage post( string uri )
		{
			return new RequestMessage( "POST", uri );
		}
		
		
		/// <summary>キューにメッセージを追加</summary>
		public void AddMessage( RequestMessage request )
		{
			webQueue.Enqueue( request );
		}

		//リクエストコルーチン
		IEnumerator HttpRequestCoroutine(){
			// The loop never exits; Update advances it one step per frame, and each yield hands
			// control back until the next frame.
			while( true ) {
				yield return null;

				// メッセージが入るまでループ
				while( webQueue.Count == 0 ) {
					yield return new UnityEngine.WaitForSeconds( 0.1f );
				}

				// HTTP Request
				RequestMessage	message      = (RequestMessage)webQueue.Dequeue();
				float preWaitSeconds = message.getPreWaitSeconds();
				if ( preWaitSeconds > 0.0f ) {
					yield return new UnityEngine.WaitForSeconds( preWaitSeconds );
				}

				// Loading covers only the send itself; the interrupt dispatch below runs after the
				// indicator is removed.
				message.showLoading();

				var request = message.create();
				request.Send();

				while( !request.isDone ) {
					yield return null;
				}

				message.removeLoading();

				var httpResponse = request.response;

				// Connection error
				if ( httpResponse == null ) {
					Logger.warn( "Http SocketException: " + message.uri );
					StartCoroutine( showErrorPopup( message, errorText["SocketException"].ToString() ) );
					continue;
				}

				ResponseMessage response = new ResponseMessage( request, httpResponse );
				

				// Success
				if ( httpResponse.status == 200 ) {
					bool isError		= false;
					string contentType	= httpResponse.GetHeader("Content-Type");
					// The encrypted x-data type counts as JSON just as plain JSON does, unless the
					// message opted out with SetNotNeedJson; matching is by prefix, so a type with
					// a charset suffix still qualifies.
					bool isJson			= ( contentType.StartsWith( "application/json" ) || contentType.StartsWith( "application/x-data" ) ) && !message.isNotNeedJson;
					bool isText			= contentType.StartsWith( "text/" );

					if ( isJson ) {
						// Interrupt events are processed before any callback, so cut-ins and data
						// updates are already applied when the success handler runs.
						var dispatcher = new InterruptDispatcher( message, response.json["interrupt_events"] );
						foreach ( var wait in dispatcher.Dispatch() ) {
							yield return wait;
						}
					}

					try {
						// For JSON or text, a non-empty exception_message shows a popup and calls
						// the failure callback, and Response still runs afterwards; any other
						// content type goes straight to the success callback.
						if ( isJson || isText ) {
							// exception_messages が返されていたら警告表示して ErrorCallback も呼ぶ
							if ( response.json.Contains( "exception_message" ) ) {
								string notifText = response.json["exception_message"].ToString();
								// メッセージが１文字以上であればエラーダイアログ表示
								if( notifText.Length > 0 ){
									Singleton<PopupManager>.instance.showErrorPopup( response.json["exception_message"].ToString() );
									message.Error( response );
								}
							}
							// exception_messages が返されていても、とりあえず Succeeded は呼ぶ
							message.Response( response );
						} else {
							message._suceededCallback( response );
						}
					} catch( System.Exception e ){
						Logger.error( e.StackTrace );
					}
				}
				// Errorが406
				else if( httpResponse.status == 406 ) {
					// exception_messages が返されていたら警告表示
					Singleton<PopupManager>.instance.showErrorPopup( response.json["exception_message"].ToString() );
					message.Error( response );
				}
				// Redirect
				else if ( httpResponse.status == 303 ) {
					// A 303 starts polling the Location target; the original success callback and
					// cut-in receiver are carried over to that new request.
					this.deductResponse( httpResponse, message._suceededCallback, message._cutinReceiver );
				}
				// Gateway timeout
				else if( httpResponse.status == 504 ) {
					// A 504 re-enqueues the message without touching its retry counter, and calls
					// its failure callback each time.
					yield return new UnityEngine.WaitForSeconds( 1.0f );
					webQueue.Enqueue( message );
					message.Error( response );
				}
				// Serverエラー
				else if ( httpResponse.status >= 500 && httpResponse.status <= 599 ) {
					// Other 5xx replies spend one retry; with the default counter of 3 the message
					// is sent three times in all before the error popup appears.
					if ( message.updateRetryCounter() ) {
						yield return new UnityEngine.WaitForSeconds( 1.0f );
						webQueue.Enqueue( message );
					} else {
						Logger.warn( "Http ServerError: " + message.uri );
						StartCoroutine( showErrorPopup( message, errorText["ServerError"].ToString() ) );
					}
				}
				// AUTH
				else if( httpResponse.status == 401 ) {
					// On 401 a login is started, and the message is re-enqueued only from the
					// login's callback.
					GalnovoLiveManager.Login(
						delegate(ResponseMessage r){
							webQueue.Enqueue( message );
						}
					);
				}
				// Not Found
				else if( httpResponse.status == 404 ) {
					Logger.warn( "Http 404 NotFound: " + message.uri );
					// サーバからエラーの場合、返したいのでエラーはだす
					message.Error( response );
				}
				// その他ステータスコード
				else {
					Logger.warn("Http Exception {0}: {1}",httpResponse.status, message.uri );
					StartCoroutine( showErrorPopup( message, errorText["Exception"].ToString() ) );
				}
			}
		}


		/// <summary>deductとの通信</summary>
		private void deductResponse( Response response, Action<ResponseMessage> callback, Action<string, AbstractMovie> receiver )
		{
			string location = response.GetHeader( "Location" );
			// For an https URL the scheme's slashes end before index 10, so the search finds the
			// slash after the host, and the substring keeps only the path and query; API.get then
			// prefixes the application server again.
			int pos = location.IndexOf( '/', 10 ); // https://の後のスラッシュを探す
			location = response.GetHeader( "Location" ).Substring( pos );
			Logger.info( "* Http Redirect => {}", location );
			var request = API.get( location );
			request.setPreWaitSeconds( 1.0f );
			// The poll request gets 60 retries instead of the default 3; each pending reply and
			// each failure spends one.
			request.setRetryCounter( 60 ); // 思いの外ポーリング時間が短くかつ回数が増えるので増やす
			// getResult叩く過程でログインする可能性があるのでNoErrorオン
			request.SetNoError();
			request._cutinReceiver  = receiver;
			request.Send(
				res =>
				{
					// result.status in the reply data picks the outcome: 1 re-queues while retries
					// last, 3 and 5 show an error, and 4 hands the reply to the original success
					// callback; any other value does nothing.
					var status = res.data["result"]["status"].ToInt();
					switch( status )
					{
					// Pending
					case 1:
						if ( request.updateRetryCounter() ) {
							webQueue.Enqueue( request );
						} else {
							Singleton<PopupManager>.instance.showErrorPopup( errorText["DeductError"].ToString() );
						}
						break;
					// Execution failed
					case 3:
						Singleton<PopupManager>.instance.showErrorPopup( errorText["DeductError"].ToString() );
						break;
					// a request succeededful.
					case 4:
						callback( res );
						break;
					// a request succeededful but expense was insufficient
					case 5:
						Singleton<PopupManager>.instance.showErrorPopup( errorText["DeductInsufficientError"].ToString() );
						break;
					}
				},
				(res)=>
				{
					// Failures share the same retry budget as pending replies and re-queue the
					// same way.
					if ( request.updateRetryCounter() ) {
						webQueue.Enqueue( request );
					} else {
						Singleton<PopupManager>.instance.showErrorPopup( errorText["DeductError"].ToString() );
					}
				}
			);
		}


		public override void init()
		{
			// Both the error texts and the coroutine are created here, so this must run before the
			// first Update.
			this.errorText = new GetText( "network_error" );
			this.httpRequestCoroutine = HttpRequestCoroutine();
		}

		void Update()
		{
			try {
				// Each frame advances the request loop by one step.
				this.httpRequestCoroutine.MoveNext();
			}
			catch ( System.Exception e ) {
				Logger.error( e.ToString() );
				// If a step throws, the loop is replaced by a fresh one; the message being handled
				// at that moment is not re-queued, while messages still waiting in the queue stay
				// there.
				this.httpRequestCoroutine = HttpRequestCoroutine();
			}
		}

		
		/// <summary>
		/// Last application status, set by RequestMessage.Response from a response header; it
		/// starts at 1.
		/// </summary>
		int m_appStatus = 1;
		internal void SetAppStatusCode(int status)
		{
			this.m_appStatus = status;
		}
		public int GetAppStatusCode(){
			return this.m_appStatus;
		}

		private IEnumerator showErrorPopup( RequestMessage message, string text )
		{
			// With SetNoError the popup is skipped entirely, but the failure callback below is
			// still called.
			if ( !message.isNoError ) {
				// A notification that is not an error popup is hidden, and the loop then waits
				// until no notification is active before showing the send error.
				if ( Singleton<PopupManager>.instance.isActivePopupNotification() && !Singleton<PopupManager>.instance.showedErrorPopup() ) {
					Singleton<PopupManager>.instance.hideErrorPopup();
				}

				while ( Singleton<PopupManager>.instance.isActivePopupNotification() ) {
					yield return null;
				}

				// The retry choice re-enqueues the same message; the other choice clears the whole
				// queue and quits the application.
				Singleton<PopupManager>.instance.showSendError(
					text,
					() => webQueue.Enqueue( message ),
					() =>  {
						webQueue.Clear();
						UnityEngine.Application.Quit();
					}
				);
			}
			// Reached on both paths with a null response, so failure handlers must accept null.
			message.Error( null );
		}
	}

}
