using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A drop-down list on its own LWF: row i (from 1) shows its entry in text_list{i} and is picked
/// with the button list{i}BT. A pick hands the entry's index (from 0) and text to the callback; any
/// tap closes the list. The callers open it with SetActive(true).
/// </summary>
public class DropDownListParts : MonoBehaviour
{
	public delegate void SetIndexCallback(int index, string text);

	private const string ROW_BUTTON_PREFIX = "list";
	private const string ROW_BUTTON_SUFFIX = "BT";

	private LWFParts lwfParts;
	private List<string> list = new List<string>();
	private int selectedIndex;
	private SetIndexCallback callback;

	public static DropDownListParts SetList(string name, List<string> list)
	{
		return SetList(new GameObject(name), list);
	}

	/// <summary>
	/// Reuses the parts already on the object, so building the list again replaces its entries.
	/// </summary>
	public static DropDownListParts SetList(GameObject go, List<string> list)
	{
		DropDownListParts parts = go.GetComponent<DropDownListParts>();
		if (parts == null) {
			parts = go.AddComponent<DropDownListParts>();
		}
		parts.setEntries(list);
		return parts;
	}

	public void setSelectedIndex(int index)
	{
		selectedIndex = index;
	}

	public void setCallback(SetIndexCallback callback)
	{
		this.callback = callback;
	}

	private void setEntries(List<string> list)
	{
		this.list = new List<string>(list);
		selectedIndex = 0;
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponentInChildren<LWFParts>();
		}
		if (lwfParts == null) {
			return;
		}
		setRowTexts();
		lwfParts.singleTapCallback = onRowTap;
	}

	/// <summary>
	/// A list built while it was inactive gets its texts here: its rows' LWF loads only as it wakes.
	/// </summary>
	private void Start()
	{
		if (lwfParts != null) {
			setRowTexts();
		}
	}

	private void setRowTexts()
	{
		for (int i = 0; i < list.Count; i++) {
			lwfParts.SetText("text_" + ROW_BUTTON_PREFIX + (i + 1), list[i]);
		}
	}

	private void onRowTap(Vector2 pos, LWF.Button button)
	{
		int index = rowIndex(button);
		gameObject.SetActive(false);
		if (index < 0) {
			return;
		}
		Singleton<LWFManager>.instance.SetPushedButton();
		selectedIndex = index;
		if (callback != null) {
			callback(selectedIndex, list[selectedIndex]);
		}
	}

	/// <summary>
	/// list3BT gives 2; a tap beside the rows or on another button gives -1.
	/// </summary>
	private int rowIndex(LWF.Button button)
	{
		if (button == null || !button.name.StartsWith(ROW_BUTTON_PREFIX) || !button.name.EndsWith(ROW_BUTTON_SUFFIX)) {
			return -1;
		}
		string number = button.name.Substring(ROW_BUTTON_PREFIX.Length, button.name.Length - ROW_BUTTON_PREFIX.Length - ROW_BUTTON_SUFFIX.Length);
		int row;
		if (!int.TryParse(number, out row) || row < 1 || row > list.Count) {
			return -1;
		}
		return row - 1;
	}
}
