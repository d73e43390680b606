/*
 * Pages a horizontal row of equally wide children one view width at a time. A touch stops any
 * running tween and records the grab offset. Dragging moves the translate object under the finger,
 * clamped to the content edges unless boundEnabled is set. Release or cancel goes through
 * scrollEndCallback, which picks the previous, next or same page from how far the content moved
 * and tweens there with scrollPage. getLeft turns a page index into the translate object's local
 * x. currentPage is the state that the buttons, SetIndex and the start and end callbacks all read
 * or write.
 */
using UnityEngine;
using System;

public class RaidPrepareScrollParts : ScrollParts
{
    /// <summary>
    /// 全スクロールの何%をスワイプするとスクロールするか
    /// </summary>
    private const float pageScrollThreshold = 0.2f;

    private Vector2 startPos = new Vector2(0, 0);
    public float hMargin;
    /// <summary>
    /// Cached total content width; 0 means not yet computed, and resetScrollSize sets it back to 0
    /// so the next getScrollObjectWidth recomputes it.
    /// </summary>
    private float scrollObjectWidth;
    protected float velocity;
    private UIParts swipeParts;
    /// <summary>
    /// Screen-space x distance from the touch point to the translate object, captured in onDown so
    /// dragging keeps the same grab point under the finger.
    /// </summary>
    private float OffsetX;
    private bool m_reverse;
    /// <summary>
    /// Index of the page shown or being tweened to; scrollPage and SetIndex clamp it to the child
    /// range before storing it.
    /// </summary>
    private int currentPage;
    private Action<int> scrollstart_callback;
    private Action<int> scrollend_callback;

    /// <summary>
    /// One page per child.
    /// </summary>
    public int page_max_count
    {
        get { return children.Count; }
    }

    /// <summary>
    /// Clears only the index; the content is not moved, so SetIndex or scrollPage is needed to
    /// bring the view back in line.
    /// </summary>
    public void Reset()
    {
        currentPage = 0;
    }

    public override void awakeInit()
    {
        base.awakeInit();

    }

    public override void initDirection()
    {
        GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
        // -width/2 equals getLeft(0), so the content starts on the first page.
        translateObject.transform.localPosition = new Vector3(-width / 2, 0, 0);
    }

    public override Vector3 calcChildPosition(GameObject o)
    {
        UIParts parts = o.GetComponent<UIParts>();

        if (parts == null)
        {
            Debug.Log("Scroll child is not UIParts");
            return Vector3.zero;
        }

        float itemWidth = parts.getWidth();

        int index = children.IndexOf(o);
        // Center x of the child: for itemWidth 200, hMargin 10 and index 2 this is 3*200 - 100 +
        // 20 = 520 past the scroll object's x.
        return new Vector3(scrollObject.transform.position.x + (index + 1) * itemWidth - itemWidth / 2 + hMargin * index,
                           scrollObject.transform.position.y,
                           scrollObject.transform.position.z);
    }

    public override void resetScrollSize()
    {
        scrollObjectWidth = 0;
    }

    public override float getScrollObjectWidth()
    {
        if (scrollObjectWidth != 0)
        {
            return scrollObjectWidth;
        }

        int childCount = children.Count;
        if (childCount == 0)
        {
            return 0;
        }

        // Only the first child's width is used, so the total is exact only when all children share
        // that width.
        GameObject firstObj = children[0];

        UIParts parts = firstObj.GetComponent<UIParts>();

        if (parts == null)
        {
            Debug.Log("Scroll child is not UIParts");
            return 0;
        }
        // For 3 children 200 wide with hMargin 10: 600 + 20 = 620.
        scrollObjectWidth = childCount * parts.getWidth() + (childCount - 1) * hMargin;
        return scrollObjectWidth;
    }

    public override float getScrollObjectHeight()
    {
        return height;
    }

    public override GameObject createMaskObject()
    {
        Vector2 worldSize = Seisyunhime.getScreenWorldSize();
        return createMaskObjectCore(worldSize.x * 2, height / 2);
    }

    public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
    {
        base.onDrag(p1, p2, dt);
        GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

        // The drag point is converted to world space at the content's own screen depth, so
        // ScreenToWorldPoint lands on its plane, and then into the parent's local space where the
        // x limits are defined.
        Vector3 objectToScreen = Camera.main.WorldToScreenPoint(translateObject.transform.position);
        float x = p2.x + OffsetX;
        float y = objectToScreen.y;
        float z = objectToScreen.z;
        Vector3 screentoworld = Camera.main.ScreenToWorldPoint(new Vector3( x, y, z ));
        Vector3 wtolpoint = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(screentoworld);
        // left is page 0's resting x and right the last x that still fills the view; with width
        // 600 and content 1200 they are -300 and -900. x grows as the content moves right, so rx
        // above left or below right is past an edge.
        float left = -width / 2;
        float right = -(getScrollObjectWidth() - width / 2);
        float rx = wtolpoint.x;
        if (rx > left && boundEnabled == false)
        {
            rx = left;
        }

        if (rx < right && boundEnabled == false)
        {
            rx = right;
        }
        // MoveUpdate moves toward rx on each call instead of setting the position directly.
        iTween.MoveUpdate(translateObject, iTween.Hash("x", rx, "time",pageScrollThreshold, "islocal", true));
        return true;
    }

