/*
 * These tests play the opening, the title stage's tutorial, the boss stage and the ending through
 * TestGame, checking which scene is loaded and what the digger carries. Saves kept under DataPath
 * link the runs: a TestGame built on an earlier run's path resumes from that run's save.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's own start, the title screen's tutorial stage, and the ending.</summary>
public class StoryTests
{
	/// <summary>
	/// The skip button's label tells the two starts apart: "Skip" with no save and "Load Game" when
	/// a save exists.
	/// </summary>
	private static string SkipLabel() { return Object.FindObjectOfType<OpeningAnims>().skipButton.GetComponentInChildren<UILabel>().text; }

	[Fact]
	public void TheOpeningPlaysToTheTitleStageWhereTheFirstTouchTakesItOn()
	{
		TestGame t = new TestGame(Scenes.OPENING);
		Assert.Equal("Skip", SkipLabel());
		Assert.Null(Object.FindObjectOfType<GameManager>());

		// The tap at two seconds moves the opening on, and 45 seconds lets it play through to the
		// title stage.
		t.Run("wait 2", "tap", "wait 45");

		Assert.Equal(Scenes.TITLE, Application.loadedLevelName);
		Assert.Same(t.Tile(13, 6), t.Digger.CurrentTile);
		Assert.Equal(TutorialType.TRAP_POS, t.Game.tutorialHandler.currentStep);
	}

	[Fact]
	public void ARerunWithASaveOffersLoadGameAndGoesOnInTheSavedScene()
	{
		// The title stage keeps its own save, which is not the game to go on with.
		TestGame title = new TestGame(Scenes.TITLE);
		// The title stage's save is written first, and the quest stage is then played on the same
		// path.
		title.Run("wait 1", "quit");
		TestGame t = new TestGame(Scenes.QUEST_STAGE, title.DataPath);
		t.Run("wait 1", "tap 0 2", "wait 2", "tap 0 3", "wait 3", "quit");

		TestGame again = new TestGame(Scenes.OPENING, t.DataPath);
		Assert.Equal("Load Game", SkipLabel());
		again.Run("press Load Game", "wait 5");

		Assert.Equal(Scenes.QUEST_STAGE, Application.loadedLevelName);
		// The game resumes at (0,3), the tile where the quest play ended.
		Assert.Same(again.Tile(0, 3), again.Digger.CurrentTile);
		Assert.NotNull(again.Game.StrataHud);
	}

	[Fact]
	public void TheTitleStagesTutorialStepsFireAndEndAndItsPortalCarriesTheFindsIntoTheGame()
	{
		TestGame t = new TestGame(Scenes.TITLE);
		TutorialHandler steps = t.Game.tutorialHandler;

		// The dynamite: a prompt to close, the trap button, and running from the blast.
		t.Run("wait 1", "tap 13 4", "wait 2");
		Assert.NotNull(Object.FindObjectOfType<ModalPrompt>());
		// The tap closes the prompt, and Item0 then places the dynamite.
		t.Run("tap 13 5", "wait 1", "press Item0", "wait 1");
		Assert.True(steps.IsDone(TutorialType.DYNAMITE_BUTTON) && steps.IsDone(TutorialType.DYNAMITE_RUN));
		// Running to (13,6) escapes the blast. The next tap then moves the tutorial on to the
		// first mineral step.
		t.Run("tap 13 6", "wait 5", "tap 14 4", "wait 4");
		Assert.Equal(TutorialType.MINERAL1, steps.currentStep);

		// Digging these tiles collects the minerals that complete both mineral steps.
		t.Run("tap 17 2", "wait 3", "tap 16 2", "wait 3", "tap 16 1", "wait 3", "tap 17 6", "wait 3");
		Assert.True(steps.IsDone(TutorialType.MINERAL1) && steps.IsDone(TutorialType.MINERAL2));
		Assert.Equal(TutorialType.AMULET, steps.currentStep);
		t.Run("tap 17 8", "wait 3", "tap 16 8", "wait 8");
		Assert.Equal(TutorialType.PORTAL, steps.currentStep);

		// Going through the portal carries the two Star Ore and the amulet into the main stage.
		t.Run("tap 17 9", "wait 3", "press EnvironmentButton", "wait 6");
		Assert.Equal(Scenes.STAGE, Application.loadedLevelName);
		Assert.Equal(2, t.Digger.Inventory.GetItemNum("Star Ore"));
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Amulet"));
	}

	// The boss stage's quest is its Star Ore; its portal then leads to the ending.
	private static TestGame ToTheEnding()
	{
		TestGame t = new TestGame(Scenes.BOSS_STAGE);
		// The route collects the quest's Star Ore and then goes through the portal.
		t.Run("wait 1", "tap 0 2", "wait 2", "tap 0 3", "wait 3", "tap 0 4", "wait 3", "tap 0 10", "wait 6", "tap 0 19", "wait 6",
			"press EnvironmentButton", "wait 6");
		Assert.Equal(Scenes.ENDING, Application.loadedLevelName);
		// Forty seconds lets the ending play to its buttons.
		t.Run("wait 40");
		return t;
	}

	[Fact]
	public void TheBossStagesPortalPlaysTheEndingAndExploreGoesOnAtTheHub()
	{
		TestGame t = ToTheEnding();
		Assert.Null(Object.FindObjectOfType<GameManager>());
		Assert.True(Object.FindObjectOfType<EndingPanel>().exploreButton.activeSelf);

		// Explore leads back to the hub with the boss stage's Star Ore still held.
		t.Run("press Explore", "wait 6");

		Assert.Equal(Scenes.META, Application.loadedLevelName);
		Assert.NotNull(t.Digger);
		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Star Ore"));
	}

	[Fact]
	public void LeavingAtTheEndDeletesTheSavesAndGoesBackToTheOpening()
	{
		TestGame t = ToTheEnding();

		// Leave deletes the saves, so the opening shows "Skip" again.
		t.Run("press Leave", "wait 6");

		Assert.Equal(Scenes.OPENING, Application.loadedLevelName);
		Assert.Empty(Directory.GetFiles(t.DataPath, "player*"));
		Assert.Equal("Skip", SkipLabel());
	}

	[Fact]
	public void TheDecorationsOfTheOpeningTheBossStageAndTheEndingRunAndTheBossStageIsReported()
	{
		TestGame t = new TestGame(Scenes.OPENING);
		tk2dSprite ore = Object.FindObjectOfType<Tk2dBlinker>().GetComponent<tk2dSprite>();
		UISprite skip = Object.FindObjectOfType<UIBlinker>().GetComponent<UISprite>();
		Transform zap = Object.FindObjectOfType<UIZap>().transform;
		// At 0.6 seconds both blinkers are fully transparent and the zap has turned.
		t.Run("wait 0.6");
		Assert.Equal(0f, ore.color.a);
		Assert.Equal(0f, skip.color.a);
		Assert.NotEqual(Vector3.zero, zap.localEulerAngles);
		Assert.Equal(4, Object.FindObjectOfType<VertHandler>().transform.Cast<Transform>().Count(c => c.name == "Handle"));

		StringWriter console = new StringWriter();
		System.Console.SetOut(console);
		// The console is captured while the boss stage boots, so that its analytics event can be
		// read.
		TestGame boss = new TestGame(Scenes.BOSS_STAGE);
		System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.Contains("GA event: StartStrata: AtlanLevel10", console.ToString());
		GameObject dot = Object.FindObjectOfType<AtlanDotsAnim>().dots[0];
		boss.Run("wait 3");
		// After three seconds the first dot has moved away from the origin.
		Assert.NotEqual(Vector3.zero, dot.transform.position);

		TestGame ending = new TestGame(Scenes.ENDING);
		UISprite glow = Object.FindObjectOfType<UIAlphaAnimator>().GetComponent<UISprite>();
		ending.Run("wait 40", "press Leave");
		// The glow's alpha has changed from fully opaque.
		Assert.NotEqual(1f, glow.color.a);
	}
}
