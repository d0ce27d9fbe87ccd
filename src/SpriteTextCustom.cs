using UnityEngine;

/// <summary>
/// A line of bitmap-font text: set Text (and the font, colour and character size), then UpdateAll.
/// </summary>
public class SpriteTextCustom : Sprite
{
	public GameObject FontPrefab = null;
	public Color FontColor = Color.white;
	public Vector2 CharacterSize = new Vector2(16, 16);
	public string Text = string.Empty;

	/// <summary>
	/// Builds the quad at once, so a text added by code has its renderer before its Start.
	/// </summary>
	void Awake()
	{
		UpdateAll();
	}

	/// <summary>
	/// Rebuilds the text's quad: one character cell a character, centred, in the font colour.
	/// </summary>
	public override void UpdateAll()
	{
		float width = Text.Length * CharacterSize.x;
		SpriteUtil.SetQuad(gameObject, new Rect(-width / 2, -CharacterSize.y / 2, width, CharacterSize.y), FontColor);
	}
}
