/*
 * Stretches a GUITexture over the whole screen and fades it from clear to white over fadeSpeed
 * seconds.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScreenFader : MonoBehaviour {
	public void Init(float fadeSpeed) {
		GetComponent<GUITexture>().pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		GetComponent<GUITexture>().color = Color.clear;
		
		HOTween.To(this.GetComponent<GUITexture>(), fadeSpeed, new TweenParms().Prop("color", Color.white));
	}
}
