/*
 * Plays a random motion on a Live2DModel at a fixed interval once it is armed by
 * startRandomMotion. Each play picks a tag from motionTags and a motion number within it, starts
 * it at priority 2 and sends a Live2DMotionKind to an optional callback object. Disabling the
 * component disarms it, and Start resets the timers.
 */
using UnityEngine;
using System.Collections.Generic;

/// Live2DModelクラスに依存するランダムモーション発生のサンプル

public class Live2DRandomMotion : MonoBehaviour {
    public Live2DModel l2dModel;
    public List<string> motionTags = new List<string>();
    public float intervalTime = 30f;
    public GameObject motionCallbackObject;
    public string motionCallbackFunc = "live2DRandomMotionCallback";

    public float lastTime = 0;
    public float timer = 0;
    /// <summary>
    /// Set only by startRandomMotion; Start and OnDisable clear it, so re-enabling needs another
    /// call.
    /// </summary>
    bool _isReady = false;
    System.Random rand = new System.Random(1000);			// ランダム表示の調整用

	void Awake() {
		if(l2dModel == null){ // 未設定の場合は自分を探す
			l2dModel = this.gameObject.GetComponent<Live2DModel>();
		}
        if (motionTags.Count == 0) {
            motionTags.Add("random");
        }
    }

    void Start() {
        timer = lastTime = 0;
        _isReady = false;
    }

    void Update() {
        if (_isReady) {
            timer += Time.deltaTime;
            // Example: with intervalTime 30 a motion plays once more than 30 s has built up since
            // lastTime, and lastTime then jumps to the current timer.
            if (timer - lastTime > intervalTime) {
                if (motionTags.Count > 0) {
                    PlayMotion();
                }
                lastTime = timer;
            }
        }
    }

    void OnDisable()
    {
        _isReady = false;
    }

    /// <summary>
    /// モーションのタグを追加
    /// タグ名と、モーション情報がセットになっている。
    /// </summary>
    /// <param name="name"></param>
    public void addMotionTag(string name) {
		if(!motionTags.Contains(name)) {
			motionTags.Add(name);
		}
    }

    public void removeMotionTag(string name) {
        if (motionTags.Contains(name)) {
            motionTags.Remove(name);
        }
    }

    /// <summary>
    /// モーションを開始をセットする
    /// </summary>
    public void startRandomMotion() {
        // Arms the timer and plays one motion at once; the next one follows after intervalTime.
        _isReady = true;
        timer = lastTime = 0;

        // ループ回すとmotionManager書き換わってぬるぽ死ぬので
        if (motionTags.Count > 0) {
            PlayMotion();
        }
    }

    /// <summary>
    /// モーションを開始する
    /// </summary>
    private void PlayMotion() {
        ModelSettingJson setting = l2dModel.getModelSetting();
        // The tag is picked uniformly from the list; the number is then picked among that tag's
        // motions in the setting.
        int i = (int)(rand.NextDouble() * motionTags.Count);
        string tag = motionTags[i];
        int no = (int)(rand.NextDouble() * setting.getMotionNum(tag));
        l2dModel.startMotion(tag, no, 2);
        // The notice is sent even when startMotion refused or failed to play the motion.
        if (motionCallbackObject != null && !string.IsNullOrEmpty(motionCallbackFunc)) {
            this.motionCallbackObject.SendMessage(motionCallbackFunc, 
                new Live2DMotionKind(tag, no, setting.getMotionFile(tag, no)),
                SendMessageOptions.DontRequireReceiver);
        }
    }
}
