/*
 * Shows the HUD portal button, passing this object, while a collider carrying a Digger is inside
 * the trigger, and hides it again when that collider leaves.
 */
using UnityEngine;

public class ExitPortalStructure : MonoBehaviour
{
	public string title;
	public string content;
	public string targetScene;
    public GameObject panelPrefab;
	
	void OnTriggerEnter(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if(digger)
		{
			GameManager.Instance.MetaHud.EnablePortalButton(this.gameObject);
		}
	}

	void OnTriggerExit(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if(digger)
		{
			GameManager.Instance.MetaHud.DisablePortalButton();
		}
	}
}
