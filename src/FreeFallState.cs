/*
 * Moves a digger straight down one tile at a time while the tile below lets it fall, then lands it
 * and hands it to a move or idle state once the landing animation ends. Init takes the digger's
 * target tile as its own and decides once whether a non-monster will splat, judged by the column
 * below. Update does nothing until Init has run, and it speeds up each further southward step up
 * to a cap. The static playSplat flag is shared by every instance and is cleared on each landing.
 */
using UnityEngine;

public class FreeFallState : CharacterState
{
	private const float MOVE_TOLERANCE = 0.001f;
	/// <summary>
	/// Shared by all instances. Init sets it and the landing reads it, so a splat chosen at the
	/// start of a fall survives each re-entry along the way.
	/// </summary>
	public static bool playSplat = false;

	private Digger digger;
	private bool initialized;
	private float fallSpeed;
	private StrataTile targetTile;

	public override void Init(Digger digger)
	{
		this.digger = digger;

		fallSpeed = Constants.START_FALL_SPEED;
		targetTile = this.digger.TargetTile;
		// The fall tracks its own tile in targetTile, which leaves digger.TargetTile free for
		// GetNextTargetTile to refill from the path on each arrival.
		this.digger.TargetTile = null;

		if (this.digger.CamHandler)
			this.digger.CamHandler.UpdatePos(false);

		CheckPath();
		this.digger.UpdateRotation();

		// GetFallCount starts at 1 and adds one for each tile, from targetTile southward, whose
		// CanFall is true. For example, if only targetTile can fall, the count is 2, and that is
		// compared with Jump plus the splat distance.
		if (this.digger.MonsterAttr == null && !playSplat && GetFallCount() >= this.digger.Jump + Constants.FALL_SPLAT_DISTANCE)
			playSplat = true;

		initialized = true;
		this.digger.PlayAnim("FreeFall");
	}

	public override void Update()
	{
		if (initialized) {
			Vector3 origPos = digger.transform.position;
			Vector3 newPos = targetTile.GetWorldPos();
			newPos.z = origPos.z;

			//Move
			digger._transform.position = Vector3.MoveTowards(origPos, newPos, Time.deltaTime * fallSpeed);
			origPos = digger._transform.position;

			digger.UpdateCurrentTile(targetTile);

			//Set to new position
			if (Mathf.Abs(origPos.x - newPos.x) <= MOVE_TOLERANCE && Mathf.Abs(origPos.y - newPos.y) <= MOVE_TOLERANCE) {
				digger._transform.position = new Vector3(newPos.x, newPos.y, origPos.z);
				digger.ExposeVisibleTiles();
				targetTile.RemoveMarker(digger.gameObject);
				targetTile.ResolveTrap(digger);
				// Read before GetNextTargetTile, so acceleration depends on the direction of the
				// step that just finished.
				TileDirection lastMoveDir = digger.MoveDirection;
				digger.GetNextTargetTile();

				StrataTile nextTile = targetTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
				// A south tile with TilePower 0 lets the fall continue; anything else, including
				// no tile at all, ends it in a landing.
				if (nextTile != null && nextTile.TilePower == 0) { //Chance to keep falling
					if (nextTile.Effect != null)
						nextTile.Effect.SetDirection(TileDirection.TILE_SOUTH);

					if (lastMoveDir == TileDirection.TILE_SOUTH) { //Continuous free falling accelerates
						fallSpeed += Constants.FALL_ACCELERATION;
						// Clamps the speed, so repeated FALL_ACCELERATION additions never exceed
						// MAX_FALL_SPEED.
						fallSpeed = fallSpeed > Constants.MAX_FALL_SPEED ? Constants.MAX_FALL_SPEED : fallSpeed;
					}

					targetTile = nextTile;

					//Fix target
					if (digger.TargetTile != null && digger.TargetTile != nextTile) {
						// The path's target is no longer where the digger is heading, so its
						// marker is dropped to keep the tile from staying claimed.
						digger.TargetTile.RemoveMarker(digger.gameObject);
						digger.TargetTile = null;
					}

					digger.MoveDirection = TileDirection.TILE_SOUTH;
					CheckPath();
				} else {
					//Prepare post-animation routine
					bool adjacentTarget = digger.TargetTile != null && digger.CurrentTile.CheckAdjacency(digger.TargetTile) != TileDirection.TILE_NONE;
					// adjacentTarget is computed at landing time and captured. The handler clears
					// itself first so that it fires only once.
					digger.Anim.AnimationCompleted = (arg1, arg2) => {
						digger.Anim.AnimationCompleted = null;
						SwitchToNextState(adjacentTarget);
					};

					//Stop falling when free fall has to end
					//(Note: non monsters play landing animations)
					if (digger.MonsterAttr == null && playSplat)
						digger.PlayAnim("Splat");
					else
						digger.PlayAnim("Land");

					playSplat = false;

					//Shake from landing
					if (nextTile != null) {
						ShakePropagator.PropagateShake(nextTile, TileDirection.TILE_SOUTH, Constants.DIGGER_SHAKE_STRENGTH, Constants.DIGGER_SHAKE_STRENGTH);
						digger.SpawnPuff();
					}

					//Check if there is an occupant in the landed tile
					if (digger.CurrentTile.IsOccupied())
						digger.CurrentTile.RecoilOccupants(digger, TileDirection.TILE_NONE, false);

					// Stops Update from moving the digger again; the animation callback performs
					// the state change.
					initialized = false;
				}
			}
		}
	}

	/// <summary>
	/// Resumes walking only when the path target touches the landed tile; otherwise the leftover
	/// path is discarded.
	/// </summary>
	public void SwitchToNextState(bool adjacentTarget)
	{
		if (adjacentTarget)
			digger.EnterState(new MoveState());
		else {
			digger.ClearMovePath();
			digger.EnterState(new IdleState());
		}
	}

	public override void SetNextState(CharacterState nextState) { }

	private void CheckPath()
	{
		if (!targetTile.IsMarked(digger.gameObject))
			digger.ClearMovePath();
	}

	private int GetFallCount()
	{
		int fallCount = 1;	//Counts tile of first fall

		for (StrataTile nextTile = targetTile; nextTile.CanFall(); nextTile = nextTile.GetAdjacentTile(TileDirection.TILE_SOUTH))
			fallCount++;

		return fallCount;
	}
}
