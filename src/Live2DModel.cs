/*
 * Loads a Live2D model from a JSON setting, given as a TextAsset, an asset path or a character id,
 * and drives it every frame as a Unity component. Loading goes through loadOthers, which builds
 * the model, its textures, expressions, physics, pose, layout matrix, initial parameters and tap
 * reaction areas in that order. Each Update feeds the gaze drag, accelerometer and lip-sync values
 * into base-class state; update then layers motions, blinking, expressions, breathing and physics
 * onto the model parameters, and draw renders through the layout matrix. Touch handlers turn input
 * into gaze targets or reaction motions, and textures are dropped on disable and reloaded on
 * enable.
 */
using UnityEngine;
using System.Collections.Generic;
using live2d;

/// Live2Dのモデルをロードして表示するサンプル

public class Live2DModel : BaseModelUnity {

	public TextAsset modelJsonFile;			// モデルセッティングファイル(in Unity)
    public float width;
    public float height;
    public bool  isReactionsNotRemove;				// リアクションを徐去しない(シーン切り替え等で、スクリプトを再利用してモデルを再読込するための対応)
    public bool  isAcceleration = true;				// 加速度センサーの有効/無効
    public bool  isEyeTarget    = true;				// 視線を向ける
    public GameObject callbackObject;				// コールバックの受け取り先
    public string motionCallbackFunc = "live2DMotionCallback";
    public string voiceCallbackFunc = "live2DVoiceCallback";
    public Texture2D[] textures;
    /// <summary>
    /// Position in the model canvas's 0..1 coordinates that touches are measured against in
    /// toEyeTargetX/Y; loadOthers overwrites it from the setting.
    /// </summary>
    public Vector2 eyeCenterPosition;
    /// <summary>
    /// Filled by loadReactions and addReactionRect; onSingleTap tests every entry.
    /// </summary>
    public List<ReactionRect> reactions;

    /// <summary>
    /// Half the plane size, used by updateTouchPos to shift plane-centred input into a 0..1 range.
    /// </summary>
    private float planeOffsetX, planeOffsetY;
    private float planeWidth, planeHeight;
	private ModelSettingJson modelSetting;			// モデル設定データ
	/// <summary>
	/// The fixed seed gives the same sequence of random idle and reaction choices on every run.
	/// </summary>
	private System.Random rand = new System.Random(1000);			// ランダム表示の調整用
	/// <summary>
	/// Set by initLayout at load time and multiplied under the object's transform in draw.
	/// </summary>
	private Matrix4x4 m1;							// レイアウト用の行列
	private AccelHelper accelHelper;
	private L2DTargetPoint eyeTarget;		// 視線を向けるか否か
	private LipSyncHelper lipSyncHelper;		// リップシンクを行うか否か
    /// <summary>
    /// Loop flag of the most recently started motion; it keeps blinking on in update and makes
    /// motionPlayingp return false.
    /// </summary>
    private bool is_loop = false;
    /// <summary>
    /// Path last loaded through load(int, int); release clears it.
    /// </summary>
    private string loaded_path = string.Empty;
    private Vector2 touchPos_onPlane = new Vector2();
    private Vector2 touchPos_onModelCanvas01 = new Vector2();

    // コンストラクタ
    public Live2DModel()
        : base()
	{}

    // Awake is called when the script instance is being loaded.
    public override void Awake() {
        base.Awake();

        // ライブラリの初期化
        Live2D.init();

        // Awake runs before Start, so the plane sizes come from the width and height set before
        // any model loads.
        createPlaneData();

        // リップシンクを行う(リップシンクのデータがない場合は口が動かないだけで動作に問題はありません)
        lipSync = true;

        // Acceleration
        eyeTarget = new L2DTargetPoint();
        eyeBlink = new L2DEyeBlink();
        accelHelper = new AccelHelper();
        lipSyncHelper = new LipSyncHelper();
    }

    /// <summary>
    /// initLayout reads the plane sizes only during a load, so calling this after loading changes
    /// touch mapping but not the layout matrix until the next load.
    /// </summary>
    public void setPlane(float w, float h) {
        this.width = w;
        this.height = h;
        createPlaneData();
    }

    /// <summary>
    /// Example: width 4 and height 3 give offsets 2 and 1.5, so input x from -2 to 2 maps to 0..1
    /// in updateTouchPos.
    /// </summary>
    private void createPlaneData() {
        planeOffsetX = width/2;
        planeOffsetY = height/2;
        planeWidth = width;
        planeHeight = height;
    }

