/*
 * Subscribes a scene-persistent object to the FiveRocks placement content events. When a click or
 * dismiss arrives with an action request, the request is dispatched back to this object as the
 * FiveRocksActionRequestHandler. The none, ready, show and close handlers have empty bodies, as do
 * the purchase and reward handlers.
 */
using FiveRocksUnity;
using UnityEngine;

public class FiveRocksHelper : MonoBehaviour, FiveRocksActionRequestHandler {
    public void Awake() {
        // Survives scene loads, so the object subscribed to the static events below stays alive.
        DontDestroyOnLoad(gameObject);
        FiveRocks.OnPlacementContentNone += OnPlacementContentNone;
        FiveRocks.OnPlacementContentReady += OnPlacementContentReady;
        FiveRocks.OnPlacementContentShow += OnPlacementContentShow;
        FiveRocks.OnPlacementContentClose += OnPlacementContentClose;
        FiveRocks.OnPlacementContentClick += OnPlacementContentClick;
        FiveRocks.OnPlacementContentDismiss += OnPlacementContentDismiss;
    }

    void OnPlacementContentNone(string placement){
    }

    void OnPlacementContentReady(string placement){
    }

    void OnPlacementContentShow(string placement){
    }

    void OnPlacementContentClose(string placement){
    }

    void OnPlacementContentClick(string placement, FiveRocksActionRequest actionRequest){
        // A click or dismiss can arrive with no request; null is skipped.
        if(actionRequest != null) {
            actionRequest.DispatchTo(this);
        }
    }

    void OnPlacementContentDismiss(string placement, FiveRocksActionRequest actionRequest){
        if(actionRequest != null) {
            actionRequest.DispatchTo(this);
        }
    }
    
    public void OnPurchaseRequest(string campaignId, string productId) {
    }

    public void OnRewardRequest(string id, string name, int quantity, string token) {
    }
}
