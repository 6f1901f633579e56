/*
 * A Digger entering the trigger gets the HUD upgrade button for this object and structName;
 * leaving hides the upgrade and equip buttons and writes save data.
 */
using UnityEngine;

public class UpgradeStructure : MonoBehaviour
{
	public string structName;

	void OnTriggerEnter(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if(digger)
		{
			GameManager.Instance.MetaHud.EnableUpgradeButton(this.gameObject, structName);
		}
	}

	void OnTriggerExit(Collider other)
	{
		Digger digger = other.gameObject.GetComponent<Digger>();
		if(digger)
		{
			GameManager.Instance.MetaHud.DisableUpgradeButton();
			GameManager.Instance.MetaHud.DisableEquipButton();
			GameManager.Instance.SaveUtil.SaveData();
		}
	}
}
