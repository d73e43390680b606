/*
 * Label for one row of a help list. Each setter reads a HelpData table by key, remembers the keys
 * it used, and writes one string into the "text_upper" slot. Awake takes lwfParts from the same
 * GameObject when none is assigned, so the setters depend on Awake having run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpRow : MonoBehaviour {
	public LWFParts lwfParts = null;

	public string targetCategoryKey = System.String.Empty;
	public string targetSubCategoryKey = System.String.Empty;
	public string targetKey = System.String.Empty;

	public List<GameObject> children = new List<GameObject>();

	// Use this for initialization
	void Awake () {
		if( lwfParts == null ){
			lwfParts = this.gameObject.GetComponent<LWFParts>();
		}
	}

	public void setItemHelpCategory( string key ){
		targetCategoryKey = key;
		this.lwfParts.SetText( "text_upper", HelpData.m_categoryNameDict[key] );
	}

	public void setItemHelp( string key ){
		MHelp help = HelpData.m_helpMasterData[key];

		targetKey = key;
		// The sub-category id is stored as text so other code can match this row against a
		// sub-category.
		targetSubCategoryKey = help.Data["sub_category_id"].ToString();
		string txt = System.String.Empty;
		// An empty sub-category name falls back to the entry's title.
		if( help.Data ["sub_category_name"].ToString ().Length > 0 ){
			txt = help.Data ["sub_category_name"].ToString();
		}else{
			txt = help.Data ["title"].ToString();
		}
		this.lwfParts.SetText( "text_upper", txt );
	}

	/// <summary>
	/// Shows only the title and leaves targetSubCategoryKey as it was.
	/// </summary>
	public void setItemHelp2( string key ){
		MHelp help = HelpData.m_helpMasterData[key];
		
		targetKey = key;
		string txt = help.Data ["title"].ToString();

		this.lwfParts.SetText( "text_upper", txt );
	}
}
