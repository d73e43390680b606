/*
 * Shows a Live2D model rendered to a texture on planeObject, with an immediate-mode GUI to switch
 * model files, pick expressions, start motions and loop voices or motions. setModel loads a model
 * and caches its setting, voice paths and expression names, and Update and OnGUI skip
 * model-dependent work while isInitializing is set or no setting exists. getNextMotion walks the
 * motions in group and index order, and both the repeat loop in Update and the motion buttons in
 * OnGUI use it. Awake runs setModel before OnEnable, and setModel creates the texture helper that
 * OnEnable sets up.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Live2DModel))]
public class Live2DModelSample : MonoBehaviour
{

	public GameObject planeObject;
	public Live2DModel l2dModel;

	public string[] modelJsons;

	private ModelSettingJson modelSetting;

	/// <summary>
	/// Priority used for repeat playback. Manual buttons use at least this value and go one higher
	/// than a running motion, so they interrupt while the repeat loop does not.
	/// </summary>
	private int defaultMotionPriority = 2;
	private Live2DToTextureHelper textureHelper;

	private string[] voices;

	private int voiceID = -1;
	private int currentModelJson;
	private bool isInitializing;

	private bool isSpeaking;
	private bool isPlayMotions;

	private int repeatKind;
	private string[] repaetList = new string[]{"None", "Voice", "Motion"};

	private string currentMotionTag;
	private int currentMotionNo;
	/// <summary>
	/// Queue entry number reported back by startMotion's callback; it stays -1 until a motion has
	/// started.
	/// </summary>
	private int currentMotionQueueEntNo = -1;

	private Vector2 expressionsScrollPosition;
	public int currentExpression = -1;
	private string[] expressions;

	private Vector2 motionsScrollPosition;

	private Vector2 modelJsonsScrollPosition;

	private AudioClip currentVoice;
	private string currentMotionName;

	void Awake()
	{
		createUIMask();

		if (l2dModel != null && modelJsons.Length > 0)
		{
			l2dModel.isAcceleration = false;
			l2dModel.isEyeTarget = false;
			
			// Path pattern is live2d/<name>/<name>.model.json, so an entry foo loads
			// live2d/foo/foo.model.json.
			currentModelJson = 0;
			string json = modelJsons[currentModelJson];
			setModel("live2d/" + json + "/" + json + ".model.json");
		}
	}

	void OnEnable()
	{
		// Renders the model into a 1024 by 1024 texture shown on planeObject. textureHelper exists
		// only if setModel ran in Awake.
		textureHelper.setup(l2dModel, 1024, 1024);
		planeObject.renderer.material.mainTexture = textureHelper.getTexture();
	}

	void OnDisable()
	{
		textureHelper.releaseTexture();
	}

	void Update()
	{
		if (isInitializing || modelSetting == null)
			return;

		// スピーキング
		if (isSpeaking && !l2dModel.speakingp() && voices.Length > 0)
		{
			// Cycles through voices with wrap-around: with three voices the index goes -1, 0, 1,
			// 2, 0. A new clip is requested only after the previous one has stopped.
			if (voiceID + 1 < voices.Length)
				voiceID++;
			else
				voiceID = 0;

			FileManager.loadAssetsSound(voices[voiceID], delegate(AudioClip clip){
				l2dModel.playVoice(clip);
			});
		}

		// モーション
		if (isPlayMotions && !l2dModel.speakingp())
		{
			// A new motion is chosen only after the current queue entry has finished. After the
			// last motion getNextMotion returns null, so the next frame passes null and restarts
			// at the first group.
			if (!l2dModel.motionPlayingp(currentMotionQueueEntNo))
			{
				currentMotionTag = getNextMotion(currentMotionTag, ref currentMotionNo);
				if (currentMotionTag != null)
					l2dModel.startMotion(currentMotionTag, currentMotionNo, defaultMotionPriority,
				                     delegate(int mqen){ currentMotionQueueEntNo = mqen; }, false);
			}
		}
	}

	void OnGUI()
	{
		GUILayout.Width(200);
		GUILayout.Space(5);

		// ModelJson change
		GUILayout.BeginVertical("Box");
		if (modelJsons.Length > 0)
		{
			modelJsonsScrollPosition = GUILayout.BeginScrollView(modelJsonsScrollPosition, GUILayout.Width(200), GUILayout.Height(50));
			int jsonNo = GUILayout.SelectionGrid(currentModelJson, modelJsons, 3);
			GUILayout.EndScrollView();
			
			if (currentModelJson != jsonNo)
			{
				currentModelJson = jsonNo;
				string model = modelJsons[currentModelJson];
				setModel("live2d/" + model + "/" + model + ".model.json");
			}
		}
		GUILayout.EndVertical();

		if (isInitializing || modelSetting == null)
			return;

		// build info
		GUILayout.BeginVertical("Box");
		if (l2dModel.speakingp())
			GUILayout.Label("Voice : " + currentVoice.name);
		else
			GUILayout.Label("Voice : ");
		if (currentMotionTag != null &&
		    l2dModel.motionPlayingp(currentMotionQueueEntNo))
			GUILayout.Label("Motion :" + currentMotionName);
		else
			GUILayout.Label("Motion :");
		GUILayout.EndVertical();

		// repeat setting
		GUILayout.BeginVertical("Box");
		GUILayout.Label(StringDataUTF16.repeatSetting);
		repeatKind = GUILayout.SelectionGrid(repeatKind, repaetList, 3);
		switch(repeatKind)
		{
		case 0:
			isSpeaking = isPlayMotions = false;
			break;
		case 1:
			isSpeaking = true;
			isPlayMotions = false;
			break;
		case 2:
			isSpeaking = false;
			isPlayMotions = true;
			break;
		}
		GUILayout.EndVertical();
		
		// expression
		GUILayout.BeginVertical("Box");
		if (expressions.Length > 0)
		{
			GUILayout.Label(StringDataUTF16.expressions);
			expressionsScrollPosition = GUILayout.BeginScrollView(expressionsScrollPosition, GUILayout.Width(200), GUILayout.Height(80));
			int expNo = GUILayout.SelectionGrid(currentExpression, expressions, 2);
			GUILayout.EndScrollView();
			if (currentExpression != expNo)
			{
				currentExpression = expNo;
				Debug.Log (" === setExpression : " + expressions[expNo]);
				l2dModel.setExpression(expressions[expNo]);
			}
		}
		GUILayout.EndVertical();

		// motion
		GUILayout.BeginVertical("Box");
		GUILayout.Label(StringDataUTF16.motions);
		motionsScrollPosition = GUILayout.BeginScrollView(motionsScrollPosition, GUILayout.Width(200), GUILayout.Height(80));
		int motionNo = -1;
		string motionKind = getNextMotion(null, ref motionNo);
		while (motionKind != null)
		{
			if (GUILayout.Button(motionKind + "[" + motionNo + "]"))
			{
				// With defaultMotionPriority 2, a running priority of 0 or 1 gives 2 and a running
				// priority of 2 gives 3, so the button always outranks what is playing.
				int priority = l2dModel.getMotionManager().getCurrentPriority();
				if (priority >= defaultMotionPriority)
					priority = priority + 1;
				else
					priority = defaultMotionPriority;

				currentMotionTag = motionKind;
				currentMotionNo = motionNo;
				l2dModel.startMotion(motionKind, motionNo, priority,
				                     delegate(int mqen){ currentMotionQueueEntNo = mqen; }, false);
			}

			motionKind = getNextMotion(motionKind, ref motionNo);
		}
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
	}

	#region protected method

	private void setModel(string model)
	{
		// Set first so Update and OnGUI return early while the setting, voices and expressions are
		// being replaced.
		isInitializing = true;

		l2dModel.load(model);
		modelSetting = l2dModel.getModelSetting();

		List<string> voicesList = new List<string>();
		// Collects the sound path of every motion that has one, in group order. If no motion has
		// sound, voices is empty and Update skips voice playback.
		foreach (string group in modelSetting.getMotionGroupNames())
		{
			for (int no=0; no<modelSetting.getMotionNum(group); no++)
			{
				string voice = modelSetting.getMotionSound(group, no);
				if (voice != null)
					voicesList.Add(voice);
			}
		}
		voices = voicesList.ToArray();

		expressions = modelSetting.getExpressionNames();

		// One helper serves every model: the model component stays the same, so OnEnable's setup and
		// its binding to planeObject keep working after a model change.
		if (textureHelper == null)
			textureHelper = new Live2DToTextureHelper();
		
		isInitializing = false;
	}

	/// <summary>
	/// Returns the motion after (tag, no) and updates no. With groups idle (2 motions) and tap (1):
	/// null gives idle/0, idle/1 follows idle/0, tap/0 follows idle/1, and tap/0 gives null with no
	/// = -1. An unknown tag restarts at the first group.
	/// </summary>
	private string getNextMotion(string tag, ref int no)
	{
		var motionGroups = modelSetting.getMotionGroupNames();

		if (motionGroups == null)
			return null;

		if (tag == null || !modelSetting.existMotion(tag))
		{
			tag = motionGroups[0];
			no = 0;
		}
		else
		{
			int motionNum = modelSetting.getMotionNum(tag);
			if (no + 1 < motionNum)
			{
				no = no + 1;
			}
			else
			{
				int i;
				for(i=0; i<motionGroups.Length; i++)
				{
					if (motionGroups[i] == tag)
						break;
				}

				if (i + 1 < motionGroups.Length)
				{
					tag = motionGroups[i+1];
					no = 0;
				}
				else
				{
					tag = null;
					no = -1;
				}
			}
		}

		return tag;
	}

	private void live2DMotionCallback(Live2DMotionKind motionKind)
	{
		// Keeps the text after the last slash, so a/b/c.mtn gives c.mtn. A path without a slash is
		// kept whole, because LastIndexOf returns -1.
		currentMotionName = motionKind.file.Substring(motionKind.file.LastIndexOf('/') + 1);
	}

	private void live2DVoiceCallback(AudioClip audioClip)
	{
		currentVoice = audioClip;
	}

	private void createUIMask()
	{
		// Live2Dモデルは描画範囲が画面からはみ出すので、それを防ぐためのマスク表示
		Vector3 cameraP3 = Camera.main.transform.position;
		float zDepth = cameraP3.z + 10f;		// 最背面
		// Converts 220 screen pixels into world units: on an 1100-pixel-wide screen showing 10
		// world units, maskWidth is 2.
		float maskWidth = 220f / Screen.width * Seisyunhime.getScreenWorldSize().x;
		GameObject gobj1 = new GameObject("OutSideUIMask1");
		GameObject gobj2 = new GameObject("OutSideUIMask2");
		PlaneParts parts1 = gobj1.AddComponent<PlaneParts>();
		PlaneParts parts2 = gobj2.AddComponent<PlaneParts>();
		parts1.width = parts2.width = maskWidth;
		parts1.height = parts2.height = Seisyunhime.worldHeight;
		// Centres each mask half its width in from the screen edge, so both sit flush with the
		// edges. With the numbers above, gapX is 4.
		float gapX = Seisyunhime.getScreenWorldSize().x / 2 - maskWidth / 2;
		gobj1.transform.position = new Vector3(-gapX, 0, zDepth);
		gobj2.transform.position = new Vector3(gapX, 0, zDepth);
		gobj1.transform.parent = gameObject.transform;
		gobj2.transform.parent = gameObject.transform;
	}
#endregion
}

/// <summary>
/// UI labels for OnGUI: repeat playback without interruption, expressions, and motions that
/// interrupt.
/// </summary>
public static class StringDataUTF16
{
	public static string repeatSetting = "連続再生設定(割り込み無し)";
	public static string expressions = "表情(expressions)";
	public static string motions = "モーション(割り込み再生)";
}
