/*
 * Runs a timed sequence in which the omae object drifts across the screen while prompts appear,
 * and decides the outcome from taps, timing and drops. UpdateCore runs StateCheckDir each frame
 * through the state manager. StateCheckDir reads touch input, moves omae, checks for success or
 * for omae passing x 295 too early, and then advances the prompt timeline by Sequence. The public
 * methods SpeedDown, SpeedUp and DropStar change the same speed, flag and Sequence fields. Each
 * outcome writes result according to the game mode and calls MoveFrame(4000, 1).
 */
using UnityEngine;
using JsonFx.Json;

//	Scriptable Object内のスクリプトを呼び出し

public class KyShootingStar : KyScriptObject
{
    GameObject      mOmae;
	GameObject		mHito_0;
	GameObject		mHito_1;
	GameObject		mTextBox;
	GameObject		mMoji_0;
	GameObject		mMoji_1;
	/// <summary>
	/// Five stars, found as star0 to star4, stay hidden until a success shows them all.
	/// </summary>
	GameObject[]	mStar	= new GameObject[5];
	
	/// <summary>
	/// Omae velocity in units per second. A slow-down multiplies both values by 0.87 and only
	/// applies while mXSpeed is above 40, so starting from 60 it goes 52.2, 45.4, 39.5 and then
	/// stops shrinking.
	/// </summary>
	float			mXSpeed = 60;
    float			mYSpeed = -45;

    /// <summary>
    /// Timer for the current prompt step. It is reset to 0 on each step change, and a value of
    /// exactly 0 marks the step's first frame.
    /// </summary>
    float           mTime;
	/// <summary>
	/// Drop speed once IsDrop is set. It starts at 0 and falls by 20 each frame, so the first
	/// frames move by 0, -20 and -40 times the frame time.
	/// </summary>
	int				mDrop;
	/// <summary>
	/// Counts the moji1 prompts shown, raised in steps 3, 5 and 7. Success needs it to be 3.
	/// </summary>
	int				pray;

	bool IsDrop;
	/// <summary>
	/// IsSuccess is set when step 8 begins. IsInputAction is set by any tap or speed call.
	/// IsTouchDown marks that a press has begun, so a release without a press is ignored.
	/// </summary>
	bool IsSuccess;
	bool IsInputAction;
	bool IsTouchDown;

    /// <summary>
    /// Seconds the current touch has been held, counted only on TouchDown frames.
    /// </summary>
    float mElapsedTime; //StateCheckDir
	KyInputDrag	mInput			= new KyInputDrag();	
	KyStateManager	mState			= new KyStateManager();


	protected override void Start()
	{
		base.Start();
		
		// シナリオ読み込み時に初めからある実態
        mOmae = KyUtil.FindSibling(gameObject, "omae");
		KyUtil.SetVisibleWithChildren(mOmae, true);
        mHito_0 = KyUtil.FindSibling(gameObject, "hito0");
		KyUtil.SetVisibleWithChildren(mHito_0, true);
		mHito_1 = KyUtil.FindSibling(gameObject, "hito1");
		KyUtil.SetVisibleWithChildren(mHito_1, false);
        mTextBox = KyUtil.FindSibling(gameObject, "TextBox");
		KyUtil.SetVisibleWithChildren(mTextBox, false);
        mMoji_0 = KyUtil.FindSibling(gameObject, "moji0");
		KyUtil.SetVisibleWithChildren(mMoji_0, false);
        mMoji_1 = KyUtil.FindSibling(gameObject, "moji1");
		KyUtil.SetVisibleWithChildren(mMoji_1, false);
		for (int i = 0; i < 5; i++)
		{
			mStar[i] = KyUtil.FindSibling(gameObject, "star"+i);
			KyUtil.SetVisibleWithChildren(mStar[i], false);
		}
        KyAudioManager.Instance.Play("bgm_rhythm", true);

        mTime = 0;
		mState.ChangeState(StateCheckDir);
    }
	
	protected override void UpdateCore()
	{
        mState.Execute();
    }
	
