using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimSoundHandler {
	public static IEnumerator PlaySound(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum) {
		
		// The frame's event info string is used as the SFX key; an empty one plays nothing.
		string sfxKey = clip.GetFrame(frameNum).eventInfo;
		
		float volume = 1.0f;
		
		// REDUCE VOLUME BASED ON PLAYER'S LIGHT
		if(!Singleton<GameManager>.Instance.CurrentStrata.metaLevel) {
			GameObject sourceObj = animator.gameObject;
			Digger digger = sourceObj.GetComponent<Digger>();
			
			if(digger) {
				
				StrataTile tile = digger.CurrentTile;
				
				// MUTE SFX VOLUME IF IT'S MUTED OR STRATA TILE IS IN THE DARK
				if(Singleton<GameManager>.Instance.SfxManager.Volume == VolumeLevel.OFF || !tile.IsLit(LightSource.DIGGER_LIGHT_ID)) {
					volume = 0.0f;
				} else {
					// Light deduction of 0 gives full volume; a deduction of 0.4 gives 0.6.
					volume = 1.0f - digger.CurrentTile.GetLightDeduction(LightSource.DIGGER_LIGHT_ID);
				}
			}
		}
		

		Singleton<GameManager>.Instance.SfxManager.Play(sfxKey, volume);
		yield return null;
	}
}
