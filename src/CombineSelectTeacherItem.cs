/*
 * Fills one material cell from CombineBuildupMaterialData with its image, name, description,
 * quantity, price and two state frames, then stores the data and isSell. Awake caches LWFParts and
 * the unit dictionary, so setItem must run after it.
 */
using UnityEngine;

public class CombineSelectTeacherItem : MonoBehaviour {
    public CombineBuildupMaterialData combineBuildupMaterialData;
    private LWFParts lwfParts;
    public bool m_isSell;
    private GetText _unitDict;
    

	private void Awake() {
        if (lwfParts == null) {
            lwfParts = this.gameObject.GetComponent<LWFParts>();
        }
        _unitDict = new GetText("label_unit");
    }
    
	public void setItem(CombineBuildupMaterialData data, bool btnActive, bool isSell = false) {
        MBuildupMaterial BuildupMaterial = data.BuildupMaterial;
        
        // カード画像
        lwfParts.SetTexture("0_cardImg_middle", BuildupMaterial.GetImagePath(ImageSize.Medium));
        
        // テキスト
        lwfParts.SetTextFit("text_teacherName", BuildupMaterial.Name);
        lwfParts.SetText("text_comment_teacher", BuildupMaterial.Description);
        lwfParts.SetTextFit("text_teacherNum", data.quantity.ToString() + _unitDict["UNIT_HUMAN"].ToString());
        
        // 判別画像
        lwfParts.SetTextFit("text_teacherPrice", data.BuildupMaterial.Data["sale_price"].ToInt().ToString() +  _unitDict["UNIT_YEN"].ToString());
        LWF.Movie teacherInfoMC = lwfParts.lwfSearchMovieInstance("teacherInfoMC");
        if (teacherInfoMC != null) {
            // The info frame is "combine" unless isSell is set, in which case it is "sell".
            string reinorcementType = "combine";
            if (isSell) {
                reinorcementType = "sell";
            }
            teacherInfoMC.GotoAndStop(reinorcementType);
        }

		// 選択ボタンのアクティブ管理
		LWF.Movie selectNumBtnMC = lwfParts.lwfSearchMovieInstance("selectNumBtnMC");
		// The select button shows frame 1 when active and "deactivate" otherwise; if the movie is
		// not found, this step is skipped.
		if (selectNumBtnMC != null) {
			if (btnActive) {
				selectNumBtnMC.GotoAndStop(1);
			} else {
				selectNumBtnMC.GotoAndStop("deactivate");
			}
		}
        
        // Runs the movie so the frame changes above take effect, then stores the state.
        lwfParts.ForceExec();
        m_isSell = isSell;
        combineBuildupMaterialData = data;
    }
}
