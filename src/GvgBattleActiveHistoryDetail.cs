/*
 * Builds one entry of a vertically scrolling history list from a JSON record. SetItem first
 * removes the LWF parts left by an earlier call, then parses the record through
 * GvgBattleActiveHistoryData using BattleData. It creates one header part followed by one text
 * part per history line, stacking them downward from _top and adding up their heights. The header
 * frame and the colour of its combo digits depend on whether the history belongs to a member of
 * the player's own guild. Finally a background mesh is sized to the summed height and _height is
 * set from it, so BattleData must be assigned before SetItem runs.
 */
using UnityEngine;

/// <summary>スクロールビューに配置するアクティブ履歴</summary>
public class GvgBattleActiveHistoryDetail : VHeightScrollItem
{
    //空データを表す画像パス
    private const string _transImagePath = "Images/1x1transparent";

    //コンボ数数字Helperディレクトリ
    private const string _baseImageDirectory = "LWF/gvgBattle/images/";

    //青数字ファイル名
    private const string _blueImageFileName = "_{0}_blue";

    //ピンク数字ファイル名
    private const string _pinkImageFileName = "_{0}_pink";

    //LWF_ベースオブジェクト
    public GameObject _headerLwfObject = null;

    //LWF_テキストオブジェクト
    public GameObject _textLwfObject = null;

    //バトルデータ
    public GvgBattleData BattleData { private get; set; }

    /// <summary>プレイヤー情報をセット</summary>
    /// <param name="jsonData">プレイヤー情報</param>
    public override void SetItem(JSON.JsonParse jsonData)
    {
        GetText text = new GetText("ui_gvg_history");

        //Zオフセット
        Vector3 pos = gameObject.transform.localPosition;
        // Raises the item's own z by 50 on every call; children are then placed at local z -50.
        // The value is added to the current z rather than set to a fixed value.
        pos.z += 50.0f;
        gameObject.transform.localPosition = pos;

        float nowHeight = 0.0f;
        float totalHeight = 0.0f;
        //子要素を削除する
        LWFParts[] pars = gameObject.GetComponentsInChildren<LWFParts>(true);
        foreach (LWFParts par in pars)
        {
            // Removes the parts made by a previous SetItem call, so a reused item does not keep
            // stale rows. Unity's Destroy only takes effect at the end of the frame.
            Destroy(par.gameObject);
        }

        // nowHeight is the running y cursor and grows more negative downward. totalHeight counts
        // only rows and margins; _top and _bottom are added at the end.
        nowHeight -= _top;

        //プレイヤー情報を取得
        GvgBattleActiveHistoryData gbahd = new GvgBattleActiveHistoryData(this.BattleData);
        gbahd.SetHistoryData(jsonData, true);

        //履歴TEXT数
        int HistoryTextCount = gbahd.HistoryTextList.Count;

        //Player LWF-----
        GameObject lwfObj = (GameObject)GameObject.Instantiate(_headerLwfObject);
        // The clone is parented first, so that its layer can be copied from this item and its
        // local position set relative to it.
        lwfObj.transform.parent = gameObject.transform;
        //descripション用のレイヤー設定
        setParentLayerObject(lwfObj, gameObject);

        LWFParts partsScr = lwfObj.GetComponent<LWFParts>();
        if (partsScr != null)
        {
            // This one flag chooses both the header frame and whether the combo digits are blue or
            // pink.
            bool isGuildMemberHistory = gbahd.IsMyGuidMemberHistory;

            //メンバーの履歴は黄色、対戦相手の履歴はピンク
            if (isGuildMemberHistory)
            {
                partsScr.lwfSearchMovieInstance("listHeaderMC").GotoAndStop("player");
            }
            else
            {
                partsScr.lwfSearchMovieInstance("listHeaderMC").GotoAndStop("enemy");
            }
            // Applies the frame change before the header's texture and texts are filled.
            partsScr.ForceExec();
            partsScr.removeListener();
            partsScr.isNotAutoSetListener = true;

            partsScr.SetTexture("0_itemImg", gbahd.LeaderThumbnailImagePath , null);

            string playerName = gbahd.PlayerName;
            //type 1 = 特殊、2 = 攻撃
            if (gbahd.ActionType == 1 || gbahd.ActionType == 2)
            {
                // For action types 1 and 2 the name gets a bracketed front or back label, giving
                // for example "[<front label>]Name".
                string col = text["POSITION_FRONT"].ToString();
                if (!gbahd.IsFront)
                {
                    col = text["POSITION_BACK"].ToString();
                }

                playerName = "[" + col + "]" + gbahd.PlayerName;
            }

            partsScr.SetText("text_time", gbahd.CreateTime);
            partsScr.SetTextFit("text_name", playerName);

            //履歴上部に発生しているコンボ数を表示する
            SetCombo(gbahd.ComboCount, partsScr, isGuildMemberHistory);

            // Parts are centred on their position, so each sits half its height below the cursor.
            // For example, with _top 10, a header height of 80 and a margin of 4, the header y is
            // -10 - 40 = -50 and the cursor moves to -94.
            lwfObj.transform.localPosition = new Vector3(0, nowHeight - partsScr.getHeight() * 0.5f, -50.0f);

            nowHeight -= partsScr.getHeight() + _marginHeight;
            totalHeight += partsScr.getHeight() + _marginHeight;
        }
        //Player LWF-----

        //text LWF-----
        for (int i = 0; i < HistoryTextCount; i++)
        {
            // One text part is created for each history string, in list order, below the header.
            GameObject lwfTextObj = (GameObject)GameObject.Instantiate(_textLwfObject);
            lwfTextObj.transform.parent = gameObject.transform;
            //descripション用のレイヤー設定
            setParentLayerObject(lwfTextObj, gameObject);

            //デバッグ用
            lwfTextObj.name = string.Format("textLWFPars{0}",i);

            LWFParts textPartsScr = lwfTextObj.GetComponent<LWFParts>();
            if (textPartsScr != null)
            {
                textPartsScr.removeListener();
                textPartsScr.isNotAutoSetListener = true;
                string text_name = gbahd.HistoryTextList[i];

                // Continuing the example, a 30-high text row goes at y = -94 - 15 = -109 and the
                // cursor moves to -128.
                lwfTextObj.transform.localPosition = new Vector3(0, nowHeight - textPartsScr.getHeight() * 0.5f, -50.0f);
                textPartsScr.SetTextFit("text_ap", text_name);

                nowHeight -= textPartsScr.getHeight() + _marginHeight;
                totalHeight += textPartsScr.getHeight() + _marginHeight;
            }
        }
        //text LWF-----

        createFreeSizeMesh(gameObject, _width, totalHeight,
            _left, _right, _top, _bottom,
            _baseTex.width, _baseTex.height, _baseTex);

        // totalHeight includes the margin after the last row, so the item ends one margin below
        // its final part.
        _height = _top + _bottom + totalHeight;
    }

