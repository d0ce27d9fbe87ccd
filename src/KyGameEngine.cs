using UnityEngine;

/// <summary>
/// The stage's engine: it sits on the parent of the stage's objects beside the KyCommandManager that runs
/// the stage script, and holds the mode of the current play.
/// </summary>
public class KyGameEngine : MonoBehaviour
{
	public KyConst.GameMode GameMode = KyConst.GameMode.KukiYomi;

	/// <summary>
	/// True selects the extra (endless) variant of a stage.
	/// </summary>
	public bool EndlessMode = false;

	public KyCommandManager CommandManager
	{
		get { return GetComponent<KyCommandManager>(); }
	}
}
