/// <summary>
/// Constants shared by the stages and scenes.
/// </summary>
public class KyConst
{
	/// <summary>
	/// Depth step between layers of a stage.
	/// </summary>
	public const float Z_UNIT = 1.0f;

	/// <summary>
	/// Game mode: the normal mode (0) and the Yomanai mode (1). Each stage names the normal mode its own
	/// way, so those names are aliases of KukiYomi.
	/// </summary>
	public enum GameMode
	{
		KukiYomi = 0,	// 通常
		Yomanai = 1,

		Normal = KukiYomi,
		Default = KukiYomi,
		Standard = KukiYomi,
		Level1 = KukiYomi,	// レーベル１
		Tadashii = KukiYomi,
		Tamoring = KukiYomi,
		Hachoi = KukiYomi,
		Torome = KukiYomi,
		Sunao = KukiYomi,
		Yomau = KukiYomi,
		MULTI = KukiYomi,
		Story = KukiYomi,
	}

	/// <summary>
	/// Which record a record scene shows.
	/// </summary>
	public enum RecordType
	{
		Recent = 0,
	}

	/// <summary>
	/// Result codes written to "result" by the gaze stages, from the worst (0) to the best (3).
	/// </summary>
	public enum YomanaiChoice
	{
		HitoLeft = 0,
		HersLeft = 1,
		HersStraight = 2,
		HersLeftHitoRight = 3,
	}
}
