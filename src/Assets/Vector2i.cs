/*
 * An integer 2D coordinate for board cells and scan directions, with component-wise addition and
 * negation.
 */
using UnityEngine;

[System.Serializable]
public struct Vector2i {

	[SerializeField]
	public int x;
	[SerializeField]
	public int y;

	public Vector2i(int x = 0, int y = 0) {
		this.x = x;
		this.y = y;
	}

	public static Vector2i operator+( Vector2i lhs, Vector2i rhs ) {
		return new Vector2i(lhs.x + rhs.x, lhs.y + rhs.y);
	}

	public static Vector2i operator-( Vector2i rhs ) {
		return new Vector2i(-rhs.x, -rhs.y);
	}
}
