/*
 * Displays a character pose image on a quad mesh, tints it through a material property block and
 * supports timed fades. The texture path is Images/CardNF/, the quality name and a slash, followed
 * by id and the pose id padded to four digits. OnEnable, setupObject and the change methods all
 * request that path through loadTexture. Each request removes this part's earlier pending
 * callbacks, and setTexture ignores a texture whose name no longer matches the current path. Tint
 * flows from FadeCore or setPropertyColor into the property block, and Update reapplies the block
 * to the renderer every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharactorParts : UIParts
{
	public string id;

	public string pose_id;

	public CharactorParts.Quality quality;

	public CharactorParts.FitKind fitKind;

	public bool roll90;

	public float width;

	public float height;

	private MeshRenderer meshRenderer;

	private Material material;

	private Texture2D texture;

	private MaterialPropertyBlock property;

	/// <summary>
	/// True from the moment a load is queued until its callback has installed the texture.
	/// </summary>
	public bool is_load;

	/// <summary>
	/// Tint fed into the _Color property; a fade starts from whatever value this holds.
	/// </summary>
	public Color currentColor = Color.white;

	private Color targetColor;

	public override float getWidth()
	{
		return this.width;
	}

	public override float getHeight()
	{
		return this.height;
	}

	private void loadTexture(string path, DiskClass disk = null)
	{
		if (string.IsNullOrEmpty(this.id))
		{
			return;
		}
		if (disk == null)
		{
			if (GlobalObject.Disk != null)
			{
				disk = GlobalObject.Disk;
			}
			else
			{
				disk = new DiskClass();
			}
		}
		// Removes this part's pending callbacks before queuing, so only the most recent request's
		// callback runs.
		disk.removeAsyncCallbacks(this);
		this.is_load = true;
		disk.LoadTextureAsync(delegate(Texture2D obj)
		{
			if (this.material != null)
			{
				this.material.mainTexture = null;
			}
			// Releases the previous texture through the shared disk before storing the new one.
			if (this.texture != null)
			{
				GlobalObject.Disk.UnloadTexture(this.texture);
				this.texture = null;
			}
			this.texture = obj;
			this.setTexture();
			this.is_load = false;
		}, path, ".png", this);
	}

	private void setTexture()
	{
		// Rejects a texture whose name differs from the current path, for example after the id
		// changed while an older request was in flight; such a texture is stored but neither sized
		// nor shown.
		if (this.texture.name != this.pathString())
		{
			return;
		}
		if (this.fitKind == CharactorParts.FitKind.widthFit)
		{
			this.height = (float)this.texture.height * (this.width / (float)this.texture.width);
		}
		else
		{
			this.width = (float)this.texture.width * (this.height / (float)this.texture.height);
		}
		// Clamp stops edge pixels from wrapping in from the opposite side of the image at the
		// quad's borders.
		this.texture.wrapMode = TextureWrapMode.Clamp;
		if (this.meshRenderer == null || this.material == null)
		{
			this.createMesh(this.texture);
		}
		else
		{
			this.material.mainTexture = this.texture;
		}
	}

	private void createMesh(Texture2D texture)
	{
		if (texture == null)
		{
			return;
		}
		float num = this.width / 2f;
		float num2 = this.height / 2f;
		Vector3[] vertices = new Vector3[]
		{
			new Vector3(num, num2, 0f),
			new Vector3(num, -num2, 0f),
			new Vector3(-num, num2, 0f),
			new Vector3(-num, -num2, 0f)
		};
		Mesh mesh = CreateMesh.createBoxMesh(null, vertices, null, new Vector2[]
		{
			new Vector2(1f, 1f),
			new Vector2(1f, 0f),
			new Vector2(0f, 1f),
			new Vector2(0f, 0f)
		});
		this.meshRenderer = base.gameObject.AddComponent<MeshRenderer>();
		this.material = new Material(Shader.Find("LWF/Normal"));
		this.material.mainTexture = texture;
		this.meshRenderer.material = this.material;
		MeshFilter meshFilter = base.gameObject.AddComponent<MeshFilter>();
		meshFilter.mesh = mesh;
		mesh.name = "card";
		if (this.roll90)
		{
			base.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		}
		// The property block carries _Color so that tint changes need no edit to the material;
		// Update pushes it every frame.
		this.property = new MaterialPropertyBlock();
		this.property.AddColor("_Color", this.currentColor);
		this.meshRenderer.SetPropertyBlock(this.property);
	}

	public static string qualityString(CharactorParts.Quality q)
	{
		switch (q)
		{
		case CharactorParts.Quality.Small:
			return "Small";
		case CharactorParts.Quality.Short:
			return "Short";
		case CharactorParts.Quality.Medium:
			return "Medium";
		case CharactorParts.Quality.Large:
			return "Large";
		case CharactorParts.Quality.Huge:
			return "Huge";
		default:
			return "Small";
		}
	}

	public static string dirString(CharactorParts.Quality q)
	{
		return string.Concat(new string[]
		{
			"Images/CardNF/",
			CharactorParts.qualityString(q),
			"/"
		});
	}

	private string pathString()
	{
		// Example: Medium quality, id 12 and pose_id 3 give Images/CardNF/Medium/120003; a pose id
		// of four or more characters is used unpadded.
		string result = CharactorParts.dirString(this.quality) + this.id + this.pose_id.PadLeft(4, '0');
		return result;
	}

	public void setupObject()
	{
		this.loadTexture(this.pathString(), null);
	}

	public void changeId(string i, bool is_loadTexture = true)
	{
		// Change methods store the value unconditionally and reload unless is_loadTexture is
		// false; unlike CardParts there is no skip-if-unchanged check.
		this.id = i;
		if (is_loadTexture)
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public void changePoseId(string i, bool is_loadTexture = true)
	{
		this.pose_id = i;
		if (is_loadTexture)
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public void changeQuality(CharactorParts.Quality q, bool is_loadTexture = true)
	{
		this.quality = q;
		if (is_loadTexture)
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		this.loadTexture(this.pathString(), null);
	}

	public override void OnDisable()
	{
		base.OnDisable();
		if (this.material != null)
		{
			this.material.mainTexture = null;
		}
		if (this.texture != null)
		{
			GlobalObject.Disk.UnloadTexture(this.texture);
			this.texture = null;
		}
	}

	public void setPropertyColor(Color color)
	{
		this.currentColor = color;
		// Before the mesh exists only currentColor is kept, and createMesh picks it up; afterwards
		// the block is refilled and the next Update applies it.
		if (this.property != null)
		{
			this.property.Clear();
			this.property.AddColor("_Color", this.currentColor);
		}
	}

	private void Update()
	{
		if (this.property != null)
		{
			this.meshRenderer.SetPropertyBlock(this.property);
		}
	}

	private IEnumerator FadeCore(float time)
	{
		float currentTime = 0f;
		Color startColor = this.currentColor;
		// Blends every channel linearly from the starting colour to targetColor. With time 1 and
		// 0.25 s elapsed, a fade out has moved alpha from 1 to 0.75. Mathf.Lerp clamps the
		// fraction at 1, so the final frame lands exactly on the target. The first change comes
		// one frame after start, and a time of zero or less leaves the colour unchanged.
		while (currentTime < time)
		{
			yield return null;
			currentTime += Time.deltaTime;
			float lerp = Mathf.Lerp(0f, 1f, currentTime / time);
			float oneminslerp = 1f - lerp;
			this.currentColor = new Color(Mathf.Clamp(startColor.r * oneminslerp + this.targetColor.r * lerp, 0f, 1f), Mathf.Clamp(startColor.g * oneminslerp + this.targetColor.g * lerp, 0f, 1f), Mathf.Clamp(startColor.b * oneminslerp + this.targetColor.b * lerp, 0f, 1f), Mathf.Clamp(startColor.a * oneminslerp + this.targetColor.a * lerp, 0f, 1f));
			this.setPropertyColor(this.currentColor);
		}
		yield break;
	}

	public void FadeOut(float time)
	{
		// FadeCore is started by name so that StopCoroutine by name can end a running fade first;
		// both fades blend RGB toward white and move only alpha between 0 and 1.
		base.StopCoroutine("FadeCore");
		this.targetColor = new Color(1f, 1f, 1f, 0f);
		base.StartCoroutine("FadeCore", time);
	}

	public void FadeIn(float time)
	{
		base.StopCoroutine("FadeCore");
		this.targetColor = new Color(1f, 1f, 1f, 1f);
		base.StartCoroutine("FadeCore", time);
	}

	public enum Quality
	{
		Small,
		Short,
		Medium,
		Large,
		Huge
	}

	public enum FitKind
	{
		widthFit,
		heightFit
	}
}
