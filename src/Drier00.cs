/*
 * Drives two looping dryer-scene animations by swapping the visibility and position of separately
 * created sprites each frame. KyDrierDrops cycles four drop sprites in fixed 0.1 s steps around
 * its own position. KyDrierWaitingMen builds two figures (body, hand, and a drops host) and tweens
 * them into place. It then waits for a flag and shifts everything one slot forward, adding a third
 * hand. Finally it loops a hand-pose animation until OnCrash stops it. Both classes run their
 * steps through a KyStateManager, whose Sequence counter each state method reads and advances.
 * Each state method is driven by UpdateCore calling Execute every frame.
 */
using UnityEngine;
using System;
using JsonFx.Json;

public class KyDrierDrops : KyScriptObject
{
    /// <summary>
    /// Seconds since the last step change; it is reset to zero on every step, so each step measures
    /// its own delay.
    /// </summary>
    private float mElapsedTime;
    private GameObject mDrop1;
    private GameObject mDrop2;
    private GameObject mDrop3;
    private GameObject mDrop4;
    private KyStateManager mState = new KyStateManager();

    /// <summary>
    /// Creates the four drop sprites and places them at this object's local position, then starts
    /// the looping StateRun. The sprites are separate objects, not this one, so OnDestroy must
    /// remove them.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Prefixing with this object's name gives each KyDrierDrops instance its own set of sprite
        // names when several exist at once.
        mDrop1 = CommandManager.CreateKyObject(this.name + "drop1", "drier/drier_07_07");
        mDrop1.transform.localPosition = this.transform.localPosition;

        mDrop2 = CommandManager.CreateKyObject(this.name + "drop2", "drier/drier_07_17");
        mDrop2.transform.localPosition = this.transform.localPosition;

        mDrop3 = CommandManager.CreateKyObject(this.name + "drop3", "drier/drier_07_15");
        mDrop3.transform.localPosition = this.transform.localPosition;

        mDrop4 = CommandManager.CreateKyObject(this.name + "drop4", "drier/drier_07_12");
        mDrop4.transform.localPosition = this.transform.localPosition;

        mElapsedTime = 0.0f;
        mState.ChangeState(StateRun);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    /// <summary>
    /// Runs one animation cycle of nine steps: step 0 fires at once, and steps 1 to 8 each wait at
    /// least 0.1 s, so a full loop takes about 0.8 s before returning to step 0. The four sprites
    /// are reused across three falling columns at x offsets 0, 20 and 13. For example, mDrop4 falls
    /// to y -150 and -230 in the first column, then jumps to (20, -190) and later to (13, -130) and
    /// (13, -200).
    /// </summary>
    private int StateRun()
    {
        // Time is added before the step checks. Because each step resets it to zero, any overshoot
        // past 0.1 s is dropped rather than carried into the next step.
        mElapsedTime += base.DeltaTime;
        // Step 0 does not wait; it shows the first drop as soon as the cycle restarts.
        if (mState.Sequence == 0)
        {
            KyUtil.SetVisibleWithChildren(mDrop1, true);
            mElapsedTime = 0.0f;
            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mDrop1, false);
                // Offsets are added to this object's current local position on every step, so the
                // drops follow the host if it moves, for example while KyDrierWaitingMen tweens
                // it.
                mDrop2.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, -30.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop2, true);
                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mDrop2, false);
                mDrop3.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, -80.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop3, true);

                // mDrop1 is shown again here as the head of the second column while the first
                // column keeps falling.
                mDrop1.transform.localPosition = this.transform.localPosition + new Vector3(20.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mDrop1, true);

                        mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mDrop3, false);
                mDrop4.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, -150.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop4, true);

                mDrop2.transform.localPosition = this.transform.localPosition + new Vector3(20.0f, -35.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop2, true);

                // mDrop1 now starts the third column at x 13, so three columns overlap on screen
                // during steps 3 and 4.
                mDrop1.transform.localPosition = this.transform.localPosition + new Vector3(13.0f, 0.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop1, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 4)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mDrop1, false);
                // mDrop4 is moved but stays shown, so it appears to continue falling in the first
                // column.
                mDrop4.transform.localPosition = this.transform.localPosition + new Vector3(0.0f, -230.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop4, true);

                mDrop3.transform.localPosition = this.transform.localPosition + new Vector3(20.0f, -100.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop3, true);

                mDrop2.transform.localPosition = this.transform.localPosition + new Vector3(13.0f, -25.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop2, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mDrop2, false);
                // The same mDrop4 sprite leaves the first column here and is reused lower in the
                // second column.
                mDrop4.transform.localPosition = this.transform.localPosition + new Vector3(20.0f, -190.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop4, true);

                mDrop3.transform.localPosition = this.transform.localPosition + new Vector3(13.0f, -60.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop3, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 6)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mDrop3, false);

                mDrop4.transform.localPosition = this.transform.localPosition + new Vector3(13.0f, -130.0f, 0.0f);
                KyUtil.SetVisibleWithChildren(mDrop4, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 7)
        {
            if (mElapsedTime >= 0.1f)
            {
                // Step 7 only moves mDrop4, which is still visible, giving the third column one
                // extra fall frame.
                mDrop4.transform.localPosition = this.transform.localPosition + new Vector3(13.0f, -200.0f, 0.0f);
                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 8)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mDrop4, false);
                // mDrop1 is put back at the origin so that step 0 of the next cycle shows it in
                // the right place.
                mDrop1.transform.localPosition = this.transform.localPosition;
                mElapsedTime = 0.0f;
                mState.Sequence = 0;
            }
        }

        return 0;
    }

    /// <summary>
    /// Destroys the four sprites made in Start. KyDrierWaitingMen also calls this directly just
    /// before destroying a drops host.
    /// </summary>
    public void OnDestroy() 
    {
		UnityEngine.Object.Destroy(mDrop1);
        UnityEngine.Object.Destroy(mDrop2);
        UnityEngine.Object.Destroy(mDrop3);
        UnityEngine.Object.Destroy(mDrop4);
    }
}

