/*
 * Lifts a digger up a column of tiles marked on its path, at most its Jump value, then leaves it
 * idle, drops it into free fall, or arcs it sideways onto a horizontal path tile. Init counts the
 * climb and derives a starting speed. The climb begins through PostAnimRoutine, either when the
 * Jump clip completes or, when that clip is missing, when a countdown elapses. Update then moves
 * one tile per step and slows toward the top. The static goalFailed and prevGoalTile fields are
 * shared across jumps, so a goal that ends two consecutive jumps is dropped.
 */
using UnityEngine;

using Holoville.HOTween; //External Library: HOTween
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Core;

public class JumpState : CharacterState
{
	public bool lastJump;
	public int distance;
	public float startJumpSpeed;
	public float excessTiles;

	private const float MOVE_TOLERANCE = 0.001f;
	/// <summary>
	/// Static, so failure tracking carries over between separate JumpState instances.
	/// </summary>
	private static bool goalFailed;
	private static StrataTile prevGoalTile;

	private Digger digger;
	private CharacterState nextState;
	private bool initialized;
	private StrataTile targetTile;
	private float jumpNum;
	private StrataTile sideTile;
	private CountdownTimer timer;

	public override void Init(Digger digger)
	{
		this.digger = digger;
		targetTile = this.digger.TargetTile;
		this.digger.UpdateRotation();

		if (this.digger.Jump == 0) {
			this.digger.EnterState(new IdleState());
			return;
		}

		distance = 0;
		excessTiles = 0f;
		// Counts consecutive tiles marked for this digger going north from the target, stopping at
		// Jump tiles or at the first unmarked or missing tile.
		for (StrataTile nextTile = targetTile;
				distance < this.digger.Jump && nextTile != null && nextTile.IsMarked(this.digger.gameObject);
				nextTile = nextTile.GetAdjacentTile(TileDirection.TILE_NORTH))
		{
			distance++;
		}

		distance = distance > this.digger.Jump ? this.digger.Jump : distance;
		// Each extra tile adds one JUMP_ACCELERATION; a 3-tile climb starts at JUMP_SLOWEST_SPEED
		// plus 2 accelerations.
		startJumpSpeed = Constants.JUMP_SLOWEST_SPEED + (distance - 1) * Constants.JUMP_ACCELERATION;

		float excessSpeed = startJumpSpeed - Constants.JUMP_FASTEST_SPEED;
		if (excessSpeed > 0) {
			// The number of tiles' worth of acceleration cut off by the cap. For example, an
			// excess of 2.5 accelerations gives 3, so the first 3 tiles run at the capped speed
			// before slowing begins.
			excessTiles = Mathf.CeilToInt(excessSpeed / Constants.JUMP_ACCELERATION);
			startJumpSpeed = Constants.JUMP_FASTEST_SPEED;
		}

		// With a Jump clip, its completion starts the climb. Otherwise a timer does, and that
		// timer gets shorter as MoveSpeed rises.
		if (this.digger.Anim != null && this.digger.Anim.GetClipByName("Jump") != null) {
			this.digger.Anim.AnimationCompleted = PostAnimRoutine;
			this.digger.PlayAnim("Jump");
		} else
			timer = new CountdownTimer(Constants.BASE_JUMP_WAIT - this.digger.MoveSpeed * Constants.JUMP_DEDUCTION, false);
	}

