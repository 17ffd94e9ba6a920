/*
 * Checks BoardState's rules directly: outflanking, flipping and listing moves, plus Board's
 * square-to-world round trip. Positions are built from text rows with Parse, which GameTests
 * reuses. The assembly attribute turns off parallel test runs. That matters because the tests
 * share static state: the scene list, Program's game, the engine clock and console output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class RulesTests {

	// rows from y = 0: '.' empty, 'X' colour 0, 'O' colour 1; swap trades the colours
	public static BoardState Parse (bool swap, params string[] rows) {
		var state = new BoardState (rows [0].Length, rows.Length);
		for (int y = 0; y < rows.Length; y++) {
			for (int x = 0; x < rows [y].Length; x++) {
				int owner = "XO".IndexOf (rows [y] [x]);
				// '.' gives IndexOf -1, meaning empty, which swap leaves alone. swap maps owner 0
				// to 1 and 1 to 0.
				state.owner [x, y] = owner < 0 || !swap ? owner : 1 - owner;
			}
		}
		return state;
	}

	/// <summary>
	/// Inverts Parse, printing rows from y = 0 separated by spaces. owner + 1 indexes ".XO", so
	/// owner -1 prints '.'.
	/// </summary>
	static string Show (BoardState state) {
		return string.Join (" ", Enumerable.Range (0, state.height).Select (y =>
			new string (Enumerable.Range (0, state.width).Select (x => ".XO" [state.owner [x, y] + 1]).ToArray ())));
	}

	static PlayerMove Move (int x, int y, int color) {
		return new PlayerMove { point = new Vector2i (x, y), color = color };
	}

	static readonly BoardState opening = Parse (false, "........", "........", "........", "...OX...", "...XO...", "........", "........", "........");

	[Fact]
	public void AMoveMustOutflank () {
		// (3, 3) is taken and (-1, 3) is off the board. (2, 2) runs diagonally into O, O and then
		// an empty square, so nothing is outflanked. (3, 2) runs down through O at (3, 3) to X at
		// (3, 4).
		Assert.False (BoardState.IsValidMove (opening, Move (3, 3, 0)));
		Assert.False (BoardState.IsValidMove (opening, Move (-1, 3, 0)));
		Assert.False (BoardState.IsValidMove (opening, Move (2, 2, 0)));
		Assert.True (BoardState.IsValidMove (opening, Move (3, 2, 0)));
	}

	[Fact]
	public void ApplyMoveFlipsInEveryDirectionAndInAChain () {
		var ring = Parse (false, "XXXXX", "XOOOX", "XO.OX", "XOOOX", "XXXXX");
		// Playing the empty centre outflanks all eight directions, so every O turns to X.
		Assert.Equal ("XXXXX XXXXX XXXXX XXXXX XXXXX", Show (BoardState.ApplyMove (ring, Move (2, 2, 0))));
		// the flipped disc at (1, 0) flips (1, 1) in turn
		var chain = Parse (false, "XO..", ".O..", ".X..", "....");
		Assert.Equal ("XXX. .X.. .X.. ....", Show (BoardState.ApplyMove (chain, Move (2, 0, 0))));
		// A move with colour -1 is a pass and leaves every owner unchanged.
		Assert.Equal (Show (chain), Show (BoardState.ApplyMove (chain, new PlayerMove { color = -1 })));
	}

	[Fact]
	public void GetValidMovesForTheOpening () {
		var moves = BoardState.GetValidMoves (opening, 0);
		// The expected order runs by y and then by x, from (3, 2) down to (4, 5).
		Assert.Equal (new[] { new Vector2i (3, 2), new Vector2i (2, 3), new Vector2i (5, 4), new Vector2i (4, 5) }, moves.Select (m => m.point));
		Assert.All (moves, m => Assert.Equal (0, m.color));
	}

	[Fact]
	public void Board2WorldAndWorld2BoardLandOnTheSameSquare () {
		var board = new Board (8, 8, Program.Build ("mouse", "mouse", 8).boardObject);
		for (int y = 0; y < 8; y++) {
			for (int x = 0; x < 8; x++) {
				// Every square maps to a world point and back to the same square.
				Assert.Equal (new Vector2i (x, y), board.World2Board (board.Board2World (x, y)));
			}
		}
	}
}
