/*
 * Describes one queued HTTP call: method, URI, headers, query parameters, a JSON body, loading
 * display, pre-send delay, retry budget and callbacks. Callers configure it and call Send, which
 * stores the callbacks and places the message on the RequestManager queue. The manager later calls
 * create to build the wire request, and on a successful JSON or text reply it calls Response.
 * Response reads the application status and ban headers, may show maintenance, update or ban
 * popups, and only then calls the success callback. Error forwards to the failure callback when
 * one was set.
 */
namespace HTTP
{
	using System;
	using System.Text;
	using System.Net;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>RequestをWrap</summary>
	public class RequestMessage
	{
		
		/// <summary>
		/// エラーポップアップを表示しない
		/// </summary>
		public bool	isNoError;
		public string		method;
		public string		uri;
		
		/// <summary>リクエスト送信前のWait:ローディングは出したい場合とかに使う想定</summary>
		protected float		_preWaitSeconds;
		
		/// <summary>リトライ回数</summary>
		protected int		_retryCounter = 3;
		
		/// <summary>
		/// Set by Send; RequestManager also calls it directly for other content types and passes it
		/// on for redirects.
		/// </summary>
		public System.Action<ResponseMessage>		_suceededCallback;
		public System.Action<ResponseMessage>		_failedCallback;
		/// <summary>
		/// Receives cut-in movies built from interrupt events; while it is null, the dispatcher
		/// plays them itself.
		/// </summary>
		public System.Action<string, AbstractMovie>	_cutinReceiver;
		protected LOADING_TYPE		_loadingType;
		public bool isNotNeedJson;

		/// <summary>パラメータ・ヘッダ</summary>
		protected Dictionary<string,string>	_headers = new Dictionary<string,string>();
		
		/// <summary>リクエストパラメータ</summary>
		protected Dictionary<string,string>	_params = new Dictionary<string,string>();
		
		/// <summary>リクエストデータ</summary>
		protected Dictionary<string,object>	_data = new Dictionary<string,object>();

        /// <summary>ローディング時の背景色 </summary>
		protected Color				_loadingBackGroundColor = new Color( 0.0f, 0.0f, 0.0f, 0.5f );


		/// <summary>Constructor</summary>
		/// <param name="method">HTTP Method</param>
		/// <param name="uri">リクエストURI</param>
		public RequestMessage( string method, string uri )
		{
			this.method = method;
			this.uri    = uri;
		}
		
		/// <summary> Errorを出したくない時に指定 </summary>
		public void SetNoError(){
			this.isNoError = true;
		}
		
		/// <summary>送信Delay設定</summary>
		public void setPreWaitSeconds( float seconds ) {
			this._preWaitSeconds = seconds;
		}

		public float getPreWaitSeconds() {
			return this._preWaitSeconds;
		}
		
		public void setRetryCounter( int count ) {
			this._retryCounter = count;
		}
		
		// とりまリトライは外からいじり倒しても良さそうなので
		// privateにしなくてOK
		public bool updateRetryCounter()
		{
			// Decrements first, then tests: starting from 3 it returns true, true, false, so a
			// caller that re-sends on true makes three attempts in all, and every call after
			// reaching 0 returns false.
			return ( this._retryCounter -= 1 ) > 0;
		}


		#region ローディングの制御

		/// <summary>ローディングタイプ：表示モードを設定する</summary>
		public void SetLoading( LOADING_TYPE loadingType )
		{
			this._loadingType = loadingType;
		}

		/// <summary>ローディング背景色を設定する</summary>
		public void SetLoadingBackColor( Color color )
		{
			this._loadingBackGroundColor = color;
		}
		
		
		/// <summary>レスポンスをjson受け取らない場合を設定する</summary>
		public void SetNotNeedJson( bool not_need )
		{
			this.isNotNeedJson = not_need;
		}

		#endregion

		/// <summary> API用のヘッダを設定します </summary>
		/// <param name="name"> ヘッダの名前 </param>
		/// <param name="value"> ヘッダの値 </param>
		public void SetHeader( string name, string value )
		{
			// Setting a name again replaces the earlier value.
			this._headers[name] = value;
		}

		/// <summary> 設定されている HTTP header の値を取得します </summary>
		/// <param name="name"> ヘッダ名 </param>
		/// <returns> ヘッダの値, なければ空文字列 </returns>
		public string GetHeader( string name )
		{
			return this._headers.ContainsKey( name ) ? this._headers[name] : String.Empty;
		}

		#region パラメータの制御

