/*
 * Holds the gacha master data and the current draw, and takes one draw through validation, a
 * confirm popup, an API post, a result movie and the result scene. GachaManager is static state:
 * SetMasterData must be called before any lookup, and Start records the running GachaProcess so
 * the movie and the result scene's retry button can reach it. A GachaProcess collects request
 * fields and two handlers from its caller. Start runs the validation handler, which also sets two
 * confirm lines, then shows a confirm popup whose ok button calls SendAPI; the ticket row's
 * response handler then calls GotoResultScene.
 */
using System.Collections.Generic;
using UnityEngine;


#region MasterData

public static class GachaManager
{
    public static readonly MUser User = new MUser();

    public static GachaProcess Process { get; private set; }
    public static JSON.JsonParse MasterData { get; private set; }

    public static void SetMasterData(JSON.JsonParse data)
    {
        MasterData = data;
    }

    public static JSON.JsonParse GetGashapon(int gashapon_id)
    {
        return GachaManager.MasterData["gashapon"][gashapon_id];
    }

    public static JSON.JsonParse GetCommodity(int commodity_id)
    {
        return GachaManager.MasterData["gashapon_commodity"][commodity_id];
    }

    public static JSON.JsonParse GetPointGashapon()
    {
        return GachaManager.MasterData["point_gashapon"];
    }

    public static JSON.JsonParse GetRaidGashapon(int raidboss_id)
    {
        // Raid entries are keyed by the raid boss id plus 90000, so boss 5 is read at key 90005.
        var raidboss_key = raidboss_id + 90000;
        return GachaManager.MasterData["raid_gashapon"][raidboss_key];
    }

    public static JSON.JsonParse GetGvgGashapon(int gashapon_id)
    {
        return GachaManager.MasterData["gvg_gashapon"][gashapon_id];
    }

    #endregion

    #region Process

    public static void SetProcess(GachaProcess process)
    {
        GachaManager.Process = process;
    }

    public static GachaProcess NewProcess(string path)
    {
        return new GachaProcess(path);
    }

    // カードの所持数に余裕があるかチェックする
    public static bool validateCapacity(int draws)
    {
        // Reads max_card and card_count from a fresh MUser; for example, 100 max and 95 held leave
        // 5 slots, so 5 draws pass and 6 fail.
        var user = new MUser();
        var max_card = user.Data["max_card"].ToInt();
        var card_count = user.Data["card_count"].ToInt();
        var remaining_card = max_card - card_count;
        return (remaining_card >= draws);
    }

    #endregion
}

public class GachaProcess
{
    private string path;
    private Dictionary<string, object> data;
    private PopupParts confirmPopup;
    private string[] confirmTextList;
    private bool is_retry;

    public delegate bool ValidationDelegate(GachaProcess process);
    private ValidationDelegate validationDelegate;

    public delegate void ResponseDelegate(GachaProcess process, HTTP.ResponseMessage response);
    private ResponseDelegate responseDelegate;

    /// <summary>
    /// Static, so every GachaProcess shares it. The constructor clears it, and it stays true from a
    /// send until the response arrives, which blocks Start and a second SendAPI in the meantime.
    /// </summary>
    public static bool isProcessing { get; private set; }

    public GachaProcess(string path)
    {
        isProcessing = false;
        this.path = path;
        this.data = new Dictionary<string, object>();
    }

    public JSON.JsonParse Result { get; private set; }

    public void SetValidationHandler(ValidationDelegate callback)
    {
        this.validationDelegate = callback;
    }

    public void SetResponseHandler(ResponseDelegate callback)
    {
        this.responseDelegate = callback;
    }

    public void SetConfirmText(params string[] args)
    {
        this.confirmTextList = args;
    }

    public void SetRequestData(string name, object value)
    {
        this.data[name] = value;
    }

    /// <summary>
    /// Cut-in movies that the request reports, played after the gacha movie; the list is cleared at
    /// each send.
    /// </summary>
    private List<AbstractMovie> cutinMovieList = new List<AbstractMovie>();
    private bool is_disp_retry = true;

    public void SetDispRetryBtn(bool disp)
    {
        is_disp_retry = disp;
    }


    /// <summary>
    /// Handler for the confirm popup's ok button, with its parameters unused; it posts every
    /// collected request field to the path given at construction.
    /// </summary>
    private void SendAPI(string button_name, PopupParts popup)
    {

        if (isProcessing)
        {
            return;
        }
        isProcessing = true;

        var request = HTTP.RequestManager.API.post(this.path);
        foreach (var kv in this.data)
        {
            request.SetData(kv.Key, kv.Value);
        }

        request.SetLoading(LOADING_TYPE.LOADING_LARGE);

        cutinMovieList.Clear();
        request.CutinReceiver((str, movie) => { cutinMovieList.Add(movie); });
        request.Send(
            response =>
            {
                GachaProcess.isProcessing = false;
                this.responseDelegate(this, response);
            }, null
        );
    }

    public void Start()
    {
        if (isProcessing)
        {
            return;
        }

        // Validation comes first because it sets the quantity and the confirm lines read below;
        // confirmTextList needs at least two entries.
        if (this.validationDelegate(this))
        {
            GachaManager.SetProcess(this);

            // 確認画面を再利用ではなく切り替えるように変更
            var popupMenuName = (is_retry == true) ? "gachaRetryPopup" : "gachaConfirmPopup";
            this.confirmPopup = Singleton<PopupManager>.instance.show(popupMenuName);
            this.confirmPopup.setHandler("okBT", SendAPI);
            this.confirmPopup.SetText("text_comment1", confirmTextList[0]);
            this.confirmPopup.SetText("text_comment2", confirmTextList[1]);
            this.confirmPopup.setDelegateUIReceiver();
        }
    }

    public void GotoResultScene(JSON.JsonParse result)
    {
        this.Result = result;
        this.confirmPopup.hide();

        this.ShowMovie();
    }

    private void ShowMovie()
    {
        // 摘んだカードバレ防止のためMovieを表示
        var chainer = MovieManager.NewChain();
        // After Start, GachaManager.Process is this process, so its Result is the one just stored.
        var gachaMovie = new GachaMovie(GachaManager.Process.Result);
        chainer.Add(gachaMovie);

        foreach (var movie in cutinMovieList)
        {
            chainer.Add(movie);
        }

        chainer.Play(() =>
        {
            chainer.showStoryPopup(true, () =>
            {
                // The result scene receives the result and the retry-button flag as args 0 and 1;
                // is_retry is passed before it is set true, so only the first change passes false.
                Singleton<SceneManager>.instance.changeScene("gachaResult", new object[] { GachaManager.Process.Result, this.is_disp_retry }, is_retry, false, false);
                is_retry = true;
            });
        }, false);
    }

}
