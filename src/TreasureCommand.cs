/// <summary>
/// What a treasure does when it is collected. Built by TreasureCommandResolver from a command name
/// and its raw parameters, which are saved and handed back on load.
/// </summary>
public abstract class TreasureCommand {
	public string[] parameters;
	public string commandName;
	public StrataTile sourceTile;
	protected bool executed;

	public TreasureCommand(string[] parameters) {
		this.parameters = parameters;
	}

	public abstract void Update();
	public abstract string GetMessage();
	public abstract void Execute();
}
