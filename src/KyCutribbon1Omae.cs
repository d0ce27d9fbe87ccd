/*
 * Animates a second figure's reaction to the cutting event. OnStartCutting runs StateCutting,
 * which waits 1.6 s and then reads IsCut from the KyCutribbon1Cut component on the same
 * GameObject. If the ribbon was cut the state ends. Otherwise StateConfused plays a long timed
 * routine that alternates two face sprites and, partway through, sets the shared "enablecutting"
 * variable to 2, so a later attempt in KyCutribbon1Cut both cuts and plays the success sound.
 * KyCutribbon1Cut calls OnShowingConfusedFace, which switches to a state that creates one
 * confused-face sprite. UpdateCore drives whichever state is current through mState.Execute.
 */
using UnityEngine;
using JsonFx.Json;

public class KyCutribbon1Omae : KyScriptObject
{
    //-------------------------------------------------------------------------
    // Fields

    // Child objects.
    GameObject mConfusedFaceL;   // 困り顔(左目)
    /// <summary>
    /// This field and mConfusedFaceL are created in StateConfused sequence 0 and then shown one at
    /// a time. StateShowingConfusedFace also writes its own sprite into mConfusedFaceL, overwriting
    /// that reference.
    /// </summary>
    GameObject mConfusedFaceR;   // 困り顔(右目)

    // Internal state variables.
    float mElapsedTime;

    // State manager.
    KyStateManager mState = new KyStateManager();

    //-------------------------------------------------------------------------
    // Override implementations.

    protected override void Start()
    {
        base.Start();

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
    // Private methods.

    // StateCutting.
    int StateCutting()
    {
        // Accumulated before the sequence checks, so it includes the frame that entered the state;
        // sequence 0 then discards that by resetting to zero.
        mElapsedTime += DeltaTime;

        if (mState.Sequence == 0)
        {
            mElapsedTime = 0.0f;
            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            // 1.6 s after sequence 0 the cut result is read once. A cut ends this component's
            // work; no cut starts the confused routine.
            if (mElapsedTime >= 1.6f)
            {
                if (GetComponent<KyCutribbon1Cut>().IsCut)
                {
                    mState.ChangeState(null);
                }
                else
                {
                    // Reset before switching, because StateConfused does no reset on entry and its
                    // 3 s wait at sequence 0 must start from zero.
                    mElapsedTime = 0;
                    mState.ChangeState(StateConfused);
                }
            }
        }

        return 0;
    }

    // State.
    int StateConfused()
    {
        mElapsedTime += DeltaTime;

        // Each step waits for its own delay and then resets mElapsedTime, so overshoot from a long
        // frame is discarded and the delays simply add up. Example: the enablecutting change at
        // sequence 17 comes at least 3.0 + 0.3 + 16 × 1.0 = 19.3 s after entering this state.
        // Counting the 1.6 s in StateCutting, that is 20.9 s after OnStartCutting.
        if (mState.Sequence == 0)
        {
            if (mElapsedTime >= 3.0f)
            {
                mConfusedFaceL = CommandManager.CreateKyObject("facel", "cutribbon/cutribbon1_02_05");
                mConfusedFaceL.transform.localPosition = new Vector3(0, 52, 0);
                KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);
                // Only the left sprite is made visible here; the right one is first shown at
                // sequence 2.
                mConfusedFaceR = CommandManager.CreateKyObject("facer", "cutribbon/cutribbon1_02_04");
                mConfusedFaceR.transform.localPosition = new Vector3(0, 52, 0);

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

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 4)
        {
            // Sequences 4 to 6 are plain 1 s pauses that keep the left face showing; swapping
            // resumes at sequence 7.
            if (mElapsedTime >= 1.0f)
            {
                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime >= 1.0f)
            {
                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 6)
        {
            if (mElapsedTime >= 1.0f)
            {
                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 7)
        {
            if (mElapsedTime >= 1.0f)
            {
                // From here the faces swap every second through sequence 12, ending on the left
                // face.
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
            // Two more 1 s pauses with the left face showing, before swapping resumes at sequence
            // 15.
            if (mElapsedTime >= 1.0f)
            {
                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 14)
        {
            if (mElapsedTime >= 1.0f)
            {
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

                // Written while the faces keep alternating. KyCutribbon1Cut reads this value: any
                // nonzero value permits the cut, and 2 adds the success sound there.
                CommandManager.SetVariable("enablecutting", 2.0f);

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

                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 19)
        {
            // The only 0.1 s step in this routine. With it, the whole routine lasts at least 3.0 +
            // 0.3 + 22 × 1.0 + 0.1 = 25.4 s.
            if (mElapsedTime >= 0.1f)
            {
                mElapsedTime = 0.0f;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 20)
        {
            if (mElapsedTime >= 1.0f)
            {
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

        // After sequence 24 no branch matches, so the state stays current but does nothing,
        // leaving the left face shown.
        return 0;
    }

    // StateShowingConfuidFace
    int StateShowingConfusedFace()
    {
        // Creates the sprite on the first run. Sequence 1 has no branch, so the state then idles
        // with the sprite displayed; no timer is used here.
        if (mState.Sequence == 0)
        {
            mConfusedFaceL = CommandManager.CreateKyObject("confusedface", "cutribbon/confusedOmae");
            mConfusedFaceL.transform.localPosition = new Vector3(0, 52, 0);
            KyUtil.SetVisibleWithChildren(mConfusedFaceL, true);

            mState.Sequence++;
        }

        return 0;
    }

    //-------------------------------------------------------------------------
    // External interfaces.

    public void OnStartCutting()
    {
        // Unconditional, unlike KyCutribbon1Cut.OnStartEvent: it switches to StateCutting whatever
        // state is running.
        mState.ChangeState(StateCutting);
    }

    public void OnShowingConfusedFace()
    {
        // Called by KyCutribbon1Cut once a cut has happened and enablecutting reads 1; it replaces
        // any running state, including StateConfused.
        mState.ChangeState(StateShowingConfusedFace);
    }

}
