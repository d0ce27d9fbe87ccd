/*
 * Plays a timed sprite scene that reacts to drag input on the "omae" object. UpdateCore reads drag
 * input each frame, sets omae's SpriteTexAnim animation index (0 to 3), slides it sideways and
 * reports stand-ups through OmaeStandUp and OmaeSitDown, then runs the current mState function.
 * Normal mode runs StateCheckDir, a timeline keyed by mState.Sequence that jumps once to step 9 or
 * 19 after a stand-up. Yomanai mode runs YomanaiMode, which reacts to the stand and sit flags
 * within 23 seconds. Both end by destroying "KyCondition"-tagged objects and calling
 * CommandManager.MoveFrame(10000, 99), and MakeResult maps the recorded count and flags to
 * "result".
 */
using UnityEngine;

public class KyBaby : KyScriptObject
{
    GameObject mDesk;
    GameObject mCamera;
    GameObject mOmae;

    /// <summary>
    /// Each slot holds a separate sibling object. A scene step changes the picture by hiding one
    /// slot and showing another, so the array sizes must match the loops in Start.
    /// </summary>
    GameObject[] mMother = new GameObject[5];
    GameObject[] mFather = new GameObject[8];
    GameObject[] mArm = new GameObject[2];
    GameObject[] mAse = new GameObject[2];
    GameObject[] mEffect = new GameObject[4];
    GameObject[] mMoji = new GameObject[13];

    /// <summary>
    /// Lets YomanaiMode play jgl_success2 only once, because the branch that plays it runs on every
    /// frame after 0.7 seconds.
    /// </summary>
    bool ForPlayOneShot = true;

    /// <summary>
    /// UpdateCore sets mStoodUp to 1 when a drag raises omae. mStandUpHandled then makes
    /// StateCheckDir act on that only once.
    /// </summary>
    int mStoodUp;
    int mStandUpHandled;
    /// <summary>
    /// Stays 0 until Normal step 5 sets it to 1. It picks the jump target (0 goes to 19, 1 goes to
    /// 9) and gates the count-based result in MakeResult.
    /// </summary>
    int mJudgment;
    /// <summary>
    /// Audio element at index 1 of the manager's list, used only for jgl_success2.
    /// </summary>
    KyAudioElement elem;

    /// <summary>
    /// Counts every OmaeStandUp call in either mode. MakeResult reads it.
    /// </summary>
    int OmaeStandUpCount;
    /// <summary>
    /// Copy of omae's animation index, refreshed only while input is being read; otherwise it keeps
    /// its last value.
    /// </summary>
    int mOmaeState;

    KyInputDrag mInput = new KyInputDrag();
    KyStateManager mState = new KyStateManager();

    /// <summary>
    /// Set by YomanaiMode once the camera is taken. From then on UpdateCore stops reading input and
    /// ignores drags.
    /// </summary>
    bool IsEndInputAction;

    /// <summary>
    /// Seconds omae has held animation index 3. Past 3 seconds UpdateCore forces a sit.
    /// </summary>
    float StandingTime;
    /// <summary>
    /// Latch that blocks vertical drag actions until a TouchUp clears it. Without it, one drag
    /// could raise omae from 0 to 1 and then straight to 3.
    /// </summary>
    bool TouchEventCheck;

    /// <summary>
    /// mElapsedTime times the current step and is reset to 0 whenever a step advances. mTimeOut
    /// only grows and caps Yomanai mode.
    /// </summary>
    float mElapsedTime;
    float mTimeOut;

    //for Yomanai mode
    bool IsOmaeStandUp;
    bool IsOmaeSitDown;

    /// <summary>
    /// Both flags are only ever set to true. MakeResult reads them to pick the Yomanai result.
    /// </summary>
    bool IsFatherTryToCatchCamera;
    bool IsFatherSuccess;

