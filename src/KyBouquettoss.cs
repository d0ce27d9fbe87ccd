/*
 * Times the scene from Start and turns the elapsed time into the result variable; SetTimerResult
 * picks the value and SetResult writes it. In preview mode the update also skips to frame 6100
 * after 3.5 seconds.
 */
using UnityEngine;


/// <summary>
/// ブーケトス[Bouquetoss]
/// 
/// Bet1:タイマー強制終了 時間固定します(フレームナンバーは縛らない)
/// </summary>
public class KyBouquettoss : KyScriptObject  
{
	private float mElapsedTime = 0;
	private int mResult = 0;
	private KyStateManager mStateManager = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();

		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			mResult = 3;
		}
	}
	
	protected override void UpdateCore()
	{
		mStateManager.Execute();

		mElapsedTime += Time.deltaTime;

		if (CommandManager.PreviewMode)
		{
			if (mElapsedTime > 3.5f)
			{
				if (CommandManager.FramePosition < 6100)
				{
					CommandManager.MoveFrame(6100, 0);
				}
			}
		}
	}
	
	void SetTimerResult()
	{
		// Under 1 second gives 3 (0 in Yomanai mode), otherwise 2 (1 in Yomanai mode).
		if (mElapsedTime < 1.0f)
		{
			mResult = 3;
			
			if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
			{
				mResult = 0;
			}
		}
		else
		{
			mResult = 2;

			if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
			{
				mResult = 1;
			}
		}
	}

	void SetResult()
	{
		CommandManager.SetVariable("result", mResult);
	}
}
