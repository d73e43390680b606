/*
 * Shows a filter dialog from the DramRoll prefab and reports the choice through callbacks; the
 * decision handler passes a new DramRollCardFilterParam with every field at its default value.
 */
using System;
using UnityEngine;

public class DramRollCardFilterParam
{
	public int element;

	public bool firstLevelOnly;

	public bool sameOnly;

	public int filterIndex;

	public int orderIndex;
}
public class DramRollCardFilterParts : MonoBehaviour, UIReceiver
{
	private static GameObject instance = null;

	public static GameObject DramRollPrefab;

	public Action<DramRollCardFilterParam> okCallback;

	public Action cancelCallback;

	/// <summary>
	/// Instantiates the prefab once and reuses that object afterwards; each call hides it, and Init
	/// then stores the callbacks and shows it.
	/// </summary>
	public static DramRollCardFilterParts Instance()
	{
		if (DramRollCardFilterParts.instance == null)
		{
			DramRollCardFilterParts.instance = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/DramRoll")) as GameObject);
		}
		DramRollCardFilterParts component = DramRollCardFilterParts.instance.GetComponent<DramRollCardFilterParts>();
		component.Hide();
		return component;
	}

	public void Init(Action<DramRollCardFilterParam> okCallback_, Action cancelCallback_ = null)
	{
		this.okCallback = okCallback_;
		this.cancelCallback = cancelCallback_;
		this.Show();
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	private void e_decisionBT(UIEvent ev)
	{
		// Both handlers skip the callback when none was given, then hide the dialog.
		DramRollCardFilterParam dramRollCardFilterParam = new DramRollCardFilterParam();
		if (this.okCallback != null)
		{
			this.okCallback(dramRollCardFilterParam);
		}
		this.Hide();
	}

	private void e_cancelBT(UIEvent ev)
	{
		if (this.cancelCallback != null)
		{
			this.cancelCallback();
		}
		this.Hide();
	}

	public void UIReceiverReset()
	{
	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}
