/// <summary>
/// Base for a movie played by MovieChainer: subclasses implement Init and Play, may override Stop,
/// and supply the LWF directory and file. Tap events are routed by button name through CallEvent to
/// a handler registered for that name, falling back to a default handler that receives the name.
/// </summary>
public abstract class AbstractMovie
{
	/** 再生前に呼ばれる */
	public abstract void Init(MovieLWFParts lwfParts) ;
	/** 再生 */
	public abstract void Play(MovieLWFParts lwfParts) ;
	/** 終了 */
	public virtual void Stop(MovieLWFParts lwfParts)
	{

	}
	public string lwfDir { get; set; }
	public string lwfFile { get; set; }

	public delegate void DefaultEventHandler(string eventName, UIEvent uiEvent, MovieLWFParts movieLwfParts) ;
	/// <summary>
	/// Receives only those events whose name has no entry in m_eventHandlers.
	/// </summary>
	protected DefaultEventHandler m_defaultEventHandler = null ;
	public delegate void EventHandler(UIEvent uiEvent, MovieLWFParts movieLwfParts) ;
	protected System.Collections.Generic.Dictionary<string, EventHandler> m_eventHandlers = new System.Collections.Generic.Dictionary<string, EventHandler>() ;

	/** 全てのイベントが通知される */
	public virtual void SetEvent(DefaultEventHandler handler)
	{
		m_defaultEventHandler = handler ;
	}

	/** 指定名のイベントのみ通知される */
	public virtual void SetEvent(string name, EventHandler handler)
	{
		// Assigning through the indexer replaces any handler already registered under the same
		// name.
		m_eventHandlers[name] = handler ;
	}

	/** ボタンが押された */
	public virtual void SetEvent(EventHandler handler)
	{
		// The empty name is what MovieLWFParts.CallEventHandler sends when a tap hits no LWF
		// button.
		m_eventHandlers[""] = handler ;
	}

	/** イベントハンドラを解除する */
	public virtual void ClearEvent(string name = "")
	{
		m_eventHandlers.Remove(name) ;
	}

	public virtual void CallEvent(string name, UIEvent ev, MovieLWFParts lwfParts)
	{
		// ハンドラが登録されているかチェック
		if( ContainsEvent(name) == true ) {
			m_eventHandlers[name](ev, lwfParts) ;
		} else if (m_defaultEventHandler != null) {
			m_defaultEventHandler(name, ev, lwfParts) ;
		}
	}

	/** ハンドラが登録されているのか */
	public bool ContainsEvent(string name)
	{
		return m_eventHandlers.ContainsKey(name) ;
	}

	/** ユーザーが各ボタンに対する処理をセットしているかチェックする */
	public bool RegistryEvent()
	{
		// When this is false, MovieLWFParts.IsGotoNext lets IPlay advance as soon as the movie
		// stops.
		return (m_eventHandlers.Count > 0 || m_defaultEventHandler != null) ;
	}
}
