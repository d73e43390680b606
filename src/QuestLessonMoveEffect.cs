/*
 * Moves an LWF effect from its home position to a given point over half a second, then hides it
 * and puts it back for reuse; Pause and Resume freeze both the tween and the LWF animation.
 */
using UnityEngine;

public class QuestLessonMoveEffect : MonoBehaviour
{
	public LWFParts effectParts;
	Vector3 originPos;
	private bool is_pause = false;

	void Awake() {
		// The position at Awake is the home every move starts from and returns to.
		originPos = effectParts.transform.position;
		effectParts.gameObject.SetActive( false );
		is_pause = false;
	}

	// データリセット エフェクトを消すくらいか
	public void ResetEffect() {
		// iTween calls this by name when a move ends; resuming first keeps is_pause from staying
		// true on a reused effect.
		Resume();
		effectParts.gameObject.transform.position = originPos;
		effectParts.gameObject.SetActive( false );
	}

	// ポーズ
	public void Pause() {
		if( is_pause == true )
			return;

		if( this.effectParts != null ) {
			iTween.Pause( effectParts.gameObject );
			this.effectParts.lwfObject.Pause();

			is_pause = true;
		}
	}

	// 再開
	public void Resume() {
		if( is_pause == false )
			return;

		if( this.effectParts != null ) {
			iTween.Resume( effectParts.gameObject );
			this.effectParts.lwfObject.Resume();

			is_pause = false;
		}
	}

	// エフェクト移動
	public void MoveEffect(float x,float y)
	{
		if( effectParts != null) {
			effectParts.gameObject.SetActive( true );
			effectParts.gameObject.transform.position = originPos;
			iTween.MoveTo(effectParts.gameObject, iTween.Hash("x", x, "y", y, "time" , 0.5f, "oncomplete", "ResetEffect", "oncompletetarget", gameObject, "EaseType", iTween.EaseType.linear));
		}
	}
}
