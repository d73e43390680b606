/*
 * Feed ticker that lines its children up in a row, starting one part-width to the right, and
 * scrolls them left in a loop. calcChildPosition places each child after the widths of the ones
 * before it plus hMargin gaps, and getScrollObjectWidth caches the total. AutoScrollStart chains
 * iTween moves that call it again when they finish, one child per cycle, and AutoScrollStop halts
 * them and returns the strip to its start.
 */
using System;

using UnityEngine;

/// <summary>
/// リストスクロール
/// </summary>
public class UserHomeFeedScrollParts : ScrollParts
{
	
	/// <summary>
	/// Gap added between children, and after each child in the total width.
	/// </summary>
	public float hMargin;

	public override void awakeInit() {
		base.awakeInit();
	}
	
	private void OnEnable() {
	}

	private void OnDisable() {
	}

	public override void initDirection() {

		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		
		// Start position: the strip sits half a part-width to the left, at z 1.
		obj.transform.localPosition = new Vector3(-width / 2 , 0, 1f);
	}
	
	public override Vector3 calcChildPosition(GameObject o) {
		UIParts parts = o.GetComponent<UIParts>();
		if( parts==null ) {
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}
		
		float width = 0f;
		// Only the widths of the children before this one are summed, so each position depends on
		// the preceding children.
		foreach( GameObject obj in this.children ){
			if( obj == o ) break;
			UIParts p = obj.GetComponent<UIParts>();
			width += p.getWidth();
		}

		// Example: part width 600, children 200 and 300 wide, hMargin 20; the first child sits at
		// x+600 and the second at x+600+200+20 = x+820.
		int childIndex = this.children.IndexOf(o);
		// 最初にやりたいのは、幅分横に移動し、
		// その後、対象のパーツが表示しきれなくなるまで移動する。
		return new Vector3(this.scrollObject.transform.position.x + this.width + width + (hMargin  * childIndex)
		                                              , this.scrollObject.transform.position.y,
		                                              this.scrollObject.transform.position.z);
	}

	private float scrollObjectWidth = 0f;
	
	public override void resetScrollSize() {
		scrollObjectWidth = 0f;
	}
	
	public override float getScrollObjectWidth() {
		// Zero means not yet computed, so a total of zero is computed again on each call;
		// resetScrollSize clears the cache.
		if( scrollObjectWidth != 0f ) return scrollObjectWidth;
		
		int size = this.children.Count;
		if( size == 0 ) return 0f;
		
		GameObject child = this.children[0];
		UIParts p = child.GetComponent<UIParts>();
		if( p==null ) {
			Debug.Log("Scroll child is not UIParts");
			return 0f;
		}
		
		foreach(GameObject obj in this.children){
			UIParts parts = obj.GetComponent<UIParts>();
			scrollObjectWidth += parts.getWidth() + hMargin;
		}
	
		return scrollObjectWidth;
	}
	
	public override float getScrollObjectHeight() {
		return height;
	}
	
	public override GameObject createMaskObject() {
		Vector2 size = Seisyunhime.getScreenWorldSize();
		// The mask is twice the screen's world width.
		return createMaskObjectCore(size.x * 2 , height / 2);
	}

	private int now_index=0;

	/// <summary>
	/// 自動スクロール開始
	/// 一定速度で自動スクロールさせる。
	/// </summary>
	public void AutoScrollStart(){
		if (children.Count <= 0){
			return;
		}

		// After the last child, the strip returns to its start and the cycle begins again.
		if (now_index >= this.children.Count) {
			this.initDirection();
			now_index = 0;
		}

		UIParts partsParam = this.children[now_index].GetComponent<UIParts>();
		//画面の幅の長さずつ移動させる
		float child_width = partsParam.getWidth();

		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		// Both moves are set up at once: the first shifts the strip one part-width over 0.5 s
		// after a 0.5 s delay; the second moves it by this child's width after 3.5 s, at 3 s per
		// part-width (1.5 s for a child half as wide), then calls AutoScrollStart again by name.
		iTween.MoveBy(obj , iTween.Hash(
			"x" , -width ,
			"time" , 0.5f ,
			"delay" , 0.5f ,
			"islocal" , true ,
			"easetype" , iTween.EaseType.linear
			)
		);
		//対象のパーツが見えなくなるまで移動する
		iTween.MoveBy(obj , iTween.Hash(
			"x" , -child_width ,
			"time" , (child_width / width) * 3.0f,
			"delay" , 3.5f,
			"islocal" , true ,
			"oncomplete" , "AutoScrollStart" ,
			"oncompletetarget" , this.gameObject,
			"easetype" , iTween.EaseType.linear
			)
		);
		
		now_index++;
	}

	public void AutoScrollStop(){
		
		GameObject obj = TweenAnimationDetector.getTweenAnimationDetector(scrollObject).getTranslateObject();
		iTween.Stop(obj);
		
		// Resets to the start position and the first child so the next AutoScrollStart begins from
		// the start.
		this.initDirection();
		
		now_index = 0;
	}
}
