using System.Collections.Generic;
using System.IO;

/// <summary>
/// The text table, read from KyText.txt (id, tab, text a line). An id the table lacks gives "#id".
/// </summary>
public static class KyText
{
	private static Dictionary<int, string> sTable;

	public static string GetText(int id)
	{
		if (sTable == null)
		{
			sTable = new Dictionary<int, string>();
			using (Stream s = typeof(KyText).Assembly.GetManifestResourceStream("KyText.txt"))
			using (StreamReader reader = new StreamReader(s))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					string[] cols = line.Split(new char[] { '\t' }, 2);
					int key;
					if (cols.Length == 2 && int.TryParse(cols[0], out key))
					{
						sTable[key] = cols[1].Replace("\\n", "\n");
					}
				}
			}
		}
		string text;
		return sTable.TryGetValue(id, out text) ? text : "#" + id;
	}
}
