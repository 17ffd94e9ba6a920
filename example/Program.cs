// The host's part: builds the scene that Unity would load, runs its frames on the real clock
// and turns typed commands into the menu's button and slider, mouse clicks and the Escape key.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Keeps the last built game and its UI in statics, so each Build replaces them and the tests reach
/// them.
/// </summary>
public static class Program {
	public static Game game;
	static GameObject menu;
	static GameObject[] ui;

	static void Main (string[] args) {
		Build (args.Length > 0 ? args [0] : "mouse", args.Length > 1 ? args [1] : "ai", 8);
		var lines = new BlockingCollection<string> ();
		// ReadLine blocks, so input is read on its own thread while frames keep running;
		// CompleteAdding at end of input lets the loop below finish.
		new Thread (() => {
			string read;
			while ((read = System.Console.ReadLine ()) != null) {
				lines.Add (read);
			}
			lines.CompleteAdding ();
		}) { IsBackground = true }.Start ();
		var clock = Stopwatch.StartNew ();
		double last = 0, hold = 0;
		// Runs until input ends and the last wait is over.
		while (!lines.IsCompleted || clock.Elapsed.TotalSeconds < hold) {
			double now = clock.Elapsed.TotalSeconds;
			Engine.Step ((float)(now - last));
			last = now;
			string line;
			if (now >= hold && lines.TryTake (out line)) {
				if (line.StartsWith ("wait ")) {
					hold = now + double.Parse (line.Substring (5));
				} else {
					Run (line);
				}
			}
			Thread.Sleep (1);
		}
	}

	// the scene: a board of size x size squares, its top at y = 0 and its corner at the origin
	public static Game Build (string player0, string player1, int size) {
		// Clears any earlier scene first, so a second Build leaves no old objects getting frames
		// or blocking rays.
		GameObject.scene.Clear ();
		var board = Box ("board", new Vector3 (size / 2f, -0.5f, size / 2f), new Vector3 (size, 1f, size));
		var body = board.AddComponent<Rigidbody> ();
		body.mass = 100f;
		body.isKinematic = true;
		var winners = new[] { new GameObject ("Player 0 wins"), new GameObject ("Player 1 wins") };
		winners [0].SetActive (false);
		winners [1].SetActive (false);
		menu = new GameObject ("menu");
		ui = new[] { winners [0], winners [1], menu };

		// the camera looks down on the board, screen cell (X, Y) over square (X, Y), or away from it
		var gameTarget = new GameObject ("game view");
		// For size 8: width 10; cell (0, 0) aims at (0.5, 0.5), the centre of square (0, 0), and
		// columns 8 and 9 lie right of the board.
		gameTarget.transform.position = new Vector3 (size / 2f + 1f, 10f, size / 2f);
		gameTarget.transform.rotation = Quaternion.AngleAxis (90f, Vector3.right);
		var menuTarget = new GameObject ("menu view");
		menuTarget.transform.position = gameTarget.transform.position;
		// The menu view looks up, so every ray misses.
		menuTarget.transform.rotation = Quaternion.AngleAxis (-90f, Vector3.right);
		Camera.main = new GameObject ("camera").AddComponent<Camera> ();
		Camera.main.width = size + 2;
		Camera.main.height = size;
		Camera.main.transform.position = menuTarget.transform.position;
		Camera.main.transform.rotation = menuTarget.transform.rotation;
		var controller = Camera.main.gameObject.AddComponent<CameraController> ();
		controller.ui = menu;
		controller.gameTarget = gameTarget;
		controller.menuTarget = menuTarget;

		game = new GameObject ("game").AddComponent<Game> ();
		game.boardObject = board;
		game.boardModel = board;
		// The prefab is parked at x -100, outside every camera ray, so Look never sees it.
		game.piecePrefab = Box ("piece", new Vector3 (-100f, 0f, 0f), new Vector3 (1f, 1f, 1f));
		// Sits on the board in the last column of the top row, cell (size + 1, size - 1).
		game.turnIndicatorPiece = Box ("turn", new Vector3 (size + 1.5f, 0.5f, size - 0.5f), new Vector3 (1f, 1f, 1f));
		game.winnerText = winners;
		game.dimensions = new Vector2i (size, size);
		game._Players = new[] { Player (player0), Player (player1) };
		return game;
	}

	// blank placeholder art: a box that rays hit
	static GameObject Box (string name, Vector3 centre, Vector3 size) {
		var box = new GameObject (name);
		box.AddComponent<Renderer> ();
		box.transform.position = centre;
		box.transform.localScale = size;
		return box;
	}

	static GameObject Player (string kind) {
		var player = new GameObject (kind);
		if (kind == "ai") {
			player.AddComponent<AIPlayer> ();
		} else {
			player.AddComponent<MousePlayer> ();
		}
		return player;
	}

	public static void Run (string line) {
		var words = line.Split (' ');
		switch (words [0]) {
		case "play":
		case "depth":
			if (!menu.activeSelf) {
				System.Console.WriteLine ("there is no menu");
			} else if (words [0] == "play") {
				game.StartGame ();
			} else {
				foreach (var player in game._Players) {
					var ai = player.GetComponent<AIPlayer> ();
					if (ai) {
						ai.SetMaxDepth (float.Parse (words [1]));
					}
				}
			}
			break;
		case "click":
			// The 0.5 aims at the cell's centre, as Look's rays do.
			Input.mousePosition = new Vector3 (int.Parse (words [1]) + 0.5f, int.Parse (words [2]) + 0.5f, 0f);
			Input.Press (0);
			break;
		case "esc":
			Input.Press (KeyCode.Escape);
			break;
		case "look":
			System.Console.Write (Look ());
			break;
		default:
			System.Console.WriteLine ("unknown command: " + line);
			break;
		}
	}

	// the screen, top row first: '.' the board, 'X' a piece with colour 0 up, 'O' colour 1; then the active UI
	public static string Look () {
		var screen = new StringBuilder ();
		for (int y = Camera.main.height - 1; y >= 0; y--) {
			for (int x = 0; x < Camera.main.width; x++) {
				RaycastHit hit;
				char c = ' ';
				if (Physics.Raycast (Camera.main.ScreenPointToRay (new Vector3 (x + 0.5f, y + 0.5f, 0f)), out hit, 1000f)) {
					// A piece turned over has its up vector pointing down; the turn piece shows as
					// X or O too.
					c = hit.transform.gameObject == game.boardObject ? '.' : (hit.transform.rotation * new Vector3 (0f, 1f, 0f)).y > 0f ? 'X' : 'O';
				}
				screen.Append (c);
			}
			screen.AppendLine ();
		}
		foreach (var o in ui) {
			if (o.activeSelf) {
				screen.AppendLine (o.name);
			}
		}
		return screen.ToString ();
	}
}
