/*
 * Event variant of the film tab, inheriting its paging, buttons and draw flow. setData keeps only
 * gachas flagged is_event that have at least one commodity whose is_limit is false, ordered by
 * master display_order and then by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaTabEvent : GachaTabFilm {
	
	public GachaTabEvent() : base() {
	}
	
	public override void setData(JSON.JsonParse data) {
		m_gachaList = new List<JSON.JsonParse>();
        foreach (JSON.JsonParse gacha in data["active_gashapon_list"].ToList())
        {
			if(!gacha["is_event"].ToBoolean()) {
	            continue;
            }

			bool isLimit = false;
			foreach(JSON.JsonParse commodity in gacha["commodity_list"].ToList()) {
				isLimit = isLimit || !commodity["is_limit"].ToBoolean();
			}
			
			if(isLimit) {
				m_gachaList.Add(gacha);
			}
		}
		if(m_gachaList.Count == 0) {
			return;
		}

		m_gachaList.Sort(delegate(JSON.JsonParse x, JSON.JsonParse y) {
			int dox = GachaManager.GetGashapon(x["m_gashapon_id"].ToInt())["display_order"].ToInt();
			int doy = GachaManager.GetGashapon(y["m_gashapon_id"].ToInt())["display_order"].ToInt();
			int c = dox - doy;
			if(c == 0) {
				c = x["m_gashapon_id"].ToInt() - y["m_gashapon_id"].ToInt();
			}
			return c;
		});
	}
}
