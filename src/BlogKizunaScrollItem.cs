/*
 * Fills one scroll row showing a bond between two characters, reading everything from the
 * KizunaData passed to setItem. Awake caches the LWF component and the blog text table, so setItem
 * must run after it.
 */
using System.Collections;
using UnityEngine;
using LWF;
using JSON;

public class BlogKizunaScrollItem : MonoBehaviour
{
	LWFParts lwfParts;
	JsonParse m_uiTexts;

	void Awake()
	{
		if (lwfParts == null)
		{
			lwfParts = gameObject.GetComponent<LWFParts>();
		}

		m_uiTexts = MasterData.GetAll ("ui.ui_blog");
	}

	public void setItem(KizunaData item)
	{
		lwfParts.lwfSearchMovieInstance ("nameMC").GotoAndStop ("forStudentList");
		string label_kizuna = m_uiTexts ["LABEL_KIZUNA"].Trans (new Hashtable(){ {"name", item.Charactor.Name}});
		lwfParts.SetText ("text_name1", colorTagString(label_kizuna));
		lwfParts.lwfSearchMovieInstance ("upPtMC").SetVisible (false);
		lwfParts.SetBar("gaugeMC"  , item.expProgress , 100);
		Movie kizunaLevelMovie = lwfParts.lwfSearchMovieInstance("kizunaLvMC");
		// The level picks a frame label, so level 3 stops on "lv3".
		kizunaLevelMovie.GotoAndStop("lv" + item.level);
		lwfParts.SetTexture("_chibiImgL" , item.BaseCharactor.GetChibiCharaImagePath() , null);
		lwfParts.SetTexture("_chibiImgR" , item.Charactor.GetChibiCharaImagePath() , null);
	}

	/// <summary>
	/// Wraps text in a rich-text colour tag, so "Hi" becomes
	/// "&lt;color=#666666&gt;Hi&lt;/color&gt;".
	/// </summary>
	private string colorTagString(string str ,string colorStr= "#666666")
	{
		return "<color=" + colorStr +">" + str + "</color>";
	}
}
