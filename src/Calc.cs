/*
 * Static helpers for a fixed 1080×720 design space: storage paths under Unity's persistent data
 * folder, screen scale factors, easing curves, culling-mask camera values, and walks over an
 * LWF.Movie's parents or children. The culling-mask methods take a rect in design units and
 * convert it with CullingMaskPixelRect, which multiplies by ScallX and ScallY, so their results
 * follow the current Screen.height. The movie helpers climb parent links from the given movie to
 * the root, or read the movie's private child lists by reflection.
 */
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System;

public static class Calc {
	/// <summary>
	/// The scale and culling-mask arithmetic divides by this design resolution; CameraSize is half
	/// of LWFHeight, the orthographic size that shows the full 720-unit height.
	/// </summary>
	public static readonly int LWFWidth = 1080;
	public static readonly int LWFHeight = 720;
	public static readonly int CameraSize = 360;

	public static readonly int PopupWindowZ = -200;
	public static readonly int BackgroundZ = 100;

	public static string DirDLC
	{
		get { return Application.dataPath + "/../../../sh.native.dlc/multiple/ja/"; }
	}

	public static string MemorySavePath 
	{
		get { return DownloadDir + "/save.data"; }
	}

	public static string MemoryPaymentDataSavePath 
	{
		get { return DocumentDir + "/payment.data"; }
	}

	public static string DocumentDir
	{
		get
		{
			return Application.persistentDataPath;
		}
	}

	public static string DownloadDir
	{
		get
		{
			return Application.persistentDataPath;
		}
	}

	/// <summary>
	/// Scale from design height to screen height, e.g. a 1440-pixel-high screen gives 1440 / 720 =
	/// 2.0.
	/// </summary>
	public static float ScallX
	{
		get
		{
			return (float)Screen.height / (float)Calc.LWFHeight;
		}
	}

	public static float ScallY
	{
		get
		{
			return (float)Screen.height / (float)Calc.LWFHeight;
		}
	}

	public static float ScallDpi
	{
		get
		{
			// Dpi over 72, e.g. 144 dpi gives 2.0; Unity reports 0 when dpi is unknown, which
			// falls back to 1.0.
			return Screen.dpi > 0 ? Screen.dpi / 72.0f : 1.0f;
		}
	}

	public static float easeOutQuad(float t, float b = 0f, float c = 1f, float d = 1f)
	{
		//t:0->1
		return -c * (t /= d) * (t - 2f) + b;
	}

	public static float easeOutQuart(float t, float b = 0f, float c = 1f, float d = 1f)
	{
		//t:0->1
		return -c * ((t = t / d - 1) * t * t * t - 1f) + b;
	}

	/// <summary>
	/// Uses the quartic ease-out curve. The result is clamped between from and to
	/// whichever direction they run, so an overshoot never leaves the range.
	/// </summary>
	public static float calcEaseOutQuart(float from, float to, float t) {
		// With t = 0.5 the quartic gives 1 - (-0.5)^4 = 0.9375, so going from 0 to 10 yields
		// 9.375.
		float norm = easeOutQuart(Mathf.Clamp(t, 0f, 1f), 0f, 1f, 1f);
		float v = from + (to - from) * norm;
		if (to > from) {
			if (v > to) {
				return to;
			}
			if (v < from) {
				return from;
			}
		} else {
			if (v < to) {
				return to;
			}
			if (v > from) {
				return from;
			}
		}
		return v;
	}

	// カリングマスク用のオフセットを計算（横）
	public static float CullingMaskOffsetX(Rect rect)
	{
		Rect pixelRect = Calc.CullingMaskPixelRect(rect);

		float s = rect.height / LWFHeight;
		// Example: a rect height of 360 gives s = 0.5; on a 720-pixel-high screen with rect.x =
		// 100 this is (2160 - 1080 + 200) / 2 = 640.
		return (Calc.LWFWidth / s - Calc.LWFWidth + pixelRect.x / s) / 2.0f;
	}

	// カリングマスク用のオフセットを計算（縦）
	public static float CullingMaskOffsetY(Rect rect)
	{
		Rect pixelRect = Calc.CullingMaskPixelRect(rect);

		float s = rect.height / LWFHeight;
		return -1.0f * (Calc.LWFHeight / s - Calc.LWFHeight + pixelRect.y / s) / 2.0f;
	}

