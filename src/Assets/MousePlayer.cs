/*
 * Lets a human move by clicking. RequestMove stores the board, color and callback. Update then
 * waits for a left click, turns it into a board cell and submits that cell once it is valid.
 */
using UnityEngine;

public class MousePlayer : MonoBehaviour, IPlayer {
	
	Board board;
	int color;
	System.Action<PlayerMove> submit;

	public MousePlayer() {}

	public void RequestMove(Board board, int player, System.Action<PlayerMove> submit) {
		print ("Mouse player turn for color " + player);
		this.board = board;
		this.color = player;
		this.submit = submit;
	}

	void Start() {
		
	}

	void Update() {
		if (board != null && submit != null && Input.GetMouseButtonDown(0)) {
			var movesAvailable = BoardState.GetValidMoves (board.state, color);
			if (movesAvailable.Count == 0) {
				// Clearing board before each submit lets only one move go through per request.
				board = null;
				// With no legal move, any click sends a pass as color -1.
				submit(new PlayerMove() { color = -1 });
				return;
			}
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if ( Physics.Raycast(ray, out hit, 1000f ))
			{
				PlayerMove move = new PlayerMove{ point = board.World2Board(hit.point), color = color };
				// Invalid clicks are ignored and the player keeps waiting for another click.
				if (!BoardState.IsValidMove(board.state, move)) {
					// Bad move
					return;
				}
				board = null;
				submit (move);
			}
		}
	}

}
