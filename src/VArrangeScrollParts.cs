/*
 * Lays out child items in a grid of arrangeCount columns and scrolls them vertically by tweening a
 * translate object, found through TweenAnimationDetector, with iTween. A touch runs in order:
 * onDown stops any running tween and records offsetY, the screen gap between the content and the
 * finger. onDrag then follows the finger with short MoveUpdate tweens and keeps the last vertical
 * speed in velocity. onDragEnd or onFling then calls scrollWithDeceleration, which projects a
 * target Y and tweens there, clamped to the range from getTop to getTail unless boundEnabled
 * allows overshoot. scrollEndCallback pulls an overshot position back into range. When a part is
 * selected, flings go to the swipe detector, whose up/down callbacks move the content by one view
 * height.
 */
using UnityEngine;

/// <summary>
/// スクロールの更新にイージングを掛けたバージョン
/// </summary>
public class VArrangeScrollParts : ScrollParts, SwipeDetector.ISwipeUpDownListener
{
	/// <summary>
	/// Gap between rows, used both when placing children and when summing the content height.
	/// </summary>
	public float	vMargin;
	/// <summary>
	/// Extra distance between the scroll object's Y and the first row; it is not part of the cached
	/// content height.
	/// </summary>
	public float	vMarginTop;
	/// <summary>
	/// Gap between columns in the grid.
	/// </summary>
	public float	hMargin;
	/// <summary>
	/// Column count; it is the divisor in every row and column calculation, so zero would throw
	/// DivideByZeroException.
	/// </summary>
	public int		arrangeCount = 2;

	/// <summary>
	/// Cached content height; 0 means it has not been computed yet.
	/// </summary>
	private float			scrollObjectHeight;
	private	UIParts			swipeParts;
	/// <summary>
	/// Vertical drag speed from the last onDrag, consumed by onDragEnd to project the inertia
	/// target.
	/// </summary>
	private float			velocity;
	/// <summary>
	/// Screen-Y difference between the content and the finger at onDown; adding it to the finger's
	/// Y keeps the content from jumping under the finger.
	/// </summary>
	private float			offsetY;

	public override void awakeInit()
	{
		base.awakeInit();

		// 垂直スワイプにリスナー登録
		if( null != swipeDetector )
		{
			// Registering as the up/down listener routes vertical swipes to onSwipeUp and
			// onSwipeDown.
			swipeDetector.upDownListener	= this;
		}
	}

	public override void initDirection()
	{
		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();

		// Local Y of height/2 equals getTop, so the content starts at its first row.
		translateObj.transform.localPosition = new Vector3( 0.0f, height/2.0f, 0.0f );
	}

	public override Vector3 calcChildPosition(GameObject o)
	{
		// 同値のチェック、同値じゃないとまわす必要がでてくる
		UIParts p = o.GetComponent<UIParts>();
		if (p == null)
		{
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}

		float	childHeight = p.getHeight();
		float	childWidth	= p.getWidth();

		int		childIndex	= children.IndexOf(o);

		// このアイテムの子のなかで何番目か
		int		posNumX		= childIndex % arrangeCount;			// 横方向はn列まで固定
		// Example with arrangeCount 2: child index 5 lands in column 1 of row 2.
		int		posNumY		= childIndex/ arrangeCount;		// 縦方向

		// 初期位置自分の座標分だけ横にずらして置いとく
		float	x			= posNumX * (childWidth + hMargin) - (childWidth + hMargin)*arrangeCount/2 + childWidth/2;
		// With childWidth 100, hMargin 10 and 2 columns, x is -60 for column 0 and 50 for column
		// 1; with childHeight 80 and vMargin 10, row 2 gives y = 2*90+40 = 220, the centre of that
		// row.
		float	y			= posNumY * (childHeight + vMargin) + childHeight/2;

		// 親の座標 
		float	parentPosX		= scrollObject.transform.parent.transform.position.x;

		// 追加したオブジェクトの座標指定
		float	setPosX			= x + parentPosX;
		// Rows are stacked downward from the scroll object's world Y, and vMarginTop lowers every
		// row by the same amount.
		float	setPosY			= scrollObject.transform.position.y - y - vMarginTop;

		return new Vector3( setPosX, setPosY, scrollObject.transform.position.z );
	}


	/// <summary>
	/// スクロールのオブジェクトサイズのリセット
	/// </summary>
	public override void resetScrollSize()
	{
		// Clearing the cache makes the next getScrollObjectHeight call recompute from the current
		// children.
		scrollObjectHeight	= 0.0f;
		
	}

	/// <summary>
	/// スクロールのオブジェクトの幅
	/// </summary>
	/// <returns></returns>
	public override float getScrollObjectWidth()
	{
		return width;
	}

