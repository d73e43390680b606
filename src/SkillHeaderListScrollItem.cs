/*
 * Sets the header band of a tactics or skill list to the frame matching the status set in the
 * Inspector, once, in Start.
 */
using UnityEngine;
using LWF;

/// <summary>
/// 戦術・スキル一覧ヘッダー表示用スクロールUI
/// </summary>
public class SkillHeaderListScrollItem : MonoBehaviour
{
    /// <summary>
    /// STATUS_MAX has no case in the switch below, so it falls back to the "normal_front" frame.
    /// </summary>
    public enum OBI_STATUS
    {
        STATUS_NORMAL_FRONT,
        STATUS_ALL_FRONT,
        STATUS_NORMAL_BACK,
        STATUS_ALL_BACK,
        STATUS_SUPPORT,
        STATUS_MAX
    }

    public LWFParts _lwfParts;
    public OBI_STATUS _status;

    /// <summary>
    /// Runs once, so changing _status after Start does not change the frame.
    /// </summary>
    void Start()
    {
        LWF.Movie movie = this._lwfParts.lwfSearchMovieInstance("obiMC");

        // The default covers any value without a case.
        string labelKey = "normal_front";
        switch(this._status)
        {
        case OBI_STATUS.STATUS_NORMAL_FRONT:
            labelKey = "normal_front";
            break;
        case OBI_STATUS.STATUS_ALL_FRONT:
            labelKey = "all_front";
            break;
        case OBI_STATUS.STATUS_NORMAL_BACK:
            labelKey = "normal_back";
            break;
        case OBI_STATUS.STATUS_ALL_BACK:
            labelKey = "all_back";
            break;
        case OBI_STATUS.STATUS_SUPPORT:
            labelKey = "support";
            break;
        }

        movie.GotoAndStop(labelKey);
    }
}
