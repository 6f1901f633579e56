/*
 * Keeps looping sounds playing on one object. Each caller-chosen id gets its own AudioSource in
 * audioEntries, and a second Play overload drives the object's required main AudioSource.
 * OnSpawned must run before any Play, because it creates audioEntries and fills audioList and
 * volumeList from the ambient list. An entry's volume is its baseVolume times the listed volume
 * for its key. Mute sets every source to zero, and Unmute rebuilds the volumes from the stored
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmbientSoundManager: AudioManager {
	
	/// <summary>
	/// Maps an id, such as a digger's instance ID, to its AudioData, which holds that id's source,
	/// title and baseVolume.
	/// </summary>
	private Dictionary<int, AudioData>		audioEntries;
	/// <summary>
	/// Volume that Unmute restores on the main source; it starts as the inspector value and is
	/// replaced by each Play(title, baseVolume).
	/// </summary>
	private float							audioVolume;
	
	public AmbientSoundManager() {}

	void OnSpawned() {
		audioEntries = new Dictionary<int,AudioData>();
		audioVolume = GetComponent<AudioSource>().volume;
		ParseAudioList("Ambient/AmbientList");
	}
	
	public void Play(int id, string title, float baseVolume = 1.0f) {

		AudioSource source = null;
		AudioData data = null;
		
		if(audioEntries.ContainsKey(id)) {

			data = audioEntries[id];
			source = data.source;
			
			// If the loaded clip's name equals the path listed for title, the call returns here,
			// so the clip keeps playing and the stored title and baseVolume stay unchanged.
			if(source.clip != null && audioList[title] == source.clip.name)
				return;
		} else {
			data = new AudioData();
			// Each new id adds a component, which Stop removes with the entry.
			data.source = gameObject.AddComponent<AudioSource>();
			audioEntries.Add(id, data);
		}
		// The title and baseVolume asked for now are the ones SetVolume and Unmute reuse.
		data.title = title;
		data.baseVolume = baseVolume;
		
		if(volume == VolumeLevel.OFF) {
			data.source.volume = 0.0f;
		} else {
			// Example: baseVolume 0.5 and a listed volume of 0.8 give 0.4. At VolumeLevel.OFF the
			// source still plays, but silently.
			data.source.volume = baseVolume * volumeList[title];
		}
		
		data.source.loop = true;
		data.source.clip = Resources.Load(audioList[title]) as AudioClip;
		data.source.Play();
	}
	
	public void Play(string title, float baseVolume) {

		GetComponent<AudioSource>().volume = (volume == VolumeLevel.OFF) ? 0.0f : baseVolume * volumeList[title];
		
		GetComponent<AudioSource>().loop = true;
		GetComponent<AudioSource>().clip = Resources.Load(audioList[title]) as AudioClip;
		GetComponent<AudioSource>().Play();
		
		// Stored without the OFF check, so a later Unmute restores the audible level.
		audioVolume = baseVolume * volumeList[title];
	}

	public void SetVolume(int id, float baseVolume) {
		if(!audioEntries.ContainsKey(id)) {
			return;
		}

		audioEntries[id].baseVolume = baseVolume;

		if(volume != VolumeLevel.OFF) {
			audioEntries[id].source.volume = baseVolume * volumeList[audioEntries[id].title];
		}
	}

	public void Stop(int id) {
	
		// An unknown id is ignored.
		if(!audioEntries.ContainsKey(id))
			return;
		
		audioEntries[id].source.Stop();
		// Destroying the component lets a later Play with this id add a fresh source.
		Destroy(audioEntries[id].source);
		audioEntries.Remove(id);

	}

	public void Mute() {

		GetComponent<AudioSource>().volume = 0.0f;
		
		foreach(KeyValuePair<int, AudioData> kvp in audioEntries) {
			kvp.Value.source.volume = 0.0f;
		}
	}

	public void Unmute() {

		GetComponent<AudioSource>().volume = audioVolume;
		
		foreach(KeyValuePair<int, AudioData> kvp in audioEntries) {
			// Each entry gets baseVolume times its title's listed volume, the same product Play
			// uses.
			kvp.Value.source.volume = kvp.Value.baseVolume * volumeList[kvp.Value.title] ;
		}
		
	}
}