	// Use this for initialization
	void Start ()
    {
		// With no asset assigned nothing is loaded here; a load overload can be called later.
		if(modelJsonFile != null) {
			load(modelJsonFile);
		}
	}

	// Update is called once per frame
	void Update ()
    {
        // Acceleration

        // 自動マウスドラッグを行う場合
        if(isEyeTarget) {
            // The target point is advanced once per frame and its position becomes the drag value
            // that update turns into head and eyeball angles.
            eyeTarget.update();
            setDrag(eyeTarget.getX(), eyeTarget.getY());
        }

        // 加速度センサを利用した物理演算を行う場合
        if(isAcceleration) {
            accelHelper.setCurAccel(Input.acceleration);
            accelHelper.update();
            setAccel(accelHelper.getAccelX(), accelHelper.getAccelY(), accelHelper.getAccelZ());
        }

		// リップシンクを行う場合
		if(lipSync) {
			lipSyncHelper.update();
			setLipSyncValue(lipSyncHelper.getValue());
		}

        // Live2Dの描画
        if (live2DModel != null) {
            // Drawing uses the GameObject's layer, which is the layer a texture helper camera
            // culls by.
            live2DModel.setLayer(gameObject.layer);
            update();
            draw();
        }
    }

    void OnDestroy() {

        // モデルデータの開放
        release();
    }

    void OnEnable() {
        // Restores only textures that OnDisable dropped; see the guard in reloadTextures.
        reloadTextures();
    }

    void OnDisable() {
        // Centres the gaze so a re-enabled model starts out looking straight.
        eyeTarget.Set(0, 0);
        unloadTextures();
    }

    /// <summary>
    /// The result keeps the order of the file names, because callers pass each array index as the
    /// model's texture slot.
    /// </summary>
    private Texture2D[] loadTextures(string[] texFiles) {
        var textures = new Texture2D[texFiles.Length];

        // テクスチャのロード
        for (int i = 0; i < texFiles.Length; i++) {
            textures[i] = FileManager.loadAssetsTexture(texFiles[i]);
        }
        return textures;
    }

    public void reloadTextures() {
        // The textures == null check makes this do nothing while textures are still loaded, and it
        // needs modelSetting, which exists once a model has loaded.
        if (live2DModel != null && textures == null) {
            live2DModel.deleteTextures();
            textures = loadTextures(modelSetting.getTextureFiles());
            for (int i = 0; i < textures.Length; i++) {
                live2DModel.setTexture(i, textures[i]);
            }
        }
    }

    public void unloadTextures() {
        Debug.Log("live2DModel unloadTextures");
        if (live2DModel != null && textures != null) {
            live2DModel.deleteTextures();
            // Each slot is cleared on the model before its texture is unloaded; the array ends up
            // null, the state reloadTextures looks for.
            for (int i = 0; i < textures.Length; i++) {
                live2DModel.setTexture(i, null);
                FileManager.unloadTexture(textures[i]);
                textures[i] = null;
            }
            textures = null;
        }
    }

	// Live2Dモデルのスクリーン上でのレイアウト
	private void initLayout(float cW, float cH)
	{
		// Example: a 4 x 3 plane and a 1280 x 720 canvas give 4/1280 = 0.003125 and 3/720 ≈
		// 0.00417; the smaller one wins, so the canvas fits the plane width.
		float h_ = planeWidth;
        float v_ = planeHeight;
        /* ウインドウ幅に合わせてレイアウトする場合(長い辺が画面に良くフィットする) */
        float _scx = Mathf.Min(h_/cW, v_/cH);

        L2DMatrix44 matrix = new L2DMatrix44();
        matrix.scale(_scx, _scx);
        matrix.multScale(1, -1, -1);				// y軸は逆方向
        // Shifts by half the scaled canvas so the canvas centre sits on the origin; with the
        // numbers above the shift is -2 in x and 1.125 in y.
        matrix.multTranslate(-(cW/2)*_scx, (cH/2)*_scx, 0);
        m1 = Matrix4x4.identity;
        float[] arr = matrix.getArray();
        // Copies the library matrix into the Unity matrix by flat index.
        for(int i = 0; i < 16; i++) {
            m1[i] = arr[i];
        }
	}