	/// <summary>
	/// スクロールのオブジェクトの高さ
	/// </summary>
	/// <returns></returns>
	public override float getScrollObjectHeight()
	{
		// The cached value stays until resetScrollSize clears it, so changes to children are not
		// reflected before then.
		if ( 0 != scrollObjectHeight )
		{
			return scrollObjectHeight;	
		}

		int		childrenNum = children.Count;

		if( 0 == childrenNum )
		{
			return 0;
		}

		// Row count rounds up: 5 children in 2 columns give 3 rows.
		if( 0 == ( childrenNum % arrangeCount ) )
		{
			childrenNum		= childrenNum/arrangeCount;
		}
		else
		{
			childrenNum		= (childrenNum/arrangeCount) + 1;
			
		}

		// The first child's height is used for every row.
		GameObject	o	= children[0];
		UIParts p = o.GetComponent<UIParts>();
		if (p == null)
		{
			Debug.Log("Scroll child is not UIParts");
			return 0;
		}

		// Example: 3 rows of height 80 with vMargin 10 give 3*80 + 2*10 = 260.
		scrollObjectHeight	= childrenNum*p.getHeight() + (childrenNum-1)*vMargin;

		return scrollObjectHeight;
	}

	/// <summary>
	/// マスク作成
	/// </summary>
	/// <returns></returns>
	public override GameObject createMaskObject()
	{
		Vector2	screenSize	= Seisyunhime.getScreenWorldSize();

		// マスク作成
		return createMaskObjectCore( width/2, screenSize.y*2 );
	}

