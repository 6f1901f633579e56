using UnityEngine;

/// <summary>
/// An empty behaviour with no logic.
/// </summary>
public class DummyEventChecker : MonoBehaviour {

    

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update () {
 
    }

}