    // モデルの設定ファイルのパスを指定して、モデルをロードする
    public void load(string modelSettingPath) {
        // updating and initialized bracket the load and are only set back at the end of
        // loadOthers; if loading throws they stay updating = true, initialized = false.
        updating = true;
        initialized = false;
        modelSetting = FileManager.loadAssetsModelSetting(modelSettingPath);
        if (modelSetting == null)
            throw new System.Exception();
        loadOthers();
    }

    // charactor_id, body_typeからモデル設定ファイルのパスを算出してモデルをロードする
    public void load(int charactor_id, int body_type = 1) {
        // Example: charactor_id 5 and body_type 1 give "live2d/5/501.model.json", because {1:d2}
        // pads the body type to two digits.
        var path = string.Format("live2d/{0}/{0}{1:d2}.model.json", charactor_id, body_type);

        // Asking for the loaded path again does nothing; because release clears loaded_path, the
        // same id can be reloaded after a release.
        if (loaded_path == path) { return; }

        // When the DLC file is not present, the current model stays and loaded_path is unchanged.
        if (GlobalObject.Disk.isExistDLCFiles(path, ".bytes")) {
            release();
            load(path);
            loaded_path = path;
        }
    }

	// モデル設定ファイルのバイト列を指定し、モデルをロードする
	public void load(TextAsset modelJson) {
        updating = true;
        initialized = false;
		byte[] bytes = modelJson.bytes;
		modelSetting = new ModelSettingJson(bytes);
		modelJsonFile = modelJson;	// 下位クラスがモデル設定ファイルにアクセスできるように代入しておく
		if (modelSetting == null)
			throw new System.Exception();
		loadOthers();
	}

	/// <summary>
	/// The model is created first because setRenderMode, initLayout and loadInitParameter all act
	/// on live2DModel.
	/// </summary>
	private void loadOthers() {
		// Live2Dモデルの作成
		loadModel(modelSetting.getModelFile(), modelSetting.getTextureFiles());
		// Live2Dの描画モードをテクスチャにすることで、エッジのジャギを抑える
		live2DModel.setRenderMode(1);

		// 表情ファイルの読み込み
		loadExpressions(modelSetting.getExpressionNames(), modelSetting.getExpressionFiles());

		// 物理演算ファイルの読み込み( 物理演算データが1つだけの時は、物理演算ファイルの読み込みは行る必要はありません.)
		loadPhysics(modelSetting.getPhysicsFile());

		// ポーズ制御ファイルの読み込み( 「腕が透過で重なった時に消す」処理 )
		loadPose(modelSetting.getPoseFile());

		// Live2Dモデルのスクリーン上でのレイアウト
		initLayout(live2DModel.getCanvasWidth(), live2DModel.getCanvasHeight());

		// レイアウトや可動域設定ファイルによる初期化処理
		loadInitParameter(modelSetting);

        // リアクション機能の初期化(クリック等で、モーショを表示させる機能)
        loadReactions(modelSetting);

        // 目の4方向リアクションの設定
        eyeCenterPosition = modelSetting.getEyeCenterPosition();

        updating = false;
        initialized = true;
    }

    public void loadReactions(ModelSettingJson setting) {
        if (reactions != null) {
            // With isReactionsNotRemove set, the old ReactionRect objects stay and the new ones
            // are added to the same list.
            if (!this.isReactionsNotRemove) {
                foreach (var r in reactions) {
                    Destroy(r.gameObject);
               }
            }
        } else {
            reactions = new List<ReactionRect>();
        }

        for (int i = 0; i < setting.getReactionsNum(); i++) {
            // Set ReactionRect
            var rgo = new GameObject("ReactionRect." + i);
            rgo.transform.parent = this.transform;
            var tag = setting.getReactionsMotionTag(i);
            var v = setting.getReactionsPosition(i);
            rgo.transform.localPosition = new Vector3(v.x, v.y, 0);
            var rect = setting.getReactionsRect(i);
            addReactionRect(ReactionRect.create(rgo,tag,rect));
        }
    }

    public void loadInitParameter(ModelSettingJson setting) {
        // Parameter values are applied first, then part opacities, each looked up by id.
        for (int i = 0; i < setting.getInitParamNum(); i++) {
            string id = setting.getInitParamID(i);
            float val = setting.getInitParamValue(i);
            live2DModel.setParamFloat(id, val);
        }
        for (int i = 0; i < setting.getInitPartsVisibleNum(); i++) {
            string id = setting.getInitPartsVisibleID(i);
            float val = setting.getInitPartsVisibleValue(i);
            live2DModel.setPartsOpacity(id, val);
        }
    }

