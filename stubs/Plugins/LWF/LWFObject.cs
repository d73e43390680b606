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
	/// One exec of the LWF; each played movie that reached its end since the last update raises,
	/// in order, the events its animation would end with: a movie played from label X raises the
	/// one named for that end, e_XEnd or else e_finishX or e_finish(movie name without "MC")X,
	/// if such a handler is set. Otherwise it raises the timeline events (the other handlers) whose
	/// qualifier (the part after the last '_' of an "e_" name) is the last '_' part of X; the root
	/// movie also raises the unqualified ones, in the order they were set.
	/// </summary>
	public virtual void Update()
	{
		if (lwf == null || !callUpdate || resumeCount <= 0)
			return;
		lwf.ForceExec();
		List<LWF.Movie> ended = new List<LWF.Movie>(lwf.m_endedMovies);
		lwf.m_endedMovies.Clear();
		foreach (LWF.Movie movie in ended)
		{
			foreach (string eventName in EndEvents(movie))
			{
				Action<LWF.Movie, LWF.Button> handler;
				if (m_eventHandlers.TryGetValue(eventName, out handler))
					handler(movie, null);
			}
		}
	}

	private List<string> EndEvents(LWF.Movie movie)
	{
		string label = movie.m_playLabel;
		List<string> events = new List<string>();
		if (label != null)
		{
			string movieName = movie.name.EndsWith("MC") ? movie.name.Substring(0, movie.name.Length - 2) : movie.name;
			foreach (string named in new string[] { "e_" + label + "End", "e_finish" + Capital(label), "e_finish" + Capital(movieName) + Capital(label) })
			{
				if (m_eventHandlers.ContainsKey(named))
				{
					events.Add(named);
					return events;
				}
			}
		}
		string qualifier = Qualifier(label);
		foreach (string eventName in m_eventHandlers.Keys)
		{
			if (eventName.EndsWith("End") || eventName.StartsWith("e_finish"))
				continue;
			string eventQualifier = Qualifier(eventName.StartsWith("e_") ? eventName.Substring(2) : null);
			if ((qualifier != null && eventQualifier == qualifier) || (eventQualifier == null && movie == lwf.rootMovie))
				events.Add(eventName);
		}
		return events;
	}

	private static string Qualifier(string name)
	{
		int underscore = name == null ? -1 : name.LastIndexOf('_');
		return underscore < 0 ? null : name.Substring(underscore + 1);
	}

	private static string Capital(string name)
	{
		return name.Length == 0 ? name : char.ToUpperInvariant(name[0]) + name.Substring(1);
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
