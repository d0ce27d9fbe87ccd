/*
 * Scripts an elevator ending from two components that must sit on the same GameObject, because
 * each finds the other with GetComponent. KyElevator1Omae times how long the "omaemove" variable
 * stays at 1. When told to begin, it freezes that time, tweens the omae sibling and switches
 * KyElevator1 into StateEnding2. KyElevator1 idles until an outside call starts either
 * StateWaitingOmaeAction or StateEnding2, and both paths end in StateEnding1. StateEnding1 plays
 * the door and music, turns the frozen time into a "result" variable, and jumps to frame 2000.
 */
using UnityEngine;
using System;
using JsonFx.Json;

public class KyElevator1 : KyScriptObject
{
    private float mElapsedTime;
    private GameObject mKidsFront;
    private GameObject mKidsCrying;
    private KyStateManager mState = new KyStateManager();

    protected override void Start()
    {
        base.Start();

        // Sibling objects are looked up once here. "kids" and the door objects are instead looked
        // up again each time they are needed.
        mKidsFront = KyUtil.FindSibling(this.gameObject, "kidsfront");
        mKidsCrying = KyUtil.FindSibling(this.gameObject, "kidscrying");
        // Starts with no state, so UpdateCore does nothing until OnWaitingOmaeAction or
        // OnChangeStateEnding2 is called.
        mState.ChangeState(null);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    /// <summary>
    /// Swaps the kids sprite for kidsfront once its tween has ended and at least 1 s has passed
    /// since the call. After 2 s more it shows kidscrying. After 4 s more it removes both goals,
    /// tweens the crying kids away over 3 s and moves to StateEnding1.
    /// </summary>
    private int StateWaitingOmaeAction()
    {
        mElapsedTime += DeltaTime;
        if (mState.Sequence == 0)
        {
            GameObject kids = KyUtil.FindSibling(this.gameObject, "kids");
            if (kids.GetComponent<KyTweener>() == null)
            {
                // The timer keeps running while the kids tween, so if the tween lasts over 1 s the
                // swap happens as soon as the tween ends.
                if (mElapsedTime >= 1.0f)
                {
                    mKidsFront.transform.localPosition = kids.transform.localPosition;
                    KyUtil.SetVisibleWithChildren(mKidsFront, true);
                    UnityEngine.Object.Destroy(kids);

                    mElapsedTime = 0.0f;
                    mState.Sequence++;
                }
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 2.0f)
            {
                KyUtil.SetVisibleWithChildren(mKidsFront, false);
                mKidsCrying.transform.localPosition = mKidsFront.transform.localPosition;
                KyUtil.SetVisibleWithChildren(mKidsCrying, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 4.0f)
            {
                GameObject goal1 = CommandManager.Find("goal1");
                GameObject goal2 = CommandManager.Find("goal2");
                UnityEngine.Object.Destroy(goal1);
                UnityEngine.Object.Destroy(goal2);

                // Subtracting 20 from z changes draw depth before the tween starts. The tween
                // begins from this adjusted position.
                mKidsCrying.transform.localPosition = mKidsCrying.transform.localPosition - new Vector3(0.0f, 0.0f, 20.0f);
                KyTweener tweener2 = mKidsCrying.AddComponent<KyTweener>();
                tweener2.IgnoreZ = false;
                tweener2.AutoDestroy = true;
                tweener2.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener2.StartPosition = mKidsCrying.transform.localPosition;
                tweener2.EndPosition = new Vector3(300.0f, -300.0f, -80.0f);
                tweener2.Duration = 3.0f;
                tweener2.UseScriptTime = true;

                KyAudioManager.Instance.Play("se_move7", true);

                mElapsedTime = 0.0f;
                mState.ChangeState(StateEnding1);
            }
        }

        return 0;
    }

    /// <summary>
    /// Four steps wait 1.0, 0.5, 0.8 and 1.5 s in turn, so the result is set about 3.8 s after
    /// entering this state.
    /// </summary>
    private int StateEnding1()
    {
        mElapsedTime += DeltaTime;
        if (mState.Sequence == 0)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(this.gameObject, "openingdoor"), true);
                KyAudioManager.Instance.PlayOneShot("se_dooropen2");

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 0.5f)
            {
                KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(this.gameObject, "openingdoor"), false);
                KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(this.gameObject, "closeddoor"), true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.80f)
            {
                KyAudioManager.Instance.Play("bgm_e_elevator", true);

                KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(this.gameObject, "1"), false);
                GameObject ending2 = KyUtil.FindSibling(this.gameObject, "2");
                ending2.transform.localPosition = new Vector3(-150.0f, 228.0f, 1.0f);
                KyUtil.SetVisibleWithChildren(ending2, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 1.5f)
            {
                // Reads the omae component's timer, which stopped counting once OnBeginOmaeMove
                // switched it out of StateCheckTimer.
                float elapsedTime = GetComponent<KyElevator1Omae>().ElapsedTime;
                // In Normal mode a shorter time scores higher. For example, 2.4 s falls in [1, 3)
                // and gives 2, while 6 s gives 0.
                if (GameEngine.GameMode == KyConst.GameMode.Normal)
                {
                    if (elapsedTime < 1.0f)
                    {
                        CommandManager.SetVariable("result", 3.0f);
                    }
                    else if (elapsedTime >= 1.0f && elapsedTime < 3.0f)
                    {
                        CommandManager.SetVariable("result", 2.0f);
                    }
                    else if (elapsedTime >= 3.0f && elapsedTime < 5.0f)
                    {
                        CommandManager.SetVariable("result", 1.0f);
                    }
                    else
                    {
                        CommandManager.SetVariable("result", 0.0f);
                    }
                }
                else
                {
                    // In other modes the scale is reversed, and 3 is preset as the value for times
                    // of 5 s or more. For example, 2.4 s gives 1, and 0.5 s gives 0.
                    CommandManager.SetVariable("result", 3.0f);
                    if (elapsedTime < 1.0f)
                    {
                        CommandManager.SetVariable("result", 0.0f);
                    }
                    else if (elapsedTime >= 1.0f && elapsedTime < 3.0f)
                    {
                        CommandManager.SetVariable("result", 1.0f);
                    }
                    else if (elapsedTime >= 3.0f && elapsedTime < 5.0f)
                    {
                        CommandManager.SetVariable("result", 2.0f);
                    }
                }

                CommandManager.MoveFrame(2000, 0);
                mState.ChangeState(null);
            }
        }

        return 0;
    }

    /// <summary>
    /// Waits until omae has no tweener, then shows kidsfront at a fixed spot and destroys the kids
    /// and kidscrying siblings. After 1.5 s it goes to StateEnding1.
    /// </summary>
    private int StateEnding2()
    {
        mElapsedTime += DeltaTime;
        if (mState.Sequence == 0)
        {
            if (KyUtil.FindSibling(this.gameObject, "omae").GetComponent<KyTweener>() == null)
            {
                mKidsFront.transform.localPosition = new Vector3(8.0f, 27.0f, 85.0f);
                UnityEngine.Object.Destroy(KyUtil.FindSibling(this.gameObject, "kids"));
                // After this, mKidsCrying refers to a destroyed object, so StateWaitingOmaeAction
                // must not be restarted.
                UnityEngine.Object.Destroy(KyUtil.FindSibling(this.gameObject, "kidscrying"));
                KyUtil.SetVisibleWithChildren(mKidsFront, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 1.5f)
            {
                mElapsedTime = 0.0f;
                mState.ChangeState(StateEnding1);
            }
        }

        return 0;
    }

    /// <summary>
    /// Resets the timer so that the first delay of the new state counts from this call.
    /// </summary>
    public void OnWaitingOmaeAction()
    {
        mElapsedTime = 0.0f;
        mState.ChangeState(StateWaitingOmaeAction);
    }

    /// <summary>
    /// Called from KyElevator1Omae, and it replaces whichever state was running, including
    /// StateWaitingOmaeAction partway through.
    /// </summary>
    public void OnChangeStateEnding2()
    {
        mElapsedTime = 0.0f;
        mState.ChangeState(StateEnding2);
    }

}

