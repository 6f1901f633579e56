using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A monster on the digger's row: it patrols, spots the digger and fights it.</summary>
public class MonsterTests
{
	private static Digger SpawnGoblin(TestGame t, int col, int row = 0)
	{
		StrataTile tile = t.Tile(row, col);
		tile.SetOccupant((GameObject)Resources.Load("Prefabs/Monsters/Goblin"));
		tile.SpawnOccupant();
		return Object.FindObjectsOfType<Monster>().Select(m => m.GetComponent<Digger>()).First(d => d.CurrentTile == tile);
	}

	[Fact]
	public void DiggerKillsAMonsterBesideItAndTakesItsDrop()
	{
		TestGame t = new TestGame();
		Digger goblin = SpawnGoblin(t, 4);
		t.Digger.DigPower = goblin.Hp;
		while(goblin.CurrentTile != t.Tile(0, 1))
			t.Player.Frames(1);

		t.Run("tap 0 1", "wait 2");

		Assert.True(goblin == null || !goblin.gameObject.activeSelf);
		Assert.False(t.Tile(0, 1).HasEnemy(t.Digger));
		Assert.Equal(5, t.Digger.Inventory.GetItemNum("Coins"));
	}

	[Fact]
	public void MonsterInATrenchClimbsOutToReachTheDiggerAndItsLandingTrapStrikesOnce()
	{
		TestGame t = new TestGame();
		t.Digger.Traps.EquipByLevel(EquipmentSlot.SPIKE, 0, 1);
		// Spikes where the goblin lands from its hop.
		t.Run("swipe 0 1 1 1 1 2 1 3", "wait 8", "tap 0 4", "wait 3", "press Item1", "wait 1.5", "tap 0 6", "wait 3");
		Digger goblin = SpawnGoblin(t, 2, 1);

		t.Run("wait 10");

		Assert.Same(t.Tile(0, 5), goblin.CurrentTile);
		Assert.IsType<AttackState>(goblin.CurrentState);
		Assert.Equal(goblin.MaxHp - 10, goblin.Hp);
	}

	[Fact]
	public void MonsterHuntsTheDiggerDownAndItsKillIsReportedOnce()
	{
		TestGame t = new TestGame();
		SpawnGoblin(t, 4);
		StringWriter console = new StringWriter();
		System.Console.SetOut(console);

		while(!(t.Digger.CurrentState is DeathState))
			t.Player.Frames(1);

		System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.Contains("GA event: KilledBy: Monster", console.ToString());
		Assert.DoesNotContain("GA event: Died", console.ToString());
		Assert.Empty(Engine.Errors);
	}
}
