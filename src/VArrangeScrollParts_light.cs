/*
 * Scrolls a vertical grid like the eased version, but a drag writes the translate object's
 * position directly instead of tweening, and the children form a fixed pool that is reused.
 * prevDragPosY builds up the finger's Y, scaled by DRAG_MOVE_MUL, from the point set in onDown or
 * onDragRestart; with offsetY it gives the screen Y the content should sit at. UpdateParts finds
 * which item indices fall in the visible window from the current scroll position, hides pooled
 * children whose index has left the window, repositions those still inside it and gives free
 * children to newly visible indices, calling partsCB so the caller can fill them. It runs after
 * each drag step and on every frame of a deceleration tween through scrollUpdateCallback. The
 * column count comes from partsNumW and the item total from childrenNum, both held by the base
 * class.
 */
using UnityEngine;

/// <summary>
/// スクロールの更新にイージング無しのバージョン
/// 負荷を軽くするために作りました
/// </summary>
public class VArrangeScrollParts_light : ScrollParts_light
{
	/// <summary>
	/// Drag scale: a finger move of 10 moves the content by 12.
	/// </summary>
	private const float	DRAG_MOVE_MUL	= 1.2f;
	public int	vMargin;
	public int	vMarginTop;
	public int	hMargin;

	private float			scrollObjectHeight;
	private	UIParts			swipeParts;
	private float			velocity;
	private float			offsetY;
	/// <summary>
	/// Accumulated scaled finger Y; it stands in for the raw finger position in onDrag, onFling and
	/// onDragEnd.
	/// </summary>
	private float 			prevDragPosY;		// 前の座標を保持しておく（慣性の処理）

	public override void awakeInit()
	{
		base.awakeInit();
	}

	/// <summary>
	/// 左上が原点になるように左下が原点のワールド座標から位置を調整する
	/// </summary>
	public override void initDirection()
	{
		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();

		// Stopping first keeps a running tween from overwriting the reset position.
		iTween.Stop(translateObj);
		translateObj.transform.localPosition = new Vector3( 0.0f, height/2.0f, 0.0f );
	}

