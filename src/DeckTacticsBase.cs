/*
 * Runs a tactics selection popup against the shared DeckCardListManager. SetItem copies the given
 * list, takes a snapshot of the manager's parameters for the cost label, and builds one scroll row
 * per entry. When a row is chosen, SetSelectScrollItem passes its tactic to the manager. If the
 * manager accepts, every row is renumbered from the manager's tactics list; if it refuses, a
 * cost-over error may be shown. Awake must run before SetItem because it creates the lists and the
 * text dictionary those calls use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LWF;
using System;

/// <summary>
/// 戦術ポップアップ
/// </summary>
public class DeckTacticsBase : MonoBehaviour
{
    public GameObject _scrollObject;
    public LWFParts _lwfParts;
    /// <summary>
    /// Copy of the manager's Param, refreshed after each accepted change; SetText reads the cost
    /// values from here and UpdateParam exposes it.
    /// </summary>
    private DeckSceneParam _param;
    private List<DeckTacticsData> _deckTacticsData;
    private List<TacticsScrollItem> _tacticsScrollItemList;

    private GetText _textDict;

    public DeckSceneParam UpdateParam
    {
        get{ return this._param; }
    }

    private void Awake()
    {
        if (this._lwfParts == null)
        {
            this._lwfParts = this.gameObject.GetComponent<LWFParts>();
        }

        this._textDict = new GetText("ui_deck");
        this._deckTacticsData = new List<DeckTacticsData>();
        this._tacticsScrollItemList = new List<TacticsScrollItem>();
    }

    void OnDisable()
    {
        // Rebuilding from an empty list empties _tacticsScrollItemList, so no row from the last
        // opening is kept.
        SetScrollItem(new List<DeckTacticsData>());
    }

    /// <summary>
    /// 戦術一覧をセット
    /// </summary>
    /// <param name="tacticsList"></param>
    public void SetItem(List<DeckTacticsData> tacticsList)
    {
        // Only the references are copied into the own list, so the caller's list object is not
        // held.
        this._deckTacticsData.Clear();

        foreach (DeckTacticsData data in tacticsList)
        {
            this._deckTacticsData.Add(data);
        }

        // Must come before SetText, which reads _param; on the first call _param is still null.
        this._param = DeckSceneParam.Clone( DeckCardListManager.GetInstance().Param );

        SetText();
        SetScrollItem(this._deckTacticsData);
    }

    /// <summary>
    /// 戦術が選択された時のコールバック
    /// </summary>
    /// <param name="tacticsItem"></param>
    public void SetSelectScrollItem(TacticsScrollItem tacticsItem)
    {
        if (DeckCardListManager.GetInstance().SetPlayerTactics(tacticsItem.myData.PlayerTactics) == true)
        {
            int selectCount = DeckCardListManager.GetInstance().TacticsList.Count;

            this._param = DeckSceneParam.Clone( DeckCardListManager.GetInstance().Param );
            SetText();

            foreach (TacticsScrollItem item in this._tacticsScrollItemList)
            {
                // IndexOf gives -1 when the tactic is not in the manager's list, so +1 yields 0
                // for unselected and a 1-based order otherwise, e.g. third in the list gives 3.
                int tmpIndex = DeckCardListManager.GetInstance().TacticsList.IndexOf(item.myData.PlayerTactics)+1;

                // Only rows whose number changed are redrawn.
                if (item.myData.SelectIndex != tmpIndex)
                {
                    if (tmpIndex > 0)
                    {
                        item.myData.SelectIndex = tmpIndex;
                    }
                    else
                    {
                        item.myData.SelectIndex = 0;
                    }

                    item.UpdateStatus();
                }
            }
        }
        else
        {
            // Other refusals show nothing; the error text gets the overflow amount from
            // GetOverCost as its "cost" value.
            if (DeckCardListManager.GetInstance().IsConstOverError)
            {
                Singleton<PopupManager>.instance.showErrorPopup(
                    this._textDict["ERROR_COSTOVER"].Trans(new Hashtable(){{"cost", DeckCardListManager.GetInstance().GetOverCost()}}));
            }
        }
    }

    public void DeselectPlayerTactics()
    {
        // Each selected entry is passed to SetPlayerTactics again and its number is reset to 0;
        // the manager's return value is not checked here.
        foreach (DeckTacticsData item in this._deckTacticsData)
        {
            if (item.SelectIndex > 0)
            {
                DeckCardListManager.GetInstance().SetPlayerTactics(item.PlayerTactics);
                item.SelectIndex = 0;
            }
        }

        foreach (TacticsScrollItem item in this._tacticsScrollItemList)
        {
            item.UpdateStatus();
        }

        this._param = DeckSceneParam.Clone(DeckCardListManager.GetInstance().Param);
        SetText();
    }

    /// <summary>
    /// スクロールするアイテムの追加
    /// </summary>
    /// <param name="tacticsList"></param>
    private void SetScrollItem(List<DeckTacticsData> tacticsList)
    {
        // Cleared first because the callback below adds one script per built row; rows without a
        // TacticsScrollItem are skipped and not listed.
        this._tacticsScrollItemList.Clear();

        ScrollParts.setScroll<DeckTacticsData>(
            this._scrollObject,
            tacticsList,
            delegate(DeckTacticsData item, UIParts parts)
            {
                TacticsScrollItem script = parts.gameObject.GetComponent<TacticsScrollItem>();

                if (script == null)
                {
                    return;
                }

                script.SetItem(item);
                this._tacticsScrollItemList.Add(script);
            }
        );
    }

    private void SetText()
    {
        this._lwfParts.SetText("text_tacticsCostTxt", this._textDict["LABEL_TOTAL_COST"].ToString());
        // Shows current over total cost, e.g. 12 used of 20 gives "12/20".
        this._lwfParts.SetText("text_tacticsCost", string.Format("{0}/{1}", this._param.CurrentCost, this._param.TotalCost));
    }
}
