// Stand-in for the LWF animation runtime: an LWF instance over blank data, its matrix and color types.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace LWF
{
	/// <summary>
	/// No .lwf file exists (that is art), so every LWF is blank: its movies and buttons are made
	/// when the code looks them up, and a touch hits the button the start names.
	/// </summary>
	public class LWF
	{
		public Data data;
		public string name;
		public float width;
		public float height;
		public bool interactive;
		public float scaleByStage = 1;
		public UnityRenderer.Factory rendererFactory;
		public Movie rootMovie;

		internal int m_objectCount;
		// The movies that reached their end since LWFObject last looked, in order.
		internal List<Movie> m_endedMovies = new List<Movie>();

		public LWF(Data lwfData, UnityRenderer.Factory factory)
		{
			data = lwfData;
			name = lwfData.name;
			rendererFactory = factory;
			// Blank data has no stage size of its own: the stage is the whole screen.
			width = Screen.width;
			height = Screen.height;
			Init();
		}

		public void Init()
		{
			m_objectCount = 0;
			m_endedMovies.Clear();
			// The root movie's timeline runs from its start (the game stops it where it must wait).
			rootMovie = new Movie { lwf = this, name = "_root" };
			rootMovie.Play();
		}

		public void ForceExec(Matrix matrix = null, ColorTransform colorTransform = null)
		{
			rootMovie.Exec();
		}

		public Movie SearchMovieInstance(string instanceName)
		{
			return instanceName == rootMovie.name ? rootMovie : rootMovie.SearchMovieInstance(instanceName, true);
		}

		public Button SearchButtonInstance(string instanceName)
		{
			return rootMovie.SearchButtonInstance(instanceName);
		}

		// Whether the code made the movie holding the button here (the start's tap rule asks it of the
		// part under the finger and of switched-off parts).
		public bool Holds(string buttonName)
		{
			return rootMovie.Holder(buttonName) != null;
		}

		public int SearchFrame(Movie movie, string label)
		{
			return movie.SearchFrame(label);
		}

		/// <summary>
		/// A blank movie has no shapes to hit, so the button under the touch is the one the start
		/// named for it (EngineHost.TouchTarget, without the game's "e_" prefix), under the movies
		/// its path names ("a/b/nameBT"), else the screen's one: in the movie named like it, in the
		/// LWF where the code made that movie, but not in another copy of this part (each copy
		/// holds its own, made or not yet). It is not there while a movie holding it is hidden
		/// or stopped at its "deactivate" frame, nor while its own object is off (Off).
		/// </summary>
		public Button InputPoint(int x, int y)
		{
			string target = EngineHost.TouchTarget;
			if (!interactive || string.IsNullOrEmpty(target))
				return null;
			string[] path = target.Split('/');
			Movie movie = rootMovie;
			for (int i = 0; i < path.Length - 1; i++)
				movie = movie.SearchMovieInstance(path[i], true);
			if (path.Length == 1 && Off(target))
				return null;
			if (path.Length == 1 && movie.Holder(target) == null)
			{
				foreach (LWFObject other in UnityEngine.Object.FindObjectsOfType(typeof(LWFObject)))
				{
					if (other.lwf != null && Place(other.transform) != Place(rendererFactory.gameObject.transform) && other.lwf.rootMovie.Holder(target) != null)
					{
						movie = other.lwf.rootMovie;
						break;
					}
				}
			}
			Button button = movie.SearchButtonInstance(path[path.Length - 1]);
			for (Movie holder = button.parent; holder != null; holder = holder.parent)
			{
				if (!holder.visible || holder.AtLabel("deactivate"))
					return null;
			}
			return button;
		}

		// An object's place in the tree, by the names along its path: copies of one part (the rows
		// of a list, which ScrollParts numbers "row.N", the decks of a battle) share it, and each
		// holds its own movies.
		private static string Place(Transform t)
		{
			return t == null ? "" : Place(t.parent) + "/" + Regex.Replace(t.gameObject.name, @"\.\d+(-\d+)?$", "");
		}

		// A button that a blank object of the level (the scene file's own object of that button,
		// holding at most its LWF: next20, sideNext20 or helpObject for helpBT, goGuildBT) is named for is
		// that object's; it is not there while every such object is off.
		private bool Off(string buttonName)
		{
			if (buttonName.Length < 3 || !buttonName.EndsWith("BT"))
				return false;
			string stem = buttonName.Substring(0, buttonName.Length - 2);
			bool off = false;
			foreach (Transform t in rendererFactory.gameObject.transform.root.GetComponentsInChildren<Transform>(true))
			{
				if (!Regex.IsMatch(t.gameObject.name, "^([a-z]+" + char.ToUpperInvariant(stem[0]) + "|" + stem[0] + ")" + Regex.Escape(stem.Substring(1)) + "(Object|Container|BT)?$")
					|| Array.Exists(t.GetComponentsInChildren<MonoBehaviour>(true), c => c.gameObject == t.gameObject && !(c is LWFObject)))
					continue;
				if (t.gameObject.activeInHierarchy)
					return false;
				off = true;
			}
			return off;
		}
	}

	/// <summary>
	/// Blank LWF data: a name and no objects.
	/// </summary>
	public class Data
	{
		public string name;
		public Format.Bitmap[] bitmaps = new Format.Bitmap[0];
		public Format.BitmapEx[] bitmapExs = new Format.BitmapEx[0];
		public Format.Text[] texts = new Format.Text[0];
		public Format.TextProperty[] textProperties = new Format.TextProperty[0];
		public Format.TextureFragment[] textureFragments = new Format.TextureFragment[0];
		public Format.Texture[] textures = new Format.Texture[0];
		public string[] strings = new string[0];

		public Data(string dataName)
		{
			name = dataName;
		}

		public bool Check()
		{
			return true;
		}
	}

	public class Matrix
	{
		public float scaleX = 1;
		public float scaleY = 1;
		public float skew0;
		public float skew1;
		public float translateX;
		public float translateY;

		public Matrix Set(Matrix m)
		{
			scaleX = m.scaleX;
			scaleY = m.scaleY;
			skew0 = m.skew0;
			skew1 = m.skew1;
			translateX = m.translateX;
			translateY = m.translateY;
			return this;
		}
	}

	public class ColorTransform
	{
		public class Multiplier
		{
			public float red;
			public float green;
			public float blue;
			public float alpha;
		}

		public Multiplier multi;

		public ColorTransform(float red, float green, float blue, float alpha)
		{
			multi = new Multiplier { red = red, green = green, blue = blue, alpha = alpha };
		}
	}
}
