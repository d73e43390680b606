/*
 * Handles device-level authentication against the application server. Every call builds a JSON
 * POST through MakeRequest, sends the device's uuid and udid, and stores results in static
 * properties or Environ. Verify fills the Start, Continue and Migrate flags. The add, new and
 * migrate paths store the returned vendor id in Environ.VID, and the add and new paths then hand
 * off to GalnovoLiveManager.Login, which reads that id.
 */
using System;

namespace HTTP {
    public static class AuthManager
    {
        /// <summary>
        /// Set to true only inside Verify's success handler; it stays false until then, as do the
        /// three flags below.
        /// </summary>
        public static bool Verified{get;private set;}

        public static bool Start{get;private set;}
        public static bool Continue{get;private set;}
        public static bool Migrate{get;private set;}
        public static string VenderId{get;private set;}

        public static RequestMessage MakeRequest(string api){
            string apiServer = Singleton<ServerManager>.instance.getApplicationServer();
            string uri = apiServer + api;

            // The request goes to the application server's base address plus the given path, for
            // example base + "/device/verify".
            RequestMessage requestData = RequestManager.post (uri);
            requestData = HTTP.RequestManager.API.RequireApiHeaders(requestData);
            requestData.SetHeader("Content-Type", "application/json");
            return requestData;
        }

        public static void Verify(Action<ResponseMessage> callback, Action<ResponseMessage> errorCallback){
            var data = MakeRequest("/device/verify");
            data.SetData("uuid",Environ.UUID);
            data.SetData("udid", Environ.UDID);
            data.Send((response) => {
                    Verified = true;
                    Start = response.data["start"].ToBoolean();
                    Continue = response.data["continue"].ToBoolean();
                    Migrate = response.data["migrate"].ToBoolean();

                    callback(response);
                }, errorCallback);

        }
        
        public static void LoginWithAuth(string api, GalnovoLiveCallback callback){
            var data = MakeRequest(api);
            data.SetData("uuid",Environ.UUID);
            data.SetData("udid", Environ.UDID);
            // No error callback is passed here, so a failed request never reaches the caller's
            // callback.
            data.Send((response) => {
                    // VID must be stored before Login runs, because the login request sends
                    // Environ.VID as its vid parameter.
                    Environ.VID = response.data["vendor_id"].ToString();
                    
                    GalnovoLiveManager.Login(callback);
                }, null);
        }

        public static void AddDevice(GalnovoLiveCallback callback){
           LoginWithAuth("/device/add",callback);
        }

		public static void NewDevice(GalnovoLiveCallback callback){
           LoginWithAuth("/device/new",callback);
        }

		public static void MigrateDevice(string code, Action callback, Action<ResponseMessage> errorCallback){
            var data = MakeRequest("/device/migrate");
            data.SetData("migrate_code",code);
            data.SetData("uuid",Environ.UUID);
            data.SetData("udid", Environ.UDID);
            data.Send((response) => {
                    Environ.VID = response.data["vendor_id"].ToString();

                    callback();
                }, errorCallback);
        }

    }
}
