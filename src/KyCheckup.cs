/*
 * Moves two wave sprites up through a glass, sizes the water sprite to the first wave's height and
 * keeps that height in mResult. When either wave reaches y 55, the state switches to an overflow
 * sequence. That sequence swaps the background and grows two overflow sprites until a frame jump;
 * setting touchevent to 1 cuts it short. MakeResultData later turns the last stored mResult into a
 * result band and possibly a secret.
 */
using UnityEngine;

/// <summary>
/// 身体測定[Checkup]
/// 
/// Bet2:変数[touchevent]:タッチイベント発生確認
/// </summary>
public class KyCheckup : KyScriptObject
{
	private float mElapsedTime;

	float mResult;

    GameObject mWave1;
    GameObject mWave2;
    GameObject mWater;

    bool isYomanaiMode = false;

	bool IsSecretOpen = false;

    /// <summary>
    /// Band edges for mResult, which MakeResultData checks from lowest to highest.
    /// </summary>
    const float DOT_32 = 38f;       // デッドゾーン
    const float DOT_16 = -50f;      // デッドゾーン
    const float DOT_8 = -94f;       // デッドゾーン

	private KyStateManager mState = new KyStateManager();

	
	protected override void Start()
	{
		base.Start();
		
		mWave1 = KyUtil.FindSibling(base.gameObject, "wave1");
		mWave1.transform.localPosition = new Vector3(0, -130, 6);
		KyUtil.SetVisibleWithChildren(mWave1, true);
		
		mWave2 = KyUtil.FindSibling(base.gameObject, "wave2");
		mWave2.transform.localPosition = new Vector3(-136, -130, 6);
		KyUtil.SetVisibleWithChildren(mWave2, true);

        if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
        {
            isYomanaiMode = true;
        }

        mWater = KyUtil.FindSibling(base.gameObject, "intheglass");

        SpriteSimple s = mWater.GetComponent<SpriteSimple>();
        // Anchoring at the minimum makes the water sprite grow from its bottom as Size.y changes.
        s.AnchorY = SpriteAnchor.Minimum;

        KyCheckupSpray spray = base.GetComponent<KyCheckupSpray>();
        spray.OnStartSparyAnimation();

		mState.ChangeState(StateStartWave);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateStartWave()
	{
		mElapsedTime += DeltaTime;
		
		if (mWave1 != null)
		{
			// Both waves move 150 right and 20 up per second; from y -130, reaching 55 takes 185 /
			// 20 = 9.25 seconds.
			mWave1.transform.Translate(new Vector3(150, 20) * DeltaTime);
			
			// A wave that passes x 130 is placed 136 left of the other, the same gap they start
			// with, so the pair scrolls without end.
			if (mWave1.transform.localPosition.x >= 130)
			{
				mWave1.transform.localPosition = new Vector3(mWave2.transform.localPosition.x - 136, mWave1.transform.localPosition.y, mWave1.transform.localPosition.z);
			}
			
			if (mWave1.transform.localPosition.y >= 55)
			{
				Destroy(mWave1);

				mState.ChangeState (StateOverflow);

			}
		}
		
		if (mWave2 != null)
		{
			mWave2.transform.Translate(new Vector3(150, 20) * DeltaTime);
			
			if (mWave2.transform.localPosition.x >= 130)
			{
				mWave2.transform.localPosition = new Vector3(mWave1.transform.localPosition.x - 136, mWave2.transform.localPosition.y, mWave2.transform.localPosition.z);
			}
			
			if (mWave2.transform.localPosition.y >= 55)
			{
				Destroy(mWave2);

				mState.ChangeState (StateOverflow);
			}
		}

        if (mWave1 != null)
        {
            // mResult and the water height follow the first wave only; at the starting y of -130
            // the water is 3 units tall.
            mResult = mWave1.transform.localPosition.y;

            SpriteSimple s = mWater.GetComponent<SpriteSimple>();
            s.Size.y = mWave1.transform.localPosition.y + 133f;
            s.UpdateAll();
        }

        Debug.Log("mResult : " + mResult);

		return 0;
	}

	private int StateOverflow()
	{
		// touchevent 1 forces step 3, which removes the overflow sprites and moves on to step 4,
		// which has no branch. Step 2, reached once the overflow has filled, has no branch either,
		// so the state idles there.
		if (CommandManager.GetVariable("touchevent") == 1)
		{
			mState.Sequence = 3;
		}

		if (mState.Sequence == 0)
		{
			// タイム変動させない
			if (mWave1 != null)
			{
				Destroy(mWave1);
			}
			
			if (mWave2 != null)
			{
				Destroy(mWave2);
			}
			
			Destroy(KyUtil.FindSibling(base.gameObject, "rectl"));
			Destroy(KyUtil.FindSibling(base.gameObject, "rectr"));
			Destroy(mWater);		// コップを消す
			Destroy(KyUtil.FindSibling(base.gameObject, "bg"));	// 後ろを消す
			
			GameObject bg2 = CommandManager.CreateKyObject("bg2", "checkup/checkup_02");
			bg2.transform.localPosition = new Vector3(0, -45, 0);
			
			KyUtil.SetVisibleWithChildren(bg2, true);
			
			CommandManager.MoveFrame(1000, 0);
			mState.Sequence ++;
		}
		else if (mState.Sequence == 1)
		{
			GameObject overflow1 = KyUtil.FindSibling(base.gameObject, "overflow1");
			SpriteSimple over = overflow1.GetComponent<SpriteSimple>();
			over.Size.y += 3;
			over.UpdateAll();

			GameObject overflow2 = KyUtil.FindSibling(base.gameObject, "overflow2");
			SpriteSimple over2 = overflow2.GetComponent<SpriteSimple>();
			over2.Size.y += 3;
			over2.UpdateAll();
			
			// Each overflow sprite grows 3 units per update, and the jump to frame 1100 comes once
			// either one reaches 200.
			if (over.Size.y >= 200 ||
				over2.Size.y >= 200)
			{
				CommandManager.MoveFrame(1100, 0);
				mState.Sequence ++;
			}
		}
		else if (mState.Sequence == 3)
		{
			Destroy(KyUtil.FindSibling(base.gameObject, "overflow1"));
			Destroy(KyUtil.FindSibling(base.gameObject, "overflow2"));
			
			mState.Sequence ++;
		}
		
		return 0;
	}
	
	void MakeResultData()
	{
		DebugUtil.Log("#### mResult : " + mResult);


        // Above 50, secret 45 is also written after the result. The bands are: below -94 gives 2,
        // -94 to under -50 gives 3, -50 to under 38 gives 1, and 38 or more gives 0. Yomanai mode
        // gives 1, 0, 2 and 3 for the same bands. For example, a height of 0 falls in the third
        // band and gives result 1.
        if (mResult > 50.0f)
        {
            IsSecretOpen = true;
        }
        
        // result = 0 問題なし
        // result = 1 太り気味
        // result = 2 少し太り気味
        // result = 3 大丈夫そう

        if (mResult < DOT_8)
        {
            if (isYomanaiMode)
            {
                CommandManager.SetVariable( "result" , 1.0f );
            }
            else
            {
                CommandManager.SetVariable( "result" , 2.0f );
            }
            
        }
        else if (mResult >= DOT_8 &&  mResult < DOT_16)
        {
            if (isYomanaiMode)
            {
                CommandManager.SetVariable( "result" , 0.0f );
            }
            else
            {
                CommandManager.SetVariable( "result" , 3.0f );
            }
        }
        else if (mResult >= DOT_16 &&  mResult < DOT_32)
        {
            if (isYomanaiMode)
            {
                CommandManager.SetVariable( "result" , 2.0f );
            }
            else
            {
                CommandManager.SetVariable( "result" , 1.0f );
            }
           
        }
        else
        {
            if (isYomanaiMode)
            {
                CommandManager.SetVariable( "result" , 3.0f );
            }
            else
            {
                CommandManager.SetVariable( "result" , 0.0f );
            }
        }

        
		if (IsSecretOpen)
		{
			CommandManager.SetVariable("secret", 45.0f);
		}
	}
}
