/*
 * Drives the hub scene with the host's command strings: taps move the digger toward a tile, waits
 * advance time and presses work the named buttons of the open panel. Each test starts its own
 * TestGame, so coins, items and saves never carry over between tests. The shared routes and
 * AtTheForge put the digger beside a structure before its buttons are pressed. Run returns the
 * host's reply to the last command, so a test can tell a missing button from one that was pressed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the hub level, played through the host's MetaLevel1 scene.</summary>
public class MetaTests
{
	// The digger arrives at (0,21), by the exit portal; taps reach about eight tiles off.
	private static readonly string[] ToRating = { "tap 0 13", "wait 6", "tap 0 10", "wait 3" };
	/// <summary>
	/// Reaches home in three taps, from column 21 to 13 to 5 to 2, since a tap only reaches about
	/// eight tiles.
	/// </summary>
	private static readonly string[] ToHome = { "tap 0 13", "wait 6", "tap 0 5", "wait 5", "tap 0 2", "wait 3" };

	[Fact]
	public void HubBootsWithItsHudAndTheStructuresShowTheirButtonsToTheDigger()
	{
		TestGame t = new TestGame(Scenes.META);

		Assert.Empty(Engine.Errors);
		Assert.NotNull(t.Game.MetaHud);
		Assert.Null(t.Game.StrataHud);
		Assert.Same(t.Tile(0, 21), t.Digger.CurrentTile);
		// The first tutorial prompt names the forge.
		Assert.Equal("Forge.", t.Game.MetaHud.tutorialPrompt.label.text);

		t.Run(ToRating);
		t.Run("press EnvironmentButton");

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
		// The stand's two buttons share a name, so the host presses this one by its label.
		t.Run(ToRating);
		t.Run("press Convert", "press Convert0");

		// With 2 Star Ore and 1 Fossil, one trade leaves 1 and 2, and the count label then matches
		// the Star Ore left.
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Star Ore"));
		Assert.Equal(2, t.Digger.Inventory.GetItemNum("Fossil"));
		Assert.Equal(": 1", Object.FindObjectOfType<ConvertPanel>().countLabel.text);
	}

	[Fact]
	public void ExitPortalPanelShowsTheStructuresStageAndTakesTheDiggerThere()
	{
		TestGame t = new TestGame(Scenes.META);

		// The portal is the tile just east of the arrival spot, so one short tap reaches it.
		t.Run("tap 0 22", "wait 3", "press Portal");
		Assert.Contains(Object.FindObjectOfType<PortalPanel>().GetComponentsInChildren<UILabel>(), l => l.text == "Strata 2");
		t.Run("press Confirm", "wait 5");

		Assert.Equal(Scenes.QUEST_STAGE, Application.loadedLevelName);
		Assert.NotNull(t.Game.StrataHud);
		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
	}

	// The forge stands in the dip, under (0,16).
	private static TestGame AtTheForge(int coins)
	{
		TestGame t = new TestGame(Scenes.META);
		t.Digger.Inventory.AddCoins(coins);
		// Upgrade opens the equipment panel, which must be open before any test presses its
		// upgrade buttons.
		t.Run("tap 0 16", "wait 6", "press Upgrade");
		Assert.NotNull(Object.FindObjectOfType<EquipMainPanel>());
		return t;
	}

	[Fact]
	public void TheForgeUpgradesAToolAndATrapAfterTheWaitAndItsUpgradeStepLeadsToTheHeadsTalk()
	{
		TestGame t = AtTheForge(40);
		Assert.True(t.Game.Paused);

		// Of the 40 coins, the trap upgrade takes 20 at once, but its Land Mines only arrive after
		// the 2.5 s wait.
		t.Run("press Upgrade5");
		Assert.Equal(20, t.Digger.Inventory.GetItemNum("Coins"));
		t.Run("wait 2.5");
		Assert.Equal(3, t.Digger.Traps.GetItemNum("Land Mine"));

		// The tool upgrade takes 10 more, yet DigPower stays 1 until the save further down
		// finishes it.
		t.Run("press Upgrade0", "press Close");
		Assert.Equal(10, t.Digger.Inventory.GetItemNum("Coins"));
		Assert.Equal(1, t.Digger.DigPower);
		Assert.Null(Object.FindObjectOfType<EquipMainPanel>());
		Assert.False(t.Game.Paused);
		Assert.True(t.Game.MetaHud.upgradeButton.activeSelf);

		// Walking away saves, which finishes the upgrade under way; it is not given again.
		t.Run("tap 0 20", "wait 4");
		Assert.Equal(2, t.Digger.DigPower);
		Assert.Equal("Shovel", t.Digger.Equipment.EquipmentList[EquipmentSlot.DIGGING_TOOL]);

		// With the upgrade step done, the forge's tutorial sends the digger back to the head, which
		// still talks once Strata 4 has opened BonusStrata 1 too.
		t.Game.Stages.UnlockStage("Strata 4", false);
		t.Run("tap 0 21", "wait 2", "tap 0 13", "wait 6", "press Talk");
		Assert.True(t.Game.tutorialHandler.IsDone(TutorialType.GATHER));
		Assert.NotNull(Object.FindObjectOfType<DialoguePanel>());
	}

	[Fact]
	public void TheForgeRefusesAnUpgradeWhoseRecipeIsNotCovered()
	{
		TestGame t = AtTheForge(15);

		// With 15 coins the panel shows no Upgrade4 button, and Run's reply says so.
		Assert.Equal("no button Upgrade4", t.Run("press Upgrade4"));
		t.Run("press Upgrade0", "wait 2.5");
		// The drill needs 50 coins and two Star Ore.
		Assert.Equal("no button Upgrade0", t.Run("press Upgrade0"));
		// The shovel upgrade took 10 of the 15 coins, leaving 5, far below the drill's 50.
		Assert.Equal(5, t.Digger.Inventory.GetItemNum("Coins"));
		Assert.Equal("Shovel > Drill: 50 Coins 2 Star Ore", Object.FindObjectOfType<EquipMainPanel>().itemLabels[0].text);
	}

	[Fact]
	public void SellingAtHomeTurnsTheTreasuresIntoCoinsListsTheTotalAndKeepsTheRest()
	{
		TestGame t = new TestGame(Scenes.META);
		t.Digger.Inventory.AddItem("Star Ore", 2, false, null);
		t.Digger.Inventory.AddItem("Osirium", 1, false, null);
		t.Digger.Inventory.AddItem("Amulet", 1, false, null);

		t.Run(ToHome);
		t.Run("press Sell");

		ReceiptPanel receipt = Object.FindObjectOfType<ReceiptPanel>();
		// Star Ore sells at 5 each, so two give 10, and with Osirium's 15 the total is 25, while
		// the Amulet is kept.
		Assert.Equal("Star Ore x2: 10\nOsirium x1: 15\n", receipt.itemsLabel.text);
		Assert.Equal("Coins: 25", receipt.totalLabel.text);
		Assert.Equal(25, t.Digger.Inventory.GetItemNum("Coins"));
		Assert.Equal(0, t.Digger.Inventory.GetItemNum("Star Ore"));
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Amulet"));
		Assert.Equal(1, t.Digger.Traps.GetItemNum("Dynamite"));

		t.Run("press Close");
		Assert.Null(Object.FindObjectOfType<ReceiptPanel>());
		Assert.False(t.Game.Paused);
		// Home's buttons are back.
		Assert.StartsWith("scene", t.Run("press RestoreHp"));
		t.Run("press Sell");
		Assert.NotNull(Object.FindObjectOfType<ReceiptPanel>());
	}

	[Fact]
	public void EachRestoreButtonAtHomeRestoresItsStatAndChargesTheDifference()
	{
		TestGame t = new TestGame(Scenes.META);
		t.Digger.Inventory.AddCoins(100);
		t.Run(ToHome);
		t.Digger.Hp -= 30;
		t.Digger.Durability -= 20;
		t.Digger.LightStat.SetLightPercentage(0.5f);

		t.Run("press RestoreHp", "press RestoreTool", "press RestoreLight");

		Assert.Equal(t.Digger.MaxHp, t.Digger.Hp);
		Assert.Equal(t.Digger.MaxDurability, t.Digger.Durability);
		Assert.Equal(1f, t.Digger.LightStat.GetLightPercentage());
		// One coin per missing point: 30 for Hp, 20 for energy and 50 for the half-burnt lantern,
		// spending all 100.
		Assert.Equal(100 - 30 - 20 - 50, t.Digger.Inventory.GetItemNum("Coins"));

		// Without the coins to cover it, nothing is restored.
		t.Digger.Inventory.AddCoins(10);
		t.Digger.Hp -= 30;
		t.Run("press RestoreHp");
		// 10 coins cannot pay for 30 missing Hp, so both the Hp and the coins stay as they were.
		Assert.Equal(t.Digger.MaxHp - 30, t.Digger.Hp);
		Assert.Equal(10, t.Digger.Inventory.GetItemNum("Coins"));
	}
}
