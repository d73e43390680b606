/*
 * Test driver that loads a Live2D model from modelJsons and steps through models, expressions and
 * the motion group given to the random-motion component, all in response to UI events. Model
 * loading at Start and model stepping are skipped unless isActive is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Live2DTest : MonoBehaviour, UIReceiver
{
	public Live2DModel l2dModel;
	public Live2DRandomMotion randomMotion;
	public TextAsset[] modelJsons;
	public string[] expressions;
	public int currentExpression;
	public bool isActive = false;
	public List<string> timeMotions = new List<string>();
	public int currentTimeMotionNo = -1;

	private int modelId;

	private bool setL2DModel(int id)
	{
		// An out-of-range id returns false and changes nothing, so the callers keep modelId as it
		// is.
		if (id < 0 || modelJsons.Length <= id)
			return false;

		// 今のテンションモーショングループを破棄
		if (randomMotion != null && timeMotions.Count > 0 && currentTimeMotionNo != -1)
		{
			// The old group is removed before loading, so the random-motion component does not
			// keep a tag from the previous model.
			randomMotion.removeMotionTag(timeMotions[currentTimeMotionNo]);
		}

		l2dModel.load(modelJsons[id]);

		var modelSetting = l2dModel.getModelSetting();
		expressions = modelSetting.getExpressionNames();
		currentExpression = -1;

		if (randomMotion != null)
		{
			timeMotions = new List<string>();
			foreach (var tag in modelSetting.getMotionGroupNames())
			{
				// Every group except random and idle becomes selectable. The first one is
				// registered at once, and -1 marks that there is none.
				if (tag != "random" && tag != "idle")
					timeMotions.Add(tag);
			}

			if (timeMotions.Count > 0)
			{
				currentTimeMotionNo = 0;
				randomMotion.addMotionTag(timeMotions[currentTimeMotionNo]);
			}
			else
			{
				currentTimeMotionNo = -1;
			}
		}

		return true;
	}

	void Start()
	{
		if (!isActive)
			return;

		setL2DModel(0);
	}

	private void e_connectGreetingBT(UIEvent ev)
	{
		if (!isActive)
			return;

		// modelId moves only when the load succeeded, so stepping below 0 or past the last entry
		// leaves it unchanged.
		if (setL2DModel(modelId - 1))
			modelId--;
	}
	
	private void e_connectFriendBT(UIEvent ev)
	{
		if (!isActive)
			return;

		if (setL2DModel(modelId + 1))
			modelId++;
	}

	private void e_connectInvitationBT(UIEvent ev)
	{
		// 表情
		if (expressions.Length == 0)
			return;

		// Wraps to 0 after the last name. Starting from -1, the first press sets expressions[0].
		if (currentExpression + 1 < expressions.Length)
			currentExpression++;
		else
			currentExpression = 0;

		l2dModel.setExpression(expressions[currentExpression]);
	}

	private void e_connectGuildBT(UIEvent ev)
	{
		// テンションモーション
		if (randomMotion != null && timeMotions.Count > 0 && currentTimeMotionNo != -1)
		{
			randomMotion.removeMotionTag(timeMotions[currentTimeMotionNo]);
			// Swaps the registered group for the next one, wrapping to the first group after the
			// last.
			if (currentTimeMotionNo + 1 < timeMotions.Count)
				currentTimeMotionNo++;
			else
				currentTimeMotionNo = 0;
			randomMotion.addMotionTag(timeMotions[currentTimeMotionNo]);
			Debug.Log(" == Change random motion to : " + timeMotions[currentTimeMotionNo]);
		}
	}

	void live2DRandomMotionCallback_test(Live2DMotionKind motion)
	{
		Debug.Log(" == random motion : " + motion.tag + "[" + motion.no + "] : " + motion.file);
	}

	void live2DMotionCallback_test(Live2DMotionKind motionKind)
	{
		Debug.Log(" == Live2D motion : " + motionKind.tag + "[" + motionKind.no + "] : " + motionKind.file);
	}

	void live2DVoiceCallback_test(AudioClip audioClip)
	{
		Debug.Log(" == Live2D voice : " + audioClip.name);
	}

	public void UIReceiverReset()
	{

	}

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}
}