    /// <summary>コンボ数表示</summary>
    /// <param name="combo">コンボ数</param>
    /// <param name="lwfParts">LWFParts</param>
    private void SetCombo(int combo, LWFParts lwfParts, bool isPlayer)
    {
        //3桁まで
        if (combo > 999)
        {
            // Clamped so that three digit slots are always enough.
            combo = 999;
        }

        // Digits are split by place value. For example, combo 47 gives first 0, second 4 and third
        // 7; slot _0 shows the transparent image because 47 < 100, and slots _1 and _2 show 4 and
        // 7.
        int first = (combo / 100) % 10;
        int second = (combo / 10) % 10;
        int third = (combo / 1) % 10;

        //青数字
        if(isPlayer)
        {
            LWF.Movie comboMovieObj = lwfParts.lwfSearchMovieInstance("comboNum_playerMC");
            if (combo > 0)
            {
                comboMovieObj.SetVisible(true);
                lwfParts.SetTexture("_0_blue", combo >= 100 ? GetBlueNumberImagePath(first) : _transImagePath);
                lwfParts.SetTexture("_1_blue", combo >= 10 ? GetBlueNumberImagePath(second) : _transImagePath);
                lwfParts.SetTexture("_2_blue", GetBlueNumberImagePath(third));
            }
            else
            {
                // A combo of zero or less hides the whole counter.
                comboMovieObj.SetVisible(false);                
            }
        }
        //ピンク数字
        else
        {
            LWF.Movie comboMovieObj = lwfParts.lwfSearchMovieInstance("comboNum_enemyMC");
            if (combo > 0)
            {
                comboMovieObj.SetVisible(true);
                lwfParts.SetTexture("_0_pink", combo >= 100 ? GetPinkNumberImagePath(first) : _transImagePath);
                lwfParts.SetTexture("_1_pink", combo >= 10 ? GetPinkNumberImagePath(second) : _transImagePath);
                lwfParts.SetTexture("_2_pink", GetPinkNumberImagePath(third));
            }
            else
            {
                comboMovieObj.SetVisible(false);   
            }
        }
    }

    /// <summary>青数字パスを取得</summary>
    /// <param name="val">数値</param>
    /// <returns>青数字画像pass</returns>
    private string GetBlueNumberImagePath(int val)
    {
        // For example, val 7 yields "LWF/gvgBattle/images/_7_blue".
        return _baseImageDirectory + string.Format(_blueImageFileName,val);
    }

    /// <summary>ピンク数字パスを取得</summary>
    /// <param name="val">数値</param>
    /// <returns>ピンク数字画像pass</returns>
    private string GetPinkNumberImagePath(int val)
    {
        return _baseImageDirectory + string.Format(_pinkImageFileName, val);
    }

    /// <summary>
    /// 子供のlayer属性をセットする
    /// </summary>
    /// <param name="go"></param>
    /// <param name="parent"></param>
    private void setParentLayerObject(GameObject go , GameObject parent)
    {        
        // Copies the parent's layer to the object and to all of its descendants, recursing depth
        // first.
        go.layer = parent.layer;

        if (go.transform.childCount > 0)
        {
            for (int i=0; i< go.transform.childCount; i++)
            {
                Transform childTransform = go.transform.GetChild(i);
                setParentLayerObject(childTransform.gameObject, parent);
            }
        }
    }
}
