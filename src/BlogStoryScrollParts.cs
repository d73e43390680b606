/*
 * Builds a vertical scroll list of story rows from prefabs: intro rows first, then main-category
 * stories, then special-category ones. Each added child is placed by calcChildPosition, which
 * grows totalHeight and itemCounter, so Reset must clear both before a rebuild or new rows start
 * below the old offset. The total scroll height is computed once from the children and cached in
 * m_scrollObjectHeight until resetScrollSize or Reset sets it back to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlogStoryScrollParts : VScrollParts {

	public GameObject introPrefab;
	
	public GameObject mainPrefab;
	
	public GameObject specialPrefab;
	
	/// <summary>
	/// 項目ごとの高さをずらしていく為のカウンター
	/// </summary>
	private int itemCounter;
	
	/// <summary>
	/// 項目ごとの高さの累計値
	/// </summary>
	private float totalHeight;
	
	/// <summary>
	/// StoryItem.hightの合計
	/// </summary>
	public float m_scrollObjectHeight;

	/// <summary>
	/// ストーリ情報リストをけす
	/// </summary>
	public void Reset() {
		foreach (GameObject o in children) {
			UnityEngine.Object.Destroy(o);
		}
		children.Clear();
		this.itemCounter = 0;
		this.totalHeight = 0;
		this.m_scrollObjectHeight = 0;
	}

	public GameObject createItem(GameObject prefab) {
		GameObject o = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		initRowGameObject(o);
		return o;
	}

	public override Vector3 calcChildPosition(GameObject o) {
		UIParts parts = o.GetComponent<UIParts>();
		if(parts == null) {
			Debug.Log("Scroll child is not UIParts");
			return Vector3.zero;
		}
		
		float objectHeight = parts.getHeight();
		this.totalHeight += objectHeight;
		// Places the child's centre below the earlier rows: the origin y, minus the running
		// height, plus half this row's height, minus one vMargin per earlier item. Example:
		// heights 100 then 80 with vMargin 10 give y offsets of -50 and -180+40-10 = -150.
		return new Vector3(this.scrollObject.transform.position.x, this.scrollObject.transform.position.y - this.totalHeight + (objectHeight / 2) - vMargin * this.itemCounter++, this.scrollObject.transform.position.z);
	}

	public override float getScrollObjectHeight() {
		// Zero doubles as the not-computed mark, so a list whose height really sums to zero is
		// recomputed on every call.
		if (this.m_scrollObjectHeight != 0) {
			return this.m_scrollObjectHeight;	
		}
		
		int count = children.Count;
		if (count == 0) {
			return 0;	
		}
		
		// There is one margin between each pair of rows, so three children give 2*vMargin plus the
		// sum of their heights.
		this.m_scrollObjectHeight = (count-1)*vMargin;
		
		foreach (GameObject child in this.children) {
			this.m_scrollObjectHeight += child.GetComponent<UIParts>().getHeight();
		}

		return this.m_scrollObjectHeight;
	}

	public override void resetScrollSize() {
		this.m_scrollObjectHeight = 0;
	}

	public void setStoryItems(List<StoryData> storyList, List<StoryData> introStoryList) {
		Reset ();
		initDirection();
		if( (storyList == null) && (introStoryList == null) ) {
			ShowNoneDataText(true);
			return;
		}
		if(storyList.Count == 0 && introStoryList.Count == 0) {
			ShowNoneDataText(true);
			return;
		}
		ShowNoneDataText(false);
		
		if( introStoryList.Count > 0 ) {
			foreach(StoryData introStoryData in introStoryList){
				GameObject introItem = this.addChild(createItem(this.introPrefab));

				IntroStoryItem introStoryItem = introItem.GetComponent<IntroStoryItem>();
				if (introStoryItem != null) {
					introStoryItem.setItem(introStoryData);
				}
			}
		}

		if(storyList.Count > 0) {

			//メインストーリーを追加する
			foreach (StoryData storyData in storyList) {
				if (storyData.category == STORY_CATEGORY.CATEGORY_MAIN) {
					GameObject mainItem = this.addChild(createItem(this.mainPrefab));
					StoryItem mainStoryItem = mainItem.GetComponent<StoryItem>();
					if (mainStoryItem != null) {
						mainStoryItem.setItem(storyData);
					}
				}
			}
			
			//スペシャルストーリーを追加する
			foreach (StoryData storyData in storyList) {
				if (storyData.category == STORY_CATEGORY.CATEGORY_SPECIAL) {
					GameObject sitem = this.addChild(createItem(this.specialPrefab));
					StoryItem specialStoryItem = sitem.GetComponent<StoryItem>();
					if (specialStoryItem != null) {
						specialStoryItem.setItem(storyData);
	                }
				}
			}
		}	
	}
}
