/*
 * Runs the game loop for a two-player flipping-disc game on a Board. StartGame resets the board,
 * sets turn 0 and asks the current IPlayer for a move. DoMove receives the answer, and PlacePiece
 * updates board.state and starts AnimateFlips. When the animation ends, AnimateFlips advances the
 * turn and asks for the next move. The loop continues until neither color can move. GameOver then
 * scores the board, shows the winner, tips the board model over and later returns the camera to
 * the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour {

	public GameObject boardObject;
	public GameObject boardModel;
	public GameObject piecePrefab;

	public GameObject turnIndicatorPiece;

	public GameObject[] winnerText;

	public Vector2i dimensions = new Vector2i(8, 8);
	public GameObject[] _Players = new GameObject[2];

	private IPlayer[] players;
	
	private int _currentTurn;

	private Quaternion[] ownPieceRotation = new Quaternion[] {
		Quaternion.identity,
		Quaternion.AngleAxis(180, Vector3.right)
	};
	/// <summary>
	/// Setting the turn also rotates the indicator piece so it shows the color whose turn it is.
	/// </summary>
	private int currentTurn {
		get {
			return _currentTurn;
		}
		set {
			_currentTurn = value;
			if (turnIndicatorPiece) {
				turnIndicatorPiece.transform.rotation = ownPieceRotation [_currentTurn];
			}
		}
	}

	Board board;

	void Start () {
		board = new Board (dimensions.x, dimensions.y, boardObject);
		players = new IPlayer[] {
			_Players [0].GetComponent<IPlayer> (),
			_Players [1].GetComponent<IPlayer> ()
		};

		initialBoardModelTransform = new TransformStruct () {
			position = boardModel.transform.localPosition,
			rotation = boardModel.transform.localRotation,
			scale = boardModel.transform.localScale
		};

	}

	/// <summary>
	/// A pass moves the turn on at once. A wrong-color or invalid move returns without asking
	/// anyone, so the loop only continues through PlacePiece's animation.
	/// </summary>
	void DoMove(PlayerMove move) {
		// Pass
		if (move.color == -1) {
			currentTurn = (currentTurn + 1) % players.Length;
			RequestNextMove ();
			return;
		}
		if (move.color != currentTurn || !BoardState.IsValidMove (board.state, move)) {
			return;
		}
		PlacePiece (move.point, move.color);
	}

	void RequestNextMove() {
		// The game ends only when neither color has a legal move. If only the current player is
		// stuck, it is still asked and is expected to pass.
		if (BoardState.GetValidMoves (board.state, 0).Count == 0
		    && BoardState.GetValidMoves (board.state, 1).Count == 0) {
			GameOver ();
			return;
		}
		players [currentTurn].RequestMove (board, currentTurn, DoMove);
	}

	void PlacePiece(Vector2i p, int color) {
		// Game logic
		board.state.owner [p.x, p.y] = color;
		// Model update
		board.pieces [p.x, p.y] = Instantiate (piecePrefab,
		                                       board.Board2World (p.x, p.y) + new Vector3 (0f, 0.5f, 0f),
		                                       ownPieceRotation [color]) as GameObject;

		// Each queue in flipCombo holds one wave of flips. Every flipped cell is queued again as a
		// new start, so flips can chain. The waves drive the order of the animation.
		List<Queue<Vector2i>> flipCombo = new List<Queue<Vector2i>> ();

		BoardState newState = new BoardState (board.state);
		newState.owner [p.x, p.y] = color;
		Queue<Vector2i> flips = new Queue<Vector2i> (16);
		flips.Enqueue (p);

		// Flip the pieces, generate a "flip combo" describing which
		// pieces to flip as this new piece is placed and an animation
		// plays

		while (flips.Count > 0) {
			Queue<Vector2i> newFlips = new Queue<Vector2i> (8);
			Vector2i start = flips.Dequeue ();
			newState = BoardState.CheckForFlips (newState, start, ref newFlips);
			board.state = newState;
			flipCombo.Add (newFlips);
			foreach (Vector2i f in newFlips) {
				flips.Enqueue (f);
			}
		}

		StartCoroutine (AnimateFlips (flipCombo));
	}

	/// <summary>
	/// The color is read from board.state as the animation plays, so each piece turns to its final
	/// color. At about 4 units of t per second, each flip takes roughly 0.25 s and lifts the piece
	/// in an arc that peaks 1 unit high at t = 0.5.
	/// </summary>
	IEnumerator AnimateFlips(List<Queue<Vector2i>> combo) {
		foreach (Queue<Vector2i> flips in combo) {
			foreach (Vector2i flip in flips) {
				int newColor = board.state.owner [flip.x, flip.y];
				GameObject piece = board.pieces [flip.x, flip.y];
				Vector3 startPos = piece.transform.position;
				Quaternion startRot = piece.transform.rotation;
				float t = 0f;
				do {
					// smooth between start and end position in 0.25 seconds
					t += Time.deltaTime * 4f;
					// flip the piece's Y and its side
					Vector3 newPos = startPos + new Vector3 (0f, Mathf.Sin (t * Mathf.PI), 0f);
					Quaternion newRot = Quaternion.Slerp (startRot, ownPieceRotation [newColor], t);
					piece.transform.position = newPos;
					piece.transform.rotation = newRot;
					yield return new WaitForEndOfFrame ();
				} while (t < 1f);
			}
		}
		yield return new WaitForSeconds (0.25f); // just to pace it a little
		currentTurn = (currentTurn + 1) % players.Length;
		RequestNextMove ();
	}

	void CleanUpPieces() {
		for (int y = 0; y < dimensions.y; y++) {
			for (int x = 0; x < dimensions.x; x++) {
				if (board.pieces [x, y] != null) {
					Destroy (board.pieces [x, y]);
				}
				board.pieces [x, y] = null;
				board.state.owner [x, y] = -1;
			}
		}
	}

	struct TransformStruct {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
	}

	TransformStruct initialBoardModelTransform;

	void InitializeBoard() {
		print ("Initializing board");
		CleanUpPieces ();
		boardModel.GetComponent<Rigidbody> ().isKinematic = true;
		boardModel.transform.localPosition = initialBoardModelTransform.position;
		boardModel.transform.localRotation = initialBoardModelTransform.rotation;
		boardModel.transform.localScale = initialBoardModelTransform.scale;

		// On an 8 by 8 board, lower is (3,3) and upper is (5,5), so the four centre cells are
		// filled. With an offset of 0, cell (3,3) gets color 0 and cell (4,3) gets color 1.
		Vector2i lower = new Vector2i (dimensions.x / 2 - 1, dimensions.y / 2 - 1);
		Vector2i upper = new Vector2i (lower.x + 2, lower.y + 2);
		int colorOffset = Random.Range (0, 2);
		for (int y = lower.y; y < upper.y; y++) {
			for (int x = lower.x; x < upper.x; x++) {
				int color = (x + y + colorOffset) % 2; // diamond pattern :^)
				PlacePiece (new Vector2i (x, y), color);
			}
		}
		// PlacePiece starts an animation coroutine for every piece, and each one would move the
		// turn on when it finished.
		StopAllCoroutines (); // the starting discs pass no turn
	}

	public void StartGame() {
		foreach (var t in winnerText) {
			t.SetActive (false);
		}
		Camera.main.GetComponent<CameraController> ().StartTransition (CameraController.CameraTarget.GAME, 1f);
		InitializeBoard ();
		currentTurn = 0;
		RequestNextMove ();
	}

	void GameOver() {
		print ("Game over");
		int[] scores = new int[players.Length];
		for (int y = 0; y < board.dimensions.y; y++) {
			for (int x = 0; x < board.dimensions.x; x++) {
				if (board.state.placed (x, y)) {
					// An owner value is used directly as an index, so every placed value must be 0
					// or 1.
					scores [board.state.owner [x, y]]++;
				}
			}
		}
		int winner;
		if (scores [0] > scores [1]) {
			winner = 0;
		} else if (scores [0] < scores [1]) {
			winner = 1;
		} else {
			winner = -1; // tie
		}

		if (winner >= 0) {
			winnerText [winner].SetActive (true);
		}

		print ("Player " + winner + " wins");
		// These delays are in seconds: the table flips after 1.25 s and the menu returns after 5
		// s.
		Invoke ("FlipTable", 1.25f);
		Invoke ("QuitToMenu", 5f);

	}

	void FlipTable() {
		Rigidbody br = boardModel.GetComponent<Rigidbody> ();
		br.isKinematic = false;
		// The force is applied at a random point up to 7 units from the body's centre, which adds
		// torque so the board tips rather than only rising. InitializeBoard later makes the body
		// kinematic again and restores the saved transform.
		Vector3 force = new Vector3 (0, 34000, 0);
		Vector2 pos = Random.insideUnitCircle;
		Vector3 pos3 = br.position + new Vector3 (pos.x, 0, pos.y) * 7;
		br.AddForceAtPosition (force, pos3);
	}

	void QuitToMenu() {
		Camera.main.GetComponent<CameraController> ().StartTransition (CameraController.CameraTarget.MENU, 1f);
	}

	void Update() {
		if (Input.GetKeyDown (KeyCode.Escape) ) {
			QuitToMenu ();
		}
	}

}
