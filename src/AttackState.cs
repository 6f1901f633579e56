/*
 * Runs a repeated attack on the digger's target tile. Init derives the hit duration from DigSpeed
 * and plays the clip at a frame rate that makes one run of the clip span that duration. Whenever
 * the timer elapses, PostAnimRoutine uses one durability for a non-monster, hits the tile's
 * occupants, and then either moves on, repeats, or yields to an interruption. Update does nothing
 * until Init has run.
 */
using UnityEngine;

public class AttackState: CharacterState {
	private CountdownTimer		timer;
	private Digger				digger;
	private bool				initialized;
	private CharacterState		nextState;
	private StrataTile			targetTile;
	
	// HELPERS
	private float				animFps;
	private tk2dSpriteAnimationClip clip;
	
	public override void Init (Digger digger) {
		this.digger = digger;
		this.digger.UpdateRotation();
		
		// SETTING ATTACK TIME
		float time = Constants.ATTACK_BASE_SPEED - (this.digger.DigSpeed * Constants.ATTACK_UNIT_DEDUCTION);

		// A digger without MonsterAttr uses the Attack clip, and a monster uses Dig.
		if(this.digger.MonsterAttr == null) {
			clip = this.digger.Anim.GetClipByName("Attack");
		}
		else {
			clip = this.digger.Anim.GetClipByName("Dig");
		}
		
		// Example: a duration of 0.5 s with a 10-frame clip gives 20 fps, so each attack cycle
		// plays the clip exactly once.
		animFps = clip.frames.Length / time;
		timer = new CountdownTimer(time, false);
		targetTile = this.digger.TargetTile;
		
		digger.PlayAnim(clip, true, animFps);

		// MAKE SURE THE DIGGER IS FACING ANOTHER CREATURE's SIDE
		if(this.digger.MonsterAttr != null &&
				this.digger.CurrentTile == Singleton<GameManager>.Instance.CurrentDigger.CurrentTile) {
			// A monster on the current digger's tile turns to face opposite that digger's
			// horizontal direction.
			this.digger.MoveDirection = StrataTile.GetOppositeDirection(Singleton<GameManager>.Instance.CurrentDigger.GetHorizontalDirection());
			this.digger.UpdateRotation(this.digger.MoveDirection);
		}
		initialized = true;
	}
	
	public override void Update () {
		if(!initialized) {
			return;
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
			// At zero durability the attack stops before any hit: a prompt is shown outside meta
			// levels, the goal is cleared, and the digger goes idle.
			if(digger.Durability == 0) {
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
		
		if(targetTile != null) {
			targetTile.AttackOccupants(digger);
		}
		
		// POST ROUTINE. REPEAT, INTERRUPT OR ADVANCE
		if(targetTile != null && !targetTile.HasEnemy(digger)) {
			if(digger.CurrentTile.CanFall()) {
				digger.EnterState(new FreeFallState());
			} else {
				if(targetTile == digger.CurrentTile) {
					digger.GetNextTargetTile();
				}
				
				if(nextState != null) {
					targetTile.RemoveMarker(digger.gameObject);
					digger.EnterState(nextState);
				} else {
					targetTile.RemoveMarker(digger.gameObject);
					digger.EnterState(new MoveState());
				}
			}
			return;
		}
		
		// If the target still holds an enemy, the cycle restarts unless the player has unmarked
		// the tile.
		if(!CheckInterrupted()) {
			timer.Reset();
			digger.PlayAnim(clip, true, animFps);
		}
	}

	private bool CheckInterrupted() {
		
		if(digger.MonsterAttr != null) { // MONSTERS CAN'T BE INTERRUPTED
			return false;
		}
		
		// A target tile that no longer carries this digger's marker ends the attack on the spot.
		if(targetTile != null && !targetTile.IsMarked(digger.gameObject)) {
			digger.PlayAnim("Stand", false, 30.0f);
			

			if(nextState != null) {
				digger.EnterState(nextState);
			} else {
				digger.EnterState(new IdleState());
			}
			
			return true;
		}
		
		return false;
	}
	
	public override void SetNextState(CharacterState nextState) {
		
		// DIRTY FIX: KEEP ATTACKING FOREVER
		if(nextState is AttackState) {
			this.nextState = null;
		}
		else {
			this.nextState = nextState;
		}
	}
	
	private void AttackEffects(GameObject animTarg) {
		StaticCoroutine.DoCoroutine(EffectsManager.BloodSpurtSmall(animTarg));
	}
	
}