	public override void Update()
	{ //Jump up
		if (timer != null) {
			timer.Update();
			if (timer.HasElapsed()) {
				PostAnimRoutine(null, null);
				timer = null;
			}
		}

		// lastJump means the sideways tween owns the motion, so this per-frame stepping must stop.
		if (!initialized || lastJump)
			return;

		if (targetTile != null) {
			Vector3 origPos = digger.transform.position;
			Vector3 newPos = targetTile.GetWorldPos();
			newPos.z = origPos.z;

			//Update jump speed (end speed up)
			float jumpSpeed = startJumpSpeed;
			// Once jumpNum reaches excessTiles, the speed drops by one acceleration per further
			// tile; with excessTiles 0 and jumpNum 2, the speed is startJumpSpeed minus 2
			// accelerations.
			if (jumpNum >= excessTiles)
				jumpSpeed = startJumpSpeed - (jumpNum - excessTiles) * Constants.JUMP_ACCELERATION;

			//Move
			digger.transform.position = Vector3.MoveTowards(origPos, newPos, Time.deltaTime * jumpSpeed);
			origPos = digger.transform.position;
			digger.UpdateCurrentTile(targetTile);

			//Set to new position
			if (Mathf.Abs(origPos.x - newPos.x) <= MOVE_TOLERANCE && Mathf.Abs(origPos.y - newPos.y) <= MOVE_TOLERANCE) {
				jumpNum++;
				digger.transform.position = new Vector3(newPos.x, newPos.y, origPos.z);
				digger.ExposeVisibleTiles();
				targetTile.RemoveMarker(digger.gameObject);
				digger.GetNextTargetTile();

				// A next target with TilePower above 0 is solid, so the climb cannot continue into
				// it.
				bool isObstacle = digger.TargetTile != null && digger.TargetTile.TilePower > 0;
				if (jumpNum == digger.Jump || isObstacle) { //Jump end
					StrataTile nextTile = digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);

					//Remove current target since it's already current tile
					if (digger.TargetTile != null)
						digger.TargetTile.RemoveMarker(digger.gameObject);

					//Fail marking goal ONLY if it never fails twice in the same direction
					if (digger.MonsterAttr == null) {
						// A second consecutive jump end with the same goal clears the goal;
						// otherwise the goal is recorded as failed once.
						if (goalFailed && digger.GoalTile == prevGoalTile) {
							digger.GoalTile = null;
							prevGoalTile = null;
							goalFailed = false;
						} else {
							prevGoalTile = digger.GoalTile;
							goalFailed = true;
						}
					}

					//Fall if next tile is invalid
					if (digger.TargetTile != null && digger.TargetTile.CanFall()) {
						digger.TargetTile = nextTile;
						digger.MoveDirection = TileDirection.TILE_SOUTH;
						digger.EnterState(new FreeFallState());
					} else
						digger.EnterState(new IdleState());

					return;
				} else { //Continue jumping
					if (digger.TargetTile != null) {
						targetTile = digger.TargetTile;
						CheckEndJump();
					}
				}
			}
		}
	}

	public override void SetNextState(CharacterState nextState)
	{
		this.nextState = nextState;
	}

	/// <summary>
	/// Clears the completion handler, restarts the tile count, checks at once for a sideways exit,
	/// then lets Update begin climbing.
	/// </summary>
	private void PostAnimRoutine(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		if (digger.Anim != null)
			digger.Anim.AnimationCompleted = null;

		jumpNum = 0f;
		CheckEndJump();
		digger.PlayAnim("FreeFall");

		initialized = true;
	}

	/// <summary>
	/// Only a horizontal next move into a tile with TilePower 0 ends the climb sideways; every
	/// other move leaves the climb going.
	/// </summary>
	public void CheckEndJump()
	{
		PathData moveData = digger.PeekNextMove();
		bool moveIsHorizontal = moveData.direction == TileDirection.TILE_EAST || moveData.direction == TileDirection.TILE_WEST;
		bool moveEnd = moveIsHorizontal && moveData.tile.TilePower == 0;

		//Transition onto side tile
		if (moveEnd) {
			sideTile = moveData.tile;
			digger.MoveDirection = moveData.direction;
			CreateJumpPath();
			return;
		}
	}

	/// <summary>
	/// Builds a three-point curved tween: the current position, the near vertical edge of the side
	/// tile's sprite at mid-height, and the side tile's position plus the offset. Its update
	/// callback drives the landing by elapsed time.
	/// </summary>
	public void CreateJumpPath()
	{
		//Time to wait before entering a new state, after the character has reached the side tile
		CountdownTimer animTimer = new CountdownTimer(Constants.END_PATH_JUMP_SPEED, false);
		// Phase of the landing: 0 is in flight, 1 means Land has played, 2 means arrived.
		int state = 0;
		lastJump = true;

		targetTile.RemoveMarker(digger.gameObject);
		digger.GetNextTargetTile();

		//Calculations and position setup for arc motion
		Vector3 spriteMinBound = sideTile.SpriteRef.GetComponent<Renderer>().bounds.min;
		Vector3 spriteMaxBound = sideTile.SpriteRef.GetComponent<Renderer>().bounds.max;
		Vector3 destPos = sideTile.GetWorldPos() + digger.offsetPos;
		destPos.z = digger._transform.position.z;

		Vector3[] path = new Vector3[3];
		path[0] = digger._transform.position;

		if (digger.MoveDirection == TileDirection.TILE_EAST)
			path[1] = new Vector3(spriteMinBound.x, (spriteMinBound.y + spriteMaxBound.y) / 2f, destPos.z);
		else if (digger.MoveDirection == TileDirection.TILE_WEST)
			path[1] = new Vector3(spriteMaxBound.x, (spriteMinBound.y + spriteMaxBound.y) / 2f, destPos.z);

		path[2] = destPos;

		HOTween.To(digger._transform, Constants.END_PATH_JUMP_SPEED, new TweenParms().
								Prop("position", new PlugVector3Path(path, EaseType.EaseOutExpo, PathType.Curved)).
								Ease(EaseType.EaseInQuint).OnUpdate(() => {

			if (digger.CamHandler != null)
				digger.CamHandler.UpdatePos(true);

			//Wait to arrive
			if (animTimer != null) {
				animTimer.Update();

				// The 20% check comes first, so a frame that passes both marks jumps straight to
				// arrival without playing Land.
				if (state < 2 && animTimer.TimeElapsed() >= animTimer.GetDuration() * 0.2f) {
					state = 2;

					digger.UpdateCurrentTile(sideTile);
					if (sideTile.IsOccupied()) {
						TileDirection recoilDirection = digger.GetHorizontalDirection();
						sideTile.RecoilOccupants(digger, recoilDirection, false);
					}

					if (sideTile.CanFall())
						digger.EnterState(new FreeFallState());
					else {
						ShakePropagator.PropagateShake(sideTile.GetAdjacentTile(TileDirection.TILE_SOUTH),
						TileDirection.TILE_SOUTH, Constants.DIGGER_SHAKE_STRENGTH, Constants.DIGGER_SHAKE_STRENGTH);
						digger.SpawnPuff(sideTile);
						digger.EnterState(new MoveState());
					}

					// Killing the tween stops further OnUpdate calls after the state has already
					// changed.
					HOTween.Kill(digger._transform);
				} else if (state < 1 && animTimer.TimeElapsed() >= animTimer.GetDuration() * 0.1f) {
					state = 1;
					digger.PlayAnim("Land");
				} else if (animTimer.HasElapsed()) {
					animTimer = null;
				}
			}

		}));
	}

	/// <summary>
	/// Finishes a side landing directly: makes the side tile current, resolves its trap and pushes
	/// occupants. It then falls, walks, or enters the queued nextState.
	/// </summary>
	public void EndJump()
	{
		sideTile.RemoveMarker(digger.gameObject);
		digger.UpdateCurrentTile(sideTile);
		sideTile.ResolveTrap(digger);

		//Check if there is an occupant in the destined tile
		if (digger.CurrentTile.IsOccupied()) {
			TileDirection recoilDirection = digger.GetHorizontalDirection();
			digger.CurrentTile.RecoilOccupants(digger, recoilDirection, false);
		}

		digger.GetNextTargetTile();
		StrataTile prevTile = digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);

		//Handle free falling
		if (digger.CurrentTile.CanFall()) {
			if (digger.TargetTile != null && digger.TargetTile != prevTile)
				digger.TargetTile.RemoveMarker(digger.gameObject);

			digger.TargetTile = prevTile;
			digger.MoveDirection = TileDirection.TILE_SOUTH;
			digger.EnterState(new FreeFallState());
		} else if (nextState == null)
			digger.EnterState(new MoveState());
		else
			digger.EnterState(nextState);
	}
}
