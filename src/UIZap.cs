using UnityEngine;

public class UIZap : MonoBehaviour {
	public bool zapper = false;
	public float zapFrequency;
	private float zapFreqTemp;
	public float zapAlpha;
	private AnimatedAlpha thisAlpha;
	// Use this for initialization
	void Start () {
		thisAlpha = GetComponent<AnimatedAlpha>();
	}
	
	// Update is called once per frame
	void Update () {
		if(zapper == true)
		{
			// The countdown drops by 0.01 per frame, so timing depends on frame rate. It starts at
			// 0, so the first frame zaps at once.
			zapFreqTemp = zapFreqTemp - 0.01f;
			if(thisAlpha.alpha > 0.9f){
				thisAlpha.alpha -= 0.04f; //Zap off
			}
			else if(thisAlpha.alpha > 0 && thisAlpha.alpha <= 0.9f){
				thisAlpha.alpha -= 0.15f; //Zap off
			}
			if(zapFreqTemp <= 0){
				thisAlpha.alpha = 1; //Zap on
				Zapped();
			}
		}
	}
		
		void Zapped(){
			transform.localEulerAngles = new Vector3(0,0,Random.Range(0f, 180f));
			// Next zap comes in 1 to 100 frames when zapFrequency is 1: 0.01 to 1, minus 0.01 per
			// frame.
			zapFreqTemp = zapFrequency * Random.Range(0.01f, 1);
		}
}