    /// <summary>
    /// Finds every scene part by sibling name, hides it and places it at a fixed local position. It
    /// then shows omae, desk, video and the first mother and father frames, and installs the state
    /// function for the current mode.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Cached once here so both state functions share the same element.
        elem = KyAudioManager.Instance.AudioElements[1];

        for (int i = 0; i < 5; i++)
        {
            mMother[i] = KyUtil.FindSibling(gameObject, "mother" + i);
            KyUtil.SetVisibleWithChildren(mMother[i], false);
        }
        mMother[0].transform.localPosition = new Vector3(-175f, -85f, 10f);
        mMother[1].transform.localPosition = new Vector3(-175f, -81f, 10f);
        mMother[2].transform.localPosition = new Vector3(-183.5f, -81f, 10f);
        mMother[3].transform.localPosition = new Vector3(-163f, -81f, 10f);
        mMother[4].transform.localPosition = new Vector3(-170f, -93f, 10f);
        for (int i = 0; i < 8; i++)
        {
            mFather[i] = KyUtil.FindSibling(gameObject, "father" + i);
            KyUtil.SetVisibleWithChildren(mFather[i], false);
        }
        mFather[0].transform.localPosition = new Vector3(116f, -93f, 10f);
        mFather[1].transform.localPosition = new Vector3(116f, -91f, 10f);
        mFather[2].transform.localPosition = new Vector3(117f, -91f, 10f);
        mFather[3].transform.localPosition = new Vector3(136f, -98f, 10f);
        mFather[4].transform.localPosition = new Vector3(130f, -98f, 10f);
        mFather[5].transform.localPosition = new Vector3(129f, -97f, 10f);
        mFather[6].transform.localPosition = new Vector3(116f, -94f, 10f);
        mFather[7].transform.localPosition = new Vector3(115f, -94f, 10f);
        for (int i = 0; i < 2; i++)
        {
            // Arm and ase objects are named from 1 ("arm1", "arm2"), unlike the 0-based mother,
            // father and effect names.
            mArm[i] = KyUtil.FindSibling(gameObject, "arm" + (i + 1));
            KyUtil.SetVisibleWithChildren(mArm[i], false);
            mAse[i] = KyUtil.FindSibling(gameObject, "ase" + (i + 1));
            KyUtil.SetVisibleWithChildren(mAse[i], false);
        }
        mArm[0].transform.localPosition = new Vector3(137f, -110f, 8f);
        mArm[1].transform.localPosition = new Vector3(154.5f, -116f, 8f);
        mAse[0].transform.localPosition = new Vector3(-100f, 20f, 3f);
        mAse[1].transform.localPosition = new Vector3(80f, 10f, 3f);
        for (int i = 0; i < 4; i++)
        {
            mEffect[i] = KyUtil.FindSibling(gameObject, "effect" + i);
            KyUtil.SetVisibleWithChildren(mEffect[i], false);
        }
        mEffect[0].transform.localPosition = new Vector3(0f, 0f, 3f);
        mEffect[1].transform.localPosition = new Vector3(-155f, 40f, 3f);
        mEffect[2].transform.localPosition = new Vector3(110f, 15f, 3f);
        mEffect[3].transform.localPosition = new Vector3(100f, -9f, 3f);
        // Later steps refer to these by index (0 to 12), so this order must match every mMoji[n]
        // use below.
        mMoji[0] = KyUtil.FindSibling(gameObject, "moji_buycomputer");
        mMoji[1] = KyUtil.FindSibling(gameObject, "moji_dame");
        mMoji[2] = KyUtil.FindSibling(gameObject, "moji_ahaha");
        mMoji[3] = KyUtil.FindSibling(gameObject, "scream");
        mMoji[4] = KyUtil.FindSibling(gameObject, "moji_stand");
        mMoji[5] = KyUtil.FindSibling(gameObject, "moji_camera");
        mMoji[6] = KyUtil.FindSibling(gameObject, "moji_souka");
        mMoji[7] = KyUtil.FindSibling(gameObject, "moji_uwa");
        mMoji[8] = KyUtil.FindSibling(gameObject, "moji_aaa");
        mMoji[9] = KyUtil.FindSibling(gameObject, "moji_kukiyome");
        mMoji[10] = KyUtil.FindSibling(gameObject, "moji_suge");
        mMoji[11] = KyUtil.FindSibling(gameObject, "moji_ganbare1");
        mMoji[12] = KyUtil.FindSibling(gameObject, "moji_ganbare2");
        for (int i = 0; i < 13; i++)
        {
            KyUtil.SetVisibleWithChildren(mMoji[i], false);
        }
        mMoji[0].transform.localPosition = new Vector3(130f, 120f, 7f);
        mMoji[1].transform.localPosition = new Vector3(-150f, 140f, 7f);
        mMoji[2].transform.localPosition = new Vector3(-20f, 100f, 7f);
        mMoji[3].transform.localPosition = new Vector3(25f, 120f, 2f);
        mMoji[4].transform.localPosition = new Vector3(0f, 150f, 2f);
        mMoji[5].transform.localPosition = new Vector3(-165f, 120f, 2f);
        mMoji[6].transform.localPosition = new Vector3(130f, 100f, 2f);
        mMoji[7].transform.localPosition = new Vector3(140f, 80f, 2f);
        mMoji[8].transform.localPosition = new Vector3(-138f, 80f, 2f);
        mMoji[9].transform.localPosition = new Vector3(-110f, 100f, 2f);
        mMoji[10].transform.localPosition = new Vector3(130f, 60f, 2f);
        mMoji[11].transform.localPosition = new Vector3(-140f, 70f, 2f);
        mMoji[12].transform.localPosition = new Vector3(140f, 70f, 2f);

