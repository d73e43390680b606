/*
 * Plays BGM, sound effects and voices through a fixed set of AudioSources, all created on one
 * child object when the singleton initialises. BGM uses two channels, so a new track can fade in
 * on one while the old track fades out on the other. A watcher coroutine restarts a BGM source
 * whenever it stops. SE and voice calls pick the first idle source and return its index, which
 * callers later pass to stop or fetch that source. Clips named by a path load asynchronously
 * through GlobalObject.Disk and play from the load callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
	/// <summary>
	/// Volume settings with a dirty flag. Every setter marks modified, even when the value is
	/// unchanged. The constructor starts the flag as true, so the first Update pushes the defaults
	/// to all sources.
	/// </summary>
	public class SoundVolume
	{
		public const float DEFAULT_BGM_VOLUME = 0.5f;
		public const float DEFAULT_SE_VOLUME = 0.5f;
		public const float DEFAULT_VOICE_VOLUME = 0.6f;
		
		private float mBgmVolume;
		private float mSeVolume;
		private float mVoiceVolume;
		
		private bool mMute;
		
		public bool modified;
		
		public SoundVolume()
		{
			mBgmVolume = DEFAULT_BGM_VOLUME;
			mSeVolume = DEFAULT_SE_VOLUME;
			mVoiceVolume = DEFAULT_VOICE_VOLUME;
			mMute = false;
			modified = true;
		}
		
		public float bgmVolume
		{
			get { return mBgmVolume; }
			set { mBgmVolume = value; modified = true; }
		}
		public float seVolume
		{
			get { return mSeVolume; }
			set { mSeVolume = value; modified = true; }
		}
		public float voiceVolume
		{
			get { return mVoiceVolume; }
			set { mVoiceVolume = value; modified = true; }
		}
		public bool mute
		{
			get { return mMute; }
			set { mMute = value; modified = true; }
		}
	}
	
	private SoundVolume volume = new SoundVolume();
	
	
	/// <summary>
	/// Index into bgmSource of the channel that new music plays on. Crossfades move it to the next
	/// channel.
	/// </summary>
	private int mainBGMChannel = 0;
	
	private Coroutine[] bgmFadeOut = new Coroutine[Seisyunhime.MaxBGM];
	
	//Factory that makes and spawns sound engine components
	private UnityEngine.GameObject audioObject;
	
	//Audio sources
	private AudioSource[] bgmSource = new AudioSource[Seisyunhime.MaxBGM];
	
	private AudioSource[] seSources = new AudioSource[Seisyunhime.MaxSE];
	
	private AudioSource[] voiceSources = new AudioSource[Seisyunhime.MaxVoice];
	
	//再生予約中
	private bool[] shouldVoicePlay    = new bool[Seisyunhime.MaxVoice];
	
	//あらかじめ再生場所を予約しておくためのフラグ
	private int  reserveVoiceAudioChannel = -1;
	
	/// <summary>
	/// The last BGM path requested, compared against new requests to skip reloading the track
	/// already playing. stopBGM clears it.
	/// </summary>
	private string bgmPath;
	
	public override void init()
	{
		// Called from Singleton.Awake. createAudioObject reads Camera.main, so a camera tagged
		// MainCamera must exist by then or it throws.
		createAudioObject();
	}
	
	//Create the audio object
	private void createAudioObject()
	{
		audioObject = new GameObject("AudioObject");
		audioObject.transform.position = UnityEngine.Camera.main.transform.position;
		audioObject.transform.parent = transform;
		
		// All sources share one GameObject. Their counts come from the Seisyunhime values at the
		// moment the arrays were created.
		for (int i = 0; i < bgmSource.Length; i++)
		{
			bgmSource[i] = audioObject.AddComponent<AudioSource>();
		}
		for (int i = 0; i < seSources.Length; i++)
		{
			seSources[i] = audioObject.AddComponent<AudioSource>();
		}
		for (int i = 0; i < voiceSources.Length; i++)
		{
			voiceSources[i] = audioObject.AddComponent<AudioSource>();
		}
		for (int i = 0; i < shouldVoicePlay.Length; i++)
		{
			shouldVoicePlay[i] = false;
		}
	}
	
	void Update()
	{
		// Runs only after a SoundVolume change. Volumes set directly on a source, as the fades do,
		// therefore hold until the next change.
		if (volume.modified)
		{
			foreach (AudioSource audio in bgmSource)
			{
				audio.mute = volume.mute;
				audio.volume = volume.bgmVolume;
			}
			
			foreach (AudioSource audio in seSources)
			{
				audio.mute = volume.mute;
				audio.volume = volume.seVolume;
			}

			foreach (AudioSource audio in voiceSources)
			{
				audio.mute = volume.mute;
				audio.volume = volume.voiceVolume;
			}
			
			volume.modified = false;
		}
	}
	
	// A fade-out still running on the channel would stop the music put on it next.
	private void stopBGMFadeOut(int channel)
	{
		if (bgmFadeOut[channel] != null)
		{
			StopCoroutine(bgmFadeOut[channel]);
			bgmFadeOut[channel] = null;
		}
	}

	//===========================================================
	// BGM再生
	//===========================================================
	public void playBGM(AudioClip clip)
	{
		stopBGMFadeOut(mainBGMChannel);
		bgmSource[mainBGMChannel].volume = volume.bgmVolume;
		bgmSource[mainBGMChannel].clip = clip;
		bgmSource[mainBGMChannel].Play();
		// checkLoopBGM restarts the source whenever it stops, which is what makes BGM repeat. It
		// is started by name so that StopCoroutine(string) in FadeOut and stopBGM can halt it, and
		// that call halts every watcher started this way.
		StartCoroutine("checkLoopBGM", bgmSource[mainBGMChannel]);
	}
	
	public void playBGM(string shortPath)
	{
		// 現在から変わってないBGMなら処理しない
		if (bgmPath == shortPath)
		{
			// The same path only resumes playback if it has stopped, without reloading the clip.
			if (!bgmSource[mainBGMChannel].isPlaying)
			{
				bgmSource[mainBGMChannel].Play();
				StartCoroutine("checkLoopBGM", bgmSource[mainBGMChannel]);
			}
			return;
		}
		// bgmPath is set only when the clip arrives, so a repeat call with the same path before
		// then starts a second load.
		GlobalObject.Disk.LoadAudioClip("Sound/" + shortPath, 
			(AudioClip audioClip) =>
			{
				// Callback
				SoundManager.instance.playBGM(audioClip);
				bgmPath = shortPath;
				global::Logger.info("play BGM " + shortPath);
			});
	}
	
	IEnumerator FadeOut(AudioSource audio, float duration)
	{
		float currentTime = 0f;
		float firstVol = audio.volume;
		
		// Fades linearly from the starting volume. For example, with a duration of 0.5 s and a
		// start of 0.5, the volume is 0.25 after 0.25 s.
		while (duration > currentTime)
		{
			audio.volume = Mathf.Lerp(firstVol, 0f, currentTime/duration);
			
			yield return null;
			currentTime += Time.deltaTime;
		}
		
		// コルーチン停止
		this.StopCoroutine("checkLoopBGM");
		
		// The watchers were stopped first so that none restarts this source after it is stopped.
		audio.Stop();
		audio.clip = null;
	}
	
	IEnumerator FadeIn(AudioSource audio, float duration)
	{
		float currentTime = 0f;
		float firstVol = audio.volume;
		
		while (duration > currentTime)
		{
			// Ramps toward the current bgmVolume, which is read each frame, so a volume change
			// during the fade is followed.
			audio.volume = Mathf.Lerp(firstVol, volume.bgmVolume, currentTime / duration);

			yield return null;
			currentTime += Time.deltaTime;
		}
		//コルーチン再開
		StartCoroutine("checkLoopBGM", audio);
	}
	
	public void playBGMWithCrossFade(AudioClip clip)
	{
		// Only a playing channel is faded out and left behind; if nothing is playing, the same
		// channel is reused. With MaxBGM at 2, the channel goes 0, 1, 0 and so on.
		if (bgmSource[mainBGMChannel].isPlaying)
		{
			bgmFadeOut[mainBGMChannel] = StartCoroutine(FadeOut(bgmSource[mainBGMChannel], Seisyunhime.BgmCrossFadeTime));
			mainBGMChannel = (mainBGMChannel + 1) % Seisyunhime.MaxBGM;
		}
		stopBGMFadeOut(mainBGMChannel);
		// Starts silent so that FadeIn ramps it from 0 to bgmVolume over BgmCrossFadeTime.
		bgmSource[mainBGMChannel].volume = 0f;
		bgmSource[mainBGMChannel].clip = clip;
		bgmSource[mainBGMChannel].Play();
		StartCoroutine(FadeIn(bgmSource[mainBGMChannel], Seisyunhime.BgmCrossFadeTime));
	}
	
	public void playBGMWithCrossFade(string shortPath)
	{
		// 現在から変わってないBGMなら処理しない
		if (bgmPath == shortPath)
		{
			if (!bgmSource[mainBGMChannel].isPlaying)
			{
				bgmSource[mainBGMChannel].Play();
			}
			return;
		}
		
		if (!String.IsNullOrEmpty(shortPath))
		{
			// Unlike playBGM(string), this sets bgmPath before loading, so a repeat request during
			// the load is skipped.
			bgmPath = shortPath;
			GlobalObject.Disk.LoadAudioClip("Sound/" + shortPath, 
				(AudioClip audioClip) =>
				{
					// Callback
					SoundManager.instance.playBGMWithCrossFade(audioClip);
				});
		}
		else {
			// An empty path fades out the current track without starting another. Once stopBGM has
			// set bgmPath to empty, an empty path takes the first branch instead.
			bgmFadeOut[mainBGMChannel] = StartCoroutine(FadeOut(bgmSource[mainBGMChannel], Seisyunhime.BgmCrossFadeTime));
			bgmPath = shortPath;
		}
	}

	public void stopBGM()
	{
		// Stops both channels and the watchers. Clearing bgmPath makes the next request for any
		// path load again.
		foreach (AudioSource audio in bgmSource)
		{
			if (audio.isPlaying)
			{
				audio.Stop();
			}
			audio.clip = null;
		}
		this.StopCoroutine("checkLoopBGM");
		bgmPath = string.Empty;
	}
	
	//===========================================================
	// SE再生
	//===========================================================
	// 空いているチャンネルで再生し、そのチャンネルを返す。空きがなければ-1を返す。
	public int playSE(AudioClip clip, bool is_loop=false, bool is_force=false)
	{
		int ch = 0;
		AudioSource source = null;
		// ch counts the busy sources passed over, so it ends as the index of the first idle one.
		// For example, with sources 0 and 1 playing and 2 idle, it gives 2. If every source is
		// busy, ch ends equal to seSources.Length.
		foreach (AudioSource audio in seSources)
		{
			if (!audio.isPlaying)
			{
				source = audio;
				break;
			}
			ch++;
		}
		
		// もし非力のなら止めてセット
		if (is_force && source == null) {
			// A forced play takes over channel 0 and cuts off whatever was playing there.
			ch = 0;
			seSources[ch].Stop();
			source = seSources[ch];
		}
		
		if (source != null) {
			source.clip = clip;
			source.loop = is_loop;
			source.Play();
		}
		else {
			// With no idle source and no force, the clip is dropped and -1 is returned.
			ch = -1;
		}
		return ch;
	}

	public void playSE(string path, bool is_loop=false)
	{
		// The path goes to the loader exactly as given, without the "Sound/" prefix that BGM adds.
		// The channel number is discarded, and playback is not forced.
		GlobalObject.Disk.LoadAudioClip(path, 
			(AudioClip audioClip) =>
			{
				// Callback
				SoundManager.instance.playSE(audioClip, is_loop);
				global::Logger.info("play SE " + path);
			});
	}

	public void stopSE(int channel = -1)
	{
		if (-1 == channel) // -1だったら全部止める
		{
			foreach (AudioSource audio in seSources)
			{
				if (audio.isPlaying)
				{
					audio.Stop();
				}
			}
		}
		else { // そうでないなら指定されたチャンネルを止める
			// Any channel other than -1 must be a valid index into seSources.
			if (seSources[channel].isPlaying)
			{
				seSources[channel].Stop();
			}
		}
	}
	
	public AudioSource getSEAudioSource(int channel)
	{
		// Returns null for -1, the value playSE gives when nothing played, and for indexes past
		// the end.
		if (channel == -1 ||
			channel >= seSources.Length)
		{
			return null;
		}
		
		return seSources[channel];
	}
	
	//===========================================================
	// Voice再生
	//===========================================================
	//あいてるっぽいチャンネル返却
	public int getVoiceAudioChannel()
	{
		int index = 0;
		// Skips the currently reserved channel and channels whose clip is still loading, and
		// reserves the result, so two callers do not get the same free channel; -1 clears the
		// reservation.
		for (; index< voiceSources.Length; index++ ) {
			if (index != reserveVoiceAudioChannel &&
			    !voiceSources[index].isPlaying && !shouldVoicePlay[index]) {
				break;
			}
		}
		// Example with channel 0 reserved: if source 1 is playing and source 2 is idle, the search
		// yields 2.
		if (index == voiceSources.Length) {
			index = -1;
		}
		reserveVoiceAudioChannel = index;
		
		return index;
	}
	
	// チャンネルを廃棄
	public void cleanupReserveAudioChannel(int channel=-1)
	{
		// Clears the reservation only when it matches the given channel, or whatever it is when -1
		// is passed.
		if (channel == -1 ||
		    channel == reserveVoiceAudioChannel)
		{
			reserveVoiceAudioChannel = -1;
		}
	}
	
	//ボイス再生　使用しているAudioサウンドチャンネルを返します
	public int playVoice(AudioClip clip, int channel=-1)
	{
		// チャンネルを指定されていなければ 空いてそうなチャンネルを選択
		if (-1 == channel) {
			// Keeps the caller's reservation. The search still skips the reserved channel, but the
			// channel picked here is not left reserved.
			int reserved = reserveVoiceAudioChannel;
			channel = getVoiceAudioChannel();
			reserveVoiceAudioChannel = reserved;
		}
		
		// Playing on the reserved channel uses up the reservation.
		if (channel == reserveVoiceAudioChannel) {
			reserveVoiceAudioChannel = -1;
		}
		
		// An explicit channel plays even if it is busy, replacing its current clip.
		if (channel != -1) {
			voiceSources[channel].clip = clip;
			voiceSources[channel].Play();
		}
		
		return channel;
	}
	
	public int playVoice(string path, int channel=-1)
	{
		// チャンネルを指定されていなければ 空いてそうなチャンネルを選択
		if (-1 == channel) {
			int reserved = reserveVoiceAudioChannel;
			channel = getVoiceAudioChannel();
			reserveVoiceAudioChannel = reserved;
		}
		
		if (channel == reserveVoiceAudioChannel) {
			reserveVoiceAudioChannel = -1;
		}

		if (channel != -1) {
			// Marks the channel as pending so getVoiceAudioChannel skips it while the clip loads.
			// The callback plays only if the flag is still set, so calling stopVoice before the
			// load finishes cancels the play.
			shouldVoicePlay[channel] = true;
			GlobalObject.Disk.LoadAudioClip(path, 
				(AudioClip clip) =>
				{
					if (shouldVoicePlay[channel])
					{
						// Callback
						SoundManager.instance.playVoice(clip, channel);
						shouldVoicePlay[channel] = false;
					}
				});
		}

		return channel;
	}
	
	//ボイス止める
	public void stopVoice(int channel = -1)
	{
		if (-1 == channel)
		{
			// Clearing the pending flags also drops any voices that are still loading.
			for (int i = 0; i < shouldVoicePlay.Length; i++)
			{
				shouldVoicePlay[i] = false;
			}
			
			foreach (AudioSource audio in voiceSources)
			{
				if (audio.isPlaying)
				{
					audio.Stop();
				}
			}
		}
		else
		{
			shouldVoicePlay[channel] = false;
			if (voiceSources[channel].isPlaying)
			{
				voiceSources[channel].Stop();
			}
		}
	}
	
	public AudioSource getVoiceAudioSource(int channel)
	{
		if (channel == -1 ||
			channel >= voiceSources.Length)
		{
			return null;
		}
		
		return voiceSources[channel];
	}
	
	public SoundVolume getVolume()
	{
		// Returns the live object, so changes made through it reach the sources on the next
		// Update.
		return volume;
	}
	
	IEnumerator checkLoopBGM(AudioSource audio){
		while(true){
			// Checks about 30 times per second. A stopped source restarts from the beginning, so a
			// clip plays again even when its loop flag is off.
			yield return new WaitForSeconds(0.033f);//30frame毎
			if(!audio.isPlaying){
				audio.Play();
			}

		}
	}
}
