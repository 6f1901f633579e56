/*
 * Each test boots a fresh stage through TestGame, drives it with scripted commands, and then
 * checks tiles, the digger and the HUD. The commands are "tap row col", "swipe" followed by a path
 * of row/col pairs, "press" with a button name, "wait" with seconds, "pinch", "leave", "return"
 * and "quit". Tile(row, col) names the same grid that the taps use, with row 0 on top and higher
 * rows further down. Some state outlives a scene or a test: the static HUD flags, Engine.Errors,
 * the console writer, and the save files kept under DataPath. The tests check that state as well.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of a stage, played through the host's stage scene.</summary>
public class StageTests
{
	[Fact]
	public void StageBootsWithTheDiggerOnTheStartTileAndTheFactoriesAnswer()
	{
		TestGame t = new TestGame();

		// The empty error list is checked first, so a broken boot fails here instead of in a
		// later, less obvious assert.
		Assert.Empty(Engine.Errors);
		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
		Assert.IsType<IdleState>(t.Digger.CurrentState);
		Assert.NotNull(t.Game.StrataHud);
		// Every stage hands out one level-0 time bomb.
		Assert.Equal(1, t.Digger.Traps.GetItemNum("Dynamite"));
		ItemData drill = new ItemData();
		// The recipe asserts below are meaningful only if this lookup reports success, since the
		// lookup fills drill through ref.
		Assert.True(t.Game.InvFactory.GetItemData(ref drill, "Drill"));
		Assert.Equal(50, drill.recipe["Coins"]);
		Assert.Equal(2, drill.recipe["Star Ore"]);
		Assert.Equal("ModLevel1", t.Game.Stages.UnlockedList["Strata 1"].sceneName);
		// The arguments fill the message's placeholders in order, so "2" and "Star Ore" become
		// "Find 2 Star Ore".
		Assert.Equal("Find 2 Star Ore", t.Game.StrFactory.GetString("MSG_FIND_QUEST", "2", "Star Ore"));
	}

	[Fact]
	public void SwipeWalksTheDiggerAlongTheOpenRow()
	{
		TestGame t = new TestGame();

		// The path lists the tiles after the start tile, (0,1), (0,2) and (0,3), and three seconds
		// covers the three steps.
		t.Run("swipe 0 1 0 2 0 3", "wait 3");

		Assert.Same(t.Tile(0, 3), t.Digger.CurrentTile);
		Assert.True(t.Tile(0, 3).IsOccupied());
		// Occupancy moves with the digger, so the tile it left must be free again.
		Assert.False(t.Tile(0, 0).IsOccupied());
	}

	[Fact]
	public void TapOnTheSolidTileBelowDigsItOpenAndTheDiggerDropsIn()
	{
		TestGame t = new TestGame();
		// The energy is read before the tap so that the cost of digging can be found from the
		// difference.
		int energy = t.Digger.Durability;

		t.Run("tap 1 0", "wait 3");

		// Dirt has power 2 and the digger digs 1 a hit, one energy each.
		Assert.Equal(0, t.Tile(1, 0).TilePower);
		// Two hits at one energy each take 2 off the starting energy.
		Assert.Equal(energy - 2, t.Digger.Durability);
		Assert.Same(t.Tile(1, 0), t.Digger.CurrentTile);
	}

	[Fact]
	public void AStepUpOutOfAShaftIsJumpedAndNeverFallsIntoSolidGround()
	{
		TestGame t = new TestGame();
		// This digs the shaft first, so the digger starts the rest of the test at (1,0).
		t.Run("tap 1 0", "wait 3");
		// The baseline is taken after the dig, so any later loss would come from moving alone.
		int energy = t.Digger.Durability;

		// Straight up has no ground under it, so the digger jumps and lands back in the shaft.
		t.Run("tap 0 0", "wait 3");
		Assert.Same(t.Tile(1, 0), t.Digger.CurrentTile);

		// The swipe leaves the shaft up to (0,0) and then goes east to (0,1). Power 2 on (2,0)
		// proves that the jump never dug the ground under the shaft, and the unchanged energy
		// shows that the moves cost nothing.
		t.Run("swipe 0 0 0 1", "wait 3");
		Assert.Same(t.Tile(0, 1), t.Digger.CurrentTile);
		Assert.Equal(2, t.Tile(2, 0).TilePower);
		Assert.Equal(energy, t.Digger.Durability);
	}

	[Fact]
	public void ADistantTapWhileWalkingIsReachedAfterTheCurrentStep()
	{
		TestGame t = new TestGame();

		// The first tap starts a long walk east. The second tap, given half a second later,
		// redirects the digger down to (2,2), and it digs through (1,2) on the way.
		t.Run("tap 0 6", "wait 0.5", "tap 2 2", "wait 4");

		Assert.Equal(0, t.Tile(1, 2).TilePower);
		Assert.Equal(0, t.Tile(2, 2).TilePower);
	}

	[Fact]
	public void DiggingOpenATreasureTileAddsItsItem()
	{
		TestGame t = new TestGame();

		// The digger walks to (0,3) and then digs (1,3) below it, which holds the treasure.
		t.Run("tap 0 3", "wait 2", "tap 1 3", "wait 3");

		Assert.Equal(1, t.Digger.Inventory.GetItemNum("Star Ore"));
		// A finite treasure is remembered for this visit, so it does not come back.
		Assert.Contains(t.Game.CurrentStrata.atLocal, d => d.itemName == "Star Ore" && d.row == 1 && d.col == 3);
	}

	[Fact]
	public void TrapButtonPlacesATimeBombThatBlowsUpTheTilesAround()
	{
		TestGame t = new TestGame();

		// Item0 holds the time bomb given at boot, and 1.5 seconds lets the placement finish
		// before the state checks.
		t.Run("press Item0", "wait 1.5");
		Assert.IsType<TimeBombCommand>(t.Tile(0, 0).Trap);
		Assert.Equal(0, t.Digger.Traps.GetItemNum("Dynamite"));
		Assert.IsType<IdleState>(t.Digger.CurrentState);

		// The rest positions are captured before the blast so that the shake can be detected as a
		// change in position.
		int energy = t.Digger.Durability;
		Vector3 rest4 = t.Tile(0, 4).transform.position;
		Vector3 rest5 = t.Tile(0, 5).transform.position;
		// The digger walks out of range, and the loop steps one frame at a time until (1,0) is
		// blown open. The extra frame lets the shake start before the positions are compared.
		t.Run("tap 0 3");
		while(t.Tile(1, 0).TilePower > 0)
			t.Player.Frames(1);
		t.Player.Frames(1);

		// The blast shakes the tiles around, less at each open tile, and fades out at the fifth.
		Assert.NotEqual(rest4, t.Tile(0, 4).transform.position);
		Assert.Equal(rest5, t.Tile(0, 5).transform.position);
		t.Run("wait 3");
		// After three seconds the shaken tile is back at its exact rest position.
		Assert.Equal(rest4, t.Tile(0, 4).transform.position);
		Assert.Equal(0, t.Tile(1, 0).TilePower);
		Assert.Equal(0, t.Tile(1, 1).TilePower);
		// (2,2) keeps its power of 2 because it lies beyond the blast's reach.
		Assert.Equal(2, t.Tile(2, 2).TilePower);
		// The digger was out of reach.
		Assert.Equal(energy, t.Digger.Durability);
	}

	[Fact]
	public void TrapButtonLetGoWhileFallingPlacesNothingAndLeavesTheTouchFree()
	{
		TestGame t = new TestGame();
		t.Run("tap 1 0");
		// The loop polls frame by frame until the digger is falling into the shaft it just dug, so
		// the button press lands mid-fall.
		while(!(t.Digger.CurrentState is FreeFallState))
			t.Player.Frames(1);

		GameObject button = t.Game.StrataHud.itemButtons[0];
		UICamera.SimulatePress(button, true);
		UICamera.SimulatePress(button, false);
		t.Run("wait 2");

		Assert.Null(t.Digger.CurrentTile.Trap);
		// The static input flag outlives the press, so it is checked directly. The tap that
		// follows then proves that world touches still dig.
		Assert.False(StrataHUDManager.GUI_INPUT_MODE);
		t.Run("tap 1 1", "wait 3");
		Assert.Equal(0, t.Tile(1, 1).TilePower);
	}

	[Fact]
	public void LandMineGoesOffWhenADiggerComesOntoItsTile()
	{
		TestGame t = new TestGame();
		// This fills the BOMB slot so that the Item1 button has a land mine to place.
		t.Digger.Traps.EquipByLevel(EquipmentSlot.BOMB, 0, 1);
		// The mine goes on (0,0), and the digger then walks to (0,2) so that it is off the tile
		// before coming back.
		t.Run("press Item1", "wait 1.5", "tap 0 2", "wait 2");
		Assert.IsType<BombCommand>(t.Tile(0, 0).Trap);
		int energy = t.Digger.Durability;

		// Walking back onto the mined tile is what sets it off.
		t.Run("tap 0 0", "wait 2");

		Assert.Null(t.Tile(0, 0).Trap);
		// Range 1 reaches the tiles below and beside, and the digger on the mine.
		Assert.Equal(0, t.Tile(1, 0).TilePower);
		Assert.Equal(0, t.Tile(1, 1).TilePower);
		Assert.Equal(2, t.Tile(2, 0).TilePower);
		// The digger standing on the mine loses 40 energy.
		Assert.Equal(energy - 40, t.Digger.Durability);
	}

	[Fact]
	public void PickedUpTrapsAreDeployedFromTheirButtonsRockAheadAndSpikesUnderAMonster()
	{
		TestGame t = new TestGame();
		// Digging along this route picks up the two spikes and the rock drop that the next asserts
		// count.
		t.Run("tap 0 5", "wait 4", "tap 1 5", "wait 3", "tap 1 6", "wait 3");
		Assert.Equal(2, t.Digger.Traps.GetItemNum("Spikes"));
		Assert.Equal(1, t.Digger.Traps.GetItemNum("Rock Drop"));

		// The rock fills the open tile the digger faces.
		t.Run("press Item2", "wait 1.5");
		Assert.Equal(4, t.Tile(1, 6).TilePower);
		// The check that (1,6) lies east of (1,5) confirms that the rock went into the tile the
		// digger faces.
		Assert.Same(t.Tile(1, 6), t.Tile(1, 5).GetAdjacentTile(TileDirection.TILE_EAST));

		// Spikes left on the way hurt a monster that comes over them.
		t.Run("swipe 0 5 0 4", "wait 3", "tap 0 2", "wait 3", "press Item1", "wait 1.5", "tap 0 0", "wait 3");
		// The spikes were placed at (0,2) with Item1 before the digger walked back to (0,0).
		Assert.IsType<SpikeCommand>(t.Tile(0, 2).Trap);
		StrataTile start = t.Tile(0, 3);
		// The goblin is spawned at (0,3), next to the spikes.
		start.SetOccupant((GameObject)Resources.Load("Prefabs/Monsters/Goblin"));
		start.SpawnOccupant();
		// The goblin is found by its tile among all the monsters present, and the tile is the one
		// it was spawned on.
		Digger goblin = Object.FindObjectsOfType<Monster>().Select(m => m.GetComponent<Digger>()).First(d => d.CurrentTile == start);
		// The loop is capped at 900 frames, so a goblin that never crosses the spikes fails the
		// assert instead of hanging the test.
		for(int i = 0; i < 900 && goblin.Hp == goblin.MaxHp; i++)
			t.Player.Frames(1);
		// Crossing the spikes costs the goblin 10 hit points.
		Assert.Equal(goblin.MaxHp - 10, goblin.Hp);
	}

	[Fact]
	public void LanternLightsTheTilesAroundTheDiggerDimmerFurtherOffAndFollowsIt()
	{
		TestGame t = new TestGame();

		// The red channel serves as the measure of how brightly a tile is lit.
		float near = t.Tile(1, 0).SpriteRef.color.r;
		float far = t.Tile(1, 3).SpriteRef.color.r;
		// The message prints both values when the assert fails.
		Assert.True(near > far && far > 0f, near + " " + far);
		Assert.Equal(0f, t.Tile(1, 6).SpriteRef.color.r);

		// Walking to (0,6) moves the light along with the digger.
		t.Run("tap 0 6", "wait 4");

		Assert.True(t.Tile(1, 6).SpriteRef.color.r > 0f);
		Assert.Equal(0f, t.Tile(1, 0).SpriteRef.color.r);

		// A lantern that burns out leaves its tiles dark.
		t.Digger.LightStat.SetLightPercentage(0.001f);
		t.Run("wait 2");
		Assert.Equal(0f, t.Tile(1, 6).SpriteRef.color.r);
	}

	[Fact]
	public void PortalFadesThroughTheFlusherToTheHubAndAQuitSaveIsContinued()
	{
		TestGame t = new TestGame();
		GameManager manager = t.Game;

		// The digger walks to the portal tile (0,7) and presses the environment button. Six
		// seconds covers the fade and the load of the hub.
		t.Run("tap 0 7", "wait 4", "press EnvironmentButton", "wait 6");

		Assert.Equal(Scenes.META, Application.loadedLevelName);
		// The same GameManager instance survives the scene change.
		Assert.Same(manager, GameManager.Instance);
		Assert.NotNull(t.Game.MetaHud);
		Assert.Same(t.Tile(0, 21), t.Digger.CurrentTile);

		// Quitting writes the save. The restart asks for the stage on the same DataPath, yet it
		// resumes in the hub at the saved tile, so the save wins over the requested scene.
		t.Run("tap 0 19", "wait 3", "quit");
		TestGame again = new TestGame(Scenes.STAGE, t.DataPath);

		Assert.Equal(Scenes.META, Application.loadedLevelName);
		Assert.Same(again.Tile(0, 19), again.Digger.CurrentTile);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DeathRestartsTheStageFromItsEntryWithTheRestartPrompt()
	{
		TestGame t = new TestGame();
		// The digger moves away first, so returning to (0,0) proves that the restart happened.
		t.Run("tap 0 3", "wait 2");

		// Damage equal to the whole durability brings it to zero.
		t.Digger.ApplyDamage(t.Digger.Durability);
		Assert.IsType<DeathState>(t.Digger.CurrentState);
		t.Run("wait 5");

		Assert.Equal(Scenes.STAGE, Application.loadedLevelName);
		Assert.Same(t.Tile(0, 0), t.Digger.CurrentTile);
		Assert.Equal(t.Digger.MaxDurability, t.Digger.Durability);
		Assert.NotNull(Object.FindObjectOfType<ModalPrompt>());
		// The flag is cleared once the prompt has been shown.
		Assert.False(StrataHUDManager.SHOW_RESTART_MESSAGE);
	}

	[Fact]
	public void LeavingTheAppSavesPausesAndSchedulesTheFourRemindersThatReturningCancels()
	{
		TestGame t = new TestGame();
		t.Run("tap 0 2", "wait 2");
		// The console is captured to read the notification log.
		System.IO.StringWriter console = new System.IO.StringWriter();
		System.Console.SetOut(console);

		t.Run("leave");
		// The text captured at leave is kept apart so that the cancel message can be searched only
		// in the output that follows.
		string left = console.ToString();
		t.Run("return");

		// Standard output is restored before the asserts, so that a failing test does not leave
		// the console captured.
		System.Console.SetOut(new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
		Assert.True(t.Game.Paused);
		Assert.NotNull(Object.FindObjectOfType<PausePanel>());
		// The save holds column 2, the tile reached by the earlier tap.
		Assert.Contains("<Column>2</Column>", System.IO.File.ReadAllText(System.IO.Path.Combine(t.DataPath, "player.xml")));
		// Each line starting "Notification in" carries its delay as the third space-separated
		// token. The four delays are compared in the order they were scheduled.
		string[] days = left.Split('\n').Where(l => l.StartsWith("Notification in")).Select(l => l.Split(' ')[2]).ToArray();
		Assert.Equal(new[] { "86400", "259200", "604800", "2419200" }, days);
		Assert.Contains("Notifications cancelled", console.ToString().Substring(left.Length));
	}

	[Fact]
	public void APinchZoomsTheViewWithinItsBoundsAndStopsAWalkButNotWhileTheAmuletHoldsTheView()
	{
		TestGame t = new TestGame(Scenes.QUEST_STAGE);
		// The pinch comes half a second into the walk toward (0,6). The walk stops before column
		// 6, and the zoom is clamped at 5.
		t.Run("wait 1", "tap 0 2", "wait 2", "tap 0 6", "wait 0.5", "pinch in", "wait 3");
		Assert.Equal(5f, Camera.main.orthographicSize);
		Assert.True(t.Digger.CurrentTile.Col < 6);

		// Three pinches out hit the lower bound, and 1.7 is compared to three decimal places.
		t.Run("pinch out", "pinch out", "pinch out");
		Assert.Equal(1.7f, Camera.main.orthographicSize, 3);

		t.Run("tap 0 1", "wait 3", "tap 1 1", "wait 3", "tap 2 1", "wait 3", "tap 2 2");
		// The loop steps frames until (2,2) is open. From then on lockZoom is set, and the pinch
		// that follows leaves the size alone.
		while(t.Tile(2, 2).TilePower > 0)
			t.Player.Frames(1);
		t.Run("wait 1", "pinch in");
		Assert.True(t.Digger.CamHandler.lockZoom);
		Assert.Equal(1.7f, Camera.main.orthographicSize, 3);
	}

	[Fact]
	public void InTestModeEveryStageIsOpenTheTestItemsAreHeldAndNothingIsSaved()
	{
		// A fresh temporary folder given through the environment variable keeps this run's saves
		// apart from the other tests.
		string data = System.IO.Directory.CreateTempSubdirectory("digtest").FullName;
		System.Environment.SetEnvironmentVariable(Application.DATA_PATH_VARIABLE, data);
		Player player = new Player();
		// As the developer sets it on the digger's prefab before the game starts.
		Engine.Reset();
		((GameObject)Resources.Load("Prefabs/Characters/DiggerAni")).GetComponent<Digger>().gameState = GameState.TEST;
		// The scenes are registered and loaded by hand rather than through TestGame, so the
		// prefab's TEST state is in place before the stage boots.
		Scenes.Register();
		Engine.LoadScene(Scenes.STAGE);
		player.Wait(1f);
		Digger digger = GameManager.Instance.CurrentDigger;

		// No locked stage key starts with "Strata", which means every stage is open.
		Assert.DoesNotContain(GameManager.Instance.Stages.LockedList.Keys, k => k.StartsWith("Strata"));
		Assert.Equal("Mine Field", digger.Traps.traps[EquipmentSlot.BOMB]);
		Assert.Equal("Dynamite Barrel", digger.Traps.traps[EquipmentSlot.TIME_BOMB]);
		Assert.Equal("Core Drill", digger.Equipment.EquipmentList[EquipmentSlot.DIGGING_TOOL]);
		Assert.Equal("Power Core", digger.Equipment.EquipmentList[EquipmentSlot.POWER]);
		player.Run("tap 0 3");
		player.Run("wait 2");
		player.Run("quit");
		// Even after play and a quit, no player file is written.
		Assert.Empty(System.IO.Directory.GetFiles(data, "player*"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NoticesShowOneAtATimeInTheOrderTheyCame()
	{
		TestGame t = new TestGame();
		UILabel label = t.Game.StrataHud.notifHandler.GetComponentInChildren<UILabel>();

		// Both notices are queued at once. At 0.5 and at 2.0 seconds the first is still shown, and
		// by 3.0 seconds the second has replaced it.
		t.Game.PushNotifMessage("First");
		t.Game.PushNotifMessage("Second");
		t.Run("wait 0.5");
		Assert.Equal("First", label.text);
		t.Run("wait 1.5");
		Assert.Equal("First", label.text);
		t.Run("wait 1");
		Assert.Equal("Second", label.text);
	}

	[Fact]
	public void PauseButtonFreezesTheGameBehindThePauseMenuUntilResume()
	{
		TestGame t = new TestGame();

		t.Run("press Pause");
		Assert.True(t.Game.Paused);
		// A timeScale of 0 is what freezes the game behind the menu.
		Assert.Equal(0f, Time.timeScale);
		Assert.NotNull(Object.FindObjectOfType<PausePanel>());

		t.Run("press Resume");
		Assert.False(t.Game.Paused);
		// Resuming sets the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Object.FindObjectOfType<PausePanel>());
	}
}
