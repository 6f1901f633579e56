/*
 * Replays one effect with random pauses and random volume, or hands it to the ambient manager as a
 * continuous loop. In non-forever mode, the first play happens at Start. Update then alternates
 * between waiting out the clip length and waiting a random gap, playing again after each gap.
 */
using UnityEngine;

public class SFXRandomLooper: MonoBehaviour {
	
	public string		soundKey;
	public float		minVolume = 0.75f;
	public float		maxVolume = 1.0f;

	public float		minWaitTime;
	public float		maxWaitTime;
	
	public bool			loopForever;

	private CountdownTimer 		waitTimer;
	private SFXManager			sfxManager;
	private bool				waitMode;
	
	// Use this for initialization
	void Start() {
		
		waitMode = false;
		sfxManager = Singleton<GameManager>.Instance.SfxManager;
		// Only maxVolume is used for the forever loop, and the loop runs on the ambient manager's
		// main source.
		float volume = (sfxManager.Volume == VolumeLevel.OFF) ? 0.0f : maxVolume;

		// In forever mode waitTimer stays null, so Update does nothing.
		if(loopForever) {
			Singleton<GameManager>.Instance.AmbientManager.Play(soundKey, volume);	
		} else {
			PlaySound();
		}
	}

	// Update is called once per frame
	void Update() {
		if(waitTimer != null) {
			
			waitTimer.Update();
			
			if(waitTimer.HasElapsed()) {
				
				// Example: a 2 s clip with gaps between 1 and 3 s repeats the sound every 3 to 5
				// s.
				if(waitMode) {

					float volume = (sfxManager.Volume == VolumeLevel.OFF) ? 0.0f : UnityEngine.Random.Range(minVolume, maxVolume);
					sfxManager.Play(soundKey, volume);
					
					waitTimer.Reset(sfxManager.GetClipTime(soundKey));
					waitMode = false;
				} else {
					waitTimer.Reset(Random.Range(minWaitTime, maxWaitTime));
					waitMode = true;
				}
			}
		}
	}
	
	public void PlaySound() {
		float volume = (sfxManager.Volume == VolumeLevel.OFF) ? 0.0f : Random.Range(minVolume, maxVolume);
		sfxManager.Play(soundKey, volume);
		// The clip's length is waited out before the first random gap begins.
		waitTimer = new CountdownTimer(sfxManager.GetClipTime(soundKey), false);
		waitMode = false;
	}
}
