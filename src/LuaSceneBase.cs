/*
 * On Init, creates a Lua state and exposes Logger.debug to scripts as logging.debug. It then loads
 * a script from the Android APK assets path, calls its global test function and logs the first
 * result. Scene transitions go to pCall by name.
 */
using System;
using LuaInterface;
using UnityEngine;

public class LuaSceneBase : SceneBase
{
    public LuaSceneBase()
    {
    }

    public override void Init()
    {
        base.Init();
        Lua l = new Lua();
        l.NewTable("logging");
        l["logging.debug"] = new System.Action<string>((str) => Logger.debug(str));

        string luaPath = string.Format("jar:file://{0}!/assets/", Application.dataPath);
        WWW www = new WWW(luaPath + "Lua/gacha/GachaScene.lua");
        // Spins until the download finishes, so Init blocks the calling thread for the whole load.
        while (!www.isDone) { }
        l.DoString(www.text);
        LuaFunction luaFunc = l.GetFunction("test");
        object[] r = luaFunc.Call();

        Logger.debug(string.Format("*** Lua: {0}", (object)r[0]));
    }

    private void pCall(string methodName, object[] args = null)
    {
    }

    public override void startTo(object[] args)
    {
        pCall("StartTo", args);
    }

    public override void backTo(object[] args)
    {
        pCall("BackTo", args);
    }

    private void Update()
    {
        pCall("Update", null);
    }
}
