/// <summary>
/// Button with a text label (its child "name"); a list button carries its Data in UserData.
/// </summary>
public class KyButtonLabeled : GuiButton
{
	/// <summary>
	/// List item: the index the scene gave it and the label text.
	/// </summary>
	public class Data
	{
		public int Index;
		public string Label;

		public Data(int index, string label)
		{
			Index = index;
			Label = label;
		}
	}
}
