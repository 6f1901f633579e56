using UnityEngine;

public class InputManager : MonoBehaviour
{
	private RaycastHit hit;
	private Ray ray;
	
	// Use this for initialization
	void Start() {}

	// Update is called once per frame
	void Update()
	{
		// Only the left button, on the frame it goes down. This relies on a camera tagged
		// MainCamera, because Camera.main is null without one.
		if(Input.GetMouseButtonDown(0))
		{
			hit = new RaycastHit();
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			if(Physics.Raycast(ray, out hit))
				ResolveClickedObject(hit.collider.gameObject);
		}
	}
	
	private void ResolveClickedObject(GameObject obj)
	{
	}
}