	// 表情ファイルを読み込む
	public void loadExpressions(string[] names, string[] fileNames) {
		// Without expression files the previous expressions dictionary is left in place.
		if(fileNames == null || fileNames.Length == 0) {
			return;
		}
		expressions = new Dictionary<string, live2d.AMotion>();

		// 表情ファイルのロード
		for (int i = 0; i < fileNames.Length; i++)
		{
			byte[] buf = FileManager.loadBytes(fileNames[i]);
			try //thorw処理があるので例外期に対応しておく
			{
				L2DExpressionMotion motion = L2DExpressionMotion.loadJson(buf);
                // names is indexed in step with fileNames; a duplicate name makes Add throw, which
                // the catch logs, so the first expression with that name is kept.
                expressions.Add(names[i], motion);
			}
			catch(System.Exception e)
			{
				Debug.Log(e.StackTrace); 	//エラー情報を表示する
			}
		}
	}

	// ポーズコントローラを読み込む
	public void loadPose(string fileName) {
		if(fileName == null) {
			return;
		}
		try
		{
            byte[] data = FileManager.loadBytes(fileName);
            // The file is decoded as UTF-8 text and handed to the parser as characters.
            char[] ca = System.Text.Encoding.GetEncoding("UTF-8").GetString(data).ToCharArray();
            pose = L2DPose.load(ca);
		}
		catch(System.Exception e)
		{
			Debug.Log(e.StackTrace); 	//エラー情報を表示する
		}
	}

	// physicsコントローラを読み込む
	public void loadPhysics(string fileName) {
		if(fileName == null) {
			return;
		}
		try
		{
            byte[] data =  FileManager.loadBytes(fileName);
            char[] ca = System.Text.Encoding.GetEncoding("UTF-8").GetString(data).ToCharArray();
            physics = L2DPhysics.load(ca);
        }
		catch(System.Exception e)
		{
			Debug.Log(e.StackTrace); 	//エラー情報を表示する
		}
	}

    // byte[]でモデルをロードする
    public void loadModel(byte[] mocBytes) {
        // The old model's textures are detached before the model is replaced.
        if (live2DModel != null) {
            live2DModel.deleteTextures();
        }
        try {
            // The textures array must already be filled; slot i of the model gets textures[i].
            live2DModel = Live2DModelUnity.loadModel(mocBytes);

            // テクスチャ割り当て
            for (int i = 0; i < textures.Length; i++) {
                live2DModel.setTexture(i, textures[i]);
            }
        }
        catch (System.Exception e) {
            Debug.Log(e.StackTrace);
            // If loading fails, the freshly loaded textures are released.
            unloadTextures();
        }
    }

    // moc3ファイルからのモデルのロード
    public void loadModel(string modelPath, string[] texFiles) {
        // With no model file or texture list nothing is loaded and live2DModel is left as it was.
        if (modelPath == null || texFiles == null) {
            return;
        }
        // Textures are loaded before the model bytes because loadModel(byte[]) assigns them right
        // after creating the model.
        unloadTextures();
        textures = loadTextures(texFiles);
        byte[] mocBytes = FileManager.loadBytes(modelPath);
        loadModel(mocBytes);
    }

	// モデルデータを開放する
	public void release() {
        // With no model loaded this returns early and loaded_path is kept.
        if (live2DModel == null) {
            return;
        }

		unloadTextures();
		textures = null;

		live2DModel.deleteTextures();
        live2DModel = null;

        // Clears the disk texture cache, then lets Unity unload assets that nothing references any
        // more.
        GlobalObject.Disk.TextureCacheClear();
        Resources.UnloadUnusedAssets ();

        loaded_path = string.Empty;
	}

