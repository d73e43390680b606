using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes the category list straight to the shared help view.
/// </summary>
public class PopupHelp : MonoBehaviour
{
    public HelpMain helpCommon; // Token: 0x04002BEE RID: 11246

    // Token: 0x06005014 RID: 20500 RVA: 0x001A2128 File Offset: 0x001A0528
    public void setItem(List<string> categoryList)
    {
        this.helpCommon.showHelpList(categoryList);
    }
}