public class KyElevator1Omae : KyScriptObject
{
    private float mElapsedTime;
    private GameObject mOmae;

    private KyStateManager mState = new KyStateManager();
    protected override void Start()
    {
        base.Start();

        mOmae = KyUtil.FindSibling(this.gameObject, "omae");
        mState.ChangeState(StateCheckTimer);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    /// <summary>
    /// Counts only a continuous run of frames with "omaemove" equal to 1; any other value resets
    /// the count to zero.
    /// </summary>
    private int StateCheckTimer()
    {
        if (CommandManager.GetVariable("omaemove") == 1.0f)
        {
            mElapsedTime += DeltaTime;
        }
        else
        {
            mElapsedTime = 0.0f;
        }

        return 0;
    }

    /// <summary>
    /// Step 0 tweens omae to (85, 110, 2) over 1 s and hands KyElevator1 to StateEnding2. Step 1
    /// waits for that tween to end, then tweens omae on to (175, 5, 2). Step 2 waits for the second
    /// tween to end, stops the first audio element and clears the state.
    /// </summary>
    private int StateOmaeMove()
    {
        if (mState.Sequence == 0)
        {
            KyTweener tweener = mOmae.AddComponent<KyTweener>();
            tweener.IgnoreZ = false;
            tweener.AutoDestroy = true;
            tweener.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener.StartPosition = mOmae.transform.localPosition;
            tweener.EndPosition = new Vector3(85.0f, 110.0f, 2.0f);
            tweener.Duration = 1.0f;
            tweener.UseScriptTime = true;

            GetComponent<KyElevator1>().OnChangeStateEnding2();
            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            if (mOmae.GetComponent<KyTweener>() == null)
            {
                KyTweener tweener = mOmae.AddComponent<KyTweener>();
                tweener.IgnoreZ = false;
                tweener.AutoDestroy = true;
                tweener.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener.StartPosition = mOmae.transform.localPosition;
                tweener.EndPosition = new Vector3(175.0f, 5.0f, 2.0f);
                tweener.Duration = 1.0f;
                tweener.UseScriptTime = true;

                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mOmae.GetComponent<KyTweener>() == null)
            {
                KyAudioElement audio = KyAudioManager.Instance.AudioElements[0];
                audio.Stop(0.0f);

                mState.ChangeState(null);
            }
        }

        return 0;
    }

    /// <summary>
    /// Leaving StateCheckTimer here freezes mElapsedTime at its current value, which StateEnding1
    /// later reads.
    /// </summary>
    public void OnBeginOmaeMove()
    {
        KyAudioManager.Instance.Play("se_move7", true);
        mState.ChangeState(StateOmaeMove);
    }

    public float ElapsedTime
    {
        get { return mElapsedTime; }
    }
}
