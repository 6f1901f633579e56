/*
 * Checks that a quit stage reloads from its save as it was left, that a death rolls back to the
 * save taken on entry, and that the lantern and a forged lamp carry over. Snapshot flattens what a
 * player sees into one string, so a single equality covers status, stash, monsters, quests and
 * every tile. Each continue starts a second TestGame on the first one's DataPath, which is how the
 * save is found.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Quitting a stage and continuing it from the save.</summary>
public class SaveTests
{
	// What a player sees of a stage, to compare before and after a reload.
	private static string Snapshot(TestGame t)
	{
		Strata strata = t.Game.CurrentStrata;
		// Walks the grid in row-major order (with 12 columns, index 13 is row 1, column 1), and
		// writes each tile's power, then T, H and E for a treasure, a hint and an effect, then its
		// decoration count.
		string tiles = string.Join("", Enumerable.Range(0, strata.RowNum * strata.ColNum)
			.Select(i => strata.GetTile(i / strata.ColNum, i % strata.ColNum))
			.Select(tile => tile.TilePower + (tile.GetComponent<TileTreasure>() ? "T" : "") + (tile.GetComponent<SparkleHint>() ? "H" : "") + (tile.Effect ? "E" : "")
				+ tile.GetComponentsInChildren<StrataDeco>().Length + ","));
		// A monster may take a step as the stage starts, so its row is compared.
		string monsters = string.Join(",", Object.FindObjectsOfType<Monster>().Select(m => m.MType + " " + m.GetComponent<Digger>().CurrentTile.Row).OrderBy(n => n));
		// The stash and monster lists are sorted, so the order the engine returns them in cannot
		// break the comparison.
		string stash = string.Join(",", t.Digger.Equipment.Stash.OrderBy(kv => kv.Key).Select(kv => kv.Key + " " + kv.Value));
		string quests = string.Join(",", strata.Quests.Select(q => q.GetProgressMessage()));
		return t.Player.Status() + " | stash " + stash + " | monsters " + monsters + " | quests " + quests + " | tiles " + tiles;
	}

	[Fact]
	public void AStageQuitAndContinuedComesBackAsItWasLeftAndARestartGoesBackToItsEntry()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		t.Run("wait 1", "tap 0 2", "wait 2", "tap 1 2", "wait 3", "tap 2 2", "wait 8");
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Amulet"));
		string left = Snapshot(t);
		float light = t.Digger.LightStat.GetLightPercentage();
		t.Run("quit");

		// The quest popup holds the game still while the stage is compared.
		TestGame again = new TestGame(Scenes.STAGE, t.DataPath);

		Assert.Equal(left, Snapshot(again));
		Assert.Equal(light, again.Digger.LightStat.GetLightPercentage(), 2);

		// Death restores the save taken on entering the stage.
		again.Run("wait 1", "tap 0 2", "wait 2");
		// Damage equal to the digger's whole Durability ends the run.
		again.Digger.ApplyDamage(again.Digger.Durability);
		// After the restart wait, the quest popup again takes a first touch before the checks.
		again.Run("wait 5", "wait 1", "tap 0 2", "wait 2");
		Assert.Same(again.Tile(0, 0), again.Digger.CurrentTile);
		Assert.Equal(2, again.Tile(1, 2).TilePower);
		Assert.Equal(0, again.Digger.Inventory.GetItemNum("Amulet"));
		Assert.Equal(0, again.Digger.Traps.GetItemNum("Land Mine"));
	}

	[Fact]
	public void TheLanternBurnsOnFromWhereItWasAfterAReload()
	{
		TestGame t = new TestGame();
		t.Run("wait 20");
		float burnt = t.Digger.LightStat.GetLightPercentage();
		Assert.True(burnt < 0.99f, burnt.ToString());
		t.Run("quit");

		TestGame again = new TestGame(Scenes.STAGE, t.DataPath);

		Assert.Equal(burnt, again.Digger.LightStat.GetLightPercentage(), 2);
	}

	[Fact]
	public void ALampFromTheForgeLightsTheNextStageFurther()
	{
		TestGame plain = new TestGame(Scenes.QUEST_STAGE);
		// The red channel of tile (1,3) on a stage entered without a lamp is the baseline for the
		// lamp test.
		float plainLight = plain.Tile(1, 3).SpriteRef.color.r;

		TestGame t = new TestGame(Scenes.META);
		t.Digger.Inventory.AddCoins(10);
		// The 10 coins pay for Upgrade1, the lamp, which is ready after the 2.5 s wait.
		t.Run("tap 0 16", "wait 6", "press Upgrade", "press Upgrade1", "wait 2.5", "press Close");
		t.Run("tap 0 22", "wait 5", "press Portal", "press Confirm", "wait 5");

		Assert.Equal(Scenes.QUEST_STAGE, Application.loadedLevelName);
		Assert.True(t.Tile(1, 3).SpriteRef.color.r > plainLight, t.Tile(1, 3).SpriteRef.color.r + " " + plainLight);
	}
}
