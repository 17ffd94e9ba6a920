using UnityEngine;

public class Board {

	public readonly GameObject boardObject;
	public readonly Vector2i dimensions;

	// null indicates no tile (unplaced)
	public GameObject[,] pieces;

	public BoardState state;

	public Board(int w, int h, GameObject boardObj) {
		boardObject = boardObj;
		dimensions = new Vector2i (w, h);
		pieces = new GameObject[w, h];
		state = new BoardState (w, h);
	}

	// 2D Board loc to 3D world loc
	public Vector3 Board2World(int x, int y) {
		var bounds = boardObject.GetComponent<Renderer>().bounds;
		// Tiles are assumed square, so the x extent sets the size on both axes. For example,
		// bounds 4 units wide on 8 columns give 0.5 per tile.
		float tile = bounds.size.x / dimensions.x;
		// This is the centre of tile (0,0) on the top surface of the board.
		Vector3 min = bounds.min + new Vector3 (tile / 2f, bounds.size.y, tile / 2f);
		return min + new Vector3 (x * tile, 0f, y * tile);
	}

	// 3D world loc to 2D Board loc
	public Vector2i World2Board(Vector3 p) {
		var bounds = boardObject.GetComponent<Renderer>().bounds;
		float tile = bounds.size.x / dimensions.x;
		p -= bounds.min;
		// The cast truncates toward zero, so callers must bounds-check the result.
		return new Vector2i ((int)(p.x / tile), (int)(p.z / tile));
	}

}
