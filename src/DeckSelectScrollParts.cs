using System;
using UnityEngine;

/// <summary>
/// デッキ選択の横スクロール。1ページに1デッキを置き、ページ単位で止まる。
/// ページは0始まりで、ページ送りを始めた時点でコールバックに新しいページ番号を渡す。
/// </summary>
public class DeckSelectScrollParts : HScrollParts
{
	// 現在のページ
	private int m_currentPage = 0;

	// ページ送り開始時のコールバック
	private Action<int> m_scrollStartCallback = null;

	public void SetScrollStartCallback(Action<int> callback)
	{
		m_scrollStartCallback = callback;
	}

	public int getCurrentPage()
	{
		return m_currentPage;
	}

	/// <summary>
	/// 指定ページへアニメーションせずに移動する
	/// </summary>
	public void SetIndex(int page)
	{
		m_currentPage = ClampPage(page);
		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(o);
		Vector3 v = o.transform.localPosition;
		v.x = GetPageX(m_currentPage);
		o.transform.localPosition = v;
	}

	// 次のデッキへ（中身は左へ動く）
	public void moveLeft()
	{
		ScrollPage(m_currentPage + 1);
	}

	// 前のデッキへ（中身は右へ動く）
	public void moveRight()
	{
		ScrollPage(m_currentPage - 1);
	}

	/// <summary>
	/// ドラッグやスワイプの後は、一番近いページに合わせる
	/// </summary>
	public override void scrollEndCallback()
	{
		base.scrollEndCallback();

		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		float pageWidth = GetPageWidth();
		int page = m_currentPage;
		if (pageWidth > 0) {
			page = Mathf.RoundToInt((getLeft() - o.transform.localPosition.x) / pageWidth);
		}
		ScrollPage(page);
	}

	private void ScrollPage(int page)
	{
		int index = ClampPage(page);
		bool changed = index != m_currentPage;
		m_currentPage = index;

		GameObject o = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(o);
		iTween.MoveTo(o, iTween.Hash("x", GetPageX(index), "time", 0.3f, "islocal", true));
		if (changed && m_scrollStartCallback != null) {
			m_scrollStartCallback(index);
		}
	}

	private int ClampPage(int page)
	{
		if (page >= children.Count) {
			page = children.Count - 1;
		}
		if (page < 0) {
			page = 0;
		}
		return page;
	}

	// 1ページ分の幅（子の幅＋間隔）
	private float GetPageWidth()
	{
		if (children.Count == 0) {
			return width + hMargin;
		}
		UIParts parts = children[0].GetComponent<UIParts>();
		float childWidth = (parts != null) ? parts.getWidth() : width;
		return childWidth + hMargin;
	}

	private float GetPageX(int page)
	{
		return getLeft() - page * GetPageWidth();
	}
}
