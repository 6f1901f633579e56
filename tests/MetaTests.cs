using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the hub level, played through the host's MetaLevel1 scene.</summary>
public class MetaTests
{
	[Fact]
	public void HubBootsWithItsHudAndTheStructuresShowTheirButtonsToTheDigger()
	{
		TestGame t = new TestGame(Scenes.META);

		Assert.Empty(Engine.Errors);
		Assert.NotNull(t.Game.MetaHud);
		Assert.Null(t.Game.StrataHud);

		t.Run("tap 0 5", "wait 4", "tap 0 10", "wait 4", "press EnvironmentButton");

		ConfirmationBox box = Object.FindObjectOfType<ConfirmationBox>();
		Assert.NotNull(box);
		Assert.Equal("Rate", box.button1.GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void ConvertPanelTradesAStarOreForAFossil()
	{
		TestGame t = new TestGame(Scenes.META);
		t.Digger.Inventory.AddItem("Star Ore", 2, false, null);
		t.Digger.Inventory.AddItem("Fossil", 1, false, null);
		t.Run("tap 0 5", "wait 4", "tap 0 10", "wait 4");
		GameObject convert = Object.FindObjectsOfType<UILabel>().First(l => l.text == "Convert").transform.parent.gameObject;

		Assert.True(UICamera.SimulatePress(convert, true));
		UICamera.SimulatePress(convert, false);
		t.Run("press Convert0");

		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Star Ore"));
		Assert.Equal(2, t.Digger.Inventory.GetItemNum("Fossil"));
		Assert.Equal(": 1", Object.FindObjectOfType<ConvertPanel>().countLabel.text);
	}

	[Fact]
	public void ExitPortalPanelShowsTheStructuresStageAndTakesTheDiggerThere()
	{
		TestGame t = new TestGame(Scenes.META);

		t.Run("tap 0 8", "wait 6", "tap 0 16", "wait 6", "tap 0 22", "wait 5", "press Portal");
		Assert.Contains(Object.FindObjectOfType<PortalPanel>().GetComponentsInChildren<UILabel>(), l => l.text == "Strata 2");
		t.Run("press Confirm", "wait 5");

		Assert.Equal(Scenes.QUEST_STAGE, Application.loadedLevelName);
		Assert.NotNull(t.Game.StrataHud);
		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
	}
}
