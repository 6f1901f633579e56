using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The generated stage: its hazard area under the top row, the boulder behind the trigger tile
/// and the pockets placed in random sectors, from a fixed seed.
/// </summary>
public class HazardTests
{
	private const int SEED = 1;

	[Fact]
	public void TheStageIsGeneratedFromTheBaseGridItsAreaAndRandomPockets()
	{
		TestGame t = new TestGame(Scenes.GENERATED_STAGE, null, SEED);

		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
		Assert.IsType<WeakEffect>(t.Tile(1, 1).Effect);
		Assert.IsType<SpawnEffect>(t.Tile(1, 3).Effect);
		Assert.IsType<FallEffect>(t.Tile(1, 6).Effect);
		Assert.IsType<ChainDamageEffect>(t.Tile(2, 4).Effect);
		Assert.IsType<ShockWaveEffect>(t.Tile(3, 5).Effect);
		// A pocket holds a monster or a Star Ore, which the base grid never does.
		int pockets = Object.FindObjectsOfType<Monster>().Count(m => m.GetComponent<Digger>().CurrentTile.Row > 4)
			+ Object.FindObjectsOfType<TileTreasure>().Count(tt => tt.GetComponent<StrataTile>() != null);
		Assert.True(pockets > 0);
		Assert.All(Enumerable.Range(0, 12), col => Assert.True(t.Tile(11, col).Permanent));

		t.Run("tap 1 0", "wait 3");
		Assert.Same(t.Tile(1, 0), t.Digger.CurrentTile);
	}

	[Fact]
	public void TheBoulderTheHazardTilesAndTheirWavesWorkOnTheDiggerAMonsterAndTheTiles()
	{
		TestGame t = new TestGame(Scenes.GENERATED_STAGE, null, SEED);
		Monster goblin = Object.FindObjectsOfType<Monster>().First(m => m.GetComponent<Digger>().CurrentTile.Row == 0);

		// Walking over the weak tile starts its crumble; the trigger tile sets the boulder rolling
		// over the monster and into the edge, where it turns to stone.
		t.Run("tap 0 7", "wait 5");
		Assert.False(goblin.gameObject.activeSelf);
		Assert.Null(Object.FindObjectOfType<TileBoulder>());
		Assert.Equal(4, t.Tile(0, 10).TilePower);
		Assert.Equal(0, t.Tile(1, 1).TilePower);
		t.Run("wait 4");
		Assert.Equal(2, t.Tile(1, 1).TilePower);

		// The spawn tile does not grow back while the digger is in it, and does once it has left.
		t.Run("tap 0 3", "wait 4", "tap 1 3", "wait 5");
		Assert.Same(t.Tile(1, 3), t.Digger.CurrentTile);
		Assert.Equal(0, t.Tile(1, 3).TilePower);
		t.Run("swipe 0 3 0 4", "wait 5");
		Assert.Equal(2, t.Tile(1, 3).TilePower);

		// The falling tile drops onto the digger that walks in under it.
		t.Run("tap 0 5", "wait 2", "tap 1 5", "wait 3", "tap 2 5", "wait 3", "tap 2 6", "wait 2");
		int energy = t.Digger.Durability;
		t.Run("tap 2 6", "wait 4");
		Assert.True(t.Digger.Durability < energy);
		Assert.Equal(0, t.Tile(1, 6).TilePower);

		// The chain runs west and the shock wave south, each spending its damage on the tiles.
		t.Run("tap 2 5", "wait 3", "tap 2 4", "wait 3");
		Assert.Equal(new[] { 0, 0, 2 }, new[] { t.Tile(2, 3).TilePower, t.Tile(2, 2).TilePower, t.Tile(2, 1).TilePower });
		t.Run("tap 3 5", "wait 4");
		Assert.Equal(0, t.Tile(4, 5).TilePower);
	}

	[Fact]
	public void AWeakTileBrokenFromAboveCrumblesInHalfItsTimeAndGrowsBackSooner()
	{
		TestGame t = new TestGame(Scenes.GENERATED_STAGE, null, SEED);

		// As a blast from the tile above breaks it: half of 3 s to crumble, then 4 s to grow back.
		t.Tile(1, 1).ApplyDamage(2, TileDirection.TILE_SOUTH);
		t.Run("wait 5.7");

		Assert.Equal(2, t.Tile(1, 1).TilePower);

		// Saved while crumbled, it grows back in one wait once the save is continued.
		t.Tile(1, 1).ApplyDamage(2, TileDirection.TILE_SOUTH);
		t.Run("wait 2", "quit");
		TestGame again = new TestGame(Scenes.STAGE, t.DataPath);
		Assert.Equal(0, again.Tile(1, 1).TilePower);
		again.Run("wait 4.5");
		Assert.Equal(2, again.Tile(1, 1).TilePower);
	}

	[Fact]
	public void ABoulderAndTheHazardTilesComeBackWhenASaveIsContinued()
	{
		// This seed places a pocket with a Star Ore.
		TestGame t = new TestGame(Scenes.GENERATED_STAGE, null, 3);
		StrataTile[] treasures = Object.FindObjectsOfType<TileTreasure>().Select(tt => tt.GetComponent<StrataTile>()).Where(tile => tile != null).ToArray();
		Assert.NotEmpty(treasures);
		t.Run("tap 0 5", "wait 3", "quit");

		TestGame again = new TestGame(Scenes.STAGE, t.DataPath);
		Assert.Equal(Scenes.GENERATED_STAGE, Application.loadedLevelName);
		// A pocket's treasure has no effect, and comes back with its hint.
		Assert.All(treasures.Select(tile => again.Tile(tile.Row, tile.Col)), tile => Assert.NotNull(tile.GetComponent<SparkleHint>()));
		Assert.All(treasures.Select(tile => again.Tile(tile.Row, tile.Col)), tile => Assert.NotNull(tile.GetComponent<TileTreasure>()));
		// Dug open as a dig would, it gives its item and its decoration goes.
		StrataTile ore = again.Tile(treasures[0].Row, treasures[0].Col);
		ore.ApplyDamage(ore.TilePower, TileDirection.TILE_SOUTH);
		ore.ResolveTreasure();
		Assert.Equal(1, again.Digger.Inventory.GetItemNum("Star Ore"));
		Assert.Empty(ore.GetComponentsInChildren<StrataDeco>());
		Assert.IsType<SpawnEffect>(again.Tile(1, 3).Effect);
		Assert.IsType<ChainDamageEffect>(again.Tile(2, 4).Effect);
		Assert.Same(again.Tile(0, 8), Object.FindObjectOfType<TileBoulder>().currentTile);

		again.Run("tap 0 7", "wait 5");
		Assert.Equal(4, again.Tile(0, 10).TilePower);
	}
}
