/*
 * Abstract digger state with Init, a per-frame Update, a queued next state, and an OnNextState
 * hook that is empty by default.
 */
using UnityEngine;

public abstract class CharacterState {
	public abstract void Init(Digger digger);
	public abstract void Update();
	public abstract void SetNextState(CharacterState nextState);
	
	public virtual void OnNextState() {}
}