		/// <summary>リクエストパラメータを登録</summary>
		public void SetParam( string name, string value )
		{
			// Dictionary.Add throws on a repeated name, so each parameter can be set only once;
			// the same holds for SetData.
			this._params.Add( name, value );
		}

		/// <summary> GETパラメータを取得 </summary>
		public Dictionary<string,string> GetParams()
		{
			return this._params;
		}

		/// <summary> リクエスト用URIを取得 </summary>
		public string GetUriString()
		{
			if ( this._params.Count > 0 ) {
				var paramsStrList = new List<string>();
				foreach ( KeyValuePair<string,string> param in this._params ) {
					string value = param.Value;
					// A parameter named token is sent with the current token in place of its
					// stored value, read when the URI is built.
					if (param.Key == "token") {
						value = Environ.Token;
					}
					// Values are URL-escaped; keys are not.
					paramsStrList.Add( String.Format( "{0}={1}", param.Key, WWW.EscapeURL(value) ) );
				}
				string delim = "&";
				// Joins with ? when the URI has no query yet and with & otherwise; for example,
				// URI /a with x=1 and y=2 gives /a?x=1&y=2.
				if (this.uri.IndexOf('?') < 0) {
					delim = "?";
				}
				return this.uri + delim + String.Join( "&", paramsStrList.ToArray() );
			}else{
				return this.uri;
			}
		}
		
		#endregion
		
		
		#region リクエストデータの制御

		/// <summary> リクエスト用data </summary>
		public void SetData( string name, System.Object value )
		{
			this._data.Add( name, value );
		}
		
		#endregion
		
		
		#region ローディングの表示 / 非表示
		
		/// <summary> ローディング表示 </summary>
		public void showLoading()
		{
			// Both showLoading and removeLoading test the same type, so they always pair up; NONE
			// shows nothing.
			if ( this._loadingType != LOADING_TYPE.NONE ) {
				Singleton<LoadingManager>.instance.StartLoading( this._loadingType, this._loadingBackGroundColor, null );
			}
		}
		
		/// <summary> ローディング非表示 </summary>
		public void removeLoading()
		{
			if ( this._loadingType != LOADING_TYPE.NONE ) {
				Singleton<LoadingManager>.instance.RemoveLoading( null );
			}
		}
		
		#endregion


		/// <summary>
		/// Http.Requestの生成
		/// </summary>
		public Request create()
		{
			// ここで Hearderの設定とかGETパラメータの結合をやれば良さそう
		    var request = new Request( this.method, this.GetUriString() );
			// Only POST carries a body, namely the data dictionary serialized as JSON; data set on
			// a GET is not sent.
			if ( this.method == "POST" ) {
				string serialized = MiniJSON.Json.Serialize( this._data );
				// A POST needs a Content-Type header, as API.post and API.bulk set; the dictionary
				// indexer throws when it is absent.
				if ( this._headers["Content-Type"].StartsWith( "application/x-data" ) ) {
					// For x-data the JSON text is UTF-8 encoded, encrypted and Base64 encoded, the
					// reverse of the decoding in ResponseMessage.json.
					byte[] raw = Encoding.UTF8.GetBytes( serialized );
					raw = AES.Encrypt( raw );
					serialized = Convert.ToBase64String( raw );
				}
				request.Text = serialized;
			}
			foreach ( KeyValuePair<string, string> header in this._headers ) {
				string value = header.Value;
				// The authorization header's stored value is replaced by the current token at
				// build time.
				if (header.Key == "X-Galnovo-Authorization") {
					value = Environ.Token;
				}
				// Headers with a null or empty value are not sent.
				if (string.IsNullOrEmpty(value) == false) {
					request.SetHeader( header.Key, value );
				}
			}

			return request;
		}
				
		/// <summary> リクエストの実行 </summary>
		public void Send( Action<ResponseMessage> succeededCallback, Action<ResponseMessage> failedCallback = null )
		{
			this._suceededCallback  = succeededCallback;
			this._failedCallback    = failedCallback;
			// Send only enqueues; the callbacks run later from the RequestManager loop, never
			// during this call.
			Singleton<RequestManager>.instance.AddMessage( this );
		}

		/// <summary> カットイン受け取りコールバックの設定 </summary>
		public void CutinReceiver( Action<string, AbstractMovie> receiver )
		{
			this._cutinReceiver = receiver;
		}

		/// <summary> エラー処理 </summary>
		public void Error(ResponseMessage res)
		{
			if (this._failedCallback != null)
				this._failedCallback(res);
		}

