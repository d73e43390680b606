// Stand-in for the Unity engine: touches, keys and the on-screen keyboard, fed by the start through EngineHost.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Space = 32, Escape = 27, Menu = 319 }

	public static class Input
	{
		public static Touch[] touches { get { return (Touch[])EngineHost.touches.Clone(); } }
		/// <summary>
		/// Fixed at (0, 0, -1) here, unlike Unity, which reads the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return new Vector3(0, 0, -1); } }
		public static bool GetKey(KeyCode key) { return key != KeyCode.None && EngineHost.keyDown == key; }
		public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && EngineHost.keyUp == key; }
	}

	public enum TouchScreenKeyboardType { Default = 0, NumberPad = 4 }

	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; internal set; }
		public bool wasCanceled { get; internal set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return EngineHost.keyboard = new TouchScreenKeyboard { text = text, active = true };
		}
	}
}
