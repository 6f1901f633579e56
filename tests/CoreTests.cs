using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

/// <summary>The game's own core classes that every scene runs through.</summary>
public class CoreTests
{
	[Fact]
	public void GameManagerIsMadeAfreshOnceTheOldOneIsDestroyed()
	{
		TestGame t = new TestGame();
		GameManager old = t.Game;

		Object.Destroy(old.gameObject);
		t.Player.Frames(1);

		Assert.True(old == null);
		Assert.NotNull(GameManager.Instance);
		Assert.NotSame(old, GameManager.Instance);
	}

	[Fact]
	public void GenerateTilesLeavesTheTopRowOpenAndFillsTheRestFromTheRandomizer()
	{
		new TestGame();
		GameObject go = new GameObject("Generated");
		go.SetActive(false);
		Strata strata = go.AddComponent<Strata>();
		strata.RowNum = 3;
		strata.ColNum = 4;
		strata.emptyTilePrefab = (GameObject)Resources.Load("Prefabs/Tiles/Empty");
		TileRandomizer randomizer = go.GetComponent<TileRandomizer>();
		randomizer.tiles = new[] { (GameObject)Resources.Load("Prefabs/Tiles/Rock"), (GameObject)Resources.Load("Prefabs/Tiles/Edge") };
		randomizer.weights = new[] { 1, 0 };
		go.SetActive(true);

		strata.GenerateTiles();

		Assert.All(Enumerable.Range(0, 4), col => Assert.Equal(0, strata.GetTile(0, col).TilePower));
		Assert.All(Enumerable.Range(4, 8), i => Assert.Equal(4, strata.GetTile(i / 4, i % 4).TilePower));
		// The edge modifier rolls past every weight and picks the last prefab, the edge tile.
		Assert.Equal("Edge", randomizer.GetNextTile(Constants.EDGE_TILE_MODIFIER).name);
	}

	[Fact]
	public void MarkingATutorialStepDoneSendsItsMarkerBackToThePool()
	{
		TestGame t = new TestGame();
		GameObject marker = t.Game.tutorialHandler.iconMap[TutorialType.MONSTER];

		t.Game.tutorialHandler.MarkAsDone(TutorialType.MONSTER);

		Assert.False(marker.activeSelf);
		Assert.True(marker.GetComponent<DecoAnims>().despawned);
		GameObject again = t.Game.InstantiatePrefab("Markers", PoolManager.Pools["Markers"].prefabs["TutorialMarker"].gameObject);
		Assert.Same(marker, again);
	}
}
