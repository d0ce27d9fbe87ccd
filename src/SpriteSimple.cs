using UnityEngine;

/// <summary>
/// A rectangle of one colour, Size wide and high, placed around the object by its anchors.
/// </summary>
public class SpriteSimple : Sprite
{
	public Vector2 Size = new Vector2(32, 32);
	public Color MainColor = Color.white;
	public SpriteAnchor AnchorX = SpriteAnchor.Center;
	public SpriteAnchor AnchorY = SpriteAnchor.Center;

	/// <summary>
	/// When true, the corners are rounded to whole pixels.
	/// </summary>
	public bool PixelFitting = true;

	void Start()
	{
		UpdateAll();
	}

	public override void UpdateAll()
	{
		float x = Edge(AnchorX, Size.x);
		float y = Edge(AnchorY, Size.y);
		Rect rect = new Rect(x, y, Size.x, Size.y);
		if (PixelFitting)
		{
			rect = new Rect(Mathf.Round(x), Mathf.Round(y), Mathf.Round(Size.x), Mathf.Round(Size.y));
		}
		SpriteUtil.SetQuad(gameObject, rect, MainColor);
	}

	private static float Edge(SpriteAnchor anchor, float size)
	{
		return anchor == SpriteAnchor.Minimum ? 0 : anchor == SpriteAnchor.Maximum ? -size : -size / 2;
	}
}
