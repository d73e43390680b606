/*
 * Builds an expandable help list from the help master data and opens detail popups. initHelpDict
 * sorts entries by category then priority, optionally keeps only listed categories, and fills the
 * shared HelpData dictionaries plus two lookups: category to top-level row keys and sub-category
 * id to entry keys. showHelpList shows one row per category; tapping a category inserts its rows
 * just below it or removes them along with any nested rows, and tapping a sub-category header does
 * the same one level deeper. Tapping a content row gathers every entry of its category into
 * currentSubList and opens a detail popup whose left and right buttons step through that list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static help data that every initHelpDict call replaces: entries by master key and category names
/// by category id.
/// </summary>
public static class HelpData
{
    public static Dictionary<string, string> m_categoryNameDict;
    public static Dictionary<string, MHelp> m_helpMasterData = null;
}

public class HelpMain : MonoBehaviour, UIReceiver
{
    /// <summary>
    /// Keys of the entries in the category of the last tapped content row, in dictionary
    /// enumeration order; the popup pages through this list.
    /// </summary>
    private List<string> currentSubList = new List<string>();
    /// <summary>
    /// Prefab for rows inserted under a category; subRowPrefab2 is for rows inserted under a
    /// sub-category header.
    /// </summary>
    public GameObject subRowPrefab;
    public GameObject subRowPrefab2;
    public GameObject scrollHelp;

    /// <summary>
    /// Position in currentSubList of the popup being shown, the base for the previous and next
    /// handlers.
    /// </summary>
    private int currentSubListIndex;

    void Awake()
    {
    }

    Dictionary<string, List<string>> m_categoryDict;
    Dictionary<string, List<string>> m_subCategoryDict;

    ScrollParts scrollParts;
    PopupParts popup;

    public void showHelpList(List<string> categoryList = null)
    {
        initHelpDict(categoryList);

        // One row per category key; each row is told its category so later taps can read
        // targetCategoryKey.
        scrollParts = ScrollParts.setScroll(scrollHelp, new List<string>(m_categoryDict.Keys), (string item, UIParts uiParts)=> {
            HelpRow hr = uiParts.GetComponent<HelpRow>();
            if (hr == null) return;

            hr.setItemHelpCategory(item);
        });
    }

    private void leftHandler()
    {
        showPopup(currentSubListIndex - 1);
    }

    private void rightHandler()
    {
        showPopup(currentSubListIndex + 1);
    }

    //下部の ⇩ BT
    private void e_lowerLineBT(UIEvent ev)
    {
        HelpRow hr = ev.parts.gameObject.GetComponent<HelpRow>();
        if (hr == null)
        {
            Debug.LogError("bug");
            return;
        }
        Singleton<LWFManager>.instance.SetPushedButton();

        // 「サブカテゴリ」のタップ 
        //
        // テーブルの行にサブカテゴリーであれば2階層用の行を挿入/削除する
        //
        MHelp data = HelpData.m_helpMasterData[hr.targetKey];
        // A sub_category_id above 0 marks a sub-category header, which expands or collapses
        // instead of opening a popup.
        if (data.Data["sub_category_id"].ToInt() > 0)
        {
            // 一階層目から展開
            string targetSubCategoryKey = data.Data["sub_category_id"].ToString();
            List<string> subKeyList = m_subCategoryDict[targetSubCategoryKey];

            // i ends as the index just after the matching row, so inserts land directly below it;
            // for example a match at the third row gives i = 3, and with no match i equals the row
            // count and rows are appended.
            int i = 0;
            // スクロールバー要素番号から対象カテゴリの番号を求める
            foreach(GameObject obj in scrollParts.children)
            {
                HelpRow row0 = obj.GetComponent<HelpRow>();
                i += 1;

                if (row0.targetSubCategoryKey == targetSubCategoryKey)
                {
                    break;
                }
            }

            // An empty children list means collapsed, so the tap expands; otherwise the inserted
            // rows are removed and destroyed.
            if (hr.children.Count == 0)
            {
                // スクロールバー要素および辞書に追加する
                int pos = i;
                foreach (string subHelpKey in subKeyList)
                {
                    GameObject helpRow = Instantiate(subRowPrefab2, Vector3.zero, Quaternion.identity) as GameObject;

                    scrollParts.insertChild(pos, helpRow);
                    pos += 1;

                    HelpRow row2 = helpRow.GetComponent<HelpRow>();
                    row2.setItemHelp2(subHelpKey);
                    hr.children.Add(helpRow);
                }
            }
            else
            {
                foreach (GameObject helpRow in hr.children)
                {
                    scrollParts.removeChild(helpRow);
                    Destroy(helpRow);
                }
                hr.children.Clear();
            }
        }
        else
        {
            // 「ヘルプ内容」のタップ

            currentSubList.Clear();
            // Every entry sharing the tapped row's category is collected, so paging can cross
            // sub-category boundaries.
            string helpCategoryId = HelpData.m_helpMasterData[hr.targetKey].Data["category_id"].ToString();
            foreach (KeyValuePair<string, MHelp> kvp in HelpData.m_helpMasterData)
            {
                if (kvp.Value.Data["category_id"].ToString() == helpCategoryId)
                {
                    currentSubList.Add(kvp.Key);
                }
            }
            // If the tapped key is missing from the list, IndexOf returns -1, which showPopup
            // clamps to 0.
            showPopup(currentSubList.IndexOf(hr.targetKey));
      	}

        // Rebuilt after every insert or removal so the scroll bar matches the new row count.
        scrollParts.createScrollBar();
    }

    private void e_lowerLine2BT(UIEvent ev)
    {
        // Third-level rows only ever open the detail popup, using the same category collection as
        // content rows above.
        HelpRow hr = ev.parts.gameObject.GetComponent<HelpRow>();
        if (hr == null)
        {
            Debug.LogError("bug");
            return;
        }
        Singleton<LWFManager>.instance.SetPushedButton();

        currentSubList.Clear();
        string helpCategoryId = HelpData.m_helpMasterData[hr.targetKey].Data["category_id"].ToString();
        foreach (KeyValuePair<string, MHelp> kvp in HelpData.m_helpMasterData) {
            if (kvp.Value.Data["category_id"].ToString() == helpCategoryId)
            {
                currentSubList.Add(kvp.Key);
            }
        }
        showPopup(currentSubList.IndexOf(hr.targetKey));
    }


    // 「カテゴリ」タップ
    //
    // テーブルの行にサブカテゴリーであれば2階層用の行を挿入/削除する
    private void e_upperLineBT(UIEvent ev)
    {
        HelpRow hr = ev.parts.gameObject.GetComponent<HelpRow>();
        if (hr == null)
        {
            Debug.LogError("bug");
            return;
        }
        Singleton<LWFManager>.instance.SetPushedButton();

        string targetCategoryKey = hr.targetCategoryKey;
        // Looked up before the external page check, so the category key must exist in
        // m_categoryDict.
        List<string> keyList = m_categoryDict[targetCategoryKey];

        int i = 0;

        // Category keys of two or more characters beginning with 9 open an external support page
        // in the browser instead of expanding.
        if(targetCategoryKey.Length >= 2 && targetCategoryKey.StartsWith("9")) {
            Application.OpenURL("https://support.example/f.php?c=10&s=5d4d");
            return;
        }

        // スクロールバー要素番号から対象カテゴリの番号を求める
        foreach(GameObject obj in scrollParts.children)
        {
            HelpRow row0 = obj.GetComponent<HelpRow>();
            i += 1;

            if (row0.targetCategoryKey == targetCategoryKey)
            {
                break;
            }
        }

        // Collapsing a category also removes and destroys rows expanded under its sub-category
        // headers, so no third-level rows are left behind.
        if (hr.children.Count == 0)
        {
            // スクロールバー要素および辞書に追加する
            int pos = i;
            foreach (string helpKey in keyList)
            {
                GameObject helpRow = Instantiate(subRowPrefab, Vector3.zero, Quaternion.identity) as GameObject;

                scrollParts.insertChild(pos, helpRow);
                pos += 1;

                HelpRow row = helpRow.GetComponent<HelpRow>();
                row.setItemHelp(helpKey);
                hr.children.Add(helpRow);
            }
        }
        else
        {
            foreach (GameObject helpRow in hr.children)
            {
                HelpRow row = helpRow.GetComponent<HelpRow>();
                if(row != null)
                {
                    foreach (GameObject helpRow2 in row.children)
                    {
                        scrollParts.removeChild(helpRow2);
                        Destroy(helpRow2);
                    }
                }

                scrollParts.removeChild(helpRow);
                Destroy(helpRow);
            }
            hr.children.Clear();
        }

        scrollParts.createScrollBar();
    }

    private void initHelpDict(List<string> categoryList = null)
    {
        HelpData.m_helpMasterData = new Dictionary<string, MHelp>();
        // Entries come from the help.help master table as key and JSON pairs.
        KeyValuePair<string, JSON.JsonParse>[] helps = MasterData.GetAll("help.help").Items;

        Comparison<KeyValuePair<string, JSON.JsonParse>> comparison = delegate (KeyValuePair<string, JSON.JsonParse> a, KeyValuePair<string, JSON.JsonParse> b) {
            int serif = 0;
            // Sorts by category_id, then priority; for example category 2 priority 5 against
            // category 2 priority 3 gives 2, placing the first after the second. List.Sort is not
            // stable, so entries equal in both keep no guaranteed order.
            serif = a.Value["category_id"].ToInt() - b.Value["category_id"].ToInt();
            if (serif == 0) {
                serif = a.Value["priority"].ToInt() - b.Value["priority"].ToInt();
            }
            return serif;
        };

        List<KeyValuePair<string, JSON.JsonParse>> helps2 = new List<KeyValuePair<string, JSON.JsonParse>>(helps);
        helps2.Sort(comparison);

        foreach (var kvp in helps2)
        {
            Debug.Log("###### category_id:" + kvp.Value["category_id"].ToString());
            // With a filter list, only entries whose category_id text is in the list are kept;
            // null keeps all.
            if(categoryList != null && !categoryList.Contains(kvp.Value["category_id"].ToString())) {
                Debug.Log("########### category_id:" + categoryList[0]);
                continue;
            }
            MHelp mhelp = new MHelp(kvp.Value);
            HelpData.m_helpMasterData.Add(kvp.Key, mhelp);
        }

        m_categoryDict = new Dictionary<string, List<string>>();
        HelpData.m_categoryNameDict = new Dictionary<string, string>();
        foreach(var kvp in HelpData.m_helpMasterData)
        {
            string categoryId = kvp.Value.Data["category_id"].ToString();
            if (!m_categoryDict.ContainsKey(categoryId))
            {
                m_categoryDict[categoryId] = new List<string>();
            }

            // For a sub-category only the first entry met with each sub_category_id is added to
            // the category, and that entry serves as the header row.
            if (kvp.Value.Data["sub_category_id"].ToInt() > 0)
            {
                bool exist = false;
                foreach(string ckey in m_categoryDict[categoryId])
                {
                    if (HelpData.m_helpMasterData[ckey].Data["sub_category_id"].ToInt() == kvp.Value.Data["sub_category_id"].ToInt())
                    {
                        exist = true;
                    }
                }
                if (!exist)
                {
                    m_categoryDict[categoryId].Add(kvp.Key);
                }
            }
            else
            {
                m_categoryDict[categoryId].Add(kvp.Key);
            }
            // The category name is rewritten by every entry, so the last entry enumerated in a
            // category sets it.
            HelpData.m_categoryNameDict[categoryId] = kvp.Value.Data["category_name"].ToString();
        }

        m_subCategoryDict = new Dictionary<string, List<string>>();
        foreach(var kvp in m_categoryDict)
        {
            foreach(var key in kvp.Value)
            {
                // Groups every entry with the same sub_category_id text under that id, including
                // the header entry, so an expansion lists the header's own content too.
                string subCategoryId = HelpData.m_helpMasterData[key].Data["sub_category_id"].ToString();
                foreach(var key2 in HelpData.m_helpMasterData.Keys)
                {
                    if (HelpData.m_helpMasterData[key2].Data["sub_category_id"].ToString() == subCategoryId)
                    {
                        if (!m_subCategoryDict.ContainsKey(subCategoryId))
                        {
                            m_subCategoryDict[subCategoryId] = new List<string>();
                        }
                        m_subCategoryDict[subCategoryId].Add(key2);
                    }
                }
            }
        }
    }

    private void showPopup(int index)
    {
        // Clamps the requested index into the list, for example 5 in a list of three becomes 2,
        // and -1 becomes 0.
        int maxIndex = currentSubList.Count - 1;
        if(index < 0) 
        {
            index = 0;
        }
        if(index > maxIndex)
        {
            index = maxIndex;
        }

        currentSubListIndex = index;

        MHelp mhelp = HelpData.m_helpMasterData[currentSubList[index]];
        // The open help popup is closed first, so each page turn replaces the detail popup rather
        // than stacking another.
        Singleton<PopupManager>.instance.hideHelpPopup();

        // Left is enabled only past the first entry and right only before the last, with
        // leftHandler and rightHandler stepping one position each way.
        Singleton<PopupManager>.instance.showHelpDetailPopup(mhelp.Data["content"].ToString(), mhelp.Data["title"].ToString(), index > 0, index < maxIndex, leftHandler, rightHandler);
    }

	public void UIReceiverReset() {
	}

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }

}
