/*
 * Checks the rules of progress: stars scored on a win while the best is kept, the exp table behind
 * the level, the daily present by boot date, a full save and reload, and the tutorial's limits on
 * what can be touched.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules of progress: stars, levels, the daily present, saving, the tutorial's steps.</summary>
public class ProgressRuleTests : Play
{
	[Fact]
	public void AWinScoresStarsByTheWallsHealthAndKeepsTheBest()
	{
		Battle(1, "StageStar", Stars(new[] { 3 }));
		WallGenerator walls = WallGenerator.sInstance;
		// Walls 0-2 damaged by 5, 6 and 6 score 2 stars on the win, while the saved best of 3
		// stays.
		walls.GetWall(0).Damage(5);
		walls.GetWall(1).Damage(6);
		walls.GetWall(2).Damage(6);
		DebugPanel("Win");
		Do("wait 6");
		Assert.Equal(2, Player.ResultStar);
		Assert.Equal(3, Player.StageStar[0]);
		Assert.Equal(new[] { true, true, false }, ((GUIResultPanel)Panel("ResultPanel")).Stars.Select(s => s.transform.GetChild(0).gameObject.active));
	}

	[Fact]
	public void TheLevelComesFromTheExpTable()
	{
		// 129 exp is level 2 at 99 of 100. Adding 100 gives 229, which is level 3 at 99 of 170, so
		// level 3 starts at 130.
		Island("Exp", 129);
		Do("tap DarkCastle", "wait 1", "tap StatusButton", "wait 1");
		Assert.Equal("2", Text("UserStatusPanel/Level"));
		Assert.Equal("99/100", Text("UserStatusPanel/Exp"));
		DebugPanel("AddExp100", "DebugBack");
		Do("wait 1", "tap UserStatusBack", "wait 1", "tap StatusButton", "wait 1");
		Assert.Equal("3", Text("UserStatusPanel/Level"));
		Assert.Equal("99/170", Text("UserStatusPanel/Exp"));
	}

	[Fact]
	public void TheDailyPresentComesBackOnANewDayOnly()
	{
		// A boot time of yesterday brings the present back; a boot time of today does not.
		Island("BootTime", DateTime.Now.AddDays(-1).ToString(), "DailyPresent", 0);
		Assert.NotNull(Find("Present"));
		Island("BootTime", DateTime.Today.ToString(), "DailyPresent", 0);
		Assert.Null(Find("Present"));
	}

	[Fact]
	public void SavedProgressLoadsBackWhole()
	{
		Island();
		Player.Waru = 321;
		Player.Exp = 45;
		Player.StageStar[3] = 2;
		Player.UpgradeWall(5);
		Player.AddItem(ItemType.CRISTAL, 1);
		Player.LibraryFlags[7] = 1;
		Player.ScenarioFlags[2] = 1;
		Player.SettingSE = false;
		GameManager.CurrentScenario = 2;
		// SaveGame writes the changed values, and Start loads them back from the same prefs file.
		// The crystal also brings an ExpCoefficient of 1.5.
		Player.SaveGame();
		Start();
		Do("wait 1");
		Assert.Equal(new[] { 321, 45, 2, 1, 1, 1, 1, 2 }, new[] { Player.Waru, Player.Exp, Player.StageStar[3], Player.GetWallLevel(5),
			Player.ItemCount[3], Player.LibraryFlags[7], Player.ScenarioFlags[2], GameManager.CurrentScenario });
		Assert.Equal(1.5f, Player.ExpCoefficient);
		Assert.False(Player.SettingSE);
		Assert.False(GameManager.sInstance.Tutorial);
	}

	[Fact]
	public void TheTutorialLetsOnlyTheStepsTilesBeTouchedAndOnlyItsSwap()
	{
		Start();
		Do("wait 4");
		Do(Opening);
		Do("tap Arrow", "wait 4");
		Assert.Equal(Str("TUTO_15"), Text("StepMessage/Text"));
		// Only the step's tiles keep colliders: cell 2 can be touched, cell 20 cannot.
		Assert.True(Board.PlaceObjects[2].collider.enabled);
		Assert.False(Board.PlaceObjects[20].collider.enabled);
		Do("tile 2", "wait 3");
		Assert.Equal(Str("TUTO_007"), Text("StepMessage/Text"));
		Do("tile 19", "wait 7");
		Assert.Equal(Str("TUTO_006"), Text("StepMessage/Text"));
		PuzzleItem marked = Board.PlaceObjects[32];
		int turn = StageController.sInstance.GetStageIndex();
		// The swap up is refused. The marked swap left is taken and costs one turn.
		Do("swap 32 up");
		Assert.Same(marked, Board.PlaceObjects[32]);
		Do("swap 32 left");
		Assert.Same(marked, Board.PlaceObjects[31]);
		Assert.Equal(turn + 1, StageController.sInstance.GetStageIndex());
	}
}
