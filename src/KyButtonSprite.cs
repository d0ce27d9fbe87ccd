/// <summary>
/// Sprite button: a GuiButton whose area is its sprite's.
/// </summary>
public class KyButtonSprite : GuiButton
{
}