/// <summary>
/// Three waiting figures, each built as a body (or only a hand) plus a drops object. The drops
/// object is offset from the hand, and every tween moves all parts by the same offsets so that each
/// group moves as one.
/// </summary>
public class KyDrierWaitingMen : KyScriptObject
{
    private float mElapsedTime;
    /// <summary>
    /// Accumulates only while StateWaitingMenEnter idles after the entry tween, and is never reset
    /// here. WaitingTime exposes it.
    /// </summary>
    private float mWaitingTime;
    /// <summary>
    /// Latched by OnChangeStateToMoveMen and read only once the entry tween has finished, so an
    /// earlier call still takes effect then.
    /// </summary>
    private bool mMove;

    private GameObject mMan1;
    private GameObject mMan1Hand;
    private GameObject mMan1Hand2;
    private GameObject mMan1Hand3;
    private GameObject mDrop1;
    private GameObject mMan2;
    private GameObject mMan2Hand;
    private GameObject mDrop2;

    private GameObject mMan3Hand;
    private GameObject mDrop3;

    private KyStateManager mState = new KyStateManager();

    protected override void Start()
    {
        base.Start();

        // The hand sits at body + (56, 17, -1) and the drops at hand + (10, -30, -1); the negative
        // z steps keep each part in front of the one before. The drops hosts are not made visible
        // here.
        mMan1 = CommandManager.CreateKyObject("man1", "drier/drier_07_01");
        mMan1.transform.localPosition = new Vector3(-357.0f, -91.0f, 3);
        KyUtil.SetVisibleWithChildren(mMan1, true);

        mMan1Hand = CommandManager.CreateKyObject("man1hand", "drier/drier_07_02");
        mMan1Hand.transform.localPosition = mMan1.transform.localPosition + new Vector3(56.0f, 17.0f, -1.0f);
        KyUtil.SetVisibleWithChildren(mMan1Hand, true);

        mDrop1 = CommandManager.CreateKyObject("drops1", "drier/drops");
        mDrop1.transform.localPosition = mMan1Hand.transform.localPosition + new Vector3(10.0f, -30.0f, -1.0f);

        mMan2 = CommandManager.CreateKyObject("man2", "drier/drier_07_01");
        mMan2.transform.localPosition = new Vector3(-501.0f, -118.0f, 3);
        KyUtil.SetVisibleWithChildren(mMan2, true);

        mMan2Hand = CommandManager.CreateKyObject("man2hand", "drier/drier_07_02");
        mMan2Hand.transform.localPosition = mMan2.transform.localPosition + new Vector3(56.0f, 17.0f, -1.0f);
        KyUtil.SetVisibleWithChildren(mMan2Hand, true);

        mDrop2 = CommandManager.CreateKyObject("drops2", "drier/drops");
        mDrop2.transform.localPosition = mMan2Hand.transform.localPosition + new Vector3(10.0f, -30.0f, -1.0f);

        mElapsedTime = 0.0f;
        // Starts the looping dryer sound at the same time as the entry state begins.
        mState.ChangeState(StateWaitingMenEnter);

        KyAudioManager.Instance.Play("se_dryer", true);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    /// <summary>
    /// Step 0 waits 2 s, then tweens both groups forward over 1.7 s. Step 1 waits another 1.7 s,
    /// matching the tween, then counts waiting time until mMove is set. At that point it creates
    /// the third hand with its drops and switches to StateWaitingMenMove.
    /// </summary>
    private int StateWaitingMenEnter()
    {
        mElapsedTime += DeltaTime;
        if (mState.Sequence == 0)
        {
            if (mElapsedTime >= 2.0f)
            {
                KyTweener tweener1 = mMan1.AddComponent<KyTweener>();
                tweener1.IgnoreZ = false;
                tweener1.AutoDestroy = true;
                tweener1.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener1.StartPosition = mMan1.transform.localPosition;
                // Man1 moves from (-357, -91) to (-165, -55), and man2 from (-501, -118) to (-309,
                // -82).
                tweener1.EndPosition = new Vector3(-165.0f, -55.0f, 3);
                tweener1.Duration = 1.7f;
                tweener1.UseScriptTime = true;

                KyTweener tweener2 = mMan1Hand.AddComponent<KyTweener>();
                tweener2.IgnoreZ = false;
                tweener2.AutoDestroy = true;
                tweener2.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener2.StartPosition = mMan1Hand.transform.localPosition;
                // The end positions repeat the Start offsets. For man1 the hand ends at (-109,
                // -38, 2) and the drops at (-99, -68, 1), keeping each group rigid.
                tweener2.EndPosition = new Vector3(-165.0f, -55.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f);
                tweener2.Duration = 1.7f;
                tweener2.UseScriptTime = true;

                KyTweener tweener3 = mDrop1.AddComponent<KyTweener>();
                tweener3.IgnoreZ = false;
                tweener3.AutoDestroy = true;
                tweener3.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener3.StartPosition = mDrop1.transform.localPosition;
                tweener3.EndPosition = new Vector3(-165.0f, -55.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f) + new Vector3(10.0f, -30.0f, -1.0f);
                tweener3.Duration = 1.7f;
                tweener3.UseScriptTime = true;

                KyTweener tweener4 = mMan2.AddComponent<KyTweener>();
                tweener4.IgnoreZ = false;
                tweener4.AutoDestroy = true;
                tweener4.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener4.StartPosition = mMan2.transform.localPosition;
                tweener4.EndPosition = new Vector3(-309.0f, -82.0f, 3);
                tweener4.Duration = 1.7f;
                tweener4.UseScriptTime = true;

                KyTweener tweener5 = mMan2Hand.AddComponent<KyTweener>();
                tweener5.IgnoreZ = false;
                tweener5.AutoDestroy = true;
                tweener5.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener5.StartPosition = mMan2Hand.transform.localPosition;
                tweener5.EndPosition = new Vector3(-309.0f, -82.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f);
                tweener5.Duration = 1.7f;
                tweener5.UseScriptTime = true;

                KyTweener tweener6 = mDrop2.AddComponent<KyTweener>();
                tweener6.IgnoreZ = false;
                tweener6.AutoDestroy = true;
                tweener6.UseFlag = KyTweener.UseFlags.UsePosition;
                tweener6.StartPosition = mDrop2.transform.localPosition;
                tweener6.EndPosition = new Vector3(-309.0f, -82.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f) + new Vector3(10.0f, -30.0f, -1.0f);
                tweener6.Duration = 1.7f;
                tweener6.UseScriptTime = true;

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 1.7f)
            {
                // mElapsedTime is not reset in this step, so only mWaitingTime measures how long
                // the men have stood waiting.
                mWaitingTime += DeltaTime;
                if (mMove)
                {
                    mMan3Hand = CommandManager.CreateKyObject("man3hand", "drier/drier_07_02");
                    // Only a hand and drops are created for the third figure, placed at the body
                    // position (-453, -109, 3) plus the usual hand offset.
                    mMan3Hand.transform.localPosition = new Vector3(-453.0f, -109.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f);
                    KyUtil.SetVisibleWithChildren(mMan3Hand, true);

                    mDrop3 = CommandManager.CreateKyObject("drops3", "drier/drops");
                    mDrop3.transform.localPosition = mMan3Hand.transform.localPosition + new Vector3(10.0f, -30.0f, -1.0f);

                    mState.ChangeState(StateWaitingMenMove);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Step 0 moves every group one slot forward. Step 1 waits for man1 to arrive, removes its
    /// drops and switches audio. Steps 2 to 6 then loop man1's hand through three poses: the 1.0 s
    /// holds plus three 0.1 s frames repeat about every 2.3 s until OnCrash clears the state.
    /// </summary>
    private int StateWaitingMenMove()
    {
        mElapsedTime += DeltaTime;

        // Step 0 runs in the first frame with no delay.
        if (mState.Sequence == 0)
        {
            KyTweener tweener1 = mMan1.AddComponent<KyTweener>();
            tweener1.IgnoreZ = false;
            tweener1.AutoDestroy = true;
            tweener1.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener1.StartPosition = mMan1.transform.localPosition;
            // Man1 goes to the front slot (-20, -28). Man2 takes man1's old slot (-165, -55), and
            // the third hand takes man2's old slot (-309, -82).
            tweener1.EndPosition = new Vector3(-20.0f, -28.0f, 3);
            tweener1.Duration = 1.7f;
            tweener1.UseScriptTime = true;

            KyTweener tweener2 = mMan1Hand.AddComponent<KyTweener>();
            tweener2.IgnoreZ = false;
            tweener2.AutoDestroy = true;
            tweener2.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener2.StartPosition = mMan1Hand.transform.localPosition;
            tweener2.EndPosition = new Vector3(-20.0f, -28.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f);
            tweener2.Duration = 1.7f;
            tweener2.UseScriptTime = true;

            KyTweener tweener3 = mDrop1.AddComponent<KyTweener>();
            tweener3.IgnoreZ = false;
            tweener3.AutoDestroy = true;
            tweener3.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener3.StartPosition = mDrop1.transform.localPosition;
            tweener3.EndPosition = new Vector3(-20.0f, -28.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f) + new Vector3(10.0f, -30.0f, -1.0f);
            tweener3.Duration = 1.7f;
            tweener3.UseScriptTime = true;

            KyTweener tweener4 = mMan2.AddComponent<KyTweener>();
            tweener4.IgnoreZ = false;
            tweener4.AutoDestroy = true;
            tweener4.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener4.StartPosition = mMan2.transform.localPosition;
            tweener4.EndPosition = new Vector3(-165.0f, -55.0f, 3);
            tweener4.Duration = 1.7f;
            tweener4.UseScriptTime = true;

            KyTweener tweener5 = mMan2Hand.AddComponent<KyTweener>();
            tweener5.IgnoreZ = false;
            tweener5.AutoDestroy = true;
            tweener5.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener5.StartPosition = mMan2Hand.transform.localPosition;
            tweener5.EndPosition = new Vector3(-165.0f, -55.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f);
            tweener5.Duration = 1.7f;
            tweener5.UseScriptTime = true;

            KyTweener tweener6 = mDrop2.AddComponent<KyTweener>();
            tweener6.IgnoreZ = false;
            tweener6.AutoDestroy = true;
            tweener6.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener6.StartPosition = mDrop2.transform.localPosition;
            tweener6.EndPosition = new Vector3(-165.0f, -55.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f) + new Vector3(10.0f, -30.0f, -1.0f);
            tweener6.Duration = 1.7f;
            tweener6.UseScriptTime = true;

            KyTweener tweener7 = mMan3Hand.AddComponent<KyTweener>();
            tweener7.IgnoreZ = false;
            tweener7.AutoDestroy = true;
            tweener7.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener7.StartPosition = mMan3Hand.transform.localPosition;
            tweener7.EndPosition = new Vector3(-309.0f, -82.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f);
            tweener7.Duration = 1.7f;
            tweener7.UseScriptTime = true;

            KyTweener tweener8 = mDrop3.AddComponent<KyTweener>();
            tweener8.IgnoreZ = false;
            tweener8.AutoDestroy = true;
            tweener8.UseFlag = KyTweener.UseFlags.UsePosition;
            tweener8.StartPosition = mDrop3.transform.localPosition;
            tweener8.EndPosition = new Vector3(-309.0f, -82.0f, 3) + new Vector3(56.0f, 17.0f, -1.0f) + new Vector3(10.0f, -30.0f, -1.0f);
            tweener8.Duration = 1.7f;
            tweener8.UseScriptTime = true;

            mElapsedTime = 0.0f;
            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            // The absence of a KyTweener on mMan1 is taken as the end of its tween, since the
            // tweener is set to AutoDestroy. Only man1 is checked because all tweens share the 1.7
            // s duration.
            if (mMan1.GetComponent<KyTweener>() == null)
            {
                // The drops host's KyDrierDrops is asked to remove its four sprites before the
                // host itself is destroyed. Afterwards mDrop1 refers to a destroyed object, which
                // OnCrash checks for.
                KyDrierDrops script = mDrop1.GetComponent<KyDrierDrops>();
                script.OnDestroy();
                UnityEngine.Object.Destroy(mDrop1);

                // Removes the AudioSource from the audio manager's object if one exists, then
                // plays the dryer sound once.
                if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
                {
                    UnityEngine.Object.Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
                }
                KyAudioManager.Instance.PlayOneShot("se_dryer");

                // Two further hand poses are created at the current hand position but not shown.
                // The following steps toggle which of the three hand sprites is visible.
                mMan1Hand2 = CommandManager.CreateKyObject("man1hand2", "drier/drier_07_03");
                mMan1Hand2.transform.localPosition = mMan1Hand.transform.localPosition;

                mMan1Hand3 = CommandManager.CreateKyObject("man1hand3", "drier/drier_07_04");
                mMan1Hand3.transform.localPosition = mMan1Hand.transform.localPosition;

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mMan1Hand, false);
                KyUtil.SetVisibleWithChildren(mMan1Hand2, true);
                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mMan1Hand2, false);
                KyUtil.SetVisibleWithChildren(mMan1Hand3, true);
                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 4)
        {
            // Step 4 holds the third pose for 1.0 s, then step 5 returns through the middle pose
            // to the first one.
            if (mElapsedTime >= 1.0f)
            {
                KyUtil.SetVisibleWithChildren(mMan1Hand3, false);
                KyUtil.SetVisibleWithChildren(mMan1Hand2, true);
                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mMan1Hand2, false);
                KyUtil.SetVisibleWithChildren(mMan1Hand, true);
                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 6)
        {
            // Step 6 holds the first pose for 1.0 s, then jumps back to step 2 to repeat the hand
            // cycle.
            if (mElapsedTime >= 1.0f)
            {
                mElapsedTime = 0.0f;
                mState.Sequence = 2;
            }
        }

        return 0;
    }

    public void OnChangeStateToMoveMen()
    {
        mMove = true;
    }

    /// <summary>
    /// Stops all state steps first so that no later step touches the destroyed man1 parts. It then
    /// replaces man1's body and hand with a crashed sprite at the same position. Any hand-pose
    /// sprites made by StateWaitingMenMove are left in place.
    /// </summary>
    public void OnCrash()
    {
        mState.ChangeState(null);

        GameObject crashed = CommandManager.CreateKyObject("mancrashed", "drier/drier_07_05");
        crashed.transform.localPosition = mMan1.transform.localPosition;
        KyUtil.SetVisibleWithChildren(crashed, true);

		UnityEngine.Object.Destroy(mMan1);
		UnityEngine.Object.Destroy(mMan1Hand);
        // A destroyed mDrop1 compares equal to null in Unity, so the drops host is moved next to
        // the crashed sprite only if it was not already removed in StateWaitingMenMove.
        if (mDrop1 != null)
        {
            mDrop1.transform.localPosition = crashed.transform.localPosition + new Vector3(91.0f, 83.0f, 0.0f);
        }
    }

    /// <summary>
    /// Stops whichever element sits first in the audio manager's list.
    /// </summary>
    public void OnStopSound()
    {
        KyAudioElement audio = KyAudioManager.Instance.AudioElements[0];
        audio.Stop(0.0f);
    }

    /// <summary>
    /// Seconds spent waiting after the entry tween before the move was triggered; it stays 0 if the
    /// move flag was already set on arrival.
    /// </summary>
    public float WaitingTime
    {
        get { return mWaitingTime; }
    }

}
