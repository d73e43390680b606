/*
 * Declares a response callback delegate and three request progress states.
 */
using UnityEngine;


namespace HTTP {
	public delegate void GalnovoLiveCallback( ResponseMessage response );
	
	public enum RequestState {
		Waiting,
		Reading,
		Done,
	};
}
