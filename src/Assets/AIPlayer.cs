/*
 * Picks a move for the computer player with a depth-limited negamax search that runs on a
 * background thread. The search works on a copy of the board state, so the live board is not
 * touched. FixedUpdate runs on the main thread and checks whether the thread has finished. When it
 * has, it passes threadBestMove to the callback saved by RequestMove. The thread and the main
 * thread share threadBestMove and thread, so a new request aborts any search still running.
 */
using UnityEngine;
using System.Threading;

public class AIPlayer : MonoBehaviour, IPlayer {
    private const int INFINITY = 999;

    // How many moves it looks ahead
    public int MaxDepth = 6;

    public AIPlayer() {
    }

    public void RequestMove(Board board, int player, System.Action<PlayerMove> submit) {
        print("Requesting AI move for color " + player);
        if (thread != null) {
            thread.Abort ();
        }
        // The search writes its choice straight into threadBestMove through the ref parameter, and
        // FixedUpdate reads it only after the thread has stopped.
        thread = new Thread (() => Negamax (new BoardState (board.state), MaxDepth, -INFINITY, INFINITY, player, ref threadBestMove));
        threadSubmit = submit;
        thread.Start ();
    }

    public void SetMaxDepth(float d) {
        // The cast truncates toward zero, so a value of 4.7 gives a depth of 4.
        MaxDepth = (int)d;
    }

    private PlayerMove threadBestMove;
    private Thread thread;
    private System.Action<PlayerMove> threadSubmit;

    private void FixedUpdate () {
        // Because the callback is called here and not on the worker thread, the callback and any
        // Unity calls it makes run on the main thread.
        if (thread != null && !thread.IsAlive) {
            thread.Join ();
            thread = null;
            print ("AI likes " + threadBestMove.point.x +", " + threadBestMove.point.y + " as " + threadBestMove.color);
            threadSubmit (threadBestMove);
        }
    }

    /// <summary>
    /// The score is simply how many cells the given color owns.
    /// </summary>
    private static int Evaluate(BoardState state, int color) {
        int count = 0;
        for (int y = 0; y < state.height; y++) {
            for (int x = 0; x < state.width; x++) {
                if (state.owner [x, y] != color) {
                    continue;
                }
                count += 1;
            }
        }
        return count;
    }

    // Negamax to find the best move

    private static int Negamax(BoardState state, int depth, int alpha, int beta, int color, ref PlayerMove bestMove) {
        // Scores are always from the point of view of color. Each child's score is negated, and
        // its alpha-beta window is swapped and negated. Only the top-level bestMove matters,
        // because each child writes into its own nextMove, which is then thrown away.
        int otherColor = color == 0 ? 1 : 0;

        var moves = BoardState.GetValidMoves (state, color);
        var otherMoves = BoardState.GetValidMoves (state, otherColor);
        // Exit condition
        if (depth == 0 || (moves.Count == 0 && otherMoves.Count == 0)) {
            return Evaluate(state, color);
        }
        // Treat forced "passing" as a move
        if (moves.Count == 0) {
            // When only the opponent can move, a pass keeps the search going. ApplyMove leaves the
            // board unchanged for color -1.
            moves.Add (new PlayerMove () { color = -1 });
        }
        int value = -INFINITY;
        foreach (var move in moves) {
            BoardState newState = BoardState.ApplyMove (state, move);
            PlayerMove nextMove = new PlayerMove ();
            int negamax = -Negamax (newState, depth - 1, -beta, -alpha, otherColor, ref nextMove);
            if (negamax > value) {
                value = negamax;
                bestMove = move;
            }
            alpha = System.Math.Max (alpha, negamax);
            // The opponent will avoid this line, so the remaining siblings cannot change the
            // result.
            if (alpha >= beta) {
                break;
            }
        }
        return value;
    }

}
