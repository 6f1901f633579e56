using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The quest stage's quests, from their popup to their rewards on the hub.</summary>
public class QuestTests
{
	// The Star Ore, the monster shut in beside the timed boost, and 2 rows down and 3 columns across.
	private static readonly string[] QuestRoute = {
		"tap 0 3", "wait 2", "tap 1 3", "wait 3", "tap 1 4", "wait 2", "tap 2 3", "wait 3",
		"swipe 1 3 1 4", "wait 3", "tap 0 4", "wait 3",
	};

	[Fact]
	public void FindKillAndTravelQuestsAreCountedAndCompleted()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		Assert.NotNull(Object.FindObjectOfType<QuestPopup>());
		Assert.Equal(0f, Time.timeScale);

		// The first touch sends the popup's goals into the HUD and is not taken as a move.
		t.Run("wait 1", "tap 0 2", "wait 2");
		Assert.Null(Object.FindObjectOfType<QuestPopup>());
		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
		UILabel[] counters = t.Game.StrataHud.questProgress.Select(q => q.GetComponentInChildren<UILabel>()).ToArray();
		Assert.Equal(new[] { "0/1", "0/1", "0%" }, counters.Select(c => c.text));

		t.Run(QuestRoute);
		t.Run("wait 3");

		Assert.All(t.Game.CurrentStrata.Quests, q => Assert.True(q.IsResolved()));
		Assert.Equal(new[] { "1/1", "1/1", "100%" }, counters.Select(c => c.text));
	}

	[Fact]
	public void RewardsArePaidOnceOnTheHubWithTheirNoticeAndNothingComesBackOnTheNextVisit()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		t.Run("wait 1", "tap 0 2", "wait 2");
		t.Run(QuestRoute);
		t.Run("swipe 0 4 0 5", "wait 3", "tap 0 7", "wait 3", "press EnvironmentButton", "wait 6");
		Assert.Equal(Scenes.META, Application.loadedLevelName);
		// Quit while the goals report is open, and continue.
		t.Run("quit");
		t = new TestGame(Scenes.META, t.DataPath);
		QuestCompletePanel panel = Object.FindObjectOfType<QuestCompletePanel>();
		Assert.Equal("DiggerQuestCheck", panel.completionIcons[2].spriteName);

		UILabel notice = t.Game.MetaHud.notifHandler.GetComponentInChildren<UILabel>();
		t.Run("press Close", "wait 1");
		Assert.Equal(20, t.Digger.Inventory.GetItemNum("Coins"));
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Fossil") + t.Digger.Inventory.GetItemNum("Osirium"));
		Assert.True(t.Game.Stages.UnlockedList.ContainsKey("Strata 4"));
		Assert.Equal("Unlock Strata: Strata 4", notice.text);

		// The hub's exit portal leads back to the quest stage.
		t.Run("tap 0 22", "wait 3", "press Portal", "press Confirm", "wait 5");
		Assert.Equal(Scenes.QUEST_STAGE, Application.loadedLevelName);
		t.Run("tap 0 2", "wait 2");
		Assert.All(t.Game.CurrentStrata.Quests, q => Assert.True(q.IsResolved()));
		Assert.Equal("100%", t.Game.CurrentStrata.Quests[2].GetProgressMessage());

		t.Run("tap 0 3", "wait 3", "tap 0 4", "wait 3");
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Star Ore"));

		t.Run("tap 0 7", "wait 4", "press EnvironmentButton", "wait 6", "press Close", "wait 1");
		Assert.Equal(Scenes.META, Application.loadedLevelName);
		Assert.Equal(20, t.Digger.Inventory.GetItemNum("Coins"));
	}
}