	/// <summary>
	/// When a part is selected and a swipe detector exists, the fling is passed to the detector and
	/// no inertia scroll starts; otherwise the target is the fling's end Y plus offsetY, pushed
	/// further by vy*flingScale.
	/// </summary>
	public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy)
	{
		// 更新処理コールバック呼び出し
		base.onFling(p1, p2, vx, vy);

		if ( null != selected && null != swipeDetector )
		{
			swipeParts	= selected;

			// スワイプのチェック用
			return swipeDetector.onFling( p1, p2, vx, vy );
		}

		float	nextY	= p2.y + offsetY + vy*flingScale;

		scrollWithDeceleration( nextY );

		return true;
	}

	public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
	{
		// 更新処理コールバック呼び出し
		base.onDrag( p1, p2, dt );

		float	speedX	= 0;
		// A zero dt leaves the speed at 0 instead of dividing by zero.
		if( 0 != dt )
		{
			speedX		= (p2.y-p1.y) / dt;
		}

		velocity	= speedX;

		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();

		// The current screen X and depth are kept, so only Y follows the finger.
		Vector3	screenCurrPos	= Camera.main.WorldToScreenPoint( translateObj.transform.position );

		float	screenPosX		= screenCurrPos.x;
		float	screenPosY		= p2.y + offsetY;
		float	screenPosZ		= screenCurrPos.z;

		Vector3 screenPos		= new Vector3( screenPosX, screenPosY,	 screenPosZ);

		Vector3	worldPos		= Camera.main.ScreenToWorldPoint( screenPos );
		// The result is converted into the parent's local space because getTop and getTail are
		// local values.
		Vector3	worldLocalPos	= translateObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(worldPos);

		// Three cases: below top clamps to top, above both top and tail clamps to
		// getFixedYWhenOverTail, and anything in between follows the finger; with boundEnabled the
		// clamped cases still follow the finger in world space, so the content can overshoot.
		float	top				= getTop();
		float	tail			= getTail();

		// 絶対値で上回る確認
		if( worldLocalPos.y < top )
		{
			screenPosY		= top;

			if( true == boundEnabled )
			{
				iTween.MoveUpdate( translateObj, iTween.Hash( "y", worldPos.y, "time", 0.2f ));
			}
			else
			{
				// islocal is needed here because screenPosY now holds a local-space limit rather
				// than a screen coordinate.
				iTween.MoveUpdate( translateObj, iTween.Hash( "y", screenPosY, "time", 0.2f, "islocal", true) );
			}
		}
		// 上回ってて下回る
		else if( worldLocalPos.y > top && worldLocalPos.y > tail )
		{
			screenPosY	= getFixedYWhenOverTail();

			if( true == boundEnabled )
			{
				iTween.MoveUpdate( translateObj, iTween.Hash( "y", worldPos.y, "time", 0.2f ));
			}
			else
			{
				iTween.MoveUpdate( translateObj, iTween.Hash( "y", screenPosY, "time", 0.2f, "islocal", true) );
			}
		}
		else
		{
			screenPosY		= worldLocalPos.y;

			// Each call retargets a 0.2 second tween, so the content eases toward the finger
			// instead of snapping.
			iTween.MoveUpdate( translateObj, iTween.Hash( "y", worldPos.y, "time", 0.2f) );
		}

		return true;
	}

	/// <summary>
	/// Tweens the content to the screen Y toPos over decelationDuration, using the same three-way
	/// clamping as onDrag.
	/// </summary>
	private void scrollWithDeceleration(float toPos)
	{
		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		
		// Stopping first keeps an earlier tween from fighting the new one.
		iTween.Stop( translateObj );

		Vector3	screenCurrPos	= Camera.main.WorldToScreenPoint( translateObj.transform.position );

		float	screenPosX		= screenCurrPos.x;
		float	screenPosY		= toPos;
		float	screenPosZ		= screenCurrPos.z;

		Vector3 screenPos		= new Vector3( screenPosX, screenPosY,	 screenPosZ);

		Vector3	worldPos		= Camera.main.ScreenToWorldPoint( screenPos );
		worldPos.z				= translateObj.transform.position.z;
		Vector3	worldLocalPos	= translateObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(worldPos);

		float	top				= getTop();
		float	tail			= getTail();

		// 絶対値で上回る確認
		if( worldLocalPos.y < top )
		{
			screenPosY		= top;

			if( true == boundEnabled )
			{
				// The onupdate and oncomplete targets make scrollUpdateCallback run during the
				// tween and scrollEndCallback run when it ends, and the latter pulls back any
				// overshoot.
				iTween.MoveTo( translateObj, iTween.Hash( "y", worldPos.y, "time", decelationDuration, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ));
			}
			else
			{
				iTween.MoveTo( translateObj, iTween.Hash( "y", screenPosY, "time", decelationDuration, "islocal", true, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ) );
			}
		}
		// 上回ってて下回る
		else if( worldLocalPos.y > top && worldLocalPos.y > tail )
		{
			screenPosY	= getFixedYWhenOverTail();

			if( true == boundEnabled )
			{
				iTween.MoveTo( translateObj, iTween.Hash( "y", worldPos.y, "time", decelationDuration, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ));
			}
			else
			{
				iTween.MoveTo( translateObj, iTween.Hash( "y", screenPosY, "time", decelationDuration, "islocal", true, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ) );
			}
		}
		else
		{
			screenPosY		= worldLocalPos.y;

			iTween.MoveTo( translateObj, iTween.Hash( "y", worldPos.y, "time", decelationDuration, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ) );
		}

	}

	/// <summary>
	/// オブジェクトのTop
	/// </summary>
	/// <returns></returns>
	public override float getTop()
	{
		// Equals the local Y that initDirection sets, the position with the first row at the top.
		return height/2;
	}

	/// <summary>
	/// オブジェクトのTail
	/// </summary>
	/// <returns></returns>
	private float getTail()
	{
		// Example: content 260 tall in a view 200 tall gives a tail of 160; content shorter than
		// the view gives a tail below top.
		return (getScrollObjectHeight() - height/2);
	}

	protected virtual float getFixedYWhenOverTail()
	{
		// Content 150 tall in a view 200 tall snaps back to top, because its tail would lie below
		// top.
		return getScrollObjectHeight() > height ? getTail() : getTop();
	}

	public override void onDragEnd( Vector2 pos )
	{
		base.onDragEnd( pos );

		// Projects from the release point using the last drag velocity; with velocity 0 only the
		// clamping moves the content.
		float	nextY	= pos.y + offsetY + velocity*flingScale;

		scrollWithDeceleration( nextY );
	}

	public override void onDown(Vector2 pos)
	{
		base.onDown( pos );

		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		
		iTween.Stop( translateObj );

		Vector3	screenCurrPos	= Camera.main.WorldToScreenPoint( translateObj.transform.position );

		// Example: content at screen Y 500 and finger at 300 give offsetY 200.
		offsetY		= screenCurrPos.y - pos.y;
	}

	public override void scrollEndCallback()
	{
		base.scrollEndCallback();

		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		Vector3	worldLocalPos	= translateObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(translateObj.transform.position);

		float	top				= getTop();
		float	tail			= getTail();

		// nextY stays 0 when the position is in range, and 0 means no correction.
		float	nextY			= 0;

		// 絶対値で上回る確認
		if( worldLocalPos.y < top )
		{
			nextY		= top;
		}
		// 上回ってて下回る
		else if( worldLocalPos.y > top && worldLocalPos.y > tail )
		{
			nextY	= getFixedYWhenOverTail();
		}

		if( 0 != nextY )
		{
			// This correction tween has no oncomplete, so scrollEndCallback does not start it
			// again.
			iTween.MoveTo( translateObj, iTween.Hash( "y", nextY, "time", 0.5f, "islocal", true, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject ) );
		}
	}

	public bool onSwipeUp()
	{
		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		
		// Moves by one view height relative to the current position with no clamping; the
		// oncomplete scrollEndCallback brings the content back into range if needed.
		iTween.MoveBy( translateObj, iTween.Hash( "y", height, "time", 0.5f, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ));

		return true;
	}

	public bool onSwipeDown()
	{
		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		
		// Same as onSwipeUp in the opposite direction.
		iTween.MoveBy( translateObj, iTween.Hash( "y", -height, "time", 0.5f, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ));

		return true;
	}

}
