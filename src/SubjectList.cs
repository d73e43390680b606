/*
 * Renders one subject row from a JSON record: name, description, reward, progress, category frame,
 * clear icon, selection mark and image all go into LWF parts, and then the LWF is run once so the
 * changes take effect together. The scene's scroll callback calls setItem for each row, and the
 * tap handler reads the stored subject back.
 */
using UnityEngine;
using LWF;
using JSON;

public class SubjectReward
{
	public int subjectId;
	public int entityType;
	public int entityId;
}

public class SubjectList : MonoBehaviour {
		    
	[HideInInspector]
	public JsonParse subject;
	public LWFParts lwfParts;
	
	GetText textDict;

	private enum CategoryType
	{
		OneTime = 1,
		Daily = 2,
		Weekly = 3,
	}

	void Awake()
	{
		if(lwfParts == null)
			lwfParts = gameObject.GetComponent<LWFParts>();
		textDict = new GetText("ui_subject");
	}

	public void setItem(JsonParse data)
	{
		// Keeping the record lets the tap handler read it later; textDict must already exist from
		// Awake.
		subject = data;
		
        lwfParts.SetText("text_questName",subject["subject"]["cond_text"].ToString());
        lwfParts.SetText("text_questComment",subject["subject"]["cond_text_long"].ToString());
		IEntityModel entity = MEntity.Get(data["subject"]["entity_type"].ToInt(), subject["subject"]["entity_id"].ToInt());
        lwfParts.SetText("text_questReward",entity.GetNameWithQuantity(subject["subject"]["quantity"].ToInt()));
		
		// A zero progress value writes nothing, so the progress label keeps whatever it held
		// before.
		if(subject["progress_value"].ToInt() != 0)
		{
        	lwfParts.SetText("text_questProgress",textDict["LABEL_PROGRESS"].ToString() + ":" + subject["progress_value"].ToString() + "/" + subject["subject"]["cond_value"].ToString());
		}
		
        LWF.Movie taskBoard = lwfParts.lwfSearchMovieInstance("taskImgMC");
        CategoryType categoryType = (CategoryType)subject["subject"]["category_type"].ToInt();
        // Values 1 to 3 pick frames 1 to 3; any other value leaves the board frame unchanged.
        switch(categoryType)
        {
            case CategoryType.OneTime: taskBoard.GotoAndStop(1); break;
            case CategoryType.Daily: taskBoard.GotoAndStop(2); break;
            case CategoryType.Weekly: taskBoard.GotoAndStop(3); break;
        }

        LWF.Movie clearIcon = lwfParts.lwfSearchMovieInstance("clearIcon");
		if(subject["completed"].ToBoolean())
		{
			clearIcon.GotoAndStop("show");	
		}
		else
		{
			clearIcon.GotoAndStop("hide");	
		}

        LWF.Movie selectingMarkMC=lwfParts.lwfSearchMovieInstance("selectingMarkMC");
        selectingMarkMC.SetVisible(subject["selected"].ToBoolean());
		
		// The image is named by cond_type, e.g. cond_type 3 loads Images/Task/Medium/3.
		lwfParts.SetTexture("0_taskImg", "Images/Task/Medium/" + subject["subject"]["cond_type"].ToString());
        lwfParts.lwfObject.lwf.ForceExec();
	}
}