	// モデルデータを更新する
	private void update() {
		// 経過時間を取得
		long timeMSec = UtSystem.getUserTimeMSec() - startTimeMSec;
		// Time since startTimeMSec; for example 3267 ms becomes 3.267 s.
		double timeSec = timeMSec/1000.0;
		// Because t is 2π times seconds, sin(t / P) repeats every P seconds, which sets the
		// breathing periods below.
		double t = timeSec * 2 * System.Math.PI; 	// 2πt

		// モーションを再生していない場合は
		// idle... one by one
        if (mainMotionManager.isFinished() ) {
            // Idle motions use priority 1, so a reaction tap (priority 2) can take over from them.
            startRandomMotion("idle", 1, null);
         }

        // モーションを更新
        live2DModel.loadParam();
        // The return value tells whether a main motion wrote parameters this frame.
        bool mainMotionUpdated = mainMotionManager.updateParam(live2DModel);

        // モーションの更新後に目パチをさせると
        // モーションで目を閉じるキーがあったときに効果的
        if (!mainMotionUpdated || is_loop)
        {
            // Blinking runs only when no motion wrote parameters or the motion loops.
            eyeBlink.updateParam(live2DModel);
        }

        // Everything after this point, such as expression, drag, breathing, acceleration, physics,
        // lip sync and pose, is applied anew each frame on top of the saved parameters.
        live2DModel.saveParam();

        if(expressionManager != null) {
            expressionManager.updateParam(live2DModel);
        }

        // isEyeTaget
        if (isEyeTarget) {
            // Example: dragX = 1 and dragY = 0 add 30 to angle X and 0 to angle Z; dragX = dragY =
            // 1 add -30 to angle Z.
            live2DModel.addToParamFloat(PARAM_ANGLE_X, dragX * 30, 1);
            live2DModel.addToParamFloat(PARAM_ANGLE_Y, dragY * 30, 1);
            live2DModel.addToParamFloat(PARAM_ANGLE_Z, dragX * dragY * -30, 1);
            live2DModel.addToParamFloat(PARAM_BODY_X, dragX, 1);
            live2DModel.addToParamFloat(PARAM_EYE_BALL_X, dragX, 1);
            live2DModel.addToParamFloat(PARAM_EYE_BALL_Y, dragY, 1);
        }

        // 呼吸など

        // 呼吸を表現 -15から15度を6.5秒周期で
        live2DModel.addToParamFloat(PARAM_ANGLE_X, (float)(15 * System.Math.Sin(t / 6.5345)), 0.5f);

        // 呼吸を表現 -8から8度を3.5秒周期で
        live2DModel.addToParamFloat(PARAM_ANGLE_Y, (float)(8 * System.Math.Sin(t / 3.5345)), 0.5f);

        // 呼吸を表現 -10から10度の振動を5.5秒周期で
        live2DModel.addToParamFloat(PARAM_ANGLE_Z, (float)(10 * System.Math.Sin(t / 5.5345)), 0.5f);

        // 呼吸を表現 -4から4の振動を15.5秒周期で
        live2DModel.addToParamFloat(PARAM_BODY_X, (float)(4 * System.Math.Sin(t / 15.5345)), 0.5f);

        // 呼吸を表現 0から1の振動を3.2秒周期で
        live2DModel.setParamFloat(PARAM_BREATH, (float)(0.5 + 0.5 * System.Math.Sin(t / 3.2345)), 1);

        // 加速度センサでふりふり
        if(isAcceleration) {
            // Example: accelX = 0.1 passes 9 for angle X and 1 for angle Z.
            live2DModel.addToParamFloat(PARAM_ANGLE_X, (90.0f * accelX), 0.5f);
            live2DModel.addToParamFloat(PARAM_ANGLE_Z, (10.0f * accelX), 0.5f);
        }

        // 物理演算によるパーツ動作。地味に目立つ
        if (physics != null) {
            physics.updateParam(live2DModel);
        }

        // リップシンクするの場合の値設定
        if(lipSync) {
            // This runs after the motions, so the lip-sync value overrides the mouth opening they
            // set.
            live2DModel.setParamFloat(PARAM_MOUTH_OPEN_Y, lipSyncValue, 0.8f);
        }

        // ポーズによるパーツの不透明度数変更。地味に目立つ
        if (pose != null) {
            pose.updateParam(live2DModel);
        }

        // 頂点の計算を行う
        // これが終わらないと座標取得できないので毎フレーム実行する
        live2DModel.update();
    }

    // モデルを描画する
    public void draw() {
        Matrix4x4 m2 = this.transform.localToWorldMatrix;
        // The layout matrix m1 is applied first, then the object's local-to-world transform.
        m2 = m2 * m1;
        live2DModel.setMatrix(m2);
        live2DModel.draw();
    }