	/// <summary>
	/// スクロールのオブジェクトサイズのリセット
	/// </summary>
	public override void resetScrollSize()
	{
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
		// マスクオブジェクトの高さを返却
		if ( 0 != scrollObjectHeight )	return scrollObjectHeight;	
		// children.Count is the pool size, while childrenNum is the number of items, which sets
		// the height.
		if( 0 == children.Count ) 		return 0;

		int		rowNum	= childrenNum;
		if( 0 == rowNum )				return 0;

		// Rows round up: 7 items in 3 columns give 3 rows.
		rowNum		= ( 0 == ( rowNum % partsNumW ) ? rowNum/partsNumW : (rowNum/partsNumW) + 1);

		// children.Count　ではなく　childrenNumを用いる
		GameObject	o	= children[0];
		UIParts 	p 	= o.GetComponent<UIParts>();

		if( null == p )
		{
			// ここが発動する場合は ScrollPartsを継承している場合が考えられる
			Debug.Log("Scroll child is not UIParts");
			return 0;
		}

		// Example: 3 rows of height 100 with vMargin 20 give 340.
		scrollObjectHeight	= rowNum*p.getHeight() + (rowNum-1)*vMargin;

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

	public override bool onFling(Vector2 p1, Vector2 p2, float vx, float vy)
	{
		// 更新処理コールバック呼び出し
		base.onFling(p1, p2, vx, vy);

		// Starts from prevDragPosY rather than the fling's end point and triples the fling push.
		float	nextY	= prevDragPosY + offsetY + (vy*flingScale*3.0f);

		scrollWithDeceleration( nextY );

		return true;
	}

	public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
	{
		// 更新処理コールバック呼び出し
		base.onDrag( p1, p2, dt );

		float	dy = (p2.y-p1.y) * DRAG_MOVE_MUL;		// 移動量 X1.2倍の移動
		// Scaled movement is accumulated, so the content runs 1.2 times as far as the finger.
		prevDragPosY	+= dy;	// prevDragPosYも対応量（＊Ｙ）移動する

		float	speedY	= 0;
		if( 0 != dt )
		{
			speedY		= dy / dt;
		}

		velocity	= speedY;

		// 移動する (Translate)
		GameObject translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		Vector3	screenCurrPos	= Camera.main.WorldToScreenPoint( translateObj.transform.position );

		float	screenPosX		= screenCurrPos.x;
		// Target screen Y for the content, before clamping.
		float	screenPosY		= prevDragPosY + offsetY;
		float	screenPosZ		= screenCurrPos.z;

		Vector3 screenPos		= new Vector3( screenPosX, screenPosY,	 screenPosZ);

		Vector3	worldPos		= Camera.main.ScreenToWorldPoint( screenPos );
		Vector3	worldLocalPos	= translateObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(worldPos);

		float	top				= getTop();
		float	tail			= getTail();

		// 指の座標を採用する
		worldPos.y	= (float)((int)worldPos.y);

		// worldPos.y was just cut to a whole number toward zero (12.7 becomes 12). The cases match
		// the eased version, but positions are written at once: with boundEnabled the content
		// follows the finger past the limits, otherwise the local Y is set to the whole-number
		// limit.
		if( worldLocalPos.y < top )
		{
			screenPosY		= (float)((int)top);

			if( true == boundEnabled )
			{
				translateObj.transform.position = new Vector3( worldPos.x, worldPos.y ,worldPos.z );
			}
			else
			{
				translateObj.transform.localPosition = new Vector3( worldLocalPos.x, screenPosY, worldLocalPos.z );
			}
		}
		// 上回ってて下回る
		else if( worldLocalPos.y > top && worldLocalPos.y > tail )
		{
			screenPosY	= (float)((int)getFixedYWhenOverTail());

			if( true == boundEnabled )
			{
				translateObj.transform.position = new Vector3( worldPos.x, worldPos.y ,worldPos.z );
			}
			else
			{
				translateObj.transform.localPosition = new Vector3( worldLocalPos.x, screenPosY, worldLocalPos.z ) ;
			}
		}
		else
		{
			// 通常のドラッグ
			translateObj.transform.position = new Vector3( worldPos.x, worldPos.y ,worldPos.z );
		}

		// パーツの更新処理
		UpdateParts();

		return true;
	}

	/// <summary>
	/// excededにより一旦スクロールが止まってからのスクロール再開
	/// </summary>
	/// <param name="pos"></param>
	public override void onDragRestart(Vector2 pos)
	{ 
		// Re-anchors offsetY and prevDragPosY to the current content position, like onDown, but
		// without stopping tweens or calling the base.
		GameObject translateObj		= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		Vector3	screenCurrPos		= Camera.main.WorldToScreenPoint( translateObj.transform.position );

		offsetY						= screenCurrPos.y - pos.y;

		prevDragPosY				= pos.y;
	}

	/// <summary>
	/// 表示するパーツを計算して更新
	/// </summary>
	public override void UpdateParts()
	{
		// スクロールオブジェクトの現在の座標を取得
		GameObject translateObj		= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		Vector3	screenCurrPos		= Camera.main.WorldToScreenPoint( translateObj.transform.position );
		// Converting to screen and back gives the world position again, which is then turned into
		// local space to compare with top.
		Vector3	worldPos			= Camera.main.ScreenToWorldPoint( screenCurrPos );
		Vector3	worldLocalPos		= translateObj.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(worldPos);

		float	top					= getTop();
		float	tail				= getTail();

		// With no items nothing is shown or hidden.
		if( 0 >= childrenNum ){	return; }

		GameObject	o	= children[0];
		UIParts 	p 	= o.GetComponent<UIParts>();

		if( null == p )
		{
			// ここが発動する場合は ScrollPartsを継承している場合が考えられる
			Debug.Log("Scroll child is not UIParts");
			return;
		}

		float	childHeight			= p.getHeight();
		float	childWidth			= p.getWidth();

		
		// First visible row: with local Y 400, top 200, vMarginTop 10 and a row pitch of 95, this
		// gives (190/95) = 2; negative results are raised to 0.
		int		maskStartY			= (int)((worldLocalPos.y - top - vMarginTop)/(childHeight+vMargin));

		if( 0 > maskStartY )
		{
			maskStartY	= 0;
		}

		// Pool capacity: the number of items that can be shown at once.
		int		maxChildrenNum		= partsNumW * partsNumH;

		// 調整用に　-1　を足してる
		int		startRenderNum		= (maskStartY-1) * partsNumW;
		// The window starts one row above the first visible row: row 2 with 3 columns gives start
		// 3, and a capacity of 12 gives end 14.
		int		endRenderNum		= startRenderNum + maxChildrenNum-1;

		if( 0 > startRenderNum )				startRenderNum	= 0;
		// The end is clamped to the last item.
		if( endRenderNum >= childrenNum )		endRenderNum	= childrenNum-1;

		// 画面外に出るオブジェクトを探す
		int		renderNum		= children.Count;
		// The pool must be exactly full size, otherwise nothing is updated.
		if(  maxChildrenNum != renderNum )
		{
			Debug.Log("warning! scroll parts num...");
			return;
		}

		// 範囲外のオブジェクト削除
		for( int i=0; i<renderNum; i++ )
		{
			// childrenIndex maps each pool slot to the item index it shows, with -1 marking a free
			// slot; slots outside the window are freed and hidden.
			if(	childrenIndex[i] < startRenderNum ||
				childrenIndex[i] > endRenderNum )
			{
				// 非表示
				childrenIndex[i]	= -1;
				children[i].SetActive(false);
			}

		}
		float	parentPosX			= scrollObject.transform.parent.transform.position.x;

		// 範囲内のオブジェクト
		for( int i=startRenderNum; i<=endRenderNum; i++ )
		{
			// Same grid placement as the eased version, with positions cut to whole units.
			int		posNumX		= i % partsNumW;			// 横方向はn列まで固定
			int		posNumY		= i / partsNumW;		// 縦方向

			// 初期位置自分の座標分だけ横にずらして置いとく
			float	x			= posNumX * (childWidth + hMargin) - (childWidth + hMargin)*partsNumW/2 + childWidth/2;
			float	y			= posNumY * (childHeight + vMargin) + childHeight/2;

			// 追加したオブジェクトの座標指定
			float	setPosX			= (int)x + parentPosX;
			float	setPosY			= (int)(scrollObject.transform.position.y - y - vMarginTop);

			// チェック済み？
			int		num		= 0;
			// A slot already showing item i is only repositioned, and partsCB is not called for it
			// again.
			for( num=0; num<renderNum; num++ )
			{
				if(	childrenIndex[num] == i )
				{
					break;
				}
			}

			// 既に配置済み
			if( renderNum > num )
			{
				// 追加したオブジェクトの座標指定
				children[num].transform.position = new Vector3( setPosX, setPosY, scrollObject.transform.position.z );
				continue;
			}

			// 新規作成
			num	= 0;
			// Otherwise the first free slot is taken.
			for( num=0; num<renderNum; num++ )
			{
				if(	childrenIndex[num] < 0 )
				{
					break;
				}
			}

			// With no free slot the item is skipped for this update.
			if( renderNum <= num )	{ continue; }
			
			GameObject parts = children[num];

			parts.SetActive(true);

			// 追加したオブジェクトの座標指定
			parts.transform.position = new Vector3( setPosX, setPosY, scrollObject.transform.position.z );

			childrenIndex[num]	= i;

			if( null != partsCB )
			{
				// partsCB receives the item index and the slot's UIParts only when the slot is
				// newly assigned.
				partsCB(i, parts.GetComponent<UIParts>() );
			}
		}
	}

	/// <param name="toPos"></param>
	private void scrollWithDeceleration(float toPos)
	{
		// Same target and clamping as the eased version; here the tween callbacks make UpdateParts
		// run during the tween.
		GameObject translateObj = TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		
		// まず停止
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
			iTween.MoveTo( translateObj, iTween.Hash( "y", worldPos.y, "time", decelationDuration, "onupdate", "scrollUpdateCallback", "onupdatetarget", gameObject, "oncomplete", "scrollEndCallback", "oncompletetarget", gameObject ) );
		}

	}

