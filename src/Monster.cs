/*
 * Drives a grid monster that moves through a Digger component on the same object.
 * GetNextTargetPath hands out queued steps from movePath and refills the queue when it empties: in
 * ALERT it chases the current digger, and in NORMAL it lets the PathCreator build or resume a
 * route. DetectDigger moves the monster between the two modes through RollDetection, which
 * compares an A* step count against a range that widens when the target is straight ahead or in
 * the same column. One CountdownTimer runs a stored delegate, such as the end of a forced idle,
 * and a second timer spawns pooled footstep sprites while the monster is moving.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using VeldeNia;

public class Monster : MonoBehaviour
{
	public bool hasIdle;
	public float idleChance;
	public float idleDuration;
	public string idleAnim;

	/// <summary>
	/// Resets per-spawn state with fresh path lists, and creates a PatrolPath as pathCreator only
	/// for PATROL monsters. Calling SwitchDetectMode with the serialized state gives a monster that
	/// is configured as ALERT its marker at spawn.
	/// </summary>
	private void OnSpawned()
	{
		_transform = transform;
		digger = this.GetComponent<Digger>();

		movePath = new ArrayList();
		nextPath = new ArrayList();

		if (pType == PersonalityType.PATROL)
		{
			pathCreator = new PatrolPath();
		}

		SwitchDetectMode(detectState);
	}

	private void Start()
	{
		InitTreasure();

		// Appending the instance ID gives each monster a distinct name, and that name is used in
		// the RollDetection timing label.
		this.gameObject.name += this.gameObject.GetInstanceID().ToString();

		// The first footstep waits 2–10 s, and later ones wait 0–7.5 s.
		soundTimer = new CountdownTimer(Random.Range(2.0f, 10.0f));
	}

	private void Update()
	{
		if (soundTimer != null)
		{
			soundTimer.Update();

			if (soundTimer.HasElapsed())
			{
				soundTimer = new CountdownTimer(Random.Range(0f,7.5f));

				// Footsteps play only in MoveState while the monster is between tiles.
				if (digger.CurrentState is MoveState && !digger.InTile(digger.CurrentTile))
					WalkSound();
			}
		}
		

		// This code never resets timer after it fires, so the delegate must replace or null it, as
		// ResumeFromIdle does.
		if (timer == null) return;

		timer.Update();

		if (timer.HasElapsed())
			targetFunction();
	}

	/// <summary>
	/// Builds the treasure command from a TileTreasure component, if one exists. ResolveTreasure
	/// runs it later.
	/// </summary>
	void InitTreasure()
	{
		TileTreasure tileTreasure = this.GetComponent<TileTreasure>();
		if (tileTreasure != null)
			treasure = TreasureCommandResolver.GetCommand(tileTreasure.CommandName, tileTreasure.ParamList);
	}

	public StrataTile Origin
	{
		get { return origin; }
		set { origin = value; }
	}

	public PersonalityType PType
	{
		get { return pType; }
		set { pType = value; }
	}

	public AggressionType Atype
	{
		get { return aType; }
		set { aType = value; }
	}

	public DetectionState DetectState
	{
		get { return detectState; }
		set { detectState = value; }
	}

	public MonsterType MType
	{
		get { return mType; }
		set { mType = value; }
	}

	public int DetectRange
	{
		get { return detect; }
		set { detect = value; }
	}

	public bool ForcedIdle
	{
		get { return forcedIdle; }
	}

	public ArrayList MovePath
	{
		get { return movePath; }
	}

	/// <summary>
	/// Returns true only when A* finds a path to the target through tiles with no TilePower, and
	/// the path's step count fits the detection range. The check exits early when the target is
	/// more than HIGH_DETECT_RANGE rows or columns away, or when it is more rows above than Jump
	/// allows.
	/// </summary>
	public bool RollDetection()
	{
		using (Common.TimeGuard.Block(4f, "RollDetection: " + this.gameObject.name))
		{
			if (target == null || target.CurrentTile == null) return false;

			//distance between tiles is too great, don't bother rolling detection
			StrataTile monsterTile = digger.CurrentTile;
			StrataTile diggerTile = target.CurrentTile;

			if (Mathf.Abs(monsterTile.Row - diggerTile.Row) > Constants.HIGH_DETECT_RANGE
			    || Mathf.Abs(monsterTile.Col - diggerTile.Col) > Constants.HIGH_DETECT_RANGE)
			    return false;

			//## don't attempt to detect when the monster is not able to jump to get to the digger's tiles
			//## this prevents the monster from standing on the goal tile, threatening the digger from above with no way to get up
			if (monsterTile.Row - diggerTile.Row > digger.Jump)
				return false;

			// Uses the separate nextPath list so the queued movePath stays untouched.
			nextPath.Clear();

			if (AStarPathFinder.FindPath(digger, nextPath, digger.CurrentTile, target.CurrentTile, Constants.HIGH_DETECT_RANGE, true))
			{
				foreach (PathData pd in nextPath)
				{
					if (pd.tile.TilePower > 0) return false;
				}

				// The wide range applies when both are in the same row and the monster faces the
				// target, or when both are in the same column whatever the facing. Example: a
				// monster at column 5 facing west with the target at column 2 gets HIGH, but
				// facing east it gets LOW.
				bool inSameLine = ((digger.CurrentTile.Row == target.CurrentTile.Row) && 
					(
						(digger.GetHorizontalDirection() == TileDirection.TILE_WEST && digger.CurrentTile.Col > target.CurrentTile.Col)
						|| (digger.GetHorizontalDirection() == TileDirection.TILE_EAST && digger.CurrentTile.Col < target.CurrentTile.Col)
					))
					|| (digger.CurrentTile.Col == target.CurrentTile.Col);

				int detectRange = Constants.LOW_DETECT_RANGE;
				if (inSameLine) detectRange = Constants.HIGH_DETECT_RANGE;

				// Example: a 4-step path is detected only if the chosen range is at least 4.
				return detectRange >= nextPath.Count;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Refills the queue only when it is empty and the digger is not busy. If the queue stays
	/// empty, it returns the monster's own tile when an idle target shares it, and a null tile
	/// otherwise. Otherwise it records the last queued tile as GoalTile and pops the first step.
	/// </summary>
	public PathData GetNextTargetPath()
	{
		if (movePath.Count == 0 && !digger.IsBusy())
		{
			if (detectState == DetectionState.ALERT)
				ResolveAlertState();
			else
				ResolveNormalState();
		}

		if (movePath.Count == 0)
		{
			if (target != null && !target.IsBusy() && target.CurrentTile == digger.CurrentTile)
				return new PathData(digger.CurrentTile, TileDirection.TILE_NONE);

			return new PathData(null, TileDirection.TILE_NONE);
		}

		digger.GoalTile = ((PathData) movePath[movePath.Count - 1]).tile;

		PathData pathData = (PathData) movePath[0];
		movePath.RemoveAt(0);

		return pathData;
	}

	/// <summary>
	/// Removes this monster's marker from each queued tile before dropping the entries.
	/// </summary>
	public void ClearMovePath()
	{
		foreach (PathData pd in movePath)
		{
			pd.tile.RemoveMarker(digger.gameObject);
		}

		movePath.Clear();
	}

	/// <summary>
	/// Runs A* toward GoalTile within 10 steps. On failure it drops the goal and builds and trims a
	/// fresh route.
	/// </summary>
	public void ResumePath()
	{
		if (!AStarPathFinder.FindPath(digger, movePath, digger.CurrentTile, digger.GoalTile, 10, true))
		{
			digger.GoalTile = null;
			pathCreator.CreatePath(movePath, digger);
			pathCreator.TrimPath(movePath, digger);
		}
	}

	public ArrayList GetPath()
	{
		return movePath;
	}

	/// <summary>
	/// Only PATROL monsters re-aim at the target's tile. Clearing first keeps the new A* result
	/// from mixing with old steps.
	/// </summary>
	private void ResolveAlertState()
	{
		if (digger.IsBusy())
			return;

		if (pType == PersonalityType.PATROL && digger.CurrentTile != target.CurrentTile)
		{
			StrataTile go = target.CurrentTile;

			ClearMovePath();

			digger.GoalTile = go;

			ResumePath();

			pathCreator.TrimPath(movePath, digger);
		}

		if (movePath.Count > 0) digger.UpdateRotation();
	}

	/// <summary>
	/// Builds a new route when there is no goal or the retries are spent. Otherwise it resumes
	/// toward the goal and consumes one retry. The count resets whenever the monster stands on a
	/// tile other than retryPos, so only repeated attempts from one tile exhaust it.
	/// </summary>
	private void ResolveNormalState()
	{
		if (digger.GoalTile == null || pathCreator.RetryLimitReached())
		{
			pathCreator.CreatePath(movePath, digger);
			pathCreator.TrimPath(movePath, digger);
		}
		else
		{
			if (retryPos != digger.CurrentTile)
			{
				pathCreator.ResetRetryCount();
			}

			ResumePath();
			pathCreator.TrimPath(movePath, digger);
			retryPos = digger.CurrentTile;
			pathCreator.ConsumeRetryCount();
		}

		if (movePath.Count > 0) digger.UpdateRotation();
	}

	/// <summary>
	/// Restores the timed action saved by RollForcedIdle, if there is one, with a fresh timer of
	/// its old duration. It then returns the digger to MoveState.
	/// </summary>
	public void ResumeFromIdle()
	{
		forcedIdle = false;

		if (prevTargetFunction != null)
		{
			targetFunction = prevTargetFunction;
			timer = new CountdownTimer(prevTimerDuration);
		}
		else
			timer = null;

		digger.EnterState(new MoveState());
	}

	public void RollForcedIdle()
	{
		// A forced idle never starts while ALERT. Example: with an idleChance of 0.25, about a
		// quarter of rolls pass.
		bool rollPassed = detectState != DetectionState.ALERT && Random.Range(0.0f, 1.0f) <= idleChance;
		if (rollPassed)
		{
			forcedIdle = true;
			digger.EnterState(new IdleState());

			if(timer != null)
			{
				prevTargetFunction = targetFunction;
				prevTimerDuration = timer.GetDuration();
			}

			timer = new CountdownTimer(idleDuration);
			targetFunction = ResumeFromIdle;
		}
	}

	/// <summary>
	/// A first successful detection in NORMAL records origin and enters ALERT, and later successes
	/// re-aim the chase. A failed detection reverts to NORMAL, and a forced idle skips the check
	/// entirely.
	/// </summary>
	public void DetectDigger()
	{
		CheckNullMembers();

		if (forcedIdle)
			return;

		if (RollDetection())
		{
			if (detectState == DetectionState.NORMAL)
			{
				origin = digger.CurrentTile;
				SwitchDetectMode(DetectionState.ALERT);
			}
			else
				ResolveAlertState();
		}
		else
			SwitchDetectMode(DetectionState.NORMAL);
	}

	public void ResolveTreasure()
	{
		if (treasure != null)
		{
			// The sound depends on the command type, and other command types execute silently.
			treasure.sourceTile = digger.CurrentTile;
			if (treasure is AddInvCommand || treasure is AddRandomInvCommand)
				Singleton<GameManager>.Instance.SfxManager.Play("Collect",1);
			else if (treasure is ModifyDiggerCommand)
				Singleton<GameManager>.Instance.SfxManager.Play("Powerup", 1);

			treasure.Execute();
		}
	}

	/// <summary>
	/// The target is set lazily to the GameManager's current digger.
	/// </summary>
	public void CheckNullMembers()
	{
		if (target == null)
		{
			target = Singleton<GameManager>.Instance.CurrentDigger;
		}
	}

	/// <summary>
	/// The parameter shadows the digger field, which is why the field is reached through
	/// this.digger. Only a PASSIVE monster that is not already alert reacts, and only to its own
	/// target. If the target is neither on its tile nor adjacent, it drops straight back to NORMAL.
	/// </summary>
	public void ResolveAlert(Digger digger = null)
	{
		CheckNullMembers();

		if (digger != null && target != digger) return;

		if (aType == AggressionType.PASSIVE &&
		    detectState != DetectionState.ALERT)
		{
			SwitchDetectMode(DetectionState.ALERT);
			ResolveAlertState();

			if (target.CurrentTile != this.digger.CurrentTile && target.CurrentTile.CheckAdjacency(this.digger.CurrentTile) == TileDirection.TILE_NONE)
			{
				ResolveNormal();
			}
		}
	}

	/// <summary>
	/// Clears the queue, the goal and the target tile before building a fresh normal route.
	/// </summary>
	public void ResolveNormal()
	{
		ClearMovePath();
		digger.GoalTile = null;
		digger.TargetTile = null;

		SwitchDetectMode(DetectionState.NORMAL);
		ResolveNormalState();
	}

	/// <summary>
	/// A PASSIVE monster that leaves AttackState for another state returns to normal behaviour.
	/// </summary>
	public void ResolveChangeState(CharacterState state)
	{
		if (aType == AggressionType.PASSIVE && previousState != state && previousState is AttackState)
		{
			ResolveNormal();
		}

		previousState = state;
	}

	private void SwitchDetectMode(DetectionState newState)
	{
		switch(newState)
		{
			case DetectionState.NORMAL:
			{
				detectState = DetectionState.NORMAL;
				// The marker is unparented before it goes back to the Markers pool.
				if(alertMarker)
				{
					alertMarker.transform.parent = null;
					Singleton<GameManager>.Instance.DestroyInstance("Markers", alertMarker.gameObject);
					alertMarker = null;
				}
			}
			break;
			
			case DetectionState.ALERT:
			{
				detectState = DetectionState.ALERT;
				// Each switch to ALERT spawns a new marker that is parented to the monster, so it
				// follows the monster.
				GameObject markPrefab = PoolManager.Pools["Markers"].prefabs["AlertMark"].gameObject;
				GameObject clone = Singleton<GameManager>.Instance.InstantiatePrefab("Markers",markPrefab, _transform.position, Quaternion.identity);
				clone.transform.parent = _transform;
				alertMarker = clone.GetComponent<tk2dSprite>();
			}
			break;
		}
	}

	public void FlipMarkers(bool flipX)
	{
		if(alertMarker)
			alertMarker.FlipX = flipX;
	}

	public bool HasNoWay()
	{
		// The monster is stuck when HasNoWay(true) holds, or when HasNoWay(false) holds and Jump
		// is 0.
		return (digger.CurrentTile.HasNoWay(true)) || 
			(digger.CurrentTile.HasNoWay(false) && digger.Jump == 0);
	}

	public int GetPathCount()
	{
		return movePath.Count;
	}

	public void WalkSound()
	{
		tk2dSprite sprite = this.GetComponent<tk2dSprite>();
		Vector3 topLeft = sprite.GetComponent<Renderer>().bounds.min;
		Vector3 topRight = sprite.GetComponent<Renderer>().bounds.max;
		string poolName = "Shuffle";
		// Any type not listed keeps Shuffle. The integer Random.Range(1, 3) returns 1 or 2, so
		// each pair is an even split.
		switch (mType)
		{
		case MonsterType.MUDMONSTER:
			poolName = "Schlepp";
			break;
		case MonsterType.SCORPION:
			poolName = "Skritch";
			break;
		case MonsterType.JELLYFISH:
			poolName = "Sploosh";
			break;
		case MonsterType.GOBLIN:
			poolName = Random.Range(1, 3) == 1 ? "Pit" : "Pat";
			break;
		case MonsterType.FISHMAN:
			poolName = Random.Range(1, 3) == 1 ? "Splish" : "Splash";
			break;
		}

		GameObject markPrefab = PoolManager.Pools["Markers"].prefabs[poolName].gameObject;
		GameObject soundObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", markPrefab);
		float motionTime = 1.1f;

		// topLeft holds bounds.min and topRight holds bounds.max. The x position is pulled up to
		// 0.35 inside the left or right edge, and the height is up to 0.075 above the minimum y.
		float randTopLeftX = topLeft.x + Random.Range(0f, 0.35f);
		float randTopRightX = topRight.x + Random.Range(0f, -0.35f);
		float randHeight = topLeft.y + Random.Range(0f, 0.075f);

		// The sound rises from the trailing edge and drifts backward; with no horizontal direction
		// it stays unmoved and goes back to the pool after the same time.
		if(digger.GetHorizontalDirection() == TileDirection.TILE_EAST)
		{
			// Moving east, the sound starts at the left edge and drifts left and up, tilting up to
			// 27.5°.
			soundObj.transform.position = new Vector3(randTopLeftX, randHeight, _transform.position.z - (0.1f) );
			HOTween.To(soundObj.transform, motionTime, new TweenParms()
			   .Prop("position", soundObj.transform.position + new Vector3(Random.Range(-0.05f,-0.25f), Random.Range(0.1f,0.25f)))
			   .Prop("localEulerAngles", new Vector3(0f, 0f, Random.Range(0f, 27.5f)))	
			   .Ease(EaseType.Linear)
			   .OnComplete(()=>
				{
					Singleton<GameManager>.Instance.DestroyInstance("Markers", soundObj);
				})
			);
		}
		else if(digger.GetHorizontalDirection() == TileDirection.TILE_WEST)
		{
			// Moving west mirrors this, starting at the right edge.
			soundObj.transform.position = new Vector3(randTopRightX, randHeight, _transform.position.z - (0.1f) );
			HOTween.To(soundObj.transform, motionTime, new TweenParms()
			   .Prop("position", soundObj.transform.position + new Vector3(Random.Range(0.05f,0.25f), Random.Range(0.1f,0.25f)))
			   .Prop("localEulerAngles", new Vector3(0f, 0f, Random.Range(0f, -27.5f)))	
			   .Ease(EaseType.Linear)
			   .OnComplete(()=>
				{
					Singleton<GameManager>.Instance.DestroyInstance("Markers", soundObj);
				})
			);
		}
		else
		{
			Singleton<GameManager>.Instance.DestroyInstance("Markers", soundObj, motionTime);
		}

		tk2dSprite soundObjSprite = soundObj.GetComponent<tk2dSprite>();
		float endScale = Random.Range(0.7f,1f);

		// Two yoyo loops of 0.539 s each take the colour to opaque white and back in about 1.08 s,
		// just within the 1.1 s lifetime.
		HOTween.To(soundObjSprite, motionTime * 0.49f, new TweenParms()
		   .Prop("color", new Color(1f,1f,1f,1f))
		   .Loops(2, LoopType.Yoyo)
		);

		// Scales to between 0.7 and 1 over 0.99 s.
		HOTween.To(soundObjSprite, motionTime * 0.9f, new TweenParms()
			.Prop("scale", new Vector3(endScale, endScale, 1f))
		);
	}

	/// <summary>
	/// While this is set, DetectDigger does nothing.
	/// </summary>
	private bool forcedIdle;

	private Digger digger;
	private Digger target;

	/// <summary>
	/// movePath is the step queue that GetNextTargetPath consumes. nextPath is scratch space for
	/// RollDetection.
	/// </summary>
	private ArrayList movePath, nextPath;
	private PathCreator pathCreator;
	/// <summary>
	/// Holds the tile of the last resume attempt, so ResolveNormalState can tell whether the
	/// monster moved.
	/// </summary>
	private StrataTile retryPos;

	[SerializeField]
	private int detect;
	[SerializeField]
	private StrataTile origin;

	[SerializeField]
	private PersonalityType pType;
	[SerializeField]
	private AggressionType aType;
	/// <summary>
	/// Paired with targetFunction, which runs when this timer elapses.
	/// </summary>
	private CountdownTimer timer;

	[SerializeField]
	private DetectionState detectState;
	
	[SerializeField]
	private MonsterType mType;

	private TreasureCommand treasure;
	private Transform _transform;

	/// <summary>
	/// Lets ResolveChangeState detect when the monster leaves AttackState.
	/// </summary>
	private CharacterState previousState;

	private tk2dSprite alertMarker;

	private VoidDelegate targetFunction;

	//in case the monster wants to resume another automated function after calling ResumeFromIdle()
	//will probably be a flaw though if user senses second function has resumed.
	private VoidDelegate prevTargetFunction;
	/// <summary>
	/// Holds the duration that ResumeFromIdle restarts prevTargetFunction with.
	/// </summary>
	private float prevTimerDuration;

	private CountdownTimer soundTimer;
}
