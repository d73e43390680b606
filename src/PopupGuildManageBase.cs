/*
 * Fills the guild management popup. SetPendingList puts pending entries into greementScroll.
 * SetMemberList filters members by role for one of four display types, binds each kept entry to
 * that type's row component, then sets the title. Type 1 keeps plain members. Types 2 and 3 keep
 * sub-masters. Type 4 keeps everyone except the master.
 */
using System.Collections.Generic;
using JSON;
using UnityEngine;

public class PopupGuildManageBase : MonoBehaviour
{
	public JsonParse pendingList;

	public List<JsonParse> memberList;

	private LWFParts lwfParts;

	private GetText textDict;

	/// <summary>
	/// The text dictionary is created only when lwfParts still needs looking up.
	/// </summary>
	public void Awake()
	{
		if (lwfParts == null)
		{
			lwfParts = base.gameObject.GetComponent<LWFParts>();
			this.textDict = new GetText("ui_guild");
		}
	}

	/// <summary>
	/// Each element of data becomes a row. Rows without a GuildManageGreementList component are
	/// left unfilled.
	/// </summary>
	public void SetPendingList(JsonParse data)
	{
		lwfParts.SetText("text_manageTitle", this.textDict["LABEL_GREEMENT"].ToString());

		pendingList = data;

		ScrollParts.setScroll<JsonParse>("greementScroll", data.ToList(), (JsonParse item, UIParts parts) => {
			
			GuildManageGreementList guildManageGreementList = parts.gameObject.GetComponent<GuildManageGreementList>();
			if (guildManageGreementList == null)
			{
				return;
			}
			guildManageGreementList.setItem(item);
		});
	}

	public void SetMemberList(List<JsonParse> displayMemberList, int displyType)
	{
		string title = string.Empty;
		// Type 1 keeps only roles for which isMember is true.
		if (displyType == 1)
		{
			title = this.textDict["LABEL_VICEMASTER_APPOINT"].ToString();
			var displayMember = new List<JsonParse>();
			foreach (JsonParse data in displayMemberList)
			{
				GuildRole guildRole = new GuildRole(data["role"].ToInt());
				if (guildRole.isMember())
				{
					displayMember.Add(data);
				}
			}
			ScrollParts.setScroll<JsonParse>("viceAppointScroll", displayMember, (JsonParse item, UIParts parts) => {
				
				GuildManageViceAppointList guildManageViceAppointList = parts.gameObject.GetComponent<GuildManageViceAppointList>();
				if (guildManageViceAppointList == null)
				{
					return;
				}
				guildManageViceAppointList.setItem(item);
				
			});
		}
		else if (displyType == 2)
		{
			// Types 2 and 3 use the same sub-master filter and differ only in scroll name and row
			// component.
			title = this.textDict["LABEL_NEW_MASTER"].ToString();

			var displayMember = new List<JsonParse>();
			foreach (JsonParse data in displayMemberList)
			{
				GuildRole guildRole = new GuildRole(data["role"].ToInt());
				if (guildRole.isSubMaster())
				{
					displayMember.Add(data);
				}
			}
			ScrollParts.setScroll<JsonParse>("newMasterScroll", displayMember, (JsonParse item, UIParts parts) => {
				
				GuildManageNewMasterList guildManageNewMasterList = parts.gameObject.GetComponent<GuildManageNewMasterList>();
				if (guildManageNewMasterList == null)
				{
					return;
				}
				guildManageNewMasterList.setItem(item);
			});
		}
		else if (displyType == 3)
		{
			title = this.textDict["LABEL_VICEMASTER_REMOVE"].ToString();

			var displayMember = new List<JsonParse>();
			foreach (JsonParse data in displayMemberList)
			{
				GuildRole guildRole = new GuildRole(data["role"].ToInt());
				if (guildRole.isSubMaster())
				{
					displayMember.Add(data);
				}
			}
			ScrollParts.setScroll<JsonParse>("viceRemovalScroll", displayMember, (JsonParse item, UIParts parts) => {
				
				GuildManageViceRemovalList guildManageViceRemovalList = parts.gameObject.GetComponent<GuildManageViceRemovalList>();
				if (guildManageViceRemovalList == null)
				{
					return;
				}
				guildManageViceRemovalList.setItem(item);
			});
		}
		else if (displyType == 4)
		{
			title = this.textDict["LABEL_FORCE_WITHDRAWAL"].ToString();

			var displayMember = new List<JsonParse>();
			foreach (JsonParse data in displayMemberList)
			{
				GuildRole guildRole = new GuildRole(data["role"].ToInt());
				// Type 4 excludes only the master, so sub-masters and members both appear.
				if (!guildRole.isMaster())
				{
					displayMember.Add(data);
				}
			}

			ScrollParts.setScroll<JsonParse>("forceWithdrawalScroll", displayMember, (JsonParse item, UIParts parts) => {
				
				GuildManageWithdrawalList guildManageWithdrawalList = parts.gameObject.GetComponent<GuildManageWithdrawalList>();
				if (guildManageWithdrawalList == null)
				{
					return;
				}
				guildManageWithdrawalList.setItem(item);

			});
		}

		// Any other type leaves the title empty and fills no scroll.
		lwfParts.SetText("text_manageTitle", title);

		// Stores the unfiltered input list, not the filtered rows.
		this.memberList = displayMemberList;
	}
}
