/*
 * Plays a scripted ribbon cut. OnStartCutting starts StateCutting, which snips once, holds for 1.6
 * s and hands over to StateConfused. That long timed routine alternates two face sprites and snips
 * three more times without effect. At sequence 18 it stops all audio, plays the success sound and
 * replaces the ribbon with cut pieces in two steps. From that moment mTimer counts up while
 * StateConfused remains current. Timer exposes this count to KyCutribbon2Dama, which samples it
 * when its pull starts. UpdateCore advances the current state through mState.Execute each frame.
 */
using UnityEngine;

public class KyCutribbon2CenterMan : KyScriptObject
{
    //-------------------------------------------------------------------------
    // Fields

    // Child objects.
    GameObject mScissors1;
    /// <summary>
    /// This object and mScissors1 are two sprites of the same scissors. Every snip hides mScissors1
    /// and shows this one, and a later step swaps them back.
    /// </summary>
    GameObject mScissors2;
    GameObject mCutribbon1;
    GameObject mCutribbon2;
    /// <summary>
    /// Both faces are created in StateConfused sequence 0 but only the left is shown then; later
    /// steps swap which one is visible.
    /// </summary>
    GameObject mConfusedFaceL;   // 困り顔(左目)
    GameObject mConfusedFaceR;   // 困り顔(右目)

    // Internal state variables.
    float mElapsedTime;
    /// <summary>
    /// Seconds since the ribbon was cut at StateConfused sequence 18. It reads 0 until then,
    /// because StateCutting clears it and it only counts while mTimerEnable is true.
    /// </summary>
    float mTimer;
    /// <summary>
    /// Turned on only at sequence 18, so time before the cut is never counted.
    /// </summary>
    bool mTimerEnable;

    // State manager.
    KyStateManager mState = new KyStateManager();

    //-------------------------------------------------------------------------
    // Override implementations.

    protected override void Start()
    {
        base.Start();

        // Get child objects.
        mScissors1 = KyUtil.FindSibling(gameObject, "scissors2");
        // Found by name among the siblings; its position is set when StateCutting first shows it,
        // and later snips reuse that position.
        mScissors2 = KyUtil.FindSibling(gameObject, "scissors2_");

        // Initialize state variables.
        mElapsedTime = 0.0f;

        // Initialize state.
        mState.ChangeState(null);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    //-------------------------------------------------------------------------
    // States.

    // State.
    int StateCutting()
    {
        mElapsedTime += DeltaTime;

        // The first snip happens on the first frame: the sound plays, the scissors swap, and
        // elapsed time restarts so the 1.6 s hold is measured from here.
        if (mState.Sequence == 0)
        {
            KyAudioManager.Instance.PlayOneShot("se_cut");
            KyUtil.SetVisibleWithChildren(mScissors1, false);
            mScissors2.transform.localPosition = new Vector3(-16, -83, 8);
            KyUtil.SetVisibleWithChildren(mScissors2, true);

            mElapsedTime = 0.0f;

            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 1.6f)
            {
                KyUtil.SetVisibleWithChildren(mScissors2, false);
                KyUtil.SetVisibleWithChildren(mScissors1, true);

                mElapsedTime = 0.0f;
                // Clears and pauses the timer before StateConfused starts, so Timer reads 0 until
                // the ribbon is actually cut.
                mTimer = 0;
                mTimerEnable = false;

                // mElapsedTime was reset just above, so StateConfused's 3 s wait at sequence 0
                // starts from zero.
                mState.ChangeState(StateConfused);
            }
        }

        return 0;
    }

