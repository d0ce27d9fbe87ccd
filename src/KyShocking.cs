/*
 * Plays a timed scene of subtitles and prop swaps and scores button presses against it. Start
 * finds the scene objects and hands StateMain to the state manager, and UpdateCore runs that state
 * each frame. StateMain walks Sequence from 0 to 26, with most steps waiting mTimeInterval seconds
 * before acting. Each step that shows a prompt raises TamoriTalkState, and the four button methods
 * read that counter to decide whether a press is correct, so the button mapping depends on the
 * order of the steps. MakeResult turns the count of correct prompts, and whether anything was
 * pressed, into the result variable.
 */
using UnityEngine;
using JsonFx.Json;

//	ここにシナリオ固有の変化を調整するスクリプトを作成

public class KyShocking : KyScriptObject
{
    /// <summary>
    /// Every waiting step compares mElapsedTime with this value. For example, step 2 hides the
    /// first subtitle 2.5 seconds after step 1 shows it.
    /// </summary>
    const float		mTimeInterval = 2.5f; // この時間おきに次の場面に進む

    /// <summary>
    /// Holds whichever temporary prop is current: the hand fan in steps 12 to 13, the studio figure
    /// in steps 16 to 19, and then the walking passer-by from step 24.
    /// </summary>
    GameObject		mTemp;		// 一時的に利用する実体
	GameObject		mBG1;		// メインの背景
	GameObject		mBG2;		// タマリのスタジオでの背景
	GameObject 		mTable;		// テーブルファン
	GameObject 		mFlower;	// 花
	GameObject		mSubtitle;		// 字幕
    GameObject		mSubBg;
	
    /// <summary>
    /// mRightArm and mOmaeHead are reassigned to newly created objects in steps 14 and 23, and are
    /// found again by name in step 15, so they do not always refer to the scene's original objects.
    /// </summary>
    GameObject		mRightArm;
	GameObject		mLeftArm;
	GameObject		mOmaeHead;
	GameObject		mOmaeBody;

    GameObject		mUpBtn;
	GameObject		mButtons;

    /// <summary>
    /// Seconds since the last step that reset it. Step 15 advances without resetting it, which has
    /// no effect because step 16 runs without waiting and then resets it.
    /// </summary>
    float           mElapsedTime;	// for sequence check

    /// <summary>
    /// Starts at 0 and is raised once by each step that shows a prompt. It reaches 1 at step 1 and
    /// 15 at step 24, and it only goes up. The button methods treat its value as the number of the
    /// current prompt.
    /// </summary>
    int TamoriTalkState;
    /// <summary>
    /// Number of distinct prompts answered correctly. CountCorrect keeps it at no more than 11,
    /// which is the number of TamoriTalkState values the buttons accept.
    /// </summary>
    int CorrectAnswerCount;
    /// <summary>
    /// Set by any button press, right or wrong. MakeResult only looks at it when no answer was
    /// correct.
    /// </summary>
    bool IsInputOnce;
    /// <summary>
    /// Starts at 0, a value no button accepts, so the first correct press always counts.
    /// </summary>
    int mLastCorrectState;	// 最後に正解を数えた字幕の番号

	KyStateManager	mState = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();
		
 		mBG1			= KyUtil.FindSibling(gameObject, "studiobg");
		mFlower			= KyUtil.FindSibling(gameObject, "sideflower");
		mTable			= KyUtil.FindSibling(gameObject, "table");
		mOmaeHead		= KyUtil.FindSibling(gameObject, "omaehead1");
		mOmaeBody		= KyUtil.FindSibling(gameObject, "omaebody");
		mRightArm		= KyUtil.FindSibling(gameObject, "rightarm1");
		mLeftArm		= KyUtil.FindSibling(gameObject, "leftarm1");
        mSubBg          = KyUtil.FindSibling(gameObject, "subtitlebg");
        // The subtitle background sits at y 150 and z 3, while every subtitle text below is placed
        // at y 190 and z 2.
        mSubBg.transform.localPosition = new Vector3(0, 150, 3);

        mUpBtn          = KyUtil.FindSibling(gameObject, "up");
		mButtons		= KyUtil.FindSibling(gameObject, "buttons");

        mElapsedTime = 0;
        
