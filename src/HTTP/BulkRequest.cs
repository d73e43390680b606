/*
 * Batches several API calls into one request body. The constructor seeds a "requests" list, and
 * each AddGet or AddPost appends one entry describing a single call.
 */
using System.Collections;
using System.Collections.Generic;
using HTTP;

namespace HTTP
{
    public class BulkRequest : RequestMessage
    {
        public BulkRequest ( string method, string uri ) : base( method, uri )
        {
            _data["requests"] = new List<object>();
        }

        /// <summary>
        /// An entry always holds "api"; "name", "data" and "args" appear only when non-null, so
        /// AddGet("/user") yields just {api: "GET /user"}.
        /// </summary>
        private Hashtable CreateApiData( string api, object data = null, object args = null, string name = null ) {
            Hashtable ret = new Hashtable();
            ret["api"] = api;
            if( name != null ) {
                ret["name"] = name;
            }
            if( data != null ) {
                ret["data"] = data;
            }
            if( args != null ) {
                ret["args"] = args;
            }
            return ret;
        }
        
        public void AddGet( string api, object args = null, string name = null ) {
            ((List<object>)_data["requests"]).Add( CreateApiData( "GET " + api, null, args, name ) );
        }
        /// <summary>
        /// The method verb is folded into the api string, so "POST /x" and "GET /x" become separate
        /// entries, kept in insertion order.
        /// </summary>
        public void AddPost( string api, object data = null, object args = null, string name = null ) {
            ((List<object>)_data["requests"]).Add( CreateApiData( "POST " + api, data, args, name ) );
        }
    }
}
