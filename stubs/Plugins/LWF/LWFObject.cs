// Stand-in for the LWF animation runtime: the component that loads an LWF on a game object and steps it every frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using LWF.UnityRenderer;

public class LWFObject : MonoBehaviour
{
	public LWF.LWF lwf;
	public Factory factory;
	public string lwfName;
	public bool callUpdate = true;
	public bool useCombinedMeshRenderer;
	// Above zero the LWF runs; Pause takes one off, Resume puts one back.
	public int resumeCount = 1;
	public Func<RendererFactoryArguments, Factory> rendererFactoryConstructor;
	public List<Action<LWFObject>> lwfLoadCallbacks = new List<Action<LWFObject>>();
	public List<Action<LWFObject>> lwfDestroyCallbacks = new List<Action<LWFObject>>();

	private Dictionary<string, Action<LWF.Movie, LWF.Button>> m_eventHandlers = new Dictionary<string, Action<LWF.Movie, LWF.Button>>();
	private LWF.ColorTransform m_colorTransform;

	public LWFObject()
	{
	}

	public virtual bool Load(string path, string texturePrefix = "", string fontPrefix = "", float zOffset = 0, float zRate = 1, int renderQueueOffset = 0, Camera camera = null, bool autoUpdate = true, Func<LWF.Data, bool> lwfDataCallback = null, Action<LWFObject> lwfLoadCallback = null, Action<LWFObject> lwfDestroyCallback = null, Func<string, byte[]> lwfDataLoader = null, Func<string, Texture2D> textureLoader = null, Action<Texture2D> textureUnloader = null)
	{
		lwfName = path;
		callUpdate = autoUpdate;
		if (lwfLoadCallback != null)
			lwfLoadCallbacks.Add(lwfLoadCallback);
		if (lwfDestroyCallback != null)
			lwfDestroyCallbacks.Add(lwfDestroyCallback);
		LWF.Data data = ResourceCache.SharedInstance().LoadLWFData(path, lwfDataLoader);
		if (lwfDataCallback != null && !lwfDataCallback(data))
			return false;
		factory = new LWF.DrawMeshRenderer.Factory(data, gameObject, zOffset, zRate, renderQueueOffset, camera, texturePrefix, fontPrefix, textureLoader, textureUnloader);
		lwf = new LWF.LWF(data, factory);
		OnLoad();
		return true;
	}

	// The load is done: the callbacks registered for it run once.
	public void OnLoad()
	{
		List<Action<LWFObject>> callbacks = new List<Action<LWFObject>>(lwfLoadCallbacks);
		lwfLoadCallbacks.Clear();
		foreach (Action<LWFObject> callback in callbacks)
			callback(this);
	}

	/// <summary>
	/// One exec of the LWF; when a played movie has reached its end since the last update, the
	/// handlers set with SetEventHandler run, as the events of a finished animation would.
	/// </summary>
	public virtual void Update()
	{
		if (lwf == null || !callUpdate || resumeCount <= 0)
			return;
		lwf.ForceExec();
		LWF.Movie ended = lwf.m_endedMovie;
		if (ended == null)
			return;
		lwf.m_endedMovie = null;
		foreach (Action<LWF.Movie, LWF.Button> handler in new List<Action<LWF.Movie, LWF.Button>>(m_eventHandlers.Values))
			handler(ended, null);
	}

	public virtual void OnDestroy()
	{
		List<Action<LWFObject>> callbacks = new List<Action<LWFObject>>(lwfDestroyCallbacks);
		lwfDestroyCallbacks.Clear();
		foreach (Action<LWFObject> callback in callbacks)
			callback(this);
	}

	public virtual void Pause()
	{
		resumeCount--;
	}

	public virtual void Resume()
	{
		resumeCount++;
	}

	// A blank LWF has no stage to fit to the screen.
	public void FitForHeight(int stageHeight)
	{
	}

	public void GotoAndPlayMovie(string instanceName, string label, bool immortal = true)
	{
		lwf.SearchMovieInstance(instanceName).GotoAndPlay(label);
	}

	public void MoveTo(float x, float y)
	{
		lwf.rootMovie.x = x;
		lwf.rootMovie.y = y;
	}

	public void ScaleTo(float scaleX, float scaleY)
	{
		lwf.rootMovie.ScaleTo(scaleX, scaleY);
	}

	public void SetColorTransform(LWF.ColorTransform colorTransform)
	{
		m_colorTransform = colorTransform;
	}

	public void SetEventHandler(string eventName, Action<LWF.Movie, LWF.Button> handler)
	{
		m_eventHandlers[eventName] = handler;
	}
}
