/*
 * Marks a rectangular tap area on a Live2DModel, tied to a motion tag. The rectangle is in the
 * local space of its own GameObject; contains maps two corners to world space and tests the point
 * against them. create attaches the component to a GameObject, and OnDestroy unregisters it from
 * every Live2DModel among its ancestors.
 */
using UnityEngine;
using live2d;

/// <summary>
/// Live2Dモデルの、反応エリアの矩形情報
/// </summary>
public class ReactionRect : MonoBehaviour {
    public string motionTag;
    public Rect rect;
    public Color gizmoColor = Color.yellow;
    public bool isTouchable = true;

    Vector3 topLeft, topRight, underLeft, underRight;
    private AMotion motion;

    void createPositions() {
        topRight  = new Vector3(rect.x + rect.width, rect.y + rect.height, 0);
        topLeft   = new Vector3(rect.x, rect.y + rect.height, 0);
        underRight= new Vector3(rect.x + rect.width, rect.y, 0);
        underLeft = new Vector3(rect.x, rect.y, 0);
    }

    /// <summary>
    /// 指定ポイントがその矩形内ならtrueを返す
    /// </summary>
    /// <returns><c>true</c>, if was contained, <c>false</c> otherwise.</returns>
    /// <param name="worldPos">World position.</param>
    public bool contains(Vector2 worldPos) {
        // A non-touchable area never matches.
        if (isTouchable == false) return false;
        createPositions();
        var mat = this.transform.localToWorldMatrix;
        Vector3 worldTopLeft1 = mat.MultiplyPoint(topRight);
        Vector3 worldUnderRight2 = mat.MultiplyPoint(underLeft);
        // Strict comparisons leave the edges outside: with rect (0, 0, 2, 1) and an identity
        // transform, (1, 0.5) matches but (2, 0.5) does not. A Vector3 argument reaches this
        // Vector2 parameter with z dropped.
        return (worldUnderRight2.x < worldPos.x && worldPos.x < worldTopLeft1.x
                && worldUnderRight2.y < worldPos.y && worldPos.y < worldTopLeft1.y);
    }

    public void OnDestroy() {
        // Walks every ancestor, so each Live2DModel above this area drops it from its list.
        for (Transform tr = this.transform.parent; tr != null; tr = tr.parent) {
            var comp = tr.GetComponent<Live2DModel>();
            if (comp != null) comp.removeReactionRect(this);
        }
    }

    public static ReactionRect create(GameObject go, string motionTag, Rect rect) {
       var rc = go.AddComponent<ReactionRect>();
        rc.motionTag = motionTag;
        rc.rect = rect;
        return rc;
    }

    public string getMotionTag() {
        return motionTag;
    }
}