    // State.
    int StateConfused()
    {
        mElapsedTime += DeltaTime;

        // Counted before the sequence checks, so the timer keeps running after the last sequence
        // for as long as StateConfused remains the current state.
        if (mTimerEnable)
        {
            mTimer += DeltaTime;
        }

        // Each step waits for its delay and then resets mElapsedTime, so delays add up with any
        // overshoot discarded. Example: the cut at sequence 18 comes at least 3.0 + 0.3 + 17 × 1.0
        // = 20.3 s after entering this state. Adding the 1.6 s hold in StateCutting, that is 21.9
        // s after OnStartCutting.
        if (mState.Sequence == 0)
        {
            if (mElapsedTime >= 3.0f)
            {
                mConfusedFaceL = CommandManager.CreateKyObject("facel", "cutribbon/cutribbon2_00_05");
                mConfusedFaceL.transform.localPosition = new Vector3(0, 50, 0);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);
                // Only the left face is made visible; the right one is first shown at sequence 2.
                mConfusedFaceR = CommandManager.CreateKyObject("facer", "cutribbon/cutribbon2_00_04");
                mConfusedFaceR.transform.localPosition = new Vector3(0, 50, 0);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 0.3f)
            {
                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                // First of three snips, at sequences 3, 5 and 13. Each plays se_cut and shows
                // mScissors2 for 1 s; none of them touches the ribbon.
                KyAudioManager.Instance.PlayOneShot("se_cut");
                KyUtil.SetVisibleWithChildren(mScissors1, false);
                KyUtil.SetVisibleWithChildren(mScissors2, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 4)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mScissors2, false);
                KyUtil.SetVisibleWithChildren(mScissors1, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyAudioManager.Instance.PlayOneShot("se_cut");
                KyUtil.SetVisibleWithChildren(mScissors1, false);
                KyUtil.SetVisibleWithChildren(mScissors2, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 6)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mScissors2, false);
                KyUtil.SetVisibleWithChildren(mScissors1, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 7)
        {
            if (mElapsedTime >= 1.0f)
            {
                // Faces then alternate every second through sequences 7 to 12 and 15 to 18, with
                // the snip at 13 and its 1 s hold at 14 in between.
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 8)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 9)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 10)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 11)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 12)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 13)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyAudioManager.Instance.PlayOneShot("se_cut");
                KyUtil.SetVisibleWithChildren(mScissors1, false);
                KyUtil.SetVisibleWithChildren(mScissors2, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 14)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mScissors2, false);
                KyUtil.SetVisibleWithChildren(mScissors1, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 15)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 16)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 17)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 18)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                // The successful snip. Audio is stopped before se_cut and the success jingle play.
                // ribbon2 is destroyed and replaced by a first pair of cut pieces, and the timer
                // restarts from zero and starts counting.
                KyAudioManager.Instance.StopAll();
                KyAudioManager.Instance.PlayOneShot("se_cut");
                KyAudioManager.Instance.PlayOneShot("jgl_success1");
                KyUtil.SetVisibleWithChildren(mScissors1, false);
                KyUtil.SetVisibleWithChildren(mScissors2, true);

                Object.Destroy(KyUtil.FindSibling(gameObject, "ribbon2"));

                mCutribbon1 = CommandManager.CreateKyObject("cutribbon5_", "cutribbon/cutribbon_01_05");
                mCutribbon1.transform.localPosition = new Vector3(-70, -122, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon1, true);
                mCutribbon2 = CommandManager.CreateKyObject("cutribbon6_", "cutribbon/cutribbon_01_07");
                mCutribbon2.transform.localPosition = new Vector3(5, -95, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon2, true);

                mElapsedTime = 0.0f;
                // From here Timer measures time since the cut; KyCutribbon2Dama copies it when its
                // pull starts.
                mTimer = 0;
                mTimerEnable = true;

                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 19)
        {
            if (mElapsedTime >= 0.1f)
            {
                // 0.1 s after the cut, flower2 is lifted 3 units on y. The first pair of pieces is
                // replaced by a second pair, using the same names, images and positions that
                // KyCutribbon1Cut uses for its second step.
                GameObject flower2 = KyUtil.FindSibling(gameObject, "flower2");
                flower2.transform.localPosition = new Vector3(flower2.transform.localPosition.x,
                                                              flower2.transform.localPosition.y + 3,
                                                              flower2.transform.localPosition.z);
                Object.Destroy(mCutribbon1);
                mCutribbon1 = CommandManager.CreateKyObject("cutribbon5", "cutribbon/cutribbon_01_02");
                mCutribbon1.transform.localPosition = new Vector3(-100, -143, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon1, true);
                Object.Destroy(mCutribbon2);
                mCutribbon2 = CommandManager.CreateKyObject("cutribbon6", "cutribbon/cutribbon_01_08");
                mCutribbon2.transform.localPosition = new Vector3(10, -98, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon2, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 20)
        {
            // mScissors2 stays shown for at least 0.1 + 1.0 = 1.1 s after the cut before the
            // scissors swap back.
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mScissors2, false);
                KyUtil.SetVisibleWithChildren(mScissors1, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 21)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 22)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 23)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 24)
        {
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mConfusedFaceR, false);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }

        // After sequence 24 no branch matches. The state idles with the left face shown, but the
        // timer at the top keeps counting.
        return 0;
    }

    //-------------------------------------------------------------------------
    // External interfaces.
 
    public void OnStartCutting()
    {
        // Unconditional: it switches to StateCutting whatever state is running, including partway
        // through StateConfused.
        mState.ChangeState(StateCutting);
    }

    // Property: Timer
    public float Timer
    {
        // 0 before the cut, then the seconds elapsed since the cut at sequence 18.
        get { return mTimer; }
    }
}