		/// <summary>
		/// Response処理
		/// </summary>
		public void Response( ResponseMessage res )
		{
			Request		httpRequest  = res.request;
			Response	httpResponse = httpRequest.response;
			int status = 1;
			string responseType = httpResponse.GetHeader("CONTENT-TYPE");

			// ServerMaintenance検出
			try {
				// A non-numeric value, such as an empty string, becomes status 0, which matches no
				// case below and so proceeds as normal.
				status = System.Int32.Parse( httpResponse.GetHeader( "X-Application-Status" ) );
			} catch ( System.FormatException ) {
				status = 0;
			}

			// BAN検出
			bool banHeader = false;
			try {
				// True or false text in any letter case is accepted; anything that fails to parse
				// counts as false.
				banHeader = System.Convert.ToBoolean( httpResponse.GetHeader( "X-Ban" ) );
			} catch ( System.FormatException ) {
				banHeader = false;
			}

			// Stored before the switch so GetAppStatusCode reflects this response even when a
			// popup path returns early.
			Singleton<RequestManager>.instance.SetAppStatusCode( status );

			GlobalMenuParts gmenu = Singleton<SceneManager>.instance.getGlobalMenuParts();
			// Statuses 1 and 2 clear or set pending mode, which switches ServerManager's hosts; 5
			// and 9 stop here without any callback, and 8 may stop depending on the scene.
			switch( status ) {
				// 通常
			case 1:
				if (gmenu != null) {
					gmenu.SetPending( false );
				} else {
					Singleton<SceneManager>.instance.SetPending( false );
				}
				Singleton<ServerManager>.instance.SetPending( false );
				break;

				// 開発中
			case 2:
				if (gmenu != null) {
					gmenu.SetPending( true );
				} else {
					Singleton<SceneManager>.instance.SetPending( true );
				}
				Singleton<ServerManager>.instance.SetPending( true );
				break;

				// メンテナンス中
			case 5:
				Singleton<SceneManager>.instance.RemoveTipsPopup();
				Singleton<PopupManager>.instance.showMaintenancePopup( httpResponse.Text );
				return;

				// 通常 Error(ResponseMessage)  一時メンテする際,通常のリクエスト詰みを回避させる
			case 8:
				var scene = Singleton<SceneManager>.instance.getCurrentSceneName();
				// The update prompt appears only outside tutorial scenes and the listed scenes; in
				// those scenes, or when the name is null, processing falls through to the normal
				// success path.
				if( scene != null && !scene.Contains("tutorial") && scene != "userHome" && scene != "storyPlayer" && scene != "raidBattle" && scene != "questLesson" && scene != "questSelect" && scene != "questRestTime" ){
					GetText text = new GetText("ui_dataupdate");
					Singleton<SceneManager>.instance.RemoveTipsPopup();
					// The first button calls the failure callback and restarts the game; the
					// second closes the popup and calls the success callback.
					Singleton<PopupManager>.instance.showErrorPopup(
						text["MESSAGE"].ToString(),
						text["TITLE"].ToString(),
						Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_SELECT,
						(name, popup) => {
							if ( _failedCallback != null ) this._failedCallback(res);
							Singleton<SceneManager>.instance.RestartGame();
							popup.hide();
						},
						(name, popup) => {
							popup.hide();
							if ( _suceededCallback != null ) _suceededCallback(res);
						}
					);
					return;
				}else{
					// タイミングが悪ければadminのエラー履歴に残るので
					// そのままResponseも呼び出す
				}
				break;
			// ForceUpate
			case 9:
				Singleton<SceneManager>.instance.RemoveTipsPopup();
				var verText = new GetText("ui_forceupdate");
				Singleton<PopupManager>.instance.showPopup(
					verText["MESSAGE"].ToString(),
					verText["TITLE"].ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
					string.Empty,
					(name, popup) => {
						Device.OpenStore();
						popup.hide();
					},
					null
				);
				return;
			}

			// ban無し時true 以後エラー処理出さない
			if ( banHeader ) {
				Singleton<SceneManager>.instance.RemoveTipsPopup();
				var banText = new GetText("ui_ban");
				Singleton<PopupManager>.instance.showPopup(
					httpResponse.Text,
					banText["TITLE"].ToString(),
					Popup_notification.POPUPNOTIFICATION_BUTTON.BTN_OK,
					string.Empty,
					(name, popup) => {
						UnityEngine.Application.Quit();
					},
					null
				);
				return ;
			}

			// チェックは個別に入れても良さそう
			// webview等で不都合が発生するのでチェック
			if ( responseType.StartsWith( "text/html" ) ) {
				return;
			}

			// Unlike Error, this calls the success callback with no null check, so Send must have
			// been given one.
			_suceededCallback( res );
		}

		
	}
}
