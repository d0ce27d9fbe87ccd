/*
 * Records the horizontal direction of a drag and writes a scene outcome to the "result" variable,
 * remapping it in Yomanai mode.
 */
using UnityEngine;

public class KyToilet : KyScriptObject
{
	private KyStateManager mState = new KyStateManager();
	private Vector3 delta;

	protected override void Start()
	{
		base.Start();
		mState.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateCheckDir()
	{
		KyDragControl component = GetComponent<KyDragControl>();
		if (component != null)
		{
			delta = component.DeltaPosition;
		}
		// Keeps the last delta if the object has no KyDragControl; while "release" is 1, "direct"
		// gets the sign of the x delta, and zero leaves it unchanged.
		if (CommandManager.GetVariable("release") == 1f)
		{
			if (delta.x > 0f)
			{
				CommandManager.SetVariable("direct", 1f);
			}
			else if (delta.x < 0f)
			{
				CommandManager.SetVariable("direct", -1f);
			}
		}
		return 0;
	}

	private void SetResult(string param)
	{
		// In Yomanai mode 3 and 0 swap and 1 becomes 2; other values pass through unchanged.
		int num = int.Parse(param);
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			if (num == 3)
			{
				num = 0;
			}
			else if (num == 1)
			{
				num = 2;
			}
			else if (num == 0)
			{
				num = 3;
			}
		}
		CommandManager.SetVariable("result", num);
	}
}
