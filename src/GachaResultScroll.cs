using UnityEngine;


public class GachaResultScroll : MonoBehaviour
{
    // Use this for initialization 
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