	public static float CullingMaskOrthographicSize(Rect rect)
	{
		float scaleRatio = rect.height / LWFHeight;
		// A 360-unit-high rect gives 360 * 0.5 = 180, half the full camera size.
		return Calc.CameraSize * scaleRatio;
	}

	/// <summary>
	/// カリングマスク用の領域を、実機の解像度から算出
	/// </summary>
	/// <returns>The pixel rect.</returns>
	/// <param name="rect">Rect.</param>
	public static Rect CullingMaskPixelRect(Rect rect)
	{
		Rect pixelRect = new Rect(
			                 rect.x * ScallX, rect.y * ScallY,
			                 rect.width * ScallX, rect.height * ScallY);

		return pixelRect;
	}

	public static int CullingMaskWindowOffsetY(Rect rect)
	{
		return LWFHeight - (int)rect.height;
	}

	public static int CullingMaskWindowOffsetX(Rect rect)
	{
		return (-(int)rect.x - 10);
	}
		
	public static int ScalledFontSize(int fontSize)
	{
		return 0;
	}

	public static float ScalledCharacterSize(int fontSize)
	{
		return ((float)fontSize * 10.0f) / GlobalObject.FontBaseSize;
	}

	public static float ScreenLeftMargin()
	{
		// The screen width left over after scaling the design width is split in two: 1920×1080
		// gives (1920 - 1080 × 1.5) / 2 = 150.
		return (Screen.width - (Calc.LWFWidth * Calc.ScallX)) / 2.0f;
	}

	/**
	 * 変数の完全パスを、'.' で連結した文字列で取得する。
	 */
	public static string GetFullName(LWF.Movie movie) {
		StringBuilder buffer = new StringBuilder();
		for (LWF.Movie m = movie; m != null; m = m.parent) {
			string name = m.name != null ? m.name : m.objectId.ToString();
			// Each ancestor prepends a dot and its name, so a root "a" with child "b" builds
			// ".a.b", and Substring(1) drops the leading dot.
			buffer.Insert(0, name);
			buffer.Insert(0, ".");
		}
		return buffer.ToString().Substring(1);
	}

	/**
	 * 変数の完全パスを、名前のリストで取得する。
	 */
	public static List<string> GetFullNameList(LWF.Movie movie)
	{
		List<string> list = new List<string>();
		for (LWF.Movie m = movie; m != null; m = m.parent) {
			string name = m.name != null ? m.name : m.objectId.ToString();
			list.Add(name);
		}
		// The loop collects names from leaf to root; reversing puts the root first.
		list.Reverse();
		return list;
	}

	public static float RootX(LWF.Movie movie) {
		float calced = 0;
		for (LWF.Movie m = movie; m != null; m = m.parent) {
			// Only position offsets are summed; the ancestors' scale and rotation are not applied.
			calced += m.x;
		}
		return calced;
	}

	public static float RootY(LWF.Movie movie) {
		float calced = 0;
		for (LWF.Movie m = movie; m != null; m = m.parent) {
			calced += m.y;
		}
		return calced;
	}

	/// <summary>
	/// LWF.Movieのすべての子LWF.Movieに対して指定のActionを呼び出す
	/// </summary>
	/// <param name="movie">大本のLWF.Movie</param>
	/// <param name="callback">すべての子LWF.Movieに対して呼び出すActionインスタンス</param>
	public static void Walk(LWF.Movie movie, System.Action<LWF.Movie> callback)
	{
		// Only direct children reach the callback: first the linked instance list, then attached
		// movies in ascending key order. The named private fields must exist on the movie's
		// runtime type.
		System.Type type = movie.GetType();
		FieldInfo field;
		field = type.GetField(
			"m_instanceHead", 
			BindingFlags.NonPublic | BindingFlags.Instance
		);
		LWF.IObject head = (LWF.IObject)field.GetValue(movie);
		for (LWF.IObject i = head; i != null; i = i.linkInstance) {
			if (i.IsMovie()) {
				LWF.Movie child = (LWF.Movie)i;
				callback(child);
			}
		}

		field = type.GetField(
			"m_attachedMovieList", 
			BindingFlags.NonPublic | BindingFlags.Instance
		);
		SortedDictionary<int, LWF.Movie> attachedMovies = (SortedDictionary<int, LWF.Movie>)field.GetValue(movie);
		foreach (LWF.Movie attached in attachedMovies.Values) {
			callback(attached);
		}
	}
}
