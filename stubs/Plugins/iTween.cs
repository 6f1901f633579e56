// Stand-in for the iTween library: ValueTo eases between two Vector2 values over the given time,
// calling the onupdate method by name each frame and the oncomplete method at the end.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Hashtable args;
	private float elapsed;

	public static void ValueTo(GameObject target, Hashtable args)
	{
		target.AddComponent<iTween>().args = args;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float time = args.ContainsKey("time") ? (float)args["time"] : 1f;
		float t = time <= 0f ? 1f : Mathf.Clamp(elapsed / time, 0f, 1f);
		Vector2 from = (Vector2)args["from"];
		Vector2 to = (Vector2)args["to"];
		GameObject updateTarget = args.ContainsKey("onupdatetarget") ? (GameObject)args["onupdatetarget"] : gameObject;
		if(args.ContainsKey("onupdate"))
			Engine.SendToObject(updateTarget, (string)args["onupdate"], from + (to - from) * t);
		if(t < 1f)
			return;
		if(args.ContainsKey("oncomplete"))
			Engine.SendToObject(gameObject, (string)args["oncomplete"]);
		Destroy(this);
	}
}
