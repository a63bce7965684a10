/*
 * Checks the board's rules on stage 1. Each test lays a board with Lay, acts through Do, then
 * reads tile states, groups and the turn counter. Cells are numbered row by row, seven to a row,
 * so cell = row * 7 + column.
 */
using System.Linq;
using Xunit;
using State = PuzzleItem.PuzzleItemState;

/// <summary>The board's rules: matches, swaps, refill, chains and combos (stage 1, laid out boards).</summary>
public class BoardRuleTests : Play
{
	static PuzzleItem[] Cells { get { return Board.PlaceObjects; } }

	[Fact]
	public void RowsColumnsOfThreeAndSquaresMatch_APairDoesNot()
	{
		Battle(1);
		// Cells 0-2 make a row of three, cells 6, 13 and 20 a column of three, and cells 24, 25,
		// 31 and 32 a two by two square. The 0s at 14 and 15 are only a pair, since no third 0
		// touches them.
		Lay("000...1",
			"......1",
			"00....1",
			"...22..",
			"...22..");
		Assert.All(new[] { 0, 1, 2, 6, 13, 20, 24, 25, 31, 32 }, i => Assert.Equal(State.ACTIVE, Cells[i].State));
		Assert.Equal(3, Board.FindItemByGroupCode(Cells[0].GroupCode).Count);
		Assert.Equal(3, Board.FindItemByGroupCode(Cells[6].GroupCode).Count);
		Assert.Equal(4, Board.FindItemByGroupCode(Cells[24].GroupCode).Count);
		// Within the square, only its first cell, 24, is the group's master.
		Assert.True(Cells[24].IsMaster);
		Assert.False(Cells[25].IsMaster || Cells[31].IsMaster || Cells[32].IsMaster);
		Assert.Equal(State.STAY, Cells[14].State);
		Assert.Equal(State.STAY, Cells[15].State);
	}

	[Fact]
	public void ASwapNeedsTwoIdleTilesOfTwoKindsAndTakesATurn()
	{
		Battle(1);
		// Swapping 0 right meets two 0s and is refused. Swapping 2 down puts the 0 from cell 9 at
		// cell 2, making 0,0,0 in cells 0-2. Swapping 3 left then meets an active tile and is
		// refused.
		Lay("0010...",
			"..0....",
			".......",
			".......",
			".......");
		PuzzleItem first = Cells[0], third = Cells[2], fourth = Cells[3];
		Do("swap 0 right");
		Assert.Same(first, Cells[0]);
		// The turn counter starts at 1 and rises only on an accepted swap.
		Assert.Equal(1, StageController.sInstance.GetStageIndex());
		Do("swap 2 down");
		Assert.Same(third, Cells[9]);
		Assert.Equal(2, StageController.sInstance.GetStageIndex());
		Assert.All(Cells.Take(3), t => Assert.Equal(State.ACTIVE, t.State));
		Do("swap 3 left");
		Assert.Same(fourth, Cells[3]);
		Assert.Equal(2, StageController.sInstance.GetStageIndex());
	}

	[Fact]
	public void FiredTilesLeaveTheirColumnToTheTilesBelowAndNewOnesFillTheBottom()
	{
		Battle(1);
		Lay("0......",
			"0......",
			"0......",
			"1......",
			"2......");
		PuzzleItem[] column = { Cells[0], Cells[7], Cells[14], Cells[21], Cells[28] };
		// Firing cells 0, 7 and 14 moves the 1 and the 2 from cells 21 and 28 into cells 0 and 7.
		Do("tile 0", "wait 1");
		Assert.Same(column[3], Cells[0]);
		Assert.Same(column[4], Cells[7]);
		// New tiles are of the stage's kinds only (stage 1: PuzzleCount 4).
		Assert.All(new[] { 14, 21, 28 }, i => Assert.True(!column.Contains(Cells[i]) && (int)Cells[i].PuzzleType < 4));
	}

	[Fact]
	public void AMatchMadeByTheRefillFiresOnItsOwnAsAChainAndCountsACombo()
	{
		Battle(1);
		// When cells 0-2 fire, cells 7, 8 and 9 (kinds 2, 1, 1) move into cells 0, 1 and 2. The 1s
		// now at cells 1 and 2 join the 1 at cell 3, a new row of three that fires without a tap.
		Lay("0001...",
			"211....",
			".......",
			".......",
			".......");
		PuzzleItem[] chained = { Cells[3], Cells[8], Cells[9] };
		Do("tile 0", "wait 2");
		// A destroyed tile compares equal to null in Unity, so a chained tile passes whether it is
		// still emitting or already gone.
		Assert.All(chained, t => Assert.True(t == null || t.State == State.EMIT));
		Assert.True(Player.StageComboCount >= 1);
		// The combo label shows one more than StageComboCount.
		Assert.Equal((Player.StageComboCount + 1).ToString(), GUIFace.sInstance.labelCombo.text);
	}
}
