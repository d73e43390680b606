/*
 * Waits in a coroutine until the scene change has finished, then plays the passed movie chain if
 * there is one, and moves to the result scene either way.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 対戦バトル（pvpBattle）。PvpPrepareScene の /api/battle/execute/ の後に入り、シーン遷移が終わったら
/// 渡されたカットインのチェーン（args[3]、あれば）を再生して、結果（args[0]）とデッキ名（args[1]）を持って
/// pvpResult へ進む。
/// </summary>
public class PvpBattleScene : SceneBase
{
	public override void startTo(object[] args)
	{
		base.startTo(args);
		StartCoroutine(play(args));
	}

	private IEnumerator play(object[] args)
	{
		while (Singleton<SceneManager>.instance.isSceneChanging()) {
			yield return null;
		}
		// The chain is optional: with three or fewer args, or a fourth that is not a MovieChainer,
		// the result scene opens at once.
		MovieChainer mm = args.Length > 3 ? args[3] as MovieChainer : null;
		if (mm == null) {
			toResult(args);
		} else {
			mm.Play(() => toResult(args));
		}
	}

	private void toResult(object[] args)
	{
		Singleton<SceneManager>.instance.changeScene("pvpResult", new object[] { args[0], args[1] }, true);
	}
}
