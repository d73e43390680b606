/*
 * Draws a flat background image: the PNG named by Name is loaded from disk, wrapped in a quad the
 * size of the texture in pixels, and drawn every frame with the LWF/Normal shader, centred on the
 * object. OnDisable hands the texture back to the disk loader and OnEnable loads it again, so the
 * image is held only while the component is enabled.
 */
using UnityEngine;

/**
 * 背景シーン
 */
[ExecuteInEditMode]
public class BackgroundScript : MonoBehaviour {
	public Texture2D texture;
	private Mesh mesh;
	private Material material;
	private Vector3 texturePosition;

	public string Name = string.Empty;

	private GameObject parentGameObject;

	public string TexturePath { get { return string.Format("{0}.png", Name); } }

	private void Awake() {
		/**
		 * 建物画像をロード
		 */
		texture = GlobalObject.Disk.LoadTexture(Name, ".png", false);
		setTextureParameter();
	}

	private void OnDisable() {
		if (material != null && material.mainTexture != null) {
			material.mainTexture = null;
		}
		if (texture != null) {
			GlobalObject.Disk.UnloadTexture(texture);
			texture = null;
		}
	}

	private void OnEnable() {
		// Right after Awake both are set and nothing is reloaded; after OnDisable the texture is
		// null and gets loaded again.
		if (texture == null || material.mainTexture == null) {
			texture = GlobalObject.Disk.LoadTexture(Name, ".png", false);
			setTextureParameter();
		}
	}

	private void Update() {
		Vector3 vector = new Vector3(
			texturePosition.x + transform.position.x,
			texturePosition.y + transform.position.y,
			texturePosition.z + transform.position.z);

		Graphics.DrawMesh(mesh, vector, Quaternion.identity, material, gameObject.layer);
	}

	/**
	 * 建物画像のパラメータを設定する
	 */
	private void setTextureParameter() {
		if (texture == null) {
			return;
		}
		int width = texture.width;
		int height = texture.height;

		mesh = new Mesh();
		mesh.vertices = new Vector3[] {
			new Vector3(width, height, 0),
			new Vector3(width, 0, 0),
			new Vector3(0, height, 0),
			new Vector3(0, 0, 0)
		};
		mesh.uv = new Vector2[] {
			new Vector2(1, 1),
			new Vector2(1, 0),
			new Vector2(0, 1),
			new Vector2(0, 0)
		};
		mesh.triangles = new int[] {
			0, 1, 2,
			2, 1, 3
		};
		mesh.RecalculateNormals();

		material = new Material(Shader.Find("LWF/Normal"));
		material.mainTexture = texture;

		// Centres the quad on the transform: a 640x480 texture is offset by (-320, -240), at the
		// depth given by Calc.BackgroundZ.
		texturePosition = new Vector3(-width / 2, -height / 2, Calc.BackgroundZ);
	}
}
