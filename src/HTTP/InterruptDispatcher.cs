/*
 * Turns the server's interrupt_events array into work that runs inside the request loop. The
 * constructor turns the events into an array, registers a handler per event name, and immediately
 * builds cut-in movie objects by reflection. Each movie goes to the request's cut-in receiver or
 * is kept in a local list. Dispatch is then enumerated by the caller: it first plays any kept
 * movies, then walks the events in order and passes up every value each matching handler yields.
 * Events whose name has no handler are skipped.
 */
namespace HTTP
{
	using System;
	using System.Reflection;
	using System.Collections;
	using System.Collections.Generic;
	using JSON;

	public class InterruptDispatcher
	{
		private RequestMessage request;
		private JSON.JsonParse[] events;

		/// <summary>
		/// Maps an event_name to a handler iterator; Dispatch looks each event up here, so adding
		/// an entry is how a new interrupt type gets handled.
		/// </summary>
		private Dictionary<string, Func<JsonParse, IEnumerable>> dispatchMapper = new Dictionary<string, Func<JsonParse, IEnumerable>>();
		private List<AbstractMovie> cutinList = new List<AbstractMovie>();

        public InterruptDispatcher( RequestMessage request, JsonParse events )
		{
            this.request = request;
			// The array is built before InitCutinMovie runs below, since that method walks it.
			this.events = events.ToArray();

			dispatchMapper["subject"]         = this.Subject;
			dispatchMapper["growth_push"]     = this.GrowthPush;
			dispatchMapper["update_wallet"]   = this.UpdateWallet;
			dispatchMapper["update_muser"]    = this.UpdateMuser;
			dispatchMapper["update_mplayercard"] = this.UpdateMPlayerCard;
			dispatchMapper["update_muserdeck"] = this.UpdateMUserDeck;

			// Runs last so the request stored above, and its cut-in receiver, are available.
			InitCutinMovie();
		}


        private IEnumerable UpdateWallet(JsonParse data)
        {
            var user = new MUser();
            // The whole data value is stored under the single key wallet.
            user.Data.Set("wallet", data.value);
            yield return null;
        }

		private IEnumerable UpdateMuser(JsonParse data)
        {
            var user = new MUser();
            // Each top-level key of data becomes its own key on the user's data.
            foreach (var kv in data.Items)
            {
                user.Data.Set(kv.Key, kv.Value.value);
            }
            yield return null;
        }

		private IEnumerable UpdateMPlayerCard(JsonParse data)
		{
			yield return null;
		}

		private IEnumerable UpdateMUserDeck(JsonParse data)
		{
			yield return null;
		}

		private IEnumerable Subject( JsonParse data )
		{
			int archivedSubjectId = data["subject_id"].ToInt();
			yield return null;
		}

		private IEnumerable GrowthPush( JsonParse data )
		{
			if(data.Contains("event")) {
				string eventName = data["event"].ToString();
			}
			if(data.Contains("tag")) {
				string tagName = data["tag"].ToString();
				string tagValue = data["value"].ToString();
			}
			yield return null;
		}

		void InitCutinMovie()
		{
			foreach ( var e in this.events ) {
				// Only cutin_movie events are instantiated here; that name has no entry in
				// dispatchMapper, so Dispatch passes over these events.
				if ( e["event_name"].ToString() != "cutin_movie" ) {
					continue;
				}
				JsonParse	data      = e["data"];
				string classFullName  = data["class_name"].ToString();
				// The class name comes from the payload and is resolved at run time; a name that
				// resolves to nothing, an abstract type or a type not derived from AbstractMovie
				// is skipped without error.
				var type              = System.Type.GetType( classFullName );
				if ( type != null && !type.IsAbstract && typeof(AbstractMovie).IsAssignableFrom( type ) ) {
					// Only types with a public constructor taking one JsonParse qualify, and that
					// constructor receives the event's data object.
					var constructor   = type.GetConstructor( new Type[]{ typeof(JsonParse) } );
					if ( constructor != null ) {
						var instance  = (AbstractMovie)constructor.Invoke( new object[]{ data } );
						// With a receiver set, the movie is handed to the caller by class name and
						// this dispatcher never plays it; otherwise it waits in cutinList for
						// CutinMovie.
						if ( this.request._cutinReceiver != null ) {
							// Singlotonだと200回ぐらい叩いたらGCが間に合わなくてアレなので、持ち回す方針
							this.request._cutinReceiver( classFullName, instance );
						} else {
							// 取り残してしまう
							this.cutinList.Add( instance );
						}
					}
				}
			}
		}

		public IEnumerable CutinMovie()
		{
			// With nothing kept, the iterator ends at once and yields nothing.
			if ( this.cutinList.Count > 0 ) {
				// Kept movies are chained in the order their events appeared and played as one
				// sequence; a one-second wait object is yielded on each check until playing turns
				// false.
				var mm = MovieManager.NewChain();
				foreach ( var m in this.cutinList ) {
					mm.Add( m );
				}
				mm.Play();
				while( mm.playing ) {
					// ここが止まっている間はアイドリングに入らない
					yield return new UnityEngine.WaitForSeconds( 1 );
				}
			}
		}

		public IEnumerable Dispatch()
		{
			// Cut-ins finish before any other interrupt handler runs.
			foreach( object r in CutinMovie() ) {
				yield return r;
			}

			foreach( var e in this.events ) {
				var	eventName = e["event_name"].ToString();
				if ( this.dispatchMapper.ContainsKey( eventName ) ) {
					// Each handler receives the event's data object, not the whole event, and the
					// values it yields go to the caller's loop unchanged.
					foreach ( var r in this.dispatchMapper[eventName].Invoke( e["data"] ) ) {
						yield return r;
					}
				}
			}
		}

	}

}
