
/// <summary>
/// An empty MonoBehaviour with no behaviour yet.
/// </summary>
public class WebSocketManager : UnityEngine.MonoBehaviour {

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    }
}