		mState.ChangeState(StateMain);
	}
	
	/// <summary>
	/// Runs the current state once per frame. After step 26 the state is null.
	/// </summary>
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// Each call adds the frame time and then runs only the branch chosen by Sequence, so at most
	/// one step happens per frame. Every path returns 0.
	/// </summary>
	int StateMain()
	{
        mElapsedTime += DeltaTime;

        // Step 0 waits 2.5 seconds before the first subtitle appears.
        if (mState.Sequence == 0)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            // Step 1 runs on the frame after step 0 finishes, with no further wait. It makes
            // TamoriTalkState 1, the first prompt that UpButton accepts.
            KyUtil.SetVisibleWithChildren(mSubBg, true);
			mSubtitle	= CommandManager.CreateKyObject("text", "shocking/shocking_11_01");
			mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
			KyUtil.SetVisibleWithChildren(mSubtitle, true);
			TamoriTalkState++;
            mState.Sequence++;
            mElapsedTime = 0f;
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, false);
                Destroy(mSubtitle);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, true);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_11_02");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;

                // Replaces the up object with one made from a different asset under the same name,
                // at the same moment prompt 2 appears.
                Destroy(mUpBtn);
                mUpBtn = CommandManager.CreateKyObject("up", "shocking/shocking_02_02");
                mUpBtn.transform.localPosition = new Vector3(0, -135, 0);
                KyUtil.SetVisibleWithChildren(mUpBtn, true);

                CommandManager.SetVariable("up2", 1);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 4)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, false);
                Destroy(mSubtitle);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                // Steps 5 to 8 chain prompts 3 to 6 without hiding the background, destroying each
                // subtitle before creating the next.
                KyUtil.SetVisibleWithChildren(mSubBg, true);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_11_03");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 6)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                Destroy(mSubtitle);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_11_04");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 7)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                Destroy(mSubtitle);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_11_05");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 8)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                Destroy(mSubtitle);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_11_06");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 9)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, false);
                Destroy(mSubtitle);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 10)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                // Prompt 7 is the last one that UpButton accepts.
                KyUtil.SetVisibleWithChildren(mSubBg, true);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_12_01");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 11)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, false);
                Destroy(mSubtitle);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 12)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, true);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_12_02");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                // Prompt 8 is the only one DownButton accepts. The right arm stays hidden while
                // the hand fan object stands in for it, until step 13.
                KyUtil.SetVisibleWithChildren(mRightArm, false);
                mTemp = CommandManager.CreateKyObject("handfan", "shocking/shockingHandFan");

                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 13)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mRightArm, true);
                KyUtil.SetVisibleWithChildren(mSubBg, false);
                
                Destroy(mSubtitle);
                Destroy(mTemp);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 14)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, true);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_12_03");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                // Prompt 9 is accepted by no button. The right arm and head are hidden and
                // replaced by new objects, and the fields now point to those replacements. Step 15
                // destroys the replacements and finds the hidden originals again by name.
                KyUtil.SetVisibleWithChildren(mRightArm, false);
                mRightArm = CommandManager.CreateKyObject("rightarm2", "shocking/shocking_10_09");
                mRightArm.transform.localPosition = new Vector3(38, 40, 16);
                KyUtil.SetVisibleWithChildren(mRightArm, true);
                KyUtil.SetVisibleWithChildren(mOmaeHead, false);
                mOmaeHead = CommandManager.CreateKyObject("omaehead2", "shocking/shocking_10_02");
                mOmaeHead.transform.localPosition = new Vector3(106, 65, 14);
                KyUtil.SetVisibleWithChildren(mOmaeHead, true);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 15)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                // Step 15 clears the main scene for the studio scene. The originals found again
                // here stay hidden until step 19 shows them.
                KyUtil.SetVisibleWithChildren(mSubBg, false);
                Destroy(mSubtitle);
                Destroy(mOmaeHead);
                Destroy(mRightArm);
                mRightArm = KyUtil.FindSibling(gameObject, "rightarm1");
                mOmaeHead = KyUtil.FindSibling(gameObject, "omaehead1");
                KyUtil.SetVisibleWithChildren(mOmaeBody, false);
                KyUtil.SetVisibleWithChildren(mLeftArm, false);
                KyUtil.SetVisibleWithChildren(mBG1, false);
                KyUtil.SetVisibleWithChildren(mFlower, false);
                KyUtil.SetVisibleWithChildren(mTable, false);
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 16)
        {
            // Step 16 builds the studio scene without waiting. mTemp and mBG2 live until step 19
            // destroys them.
            mTemp	= CommandManager.CreateKyObject("kano", "shocking/shocking_07_01");
            mTemp.transform.localPosition = new Vector3(0, 44, 0);
            KyUtil.SetVisibleWithChildren(mTemp, true);
            mBG2 = CommandManager.CreateKyObject("bg", "shocking/shocking_07_02");
            mBG2.transform.localPosition = new Vector3(190, 72, 25);
            KyUtil.SetVisibleWithChildren(mBG2, true);
            mElapsedTime = 0f;
            mState.Sequence++;
        }
        else if (mState.Sequence == 17)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                // Prompt 10 is accepted by LeftButton. Unlike the other prompts, it uses its own
                // name and position and has no background.
                mSubtitle = CommandManager.CreateKyObject("yorosiku", "shocking/shocking_10_11");
                mSubtitle.transform.localPosition = new Vector3(-155, 110, 0);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 18)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                Destroy(mSubtitle);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 19)
        {
            if (mElapsedTime >= mTimeInterval)
            {	//花火を見ている場面にもどる
 
                Destroy(mTemp);
                Destroy(mBG2);
                // Shows again everything hidden in step 15. mOmaeHead and mRightArm are the
                // originals found again in that step.
                KyUtil.SetVisibleWithChildren(mBG1, true);
                KyUtil.SetVisibleWithChildren(mFlower, true);
                KyUtil.SetVisibleWithChildren(mTable, true);
                KyUtil.SetVisibleWithChildren(mOmaeBody, true);
                KyUtil.SetVisibleWithChildren(mOmaeHead, true);
                KyUtil.SetVisibleWithChildren(mRightArm, true);
                KyUtil.SetVisibleWithChildren(mLeftArm, true);
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 20)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                KyUtil.SetVisibleWithChildren(mSubBg, true);
                // Steps 20 to 22 show prompts 11 to 13, and no button accepts any of them.
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_12_04");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 21)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                Destroy(mSubtitle);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_12_05");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 22)
        {
            if (mElapsedTime >= mTimeInterval)
            {
                Destroy(mSubtitle);
                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_12_06");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;
                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 23)
        {
            if (mElapsedTime >= mTimeInterval)
            {	//手拍子
                Destroy(mSubtitle);

                // Step 23 shows prompt 14, which RightButton accepts. The arms and head are
                // destroyed. A new head and the clap object take their place, with the clap stored
                // in mRightArm, and later steps do not use mLeftArm.
                Destroy(mRightArm);
                Destroy(mLeftArm);
                Destroy(mOmaeHead);
                mOmaeHead = CommandManager.CreateKyObject("omaehead2", "shocking/shocking_10_02");
                mOmaeHead.transform.localPosition = new Vector3(106, 65, 14);
                KyUtil.SetVisibleWithChildren(mOmaeHead, true);
                mRightArm = CommandManager.CreateKyObject("clap", "shocking/shockingClap");
                mRightArm.transform.localPosition = new Vector3(95, 5, 12);
                KyUtil.SetVisibleWithChildren(mRightArm, true);	//RightArm

                mSubtitle = CommandManager.CreateKyObject("text", "shocking/shocking_13_02");
                mSubtitle.transform.localPosition = new Vector3(0, 190, 2);
                KyUtil.SetVisibleWithChildren(mSubtitle, true);
                TamoriTalkState++;

                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 24)
        {
            if (mElapsedTime >= mTimeInterval)
            {	//通行人歩いてくる
                Destroy(mSubtitle);
                // Step 24 shows prompt 15, which LeftButton accepts. No later step shows a
                // subtitle, so the background is destroyed here.
                Destroy(mSubBg);
                mTemp = CommandManager.CreateKyObject("b", "shocking/shocking_10_12");
                mTemp.transform.localPosition = new Vector3(350, 57, 19);
                KyUtil.SetVisibleWithChildren(mTemp, true);
                // The tweener moves the passer-by from x 350 to x -111 over 4 seconds on script
                // time, with AutoDestroy set. Step 25 follows 2.5 seconds later, before the move
                // finishes.
                KyTweener _Tweener = mTemp.AddComponent<KyTweener>();
                _Tweener.IgnoreZ = false;
                _Tweener.AutoDestroy = true;
                _Tweener.UseFlag = KyTweener.UseFlags.UsePosition;
                _Tweener.StartPosition = mTemp.transform.localPosition;
                _Tweener.EndPosition = new Vector3(-111, 57, 19);
                _Tweener.Duration = 4f;
                _Tweener.UseScriptTime = true;
                TamoriTalkState++;
                KyAudioManager.Instance.PlayOneShot("jgl_guest");

                mElapsedTime = 0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 25)
        {
            if (mElapsedTime >= mTimeInterval)
            {	//ボタン表示
                // TamoriTalkState stays at 15 from here on, so a LeftButton press still counts as
                // correct until the scene ends.
                CommandManager.SetVariable("btnenable", 0);
                mState.Sequence++;
                mElapsedTime = 0f;
            }
        }
        else if (mState.Sequence == 26)
        {
            if (mElapsedTime >= mTimeInterval)
            {	// 結果発表
                // Step 26 calls MoveFrame to frame 6000 and then sets the state to null, so
                // StateMain is no longer the running state.
                CommandManager.MoveFrame(6000, 0);
                mState.ChangeState(null);
            }
        }
        
        return 0;
    }
	
    /// <summary>
    /// Up is correct at prompts 1 to 7. A press at any other prompt changes nothing except
    /// IsInputOnce.
    /// </summary>
    public void UpButton()
    {
        switch (TamoriTalkState)
        {
            case 1: CountCorrect(); break;
            case 2: CountCorrect(); break;
            case 3: CountCorrect(); break;
            case 4: CountCorrect(); break;
            case 5: CountCorrect(); break;
            case 6: CountCorrect(); break;
            case 7: CountCorrect(); break;
            default: break;
        }

        IsInputOnce = true;
    }

    /// <summary>
    /// Down is correct only at prompt 8, shown in step 12 with the hand fan.
    /// </summary>
    public void DownButton()
    {
        switch (TamoriTalkState)
        {
            case 8: CountCorrect(); break;
            default: break;
        }

        IsInputOnce = true;
    }

    /// <summary>
    /// Left is correct at prompt 10 (step 17) and at prompt 15 (step 24).
    /// </summary>
    public void LeftButton()
    {
        switch (TamoriTalkState)
        {
            case 10: CountCorrect(); break;
            case 15: CountCorrect(); break;
            default: break;
        }

        IsInputOnce = true;
    }

    /// <summary>
    /// Right is correct only at prompt 14, the clap in step 23.
    /// </summary>
    public void RightButton()
    {
        switch (TamoriTalkState)
        {
            case 14: CountCorrect(); break;
            default: break;
        }

        IsInputOnce = true;
    }

    /// <summary>
    /// Counts each prompt once, however many correct presses it gets. Because TamoriTalkState only
    /// rises, remembering the last counted value is enough. For example, three up presses during
    /// prompt 2 raise the count by one.
    /// </summary>
    private void CountCorrect()
    {
        if (mLastCorrectState == TamoriTalkState) return;
        mLastCorrectState = TamoriTalkState;
        CorrectAnswerCount++;
    }

    /// <summary>
    /// Maps the score to the result variable: 3 when all 11 prompts are correct, 2 for 1 to 10
    /// correct, 0 when there were presses but none correct, and 1 when nothing was pressed. For
    /// example, 5 correct gives 2 even if other presses were wrong.
    /// </summary>
    public void MakeResult()
    {
        if (CorrectAnswerCount == 11)
        {
            CommandManager.SetVariable("result", 3);
        }
        else if (CorrectAnswerCount > 0)
        {
            CommandManager.SetVariable("result", 2);
        }
        else if (IsInputOnce == true)
        {
            CommandManager.SetVariable("result", 0);
        }
        else if (IsInputOnce == false & CorrectAnswerCount == 0)
        {
            CommandManager.SetVariable("result", 1);
        }
    }
}
