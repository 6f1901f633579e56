/*
 * While a collider with a Digger is in the trigger, the HUD offers sell and restore buttons for
 * this object; on exit both are hidden and save data is written.
 */
using UnityEngine;

public class SellStructure : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if(digger)
		{
			GameManager.Instance.MetaHud.EnableSellButton(this.gameObject);
			GameManager.Instance.MetaHud.EnableRestoreButtons(this.gameObject);
		}
	}

	void OnTriggerExit(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if(digger)
		{
			GameManager.Instance.MetaHud.DisableSellButton();
			GameManager.Instance.MetaHud.DisableRestoreButtons();
			GameManager.Instance.SaveUtil.SaveData();
		}
	}
}
