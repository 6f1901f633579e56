/*
 * Drives the quest stage through TestGame's host commands and checks its quests, from the opening
 * popup to payment on the hub. Each test builds a fresh game with its own data folder, and most
 * replay the shared QuestRoute to resolve the quests. One test quits and reopens the same folder
 * to check that rewards are paid only once. Others set state directly: they remove a reward, take
 * a find count down, call the travel resolver, swap treasures, or clear the private quests field
 * by reflection.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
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
		// While the popup is open, the game clock is held at zero.
		Assert.Equal(0f, Time.timeScale);

		// The first touch sends the popup's goals into the HUD and is not taken as a move.
		t.Run("wait 1", "tap 0 2", "wait 2");
		Assert.Null(Object.FindObjectOfType<QuestPopup>());
		// The digger is still on tile (0, 0), so the tap that closed the popup did not move it.
		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
		// The labels are taken once and read again after the route, so the HUD must update these
		// same labels in place.
		UILabel[] counters = t.Game.StrataHud.questProgress.Select(q => q.GetComponentInChildren<UILabel>()).ToArray();
		// The two count quests show found over goal, and the travel quest, third, shows a
		// percentage.
		Assert.Equal(new[] { "0/1", "0/1", "0%" }, counters.Select(c => c.text));

		t.Run(QuestRoute);
		// The extra wait gives the last resolution time to reach the HUD.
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
		// Passing the old DataPath reopens the saved session, which resumes on the hub with the
		// report still open.
		t = new TestGame(Scenes.META, t.DataPath);
		QuestCompletePanel panel = Object.FindObjectOfType<QuestCompletePanel>();
		Assert.Equal("DiggerQuestCheck", panel.completionIcons[2].spriteName);

		UILabel notice = t.Game.MetaHud.notifHandler.GetComponentInChildren<UILabel>();
		t.Run("press Close", "wait 1");
		Assert.Equal(20, t.Digger.Inventory.GetItemNum("Coins"));
		// The random find gives one of the two items, so their sum is 1 whichever comes.
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Fossil") + t.Digger.Inventory.GetItemNum("Osirium"));
		Assert.True(t.Game.Stages.UnlockedList.ContainsKey("Strata 4"));
		Assert.Equal("Unlock Strata: Strata 4", notice.text);

		// The hub's exit portal leads back to the quest stage.
		t.Run("tap 0 22", "wait 3", "press Portal", "press Confirm", "wait 5");
		Assert.Equal(Scenes.QUEST_STAGE, Application.loadedLevelName);
		t.Run("tap 0 2", "wait 2");
		Assert.All(t.Game.CurrentStrata.Quests, q => Assert.True(q.IsResolved()));
		// The travel quest keeps its 100% on the next visit instead of starting over.
		Assert.Equal("100%", t.Game.CurrentStrata.Quests[2].GetProgressMessage());

		t.Run("tap 0 3", "wait 3", "tap 0 4", "wait 3");
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Star Ore"));

		t.Run("tap 0 7", "wait 4", "press EnvironmentButton", "wait 6", "press Close", "wait 1");
		Assert.Equal(Scenes.META, Application.loadedLevelName);
		// The coins are still 20 after a second trip to the hub, so no reward was paid again.
		Assert.Equal(20, t.Digger.Inventory.GetItemNum("Coins"));
	}

	[Fact]
	public void AQuestCompletesPastItsGoalAndOnlyItsOwnRewardIsMarked()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		t.Run("wait 1", "tap 0 2", "wait 2");
		GameQuest[] quests = t.Game.CurrentStrata.Quests;
		// The first quest has no reward; the others keep theirs.
		t.Game.Rewards.RemoveAt(0);

		// A count already taken down to zero completes on the next find.
		((FindQuest)quests[0]).CheckQuestItem("Star Ore");
		t.Run("tap 0 3", "wait 2", "tap 0 4", "wait 3");
		Assert.True(quests[0].IsResolved());
		Assert.False(t.Game.Rewards.Single(d => d.index == 1).resolved);

		// A fall past the target row, as the digger's tile jumps to where it lands.
		t.Game.CurrentStrata.ResolveQuests(QuestType.TRAVEL_QUEST, new Hashtable { { "row", 3 }, { "col", 3 } });
		Assert.True(quests[2].IsResolved());
		Assert.True(t.Game.Rewards.Single(d => d.index == 2).resolved);
	}

	[Fact]
	public void ThePauseMenuListsEachQuestsRewardsAndAStageWithoutQuestsPauses()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		t.Run("wait 1", "tap 0 2", "wait 2");
		GameQuest[] quests = t.Game.CurrentStrata.Quests;
		// A quest with no treasures has its rewards label hidden, so only 2 of the 3 labels stay
		// active.
		quests[0].treasures = new TreasureCommand[0];
		quests[2].treasures = new[] {
			TreasureCommandResolver.GetCommand("Add Inventory", new[] { "Coins", "5" }),
			TreasureCommandResolver.GetCommand("Unlock Strata", new[] { "Strata 4" }) };

		t.Run("press Pause");
		UILabel[] rewards = Object.FindObjectsOfType<QuestEntry>().Select(e => e.rewardsLabel).ToArray();
		Assert.Equal(3, rewards.Length);
		Assert.Equal(2, rewards.Count(r => r.gameObject.activeSelf));
		// A quest's rewards are joined with ", ", so the label ends with the message of its last
		// treasure.
		Assert.Contains(rewards, r => r.text.EndsWith(", " + quests[2].treasures[1].GetMessage()));

		t = new TestGame();
		// The default stage has its quests cleared, to show that Pause still pauses a stage with
		// none.
		typeof(Strata).GetField("quests", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t.Game.CurrentStrata, null);
		t.Run("press Pause");
		Assert.True(t.Game.Paused);
	}

	[Fact]
	public void TheGoalsReportOfALaterVisitFillsItsSlotsFromTheTopWithTheQuestsNotYetPaid()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		t.Run("wait 1", "tap 0 2", "wait 2", "tap 0 3", "wait 2", "tap 0 4", "wait 3");
		t.Run("swipe 0 4 0 5", "wait 3", "tap 0 7", "wait 3", "press EnvironmentButton", "wait 6", "press Close", "wait 1");
		t.Run("tap 0 22", "wait 3", "press Portal", "press Confirm", "wait 5", "tap 0 2", "wait 2");
		// The first visit already paid quest 0, so the report's top two slots hold rewards 1 and
		// 2, and the third slot stays hidden.
		t.Run(QuestRoute.Skip(2).ToArray());
		t.Run("swipe 0 4 0 5", "wait 3", "tap 0 7", "wait 3", "press EnvironmentButton", "wait 6");

		QuestCompletePanel panel = Object.FindObjectOfType<QuestCompletePanel>();
		Assert.Equal(t.Game.Rewards[1].message, panel.missionLabels[0].text);
		Assert.Equal(t.Game.Rewards[2].message, panel.missionLabels[1].text);
		Assert.True(panel.rewardWidgets[1].gameObject.activeSelf);
		Assert.False(panel.rewardWidgets[2].gameObject.activeSelf);
	}
}
