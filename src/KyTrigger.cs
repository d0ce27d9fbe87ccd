using System;
using UnityEngine;

/// <summary>
/// Condition of the stage script, on an object tagged KyCondition. A subclass sets Matched and calls
/// OnTrigger when its condition holds; the script then moves to Frame with the trigger's Priority.
/// </summary>
public class KyTrigger : MonoBehaviour
{
	/// <summary>
	/// Frame the script moves to when the condition holds; a negative frame moves nothing.
	/// </summary>
	public int Frame = -1;

	public int Priority = 0;

	public bool Matched = false;

	/// <summary>
	/// When true, the condition object is removed once it has fired.
	/// </summary>
	public bool AutoDestroy = true;

	public event EventHandler Trigger;

	protected void OnTrigger()
	{
		if (Trigger != null)
		{
			Trigger(this, EventArgs.Empty);
		}
		if (Frame >= 0)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				KyGameEngine engine = t.GetComponent<KyGameEngine>();
				if (engine != null)
				{
					engine.CommandManager.MoveFrame(Frame, Priority);
					break;
				}
			}
		}
		if (AutoDestroy)
		{
			Destroy(gameObject);
		}
	}
}
