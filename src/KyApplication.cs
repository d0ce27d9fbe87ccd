using UnityEngine;

/// <summary>
/// Application-wide state (one a game, reached through Instance): whether this is the first launch, the
/// trial score, and the master volume of each button of the volume meter. Its Awake loads the saved data.
/// </summary>
public class KyApplication : MonoBehaviour
{
	private static KyApplication sInstance = null;

	/// <summary>
	/// Master volume of each volume-meter button, from the lowest.
	/// </summary>
	public float[] VolumeTable = { 0.0f, 0.25f, 0.5f, 0.75f, 1.0f };

	private bool mIs1stLaunch = false;

	public static KyApplication Instance
	{
		get { return sInstance; }
	}

	/// <summary>
	/// Score entered on the test screen.
	/// </summary>
	public int TrialScore { get; set; }

	/// <summary>
	/// True on the first launch: the flag is read once and cleared in the prefs.
	/// </summary>
	public bool Is1stLaunch
	{
		get { return mIs1stLaunch; }
	}

	void Awake()
	{
		sInstance = this;
		KySaveData.Load();
		mIs1stLaunch = PlayerPrefs.GetInt(DebugUtil.IS_FIRST_LAUNCH_PREFS, 1) == 1;
		PlayerPrefs.SetInt(DebugUtil.IS_FIRST_LAUNCH_PREFS, 0);
	}

	public float GetVolumeFromIndex(int index)
	{
		return VolumeTable[Mathf.Clamp(index, 0, VolumeTable.Length - 1)];
	}
}
