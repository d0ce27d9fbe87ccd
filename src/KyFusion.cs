/*
 * Plays a docking sequence that ends in failure. The head piece descends while the legs piece
 * rises. When the head drops below y 42 both snap into place, then the head is tweened into the
 * chest behind a white flash, tweened down, and flown off upward with the legs. Each frame
 * UpdateCore runs the current state method through mState, moving from StateFusion to
 * StateFusionFail to StateFlyingOut, each stepping mState.Sequence. mElapsedTime is shared by
 * every state and zeroed at each step, so each threshold counts from the previous step.
 */
using UnityEngine;

public class KyFusion : KyScriptObject
{
    /// <summary>
    /// Seconds since the last sequence step; every branch that advances Sequence or changes state
    /// zeroes it first.
    /// </summary>
    float mElapsedTime      = 0.0f;
    /// <summary>
    /// Upward speed used only by StateFlyingOut; set to 200 and raised by 10 each frame before use.
    /// </summary>
    int mDelta              = 0;

    GameObject mHead        = null;
    GameObject mLegs        = null;

    GameObject mHeadGrayFire    = null;
    GameObject mLeftGrayFire    = null;
    GameObject mRightGrayFire   = null;
    
    KyStateManager mState   = new KyStateManager();
    
    protected override void Start()
    {
        base.Start();
        
        // Both parts are looked up once here and used by every state, while the fire objects are
        // found by name each time they are moved.
        mHead = KyUtil.FindSibling(gameObject, "head");
        mLegs = KyUtil.FindSibling(gameObject, "legs");
        
        mElapsedTime = 0.0f;
        mState.ChangeState(StateFusion);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    int StateFusion()
    {
        mElapsedTime += DeltaTime;
        
        if (mState.Sequence == 0)
        {
            // From 3.5 s the head descends at 60 units per second, and its fire is kept 55 units
            // below it. With the 7 s cut-off the head travels about 3.5 × 60 = 210 units in this
            // step.
            if (mElapsedTime >= 3.5)
            {
                // 胴体パーツ処理
                mHead.transform.Translate(new Vector3(0, -1.0f * 60.0f, 0) * DeltaTime);

                // gray fire 追加
                KyUtil.FindSibling(gameObject, "headgrayfire").transform.localPosition = mHead.transform.localPosition + new Vector3(0, -55, 1);
            }
            
            // From 5 s the legs also rise at 60 units per second, so both parts move together for
            // the last 2 s, about 120 units of leg travel.
            if (mElapsedTime >= 5.0)
            {
                // 足パーツ処理
                mLegs.transform.Translate(new Vector3(0, 1.0f * 60.0f, 0) * DeltaTime);

                // gray fire 追加
                UpdateGrayFire();
            }
            
            // Checked after the movement blocks, so the frame that crosses 7 s still moves both
            // parts before the step advances.
            if (mElapsedTime >= 7.0)
            {
                mElapsedTime = 0;

                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            // 足パーツ処理
            mLegs.transform.Translate(new Vector3(0, 1.0f * 30.0f, 0) * DeltaTime);

            // gray fire 追加
            UpdateGrayFire();

            // In this one-second step only the legs move, at half speed, adding about 30 units
            // while the head holds still.
            if (mElapsedTime >= 1.0)
            {
                mElapsedTime = 0;

                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            // 胴体パーツ処理
            mHead.transform.Translate(new Vector3(0, -1.0f * 30.0f, 0) * DeltaTime);

            // gray fire 追加
            KyUtil.FindSibling(gameObject, "headgrayfire").transform.localPosition = mHead.transform.localPosition + new Vector3(0, -55, 1);
            
            // 足パーツ処理
            mLegs.transform.Translate(new Vector3(0, 1.0f * 30.0f, 0) * DeltaTime);
            
            // gray fire 追加
            UpdateGrayFire();

            // This step has no time limit: the head and legs close at 30 units per second each
            // until the head's local y falls under 42.
            if (mHead.transform.localPosition.y < 42)
            {
                GameObject.Destroy(KyUtil.FindSibling(gameObject, "headgrayfire"));
                // The head is snapped to y 38 and the legs to 115 below it (38 - 115 = -77), both
                // at z 10. The later states keep the same 115 gap between head and legs.
                mHead.transform.localPosition = new Vector3(mHead.transform.localPosition.x, 38, 10);
                mLegs.transform.localPosition = new Vector3(mLegs.transform.localPosition.x, 38 - 115, 10);
                
                KyAudioManager.Instance.PlayOneShot("se_docking_miss");
                // Called after the snap so the leg fires match the legs' new position.
                UpdateGrayFire();

                mElapsedTime = 0;
                // mElapsedTime is zeroed first, so the fail state's one-second wait counts from
                // this frame.
                mState.ChangeState(StateFusionFail);
            }
        }
        
        return 0;
    }

    int StateFusionFail()
    {
        mElapsedTime += DeltaTime;
        
        if (mState.Sequence == 0)
        {
            // After a one-second pause the head is tweened to the chest object's position.
            if (mElapsedTime >= 1.0)
            {
                // 胴体パーツ処理
                GameObject chest = KyUtil.FindSibling(gameObject, "chest");
                
                KyTweener tween = mHead.AddComponent<KyTweener>();

                tween.IgnoreZ       = true;
                // The next step treats the tweener's absence from the head as the end of the
                // movement.
                tween.AutoDestroy   = true;

                tween.UseFlag       = KyTweener.UseFlags.UsePosition;
                tween.StartPosition = mHead.transform.localPosition;
                tween.EndPosition   = chest.transform.localPosition;
                // Duration scales with distance at 400 units per second, e.g. a chest 200 units
                // away gives 200 / 400 = 0.5 s.
                tween.Duration      = 1.0f * ((chest.transform.localPosition - mHead.transform.localPosition).magnitude / 400.0f);
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mHead.GetComponent<KyTweener>() != null)
            {
                // While the tween runs, the legs share the head's x and stay 115 below it, keeping
                // their own z.
                mLegs.transform.localPosition = new Vector3(mHead.transform.localPosition.x, mHead.transform.localPosition.y - 115, mLegs.transform.localPosition.z);

                // gray fire 追加
                KyUtil.FindSibling(gameObject, "leftgrayfire").transform.localPosition  = mLegs.transform.localPosition + new Vector3( 30, -116, 1);
                KyUtil.FindSibling(gameObject, "rightgrayfire").transform.localPosition = mLegs.transform.localPosition + new Vector3(-30, -116, 1);
            }
            else
            {
                // Runs once, on the first frame the tweener is no longer found on the head.
                KyAudioManager.Instance.PlayOneShot("se_crash1");
                
                GameObject whitesplash = CommandManager.CreateKyObject("whitesplash");
                // The splash is placed at z -5 as a 480 by 480 solid white sprite, and UpdateAll
                // is called after every property is set.
                whitesplash.transform.localPosition = new Vector3(0, 0, -5);
                
                SpriteSimple simple = whitesplash.AddComponent<SpriteSimple>();
                simple.Size             = new Vector2(480, 480);
                simple.MainColor        = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                simple.PixelFitting     = false;
                simple.UpdateAll();
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            // The white splash stays for 0.05 s before it is destroyed by name.
            if (mElapsedTime >= 0.05f)
            {
                GameObject.Destroy(KyUtil.FindSibling(gameObject, "whitesplash"));
                
                // Passes the failure on to the KyFusionOmae component on this same GameObject.
                GetComponent<KyFusionOmae>().ChangeStateFusionFail();
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            // 頭パーツ処理
            KyTweener tween = mHead.AddComponent<KyTweener>();

            tween.IgnoreZ       = true;
            tween.AutoDestroy   = true;

            tween.UseFlag       = KyTweener.UseFlags.UsePosition;
            tween.StartPosition = mHead.transform.localPosition;
            // Step 3 runs without waiting: the head goes to (0, -100) at its current z, with the
            // duration again set by distance at 400 units per second.
            tween.EndPosition   = new Vector3(0, -1.0f * 100.0f, mHead.transform.localPosition.z);
            tween.Duration      = 1.0f * ((mHead.transform.localPosition - tween.EndPosition).magnitude / 400.0f);
            
            mElapsedTime = 0;
            mState.Sequence++;
        }
        else if (mState.Sequence == 4)
        {
            // Same follow logic as step 1; once the tweener is gone, control passes to
            // StateFlyingOut.
            if (mHead.GetComponent<KyTweener>() != null)
            {
                mLegs.transform.localPosition = new Vector3(mHead.transform.localPosition.x, mHead.transform.localPosition.y - 115, mLegs.transform.localPosition.z);

                // gray fire 追加
                KyUtil.FindSibling(gameObject, "leftgrayfire").transform.localPosition  = mLegs.transform.localPosition + new Vector3( 30, -116, 1);
                KyUtil.FindSibling(gameObject, "rightgrayfire").transform.localPosition = mLegs.transform.localPosition + new Vector3(-30, -116, 1);
            }
            else
            {
                mElapsedTime = 0;
                mState.ChangeState(StateFlyingOut);
            }
        }
        
        return 0;
    }
    
    int StateFlyingOut()
    {
        mElapsedTime += DeltaTime;
        
        if (mState.Sequence == 0)
        {
            if (mElapsedTime >= 1.0)
            {
                mElapsedTime = 0;
                // Starting speed for the climb; it is raised before its first use, so the first
                // frame moves at 210 units per second.
                mDelta = 200;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            // mDelta += 10 runs once per frame, so the speed grows with the frame count rather
            // than with elapsed time.
            mHead.transform.Translate(new Vector3(0, 1.0f * (mDelta += 10), 0) * DeltaTime);
            mLegs.transform.localPosition = new Vector3(mHead.transform.localPosition.x, mHead.transform.localPosition.y - 115, mLegs.transform.localPosition.z);
            
            UpdateGrayFire();
            
            // Once the head's local y passes 500 the sequence becomes 2, which has no branch, so
            // the state then only adds up time.
            if (mHead.transform.localPosition.y > 500)
            {
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        
        return 0;
    }

    public void ChangeStateFusionSuccess()
    {
        // Passes null to the state manager, so none of this class's state methods remains the
        // current state.
        mState.ChangeState(null);
    }
    
    /// <summary>
    /// Places the left and right fire objects 116 below the legs, at +30 and -30 in x and one unit
    /// further in z.
    /// </summary>
    void UpdateGrayFire()
    {
        // gray fire 追加
        KyUtil.FindSibling(gameObject, "leftgrayfire").transform.localPosition  = mLegs.transform.localPosition + new Vector3( 30, -116, 1);
        KyUtil.FindSibling(gameObject, "rightgrayfire").transform.localPosition = mLegs.transform.localPosition + new Vector3(-30, -116, 1);
    }
}
