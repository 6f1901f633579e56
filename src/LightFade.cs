using UnityEngine;

/// <summary>
/// Fades the renderer's material alpha while FadeFlag is set.
/// </summary>
public class LightFade : MonoBehaviour {

	private bool FadeFlag;


	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if (FadeFlag)
		{
			// Lowers alpha by 0.25 per second, so the 0.5 set by FadeIn reaches 0 after about 2
			// seconds.
			this.gameObject.GetComponent<Renderer>().material.color -= new Color(0, 0, 0, 0.25f * Time.deltaTime);
		}
	}
	void FadeIn()
	{
		FadeFlag = false;
		// Stops fading and resets to white at half opacity.
		this.gameObject.GetComponent<Renderer>().material.color = new Color(1, 1, 1, 0.5f);
	}
	void FadeOut()
	{
		FadeFlag = true;

	}
}
