/*
 * Plays the death clip, lets the body fall one tile at a time, and calls Restart once the clip
 * length plus one second has passed.
 */
using UnityEngine;

public class DeathState: CharacterState {

	private const float 	MOVE_TOLERANCE = 0.001f;
	
	private CountdownTimer		timer;
	
	private Digger				digger;
	private StrataTile			targetTile;
	
	private float				fallSpeed;

	public override void Init(Digger digger) {
		this.digger = digger;
		
		this.digger.PlayAnim("Death", false, 30.0f);
		
		// Example: a 30-frame clip at 30 fps gives 1 s, plus 1 s, for a 2-second timer.
		timer = new CountdownTimer((digger.Anim.CurrentClip.frames.Length / digger.Anim.CurrentClip.fps) + 1.0f, false);
		fallSpeed = Constants.START_FALL_SPEED;
	}
	
	public override void Update() {
		
		if(timer != null) {
			timer.Update();
			
			if(timer.HasElapsed()) {
				timer = null;
				targetTile = null;
				digger.Restart();
			}
		}
		
		// With no target, each frame checks whether a fall can begin; this check keeps running
		// after Restart.
		if(targetTile == null) {
			CheckFall();
			return;
		}

		Vector3 oldPos = digger._transform.position;
		Vector3 targ = targetTile.GetWorldPos();
		targ.z = oldPos.z;
		digger._transform.position = Vector3.MoveTowards(oldPos, targ, Time.deltaTime * fallSpeed);
		Vector3 pos = digger._transform.position;
		
		// The current tile is switched to the target on the first step, so the next CheckFall
		// looks below the tile being entered.
		digger.UpdateCurrentTile(targetTile);

		if(Mathf.Abs(pos.x - targ.x) <= MOVE_TOLERANCE && Mathf.Abs(pos.y - targ.y) <= MOVE_TOLERANCE) {
			
			// Speed grows once for each tile reached and is capped at MAX_FALL_SPEED.
			fallSpeed += Constants.FALL_ACCELERATION;
			fallSpeed = fallSpeed > Constants.MAX_FALL_SPEED ? Constants.MAX_FALL_SPEED : fallSpeed;
				
			CheckFall();
		}
	}
	
	public override void SetNextState(CharacterState nextState) {}
	
	private void CheckFall() {
		if(digger.CurrentTile.CanFall()) {
			targetTile = digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
		} else {
			targetTile = null;
		}
	}
}
