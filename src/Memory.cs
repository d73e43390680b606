using UnityEngine;

public class MemoryInfo
{
}

public class memorycheck : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // This runs every frame, so the load is requested repeatedly until the scene changes.
        Application.LoadLevel("StartScene");
    }
}
