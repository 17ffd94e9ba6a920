/*
 * Players answer a move request later by calling the submit callback.
 */
using UnityEngine;

public struct PlayerMove {
	public Vector2i point;
	public int color;
}

public interface IPlayer {
	void RequestMove (Board board, int player, System.Action<PlayerMove> submit);
}
