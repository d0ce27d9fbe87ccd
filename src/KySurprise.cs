using UnityEngine;

/// <summary>
/// ビックリ箱。
/// </summary>
public class KySurprise : KyScriptObject
{
	/// <summary>
	/// ステートマネージャ。
	/// </summary>
	private KyStateManager mState = new KyStateManager();

	/// <summary>
	/// 内部的なフレーム。
	/// </summary>
	private int mInnerFrame;

	/// <summary>
	/// 開始時に呼ばれる処理。
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (CommandManager.PreviewMode)
		{
			CommandManager.MoveFrame(250, 1);
		}
	}

	/// <summary>
	/// 実行。
	/// </summary>
	protected override void UpdateCore()
	{
		mState.Execute();
		// 内部フレーム更新
		if (CommandManager.FramePosition >= 250)
		{
			mInnerFrame++;
		}
	}

	/// <summary>
	/// 判定を設定する。
	/// </summary>
	private void SetResult()
	{
		int result = 0;
		if (mInnerFrame <= 60)
		{
			result = 3;
		}
		else if (mInnerFrame <= 120)
		{
			result = 2;
		}
		else if (mInnerFrame <= 180)
		{
			result = 1;
		}
		CommandManager.ClearVariables();
		CommandManager.SetVariable("result", result);
	}
}
