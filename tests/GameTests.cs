/*
 * Drives the example scene from Program.Build on a 4 x 4 board, on a game clock that advances 0.02
 * s for each Engine.Step. Tests act through Program.Run commands and then check three things: the
 * text screen from Program.Look, the console output captured in a StringWriter, and Game's private
 * board read by reflection. Some tests overwrite the board's owners directly to reach positions
 * quickly. The RulesTests helpers Parse and the 'X'/'O' text rows are shared with these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// through the example's scene on a made-up clock, on a 4 x 4 board
public class GameTests {
	readonly StringWriter output = new StringWriter ();
	Game game;

	public GameTests () {
		// Console.SetOut is process-wide, so each test's own writer collects only the messages
		// printed while it runs.
		Console.SetOut (output);
	}

	void Start (string player0, string player1) {
		game = Program.Build (player0, player1, 4);
		// The depth command works only while the menu is up, so it goes before play. The five 0.02
		// s frames that follow give every script its Start call first.
		Program.Run ("depth 1");
		Frames (0.1f);
		Program.Run ("play");
		Frames (1.2f);
	}

	static void Frames (float seconds) {
		// Each step matches Engine's 0.02 s fixed step, so FixedUpdate runs about once a frame.
		// For example, Frames (0.02f) runs exactly one step.
		for (float t = 0f; t < seconds; t += 0.02f) {
			Engine.Step (0.02f);
			System.Threading.Thread.Sleep (1);
		}
	}

	static void Click (int x, int y) {
		Program.Run ("click " + x + " " + y);
		Frames (0.02f);
	}

	BoardState State () {
		// The returned state is live, so tests assign its owner array to set up positions.
		return ((Board)typeof (Game).GetField ("board", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (game)).state;
	}

	// the board's rows as the screen shows them, top first
	static string[] Squares () {
		// Look's first four lines are board rows y = 3 down to 0. Substring keeps the four board
		// columns and drops the two turn-indicator columns and any '\r' that AppendLine adds.
		return Program.Look ().Split ('\n').Take (4).Select (row => row.Substring (0, 4)).ToArray ();
	}

	[Fact]
	public void StartGameLaysFourDiscsHidesTheMenuAndAsksPlayer0 () {
		Start ("mouse", "mouse");
		var rows = Squares ();
		Assert.Equal ("....", rows [0]);
		// rows [1] is y = 2 and rows [2] is y = 1, and the diagonal centre makes one the other
		// reversed.
		Assert.Contains (rows [1], new[] { ".XO.", ".OX." });
		Assert.Equal (new string (rows [1].Reverse ().ToArray ()), rows [2]);
		Assert.Equal ("....", rows [3]);
		Assert.DoesNotContain ("menu", Program.Look ());
		Assert.Contains ("Mouse player turn for color 0", output.ToString ());
	}

	[Fact]
	public void AClickOnALegalSquareMovesAndOnAnIllegalOneDoesNothing () {
		Start ("mouse", "mouse");
		string before = Program.Look ();
		Click (0, 0);
		Frames (0.5f);
		Assert.Equal (before, Program.Look ());
		var move = BoardState.GetValidMoves (State (), 0) [0];
		Click (move.point.x, move.point.y);
		Frames (1f);
		// The board starts with two X and two O, and one placed disc plus one flip leaves 4 X and
		// 1 O.
		Assert.Equal (4, string.Concat (Squares ()).Count (c => c == 'X'));
		Assert.Equal (1, string.Concat (Squares ()).Count (c => c == 'O'));
		// Look () [5] is screen cell (5, 3), over the turn piece at x = 5.5, z = 3.5. 'O' there
		// means colour 1 moves next.
		Assert.Equal ('O', Program.Look () [5]);
	}

	[Fact]
	public void APlayerWithNoLegalMovePassesOnAClick () {
		Start ("mouse", "mouse");
		var state = RulesTests.Parse (false, "OX..", "....", "....", "....");
		// Colour 0's only disc is at (1, 0), with colour 1's at (0, 0) and the edge behind it, so
		// colour 0 cannot outflank and the click passes.
		State ().owner = state.owner;
		Click (3, 3);
		Assert.Equal ('O', Program.Look () [5]);
	}

	[Fact]
	public void AtGameOverTheWinnerShowsTheTableFlipsAndTheMenuComesBack () {
		Start ("mouse", "mouse");
		State ().owner = RulesTests.Parse (false, "X...", "....", "....", "....").owner;
		Click (0, 0);
		Assert.Contains ("Player 0 wins", Program.Look ());
		var table = game.boardObject.transform;
		Frames (1.2f);
		// Counting from the click, the table still rests at -0.5 after 1.2 s and is moving by 1.3
		// s. The menu is still hidden at 4.9 s and back by 5.1 s.
		Assert.Equal (-0.5f, table.position.y);
		Frames (0.1f);
		Assert.True (table.position.y > -0.5f);
		Frames (3.6f);
		Assert.DoesNotContain ("menu", Program.Look ());
		Frames (0.2f);
		Assert.Contains ("menu", Program.Look ());
	}

	[Fact]
	public void EscapeBringsTheMenuBack () {
		Start ("mouse", "mouse");
		Program.Run ("play");
		Assert.Contains ("there is no menu", output.ToString ());
		Program.Run ("esc");
		// Input.Press takes effect only at the next Engine.Step, so one frame runs before looking.
		Frames (0.02f);
		Assert.Contains ("menu", Program.Look ());
	}

	[Fact]
	public void AtDepthOneTheAIPlaysForTheMostDiscsOrPasses () {
		game = Program.Build ("ai", "ai", 4);
		Program.Run ("depth 1");
		var ai = game._Players [1].GetComponent<AIPlayer> ();
		var board = new Board (4, 4, game.boardObject);
		foreach (int color in new[] { 0, 1 }) {
			// (2, 0) comes first and flips one; (3, 2) flips two
			board.state = RulesTests.Parse (color == 1, "XO..", "....", "XOO.", "....");
			Assert.Equal (new Vector2i (3, 2), Request (ai, board, color).point);
			board.state = RulesTests.Parse (color == 1, "OX..", "....", "....", "....");
			Assert.Equal (-1, Request (ai, board, color).color);
		}
	}

	static PlayerMove Request (AIPlayer ai, Board board, int color) {
		PlayerMove? chosen = null;
		ai.RequestMove (board, color, move => chosen = move);
		// This polls the callback for up to 500 frames, or 10 s of game clock. If no move came,
		// chosen.Value throws.
		for (int i = 0; i < 500 && chosen == null; i++) {
			Frames (0.02f);
		}
		return chosen.Value;
	}

	[Fact]
	public void AfterPlayThePlayersMoveInTurn () {
		Start ("ai", "ai");
		Frames (2f);
		// Only the colour digit of each choice is kept, and the first three must alternate 0, 1,
		// 0.
		var colors = Regex.Matches (output.ToString (), @"AI likes .* as (\d)").Cast<Match> ().Select (m => m.Groups [1].Value);
		Assert.Equal (new[] { "0", "1", "0" }, colors.Take (3));
	}
}
