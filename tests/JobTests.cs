/*
 * Walks through each of the game's jobs as a player would. A test starts from saved prefs with
 * Start, Island or Battle, drives taps, drags, waits and swaps through Do, and then checks panels,
 * texts, player state and the calls logged for the Android device. Do fails a test when a command
 * finds nothing to touch or a script exception is reported. Each long command list therefore also
 * proves that every button it names was present and live. The game keeps its state in statics, so
 * the tests run one at a time.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using State = PuzzleItem.PuzzleItemState;

/// <summary>One test a job of DESIGN.md's list, played through the example's commands.</summary>
public class JobTests : Play
{
	[Fact]
	public void Job01_StartPlaysTheOpeningIntoTheTutorial_ALaterRunGoesToTheIsland()
	{
		// No saved prefs means a first run, which plays the opening.
		Start();
		Do("wait 4");
		Assert.StartsWith("Hear me", Text("KingText"));
		// Opening taps through the king's lines and ends on the tutorial's first step.
		Do(Opening);
		Assert.True(GameManager.sInstance.Tutorial);
		Assert.Equal(Str("TUTO_001"), Text("Step0/Text"));
		Assert.Null(Find("OpeningEvent"));

		// Island adds Tutorial 0 to the same prefs file and restarts. This run skips the opening
		// after one tap and loads the saved Waru.
		Island("Waru", 77);
		Assert.True(Shown("IslandPanel"));
		Assert.Null(Find("OpeningEvent"));
		Assert.Equal(77, Player.Waru);
	}

	[Fact]
	public void Job02_TutorialBoardEnemiesVictoryThenCastleAndForestHints()
	{
		Start();
		Do("wait 4");
		Do(Opening);
		// The tutorial's fixed script: each tap and swap must land where the step allows, else Do
		// fails. The clear earns 20 stage exp.
		Do("tap Arrow", "wait 4", "tile 2", "wait 3", "tile 19", "wait 7", "swap 32 left", "wait 1", "tile 30", "wait 4", "swap 17 up", "wait 3", "tile 16", "wait 4");
		Assert.NotNull(Find("GUIFace/Clear"));
		Assert.Equal(20, Player.StageExp);
		Do("wait 3");
		Assert.True(Shown("IslandPanel"));
		Assert.Equal(Str("TUTO_010"), Text("Step10/Text"));
		Do("tap DarkCastle", "wait 1");
		Assert.Equal(Str("TUTO_011"), Text("Step11/Text"));
		// On the castle step, the hint tints the Forests button.
		Assert.True(((GUIIslandPanel)Panel("IslandPanel")).Forest.animation.IsPlaying("TintAnim"));
		// Leaving the castle and entering the forests ends the tutorial and removes its panel.
		Do("tap Back", "tap Forests");
		Assert.True(Shown("StageSelectPanel"));
		Assert.False(GameManager.sInstance.Tutorial);
		Assert.Null(Find("TutorialPanel"));
	}

	[Fact]
	public void Job03_WorldMapLocksByProgressOpensStageSelectAndTheDeveloperSite()
	{
		// With fifteen starred stages, the Castle answers with a speech instead of its stages,
		// while the Cave opens its stage select.
		Island("StageStar", Stars(15));
		Do("tap Castle", "wait 3");
		Assert.True(Shown("SpeechPanel"));
		Assert.Equal(Str("ISLAND_002"), Text("SpeechPanel/Message"));
		Do("tap Speech", "tap Kuma");
		// Kuma asks the device to open the developer site.
		Assert.Contains("goDeveloperSite", Android.Device.Calls);
		Do("tap Cave");
		Assert.True(Shown("StageSelectPanel"));
		Assert.Equal(Str("STAGE_TITLE_CAVE"), Text("StageSelectPanel/Title"));
	}

	[Fact]
	public void Job04_StageSelectShowsStarsAndLocksAndOpensTheStatusPanel()
	{
		// Stage 1 has 3 stars and stage 2 has 1, so stage 3 is open and stage 4 is disabled.
		Island("StageStar", Stars(new[] { 3, 1 }));
		Do("tap Forests");
		var buttons = ((GUIStageSelectorPanel)Panel("StageSelectPanel")).StageButtons;
		Assert.Equal(15, buttons.Count);
		Assert.Equal(3, Children(buttons[0].gameObject, "Star"));
		Assert.Equal(1, Children(buttons[1].gameObject, "Star"));
		Assert.Equal("Button", buttons[2].tag);
		Assert.Equal("ButtonDisable", buttons[3].tag);
		// The number picks the nth button, counting from 1. A disabled button opens nothing.
		// Button 3 sets CurrentStage to 2, which counts from 0.
		Do("tap UIStageButtonForest 4");
		Assert.False(Shown("UserStatusPanel"));
		Do("tap UIStageButtonForest 3");
		Assert.True(Shown("UserStatusPanel"));
		Assert.Equal(2, GameManager.CurrentStage);
		// Backing out of stage select returns to the island with the honor panel showing.
		Do("tap UserStatusBack", "tap StageSelectorBack", "wait 1");
		Assert.False(Shown("StageSelectPanel"));
		Assert.True(Shown("HonorPanel"));
	}

	[Fact]
	public void Job05_StatusPanelShowsTheProgressAndStartsTheStage()
	{
		// Level 3 starts at 130 exp (the level test has 129 as 99 into level 2), so 130 shows
		// 0/170. POTION shows item 0's count. A saved wall level of 1 shows as level 2.
		Island("Exp", 130, "Waru", 250, "Items", "2,0,1,0,0,0", "WallLevel", "1,0,0,0,0,0,0");
		Do("tap Forests", "tap UIStageButtonForest", "wait 1");
		Assert.Equal("3", Text("UserStatusPanel/Level"));
		Assert.Equal("0/170", Text("UserStatusPanel/Exp"));
		Assert.Equal("250", Text("UserStatusPanel/Waru"));
		Assert.Equal("x2", Text("UserStatusPanel/POTION"));
		Assert.Equal("UIWall_002", Find("Wall1").GetComponent<exSpriteAnimation>().CurrentClip);
		Do("tap ShopWall", "wait 1");
		Assert.True(Shown("ShopPanel"));
		Do("tap ShopBack", "wait 1", "tap ButtonStart", "wait 1");
		// The start button begins the battle: seven walls, wall 0 at level 2, three enemies and
		// the in-battle menu.
		Assert.Equal(7, WallGenerator.sInstance.WallControllerList.Count);
		Assert.Equal(2, WallGenerator.sInstance.GetWall(0).Level);
		Assert.Equal(3, Enemies.Count);
		Assert.True(Find("GUIFace/Menu").active);
	}

	[Fact]
	public void Job06_BoardSwapsByDragAndFiresATappedMatch()
	{
		Battle(1);
		PuzzleItem[] cells = Board.PlaceObjects;
		// Swappable returns the first cell whose tile and right neighbour are both idle and of two
		// kinds.
		int cell = Swappable();
		PuzzleItem a = cells[cell], b = cells[cell + 1];
		Do("swap " + cell + " right");
		Assert.Same(a, cells[cell + 1]);
		Assert.Same(b, cells[cell]);
		Assert.Equal(2, StageController.sInstance.GetStageIndex());

		// Picks an active tile outside any square (no master in its group). Tapping it starts its
		// emission, and after the refill no cell is empty.
		PuzzleItem fired = cells.First(t => t.State == State.ACTIVE && Board.FindItemByGroupCode(t.GroupCode).All(m => !m.IsMaster));
		Do("tile " + fired.PuzzleIndex);
		Assert.Equal(State.EMIT, fired.State);
		Do("wait 2");
		Assert.True(fired == null);
		Assert.All(Board.PlaceObjects, t => Assert.True(t != null));
	}

	[Fact]
	public void Job07_EnemiesAdvanceEachSwapAndWavesComeByTheStageData()
	{
		Battle(1);
		Assert.Equal(3, Enemies.Count);
		float y = Enemies[0].transform.position.y;
		// Each swap advances the enemies one 64-unit step. Per the stage data, a second wave of
		// three arrives on the third swap.
		Swap();
		Assert.Equal(y - 64, Enemies[0].transform.position.y);
		Swap();
		Assert.Equal(3, Enemies.Count);
		Swap();
		Assert.Equal(6, Enemies.Count);
	}

	[Fact]
	public void Job08_ItemsHealAWallBombEnemiesAndChangeTheColours()
	{
		Battle(1, "Items", "1,1,1,0,0,0", "ShowTurnMessage", 0);
		Assert.Contains(Str("HERO_001"), Text("HeroName/Name"));
		WallController wall = WallGenerator.sInstance.GetWall(3);
		wall.Damage(4);
		// Program.Show lists what is on screen. The item buttons appear only after MenuOpen, each
		// with its count in brackets.
		Assert.Contains(" Menu MenuOpen", Program.Show());
		Assert.DoesNotContain("Item_001", Program.Show());
		Do("tap MenuOpen", "wait 1");
		Assert.Contains("Item_001[1]", Program.Show());
		Do("tap Item_001");
		// The potion is aimed by touching at wall 3's x, 30 above the wall row. It fills the wall
		// and uses the last potion, which disables the button.
		Touch(new Vector3(wall.transform.position.x, WallGenerator.sInstance.transform.position.y + 30, 0));
		Assert.Equal(wall.MaxHP, wall.CurrentHP);
		Assert.Equal("0", Text("Item_001/POTION"));
		Assert.Equal("ButtonDisable", Find("Item_001").tag);

		// Two turns bring the enemies on. The bomb is dragged from 60 pixels to the left onto the
		// point 64 units below Enemies[1], killing it for exp.
		Turn();
		Turn();
		EnemyController target = Enemies[1];
		Vector3 at = Camera.main.WorldToScreenPoint(target.transform.position + Vector3.down * 64);
		Do("tap Item_002", FormattableString.Invariant($"drag {at.x - 60} {at.y} {at.x} {at.y}"), "wait 1");
		Assert.True(target == null);
		Assert.True(Player.StageExp > 0);

		// The third item turns every tile into one kind. All three item counts end at 0, and the
		// potion leaves the menu.
		Do("tap Item_003", "wait 3");
		Assert.Single(Board.PlaceObjects.Select(t => t.PuzzleType).Distinct());
		Assert.Equal(new[] { 0, 0, 0 }, Player.ItemCount.Take(3));
		Do("tap MenuOpen", "wait 1");
		Assert.DoesNotContain("Item_001", Program.Show());
	}

	[Fact]
	public void Job08_PauseMenuOpensTheDeliveryShopRetriesAndGoesToTheTitle()
	{
		// The pause panel names the stage. Its shop is the delivery shop, with its own prices.
		Battle(1);
		Do("tap Menu", "wait 1");
		Assert.True(Shown("PausePanel"));
		Assert.Equal("STAGE1", Text("PausePanel/Stage"));
		Do("tap ButtonShop", "wait 1");
		Assert.Equal("shop_deli", Find("Tencho").GetComponent<exSpriteAnimation>().CurrentClip);
		Assert.Equal("210", Text("Item_000/Price"));
		Do("tap ShopBack", "wait 1");
		Swap();
		// Retry after one swap restarts the stage at turn 1. Title goes back to the island, clears
		// the walls and plays STATUS.
		Do("tap Menu", "wait 1", "tap ButtonRetry", "wait 1");
		Assert.Equal(1, StageController.sInstance.GetStageIndex());
		Do("tap Menu", "wait 1", "tap ButtonTitle", "wait 1");
		Assert.True(Shown("IslandPanel"));
		Assert.Empty(WallGenerator.sInstance.WallControllerList);
		Assert.Equal("STATUS", Scene.Music.clip.name);
	}

	[Fact]
	public void Job09_WinShowsStarsCountersLevelUpCrystalBonusShareAndNext()
	{
		// Starts with Exp 27 and one item at ItemCount[3], the CRISTAL that the save test ties to
		// an ExpCoefficient of 1.5.
		Battle(1, "Exp", 27, "Items", "0,0,0,1,0,0");
		// A square of 0s at cells 2, 3, 9 and 10 gives 6 stage exp. The result shows 4 plus a
		// bonus of 2, and 4 × 1.5 = 6.
		Lay("..00...", "..00...", ".......", ".......", ".......");
		Do("tile 2", "wait 2");
		Assert.Equal(6, Player.StageExp);
		DebugPanel("Win");
		Do("wait 6");
		Assert.True(Shown("ResultPanel"));
		Assert.Equal(3, Player.StageStar[0]);
		Assert.All(((GUIResultPanel)Panel("ResultPanel")).Stars, s => Assert.True(s.transform.GetChild(0).gameObject.active));
		Assert.Equal("4", Text("ResultPanel/Exp"));
		Assert.Equal("+2", Text("ExpBonus"));
		Assert.Equal("4", Text("ResultPanel/Waru"));
		// 27 + 6 = 33 passes 30, where level 2 starts (129 is 99 into level 2), so the level-up
		// shows.
		Assert.NotNull(Find("LevelUp"));
		Assert.Equal("NEXT", Text("ResultPanel/Next"));
		// The share buttons open web URLs, which are recorded in Application.OpenedURLs.
		Do("tap ButtonTwitter");
		Assert.StartsWith("https://twitter.com/intent/tweet?text=Stage%201%20cleared", Application.OpenedURLs.Single());
		Do("tap ButtonFaceBook");
		Assert.Matches(@"^https://www\.facebook\.com/sharer/sharer\.php\?u=https%3A%2F%2Fplay\.google\.com%2Fstore%2Fapps%2Fdetails%3Fid%3D[\w.]+&.*quote=I%20cleared%20stage%201", Application.OpenedURLs.Last());
		Do("tap ButtonNext", "wait 1");
		Assert.True(Shown("StageSelectPanel"));
		// Next goes to stage select, where the newly opened stage 2 carries a NewIcon.
		Assert.Equal(1, Children(((GUIStageSelectorPanel)Panel("StageSelectPanel")).StageButtons[1].gameObject, "NewIcon"));
	}

	[Fact]
	public void Job10_ShopSellsAnItemAndPaidItemsAskTheStore()
	{
		Island("Waru", 100);
		// Item_000 costs 60 here, so 100 Waru leaves 40.
		Do("tap DarkCastle", "wait 1", "tap UIShopButton", "wait 1", "tap Item_000", "tap ItemYes");
		Assert.Equal(1, Player.ItemCount[0]);
		Assert.Equal("40", Text("ShopPanel/Waru"));
		// Paid items only ask the store. Two requests are logged in this order, and neither the
		// item count nor Waru changes.
		Do("tap Item_003", "tap ItemYes", "tap Item_005", "tap ItemYes", "tap WaruGet_2");
		Assert.Equal(new[] { "requestMarket 6", "requestMarket 1" }, Android.Device.Calls.Where(c => c.StartsWith("request")));
		Assert.Equal(0, Player.ItemCount[3]);
		Assert.Equal(40, Player.Waru);
	}

	[Fact]
	public void Job11_OptionSwitchesActAndAreKeptAfterARestart()
	{
		Island();
		// Turning BGM and SE off stops the music. Pressing vibe turns it on and vibrates once.
		Do("tap DarkCastle", "wait 1", "tap UIOptionButton", "wait 1", "tap ButtonBGM", "tap ButtonSE", "tap ButtonVibe");
		Assert.False(Scene.Music.isPlaying);
		Assert.Equal("SWOff", Find("ButtonBGM").GetComponent<exSpriteAnimation>().CurrentClip);
		Assert.Equal(1, Handheld.VibrateCount);
		// A press that begins off the switches and ends on one does not work it.
		Vector3 vibe = Camera.main.WorldToScreenPoint(Find("ButtonVibe").transform.position);
		Do(FormattableString.Invariant($"drag 10 10 {vibe.x} {vibe.y}"));
		Assert.True(Player.SettingVibe);
		// After the key and a restart from the same prefs file, all three settings come back.
		Do("key", "wait 1");
		Start();
		Do("wait 1");
		Assert.Equal(new[] { false, false, true }, new[] { Player.SettingBGM, Player.SettingSE, Player.SettingVibe });
	}

	[Fact]
	public void Job12_LibraryOpensCharactersByStarsWithNewMarksAndDetail()
	{
		// With 45 starred stages, character 8 is new and character 9 is still locked.
		Island("StageStar", Stars(45));
		Do("tap DarkCastle", "wait 1", "tap UILibraryButton", "wait 1");
		Assert.Equal(1, Children(Find("CharacterButton_8"), "New"));
		Do("tap CharacterButton_9");
		Assert.NotNull(Find("LibraryPanel/Locked"));
		// Opening a character's detail records it in LibraryFlags and drops its New mark.
		Do("tap CharacterButton_0", "wait 2");
		Assert.Equal(Str("CHAR_NAME_0"), Text("LibraryDetailPanel/Name"));
		Assert.Equal(1, Player.LibraryFlags[0]);
		Assert.Equal(0, Children(Find("CharacterButton_0"), "New"));
		Do("tap LibraryDetailBack", "wait 1");
		Assert.Null(Find("LibraryDetailPanel"));
		float y = Find("Content").transform.localPosition.y;
		// An upward drag scrolls the list content up.
		Do("drag 400 200 400 300");
		Assert.True(Find("Content").transform.localPosition.y > y);
		Do("wait 1", "tap LibraryBack", "wait 1");
		Assert.Null(Find("LibraryPanel"));
	}

	[Fact]
	public void Job13_StatueOpensChaptersAndChoosingOneChangesTheWorld()
	{
		Island("StageStar", Stars(45));
		// 45 stars open chapter button 2 but not 3. Choosing it sets CurrentScenario to 1 and the
		// island's sea to that chapter's colour.
		Do("tap Akumazou", "wait 1");
		Assert.True(Shown("ScenarioPanel"));
		Assert.Null(Find("ButtonScenario3"));
		Assert.Equal(1, Children(Find("ButtonScenario2"), "NewIcon"));
		Do("tap ButtonScenario2");
		Assert.Equal(1, GameManager.CurrentScenario);
		Assert.Equal(1, Player.ScenarioFlags[0]);
		Assert.Equal(0, Children(Find("ButtonScenario2"), "NewIcon"));
		GUIIslandPanel island = (GUIIslandPanel)Panel("IslandPanel");
		Assert.Equal(island.IsLandColorSet[1].SeaColor, island.SeaSprite.color);
	}

	[Theory]
	[InlineData(44, 0, "ScenarioEvent", 1)]
	[InlineData(224, 4, "EndingEvent", 5)]
	public void Job13_ClearingAChaptersLastStagePlaysItsEndEvent(int cleared, int chapter, string end, int message)
	{
		// Winning castle stage 15 ends the chapter. With 44 starred stages and chapter 0 it plays
		// the scenario event; with 224 and chapter 4 it plays the ending.
		Island("StageStar", Stars(cleared), "ScenarioSelected", chapter);
		Do("tap Castle", "tap UIStageButtonCastle 15", "tap ButtonStart", "wait 1");
		DebugPanel("Win");
		Do("wait 6", "tap ButtonNext", "wait 4");
		Assert.Equal(Str("SCENARIO_END_" + message), Text(end + "/MaouText"));
		// Tapping through the end event leaves the next chapter's opening line in the speech
		// panel.
		Do("tap Base", "wait 6");
		Assert.Null(Find(end));
		Assert.Equal(Str("SCENARIO_OPEN_" + message), Text("SpeechPanel/Message"));
	}

	[Fact]
	public void Job14_HonorPanelNamesTheTitleAndBadgeByStarRate()
	{
		// 67 starred stages pick honor title 8 and badge Honor_02.
		Island("StageStar", Stars(67));
		Assert.Equal(Str("HONOR_8"), Text("HonorPanel/Title"));
		Assert.Equal("Honor_02", Panel("HonorPanel").GetComponent<exSpriteAnimation>().CurrentClip);
	}

	[Fact]
	public void Job15_BaseMenuOpensFromTheCastleWithStatusAndHelp()
	{
		// From the castle, the base panel replaces the honor panel. Status opened from here has no
		// start button.
		Island();
		Do("tap DarkCastle", "wait 1");
		Assert.True(Shown("BasePanel"));
		Assert.False(Shown("HonorPanel"));
		Do("tap StatusButton", "wait 1");
		Assert.True(Shown("UserStatusPanel"));
		Assert.Null(Find("ButtonStart"));
		Do("tap UserStatusBack", "wait 1", "tap UIHelpButton", "wait 1");
		Assert.Equal(Str("HELP_001"), Text("Content/Page1"));
		Do("tap LibraryBack", "wait 1", "tap Back", "wait 1");
		Assert.Null(Find("HelpPanel"));
		Assert.False(Shown("BasePanel"));
		Assert.True(Shown("HonorPanel"));
	}

	[Fact]
	public void Job16_DailyPresentGivesAnItemOnceADay()
	{
		Island();
		// The present opens the shop's present detail and gives one item. A restart on the same
		// day shows no present.
		Do("tap Present", "wait 1");
		Assert.True(Shown("ShopPanel"));
		Assert.NotNull(Find("PresentDetail"));
		Assert.Equal(1, Player.ItemCount.Sum());
		Island();
		Assert.Null(Find("Present"));
	}

	[Fact]
	public void Job17_ProgressIsSavedAndLoadedAcrossARestart()
	{
		Island("Waru", 100);
		// Buying Item_001 spends 90 of 100 Waru. After a restart, Waru 10 and the item are loaded
		// back.
		Do("tap DarkCastle", "wait 1", "tap UIShopButton", "wait 1", "tap Item_001", "tap ItemYes", "tap ShopBack", "wait 1");
		Island();
		Assert.True(Shown("IslandPanel"));
		Assert.Equal(10, Player.Waru);
		Assert.Equal(1, Player.ItemCount[1]);
	}

	[Fact]
	public void Job18_MusicFollowsTheScreenAndWorldEffectsAndVibrationPlay()
	{
		// Music follows the screen: STATUS on the island, a CLICK one-shot on taps, BGM02 in the
		// cave. With vibration saved on, eight turns make the device vibrate.
		Island("StageStar", Stars(15), "SettingVibe", 1);
		Assert.Equal("STATUS", Scene.Music.clip.name);
		Do("tap Cave");
		Assert.Contains(Find("SoundController").GetComponent<AudioSource>().PlayedOneShots, c => c.name == "CLICK");
		Do("tap UIStageButtonCave", "tap ButtonStart", "wait 1");
		Assert.Equal("BGM02", Scene.Music.clip.name);
		for (int i = 0; i < 8; i++) Turn();
		Assert.True(Handheld.VibrateCount > 0);
	}

	[Fact]
	public void Job19_DebugPanelAddsWaruAndExpSetsStagesAndLoses()
	{
		Island();
		DebugPanel();
		// Held down, the back key shuts the panel once.
		Input.SetKey(KeyCode.Escape, true);
		Do("wait 1");
		Input.SetKey(KeyCode.Escape, false);
		Assert.Equal(GUIPanel.GUIPanelState.STAY_HIDE, Find("GUIDebugPanel").GetComponent<GUIDebugPanel>().mPanelState);
		// 100 exp from 0 is level 2, below the 130 needed for level 3. SetStage44 unlocks the
		// island's second lock.
		DebugPanel("AddWaru1000", "AddExp100", "SetStage44");
		Do("wait 1");
		Assert.Equal("Waru:1000", Text("GUIDebugPanel/Waru"));
		Assert.Equal("LV:2", Text("GUIDebugPanel/Level"));
		Assert.False(((GUIIslandPanel)Panel("IslandPanel")).Locks[1].active);
		Do("tap DebugBack", "wait 1", "tap Forests", "tap UIStageButtonForest 3", "tap ButtonStart", "wait 1");
		// Losing shows RETRY and one of the eight advice lines. Retry returns to the status panel
		// with its start button.
		DebugPanel("Lose");
		Do("wait 7");
		Assert.True(Shown("ResultPanel"));
		Assert.Equal("RETRY", Text("ResultPanel/Next"));
		Assert.Contains(Text("ResultPanel/Message"), Enumerable.Range(1, 8).Select(i => Str("ADVICE_00" + i)));
		Do("tap ButtonNext", "wait 1");
		Assert.True(Shown("UserStatusPanel"));
		Assert.NotNull(Find("ButtonStart"));
	}

	[Fact]
	public void Job20_PauseMutesUntilThePhoneResumesTracksPagesAndAsksForAReviewAfterStage7()
	{
		// Stage 7 needs six starred stages. Pause tracks the stage page and mutes the music,
		// resume unmutes it, and winning stage 7 asks for a review.
		Battle(7, "StageStar", Stars(6));
		Do("pause", "wait 0.5");
		Assert.Contains("trackPageView /stage/7", Android.Device.Calls);
		Assert.Contains("(muted)", Program.Show());
		Do("resume", "wait 0.2");
		Assert.DoesNotContain("(muted)", Program.Show());
		DebugPanel("Win");
		Do("wait 6");
		Assert.Contains("goReview", Android.Device.Calls);
	}
}
