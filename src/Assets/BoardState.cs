using UnityEngine;
using System.Collections.Generic;

public class BoardState {

	// -1 indicates that nothing has been placed, other values correspond
	//  to the appropriate player
	public int[,] owner;

	static readonly Vector2i[] DIRS = new Vector2i[] {
		new Vector2i (-1, 0),
		new Vector2i (-1, -1),
		new Vector2i (0, -1),
		new Vector2i (1, -1),
		new Vector2i (1, 0),
		new Vector2i (1, 1),
		new Vector2i (0, 1),
		new Vector2i (-1, 1)
	};

	public BoardState(int w, int h) {
		owner = new int[w, h];
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				owner [x, y] = -1;
			}
		}
	}

	public BoardState(BoardState other) {
		// Copy the cells so flips and search never change the caller's board.
		owner = (int[,])other.owner.Clone ();
	}

	public int width {
		get {
			return owner.GetLength (0);
		}
	}

	public int height {
		get {
			return owner.GetLength (1);
		}
	}

	public bool placed(int x, int y) {
		return owner [x, y] != -1;
	}

	public bool InBounds (int x, int y) {
		return !(x < 0 || y < 0 || x >= owner.GetLength(0) || y >= owner.GetLength(1));
	}

	/** <summary>
	 * Modify this board, assuming a new piece has been placed at *start*,
	 * applying flips as necessary, and returning the places that were
	 * flipped in the *flips* queue passed on.
	 * Note that this only checks for flips that may have been caused
	 * by the piece placed at *start*, and will not scan the whole board.
	 * </summary>
	 */
	public static BoardState CheckForFlips(BoardState state, Vector2i start, ref Queue<Vector2i> flips) {
		BoardState newState = new BoardState (state);
		// The start cell must already hold a disc; its owner decides which runs get flipped.
		int you = newState.owner [start.x, start.y];
		Queue<Vector2i> potentialFlips = new Queue<Vector2i> (8);
		foreach (Vector2i dir in DIRS) {
			Vector2i scan = start + dir;
			potentialFlips.Clear ();
			// Only a run of opponent discs closed by one of your own discs flips. A run that hits
			// an empty cell or the edge flips nothing.
			while (newState.InBounds(scan.x, scan.y) && newState.placed(scan.x, scan.y)) {
				if (newState.owner [scan.x, scan.y] == you) {
					foreach (Vector2i flip in potentialFlips) {
						newState.owner [flip.x, flip.y] = you;
						// Flipped cells are appended to the caller's queue, so each can be
						// rechecked as a new origin.
						flips.Enqueue (flip);
					}
					break;
				} else {
					potentialFlips.Enqueue (scan);
					scan += dir;
				}
			}
		}
		return newState;
	}

	public static BoardState ApplyMove(BoardState state, PlayerMove move) {
		// "Pass" moves don't change the board state
		BoardState newState = new BoardState (state);
		if (move.color == -1) {
			return newState;
		}
		newState.owner [move.point.x, move.point.y] = move.color;
		Queue<Vector2i> flips = new Queue<Vector2i> (8);
		flips.Enqueue (move.point);
		// Each flipped disc is rechecked as if it had just been placed, so flips cascade. This
		// ends because every flip strictly grows the mover's disc count.
		while (flips.Count > 0) {
			newState = BoardState.CheckForFlips (newState, flips.Dequeue (), ref flips);
		}
		return newState;
	}

	public static bool IsValidMove(BoardState state, PlayerMove move) {
		Vector2i pt = move.point;
		if (!state.InBounds (pt.x, pt.y)) {
			return false;
		}
		if (state.placed (pt.x, pt.y)) {
			return false;
		}
		foreach (Vector2i dir in DIRS) {
			Vector2i scan = move.point + dir;
			// The first neighbour in a direction must be an opponent disc.
			if (!state.InBounds (scan.x, scan.y) || !state.placed (scan.x, scan.y) || state.owner [scan.x, scan.y] == move.color) {
				continue;
			}
			scan += dir;
			while (state.InBounds (scan.x, scan.y) && state.placed (scan.x, scan.y)) {
				if (state.owner [scan.x, scan.y] == move.color) {
					return true;
				}
				scan += dir;
			}
		}
		return false;
	}

	public static List<PlayerMove> GetValidMoves(BoardState state, int color) {
		List<PlayerMove> answer = new List <PlayerMove> (8);
		// The row-by-row order here fixes the order in which the AI tries moves.
		for (int y = 0; y < state.height; y++) {
			for (int x = 0; x < state.width; x++) {
				PlayerMove move = new PlayerMove{point = new Vector2i(x, y), color = color};
				if (BoardState.IsValidMove (state, move)) {
					answer.Add (move);
				}
			}
		}
		return answer;
	}

}
