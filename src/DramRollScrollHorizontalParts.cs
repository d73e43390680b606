/*
 * Horizontal pager that lays children out as a row of equal-width cells and snaps the scroll
 * position to whole cells. Cell width is read from the first child; positions, bounds and the
 * current index are all derived from that width plus hMargin. Drags and fling deceleration move
 * the translate object with iTween, and when a move ends scrollEndCallback snaps to the nearest
 * index. OnDragCallback receives the current index during drags, on tween updates and after
 * snapping.
 */
using System;
using UnityEngine;

public class DramRollScrollHorizontalParts : HScrollParts
{
	private bool m_reverse;

	public int leftMargin;

	public int topMargin = 50;

	public Action<int, Vector2, Vector2, float> OnDragCallback;

	/// <summary>
	/// Width of the first child, or 0 when there are none; every index and bound calculation uses
	/// this width for all cells.
	/// </summary>
	private int rowWidth
	{
		get
		{
			if (this.children.Count == 0)
			{
				return 0;
			}
			return (int)this.children[0].GetComponent<UIParts>().getWidth();
		}
	}

	public override bool onCancel(Vector2 pos)
	{
		// A release with no drag or fling in progress still snaps to a whole cell.
		if (this.status == ScrollParts.Status.none)
		{
			this.scrollEndCallback();
		}
		return base.onCancel(pos);
	}

	public override void awakeInit()
	{
		base.awakeInit();
		this.SetShowNoneDataText(false);
	}

	public override Vector3 calcChildPosition(GameObject o)
	{
		Vector3 result = base.calcChildPosition(o);
		result.x += (float)this.leftMargin;
		result.y += (float)this.topMargin - this.height / 2f;
		return result;
	}

	public override bool onDrag(Vector2 p1, Vector2 p2, float dt)
	{
		// m_reverse records drag direction: false when p1.x exceeds p2.x, true otherwise.
		if (p1.x > p2.x)
		{
			this.m_reverse = false;
		}
		else
		{
			this.m_reverse = true;
		}
		if (this.OnDragCallback != null)
		{
			this.OnDragCallback(this.RowIndex(), p1, p2, dt);
		}
		return base.onDrag(p1, p2, dt);
	}

	protected override float getLeft()
	{
		return (float)(-this.rowWidth / 2);
	}

	protected override float getRight()
	{
		// Same formula as setIndex for the last index: rowWidth 200, hMargin 20 and 5 children
		// give -(4 * 220 + 100) = -980.
		return -1f * (float)((this.children.Count - 1) * ((int)this.rowWidth + this.hMargin) + this.rowWidth / 2);
	}

	protected override float getFixedXWhenOverRight()
	{
		return this.getRight();
	}

	public override void scrollEndCallback()
	{
		// Snaps over 0.5 s to the cell under the current position and reports that index with zero
		// drag values.
		this.setIndex(this.RowIndex(), 0.5f);
		if (this.OnDragCallback != null)
		{
			this.OnDragCallback(this.RowIndex(), Vector2.zero, Vector2.zero, 0f);
		}
	}

