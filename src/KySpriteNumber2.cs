/// <summary>
/// A number shown as text.
/// </summary>
public class KySpriteNumber2 : SpriteTextCustom
{
	public int Number = 0;

	public void Update()
	{
		Text = Number.ToString();
		UpdateAll();
	}
}
