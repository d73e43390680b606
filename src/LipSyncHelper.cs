/*
 * Drives a lip-sync value from voice playback. playVoice starts a clip on a SoundManager voice
 * channel. update, called each frame, takes the mean absolute amplitude of the latest 64 output
 * samples, scales it by 15 and averages it with the previous value, which getValue returns.
 */
using UnityEngine;

public class LipSyncHelper
{
	private AudioSource audioSource{get{return Singleton<SoundManager>.instance.getVoiceAudioSource(audioChannel);}}
	private const int numSample = 64;
	private float lastValue=0;
	private int audioChannel = -1;
	private bool isFirst;
	private float scale = 15;
		
	private float[] sample = new float[numSample];
	public LipSyncHelper(){}

	public void playVoice(AudioClip voice){
		var soundManager = Singleton<SoundManager>.instance;
		audioChannel = soundManager.playVoice(voice,audioChannel);
		// isFirst keeps update from treating the first frame, before playback reports as started,
		// as the end of the voice.
		isFirst = true;
	}
	
	public void stopVoice(){
		var soundManager = Singleton<SoundManager>.instance;
		if(audioChannel != -1){
			soundManager.stopVoice(audioChannel);
			audioChannel = -1;
			lastValue = 0;
		}
	}
	
	public float getValue(){
		return lastValue;
	}
	
	public bool speakingp()
	{
		return audioChannel != -1 && audioSource.isPlaying;
	}
	
	public void update ()
	{
		if(audioChannel == -1) return;
		if(!audioSource.isPlaying){
			if(!isFirst){
				lastValue = 0;
				audioChannel = -1;
			}
			return;
		}
		
		isFirst = false;
		audioSource.GetOutputData(sample, 0);
		float accum=0;
		for (int i=0; i<numSample; i++){
			accum += Mathf.Abs(sample[i]);
		}
		// For a mean amplitude of 0.02 and a previous value of 0.1, the new value is (0.1 + 0.3) /
		// 2 = 0.2.
		lastValue = (lastValue + accum / numSample*scale) / 2;
	}
	
	public AudioClip getAudioClip(){
		if(audioChannel == -1){
			return null;
		}else{
			return audioSource.clip;
		}
	}
}
