/*
 * Runs once in Awake: when the screen's width/height quotient differs from the world's, it covers
 * everything outside the centred world rectangle. createMaskScreenOutSide builds a frame mesh with
 * a mask shader between the screen edges and the world edges. Two PlaneParts bars fill the gaps on
 * the two short sides. All three are placed 10 units along z from the main camera and parented to
 * this object.
 */
using UnityEngine;


public class OutSideMask : MonoBehaviour {
	// Use this for initialization
	void Awake () {
        if (Screen.width / Screen.height != Seisyunhime.worldWidth / Seisyunhime.worldHeight) {

            // screenSize is the screen's extent in world units, centred on the origin like the
            // world rectangle.
            Vector2 screenSize = Seisyunhime.getScreenWorldSize();
            float maskPosZ = Camera.main.transform.position.z + 10;
            //--------
            GameObject outSideMaskObject = createMaskScreenOutSide(screenSize.x / 2, screenSize.y / 2);
            outSideMaskObject.transform.position = new Vector3(0, 0, maskPosZ);
            outSideMaskObject.transform.parent = (this.gameObject).transform;
            //---------
            float diffWandtW = (screenSize.x - Seisyunhime.worldWidth) / 2;
            float diffHandtH = (screenSize.y - Seisyunhime.worldHeight) / 2;
            GameObject maskParent = new GameObject("OutSideUIMask1");
            GameObject maskChild = new GameObject("OutSideUIMask2");
            PlaneParts parentPlane = maskParent.AddComponent<PlaneParts>();
            PlaneParts childPlane = maskChild.AddComponent<PlaneParts>();

            // Only a diffH of exactly zero selects left and right bars; anything else gives top
            // and bottom bars of the gap height.
            if (diffHandtH == 0) {
                //左右が足りない
                parentPlane.width = childPlane.width = diffWandtW;
                parentPlane.height = childPlane.height = Seisyunhime.worldHeight;
                float posX = Seisyunhime.worldWidth / 2 + diffWandtW / 2;
                maskParent.transform.position = new Vector3(-posX, 0, maskPosZ);
                maskChild.transform.position = new Vector3(posX, 0, maskPosZ);
           } else {
                //上下が足りない
                float posY = Seisyunhime.worldHeight / 2 + diffHandtH/ 2;
                parentPlane.width = childPlane.width = Seisyunhime.worldWidth;
                parentPlane.height = childPlane.height = diffHandtH;
                maskParent.transform.position = new Vector3(0, -posY, maskPosZ);
                maskChild.transform.position = new Vector3(0, posY, maskPosZ);
            }
            maskParent.transform.parent = this.gameObject.transform;
            maskChild.transform.parent = this.gameObject.transform;
        }

	}

    /// <summary>
    /// Outer corners sit at ±baseW, ±baseH (half the screen) and inner corners at the world
    /// rectangle's corners. Both are passed to CreateMesh.createBoxMesh as four-point arrays in
    /// matching order: right-top, right-bottom, left-top, left-bottom.
    /// </summary>
    private GameObject createMaskScreenOutSide(float baseW, float baseH)
    {
        float worldW = Seisyunhime.worldWidth, worldH= Seisyunhime.worldHeight;
        // Negative half-sizes, giving the left and bottom edges of the world rectangle centred at
        // the origin.
        float worldHalfW = -worldW / 2;
        float worldHalfH = -worldH / 2;
        Vector3 leftTop = new Vector3(worldHalfW, worldHalfH + worldH, -1f);
        Vector3 rightTop = new Vector3(worldHalfW + worldW, worldHalfH + worldH, -1f);
        Vector3 leftButtom = new Vector3(worldHalfW, worldHalfH, -1f);
        Vector3 rightButtom = new Vector3(worldHalfW + worldW, worldHalfH, -1f);

        Mesh handMadeMesh = CreateMesh.createBoxMesh(null,
            new Vector3[] { new Vector3( baseW,  baseH, -1f), new Vector3(baseW, -baseH, -1f),
                    new Vector3(-baseW ,baseH, -1f),    new Vector3(-baseW, -baseH, -1f)},
            new Vector3[] { rightTop, rightButtom, leftTop, leftButtom });

        GameObject handMadeObject = new GameObject("outSideMaskObject");

        MeshRenderer meshRenderer = (MeshRenderer)handMadeObject.AddComponent(typeof(MeshRenderer));
        meshRenderer.material = new Material(Shader.Find("Custom/MaskShader"));

        MeshFilter meshFilter = (MeshFilter)handMadeObject.AddComponent(typeof(MeshFilter));
        meshFilter.sharedMesh = handMadeMesh;

        handMadeObject.name = "outSideMaskMesh";

        return handMadeObject;
    }
}
//EOF
