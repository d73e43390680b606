// Stand-in for the LWF animation runtime: the object tree (movies, buttons), kept as the code builds it on demand.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LWF
{
	public class IObject
	{
		public string name;
		public int objectId;
		public LWF lwf;
		public Movie parent;
		public IObject linkInstance;

		public virtual bool IsMovie()
		{
			return false;
		}
	}

	public class Button : IObject
	{
	}

	public class Bitmap : IObject
	{
	}

	public class BitmapEx : IObject
	{
	}

	public class Text : IObject
	{
	}

	/// <summary>
	/// A blank movie clip: children are made on first lookup and kept; a frame or label asked for
	/// exists (labels get the next frame number, or the one LabelFrames gives); a played movie steps
	/// to its last frame within three execs, then stops and tells its LWF that it ended (with the
	/// label it was played from).
	/// </summary>
	public class Movie : IObject
	{
		public float x;
		public float y;
		public float scaleX = 1;
		public float scaleY = 1;
		public bool visible = true;

		private int m_currentFrame = 1;
		private int m_totalFrames = 1;
		private int m_step;
		private bool m_playing;
		// The label of the last GotoAndPlay by label (null after a play by frame number).
		internal string m_playLabel;
		private Dictionary<string, int> m_labels = new Dictionary<string, int>();
		// The frames of the labels that the game reads back as frame numbers ("movie.label"; the start fills it).
		public static readonly Dictionary<string, int> LabelFrames = new Dictionary<string, int>();
		// The movies that the game's art holds a button in under another name (button, movie; the start fills it).
		public static readonly Dictionary<string, string> ButtonMovies = new Dictionary<string, string>();
		// Children, linked through linkInstance, and attached movies by depth (Calc.Walk reads both).
		private IObject m_instanceHead;
		private SortedDictionary<int, Movie> m_attachedMovieList = new SortedDictionary<int, Movie>();

		public int currentFrame { get { return m_currentFrame; } }
		public int totalFrames { get { return m_totalFrames; } }
		public bool playing { get { return m_playing; } }

		public override bool IsMovie()
		{
			return true;
		}

		public Movie SearchMovieInstance(string instanceName, bool recursive = false)
		{
			return Find<Movie>(o => o.name == instanceName, recursive) ?? Link(Adopt(new Movie(), instanceName));
		}

		// A button is in the movie ButtonMovies names for it, else in the movie named like it (okBT in
		// okMC or okBtnMc, arrowRBT in arrowRContainer, arrow_RBT2 in arrow_RBtnMC2; one of no number in
		// a numbered one where the code made none of no number: goHelpBT in goHelpBtnMC2), if the code
		// made one, as the button movies of the game's art hold their buttons.
		internal Button SearchButtonInstance(string instanceName)
		{
			Movie holder = Holder(instanceName) ?? this;
			return holder.Find<Button>(o => o.name == instanceName, true) ?? holder.Link(holder.Adopt(new Button(), instanceName));
		}

		internal Movie Holder(string buttonName)
		{
			string movie;
			if (ButtonMovies.TryGetValue(buttonName, out movie))
				return Find<Movie>(o => o.name == movie, true);
			string stem = Stem(buttonName, "BT");
			return stem == null ? null : Find<Movie>(o => Stem(o.name, "((Btn|Bt)?M[Cc]|Container)") == stem, true)
				?? (stem.EndsWith("#") ? Find<Movie>(o => (Stem(o.name, "((Btn|Bt)?M[Cc]|Container)") ?? "").StartsWith(stem), true) : null);
		}

		private static string Stem(string name, string suffix)
		{
			Match match = Regex.Match(name, "^(.+?)" + suffix + @"(\d*)$");
			return match.Success ? match.Groups[1].Value + "#" + match.Groups[match.Groups.Count - 1].Value : null;
		}

		internal bool AtLabel(string label)
		{
			int frame;
			return m_labels.TryGetValue(label, out frame) && frame == m_currentFrame;
		}

		public Movie AttachMovie(string linkageName, string attachName)
		{
			foreach (Movie attached in m_attachedMovieList.Values)
			{
				if (attached.name == attachName)
					return attached;
			}
			Movie movie = Adopt(new Movie(), attachName);
			m_attachedMovieList[m_attachedMovieList.Count] = movie;
			return movie;
		}

		public int SearchFrame(string label)
		{
			int frame;
			if (!m_labels.TryGetValue(label, out frame))
			{
				// A label that the game's tables place (LabelFrames, by movie and label) keeps its frame.
				if (!LabelFrames.TryGetValue(name + "." + label, out frame))
					frame = m_totalFrames + 1;
				m_totalFrames = Math.Max(m_totalFrames, frame);
				m_labels[label] = frame;
			}
			return frame;
		}

		public Movie GotoFrame(int frame)
		{
			m_currentFrame = Math.Max(1, frame);
			m_totalFrames = Math.Max(m_totalFrames, m_currentFrame);
			return this;
		}

		public Movie GotoAndStop(int frame)
		{
			m_playing = false;
			return GotoFrame(frame);
		}

		public Movie GotoAndStop(string label)
		{
			return GotoAndStop(SearchFrame(label));
		}

		public Movie GotoAndPlay(int frame)
		{
			m_playLabel = null;
			return GotoFrame(frame).Play();
		}

		public Movie GotoAndPlay(string label)
		{
			GotoAndPlay(SearchFrame(label));
			m_playLabel = label;
			return this;
		}

		public Movie Play()
		{
			m_playing = true;
			m_step = Math.Max(1, (m_totalFrames - m_currentFrame + 2) / 3);
			return this;
		}

		public Movie Stop()
		{
			m_playing = false;
			return this;
		}

		public Movie SetVisible(bool visible)
		{
			this.visible = visible;
			return this;
		}

		public Movie Move(float vx, float vy)
		{
			x += vx;
			y += vy;
			return this;
		}

		public Movie ScaleTo(float vx, float vy)
		{
			scaleX = vx;
			scaleY = vy;
			return this;
		}

		// One exec: every playing movie in the tree steps on; those that reach their end are noted in order.
		internal void Exec()
		{
			if (m_playing)
			{
				m_currentFrame = Math.Min(m_totalFrames, m_currentFrame + m_step);
				// A movie's end raises its events once, however often it ended before its LWF looked.
				if (m_currentFrame == m_totalFrames)
				{
					m_playing = false;
					if (!lwf.m_endedMovies.Contains(this))
						lwf.m_endedMovies.Add(this);
				}
			}
			foreach (IObject child in Children())
			{
				Movie movie = child as Movie;
				if (movie != null)
					movie.Exec();
			}
		}

		private IEnumerable<IObject> Children()
		{
			for (IObject o = m_instanceHead; o != null; o = o.linkInstance)
				yield return o;
			foreach (Movie attached in m_attachedMovieList.Values)
				yield return attached;
		}

		private T Find<T>(Func<IObject, bool> match, bool recursive) where T : IObject
		{
			foreach (IObject child in Children())
			{
				if (child is T && match(child))
					return (T)child;
			}
			if (recursive)
			{
				foreach (IObject child in Children())
				{
					Movie movie = child as Movie;
					T found = movie == null ? null : movie.Find<T>(match, true);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		private T Adopt<T>(T child, string instanceName) where T : IObject
		{
			child.name = instanceName;
			child.lwf = lwf;
			child.parent = this;
			child.objectId = ++lwf.m_objectCount;
			return child;
		}

		private T Link<T>(T child) where T : IObject
		{
			if (m_instanceHead == null)
			{
				m_instanceHead = child;
				return child;
			}
			IObject last = m_instanceHead;
			while (last.linkInstance != null)
				last = last.linkInstance;
			last.linkInstance = child;
			return child;
		}
	}
}
