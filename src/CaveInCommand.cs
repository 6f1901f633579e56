public class CaveInCommand : TrapCommand {
	public string prefab;

	public override void Init(StrataTile tile, string trapName) {
		// TODO: the cave-in comes with a later issue.
	}

	public override void Execute(Digger digger) {
		// TODO: the cave-in comes with a later issue.
	}
}
