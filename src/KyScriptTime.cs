using UnityEngine;

/// <summary>
/// The script clock: the frame's time step while the script runs, 0 while it is halted.
/// </summary>
public static class KyScriptTime
{
	/// <summary>
	/// Set by KyCommandManager: true after a halt, false while a script runs.
	/// </summary>
	public static bool Paused;

	public static float DeltaTime
	{
		get { return Paused ? 0 : Time.deltaTime; }
	}
}