        mOmae = KyUtil.FindSibling(gameObject, "omae");
        KyUtil.SetVisibleWithChildren(mOmae, true);
        mDesk = KyUtil.FindSibling(gameObject, "desk");
        mCamera = KyUtil.FindSibling(gameObject, "video");
        KyUtil.SetVisibleWithChildren(mDesk, true);
        KyUtil.SetVisibleWithChildren(mCamera, true);
        mDesk.transform.localPosition = new Vector3(185f, -170f, 9f);
        mCamera.transform.localPosition = new Vector3(170f, -140f, 7f);

        // The opening picture: mother0 and father0 are the only characters visible when the
        // timeline starts.
        KyUtil.SetVisibleWithChildren(mMother[0], true);
        KyUtil.SetVisibleWithChildren(mFather[0], true);


        // Only Normal and Yomanai get a state function here.
        if (GameEngine.GameMode == KyConst.GameMode.Normal)
        {
            mState.ChangeState(StateCheckDir);
        }
        else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
        {
            mState.ChangeState(YomanaiMode);
            
        }

    }

    /// <summary>
    /// Handles drag input on omae, runs the stand timeout, then runs the state function. Input is
    /// handled first, so flags and mStoodUp set this frame are already seen by the state function
    /// in the same frame.
    /// </summary>
    protected override void UpdateCore()
    {
        // In preview mode, or after IsEndInputAction is set, input is not updated and mOmaeState
        // is frozen.
        if (!CommandManager.PreviewMode && !IsEndInputAction) {
            mInput.Update();
            mOmaeState = mOmae.GetComponent<SpriteTexAnim>().AnimationIndex;
        }

        //Omae
        if (!CommandManager.PreviewMode && !IsEndInputAction && mInput.InputState == KyInputDrag.State.TouchDown)
        {
            // A positive vertical delta above 5 counts as a raise. A value between -5 and 5
            // triggers neither branch.
            if (mInput.DeltaPosition.y > 5f)
            {
                // The drag must stay within 5 units of its start on x to count as vertical. For
                // example, DragPosition.x = 4 passes, while 6 goes only to the sideways branch
                // below.
                if (Mathf.Abs(mInput.DragPosition.x) < 5f && !TouchEventCheck)
                {
                    // Index 0 moves to 1 and sets the latch. Index 1 or 2 moves to 3 and records a
                    // stand-up. That second branch does not set the latch, but next frame
                    // mOmaeState is 3, which matches neither raise case.
                    if (mOmaeState == 0)
                    {
                        KyAudioManager.Instance.PlayOneShot("se_move2");
                        mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
                        TouchEventCheck = true;
                    }
                    else if (mOmaeState == 1 || mOmaeState == 2)
                    {
                        KyAudioManager.Instance.PlayOneShot("se_move2");
                        mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 3;
                        OmaeStandUp();
                        mStoodUp = 1;
                    }
                }
            } 
            else if (mInput.DeltaPosition.y < -5f)
            {
                // A downward vertical drag from index 3 returns omae to index 1 and clears the
                // stand flag through OmaeSitDown.
                if (Mathf.Abs(mInput.DragPosition.x) < 5f && !TouchEventCheck
                && mOmaeState == 3)
                {
                    mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
                    OmaeSitDown();
                }
            }
            // A sideways drag from any raised index moves omae by 0.2 of the x delta, clamped to
            // [-92, 42]. For example, x = 40 with delta 20 gives 44, which clamps to 42. Index 1
            // becomes 2 while moving; index 3 keeps its index.
            if (Mathf.Abs(mInput.DragPosition.x) >= 5f && mOmaeState >= 1)
            {
                if (mOmaeState == 1)
                {
                    mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 2;
                }
                mOmae.transform.localPosition = new Vector3(Mathf.Clamp(mOmae.transform.localPosition.x + mInput.DeltaPosition.x * 0.2f, -92f, 42f), mOmae.transform.localPosition.y, mOmae.transform.localPosition.z);
            }

           
        }
        else if (mInput.InputState == KyInputDrag.State.TouchUp)
        {
            // Releasing the touch re-arms vertical drag actions.
            TouchEventCheck = false;
        }
        
        // Forced sit after more than 3 seconds at index 3. If the touch is still held, omae goes
        // to index 2, otherwise to 1. The latch is set either way, so a held drag cannot raise
        // omae again until it is released.
        if (mOmaeState == 3)
        {
            if (StandingTime > 3f)
            {
                // 立っている
                OmaeSitDown();

                if (mInput.InputState == KyInputDrag.State.TouchDown)
                {
                    mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 2;
                    StandingTime = 0f;
                    TouchEventCheck = true;
                }
                else
                {
                    mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
                    StandingTime = 0f;
                    TouchEventCheck = true;
                }
               
            }
            // The time is added after the check, so the sit happens on the first frame after the
            // total passes 3 seconds.
            StandingTime += DeltaTime;
        }

        ///// EXECUTE /////
        mState.Execute();
    }

    // normal mode
    int StateCheckDir()
    {
        // The first stand-up seen in Normal mode overrides the timeline. If step 5 has not
        // finished yet (mJudgment 0), it jumps to 19; otherwise it jumps to 9. The timer restarts
        // so the target step waits its full delay.
        if (mStandUpHandled == 0 && mStoodUp == 1)
        {
            if (mJudgment == 0)
            {
                mState.Sequence = 19;
            }
            else if (mJudgment == 1)
            {
                mState.Sequence = 9;
            }
            mStandUpHandled = 1;
            mElapsedTime = 0;
        }

        // Each step waits until mElapsedTime exceeds its threshold, acts once, advances Sequence
        // and resets the timer.
        mElapsedTime += DeltaTime;

        // Steps 0 to 6 run when there is no stand-up. They take 1.5+1.5+1.5+2.5+1.5+1.5+7 = 17
        // seconds before MoveFrame.
        if (mState.Sequence == 0)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[0], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[1], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[0], false);
                KyUtil.SetVisibleWithChildren(mMoji[1], false);
                KyUtil.SetVisibleWithChildren(mMother[0], false);
                KyUtil.SetVisibleWithChildren(mFather[0], false);

                KyUtil.SetVisibleWithChildren(mMother[1], true);
                KyUtil.SetVisibleWithChildren(mFather[1], true);
                KyUtil.SetVisibleWithChildren(mMoji[2], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime > 2.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[2], false);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 4)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mFather[1], false);
                KyUtil.SetVisibleWithChildren(mFather[2], true);
                KyUtil.SetVisibleWithChildren(mArm[0], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime > 1.5f)
            {
                // Once this runs, a later stand-up leads to step 9 instead of step 19, and
                // MakeResult starts using OmaeStandUpCount.
                mJudgment = 1;

                KyUtil.SetVisibleWithChildren(mCamera, false);
                KyUtil.SetVisibleWithChildren(mFather[2], false);
                KyUtil.SetVisibleWithChildren(mArm[0], false);
                KyUtil.SetVisibleWithChildren(mFather[7], true);

                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 6)
        {
            // Ends the scene. Sequence then becomes 7, which no branch matches, so later calls
            // only add to mElapsedTime.
            if (mElapsedTime > 7f)
            {
                // Each ending clears every object tagged "KyCondition" before moving the frame.
                GameObject[] objects = GameObject.FindGameObjectsWithTag("KyCondition");
                foreach (GameObject deleteobj in objects)
                    Object.Destroy(deleteobj);
                CommandManager.MoveFrame(10000, 99);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 9)
        {
            // The jump can come from any of steps 0 to 6, so this hides every frame those steps
            // might have shown before building the new picture. Steps 9 to 15 take
            // 1.5+1.5+1.5+3+1.5+2.5+5 = 16.5 seconds.
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[0], false);
                KyUtil.SetVisibleWithChildren(mMoji[1], false);
                KyUtil.SetVisibleWithChildren(mMoji[2], false);
                KyUtil.SetVisibleWithChildren(mMother[0], false);
                KyUtil.SetVisibleWithChildren(mMother[1], false);
                KyUtil.SetVisibleWithChildren(mFather[0], false);
                KyUtil.SetVisibleWithChildren(mFather[1], false);
                KyUtil.SetVisibleWithChildren(mFather[2], false);
                KyUtil.SetVisibleWithChildren(mArm[0], false);

                KyUtil.SetVisibleWithChildren(mMother[1], false);
                KyUtil.SetVisibleWithChildren(mFather[7], false);

                KyUtil.SetVisibleWithChildren(mMother[2], true);
                KyUtil.SetVisibleWithChildren(mFather[5], true);
                KyUtil.SetVisibleWithChildren(mMoji[3], true);
                KyUtil.SetVisibleWithChildren(mEffect[0], true);
                KyUtil.SetVisibleWithChildren(mEffect[1], true);
                KyUtil.SetVisibleWithChildren(mEffect[2], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 10)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mEffect[0], false);
                KyUtil.SetVisibleWithChildren(mMoji[3], false);
                KyUtil.SetVisibleWithChildren(mMoji[4], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 11)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[4], false);
                KyUtil.SetVisibleWithChildren(mEffect[1], false);
                KyUtil.SetVisibleWithChildren(mEffect[2], false);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 12)
        {
            // The threshold here is written as an int; 3 compares the same as 3f.
            if (mElapsedTime > 3)
            {
                KyUtil.SetVisibleWithChildren(mMoji[10], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 13)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[10], false);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 14)
        {
            if (mElapsedTime > 2.5f)
            {
                // Plays the success sound on the shared audio element as the final picture
                // appears.
                elem.Play("jgl_success2", false, 1f, 1f, 1f);

                KyUtil.SetVisibleWithChildren(mMother[2], false);
                KyUtil.SetVisibleWithChildren(mFather[5], false);
                KyUtil.SetVisibleWithChildren(mMother[4], true);
                KyUtil.SetVisibleWithChildren(mFather[6], true);
                KyUtil.SetVisibleWithChildren(mMoji[11], true);
                KyUtil.SetVisibleWithChildren(mMoji[12], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 15)
        {
            if (mElapsedTime > 5f)
            {
                GameObject[] objects = GameObject.FindGameObjectsWithTag("KyCondition");
                foreach (GameObject deleteobj in objects)
                    Object.Destroy(deleteobj);
                CommandManager.MoveFrame(10000, 99);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 19)
        {
            // Same cleanup as step 9, but it shows father3 instead of father5 and then runs the
            // longer path. Steps 19 to 29 take 1.5+1.5+1.5+0.8+1.5+0.8+1.5+2.5+1.5+1.5+5 = 19.6
            // seconds.
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[0], false);
                KyUtil.SetVisibleWithChildren(mMoji[1], false);
                KyUtil.SetVisibleWithChildren(mMoji[2], false);
                KyUtil.SetVisibleWithChildren(mMother[0], false);
                KyUtil.SetVisibleWithChildren(mMother[1], false);
                KyUtil.SetVisibleWithChildren(mFather[0], false);
                KyUtil.SetVisibleWithChildren(mFather[1], false);
                KyUtil.SetVisibleWithChildren(mFather[2], false);
                KyUtil.SetVisibleWithChildren(mArm[0], false);
                KyUtil.SetVisibleWithChildren(mMother[2], true);
                KyUtil.SetVisibleWithChildren(mFather[3], true);
                KyUtil.SetVisibleWithChildren(mMoji[3], true);
                KyUtil.SetVisibleWithChildren(mEffect[0], true);
                KyUtil.SetVisibleWithChildren(mEffect[1], true);
                KyUtil.SetVisibleWithChildren(mEffect[2], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 20)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mEffect[0], false);
                KyUtil.SetVisibleWithChildren(mMoji[3], false);
                KyUtil.SetVisibleWithChildren(mMoji[4], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 21)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[4], false);
                KyUtil.SetVisibleWithChildren(mEffect[1], false);
                KyUtil.SetVisibleWithChildren(mEffect[2], false);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 22)
        {
            // Shorter 0.8-second wait, also used in step 24.
            if (mElapsedTime > 0.8f)
            {
                KyUtil.SetVisibleWithChildren(mMother[2], false);

                KyUtil.SetVisibleWithChildren(mMother[3], true);

                KyUtil.SetVisibleWithChildren(mAse[0], true);
                KyUtil.SetVisibleWithChildren(mMoji[5], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 23)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mAse[1], true);
                KyUtil.SetVisibleWithChildren(mMoji[6], true);

                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 24)
        {
            if (mElapsedTime > 0.8f)
            {
                KyUtil.SetVisibleWithChildren(mAse[0], false);
                KyUtil.SetVisibleWithChildren(mMoji[5], false);

                KyUtil.SetVisibleWithChildren(mAse[1], false);
                KyUtil.SetVisibleWithChildren(mMoji[6], false);

                KyUtil.SetVisibleWithChildren(mFather[3], false);

                KyUtil.SetVisibleWithChildren(mFather[4], true);

                KyUtil.SetVisibleWithChildren(mArm[1], true);
                KyUtil.SetVisibleWithChildren(mEffect[2], true);
                KyUtil.SetVisibleWithChildren(mMoji[7], true);

                // Slides the video object from its current local position to (260, -260, 0) over
                // 0.4 seconds. It is still visible on this path because step 5, which hides it,
                // never ran.
                KyTweener tw = mCamera.AddComponent<KyTweener>();
                tw.IgnoreZ = false;
                tw.AutoDestroy = true;
                tw.UseFlag = KyTweener.UseFlags.UsePosition;
                tw.StartPosition = mCamera.transform.localPosition;
                tw.EndPosition = new Vector3(260,-260,0);
                tw.Duration = 0.4f;
                tw.UseScriptTime = true;

                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 25)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mArm[1], false);
                KyUtil.SetVisibleWithChildren(mEffect[2], false);

                KyUtil.SetVisibleWithChildren(mArm[0], true);
                KyUtil.SetVisibleWithChildren(mMoji[8], true);
                KyUtil.SetVisibleWithChildren(mEffect[3], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 26)
        {
            if (mElapsedTime > 2.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[7], false);
                KyUtil.SetVisibleWithChildren(mMoji[8], false);
                KyUtil.SetVisibleWithChildren(mEffect[3], false);
                KyUtil.SetVisibleWithChildren(mArm[0], false);

                KyUtil.SetVisibleWithChildren(mFather[4], false);

                // Reuses father1 from the opening steps as the closing father frame.
                KyUtil.SetVisibleWithChildren(mFather[1], true);
                KyUtil.SetVisibleWithChildren(mMoji[9], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 27)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[9], false);

                KyUtil.SetVisibleWithChildren(mMother[3], false);

                KyUtil.SetVisibleWithChildren(mMother[4], true);

                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 28)
        {
            if (mElapsedTime > 1.5f)
            {
                // Shows only mMoji[11]. Step 14 on the other path shows both 11 and 12.
                KyUtil.SetVisibleWithChildren(mMoji[11], true);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }
        else if (mState.Sequence == 29)
        {
            if (mElapsedTime > 5f)
            {
                GameObject[] objects = GameObject.FindGameObjectsWithTag("KyCondition");
                foreach (GameObject deleteobj in objects)
                    Object.Destroy(deleteobj);
                CommandManager.MoveFrame(10000, 99);
                mState.Sequence++;
                mElapsedTime = 0;
            }
        }

        // Always returns 0; only the side effects matter here.
        return 0;
    }


    /// <summary>
    /// Yomanai state function. Sequence 0 reacts to the stand and sit flags, and sequence 1 plays
    /// the outcome after the camera is taken. The 23-second cap on mTimeOut ends the scene early if
    /// sequence 1 has not finished.
    /// </summary>
    int YomanaiMode()
    {
        mTimeOut += DeltaTime;

        // Hard limit that ends the scene whatever the sequence is. The state function is cleared
        // before MoveFrame.
        if (mTimeOut > 23f)
        {
            GameObject[] objects = GameObject.FindGameObjectsWithTag("KyCondition");
            foreach (GameObject deleteobj in objects)
                Object.Destroy(deleteobj);

            mState.ChangeState(null);
            CommandManager.MoveFrame(10000, 99);

            return 0;
        }

        if (mState.Sequence == 0)
        {
            // While standing, from 0.7 to 1.4 seconds father2 and arm1 show and
            // IsFatherTryToCatchCamera is set. After 1.4 seconds the camera is hidden, father7
            // shows, input stops and Sequence becomes 1.
            if (IsOmaeStandUp)
            {
                mElapsedTime += DeltaTime;
                
                if (mElapsedTime > 1.4f)
                {
                    KyUtil.SetVisibleWithChildren(mFather[2], false);
                    KyUtil.SetVisibleWithChildren(mArm[0], false);
                    KyUtil.SetVisibleWithChildren(mCamera, false);
                    KyUtil.SetVisibleWithChildren(mFather[7], true);

                    mElapsedTime = 0;
                    mState.Sequence++;
                    IsEndInputAction = true;
                }
                else if (mElapsedTime > 0.7f)
                {
                    KyUtil.SetVisibleWithChildren(mFather[0], false);
                    KyUtil.SetVisibleWithChildren(mFather[2], true);
                    KyUtil.SetVisibleWithChildren(mArm[0], true);
                    IsFatherTryToCatchCamera = true;
                }
            }
            else if (IsOmaeSitDown)
            {
                mElapsedTime += DeltaTime;
                if (mElapsedTime > 0.3f)
                {
                    KyUtil.SetVisibleWithChildren(mFather[0], true);
                    KyUtil.SetVisibleWithChildren(mFather[2], false);
                    KyUtil.SetVisibleWithChildren(mArm[0], false);
                    IsOmaeSitDown = false;
                }
            }
        }
        else if (mState.Sequence == 1)
        {
            // Logs the sequence on every frame of step 1.
            DebugUtil.Log(" *** mState.Sequence :" + mState.Sequence );
            mElapsedTime += DeltaTime;
            
            // Three seconds after the catch, IsFatherSuccess is set and the scene ends. That makes
            // MakeResult give 0 in Yomanai mode.
            if (mElapsedTime > 3f)
            {
                IsFatherSuccess = true;
                
                mState.ChangeState(null);               
                GameObject[] objects = GameObject.FindGameObjectsWithTag("KyCondition");
                foreach (GameObject deleteobj in objects)
                    Object.Destroy(deleteobj);
                CommandManager.MoveFrame(10000, 99);

               
            }
            else if (mElapsedTime > 0.7f)
            {
                // Between 0.7 and 3 seconds this branch runs every frame. The swaps repeat
                // harmlessly, and ForPlayOneShot keeps the sound to a single play.
                KyUtil.SetVisibleWithChildren(mFather[7], false);
                KyUtil.SetVisibleWithChildren(mFather[6], true);
                if (ForPlayOneShot)
                {
                    elem.Play("jgl_success2", false, 1f, 1f, 1f);
                    ForPlayOneShot = false;
                }
                
            }

        }
        return 0;
    }


    
    /// <summary>
    /// Called by UpdateCore when a drag raises omae to index 3. The count grows in both modes, but
    /// the stand flags are set only in Yomanai mode.
    /// </summary>
    public void OmaeStandUp()
    {
        OmaeStandUpCount++;
        if (GameEngine.GameMode == KyConst.GameMode.Yomanai ) { 
            IsOmaeStandUp = true;
            IsOmaeSitDown = false;
        }
    }

    /// <summary>
    /// Sets the sit flags in any mode. It is called for a downward drag and for the 3-second forced
    /// sit.
    /// </summary>
    public void OmaeSitDown()
    {
        IsOmaeStandUp = false;
        IsOmaeSitDown = true;
    }

    /// <summary>
    /// Writes "result" for the current mode. In Normal mode, mJudgment 0 gives 0, which covers a
    /// stand-up before step 5. After step 5 the stand-up count gives the result, up to 3. For
    /// example, counts 0, 1, 2 and 5 give 0, 1, 2 and 3.
    /// </summary>
    public void MakeResult()
    {
        if (GameEngine.GameMode == KyConst.GameMode.Normal)
        {
            if (mJudgment == 0) CommandManager.SetVariable("result", 0f);
            if (mJudgment == 1)
            {
                if (OmaeStandUpCount >= 3)
                {
                    CommandManager.SetVariable("result", 3f);
                }
                else if (OmaeStandUpCount >= 2)
                {
                    CommandManager.SetVariable("result", 2f);
                }
                else if (OmaeStandUpCount >= 1)
                {
                    CommandManager.SetVariable("result", 1f);
                }
                else
                {
                    CommandManager.SetVariable("result", 0f);
                }
            }
        }
        else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
        {
            // Logs the stand-up count.
            DebugUtil.Log("OmaeStandUpCount : "+OmaeStandUpCount);

            // Checked in priority order: a finished catch gives 0, and never reaching for the
            // camera gives 1.
            if (IsFatherSuccess)
            {
                CommandManager.SetVariable("result", 0f);
            }
            else if (!IsFatherTryToCatchCamera)
            {
                CommandManager.SetVariable("result", 1f);
            }
            else
            {
                // This branch needs IsFatherTryToCatchCamera. That flag is set only while
                // IsOmaeStandUp is true, and IsOmaeStandUp is set only by OmaeStandUp, so the
                // count here is at least 1. Three or more gives 3, one or two gives 2.
                if (OmaeStandUpCount >= 3)
                {
                    CommandManager.SetVariable("result", 3f);
                }
                else if (OmaeStandUpCount >= 1)
                {
                    CommandManager.SetVariable("result", 2f);
                }
               
            }
        
          
        
        }
        
    }


  
}
