using UnityEngine;

/*
 * A cell of the ball grid: x is the column, y the row; odd rows sit half a ball to the right.
 */
public struct BubblePos
{
	public int x;
	public int y;

	public BubblePos(float x, float y)
	{
		this.x = Mathf.RoundToInt(x);
		this.y = Mathf.RoundToInt(y);
	}

	// Steps between two cells on the hex grid (through cube coordinates).
	public static int distance(BubblePos a, BubblePos b)
	{
		int aq = a.x - (a.y - (a.y & 1)) / 2;
		int bq = b.x - (b.y - (b.y & 1)) / 2;
		int dq = aq - bq;
		int dr = a.y - b.y;
		return (System.Math.Abs(dq) + System.Math.Abs(dr) + System.Math.Abs(dq + dr)) / 2;
	}
}
