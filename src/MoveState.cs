using UnityEngine;

public class MoveState : CharacterState
{
	private const float MOVE_TOLERANCE = 0.001f;

	private Digger digger;
	private bool initialized;
	private CharacterState nextState;
	private StrataTile targetTile;
	private float tileDistance;
	private bool canUpdate;

	public override void Init(Digger digger)
	{
		this.digger = digger;
		targetTile = this.digger.TargetTile;

		if (targetTile == null)
			tileDistance = 0;
		else {
			this.digger.UpdateRotation();
			// A tile width is used as the walk distance, so speed is tiles per second.
			tileDistance = Singleton<GameManager>.Instance.CurrentStrata.Interval.x;

			//Monsters check for digger when moved anywhere
			if (this.digger.MonsterAttr != null)
				this.digger.MonsterAttr.DetectDigger();
		}

		StrataTile belowTile = this.digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
		// The effect of the tile below can make the current tile fall-able, so CanFall is checked
		// only after it runs.
		if (belowTile && belowTile.Effect != null) {
			belowTile.Effect.Execute();
			if (this.digger.CurrentTile.CanFall()) {
				this.digger.TargetTile = belowTile;
				this.digger.MoveDirection = TileDirection.TILE_SOUTH;

				this.digger.EnterState(new FreeFallState());
			}
		}

		// A walk that begins already past the tile centre in the move direction updates the
		// current tile at once.
		canUpdate = InTile();

		initialized = true;
	}

	public override void Update()
	{
		if (!initialized)
			return;

		if (targetTile == null) { //Clear target
			digger.PlayAnim("Idle");
			if (nextState == null)
				digger.EnterState(new IdleState());
			else
				digger.EnterState(nextState);

			return;
		}

		// Only sideways moves turn into attacks. The tile stays marked so AttackState can find its
		// target.
		if (targetTile.HasEnemy(digger) && (digger.MoveDirection == TileDirection.TILE_EAST || digger.MoveDirection == TileDirection.TILE_WEST)){
			if (!targetTile.IsMarked(digger.gameObject))
				targetTile.AddMarker(digger.gameObject);

			digger.EnterState(new AttackState());
			return;
		}

		//In target, another digger arrived there first
		if (digger.MonsterAttr != null && targetTile != digger.CurrentTile && targetTile.IsOccupied()) {
			digger.EnterState(new IdleState());
			return;
		}

		MoveTargetPos();
	}