    public override void onDown(Vector2 pos)
    {
        base.onDown(pos);

        GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

        // Stops a running page tween so it does not fight the new drag.
        iTween.Stop(translateObject);

        Vector3 wtlpos = Camera.main.WorldToScreenPoint(translateObject.transform.position);
        startPos.x = wtlpos.x;
        startPos.y = wtlpos.y;
        OffsetX = wtlpos.x - pos.x;
    }


    /// <summary>
    /// Release runs the same page-snapping logic as cancel.
    /// </summary>
    public override void onUp(Vector2 pos)
    {
        scrollEndCallback();
    }

    public override bool onCancel(Vector2 pos)
    {
        scrollEndCallback();
        return base.onCancel(pos);
    }

    /// <summary>
    /// スクロール終了時にコールされる
    /// </summary>
    public override void scrollEndCallback()
    {
        base.scrollEndCallback();

        GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
        // World x of the current page's resting point, built from the local getLeft value plus the
        // parent's world x.
        float left = getLeft(currentPage) + translateObject.transform.parent.transform.position.x;

        // Moving right past width*pageScrollThreshold goes to the previous page, moving left as
        // far goes to the next, otherwise the content snaps back. With width 600, page 1 and
        // parent at 0, left is -900, so a release above -780 goes to page 0 and one below -1020
        // goes to page 2.
        if (left  + width * pageScrollThreshold < translateObject.transform.position.x)
        {
            scrollPage(currentPage - 1);
        }
        else if (translateObject.transform.position.x < left - width * pageScrollThreshold)
        {
            scrollPage(currentPage + 1);
        }
        else
        {
            scrollPage(currentPage);
        }
    }

    /// <summary>
    /// Next page: the content slides left.
    /// </summary>
    public void moveLeft()
    {
        scrollPage(currentPage + 1);
    }

    public void moveRight()
    {
        scrollPage(currentPage - 1);
    }

    public int getCurrentPage()
    {
        return currentPage;
    }

    public void scrollPage(int page)
    {
        // Out-of-range indices are clamped, so moveLeft on the last page just snaps back onto it.
        int newPage = page;

        if (newPage < 0)
        {
            newPage = 0;
        }

        else if (page_max_count <= newPage)
        {
            newPage = page_max_count - 1;
        }

        currentPage = newPage;

        // The start callback fires before the tween begins and gets the clamped index.
        ScrollPageStartCallback(newPage);

        GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();

        float left = getLeft(newPage);

        // iTween finds oncomplete by name on this gameObject, so renaming ScrollPageEndCallback
        // stops the end callback from firing.
        iTween.MoveTo(translateObject, iTween.Hash("x", left, "time", 0.5f, "oncomplete", "ScrollPageEndCallback", "oncompletetarget", gameObject, "islocal", true));
    }

    private void ScrollPageStartCallback(int page)
    {
        if (scrollstart_callback != null)
        {
            scrollstart_callback(page);
        }
    }

    private void ScrollPageEndCallback()
    {
        // Reports currentPage when the tween completes, which a later scrollPage call may already
        // have changed.
        if (scrollend_callback != null)
        {
            scrollend_callback(currentPage);
        }
    }

    /// <summary>
    /// Jumps straight to a page: stops any tween, sets the position directly, and fires neither the
    /// start nor the end callback.
    /// </summary>
    public void SetIndex(int page)
    {
        int newPage = page;
        if (newPage < 0)
        {
            newPage = 0;
        }

        else if (page_max_count <= newPage)
        {
            newPage = page_max_count - 1;
        }
        GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
        iTween.Stop(translateObject);
        float left = getLeft(newPage);
        Vector3 pos = translateObject.transform.position;
        pos.x = left + translateObject.transform.parent.transform.position.x;
        translateObject.transform.position = pos;
        currentPage = newPage;
    }

    public void SetScrollStartCallback(Action<int> callback)
    {
        scrollstart_callback = callback;
    }

    public void SetScrollEndCallback(Action<int> callback)
    {
        scrollend_callback = callback;
    }

    /// <summary>
    /// Local x of the translate object for a page: page 0 gives -width/2, page 1 gives -1.5*width,
    /// and each further page is one view width further left.
    /// </summary>
    private float getLeft(int page)
    {
        float result = -page * width - width / 2;
        return result;
    }
}
