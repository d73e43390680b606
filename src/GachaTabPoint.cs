/// <summary>
/// Point-currency gacha tab. showInitialScreen reads the point gashapon's cost and cap and the
/// user's points, then lays out either one free button or two paid buttons: a single draw, and a
/// bulk draw of as many draws as the points and cap allow. Each draw builds a GachaProcess. Its
/// validation handler checks points and card capacity and sets the quantity and confirm text. Its
/// response handler clears the free flag, stores the new point total and moves to the result scene.
/// A paid draw needs showInitialScreen to have run first, since calcBulkCount uses the cost and cap
/// it loads.
/// </summary>
public class GachaTabPoint : AbstractGachaTab {

    /// <summary>
    /// True while the free draw is offered. setData sets it, and any draw response clears it.
    /// </summary>
    private bool m_enabledFree;
    /// <summary>
    /// Points per draw, and the cap on draws in one bulk pull. Both are loaded in
    /// showInitialScreen.
    /// </summary>
    private int m_consumePt;
    private int m_maxCount;

    override public bool isEnable() {
        return true;
    }

    override public string getFrameName() {
        return "pointGacha";
    }

	override public void setData( JSON.JsonParse data ) {
        m_enabledFree = data["enabled_free_gashapon"].ToBoolean();
    }

    override public void showInitialScreen() {
        JSON.JsonParse point_gashapon = GachaManager.GetPointGashapon();
        var parts = window.GetComponent<LWFParts>();

        arrow.SetActive( false );
        detail.SetActive( true );

        m_consumePt = point_gashapon["consume"].ToInt();
        m_maxCount = point_gashapon["max_count"].ToInt();

        var btn_mc = parts.lwfSearchMovieInstance( "pointGachaBtnMC" );

        // 所有ポイント
        int user_point = GachaManager.User.Data[ "gachapoint" ].ToInt();
        parts.SetText( "text_allGachaPt", user_point.ToString() );

        // バナー
        parts.SetTexture( "0_pointBanner", "Images/Gashapon/1" );

        // The button movie has a one-button frame for the free draw and a two-button frame for
        // paid draws.
        if ( m_enabledFree ) {
            btn_mc.GotoAndStop( "1btn" );
        } else {
            btn_mc.GotoAndStop( "2btn" );
        }

        // Applies the frame change at once, so the child movies of the chosen frame can be found
        // by the searches below.
        parts.lwfObject.lwf.ForceExec();

        if ( m_enabledFree ) {
            var large_mc = btn_mc.SearchMovieInstance( "pointGacha_largeMC", true );

            var num_mc = large_mc.SearchMovieInstance( "gachaNumTxtMC", true );
            num_mc.GotoAndStop( "onlyOnce" );

            // icon
            var icon_l_mc = large_mc.SearchMovieInstance( "iconMC_left", true );
            var icon_r_mc = large_mc.SearchMovieInstance( "iconMC_right", true );

            icon_l_mc.SetVisible( false );
            icon_r_mc.SetVisible( false );

        } else {

            // Example: 2500 points at 300 each gives 8 draws costing 2400, unless the cap is
            // lower.
            int bulk_count = calcBulkCount( user_point );
            int total_consume = bulk_count * m_consumePt;

            GetText.Value consume_text = m_textDict[ "POINT_BUTTON_TEXT" ];

            var small1_mc = btn_mc.SearchMovieInstance( "pointGacha_small1MC", true );

            var num1_mc = small1_mc.SearchMovieInstance( "gachaNumTxtMC", true );
            num1_mc.GotoAndStop( "gacha_1" );
            parts.SetText( small1_mc, "text_btnComment",
                    consume_text.Trans(
                        new System.Collections.Hashtable(){
                            { "count" , 1 },
                            { "consume" , m_consumePt.ToString() }
                        }
                    )
            );

            // The single-draw button is active whenever at least one draw is affordable and the
            // cap allows one.
            if ( bulk_count > 0 ) {
                small1_mc.GotoAndStop( 1 );
            } else {
                small1_mc.GotoAndStop( "deactivate" );
            }

            var icon_l_mc = small1_mc.SearchMovieInstance( "iconMC_left", true );
            var icon_r_mc = small1_mc.SearchMovieInstance( "iconMC_right", true );

            icon_l_mc.SetVisible( false );
            icon_r_mc.SetVisible( false );

            var small2_mc = btn_mc.SearchMovieInstance( "pointGacha_small2MC", true );

            var num2_mc = small2_mc.SearchMovieInstance( "gachaNumTxtMC", true );
            num2_mc.GotoAndStop( "gacha_all" );

            // The bulk button is active only for two or more draws. With one or none, its caption
            // is cleared and it is deactivated.
            if ( bulk_count > 1 ) {
                parts.SetText( small2_mc, "text_btnComment",
                        consume_text.Trans(
                            new System.Collections.Hashtable(){
                                { "count" , bulk_count.ToString() },
                                { "consume" , total_consume.ToString() }
                            }
                        )
                );
                small2_mc.GotoAndStop( 1 );
            } else {
                parts.SetText( small2_mc, "text_btnComment", string.Empty );
                small2_mc.GotoAndStop( "deactivate" );
            }

            var icon2_l_mc = small2_mc.SearchMovieInstance( "iconMC_left", true );
            var icon2_r_mc = small2_mc.SearchMovieInstance( "iconMC_right", true );

            icon2_l_mc.SetVisible( false );
            icon2_r_mc.SetVisible( false );
        }
    }

