/*
 * Counts how the player moves ichigo2 and whether it was thrown, then turns that into the "result"
 * and "secret" script variables. A left move arms mCheck, and the next right move counts one move:
 * OnMoveRight1 counts into mSetBeforeThrow and OnMoveRight2 into mSetAfterThrow. OnFinish and
 * OnCloseIchigo read these counts, with separate rules for story mode.
 */
using UnityEngine;

/// <summary>
/// たまちゃん。
/// </summary>
public class KyTama : KyScriptObject
{
	/// <summary>
	/// 状態。
	/// </summary>
	private KyStateManager mState = new KyStateManager();

	/// <summary>
	/// ピーマン。
	/// </summary>
	private GameObject mIchigo2;

	/// <summary>
	/// あーんしたか。
	/// </summary>
	private bool mThrow;

	/// <summary>
	/// 完全にあーんしたか。
	/// </summary>
	private bool mCheck;

	/// <summary>
	/// 何らかの行動をしたか。
	/// </summary>
	private bool mDoSomething;

	/// <summary>
	/// あーんの前にピーマンを動かした回数。
	/// </summary>
	private int mSetBeforeThrow;

	/// <summary>
	/// あーんの後にピーマンを動かした回数。
	/// </summary>
	private int mSetAfterThrow;

	/// <summary>
	/// 開始時に呼ばれる処理。
	/// </summary>
	protected override void Start()
	{
		base.Start();
		mIchigo2 = KyUtil.FindSibling(gameObject, "ichigo2");
		mDoSomething = false;
		mState.ChangeState(null);
	}

	/// <summary>
	/// 実行。
	/// </summary>
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// あーん。
	/// </summary>
	public void ThrowIchigo()
	{
		mThrow = true;
		// The tween moves ichigo2 from its current spot to (7, 320, 3) over 0.8 seconds and
		// removes itself when done.
		KyTweener component = mIchigo2.AddComponent<KyTweener>();
		component.IgnoreZ = false;
		component.AutoDestroy = true;
		component.UseFlag = KyTweener.UseFlags.UsePosition;
		component.StartPosition = mIchigo2.transform.localPosition;
		component.EndPosition = new Vector3(7.0f, 320.0f, 3.0f);
		component.Duration = 0.8f;
		component.UseScriptTime = true;
		// Clearing mCheck means a left move made before the throw cannot be completed into a count
		// by a later right move.
		mCheck = false;
	}

	/// <summary>
	/// 終わった時。
	/// </summary>
	public void OnFinish()
	{
		// Later SetVariable calls overwrite earlier ones, so the last matching check wins; in
		// story mode a throw after at most two moves ends at result 0 with secret 19, and no throw
		// after three or more moves gives 3.
		if (GameEngine.GameMode == KyConst.GameMode.Story)
		{
			if (!mThrow)
			{
				if (mSetBeforeThrow >= 3)
				{
					CommandManager.SetVariable("result", 3);
				}
				if (mSetBeforeThrow == 1 || mSetBeforeThrow == 2)
				{
					CommandManager.SetVariable("result", 1);
				}
			}
			else if (mSetBeforeThrow >= 3)
			{
				CommandManager.SetVariable("secret", 19);
				CommandManager.SetVariable("result", 1);
			}
			if (mSetBeforeThrow == 0 && mSetAfterThrow == 0)
			{
				CommandManager.SetVariable("result", 0);
			}
			if (mThrow && mSetBeforeThrow <= 2)
			{
				CommandManager.SetVariable("secret", 19);
				CommandManager.SetVariable("result", 0);
			}
		}
		else
		{
			// Outside story mode, taking no action ends at 0 through the final check; for example,
			// no throw after two moves gives 0, while a throw after one move gives 3 with secret
			// 19.
			if (mSetBeforeThrow == 0 && mSetAfterThrow == 0 && mDoSomething)
			{
			CommandManager.SetVariable("result", 3);
			}
			if (mThrow)
			{
				if (mSetBeforeThrow <= 2)
				{
					CommandManager.SetVariable("secret", 19);
					CommandManager.SetVariable("result", 3);
				}
				if (mSetBeforeThrow >= 3)
				{
					CommandManager.SetVariable("secret", 19);
					CommandManager.SetVariable("result", 1);
				}
			}
			if (!mThrow && mSetBeforeThrow >= 1)
			{
				CommandManager.SetVariable("result", 0);
			}
			if (!mDoSomething)
			{
				CommandManager.SetVariable("result", 0);
			}
		}
	}

	/// <summary>
	/// ごめんしたとき。
	/// </summary>
	public void OnCloseIchigo()
	{
		// Secret 20 is set on every call; in story mode three or more moves give result 1 and
		// fewer give 0, and otherwise at most two moves give 3 and three or more give 1.
		CommandManager.SetVariable("secret", 20);
		if (GameEngine.GameMode == KyConst.GameMode.Story)
		{
			if (mSetBeforeThrow >= 3)
			{
				CommandManager.SetVariable("result", 1);
			}
			else
			{
				CommandManager.SetVariable("result", 0);
			}
		}
		else
		{
			if (mSetBeforeThrow <= 2)
			{
				CommandManager.SetVariable("result", 3);
			}
			if (mSetBeforeThrow >= 3)
			{
				CommandManager.SetVariable("result", 1);
			}
		}
	}

	public void OnMoveRight1()
	{
		mDoSomething = true;
		// A right move counts only after a left move, so each left-right pair counts once and
		// repeated right moves add nothing.
		if (mCheck)
		{
			mCheck = false;
			mSetBeforeThrow++;
		}
	}

	public void OnMoveLeft1()
	{
		mDoSomething = true;
		mCheck = true;
	}


	public void OnMoveRight2()
	{
		mDoSomething = true;
		if (mCheck)
		{
			mCheck = false;
			mSetAfterThrow++;
		}
	}

	public void OnMoveLeft2()
	{
		mDoSomething = true;
		mCheck = true;
	}

}
