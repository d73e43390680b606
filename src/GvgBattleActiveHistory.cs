/*
 * Shows guild-battle action history as pages of rows in a popup. InitScreen sets the title and
 * empty-list text, clears the page label and hides the pager buttons. SetItem caches the first
 * server response, works out the page count from the reported total and shows it as page 1. The
 * prev/next handlers step the 1-based page number and slice the cache; next asks the server for
 * more entries when the page starts past the cached ones. That request uses the last shown entry's
 * id as a cursor.
 */
using UnityEngine;
using System.Collections.Generic;
using LWF;
using System;
using HTTP;
using JSON;

public class GvgBattleActiveHistory : MonoBehaviour, UIReceiver
{
    // ScrollParts取得
    public GameObject _scrollArea;
    // 基底ウィンドウParts取得
    public GameObject _baseWindows;
    // ページャーのウィンドウParts取得
    public GameObject _pager;

    /// <summary>
    /// Rows per page; the page count and every page slice are derived from this.
    /// </summary>
    public static int LIMIT_ITEM_COUNT = 20;

    // 戦闘中のデータか
    bool _isBattleGoing = false;
    // CheckHistoryIndex
    int _checkHistoryIndex = 0;
    // ページングボタンで使用するパラメータ変数。
    int _maxPage = 0;
    /// <summary>
    /// 1-based; 0 only until SetItem runs.
    /// </summary>
    int _currentPage = 0;
    // 取得した行動履歴
    List<JsonParse> _dispHistoryList = null;
    // Textクラス
    GetText _textDict = null;

    /// <summary>
    /// Handed to every row so it can render its entry.
    /// </summary>
    public GvgBattleData BattleData { private get; set; }
    /// <summary>
    /// Only used in the request URL for a finished battle.
    /// </summary>
    public string MatchingId { private get; set; }

    public void InitScreen()
    {
        _textDict = new GetText("ui_gvg_battle");

        // タイトル
        if (null != _baseWindows)
        {
            LWFParts lwfParts = _baseWindows.GetComponent<LWFParts>();
            lwfParts.SetText("text_popUpTitle", _textDict["ACTIVE_HISTORY_POPUP_TITLE"].ToString(null));
        }

        ScrollParts scrollParts = _scrollArea.GetComponent<ScrollParts>();

        if (null != scrollParts)
        {
            scrollParts.SetNoneDataText(_textDict["MESSAGE_ACTIVEHISTORY_NO_DATA"].ToString(null));
        }

        LWFParts lwfParts2 = _pager.GetComponent<LWFParts>();
        lwfParts2.SetText("text_ap", String.Empty);

        Movie preMovie = lwfParts2.lwfSearchMovieInstance("prevPageBtnMC");
        Movie nextMovie = lwfParts2.lwfSearchMovieInstance("nextPageBtnMC");

        preMovie.SetVisible(false);
        nextMovie.SetVisible(false);
    }

    public void SetItem(JsonParse jsonData)
    {
        // Replaces the cache, and the flag falls back to false when the key is absent.
        _dispHistoryList = new List<JsonParse>();
        _isBattleGoing = false;

        if (jsonData.Contains("is_battle_going"))
        {
            _isBattleGoing = jsonData["is_battle_going"].ToBoolean();
        }

        List<JsonParse> list = new List<JsonParse>();
        var sorceList = jsonData["history_list"].ToList();

        foreach (JsonParse data in sorceList)
        {
            list.Add(data);
            _dispHistoryList.Add(data);
        }

        // 改ページ関連
        {
            // 最大ページ取得
            int odd = jsonData["history_count"].ToInt() % LIMIT_ITEM_COUNT;
            // Ceiling division: history_count 45 gives 45/20 = 2 with remainder 5, so 3 pages; 40
            // gives exactly 2.
            _maxPage = jsonData["history_count"].ToInt() / LIMIT_ITEM_COUNT;
            if (odd != 0)
            {
                ++_maxPage;
            }

            // 現在ページ数設定
            _currentPage = 1;
        }

        // The whole first response becomes page 1, however many entries it holds.
        SetHistoryItem(_dispHistoryList);
    }

