/*
 * Shows a card or build-up material image on a quad mesh built on this object, fetching the
 * texture asynchronously through the disk loader. pathString builds the image path from id,
 * cardType, quality and rank. OnEnable and the change methods pass that path to loadTexture, whose
 * callback hands the texture to setTexture; setTexture sizes the part and either creates the mesh
 * on first use or swaps the material texture afterwards. The is_change flag is set by a change
 * method only when a value actually differs, and it lets loadTexture skip a reload while a texture
 * is already shown. OnDisable and OnDestroy detach and unload the texture.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values for cardType: pathString resolves TYPE_CARD through MCard and any other value through
/// MBuildupMaterial.
/// </summary>
public class CardType
{
	public const int TYPE_CARD = 0;
	public const int TYPE_BUILDUP_MATERIAL = 1;
}
public class CardParts : UIParts
{
	[HideInInspector]
	public CardPartsMoveEnd hookMoveEnd;

	public string id;

	public CardParts.Rank rank;

	public CardParts.Quality quality;

	public CardParts.FitKind fitKind;

	public bool roll90;

	public float width;

	public float height;

	public UIParts tapEventSendTarget;

	public bool createTopCamera;

	public int cardType;

	private MeshRenderer meshRenderer;

	private Material material;

	private Texture2D texture;

	private bool is_change;

	/// <summary>
	/// Maps external rank ids 1 to 5 onto the enum; changeRank(int) falls back to Rank1 for any id
	/// not in this table.
	/// </summary>
	private static Dictionary<int, CardParts.Rank> rankIDToRank = new Dictionary<int, CardParts.Rank>
	{
		{
			1,
			CardParts.Rank.Rank1
		},
		{
			2,
			CardParts.Rank.Rank2
		},
		{
			3,
			CardParts.Rank.Rank3
		},
		{
			4,
			CardParts.Rank.Rank4
		},
		{
			5,
			CardParts.Rank.Rank5
		}
	};

	/// <summary>
	/// One-to-one lookup from Quality to the ImageSize passed to GetImagePath; pathString indexes
	/// it directly, so every Quality value needs an entry.
	/// </summary>
	private static Dictionary<CardParts.Quality, ImageSize> qualityToImageSize = new Dictionary<CardParts.Quality, ImageSize>
	{
		{
			CardParts.Quality.Small,
			ImageSize.Small
		},
		{
			CardParts.Quality.Short,
			ImageSize.Short
		},
		{
			CardParts.Quality.Medium,
			ImageSize.Medium
		},
		{
			CardParts.Quality.Large,
			ImageSize.Large
		},
		{
			CardParts.Quality.Huge,
			ImageSize.Huge
		}
	};

	private bool isOnFinger;

	private Color oldColor;

	private Transform parent;

	private int layer;

	private float oldZ;

	[HideInInspector]
	public CardParts.Status status;

	public override float getWidth()
	{
		return this.width;
	}

	public override float getHeight()
	{
		return this.height;
	}

	public override void awakeInit()
	{
		if (this.createTopCamera)
		{
			// When createTopCamera is set, asks RenderManager for upper render data and moves this
			// object onto the returned layer inside the callback.
			Singleton<RenderManager>.instance.createUpperRenderData(base.gameObject, delegate(RenderData rd)
			{
				UpperRenderData upperRenderData = rd as UpperRenderData;
				UIParts.setLayer(base.gameObject, upperRenderData.layer);
				return true;
			}, null);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// An id that is null or empty yields an empty path, so a part without an id loads nothing
		// when enabled.
		if (!string.IsNullOrEmpty(this.pathString()))
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
		// Removes this part's pending async callbacks before releasing the texture, so a load
		// finishing after disable is not applied here.
		GlobalObject.Disk.removeAsyncCallbacks(this);
		if (this.meshRenderer != null)
		{
			this.material.mainTexture = null;
		}
		if (this.texture != null)
		{
			GlobalObject.Disk.UnloadTexture(this.texture);
			this.texture = null;
		}
	}

	private void OnDestroy()
	{
		if (this.meshRenderer != null)
		{
			this.material.mainTexture = null;
		}
		if (this.texture != null)
		{
			GlobalObject.Disk.UnloadTexture(this.texture);
			this.texture = null;
		}
	}

	private void loadTexture(string path, DiskClass disk = null)
	{
		if (string.IsNullOrEmpty(this.id))
		{
			return;
		}
		// Skips the request when a texture is already shown and no change method has marked a
		// difference; setupObject forces a load by setting is_change first.
		if (this.meshRenderer != null && this.texture != null && !this.is_change)
		{
			return;
		}
		// Uses the shared disk, or a fresh DiskClass when none exists.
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
		disk.LoadTextureAsync(delegate(Texture2D obj)
		{
			// The callback clears the material and unloads the previous texture only once the
			// replacement has arrived, then installs the new one.
			if (this.meshRenderer != null)
			{
				this.material.mainTexture = null;
			}
			if (this.meshRenderer != null && this.texture != null)
			{
				disk.UnloadTexture(this.texture);
				this.texture = null;
			}
			this.setTexture(obj);
		}, path, ".png", this);
		// Cleared right after queuing, not in the callback, so once a texture is shown further
		// calls are skipped until a change sets the flag again.
		this.is_change = false;
	}

	private void setTexture(Texture2D tex)
	{
		this.texture = tex;
		// Keeps the image aspect ratio by fixing one side: with widthFit, width 200 and a 512x724
		// texture, height becomes 724 * (200 / 512) = 282.8125. heightFit fixes height and derives
		// width instead.
		if (this.fitKind == CardParts.FitKind.widthFit)
		{
			this.height = (float)this.texture.height * (this.width / (float)this.texture.width);
		}
		else
		{
			this.width = (float)this.texture.width * (this.height / (float)this.texture.height);
		}
		// The mesh is built only for the first texture; later textures only replace the material
		// texture, and the quad keeps the vertex size computed then.
		if (this.meshRenderer == null)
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
		// Vertices are the four corners of a width by height rectangle centred on the origin, and
		// the UVs map each corner to the matching texture corner.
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
		// roll90 turns the whole object a quarter turn about Z, so width and height appear swapped
		// on screen.
		if (this.roll90)
		{
			base.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		}
	}

	public static string rankString(CardParts.Rank r)
	{
		// Every enum value has a case; the default only handles integers cast outside the enum,
		// and qualityString below follows the same pattern.
		switch (r)
		{
		case CardParts.Rank.Rank1:
			return "_r1";
		case CardParts.Rank.Rank2:
			return "_r2";
		case CardParts.Rank.Rank3:
			return "_r3";
		case CardParts.Rank.Rank4:
			return "_r4";
		case CardParts.Rank.Rank5:
			return "_r5";
		default:
			return "_r1";
		}
	}

	public static string qualityString(CardParts.Quality q)
	{
		switch (q)
		{
		case CardParts.Quality.Small:
			return "Small";
		case CardParts.Quality.Short:
			return "Short";
		case CardParts.Quality.Medium:
			return "Medium";
		case CardParts.Quality.Large:
			return "Large";
		case CardParts.Quality.Huge:
			return "Huge";
		default:
			return "Small";
		}
	}

	private string pathString()
	{
		string result = string.Empty;
		if (!string.IsNullOrEmpty(this.id))
		{
			if (this.cardType == CardType.TYPE_CARD)
			{
				// int.Parse throws if id is not a decimal integer.
				MCard single = MCard.Get(int.Parse(this.id));
				// Rank is zero-based while GetImagePath takes a one-based rank, so Rank3 (value 2)
				// passes 3.
				result = single.GetImagePath(CardParts.qualityToImageSize[this.quality], (int)(this.rank + 1));
			}
			else
			{
				MBuildupMaterial mBuildupMaterial = new MBuildupMaterial(int.Parse(this.id));
				result = mBuildupMaterial.GetImagePath(CardParts.qualityToImageSize[this.quality]);
			}
		}
		return result;
	}

	public void setupObject()
	{
		this.is_change = true;
		this.loadTexture(this.pathString(), null);
	}

	public void changeRank(CardParts.Rank r, bool is_loadTexture = true)
	{
		// Each change method marks is_change only when the value differs. Pass is_loadTexture
		// false to batch several changes, then make one final call with loading on, or call
		// setupObject; the flag stays set until loadTexture runs.
		if (this.rank != r)
		{
			this.is_change = true;
		}
		this.rank = r;
		if (is_loadTexture)
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public void changeRank(int rank_id, bool is_loadTexture = true)
	{
		CardParts.Rank r;
		if (!CardParts.rankIDToRank.TryGetValue(rank_id, out r))
		{
			r = CardParts.Rank.Rank1;
		}
		this.changeRank(r, is_loadTexture);
	}

	public void changeId(string i, bool is_loadTexture = true)
	{
		if (this.id != i)
		{
			this.is_change = true;
		}
		this.id = i;
		if (is_loadTexture)
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public void changeQuality(CardParts.Quality q, bool is_loadTexture = true)
	{
		if (this.quality != q)
		{
			this.is_change = true;
		}
		this.quality = q;
		if (is_loadTexture)
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public void changeType(int type, bool is_loadTexture = true)
	{
		if (this.cardType != type)
		{
			this.is_change = true;
		}
		this.cardType = type;
		if (is_loadTexture)
		{
			this.loadTexture(this.pathString(), null);
		}
	}

	public override bool onSingleTap(Vector2 pos)
	{
		Debug.Log("onSingleTap()");
		UIEvent uIEvent = UIEvent.create(UIEvent.Kind.singleTap, this, null);
		if (this.tapEventSendTarget != null)
		{
			// Forwards the tap to the e_hideLargeCard handlers of tapEventSendTarget; the method
			// always returns false.
			this.tapEventSendTarget.sendMessageAll("e_hideLargeCard", uIEvent);
		}
		return false;
	}

	public enum Rank
	{
		Rank1,
		Rank2,
		Rank3,
		Rank4,
		Rank5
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

	public enum Status
	{
		none,
		drag,
		fling
	}
}
