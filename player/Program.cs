// The start: does the Unity player's part for the game. It registers the levels, makes the main
// camera and the first level's object (StartScript), or opens the level named on its command line
// in place of the title, runs frames and reads typed commands from standard input, one a line:
// tap NAME [N], press NAME [N], drag NAME DX DY, type TEXT, key NAME, wait N, dump, quit.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		// Frames run after a tap, a key or a typed text, so the game takes it in.
		const int StepFrames = 10;
		// The frames a press is held still: 0.4 s.
		const int PressFrames = 12;

		public static int Main(string[] args)
		{
			Boot(args.Length > 0 ? args[0] : null);
			string line;
			while ((line = Console.ReadLine()) != null) {
				if (!Run(line)) {
					break;
				}
			}
			return 0;
		}

		// Registers every level whose class is in the build and starts the first level, or level NAME.
		public static void Boot(string name = null)
		{
			EngineHost.SceneParts = SceneParts.For;
			EngineHost.PrefabParts = SceneParts.Prefab;
			EngineHost.SceneValues = SceneParts.Values;
			EngineHost.SceneText = SceneParts.Text;
			EngineHost.RunTimeOnly = SceneParts.RunTimeOnly;
			EngineHost.PartValues = SceneParts.PartValues;
			// The guild's tradition icons, whose frames the code reads back (GuildManageScene, FreeGuildScene):
			// an activity's label at its id (GuildConst.ACTIVITY_DICT); of the beginner's two, the label
			// that a tap on one frame goes to (GuildConst.GetBegginer) at the other.
			foreach (string icon in new[] { "iconTraditionMC", "searchGuildTraditionMC" }) {
				foreach (KeyValuePair<int, string> activity in GuildConst.ACTIVITY_DICT) {
					LWF.Movie.LabelFrames[icon + "." + activity.Value] = activity.Key;
				}
			}
			foreach (string icon in new[] { "iconTraditionBeginnerMC", "searchGuildTraditionBeginnerMC" }) {
				for (int frame = 1; frame <= 2; frame++) {
					LWF.Movie.LabelFrames[icon + "." + GuildConst.GetBegginer(frame)] = 3 - frame;
				}
			}
			// The festival battle's command row holds its button in the movie that the code enables and
			// disables (GvgBattleCommandItem.SetItem), as LWFParts.isButtonEnable keys a button by its parent.
			LWF.Movie.ButtonMovies["commandBT"] = "actionListMC";
			foreach (KeyValuePair<string, Type> level in Levels.InBuild()) {
				EngineHost.RegisterLevel(level.Key, level.Value, Levels.OtherNames(level.Key), Levels.Others(level.Key));
				EngineHost.RegisterLevelObjects(level.Key, Levels.Objects(level.Key));
			}
			// The game's own main camera, with its default settings.
			Seisyunhime.createMainCamera();
			if (name != null) {
				// The camera stands for the one the level holds, so it stays through the load.
				UnityEngine.Object.DontDestroyOnLoad(Camera.main.gameObject);
				Open(name);
				return;
			}
			FirstLevel.Build();
			EngineHost.Report("level " + Levels.First);
		}

		// A level no code changes scene to, opened by hand as its makers did: the first level's
		// shared object and the game's setup that the title runs first (GlobalObject.Init, an
		// internal class: the saved settings, the scene lists a scene change reads), then the level
		// loads, and a scene class starts as the first level loaded does
		// (SceneManager.setCurrentScene).
		static void Open(string level)
		{
			FirstLevel.Keep();
			typeof(Singleton<>).Assembly.GetType("GlobalObject").GetMethod("Init").Invoke(null, null);
			Application.LoadLevel(level);
			EngineHost.Frame();
			SceneBase scene = UnityEngine.Object.FindObjectOfType(typeof(SceneBase)) as SceneBase;
			if (scene != null) {
				SceneManager.instance.setCurrentScene(scene);
				try {
					scene.startTo(new object[0]);
				} catch (Exception e) {
					Console.Error.WriteLine("[Exception] " + e);
				}
			}
		}

		// Runs one typed command and reports the popups it opened; false on quit.
		public static bool Run(string line)
		{
			bool more = Step(line);
			Dump.ReportPopups();
			return more;
		}

		static bool Step(string line)
		{
			line = line.Trim();
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			switch (verb) {
			case "":
				return true;
			case "quit":
				return false;
			case "tap":
			case "press":
				string[] words = arg.Split(' ');
				Touch.Row = words.Length > 1 ? int.Parse(words[1]) : 0;
				GestureObserver.instance.hitSelectListener = Touch.Hit;
				// A press is held past the game's long-press time (GestureObserver.longPressTime).
				int held = verb == "press" ? PressFrames : 0;
				EngineHost.Tap(words[0].StartsWith("e_") ? words[0].Substring(2) : words[0], held);
				EngineHost.Frames(StepFrames + held);
				return true;
			case "drag":
				// A touch on the part NAME moved DX, DY pixels over a press's frames (TestParts.onDrag).
				// The dump tells where the part was as the finger came up.
				string[] drag = arg.Split(' ');
				GestureObserver.instance.hitSelectListener = Touch.Hit;
				EngineHost.Tap(drag[0], PressFrames, new Vector2(float.Parse(drag[1]), float.Parse(drag[2])));
				EngineHost.Frames(1 + PressFrames);
				Dump.Dragged(drag[0]);
				EngineHost.Frames(StepFrames - 1);
				return true;
			case "type":
				EngineHost.SetKeyboardText(arg);
				EngineHost.Frames(StepFrames);
				return true;
			case "key":
				// Held down through the step's frames, up in its last.
				EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true), StepFrames - 1);
				EngineHost.Frames(StepFrames);
				return true;
			case "wait":
				EngineHost.Frames(arg.Length == 0 ? 1 : int.Parse(arg));
				return true;
			case "dump":
				Dump.Print();
				return true;
			default:
				Console.Error.WriteLine("unknown command: " + line);
				return true;
			}
		}
	}
}
