/*
 * Draws a Rect as a wire box at z = 0, centred on the rect's midpoint with depth 1.
 */
using UnityEngine;

public class GizmosUtil
{
	/// <summary>
	/// Draws a rectangle.
	/// </summary>
	/// <param name='rect'>
	/// The rectangle shape to draw.
	/// </param>
	public static void DrawRect (Rect rect)
	{
		Gizmos.DrawWireCube (new Vector3 ((rect.xMax + rect.xMin) / 2.0f, (rect.yMax + rect.yMin) / 2.0f, 0),
			new Vector3 (rect.width, rect.height, 1));
	}
}
