/*
 * Digs into the digger's target tile one hit per timer cycle, with the cycle length derived from
 * DigSpeed. Each cycle, PostAnimRoutine uses one durability for a non-monster and applies DigPower
 * damage. When the tile's power reaches zero, it resolves treasure and lights, exposes tiles, lets
 * the tile above fall, and then moves into falling, the queued state, idle or MoveState. A looping
 * drill sound keyed by the digger's instance ID starts in PlayAnim and is stopped on running out
 * of durability or in OnNextState. Separately, soundLabelTimer spawns a floating label every 1.5
 * s.
 */
using UnityEngine;
using Holoville.HOTween;
using PathologicalGames;

public class DigState: CharacterState {
	private CountdownTimer		timer;
	private Digger				digger;
	private bool				initialized;
	private CharacterState		nextState;
	private StrataTile			targetTile;
	
	private bool				singleDig;
	
	private float				duration;
	private bool				changeState;
	
	private CountdownTimer		soundLabelTimer;

	public override void Init (Digger digger) {
		this.digger = digger;
		this.digger.UpdateRotation();
		
		// SETTING DIGGING TIME
		duration = Constants.DIG_BASE_SPEED - (this.digger.DigSpeed * Constants.DIG_UNIT_DEDUCTION);
	
		timer = new CountdownTimer(duration, false);
		// Runs independently of the hit timer, so the labels keep their 1.5 s rhythm whatever the
		// dig speed.
		soundLabelTimer = new CountdownTimer(1.5f, false);
		
		targetTile = this.digger.TargetTile;

		SpawnSoundText();
		PlayAnim();
		DigEffects();
		
		initialized = true;
	}
	
	public void PlayAnim() {
		
		if(digger.MoveDirection == TileDirection.TILE_NORTH) {
			digger.PlayAnim("Dig Up", false, 30.0f);
		}
		else if(digger.MoveDirection == TileDirection.TILE_SOUTH) {
			digger.PlayAnim("Dig Down", false, 30.0f);
		}
		else {
			digger.PlayAnim("Dig", false, 30.0f);
		}
		

		// With durability left, the drill loop is played under the digger's instance ID, which
		// lets Stop and OnNextState silence it later. At zero durability, a one-shot fail sound
		// plays instead.
		if(digger.Durability > 0) {
			Singleton<GameManager>.Instance.AmbientManager.Play(digger.gameObject.GetInstanceID(), "Drill", 1.0f);
		} else {
			Singleton<GameManager>.Instance.SfxManager.Play("DrillFail", 1.0f);
		}
	}
	
	public override void Update () {
		if(!initialized) {
			return;
		}
		
		soundLabelTimer.Update();
		if(soundLabelTimer.HasElapsed()) {
			SpawnSoundText();
			soundLabelTimer.Reset();
		}
		
		timer.Update();
		if(timer.HasElapsed()) {
			PostAnimRoutine();
		}
	}
	
	// PRIVATE METHODS
	private void PostAnimRoutine() {
		
		// CHECK ENERGY OF DIGGER TO MAKE SURE HE'S NOT A LOSER
		if(digger.MonsterAttr == null) {
			// Out of durability, the drill loop is silenced and the digger goes idle without
			// hitting the tile.
			if(digger.Durability == 0) {
				Singleton<GameManager>.Instance.AmbientManager.Stop(digger.gameObject.GetInstanceID());
				Singleton<GameManager>.Instance.SfxManager.Play("DrillFail", 1.0f);
				
				if(!Singleton<GameManager>.Instance.CurrentStrata.metaLevel) {
					Singleton<GameManager>.Instance.StrataHud.DisplayGamePrompt(Singleton<GameManager>.Instance.StrFactory.GetString("MSG_NO_ENERGY"), 0.1f, 1.5f);
				}
				
				digger.GoalTile = null;
				digger.EnterState(new IdleState());
				return;
			} else {
				digger.Durability--;
			}	
		}

		// Damage lands before the interruption check, so an interrupted dig still gets this last
		// hit.
		targetTile.ApplyDamage(digger.DigPower, digger.MoveDirection);
		
		// An interruption flagged in the last cycle takes effect only after that hit, unless the
		// hit broke the tile.
		if(changeState && targetTile.TilePower > 0) {
			Interrupt();
			return;
		}

		if(Constants.DEBUG_TILE_DIG) {
			Debug.Log("Tile: " + targetTile.gameObject.name + " Power: " + targetTile.TilePower + " time: " + timer.TimeElapsed());
		}
		
		// Zero power means the tile is broken.
		if(targetTile.TilePower == 0) {
			targetTile.ResolveTreasure();
			targetTile.RefreshLights();
			
			digger.ExposeVisibleTiles();
			
			// SignalFreeFall()
			StrataTile neighbor = targetTile.GetAdjacentTile(TileDirection.TILE_NORTH);
			// The tile above the broken one is told to resolve a possible fall of its contents.
			if(neighbor != null) {
				neighbor.ResolveFreeFall(digger);
			}
			
			// Falling takes precedence over both a queued state and singleDig.
			if(digger.CurrentTile.CanFall()) {
				digger.EnterState(new FreeFallState());
			} else {
				if(nextState != null) {
					targetTile.RemoveMarker(digger.gameObject);
					digger.EnterState(nextState);
				} else {
					targetTile.RemoveMarker(digger.gameObject);
					// A single dig ends in idle rather than moving toward the goal.
					if(singleDig) {
						digger.EnterState(new IdleState());
					} else {
						digger.EnterState(new MoveState());
					}
				}
			}
			return;
		}
		
		// For an unbroken tile, the animation and effects are replayed for the next hit.
		PlayAnim();
		DigEffects();
		
		if(nextState != null) {
			targetTile.RemoveMarker(digger.gameObject);
			digger.EnterState(nextState);
		} else if(!CheckInterrupted()) {
			timer.Reset();
		}
	}
	
