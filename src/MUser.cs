/*
 * Keeps the player's status in one MUserCore singleton, while MUser instances are thin views over
 * it that track their own last-seen timestamp. MUserCore polls the server every 180 seconds with a
 * bulk request, queuing callbacks that run once the response arrives. After each response it ticks
 * activity and battle points up by one per configured interval until their maximums. MUserData
 * stores values in a dictionary and stamps each write with Unity's time, which IsModified compares
 * against a view's timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using JSON;
using HTTP;

public class MUser
{
    /// <summary>
    /// Last Data.updated this view has seen; it starts at 0, so the first IsModified call reports a
    /// change whenever Data has been written since it was created.
    /// </summary>
    private float updated;

    public MUser()
    {
    }

    public MUserData Data
    {
        get
        {
            return Singleton<MUserCore>.instance.Data;
        }
    }

    public bool isUpdatingPlayerCards
    {
        get
        {
            return Singleton<MUserCore>.instance.isPlayerCardUpdate;
        }
    }

    public List<MPlayerCard> PlayerCards
    {
        get
        {
            return Singleton<MUserCore>.instance.playerCards;
        }
    }

    public static MUserData SData
    {
        get
        {
            return Singleton<MUserCore>.instance.Data;
        }
    }

    public bool IsModified()
    {
        return Singleton<MUserCore>.instance.IsModified(ref updated);
    }

    public void Update(string name, object value)
    {
    }

    public void Update(Action callback = null)
    {
        Singleton<MUserCore>.instance.__Update(true, callback);
    }

    /// <summary>
    /// Linear search returning the first card whose id string matches, or null when none does.
    /// </summary>
    public MPlayerCard GetPlayerCard(string id)
    {
        foreach (MPlayerCard pc in this.PlayerCards)
        {
            if (pc.Data["id"].ToString() == id)
            {
                return pc;
            }
        }
        return null;
    }

    public void UpdatePlayerCard(Action callback = null)
    {
    }

    public static MUser Get()
    {
        // Each call builds a new view, so each caller gets its own IsModified timestamp.
        return new MUser();
    }
}

public class MUserData
{
    private Dictionary<string, object> data;

    public MUserData()
    {
        data = new Dictionary<string, object>();
        updated = 0;
    }

    public MUserData(Dictionary<string, object> data)
    {
        this.data = data;
        this.updated = UnityEngine.Time.time;
    }

    public float updated { get; private set; }

    public JsonParse this[string key]
    {
        get
        {
            if (data.ContainsKey(key))
            {
                return new JsonParse(data[key]);
            }
            // A missing key yields a JsonParse wrapping null instead of throwing.
            return new JsonParse((string)null);
        }
    }

    public void Set(string name, object value)
    {
        data[name] = value;
        updated = UnityEngine.Time.time;
    }

    public void Set(string name, int value)
    {
        // Ints are stored boxed as long, and the float overload stores double.
        Set(name, (object)(long)value);
    }

    public void Set(string name, float value)
    {
        Set(name, (object)(double)value);
    }
}

public class MUserCore : Singleton<MUserCore>
{
    bool isSending;
    bool isModified;
    Action playerCardCallback;

    List<Action> callbackPool = new List<Action>();

    public static bool isInit
    {
        get; private set;
    }

    public MUserData Data
    {
        get; private set;
    }

    public bool isPlayerCardUpdate
    {
        get; private set;
    }

    public List<MPlayerCard> playerCards
    {
        get; private set;
    }

    public Dictionary<string, MPlayerCard> PlayerCard { get; private set; }

    public MUserDeck CardDeck { get; private set; }

    #region Unity functions
    public override void init()
    {
        Data = new MUserData();
        CardDeck = new MUserDeck();
        this.playerCards = new List<MPlayerCard>();
        this.PlayerCard = new Dictionary<string, MPlayerCard>();
        StartCoroutine("_Update");
    }

    public bool IsModified(ref float updated)
    {
        // Returns true once per change: the caller's timestamp is advanced, so the next call
        // returns false until Data is written again.
        if (Data.updated > updated)
        {
            updated = Data.updated;
            return true;
        }
        return false;
    }

    private IEnumerator _Update()
    {
        while (true)
        {
            __Update(false);
            yield return new WaitForSeconds(180f);
        }
    }

    public void __Update(bool show_loading, Action callback = null)
    {
        if (callback != null)
        {
            // Callbacks queue even while a request is in flight, so a caller arriving mid-request
            // is served by that request's response.
            callbackPool.Add(callback);
        }
        if (isSending)
        {
            return;
        }
        isSending = true;

        BulkRequest request = RequestManager.API.bulk();
        request.AddGet("/api/user/status");
        request.AddGet("/api/wallet/query");

        if (!show_loading)
        {
            request.SetLoading(LOADING_TYPE.NONE);
        }
        request.SetNoError();
        request.Send(response =>
        {
            isInit = true;
            isSending = false;
            isModified = false;
            foreach (var callback1 in callbackPool)
            {
                callback1();
            }
            callbackPool.Clear();
            // StopCoroutine by name stops every running fluctuationValueUpdater, so each response
            // restarts exactly one updater per point instead of stacking them.
            this.StopCoroutine("fluctuationValueUpdater");
            this.StartCoroutine("fluctuationValueUpdater", "activity_point");
            this.StartCoroutine("fluctuationValueUpdater", "battle_point");
        });
    }

    private IEnumerator fluctuationValueUpdater(string name)
    {
        while (true)
        {
            // Waits the per-point interval, then adds one unless already at max; e.g. battle_point
            // 4 with max_battle_point 5 becomes 5, and later ticks leave it there.
            yield return new WaitForSeconds(Data[name + "_per_seconds"].ToFloat());
            int value = Data[name].ToInt();
            if (value < Data["max_" + name].ToInt())
            {
                Data.Set(name, value + 1);
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Ignored before the first response; on resume it refreshes with loading shown and
        // restarts polling, and on pause it stops polling.
        if (isInit)
        {
            if (!pauseStatus)
            {
                __Update(true);
                StartCoroutine("_Update");
            }
            else
            {
                StopCoroutine("_Update");
            }
        }
    }
    #endregion
}
