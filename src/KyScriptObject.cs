using UnityEngine;

/// <summary>
/// Base of the stage scripts' objects. Start finds the stage's KyGameEngine among the parents, and
/// Update runs UpdateCore every frame, on the script clock.
/// </summary>
public class KyScriptObject : MonoBehaviour
{
	/// <summary>
	/// Return codes of state functions.
	/// </summary>
	public static class StateResult
	{
		public const int OK = 0;
	}

	protected KyGameEngine mGameEngine;

	/// <summary>
	/// When true, UpdateCore runs only while the script clock runs.
	/// </summary>
	protected bool mScriptDriven = false;

	public KyGameEngine GameEngine
	{
		get { return mGameEngine; }
	}

	public KyCommandManager CommandManager
	{
		get { return mGameEngine == null ? null : mGameEngine.CommandManager; }
	}

	/// <summary>
	/// This frame's step of the script clock.
	/// </summary>
	public float DeltaTime
	{
		get { return KyScriptTime.DeltaTime; }
	}

	protected virtual void Start()
	{
		for (Transform t = transform.parent; t != null && mGameEngine == null; t = t.parent)
		{
			mGameEngine = t.GetComponent<KyGameEngine>();
		}
	}

	void Update()
	{
		if (mScriptDriven && DeltaTime == 0)
		{
			return;
		}
		UpdateCore();
	}

	protected virtual void UpdateCore()
	{
	}
}