	private void Interrupt() {
		digger.PlayAnim("Stand", false, 30.0f);
		
		if(nextState != null) {
			digger.EnterState(nextState);
		} else {
			digger.EnterState(new IdleState());
		}
	}
	
	private bool CheckInterrupted() {
		// The player removing the marker from the target tile counts as an interruption.
		if(targetTile != null && !targetTile.IsMarked(digger.gameObject)) {
			changeState = true;
			
			return true;
		}

		return false;
	}
	
	public override void SetNextState(CharacterState nextState) {
		this.nextState = nextState;
	}
	
	/// <summary>
	/// Affects only what follows a broken tile when no state is queued.
	/// </summary>
	public void MarkAsSingleDig() {
		singleDig = true;
	}
	
	public void UnmarkSingleDig() {
		singleDig = false;
	}
	
	private void DigEffects() {
		
		// At zero durability, no shake or puff is shown.
		if(digger.Durability == 0) {
			return;
		}

		if(digger.TargetTile != null) {
			StaticCoroutine.DoCoroutine(EffectsManager.TileShake(digger.TargetTile, digger.CurrentTile, digger.DigPower));

			GameObject drillMarker = null;
			
			// The puff prefab is named after the equipped digging tool when the Markers pool has
			// one; otherwise the generic TileDirtPuff is used.
			if(digger.Equipment.EquipmentList.ContainsKey(EquipmentSlot.DIGGING_TOOL)) {
				string drillName = digger.Equipment.EquipmentList[EquipmentSlot.DIGGING_TOOL];
				
				if(PoolManager.Pools["Markers"].prefabs.ContainsKey(drillName)) {
					drillMarker = PoolManager.Pools["Markers"].prefabs[drillName].gameObject;
				}
			}
			
			if(drillMarker == null) {
				drillMarker = PoolManager.Pools["Markers"].prefabs["TileDirtPuff"].gameObject;
			}
			
			StaticCoroutine.DoCoroutine(EffectsManager.DigPuff(digger.transform.position, digger.TargetTile, drillMarker));
		}		
	}
	
	public override void OnNextState() {
		// Stops the drill loop that PlayAnim started under the same instance ID.
		Singleton<GameManager>.Instance.AmbientManager.Stop(digger.gameObject.GetInstanceID());
	}
	
	public void SpawnSoundText() {
		tk2dSprite targetSprite = targetTile.GetComponent<tk2dSprite>();
		
		Vector3 min = targetSprite.GetComponent<Renderer>().bounds.min;
		Vector3 max = targetSprite.GetComponent<Renderer>().bounds.max;
		
		Vector3 startPos = digger._transform.position;
		Vector3 endPos = digger._transform.position;
		
		
		Vector3 rot = Vector3.zero;
		float rotation = 25.0f;
		
		// The label starts at the edge of the target tile's sprite bounds that faces the dig and
		// drifts one tile height up for horizontal digs, or one tile width sideways for vertical
		// digs, tilting 25 degrees. For any other direction, it starts and ends at the digger with
		// no tilt.
		switch(digger.MoveDirection) {
			case TileDirection.TILE_EAST:
				startPos.x = min.x;
				endPos.y += max.y - min.y;
				rot = new Vector3(0.0f, 0.0f, rotation);
				break;
			case TileDirection.TILE_WEST:
				startPos.x = max.x;
				endPos.y += max.y - min.y;
				rot = new Vector3(0.0f, 0.0f, -rotation);
				break;
			case TileDirection.TILE_NORTH:
				startPos.y = min.y;
				endPos.x += max.x - min.x;
				rot = new Vector3(0.0f, 0.0f, -rotation);
				break;
			case TileDirection.TILE_SOUTH:
				startPos.y = max.y;
				endPos.x -= max.x - min.x;
				rot = new Vector3(0.0f, 0.0f, rotation);
				break;
		}
		
		GameObject markerPrefab = PoolManager.Pools["Markers"].prefabs["Rrr"].gameObject;
		GameObject soundObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", markerPrefab, startPos, Quaternion.identity);
		
		tk2dSprite sprite = soundObj.GetComponent<tk2dSprite>();
		// The rotation and color are reset so the tweens always start from upright white, whatever
		// state the spawned object had.
		soundObj.transform.localEulerAngles = Vector3.zero;
		sprite.color = Color.white;
		
		// Fading to clear and moving both take 2 s, and the fade's completion hands the object
		// back through DestroyInstance.
		HOTween.To(sprite, 2.0f, new TweenParms().Prop("color", Color.clear).OnComplete(() => { Singleton<GameManager>.Instance.DestroyInstance("Markers", soundObj); }));
		HOTween.To(soundObj.transform, 2.0f, new TweenParms().Prop("position", endPos).Prop("localEulerAngles", rot));
	}
}
