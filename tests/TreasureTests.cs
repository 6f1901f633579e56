using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The treasures of the quest stage: finds, the amulet, power-ups, a trap, an unlock and a monster's drop.</summary>
public class TreasureTests
{
	// The quest popup takes the first touch.
	private static TestGame QuestStage()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		t.Run("wait 1", "tap 0 2", "wait 2");
		return t;
	}

	[Fact]
	public void ARandomFindIsOneOfItsItemsAndTheAmuletComesAfterItsRays()
	{
		TestGame t = QuestStage();

		t.Run("tap 0 1", "wait 2", "tap 1 1", "wait 3", "tap 2 1", "wait 3");
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Fossil") + t.Digger.Inventory.GetItemNum("Osirium"));

		t.Run("tap 2 2");
		while(t.Tile(2, 2).TilePower > 0)
			t.Player.Frames(1);
		t.Run("wait 1");
		Assert.Equal(0, t.Digger.Inventory.GetItemNum("Amulet"));
		Assert.True(t.Digger.CamHandler.lockZoom);

		t.Run("wait 4");
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Amulet"));
		Assert.False(t.Digger.CamHandler.lockZoom);
	}

	[Fact]
	public void PowerUpsTrapsUnlocksAndAMonsterDropAreGivenAndATimedBoostWearsOff()
	{
		TestGame t = QuestStage();
		UILabel notice = t.Game.StrataHud.notifHandler.GetComponentInChildren<UILabel>();

		// The timed boost shows its countdown over the digger.
		t.Run("tap 0 3", "wait 2", "tap 1 3", "wait 3");
		Assert.Equal(20, t.Digger.DigPower);
		Assert.NotNull(Object.FindObjectOfType<TimerLabel>());
		Assert.NotNull(GameObject.Find("DiggerPromptIcon"));

		// The monster shut in beside it drops a power-up where there is nothing to fly.
		Digger monster = Object.FindObjectsOfType<Monster>().Select(m => m.GetComponent<Digger>()).First(d => d.CurrentTile == t.Tile(1, 4));
		t.Run("tap 1 4", "wait 2");
		Assert.False(monster.gameObject.activeSelf);
		Assert.Equal(21, t.Digger.DigPower);

		// The energy comes one point at a time with its icons.
		t.Run("tap 1 5");
		while(t.Tile(1, 5).TilePower > 0)
			t.Player.Frames(1);
		int energy = t.Digger.Durability;
		t.Run("wait 3");
		Assert.Equal(energy + 5, t.Digger.Durability);

		int maxEnergy = t.Digger.MaxDurability;
		t.Run("tap 1 6", "wait 4");
		Assert.Equal(maxEnergy + 10, t.Digger.MaxDurability);

		t.Run("tap 1 2", "wait 3");
		Assert.Equal(2, t.Digger.Traps.GetItemNum("Land Mine"));

		t.Run("tap 1 1", "wait 4");
		Assert.True(t.Game.Stages.UnlockedList.ContainsKey("Strata 3"));
		Assert.Equal("Unlock Strata: Strata 3", notice.text);

		// Once the timed boost is over, no flown decoration is left on screen.
		t.Run("wait 5");
		Assert.Equal(2, t.Digger.DigPower);
		Assert.DoesNotContain(Object.FindObjectsOfType<DecoCloner>(), c => c.gameObject.activeInHierarchy);
		Assert.Null(GameObject.Find("DiggerPromptIcon"));
	}
}
