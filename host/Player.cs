using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the engine at a fixed step and turns a player's commands into input: taps and swipes on
/// tiles, presses on HUD buttons, keys and waits.
/// </summary>
public class Player
{
	public const float STEP = 1f / 30f;

	/// <summary>With a seed, the random rolls (a generated stage, the monsters) repeat from run to run.</summary>
	public void Start(string scene, int? seed = null)
	{
		Engine.Reset();
		if(seed != null)
			UnityEngine.Random.InitState(seed.Value);
		Scenes.Register();
		Engine.LoadScene(scene);
		Wait(1f);
	}

	public void Frames(int count)
	{
		for(int i = 0; i < count && !Engine.HasQuit; i++)
			Engine.Step(STEP);
	}

	public void Wait(float seconds) { Frames((int)Math.Ceiling(seconds / STEP)); }

	/// <summary>Runs one command and returns the line a player would see after it.</summary>
	public string Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string args = string.Join(" ", parts.Skip(1));
		int[] numbers = parts.Skip(1).Select(p => int.TryParse(p, out int n) ? n : -1).ToArray();
		string error = null;
		switch(parts[0])
		{
			case "tap":
				if(numbers.Length == 0)
					Touch();
				else
					error = numbers.Length == 2 ? Swipe(numbers) : "usage: tap [ROW COL]";
				break;
			case "swipe":
				error = numbers.Length >= 2 && numbers.Length % 2 == 0 ? Swipe(numbers) : "usage: swipe ROW COL ROW COL ...";
				break;
			case "press":
				error = Press(args);
				break;
			case "pinch":
				if(args == "in" || args == "out")
					Pinch(args == "out");
				else
					error = "usage: pinch in|out";
				break;
			case "leave":
				Engine.SetFocus(false);
				Frames(1);
				break;
			case "return":
				Engine.SetFocus(true);
				Frames(1);
				break;
			case "key":
				Input.SimulateKey(args);
				Frames(1);
				break;
			case "wait":
				float seconds;
				if(float.TryParse(args, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					Wait(seconds);
				else
					error = "usage: wait SECONDS";
				break;
			case "quit":
				Application.Quit();
				return "quit";
			default:
				error = "unknown command: " + parts[0];
				break;
		}
		return error ?? Status();
	}

	// Two fingers moving apart (out) or together (in) across the middle of the screen for a third
	// of a second.
	private void Pinch(bool apart)
	{
		Vector2 middle = new Vector2(Screen.width / 2, Screen.height / 2);
		Vector2 step = new Vector2(apart ? 10f : -10f, 0f);
		for(int i = 1; i <= 10; i++)
		{
			Vector2 spread = new Vector2((apart ? 50f : 150f) + i * step.x, 0f);
			Input.SimulateTouches(
				new Touch { phase = TouchPhase.Moved, position = middle - spread, deltaPosition = step * -1f, deltaTime = STEP },
				new Touch { phase = TouchPhase.Moved, position = middle + spread, deltaPosition = step, deltaTime = STEP });
			Frames(1);
		}
	}

	// A touch down and up in the middle of the screen, for scenes without tiles.
	private void Touch()
	{
		Vector3 middle = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		Input.SimulateMouse(middle, true);
		Frames(1);
		Input.SimulateMouse(middle, false);
		Frames(1);
	}

	// A touch goes down on the first tile, moves over the others and comes up on the last.
	private string Swipe(int[] cells)
	{
		Strata strata = UnityEngine.Object.FindObjectOfType<Strata>();
		if(strata == null || Camera.main == null)
			return "no stage to touch";
		for(int i = 0; i < cells.Length; i += 2)
			if(cells[i] < 0 || cells[i + 1] < 0 || cells[i] >= strata.RowNum || cells[i + 1] >= strata.ColNum)
				return "no tile at " + cells[i] + " " + cells[i + 1];
		Vector3 screen = Vector3.zero;
		for(int i = 0; i < cells.Length; i += 2)
		{
			screen = Camera.main.WorldToScreenPoint(strata.GetTile(cells[i], cells[i + 1]).GetWorldPos());
			Input.SimulateMouse(screen, true);
			Frames(1);
		}
		Input.SimulateMouse(screen, false);
		Frames(1);
		return null;
	}

	// A HUD or panel button by its object name (copies made by Instantiate carry "(Clone)"), or else
	// by the text of its label, for buttons that share a name.
	private string Press(string name)
	{
		GameObject button = UnityEngine.Object.FindObjectsOfType<GameObject>().FirstOrDefault(go => go.name == name || go.name == name + "(Clone)")
			?? UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.text == name).Select(l => l.transform.parent.gameObject).FirstOrDefault();
		if(button == null || !UICamera.SimulatePress(button, true))
			return "no button " + name;
		Frames(1);
		UICamera.SimulatePress(button, false);
		Frames(1);
		return null;
	}

	public string Status()
	{
		// Scenes without a stage run with no GameManager, and looking at them must not make one.
		GameManager manager = Engine.HasQuit ? null : UnityEngine.Object.FindObjectOfType<GameManager>();
		Digger digger = manager == null ? null : manager.CurrentDigger;
		string text = "scene " + Application.loadedLevelName;
		if(digger == null || digger.CurrentTile == null)
			return text;
		InventoryHandler inv = digger.Inventory;
		string items = string.Join(", ", inv.GetItemList().Concat(digger.Traps.GetItemList()).Where(kv => kv.Key != "Coins").Select(kv => kv.Key + " " + kv.Value));
		return text + string.Format(" | digger {0} {1} {2} | life {3}/{4} | energy {5}/{6} | dig power {7} | coins {8} | items {9} | view {10}",
			digger.CurrentTile.Row, digger.CurrentTile.Col, digger.CurrentState == null ? "-" : digger.CurrentState.GetType().Name,
			digger.Hp, digger.MaxHp, digger.Durability, digger.MaxDurability, digger.DigPower, inv.GetItemNum("Coins"), items == "" ? "none" : items,
			Camera.main == null ? "-" : Camera.main.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture));
	}
}