    // アクティブ履歴用のセット関数
    private void SetHistoryItem(List<JsonParse> list)
    {
        // Each row needs the detail component; a row without it is logged and left unfilled.
        ScrollParts.setScroll(_scrollArea, list, (item, parts) =>
        {
            GvgBattleActiveHistoryDetail script = parts.gameObject.GetComponent<GvgBattleActiveHistoryDetail>();

            if (null == script)
            {
                Debug.LogError("PvpPopupGrowUp SetItem is Error!!!");
                return;
            }

            script.BattleData = this.BattleData;
            script.SetItem(item);
        });

        if (list.Count > 0)
        {
            // Updated on every page shown, going back included, so the cursor follows the last
            // page viewed.
            _checkHistoryIndex = list[list.Count - 1]["id"].ToInt();
        }

        LWFParts lwfParts2 = _pager.GetComponent<LWFParts>();
        Movie preMovie = lwfParts2.lwfSearchMovieInstance("prevPageBtnMC");
        Movie nextMovie = lwfParts2.lwfSearchMovieInstance("nextPageBtnMC");

        // With one page or none, the label is cleared and both buttons are hidden.
        if (_maxPage >= 2)
        {
            lwfParts2.SetText("text_ap", _currentPage.ToString() + "/" + _maxPage.ToString());
            preMovie.SetVisible(true);
            nextMovie.SetVisible(true);
        }
        else
        {
            lwfParts2.SetText("text_ap", String.Empty);
            preMovie.SetVisible(false);
            nextMovie.SetVisible(false);
        }
    }

    private void e_prevPageBT(UIEvent ev)
    {
        // On the first page the press does nothing, not even the button sound.
        if (_currentPage <= 1)
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();

        _currentPage--;
        // Going back to page 2 gives indexNum 20, so cached entries 20 to 39 are read.
        int indexNum = (_currentPage - 1) * LIMIT_ITEM_COUNT;

        List<JsonParse> tempList = new List<JsonParse>();

        for (int i = indexNum; i < indexNum + LIMIT_ITEM_COUNT; ++i)
        {
            JsonParse tempData = _dispHistoryList[i];
            tempList.Add(tempData);
        }

        SetHistoryItem(tempList);
    }

    private void e_nextPageBT(UIEvent ev)
    {
        if (_currentPage >= _maxPage)
        {
            return;
        }

        Singleton<LWFManager>.instance.SetPushedButton();

        _currentPage++;
        int indexNum = (_currentPage - 1) * LIMIT_ITEM_COUNT;

        List<JsonParse> tempList = new List<JsonParse>();

        // The page starts past the cache: moving to page 3 with 40 cached gives indexNum 40, and
        // 41 > 40 triggers a fetch.
        if (indexNum + 1 > _dispHistoryList.Count)
        {
            // The ongoing-battle URL is the default; a finished battle switches to the
            // matching-based URL.
            string url = "/api/guildbattle/battle/history/" + _checkHistoryIndex + "/" + LIMIT_ITEM_COUNT + "/";
            if (!_isBattleGoing)
            {
                url = "/api/guildbattle/history/" + MatchingId + "/" + _checkHistoryIndex + "/" + LIMIT_ITEM_COUNT + "/";
            }

            RequestMessage msg = RequestManager.API.get(url);
            // The page number was already advanced, so the fetched entries are appended to the
            // cache and shown as that page.
            msg.Send(response =>
            {
                var sorceList = response.data["history_list"].ToList();

                foreach (JsonParse data in sorceList)
                {
                    tempList.Add(data);
                    _dispHistoryList.Add(data);
                }

                SetHistoryItem(tempList);
            }, null);
        }
        else
        {
            // Copies at most 20 entries and stops at the end of the cache, so a last page can be
            // shorter.
            for (int i = indexNum; i < indexNum + LIMIT_ITEM_COUNT; ++i)
            {
                if (i >= _dispHistoryList.Count)
                {
                    break;
                }

                JsonParse tempData = _dispHistoryList[i];
                tempList.Add(tempData);
            }

            SetHistoryItem(tempList);
        }
    }

    #region UIReceiver
    /// <summary>
    /// No delegate receiver is offered, and reset does nothing.
    /// </summary>
    public GameObject getDelegateUIReceiver() { return null; }

    public void UIReceiverReset() { }
    #endregion
}