	// 引数で指定したモーションをランダムで再生する
	public void startRandomMotion(string name, int priority = 0, System.Action<int> callback = null) {
		// Without a setting, callback gets -1 and nothing plays.
		if(modelSetting == null) {
            if (callback != null)
                callback(-1);
			return;
		}
		int max = modelSetting.getMotionNum(name);
		// NextDouble is in [0, 1), so with max = 3 the number is 0, 1 or 2; with max = 0 it is 0,
		// and startMotion then reports -1 if that entry has no file.
		int no = (int)(rand.NextDouble()*max);
		startMotion(name, no, priority, callback);
		return;
	}

	// 引数で指定したモーションを再生する
	public void startMotion(string name, int no, int priority = 0, System.Action<int> callback = null, bool loop = false) {
		if(modelSetting == null) {
			return;
		}
		string motionName = modelSetting.getMotionFile(name, no);
		if(!string.IsNullOrEmpty(motionName)) {
            // The priority is reserved before the file loads, so a request that cannot play is
            // refused early and callback gets -1.
            if (!this.mainMotionManager.reserveMotion(priority)) {
                Debug.Log("Do not play because book already playing, or playing a motion already");
                if (callback != null)
                    callback(-1);
                return;
            }

            live2d.Live2DMotion motion = FileManager.loadAssetsMotion(motionName);

			if (motion == null) {
				Debug.Log("Failed to read the motion.");
                // Resets the reservation to 0 so that later requests are not blocked by a motion
                // that never started.
                this.mainMotionManager.setReservePriority(0);
                if (callback != null)
                    callback(-1);
                return;
			}

            // A loop is set by the caller's flag or by the setting.
            is_loop = loop || modelSetting.getMotionLoop(name, no);
            motion.setLoop(is_loop);

            motion.setFadeIn(modelSetting.getMotionFadeIn(name, no));
			motion.setFadeOut(modelSetting.getMotionFadeOut(name, no));

            string voice = modelSetting.getMotionSound(name, no);

            // モーション再生の開始
            if (voice == null ) {
                var motionMergeNum = mainMotionManager.startMotionPrio(motion, priority);
                if (callback != null)
                    callback(motionMergeNum);
            }
            // voiceがある場合voiceと同時に再生
            else {
                // The motion starts only inside the sound-load callback, so the motion start and
                // the caller's callback follow delivery of the clip.
                FileManager.loadAssetsSound(voice, (clip) => startVoiceMotion(motion, clip, priority, callback));
            }

            // The motion notice is sent here whether or not a voice is pending;
            // DontRequireReceiver means a missing handler is not an error.
            if (callbackObject != null && !string.IsNullOrEmpty(motionCallbackFunc)) {
                this.callbackObject.SendMessage(motionCallbackFunc,
                    new Live2DMotionKind(name, no, motionName),
                    SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (callback != null) {
            // An empty or missing motion file gives -1.
            callback(-1);
        }
    }

    public void startVoiceMotion(live2d.AMotion motion, AudioClip acVoice, int priority, System.Action<int> callback = null) {
        // A null clip still starts the motion, because playVoice then returns at once.
        this.playVoice(acVoice);
        var motionMergeNum = this.mainMotionManager.startMotionPrio(motion, priority);
        if (callback != null)
            callback(motionMergeNum);
    }

    // voiceを開始
    public void playVoice(AudioClip voice) {
        if (voice == null) return;

        // リップ開始
        lipSyncHelper.playVoice(voice);

        if (callbackObject != null && !string.IsNullOrEmpty(voiceCallbackFunc)) {
            this.callbackObject.SendMessage(voiceCallbackFunc, voice, SendMessageOptions.DontRequireReceiver);
        }
    }

    // voiceを停止
    public void stopVoice() {
        lipSyncHelper.stopVoice();
    }

	public void setExpression(string name) {
		// Names that were never loaded are ignored.
		if (!expressions.ContainsKey(name))
			return;

		live2d.AMotion motion = (live2d.AMotion)(expressions[name]);
        expressionManager.startMotion(motion, false);
	}

	// モーションが再生中かどうか
    public bool motionPlayingp(int motionQueueEntNo) {
        // A looping motion always counts as not playing.
        return !is_loop && !mainMotionManager.isFinished(motionQueueEntNo);
    }

	// リップシンク中かどうか
	public bool speakingp() {
		return lipSyncHelper.speakingp();
	}

	public ModelSettingJson getModelSetting() {
		return modelSetting;
	}

	public L2DMotionManager getMotionManager() {
		return mainMotionManager;
	}

	public LipSyncHelper getLipSyncHelper() {
		return lipSyncHelper;
	}

    protected void updateTouchPos(Vector3 inputPos) {
        if (live2DModel == null) return;

        // Plane-centred input becomes 0..1; with planeWidth 4, x = 0 gives (0 + 2) / 4 = 0.5.
        touchPos_onPlane.x = (inputPos.x + planeOffsetX)/ (planeWidth);
        touchPos_onPlane.y = (inputPos.y + planeOffsetY)/ (planeHeight);

        float cw = live2DModel.getCanvasWidth();
        float ch = live2DModel.getCanvasHeight();

        // Compares the object's x/y scale ratio with the canvas aspect ratio to find which axis
        // has extra room around the canvas.
        float scaleX = this.transform.localScale.x / this.transform.localScale.y;
        float canvaRatio = cw / ch;

        if (scaleX > canvaRatio) {
            // Example: scaleX 2 and canvas ratio 1 give x' = 2x - 0.5, so plane x 0.25 maps to 0
            // and 0.75 maps to 1, and the middle half of the plane covers the canvas.
            touchPos_onModelCanvas01.x = scaleX /canvaRatio * touchPos_onPlane.x - (scaleX /canvaRatio - 1) * 0.5f;
            touchPos_onModelCanvas01.y = touchPos_onPlane.y;
        } else {
            touchPos_onModelCanvas01.x = touchPos_onPlane.x;
            // The same mapping is used vertically when the canvas is relatively wider than the
            // plane.
            touchPos_onModelCanvas01.y = canvaRatio / scaleX * touchPos_onPlane.y - (canvaRatio / scaleX - 1) * 0.5f;
        }
    }

    private float toEyeTargetX(float x) {
        // Example: with eye centre x 0.5, touch x 1 gives 1 and touch x 0 gives -1.
        return (x - eyeCenterPosition.x) * 2;
    }

    private float toEyeTargetY(float y) {
        return (y - eyeCenterPosition.y) * 2;
    }

    // 画面がダウンした場合の処理
    public void onDown(Vector3 pos) {
        updateTouchPos(pos);
        eyeTarget.Set(toEyeTargetX(touchPos_onModelCanvas01.x), toEyeTargetY(touchPos_onModelCanvas01.y));
    }

    // 画面がアップした場合の処理
    public void onUp() {
        // Releasing the touch sends the gaze back to centre.
        eyeTarget.Set(0, 0);
    }

    // 画面がスライドした場合の処理
    public void onDrag(Vector3 pos) {
        updateTouchPos(pos);
        eyeTarget.Set(toEyeTargetX(touchPos_onModelCanvas01.x), toEyeTargetY(touchPos_onModelCanvas01.y));
    }

    // タップをした場合の処理
    public void onSingleTap(Vector2 pos) {
        // The tap is transformed by this object's local-to-world matrix before it is hit-tested.
        Vector3 localPos = this.transform.localToWorldMatrix.MultiplyPoint(new Vector3(pos.x, pos.y, 0));

        // Every reaction containing the point starts a random motion for its tag at priority 2.
        foreach (var reaction in reactions) {
            if (reaction.contains(localPos)) {
                var tag = reaction.getMotionTag();
                startRandomMotion(tag, 2);
            }
        }
    }

    // 長押しをした場合の処理
    public void onLongPress(Vector2 pos) {
    }

    // リアクションによる反応動作を追加
    public void addReactionRect(ReactionRect rect) {
        reactions.Add(rect);
    }

    // リアクションによる反応を削除
    public void removeReactionRect(ReactionRect rect) {
        reactions.Remove(rect);
        // The list entry is removed before the object is destroyed; ReactionRect.OnDestroy also
        // calls this on its model ancestors.
        UnityEngine.Object.Destroy(rect.gameObject);
    }
}

/// <summary>
/// Live2Dのモーションの種類を示すクラス
/// </summary>
public class Live2DMotionKind {
    /// <summary>
    /// Payload sent through SendMessage to motion callbacks: motion tag, number within the tag and
    /// motion file.
    /// </summary>
    public string tag;
    public int no;
    public string file;

    public Live2DMotionKind(string tag, int no, string file) {
        this.tag = tag;
        this.no = no;
        this.file = file;
    }
}
