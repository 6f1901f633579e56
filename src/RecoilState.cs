using UnityEngine;

public class RecoilState : CharacterState
{
	private const float MOVE_TOLERANCE = 0.001f;

	private Digger digger;
	private bool initialized;
	private StrataTile targetTile;
	private float tileDistance;
	private Digger enemy;
	private TileDirection recoilDirection;

	public override void Init(Digger digger)
	{
		this.digger = digger;
		targetTile = this.digger.TargetTile;
		// The tile being left gives up its marker before the knockback moves the digger.
		this.digger.CurrentTile.RemoveMarker(this.digger.gameObject);

		if (targetTile == null)
			tileDistance = 0;
		else
			tileDistance = Vector3.Distance(targetTile.GetWorldPos(), this.digger.CurrentTile.GetWorldPos());
		// The animation is paused during the push and resumed only when the target is cleared.
		this.digger.Anim.Pause();

		//Calculations for recoil back
		recoilDirection = digger.CurrentTile.CheckAdjacency(targetTile);
		digger.MoveDirection = recoilDirection;
		initialized = true;
	}

	public override void Update()
	{
		if (!initialized)
			return;

		if (targetTile == null) { //Clear target
			digger.Anim.Resume();
			digger.EnterState(new IdleState());
			return;
		}

		MoveToTargetPos();
	}

	private void MoveToTargetPos()
	{//recoil animation
		//Movement calculations
		Vector3 origPos = digger._transform.position;
		Vector3 newPos = targetTile.GetWorldPos();
		newPos.z = origPos.z;

		float tileSpeed = tileDistance / Constants.RECOIL_SPEED;

		//Movement
		digger._transform.position = Vector3.MoveTowards(origPos, newPos, Time.deltaTime * tileSpeed);
		origPos = digger._transform.position;

		digger.UpdateCurrentTile(targetTile);

		//Once recoil is complete, prepare Enemy and itself for the next state
		if (Mathf.Abs(origPos.x - newPos.x) <= MOVE_TOLERANCE && Mathf.Abs(origPos.y - newPos.y) <= MOVE_TOLERANCE) {
			digger._transform.position = new Vector3(newPos.x, newPos.y, origPos.z);
			digger.ExposeVisibleTiles();
			targetTile.RemoveMarker(digger.gameObject);
			targetTile.ResolveTrap(digger);

			if (enemy != null)
				enemy.Resume();

			//If falling, goalTile automatically become null (Monster has other cosideration)
			if (targetTile.CanFall()) {
				StrataTile nextTile = digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);

				//Remove target for the tile above (current target) since it's already current tile
				if (digger.TargetTile != null && digger.TargetTile != nextTile)
					digger.TargetTile.RemoveMarker(digger.gameObject);

				digger.TargetTile = nextTile;
				digger.MoveDirection = TileDirection.TILE_SOUTH;

				digger.EnterState(new FreeFallState());
				return;
			}

			//Handle recoil to other occupant
			if (digger.CurrentTile.HasOtherOccupants(digger))
				digger.CurrentTile.RecoilOccupants(digger, recoilDirection, false);
			digger.GoalTile = null;

			//Apply recoil damage
			if (digger.CurrentTile.TilePower > 0)
				digger.ApplyDamage(digger.Hp);
			else
				targetTile = null;
		}
	}

	public void SetEnemy(Digger enemy)
	{
		this.enemy = enemy;
		// The enemy stays paused until this digger finishes the recoil.
		this.enemy.Pause();
	}

	public override void SetNextState(CharacterState nextState){}
}