	/// <summary>
	/// オブジェクトのTop
	/// </summary>
	/// <returns></returns>
	public override float getTop()
	{
		return height/2;
	}

	/// <summary>
	/// オブジェクトのTail
	/// </summary>
	/// <returns></returns>
	private float getTail()
	{
		// Example: content 340 tall in a view 200 tall gives a tail of 240.
		return (getScrollObjectHeight() - height/2);
	}

	protected virtual float getFixedYWhenOverTail()
	{
		return getScrollObjectHeight() > height ? getTail() : getTop();
	}

	/// <param name="pos"></param>
	public override void onDragEnd( Vector2 pos )
	{
		base.onDragEnd( pos );

		// Projects from the accumulated drag position plus velocity*flingScale.
		float	nextY	= prevDragPosY + offsetY + (velocity*flingScale);

		scrollWithDeceleration( nextY );
	}

	public override void onDown(Vector2 pos)
	{
		base.onDown( pos );

		GameObject	translateObj	= TweenAnimationDetector.getTweenAnimationDetector( scrollObject ).getTranslateObject();
		
		// 呼ばれた時は停止
		iTween.Stop( translateObj );

		Vector3	screenCurrPos		= Camera.main.WorldToScreenPoint( translateObj.transform.position );

		offsetY						= screenCurrPos.y - pos.y;

		// Starts the accumulation from the touch point.
		prevDragPosY				= pos.y;
	}

	/// <summary>
	/// スクロール時に表示するパーツを更新
	/// </summary>
	private void scrollUpdateCallback()
	{
		// Refreshes the pooled parts for the new position, then the scroll bar.
		UpdateParts();
		setScrollBarPosition();
	}

	/// <summary>
	/// Does nothing, so a tween that ends out of range is not pulled back here.
	/// </summary>
	public void scrollEndCallback()
	{
	}

}
