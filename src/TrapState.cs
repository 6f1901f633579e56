/*
 * Plays a Trap animation; on completion it places a trap of the static slot and label on the
 * digger's current tile, using one from the digger's stock only when placement succeeds. It then
 * plays Get Up and idles once that ends. In the title-screen tutorial, a time bomb also advances
 * the dynamite tutorial steps.
 */
using UnityEngine;

public class TrapState : CharacterState
{
	/// <summary>
	/// Static and read only when the animation completes, so they must be set before the Trap clip
	/// finishes.
	/// </summary>
	public static string label;
	public static EquipmentSlot slot;

	public override void Init(Digger digger)
	{
		//Animation
		digger.Anim.AnimationCompleted = (arg1, arg2) => {
			if (TrapDeployer.DeployTrap(digger.CurrentTile, slot, label))
				digger.Traps.UseTrap(label);

			// Swaps in a second-stage handler, so the Get Up completion clears itself and enters
			// IdleState.
			digger.Anim.AnimationCompleted = (arg3, arg4) => {
				digger.Anim.AnimationCompleted = null;
				digger.EnterState(new IdleState());
			};

			Singleton<GameManager>.Instance.SfxManager.Play("PlaceTrap");
			digger.PlayAnim("Get Up");

            //Tutorial
            if (Singleton<GameManager>.Instance.CurrentStrata.tutorial &&
                Application.loadedLevelName == "TitleScreen" && slot == EquipmentSlot.TIME_BOMB)
            {
                TutorialHandler tutorialHandler = Singleton<GameManager>.Instance.tutorialHandler;

                // Any time bomb placed in this tutorial activates the run step, whichever tile it
                // lands on.
                tutorialHandler.Activate(TutorialType.DYNAMITE_RUN);
                StrataTile currentTile = digger.CurrentTile;

                // A time bomb placed on the dynamite tile in the title-screen tutorial completes both
                // dynamite steps.
                if (currentTile.Row == 13 && currentTile.Col == 4)
                {
                    tutorialHandler.MarkAsDone(TutorialType.DYNAMITE_BUTTON);
                    tutorialHandler.MarkAsDone(TutorialType.DYNAMITE_RUN);
                }
            }
		};

		digger.PlayAnim("Trap");
	}

	/// <summary>
	/// Animation callbacks drive this state, so there is nothing to do per frame.
	/// </summary>
	public override void Update(){}

	public override void SetNextState(CharacterState nextState){}
}