    override public void goPrev() {
    }

    override public void goNext() {
    }

    override public void drawGachaSingle() {
        doConfirm( false );
    }

    override public void drawGachaMulti() {
        doConfirm( true );
    }

    override public void drawGachaMulti( int count ) {
    }

    override public void showDetailPopup() {
        Singleton<PopupManager>.instance.showNewsPopup( "/gashapon/detail/1/", 2 );
    }

    /// <summary>
    ///  ポイント数からまとめて引く場合の回数を算出する
    /// </summary>
    private int calcBulkCount( int point ) {
        // Integer division drops leftover points, and m_consumePt must be nonzero. For example,
        // 5000 points at 300 gives 16, and a cap of 10 then returns 10.
        int bulk = point / m_consumePt;
        if ( bulk > m_maxCount ) {
            bulk = m_maxCount;
        }
        return bulk;
    }

    /// <summary>
    ///  確認表示からガチャを実行する
    /// </summary>
    private void doConfirm( bool is_bulk ) {
        GachaProcess process = GachaManager.NewProcess( "/api/gacha/draw_pointgacha" );

        process.SetValidationHandler( // API送信前のバリデーションハンドラー
            delegate( GachaProcess proc ) {
                // The free path checks only card capacity, not points.
                if ( m_enabledFree ) {
                    // 無料チュートで使う
                    int count = 1;
                    if ( !GachaManager.validateCapacity( count ) ) {
                        Singleton<PopupManager>.instance.showFullCardPopup();
                        return false;
                    }

                    proc.SetRequestData( "quantity", count );
                    proc.SetConfirmText(
                            m_textDict[ "FREE_CONFRIM_MAINTEXT" ].ToString(),
                            m_textDict[ "FREE_CONFRIM_SUBTEXT" ].ToString()
                    );

                } else {
                    // ポイントでガチャを引く
                    int user_pt = GachaManager.User.Data[ "gachapoint" ].ToInt();
                    // Points are read again here, so a bulk count uses the balance at confirm
                    // time, not the one shown on the button.
                    int count = 1;
                    int consume = m_consumePt;

                    if ( is_bulk ) {
                        count = calcBulkCount( user_pt );
                        consume = count * m_consumePt;
                    }

                    // consume > user_pt rejects an unaffordable single draw, and count == 0
                    // rejects a bulk draw worth less than one draw. With 250 points at 300, both
                    // kinds fail.
                    if ( consume > user_pt || count == 0 ) {
                        Singleton<PopupManager>.instance.showErrorPopup(
                                m_textDict[ "POINT_VALIDATION_FAILED" ].ToString() );
                        return false;
                    }

                    if ( !GachaManager.validateCapacity( count ) ) {
                        Singleton<PopupManager>.instance.showFullCardPopup();
                        return false;
                    }

                    proc.SetRequestData( "quantity", count );
                    proc.SetConfirmText(
                            m_textDict[ "POINT_CONFRIM_MAINTEXT" ].Trans(
                                new System.Collections.Hashtable(){
                                    { "consume" , consume },
                                    { "name" , GachaManager.GetPointGashapon()["name"].ToString() },
                                    { "count" ,  count }
                                }
                            ),
                            m_textDict[ "POINT_CONFRIM_SUBTEXT" ].Trans(
                                new System.Collections.Hashtable(){
                                    { "before" , user_pt },
                                    { "after" , ( user_pt - consume ) }
                                }
                            )
                    );
                }

                return true;
            });

        // The flag is cleared whichever path ran, so the free button stays gone until setData sets
        // the flag again.
        process.SetResponseHandler( // API送信レスポンスハンドラー
            delegate( GachaProcess proc , HTTP.ResponseMessage response ) {

                // 無料が使われたらフラグOFF
                m_enabledFree = false;

                // ポイント数更新
                GachaManager.User.Data.Set( "gachapoint",
                        response.data[ "point" ].value );

                // リザルトシーンに遷移する
                proc.GotoResultScene( response.data );
            });

        process.Start();
    }

}
