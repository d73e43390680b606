/*
 * Draws a quad at z = 10, tinted with a color or showing a texture. Awake adds the MeshRenderer,
 * the MeshFilter and a color-only material, and the later setters reuse them, so they depend on
 * Awake having run. The held texture is unloaded through GlobalObject.Disk when ChangeTexture
 * replaces it or the object is destroyed.
 */
using UnityEngine;

public class LoadingBackGround : MonoBehaviour {

	private MeshRenderer meshRenderer;
	private Material material;

	public Color m_color=new Color(0.0f,0.0f,0.0f,0.5f);

	private Texture2D setTexture;

	void Awake(){
		float w = Seisyunhime.worldWidth*2;
		float h = Seisyunhime.worldHeight*2;

		// Corners sit at twice the world width and height from the center, with (w,h) mapped to UV
		// (1,1).
		Mesh mesh = CreateMesh.createBoxMesh(null,
		                                     new Vector3[]{new Vector3(w,h,10),
			new Vector3(w,-h,10),
			new Vector3(-w,h,10),
			new Vector3(-w,-h,10)
		},null,new Vector2[]{
			new Vector2(1,1),new Vector2(1,0),
			new Vector2(0,1),new Vector2(0,0)
		});
		meshRenderer=this.gameObject.AddComponent<MeshRenderer>();
		material = new Material(Shader.Find("Custom/ColorOnly"));
		material.color = m_color;
		meshRenderer.material = material;
		MeshFilter meshFilter = this.gameObject.AddComponent<MeshFilter>();

		meshFilter.mesh = mesh;
		mesh.name = "loading_back";
	}

	public void SetBackground(Color color){
		meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
		material = new Material(Shader.Find("Custom/ColorOnly"));
		m_color=color;
		material.color = color;
		meshRenderer.material = material;
	}

	public void SetColor(Color color){
		m_color=color;
		// The property block overrides _Color on this renderer without creating a material.
		var block = new MaterialPropertyBlock();
		block.Clear();
		block.AddColor("_Color", color );
		meshRenderer.SetPropertyBlock(block);
	}

	public void SetBackground(Texture2D tex){
		setTexture=tex;
		meshRenderer = this.gameObject.GetComponent<MeshRenderer>();
		material = new Material(Shader.Find("LWF/Normal"));
		material.mainTexture = tex;
		meshRenderer.material = material;
		// Integer division means a 1025-pixel-wide texture gives w = 512 and a 1024-unit quad.
		float w = tex.width/2;
		float h = tex.height/2;
		
		Mesh mesh = CreateMesh.createBoxMesh(null,
		                                     new Vector3[]{new Vector3(w,h,10),
			new Vector3(w,-h,10),
			new Vector3(-w,h,10),
			new Vector3(-w,-h,10)
		},null,new Vector2[]{
			new Vector2(1,1),new Vector2(1,0),
			new Vector2(0,1),new Vector2(0,0)
		});
		MeshFilter  meshFilter = this.gameObject.GetComponent<MeshFilter>();
		
		meshFilter.mesh = mesh;
		mesh.name = "loading_back";
	
	}

	public void ChangeTexture(Texture2D tex){
		// The mesh keeps the size set by SetBackground.
		GlobalObject.Disk.UnloadTexture(setTexture);
		this.setTexture=tex;
		this.material.mainTexture=tex;
	}
	
	void OnDestroy(){
		GlobalObject.Disk.UnloadTexture(setTexture);
		setTexture=null;
	}
}
