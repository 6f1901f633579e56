using UnityEngine;

/// <summary>
/// One looping channel of AmbientSoundManager.
/// </summary>
public class AudioData {
	public AudioSource source;
	public string title;
	public float baseVolume;
}
