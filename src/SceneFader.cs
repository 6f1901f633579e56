/*
 * Covers the screen with a GUITexture that fades from clear to black, then clears the HUD input
 * flags and loads the SceneFlusher scene. The requested scene name is kept in a static field.
 */
using UnityEngine;
using Holoville.HOTween;

public class SceneFader : MonoBehaviour {
	public static string sceneName;

	public void Init(string sceneName, float fadeSpeed) {
		GetComponent<GUITexture>().pixelInset = new Rect(0, 0, Screen.width, Screen.height);
		GetComponent<GUITexture>().color = Color.clear;
		SceneFader.sceneName = sceneName;
		
		HOTween.To(this.GetComponent<GUITexture>(), fadeSpeed, new TweenParms().Prop("color", Color.black).OnComplete(delegate()
		{
			//this doubles as the preloader
			StrataHUDManager.GUI_INPUT_MODE = false;
			StrataHUDManager.GUI_MODAL_PRESENT = false;
			Application.LoadLevel("SceneFlusher");
		}));
	}
}
