/*
 * Reads and writes per-user data records by key through POST requests to the application server.
 * Each call appends the key to a fixed path, attaches an optional body and sends through the
 * shared queue, so results arrive later through the callbacks. The Get overloads unwrap
 * data.userdata from the reply before calling back, while Set passes the whole reply through.
 */
namespace HTTP
{
	using System;
	using System.Collections.Generic;
	
	public static class UserData
    {
        private const string GET_PATH = "/api/user/data/get/";
        private const string SET_PATH = "/api/user/data/set/";
		
		
		/// <summary>
		/// userDataの取得
		/// </summary>
		public static void Get(string key, Action<JSON.JsonParse> succeededCallback, Action<ResponseMessage> failedCallback = null)
        {
			string path = GET_PATH + key;
			
			// リクエスト発行
            RequestMessage rm = HTTP.RequestManager.API.post(path);
			
			// レスポンス
			rm.Send(delegate (ResponseMessage response) {
                JSON.JsonParse result = response.data["userdata"];
                succeededCallback(result);
            }, failedCallback);
        }

		
		/// <summary>
		/// userDataの取得(リスト指定有り)
		/// </summary>
		public static void Get( string key, IList<string> getKeys, Action<JSON.JsonParse> succeededCallback, Action<ResponseMessage> failedCallback=null )
        {
			string path = GET_PATH + key;
			
			// リクエスト発行
			RequestMessage rm = HTTP.RequestManager.API.post(path);
			// The key list is serialized into the JSON body as get_data; the other overload sends
			// an empty JSON object.
			rm.SetData("get_data", getKeys);
			
			// レスポンス
			rm.Send(delegate(HTTP.ResponseMessage response) {
                JSON.JsonParse result = response.data["userdata"];
                succeededCallback(result);
            }, failedCallback);
        }

		
		/// <summary>
		/// userDataの登録
		/// </summary>
		public static void Set(string key, Dictionary<string, object> setData, Action<ResponseMessage> succeededCallback, Action<ResponseMessage> failedCallback=null )
        {
			string path = SET_PATH + key;

			// リクエスト発行
			RequestMessage rm = HTTP.RequestManager.API.post(path);
			rm.SetData("set_data", setData);
			
			// レスポンス
			rm.Send(succeededCallback, failedCallback);
        }
		
    }
}
