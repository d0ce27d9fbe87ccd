using System.Text.Json;
using UnityEngine;

/// <summary>
/// The saved game data: the score record, the prefs and the two intermission records. Load reads them all
/// from PlayerPrefs (the application does it at launch); Save(kind) writes one of them back at once.
/// </summary>
public class KySaveData
{
	public enum DataKind
	{
		Record = 0,
		Prefs,
		Intermit1,
		Intermit2,
	}

	/// <summary>
	/// Intermission (per-stage results) record.
	/// </summary>
	public class Intermit
	{
		public byte[] StageResults = new byte[0];
		public int StageIndex = 0;

		public void Initialize()
		{
			StageResults = new byte[StageResults.Length];
			StageIndex = 0;
		}
	}

	/// <summary>
	/// Score record: unlocked collection entries, clears per mode (0 normal, 1 Yomanai) and the ten
	/// sub-scores (0 to 100) of each mode and record type.
	/// </summary>
	public class Record
	{
		public bool[] CollectionFlags = new bool[KyCollectionIndexTable.AppellationIndexTable.Length];
		public int[] GameClearCount = new int[2];
		public int[][] Scores = { new int[10], new int[10] };

		public int[] GetConvertedScores(int gameMode, int recordType)
		{
			int[] scores = new int[10];
			for (int i = 0; i < scores.Length; i++)
			{
				scores[i] = Mathf.Clamp(Scores[gameMode + 2 * recordType][i], 0, 100);
			}
			return scores;
		}
	}

	public class Prefs
	{
		public string PhoneID = string.Empty;
	}

	private static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { IncludeFields = true };
	private static KySaveData sInstance = new KySaveData();

	public static KySaveData Instance
	{
		get { return sInstance; }
	}

	public static Record RecordData { get; private set; } = new Record();
	public static Prefs PrefsData { get; private set; } = new Prefs();
	public static Intermit IntermitData1 { get; private set; } = NewIntermit(100);
	public static Intermit IntermitData2 { get; private set; } = NewIntermit(50);

	private static Intermit NewIntermit(int stages)
	{
		Intermit data = new Intermit();
		data.StageResults = new byte[stages];
		return data;
	}

	/// <summary>
	/// Reads every kind from PlayerPrefs; a kind never saved keeps its initial values.
	/// </summary>
	public static void Load()
	{
		RecordData = Read(DataKind.Record, new Record());
		PrefsData = Read(DataKind.Prefs, new Prefs());
		IntermitData1 = Read(DataKind.Intermit1, NewIntermit(100));
		IntermitData2 = Read(DataKind.Intermit2, NewIntermit(50));
	}

	private static T Read<T>(DataKind kind, T initial)
	{
		string json = PlayerPrefs.GetString(Key(kind));
		return json == string.Empty ? initial : JsonSerializer.Deserialize<T>(json, sJson);
	}

	private static string Key(DataKind kind)
	{
		return "KySaveData." + kind;
	}

	public void Save(DataKind kind)
	{
		object data = kind == DataKind.Record ? RecordData : kind == DataKind.Prefs ? PrefsData
			: kind == DataKind.Intermit1 ? (object)IntermitData1 : IntermitData2;
		PlayerPrefs.SetString(Key(kind), JsonSerializer.Serialize(data, sJson));
	}
}