	private void MoveTargetPos()
	{
		if (targetTile.TilePower == 0) { //Movable tile
			if (digger.MoveDirection == TileDirection.TILE_NORTH) { //A step up is climbed by jumping
				digger.EnterState(new JumpState());
				return;
			}
			if (digger.MoveDirection == TileDirection.TILE_NONE ||
				(digger.CurrentTile != targetTile && digger.CurrentTile.CheckAdjacency(targetTile) == TileDirection.TILE_NONE)) { //Reached end of path
				if (digger.GetPathCount() == 0)	{ //If finished Path, IdleState. Else switch to JumpState to jump to next path
					digger.GoalTile = null; //Cancel goal since another command was entered
					digger.EnterState(new IdleState());
				} else
					digger.EnterState(new JumpState());
				
				return;
			} else if (digger.CurrentTile != targetTile && digger.CurrentTile.CheckAdjacency(targetTile) == TileDirection.TILE_NONE && digger.GetPathCount() > 0) { //Not a monster falling
				digger.EnterState(new IdleState());
				return;
			} else
				digger.PlayAnim("Walk");

			//Move
			Vector3 origPos = digger._transform.position;
			Vector3 newPos = targetTile.GetWorldPos() + digger.offsetPos;
			newPos.z = origPos.z;

			//Set speed based on walk upgrade
			float tileSpeed = 0f;
			// Each MoveSpeed level takes WALK_UNIT_DEDUCTION off the walk time, which never goes
			// below WALK_FASTEST_SPEED. The speed is tileDistance divided by that time.
			float modifiedWalkSpeed = Constants.WALK_BASE_SPEED - digger.MoveSpeed * Constants.WALK_UNIT_DEDUCTION;
			if (modifiedWalkSpeed < Constants.WALK_FASTEST_SPEED)
				tileSpeed = tileDistance / Constants.WALK_FASTEST_SPEED;
			else
				tileSpeed = tileDistance / modifiedWalkSpeed;

			//Movement
			digger._transform.position = Vector3.MoveTowards(origPos, newPos, Time.deltaTime * tileSpeed);
			origPos = digger._transform.position;

			//Update tile when in targetTile
			if (!canUpdate && InTile()) {
				canUpdate = true;
				// A hop makes the target current early; its trap is resolved on arrival.
				if (digger.CurrentTile != targetTile)
					digger.CurrentTile.ResolveTrap(digger);
			}

			if (canUpdate)
				digger.UpdateCurrentTile(targetTile);

			//Set new position
			if (Mathf.Abs(origPos.x - newPos.x) <= MOVE_TOLERANCE && Mathf.Abs(origPos.y - newPos.y) <= MOVE_TOLERANCE) {
				digger._transform.position = new Vector3(newPos.x, newPos.y, origPos.z);

				if (digger.CamHandler)
					digger.CamHandler.UpdatePos(true);

				if (digger.MonsterAttr != null)
					digger.MonsterAttr.DetectDigger();

				digger.ExposeVisibleTiles();
				targetTile.RemoveMarker(digger.gameObject);
				targetTile.ResolveTrap(digger);

				//Check if enemy is found, so player can attack
				if (targetTile.HasEnemy(digger)) {
					digger.TargetTile = targetTile;
					nextState = new AttackState();
				}

				//Trap Interruption
				if (nextState != null) {
					// Clearing targetTile makes SetNextState accept a later MoveState instead of
					// dropping it.
					targetTile = null;
					digger.EnterState(nextState);
					return;
				}

				digger.GetNextTargetTile();

				//Check if there is willing aura effect from tile below
				StrataTile nextTile = digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
				if (nextTile != null && nextTile.Effect != null)
					nextTile.Effect.Execute();

				//Fall if next tile is invalid (this high order check doesn't fix targetTile to non-marked markers)
				if (targetTile.CanFall()) {
					//Remove target for the tile above (current target) since it's already current tile
					if (digger.TargetTile != null && digger.TargetTile != nextTile)
						digger.TargetTile.RemoveMarker(digger.gameObject);

					digger.TargetTile = nextTile;
					digger.MoveDirection = TileDirection.TILE_SOUTH;

					digger.EnterState(new FreeFallState());
				}

				// If FreeFallState was entered above, this still copies the fall target, but this
				// instance is no longer running.
				targetTile = digger.TargetTile;
			}
		} else if (digger.MonsterAttr == null) {
			digger.PlayAnim("Stand");
			digger.EnterState(new DigState());
		} else //Edge case for handling monster entering indestructible tiles
			digger.EnterState(new IdleState());
	}

	public override void SetNextState(CharacterState nextState)
	{ //Distinct from old nextState logic; so diggers will move again with new MoveState after trap is set
		// Dropping a queued MoveState while walking keeps the current walk going, so it is not
		// restarted.
		if (nextState as MoveState != null && targetTile != null)
			this.nextState = null;
		else
			this.nextState = nextState;
	}

	public bool InTile()
	{ //can update on the beginning
		//On the left of target, also verifies for direction
		if (digger.MoveDirection == TileDirection.TILE_WEST && digger.CurrentTile.GetWorldPos().x >= digger._transform.position.x)
			return true;

		//On the right of target, also verifies for direction
		if (digger.MoveDirection == TileDirection.TILE_EAST && digger.CurrentTile.GetWorldPos().x <= digger._transform.position.x)
			return true;

		return false;
	}
}
