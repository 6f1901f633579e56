using UnityEngine;
using Xunit;

/// <summary>A stage quest from its popup to its reward on the hub.</summary>
public class QuestTests
{
	[Fact]
	public void FindQuestIsShownCountedAndPaidOnTheHub()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		Assert.NotNull(Object.FindObjectOfType<QuestPopup>());
		Assert.Equal(0f, Time.timeScale);

		// The first touch sends the popup's goals into the HUD and is not taken as a move.
		t.Run("wait 1", "tap 0 2", "wait 2");
		Assert.Null(Object.FindObjectOfType<QuestPopup>());
		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
		UILabel counter = t.Game.StrataHud.questProgress[0].GetComponentInChildren<UILabel>();
		Assert.Equal("0/1", counter.text);

		t.Run("tap 0 4", "wait 3", "tap 0 5", "wait 3");
		Assert.True(t.Game.CurrentStrata.Quests[0].IsResolved());
		t.Run("wait 1");
		Assert.Equal("1/1", counter.text);

		t.Run("tap 0 7", "wait 3", "press EnvironmentButton", "wait 6");
		Assert.Equal(Scenes.META, Application.loadedLevelName);
		QuestCompletePanel panel = Object.FindObjectOfType<QuestCompletePanel>();
		Assert.Equal("DiggerQuestCheck", panel.completionIcons[0].spriteName);

		t.Run("press Close");
		Assert.Equal(20, t.Digger.Inventory.GetItemNum("Coins"));
		Assert.Empty(t.Game.Rewards);
	}
}
