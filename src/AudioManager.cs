/*
 * Base for the audio managers. ParseAudioList maps each key to a resource path and a per-key
 * volume multiplier, and subclasses read both when they play a key. Volume holds the level, and
 * GetCorrespondingVolume turns it into a number.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

[RequireComponent(typeof(AudioSource))]
public class AudioManager: MonoBehaviour {
	
	protected Dictionary<string, string>	audioList;
	protected Dictionary<string, float>		volumeList;
	
	protected VolumeLevel					volume;
	
	public AudioManager() {}
	
	void OnSpawned() {
		volume = VolumeLevel.MED;
	}
	
	public VolumeLevel Volume {
		get {
			return volume;
		}
		
		set {
			volume = value;
			
			// Sets every AudioSource on the object to the bare level value, replacing any per-key
			// or per-call scaling applied earlier.
			foreach(AudioSource source in GetComponents<AudioSource>()) {
				source.volume = GetCorrespondingVolume();
			}
		}
	}
	
	public float GetCorrespondingVolume() {
	
		// The value -1 is returned only for a level outside the four cases.
		float volume = -1.0f;
	
		switch(this.volume) {
			case VolumeLevel.OFF:
				volume = 0.0f;
				break;
			case VolumeLevel.LOW:
				volume = Constants.VOLUME_LOW;
				break;
			case VolumeLevel.MED:
				volume = Constants.VOLUME_MED;
				break;
			case VolumeLevel.HIGH:
				volume = Constants.VOLUME_HIGH;
				break;
		}
		return volume;
	}	
	
	public void ParseAudioList(string filename) {
		audioList = new Dictionary<string, string>();
		volumeList = new Dictionary<string, float>();
		
		TextAsset txt = Resources.Load("Audio/" + filename) as TextAsset;
		XmlDocument doc = new XmlDocument();
		// With no resolver, the XML cannot pull in external resources.
		doc.XmlResolver = null;
		doc.LoadXml(txt.text);
			
		// The query matches AudioAsset elements at any depth.
		XmlNodeList nodeList = doc.SelectNodes("//AudioAsset");
		
		foreach(XmlNode node in nodeList) {
			// Example: key "Drill" with dir "Ambient" and file "drill" maps to "Ambient/drill". A
			// duplicate key makes Add throw, and a missing key, dir or file attribute fails here.
			audioList.Add(node.Attributes["key"].Value, node.Attributes["dir"].Value + "/" + node.Attributes["file"].Value);
			// float.Parse reads the volume using the current culture, and an absent volume
			// attribute gives a multiplier of 1.0.
			if(node.Attributes["volume"] != null)
				volumeList.Add(node.Attributes["key"].Value, float.Parse(node.Attributes["volume"].Value));
			else
				volumeList.Add(node.Attributes["key"].Value, 1.0f);
		}
	}
}
