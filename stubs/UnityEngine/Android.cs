// Stand-in for the Unity engine: the Java bridge of Android. No Java runs here: calls do nothing and
// answer a blank Java object, an empty string or zero; a runnable handed to a call (runOnUiThread) runs.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args)
		{
			foreach (object arg in args) (arg as AndroidJavaRunnable)?.Invoke();
		}
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T Get<T>(string fieldName) { return Answer<T>(); }
		public void Set<T>(string fieldName, T value) { }
		internal static T Answer<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
			return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
		public static IntPtr PushLocalFrame(int capacity) { return IntPtr.Zero; }
		public static IntPtr PopLocalFrame(IntPtr ptr) { return IntPtr.Zero; }
	}
}