	public override void initDirection()
	{
		// Resets to local x = 0, which differs from the -rowWidth/2 position that setIndex gives
		// index 0.
		this.scrollObject.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	public int RowIndex()
	{
		return this.rowIndex((int)this.hMargin);
	}

	public void setIndex(int index, float timeDelta = 0.5f)
	{
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(this.scrollObject).getTranslateObject();
		// With rowWidth 200 and hMargin 20, index 2 tweens local x to -(2 * 220 + 100) = -540.
		float num = -1f * (float)(index * ((int)this.rowWidth + this.hMargin) + this.rowWidth / 2);
		iTween.MoveTo(translateObject, iTween.Hash(new object[]
		{
			"x",
			num,
			"time",
			timeDelta,
			"islocal",
			true
		}));
	}

	public int nextIndex()
	{
		int num = this.RowIndex();
		// nextIndex and previousIndex stop at the ends, returning the current index without
		// moving.
		if (num == this.children.Count - 1)
		{
			return num;
		}
		int num2 = num + 1;
		this.setIndex(num2, 0.5f);
		return num2;
	}

	public int previousIndex()
	{
		int num = this.RowIndex();
		if (num == 0)
		{
			return num;
		}
		int num2 = num - 1;
		this.setIndex(num2, 0.5f);
		return num2;
	}

	private int rowIndex(int margin = 0)
	{
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(this.scrollObject).getTranslateObject();
		// Inverts setIndex: at x = -540 the offset is 540 + 100 = 640, and floor(640 / 220) = 2.
		// Results are clamped to 0 and to the last child.
		int num = -this.rowWidth / 2;
		float num2 = -1f * (translateObject.transform.localPosition.x + (float)num);
		int num3 = (int)Math.Floor((double)(num2 / (float)(this.rowWidth + margin)));
		if (num3 < 0)
		{
			return 0;
		}
		if (num3 >= this.children.Count)
		{
			return this.children.Count - 1;
		}
		return num3;
	}

	protected override void scrollWithDeceleration(float toX)
	{
		GameObject translateObject = TweenAnimationDetector.getTweenAnimationDetector(this.scrollObject).getTranslateObject();
		iTween.Stop(translateObject);
		// Converts the target screen x into a world point at the translate object's depth, then
		// into the parent's local space, so it can be compared with getLeft and getRight.
		Vector3 vector = Camera.main.WorldToScreenPoint(translateObject.transform.position);
		float x = toX;
		float y = vector.y;
		float z = vector.z;
		Vector3 vector2 = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));
		vector2.z = translateObject.transform.position.z;
		Vector3 vector3 = translateObject.transform.parent.worldToLocalMatrix.MultiplyPoint3x4(vector2);
		float left = this.getLeft();
		float right = this.getRight();
		// Past the left bound with boundEnabled, the object still travels to the unclamped world x
		// and the snap in scrollEndCallback brings it back; otherwise it tweens to the local
		// bound.
		if (vector3.x > left)
		{
			toX = left;
			if (this.boundEnabled)
			{
				iTween.MoveTo(translateObject, iTween.Hash(new object[]
				{
					"x",
					vector2.x,
					"time",
					this.decelationDuration,
					"onupdate",
					"scrollUpdateCallback",
					"onupdatetarget",
					base.gameObject,
					"oncomplete",
					"scrollEndCallback",
					"oncompletetarget",
					base.gameObject
				}));
			}
			else
			{
				iTween.MoveTo(translateObject, iTween.Hash(new object[]
				{
					"x",
					toX,
					"time",
					this.decelationDuration,
					"islocal",
					true,
					"onupdate",
					"scrollUpdateCallback",
					"onupdatetarget",
					base.gameObject,
					"oncomplete",
					"scrollEndCallback",
					"oncompletetarget",
					base.gameObject
				}));
			}
		}
		else if (vector3.x < left && vector3.x < right)
		{
			// The right-bound case mirrors the left one, using getFixedXWhenOverRight as the
			// clamp.
			toX = this.getFixedXWhenOverRight();
			if (this.boundEnabled)
			{
				iTween.MoveTo(translateObject, iTween.Hash(new object[]
				{
					"x",
					vector2.x,
					"time",
					this.decelationDuration,
					"onupdate",
					"scrollUpdateCallback",
					"onupdatetarget",
					base.gameObject,
					"oncomplete",
					"scrollEndCallback",
					"oncompletetarget",
					base.gameObject
				}));
			}
			else
			{
				iTween.MoveTo(translateObject, iTween.Hash(new object[]
				{
					"x",
					toX,
					"time",
					this.decelationDuration,
					"islocal",
					true,
					"onupdate",
					"scrollUpdateCallback",
					"onupdatetarget",
					base.gameObject,
					"oncomplete",
					"scrollEndCallback",
					"oncompletetarget",
					base.gameObject
				}));
			}
		}
		else
		{
			// Within bounds the object moves straight to the target, and scrollEndCallback then
			// snaps it to the nearest whole cell.
			toX = vector3.x;
			iTween.MoveTo(translateObject, iTween.Hash(new object[]
			{
				"x",
				vector2.x,
				"time",
				this.decelationDuration,
				"onupdate",
				"scrollUpdateCallback",
				"onupdatetarget",
				base.gameObject,
				"oncomplete",
				"scrollEndCallback",
				"oncompletetarget",
				base.gameObject
			}));
		}
	}

	private void scrollUpdateCallback()
	{
		// Runs on every tween update so listeners follow the index during deceleration; it passes
		// zero points and delta, the same as after a snap.
		if (this.OnDragCallback != null)
		{
			this.OnDragCallback(this.RowIndex(), Vector2.zero, Vector2.zero, 0f);
		}
	}
}
