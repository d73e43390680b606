/*
 * Shows a paged tutorial popup. Image names from the caller become page textures under
 * ImageBasePath, the arrow buttons step through them, and setPage updates the arrows and the page
 * counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class SubTutorialPopup : MonoBehaviour, UIReceiver
{
	private const string ImageBasePath = "LWF/subTutorial/Images/";
	
	
	public LWFParts lwfParts;
	
	private List<string> tutorialImages;
	
	private int current_page = 0;
	
	void OnDisable()
	{
		// Disabling the popup destroys it, together with its parent object when it has one.
		if (transform.parent != null)
		{
			Destroy(transform.parent.gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	private int page_max_count
	{
		get
		{
			return tutorialImages != null ? tutorialImages.Count : 0;
		}
	}
	
	public void SetImagePaths(List<string> paths)
	{
		current_page = 0;
		// Keeps the caller's list itself, so later changes to that list change the pages.
		tutorialImages = paths;
		setPage(current_page);
	}
	
	public void SetImagePaths(string[] paths)
	{
		current_page = 0;
		tutorialImages = new List<string>();
		tutorialImages.AddRange(paths);
		setPage(current_page);
	}
	
	public void setPage(int page)
	{
		// Out-of-range pages are ignored, so the arrow handlers do nothing at either end. Example
		// with 3 pages: page 0 hides the left arrow, page 2 hides the right arrow, and the counter
		// there reads 3/3.
		if (page >= 0 && page < page_max_count)
		{
			// パネル用の画像指定
			lwfParts.SetTexture("0_img", ImageBasePath + tutorialImages[page]);
			
			current_page = page;
			if (page == 0)
			{
				lwfParts.lwfSearchMovieInstance("arrowLMC").SetVisible(false);
			}
			else
			{
				lwfParts.lwfSearchMovieInstance("arrowLMC").SetVisible(true);
			}
			if (page+1 == page_max_count)
			{
				lwfParts.lwfSearchMovieInstance("arrowRMC").SetVisible(false);
			}
			else
			{
				lwfParts.lwfSearchMovieInstance("arrowRMC").SetVisible(true);
			}
			// A single page hides both arrows and shows no counter.
			if (page_max_count == 1)
			{
				lwfParts.SetText("text_page", string.Empty);
			}
			else
			{
				lwfParts.SetText("text_page", (page+1).ToString() + "/" + page_max_count.ToString());
			}
		}
	}
	
	
	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
	
	public void UIReceiverReset()
	{
	}
	
	void e_arrowLBT(UIEvent ev)
	{
		// Only a single tap or a long press turns the page.
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		setPage(current_page - 1);
	}
	
	void e_arrowRBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && !ev.longPressEventp())
		{
			return;
		}
		setPage(current_page + 1);
	}
}
