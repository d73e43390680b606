/*
 * Pairs a completed request with its response and exposes the body as parsed JSON. The json
 * property parses once and caches the result. For the x-data content type the body is first Base64
 * decoded, decrypted and read as UTF-8. data and interrupt are shortcuts into that parsed object.
 */
namespace HTTP
{
	using System;
	using System.Text;

	public class ResponseMessage
	{
		// 元になったrequest
		public Request request;
		public Response response;


		private JSON.JsonParse _deserializedJson;
		
		public ResponseMessage( Request request, Response response)
		{
			this.request = request;
			this.response = response;
		}

		/// <summary>ResponceのJSONをインスタンス化してキャッシュ</summary>
		public JSON.JsonParse json
		{
			get {
				if ( this._deserializedJson == null ) {
					string text = this.response.Text;
					string contentType = this.response.GetHeader("Content-Type");
					if ( contentType.StartsWith( "application/x-data" ) ) {
						// These steps undo, in reverse order, what RequestMessage.create applies
						// to x-data bodies.
						byte[] raw = System.Convert.FromBase64String( this.response.Text );
						raw = AES.Decrypt( raw );
						text = System.Text.Encoding.UTF8.GetString( raw );
					}
					this._deserializedJson = new JSON.JsonParse( text );
				}
				return this._deserializedJson;
			}
		}

		public int status
		{
			get { return this.response.status; }
		}

		public string message
		{
			get { return this.response.message; }
		}

		public string Text
		{
			get { return this.response.Text; }
		}

		public JSON.JsonParse data
		{
			get { return this.json["data"]; }
		}
		
		public JSON.JsonParse interrupt
		{
			get { return this.json["interrupt_events"]; }
		}
		
	}
}
