/*
 * Forwards Unity's Start and Update callbacks to pCall by method name.
 */
using UnityEngine;

public class LuaMonoBehaviour : MonoBehaviour
{
    public LuaMonoBehaviour()
    {
    }

    public void Init()
    {
    }

    private void pCall(string methodName)
    {
    }

    private void Start()
    {
        pCall("Start");
    }

    private void Update()
    {
        pCall("Update");
    }
}
