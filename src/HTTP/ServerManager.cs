/*
 * Holds one pending flag that selects between two sets of server hosts and application keys: every
 * getter returns its staging value while the flag is set and its production value otherwise.
 * RequestMessage.Response sets the flag from the application status header, so later requests
 * built through RequestManager.API switch hosts without further action.
 */
namespace HTTP
{
	public class ServerManager :Singleton<ServerManager>
	{
		bool is_pending;

		public ServerManager(){}
		
		
		public void SetPending( bool pending )
		{
			this.is_pending = pending;
		}
		
		public bool isPendingMode() {
			return this.is_pending;
		}
		
		
		public string getApplicationServer()
		{
			if ( this.is_pending ) {
				return "http://staging-app.example";
			}else{
				return "https://app.example";
			}
		}
		
		public string getApplicationStaticServer()
		{
			if ( this.is_pending ) {
				return "http://staging-static.example";
			}else{
				return "http://static.example";
			}
		}
		
		public string getGalnovoLiveServer()
		{
			if ( this.is_pending ) {
				return "http://live-staging.example";
			}else{
				return "https://live-api.example";
			}
		}
		
		public bool isDummyGalnovoLive()
		{
			return false;
		}
		
		
		public string getGalnovoLiveApplicationKey()
		{
			if ( this.is_pending ) {
				return "YOUR_STAGING_APPLICATION_KEY";
			}else{
				return "YOUR_APPLICATION_KEY";
			}
		}
	}
}
