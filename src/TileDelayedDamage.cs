/*
 * Waits the time given to Init, then has the StrataTile on this object attack its occupants once
 * for the stored damage and removes this component; before Init, Update does nothing.
 */
using UnityEngine;

public class TileDelayedDamage : MonoBehaviour
{
	private CountdownTimer timer;
	private int damage;
	

	public void Init(float waitTime, int damage)
	{
		timer = new CountdownTimer(waitTime, false);
		this.damage = damage;
	}
	
	void Update ()
	{
		if(timer != null)
		{
			timer.Update();
			if(timer.HasElapsed())
			{
				StrataTile tile = GetComponent<StrataTile>();
				tile.AttackOccupants(damage, false);
				timer = null;
				Destroy(this);
			}
		}
	}
}
