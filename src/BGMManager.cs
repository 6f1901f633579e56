/*
 * Plays one looping music track at a time on the object's AudioSource, with the volume scaled by
 * the call, the list and the level.
 */
using UnityEngine;

public class BGMManager: AudioManager {
	// Use this for initialization
	void OnSpawned() {
		GetComponent<AudioSource>().loop = true;
		ParseAudioList("BGM/BGMList");
	}
	
	public void Play(string title, float baseVolume = 1.0f) {
		
		// A null or empty title leaves the current track playing.
		if(string.IsNullOrEmpty(title))
			return;

		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().volume = baseVolume * volumeList[title] * GetCorrespondingVolume();
		GetComponent<AudioSource>().clip = Resources.Load(audioList[title]) as AudioClip;
		GetComponent<AudioSource>().Play();
	}
}
