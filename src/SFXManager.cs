/*
 * Plays one-shot effects, either overlapping on the object's AudioSource or at a world position.
 * The volume is the call's base times the listed volume times the level value, and an unknown
 * title throws at the dictionary lookup.
 */
using UnityEngine;

public class SFXManager: AudioManager {
	// Use this for initialization
	void OnSpawned() {
		ParseAudioList("SFX/SFXList");
	}
	
	public void Play (string title, float baseVolume = 1.0f) {
		if(string.IsNullOrEmpty(title)) {
			return;
		}
		
		float finalVol = baseVolume * volumeList[title] * GetCorrespondingVolume();
		
		GetComponent<AudioSource>().PlayOneShot(Resources.Load(audioList[title]) as AudioClip, finalVol);
	}
	
	public void Play (GameObject source, string title, float baseVolume = 1.0f) {

		if(string.IsNullOrEmpty(title)) {
			return;
		}
		
		float finalVol = baseVolume * volumeList[title] * GetCorrespondingVolume();
		// PlayClipAtPoint plays the clip from the source object's position instead of this
		// object's.
		AudioSource.PlayClipAtPoint(Resources.Load(audioList[title]) as AudioClip, source.transform.position, finalVol);
	}
	
	public float GetClipTime(string title) {
		// Returns the clip length in seconds, which SFXRandomLooper uses to time its pauses.
		return (Resources.Load(audioList[title]) as AudioClip).length;
	}
}
