/// <summary>
/// Tables of the title collection: the entries of all categories stand one after another.
/// </summary>
public static class KyCollectionIndexTable
{
	public enum CollectionType
	{
		Kukiyomi = 0,
		Yomanai,
		Stopwatch,
		Wave,
		Hellrhythm,
	}

	/// <summary>
	/// Number of entries of each category, by (int)CollectionType: 52 titles in each mode (the texts 21010
	/// to 21079 and 21110 to 21179 tell how each is earned) and 24 records in each extra game.
	/// </summary>
	public static int[] AppellationLength = { 52, 52, 24, 24, 24 };

	/// <summary>
	/// Text id of each entry's name, by global entry index: category n's entries are numbered from 26000 + 100 * n.
	/// </summary>
	public static int[] AppellationIndexTable = MakeIndexTable();

	private static int[] MakeIndexTable()
	{
		int count = 0;
		foreach (int length in AppellationLength)
		{
			count += length;
		}
		int[] table = new int[count];
		int index = 0;
		for (int n = 0; n < AppellationLength.Length; n++)
		{
			for (int i = 0; i < AppellationLength[n]; i++)
			{
				table[index++] = 26000 + 100 * n + i;
			}
		}
		return table;
	}
}
