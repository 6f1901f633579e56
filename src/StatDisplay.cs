/*
 * Writes the current digger's eight stats into whichever labels are assigned, each as a localised
 * name, a colon and the value.
 */
using UnityEngine;

public class StatDisplay : MonoBehaviour {
	public UILabel hpLabel;
	public UILabel lightLabel;
	public UILabel mvSpeedLabel;
	public UILabel jumpLabel;
	public UILabel digPowerLabel;
	public UILabel digSpeedLabel;
	public UILabel durabilityLabel;
	public UILabel sneakLabel;

	// Use this for initialization
	void Start ()
	{
		// Runs only once at Start; later changes to the digger appear only if DisplayStats is
		// called again.
		DisplayStats(Singleton<GameManager>.Instance.CurrentDigger);
	}

	/// <summary>
	/// digger is read for every assigned label, so it must not be null when any label is set.
	/// </summary>
	public void DisplayStats(Digger digger) {
		// Unassigned labels are skipped, so a panel can show any subset; a digger with 5 HP shows
		// the UPGRADE_HP string followed by ": 5".
		if(hpLabel) {
			hpLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_HP") + ": " + digger.Hp;
		}
		if(lightLabel) {
			lightLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_LIGHT_POWER") + ": " + digger.LightPower;
		}
		if(mvSpeedLabel) {
			mvSpeedLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_MOVE_SPEED") + ": " + digger.MoveSpeed;
		}
		if(jumpLabel) {
			jumpLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_JUMP") + ": " + digger.Jump;
		}
		if(digPowerLabel) {
			digPowerLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_DIG_POWER") + ": " + digger.DigPower;
		}
		if(digSpeedLabel) {
			digSpeedLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_DIG_SPEED") + ": " + digger.DigSpeed;
		}
		if(durabilityLabel) {
			durabilityLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_DURABILITY") + ": " + digger.Durability;
		}
		if(sneakLabel) {
			sneakLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_SNEAK") + ": " + digger.Sneak;
		}
	}
}