	int StateCheckDir()
	{
		// Input is not read in preview mode, so taps have no effect there.
		if (!CommandManager.PreviewMode)
            mInput.Update();

        if(mInput.InputState == KyInputDrag.State.TouchDown)
        {
			IsTouchDown = true;
			mElapsedTime += DeltaTime;
        }
        else if(mInput.InputState == KyInputDrag.State.TouchUp && IsTouchDown)
        {
			IsTouchDown = false;

            // Only a release after holding for 0.2 seconds or less counts as a tap. A longer hold
            // still resets the timer but changes nothing else.
            if (mElapsedTime<=0.2f)
            {
				IsInputAction = true;
                if (mXSpeed > 40)
                {
                    mXSpeed *= 0.87f;
                    mYSpeed *= 0.87f;
                }
            }
            mElapsedTime = 0f;
        }

        if (!IsDrop)
        {
            // Movement runs before any Sequence check, so omae keeps moving even in the end steps
            // 22, 26 and 100.
            mOmae.transform.Translate(new Vector3(mXSpeed, mYSpeed, 0) * DeltaTime);
        }
		else
		{
			mOmae.transform.Translate(new Vector3(0, mDrop, 0) * DeltaTime);
			mDrop -= 20;
		}

    	// Outcome checks run only before step 10. Steps 20, 25 and 100 move Sequence past that
    	// limit, so each outcome is decided once.
    	if (mState.Sequence < 10)
    	{
			// IsSuccess is set in step 8, after this check, so success is detected on the frame
			// after step 8 starts, when pray is already 3.
			if (pray==3 && IsSuccess)
            {
				KyAudioManager.Instance.Stop();
                if (GameEngine.GameMode == KyConst.GameMode.Tamoring)
                {
                    CommandManager.SetVariable("result", 3);   //3…ほし追いに成功
                }
                else if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
                {
                    CommandManager.SetVariable("result", 0);   //0…ほし追いに失敗
                }
				KyAudioManager.Instance.PlayOneShot("jgl_fun");

				KyUtil.SetVisibleWithChildren(mTextBox, false);
				KyUtil.SetVisibleWithChildren(mMoji_0, false);
				KyUtil.SetVisibleWithChildren(mMoji_1, false);
				KyUtil.SetVisibleWithChildren(mHito_0, false);
				KyUtil.SetVisibleWithChildren(mHito_1, false);
				KyUtil.SetVisibleWithChildren(mStar[0], true);
				KyUtil.SetVisibleWithChildren(mStar[1], true);
				KyUtil.SetVisibleWithChildren(mStar[2], true);
				KyUtil.SetVisibleWithChildren(mStar[3], true);
				KyUtil.SetVisibleWithChildren(mStar[4], true);

				GameObject _temp = CommandManager.CreateKyObject("hito2", "shooting_star/hito");
				_temp.transform.localPosition = new Vector3(147, -165, 5);

                CommandManager.MoveFrame(4000, 1);
                // 100 matches no branch below, which ends the timeline.
                mState.Sequence = 100;
            }
            else if (mOmae.transform.localPosition.x > 295 && pray < 3)
            {
				// Omae passed x 295 before the third prompt. With input, pray 1 and pray 2 give
				// different Tamoring results. With input and pray at 0 nothing happens here, and
				// omae keeps going.
				if (IsInputAction)
                {
                    if (pray == 1)
                    {
                        if (GameEngine.GameMode == KyConst.GameMode.Tamoring)
                        {
                            CommandManager.SetVariable("result", 0);    //0…ほし追いに失敗
                        }
                        else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
                        {
                            CommandManager.SetVariable("result", 2); //2…よみタマの入力が途中で終わった
                        }
                        mState.Sequence = 25;
                        CommandManager.MoveFrame(4000, 1);
                    }
                    else if (pray == 2)
                    {
                        if (GameEngine.GameMode == KyConst.GameMode.Tamoring)
                        {
                            CommandManager.SetVariable("result", 1);    //1…ほし追いの結果は不明
                        }
                        else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
                        {
                            CommandManager.SetVariable("result", 2); //2…よみタマの入力が途中で終わった
                        }
                        mState.Sequence = 25;
                        CommandManager.MoveFrame(4000, 1);
                    }
                }
                else
                {
                    // Without any input, the result is a failure in Tamoring and 1 in Yomanai.
                    if (GameEngine.GameMode == KyConst.GameMode.Tamoring)
                    {
                        CommandManager.SetVariable("result", 0);    //0…ほし追いに失敗
                    }
                    else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
                    {
                        CommandManager.SetVariable("result", 1); //1…ゆみタマと違う入力結果に終わった
                    }
                    mState.Sequence = 25;
                    CommandManager.MoveFrame(4000, 1);
                }
            }

		}

		// Step 0 waits about 1.666 seconds. Each later step does its entry action on its first
		// frame and then waits the same time.
		if (mState.Sequence == 0)
		{
			if (mTime <= 1.666f)
				mTime += DeltaTime;
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 1)
		{
			if (mTime == 0)
			{
				KyUtil.SetVisibleWithChildren(mTextBox, true);
				KyUtil.SetVisibleWithChildren(mMoji_0, true);
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;
			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 2)
		{
			if (mTime == 0)
			{
				KyUtil.SetVisibleWithChildren(mTextBox, false);
				KyUtil.SetVisibleWithChildren(mMoji_0, false);
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;

			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 3)
		{
			if (mTime == 0)
			{
				KyUtil.SetVisibleWithChildren(mTextBox, true);
				KyUtil.SetVisibleWithChildren(mMoji_1, true);
				pray++;
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;

			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 4)
		{
			if (mTime == 0)
			{
				KyUtil.SetVisibleWithChildren(mTextBox, false);
				KyUtil.SetVisibleWithChildren(mMoji_1, false);
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;

			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 5)
		{
			if (mTime == 0)
			{
				KyUtil.SetVisibleWithChildren(mTextBox, true);
				KyUtil.SetVisibleWithChildren(mMoji_1, true);
				pray++;
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;

			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 6)
		{
			if (mTime == 0)
			{
				KyUtil.SetVisibleWithChildren(mTextBox, false);
				KyUtil.SetVisibleWithChildren(mMoji_1, false);
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;

			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 7)
		{
			if (mTime == 0)
			{
				KyUtil.SetVisibleWithChildren(mTextBox, true);
				KyUtil.SetVisibleWithChildren(mMoji_1, true);
				pray++;
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;

			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 8)
		{
			if (mTime == 0)
			{
				IsSuccess = true;
				KyUtil.SetVisibleWithChildren(mTextBox, false);
				KyUtil.SetVisibleWithChildren(mMoji_1, false);
				mTime += DeltaTime;
			}
			else if (mTime <= 1.666f)
			{
				mTime += DeltaTime;

			}
			else
			{
				mTime = 0;
				mState.Sequence++;

			}

		}
		else if (mState.Sequence == 20)
        {
			// Step 20, set by DropStar, shows the disappointed figure. Step 21 then writes the
			// result, so in Yomanai a drop counts as success.
			KyAudioManager.Instance.Stop();
			KyAudioManager.Instance.PlayOneShot("jgl_disappointed1");
			KyUtil.SetVisibleWithChildren(mTextBox, false);
			KyUtil.SetVisibleWithChildren(mMoji_0, false);
			KyUtil.SetVisibleWithChildren(mMoji_1, false);
			KyUtil.SetVisibleWithChildren(mHito_0, false);
			KyUtil.SetVisibleWithChildren(mHito_1, true);
			mState.Sequence++;
		
		}
		else if (mState.Sequence == 21)
		{
            if (GameEngine.GameMode == KyConst.GameMode.Tamoring)
            {
                // In Tamoring a drop also sets secret to 9.
                CommandManager.SetVariable("result", 0);
                CommandManager.SetVariable("secret", 9);
            }
            else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 3);   //3…よみタマの成功（最後までタマリを見ていればどんな入力でも成功となる）
            }
			CommandManager.MoveFrame(4000, 1);
			mState.Sequence++;
		}

		else if (mState.Sequence == 25)
		{
			// Step 25 follows an early edge crossing and repeats step 20's display. The result was
			// already written by then, so it moves on to 26, which matches no branch.
			KyAudioManager.Instance.Stop();
			KyAudioManager.Instance.PlayOneShot("jgl_disappointed1");
			KyUtil.SetVisibleWithChildren(mTextBox, false);
            KyUtil.SetVisibleWithChildren(mMoji_0, false);
			KyUtil.SetVisibleWithChildren(mMoji_1, false);
			KyUtil.SetVisibleWithChildren(mHito_0, false);
			KyUtil.SetVisibleWithChildren(mHito_1, true);
			mState.Sequence++;

		}

        return 0;
	}
	
	/// <summary>
	/// Has the same effect as a short tap in StateCheckDir.
	/// </summary>
	public void SpeedDown()
    {
		DebugUtil.Log(" ##### SpeedDown funcation called");
        IsInputAction = true;
        if (mXSpeed > 40)
        {
            mXSpeed *= 0.87f;
            mYSpeed *= 0.87f;
        }
    }
	public void SpeedUp()
    {
		IsInputAction = true;
        // There is no upper limit: each call raises both speeds by 15%, for example from 60 to 69.
        mXSpeed *= 1.15f;
        mYSpeed *= 1.15f;
    }
	public void DropStar()
    {
		mInput.Update();
		// Reads input again and drops only when the horizontal drag since the last update is under
		// 7. Setting Sequence to 20 also takes the scene out of the outcome checks.
		if (Mathf.Abs(mInput.DeltaPosition.x)<7)
		{
			DebugUtil.Log(" @@@@@ DropDown funcation called");
			IsDrop = true;
			mState.Sequence = 20;
		}

    }
}
