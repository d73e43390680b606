using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick a guild battle deck from a drop-down and a lineup position. The choice is
/// passed to the handler as a deck key and an int position.
/// </summary>
public class PopupGvgDeck : MonoBehaviour
{
    // Token: 0x02000819 RID: 2073
    public enum Position
    {
        /// <summary>
        /// The int values follow the declaration order: Any 0, Front 1, Back 2. Callers pass and
        /// receive these ints.
        /// </summary>
        Any,
        Front,
        Back
    }

    public LWFParts lwfParts; // Token: 0x04002C43 RID: 11331
    public GameObject deckListObj;
    private List<string> deckKeys; // Token: 0x04002C44 RID: 11332
    private List<string> deckNames; // Token: 0x04002C45 RID: 11333
    /// <summary>
    /// Holds this default only until setItem selects a real key.
    /// </summary>
    private string selectedDeckKey = "RECOMMEND_DECK"; // Token: 0x04002C47 RID: 11335
    private Position selectedPosition; // Token: 0x04002C46 RID: 11334
    private System.Action<string, int> btnHandler; // Token: 0x04002C48 RID: 11336

    // Token: 0x060050BF RID: 20671 RVA: 0x001A3A80 File Offset: 0x001A1E80
    public void setItem(List<string> keys, string key, int position, System.Action<string, int> handler)
    {
        GetText getText = new GetText("ui_gvg");
        this.lwfParts.SetText("text_setDeck", getText["LABEL_SET_DECK"].ToString(null));
        this.lwfParts.SetText("text_setPosition", getText["LABEL_SET_POSITION"].ToString(null));
        this.deckKeys = new List<string>();
        this.deckNames = new List<string>();
        foreach (string text in keys)
        {
            this.deckKeys.Add(text);
            this.deckNames.Add(MUserCore.instance.CardDeck.GetGVGDeckName(text.ToString()));
        }
        DropDownListParts dropDownListParts = DropDownListParts.SetList(this.deckListObj, this.deckNames);
        int selectedIndex = 0;
        int num = 0;
        foreach (string text2 in this.deckKeys)
        {
            if (text2 == key)
            {
                selectedIndex = num;
            }
            num++;
        }
        dropDownListParts.setSelectedIndex(selectedIndex);
        dropDownListParts.setCallback(new DropDownListParts.SetIndexCallback(this.dropDownCallback));
        // The drop-down list stays hidden until the deck button is pressed.
        this.deckListObj.SetActive(false);
        this.selectDeck(selectedIndex);
        // The int is cast straight to Position, so 0, 1 and 2 map to Any, Front and Back.
        this.selectPosition((Position)position);
        this.btnHandler = handler;
    }

    // Token: 0x060050C0 RID: 20672 RVA: 0x001A3BEC File Offset: 0x001A203C
    public void selectDeck(int index)
    {
        this.selectedDeckKey = this.deckKeys[index];
        this.lwfParts.SetText("text_deck", this.deckNames[index]);
    }

    /// <summary>
    /// The first matching key wins. An unknown key falls back to index 0. An empty deck list makes
    /// the index lookup throw.
    /// </summary>
    public void selectDeck(string key)
    {
        int index = 0;
        int num = 0;
        foreach (string b in this.deckKeys)
        {
            if (b == key)
            {
                index = num;
                break;
            }
            num++;
        }
        this.selectDeck(index);
    }

    // Token: 0x060050C1 RID: 20673 RVA: 0x001A3C3C File Offset: 0x001A203C
    public void selectPosition(Position position)
    {
        // The chosen button is disabled and shows its "selected" frame, while the other two are
        // re-enabled. A value outside the three cases changes no buttons but is still stored.
        switch (position)
        {
            case Position.Front:
                this.lwfParts.SetEnableButtonMC("frontMC", false, "selected");
                this.lwfParts.SetEnableButtonMC("backMC", true, 1);
                this.lwfParts.SetEnableButtonMC("noneMC", true, 1);
                break;
            case Position.Back:
                this.lwfParts.SetEnableButtonMC("frontMC", true, 1);
                this.lwfParts.SetEnableButtonMC("backMC", false, "selected");
                this.lwfParts.SetEnableButtonMC("noneMC", true, 1);
                break;
            case Position.Any:
                this.lwfParts.SetEnableButtonMC("frontMC", true, 1);
                this.lwfParts.SetEnableButtonMC("backMC", true, 1);
                this.lwfParts.SetEnableButtonMC("noneMC", false, "selected");
                break;
        }
        this.selectedPosition = position;
    }

    // Token: 0x060050C2 RID: 20674 RVA: 0x001A3D23 File Offset: 0x001A2123
    private void dropDownCallback(int index, string text)
    {
        this.selectDeck(index);
    }

    // Token: 0x060050C3 RID: 20675 RVA: 0x001A3D2C File Offset: 0x001A212C
    private void e_deckSetBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        this.deckListObj.SetActive(true);
    }

    // Token: 0x060050C4 RID: 20676 RVA: 0x001A3D3E File Offset: 0x001A213E
    private void e_frontBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        this.selectPosition(Position.Front);
    }

    // Token: 0x060050C5 RID: 20677 RVA: 0x001A3D51 File Offset: 0x001A2151
    private void e_backBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        this.selectPosition(Position.Back);
    }

    // Token: 0x060050C6 RID: 20678 RVA: 0x001A3D64 File Offset: 0x001A2164
    private void e_noneBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        this.selectPosition(Position.Any);
    }

    // Token: 0x060050C7 RID: 20679 RVA: 0x001A3D77 File Offset: 0x001A2177
    private void e_set_deckBT(UIEvent ev)
    {
        LWFManager.instance.SetPushedButton();
        if (this.btnHandler != null)
        {
            // Nothing happens if no handler was given. The position is sent as its int enum value.
            this.btnHandler.Invoke(this.selectedDeckKey, (int)this.selectedPosition);
        }
    }

    public void UIReceiverReset()
    {
    }

    public GameObject getDelegateUIReceiver()
    {
        return null;
    }
}
