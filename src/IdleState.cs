/*
 * Keeps a digger standing while checking every frame whether its tile now lets it fall, which
 * sends it into free fall, and plays an occasional Idle2 animation for non-monsters after a random
 * wait. Init drops any move target and path, then resumes a path toward a goal tile unless a fall
 * has already begun. Update acts only after Init finishes, switching to any queued state that is
 * not another IdleState.
 */
using UnityEngine;
using System;

public class IdleState : CharacterState
{
	private Digger digger;
	private CharacterState nextState;
	private CountdownTimer waitTimer;
	private bool checkState;

	public override void Init(Digger digger)
	{
		this.digger = digger;
		this.digger.MoveDirection = TileDirection.TILE_NONE;

		if (this.digger.TargetTile != null)
			this.digger.TargetTile.RemoveMarker(this.digger.gameObject);

		this.digger.TargetTile = null;
		this.digger.ClearMovePath();

        if (this.digger.MonsterAttr == null || !this.digger.MonsterAttr.ForcedIdle)
            this.digger.PlayAnim("Idle");
        else
            this.digger.PlayAnim(this.digger.MonsterAttr.idleAnim);

		// Monsters get no timer, so they never reach ExecuteIdle2.
		if (this.digger.MonsterAttr == null) //Monsters never play different animation
			waitTimer = new CountdownTimer(UnityEngine.Random.Range(Constants.MIN_IDLE2_WAIT, Constants.MAX_IDLE2_WAIT), false);

		// A fall returns before checkState is set, so this instance's Update stays inert after the
		// state switch.
		if (CheckFall())
			return;

		//Goal
		if (this.digger.GoalTile)
			this.digger.ResumePath();

		checkState = true;
	}

	public override void Update()
	{
		if (!checkState)
			return;

		if (CheckFall())
			return;

		// A queued IdleState is ignored, because re-entering idle would only restart this state.
		if (nextState != null && nextState as IdleState == null)
			digger.EnterState(nextState);
	}

	public override void SetNextState(CharacterState nextState)
	{
		this.nextState = nextState;
	}

	private bool CheckFall()
	{ //Falling when digger is on a tile landed on by another digger
		StrataTile belowTile = digger.CurrentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
		// CanFall is asked of the current tile, while the tile below becomes the fall target.
		if (digger.CurrentTile.CanFall()) {
			digger.TargetTile = belowTile;
			digger.MoveDirection = TileDirection.TILE_SOUTH;

			digger.EnterState(new FreeFallState());
			return true;
		}

		if (belowTile && belowTile.Effect != null)
			belowTile.Effect.Execute();

		//Idle2
        if (waitTimer != null) {
            waitTimer.Update();
            if (waitTimer.HasElapsed()) {
                // Clearing the timer stops Idle2 from repeating until the animation's completion
                // handler starts a fresh random wait.
                waitTimer = null;
                ExecuteIdle2();
            }
        }

		return false;
	}

	private void ExecuteIdle2()
	{
		digger.Anim.AnimationCompleted = (arg1, arg2) => { //Play idle after Idle2 animation
			digger.Anim.AnimationCompleted = null;
			digger.PlayAnim("Idle");
            waitTimer = new CountdownTimer(UnityEngine.Random.Range(Constants.MIN_IDLE2_WAIT, Constants.MAX_IDLE2_WAIT), false);
        };

        digger.PlayAnim("Idle2");
	}
}
