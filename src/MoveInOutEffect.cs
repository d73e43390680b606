/*
 * A scene-change effect that builds a mesh twice the world width with the fade texture and slides
 * its translate object horizontally with iTween, calling func on reciver when the slide ends. The
 * in effect moves it from x = 1.5 × width to -0.5 × width, and the out effect moves it the other
 * way, each over moveTime seconds.
 */
using UnityEngine;

public class MoveInOutEffect : ChangeEffect
{
	private GameObject moveObject;
	public float moveTime = 1.0f;
	
	protected override Material getMaterial()
	{
		return new Material(Shader.Find("LWF/Normal")){ mainTexture = UnityEngine.Resources.Load("Images/fade") as Texture2D };
	}

	protected override Mesh createMesh()
	{
		var width = Seisyunhime.worldWidth;
		var height = Seisyunhime.worldHeight;

		return createMeshBase(width * 2.0f, height, new Vector2[]{
			new Vector2 (2.0f, 1.0f),
			new Vector2 (2.0f, 0.0f),
			new Vector2 (0.0f, 1.0f),
			new Vector2 (0.0f, 0.0f),
		});
	}
	
	public override void inEffectFunc(GameObject reciver, string func, GameObject scene)
	{
		var parts = this.effectParts;
		var translate = parts.getTranslateObject();
		// For a world width of 10, the object starts at x 15 and tweens to -5.
		translate.transform.localPosition = new Vector3(Seisyunhime.worldWidth*1.5f, 0.0f, 0.0f);
		float x = -Seisyunhime.worldWidth*0.5f;
		iTween.MoveTo(translate, iTween.Hash(new object[]{"x", x, "time", moveTime, "oncomplete", func, "oncompletetarget", reciver}));
	}
	
	public override void outEffectFunc(GameObject reciver, string func, GameObject scene)
	{
		var parts = this.effectParts;
		var translate = parts.getTranslateObject();
		translate.transform.localPosition = new Vector3(-Seisyunhime.worldWidth*0.5f, 0.0f, 0.0f);
		float x = Seisyunhime.worldWidth*1.5f;
		iTween.MoveTo(translate, iTween.Hash(new object[]{"x", x, "time", moveTime, "oncomplete", func, "oncompletetarget", reciver}));
	}
}
