/*
 * Plays a flickering explosion made of two sprites, e1 and e2, which Start creates from fusion
 * resources. StateRun, driven every frame through mState, advances one Sequence step each time
 * 0.05 s have built up. Each step moves e1 onto e2's previous spot and jumps e2 to a new offset
 * from this object. Steps 2 to 7 form a loop, so after the first pass the six offsets repeat with
 * no end.
 */
using UnityEngine;
using JsonFx.Json;

public class KyFusionExplosion : KyScriptObject
{
    /// <summary>
    /// Time since the last step; it is reset on each advance, so every step waits a fresh 0.05 s.
    /// </summary>
    float mElapsedTime      = 0.0f;

    GameObject e1           = null;
    GameObject e2           = null;

    KyStateManager mState   = new KyStateManager();

    protected override void Start()
    {
        base.Start();
        
        e1 = CommandManager.CreateKyObject("e1", "fusion/fusion_01_01");
        // These starting positions are absolute local coordinates, while the later ones are
        // offsets from this object's local position.
        e1.transform.localPosition = new Vector3(-210, 0, -5);
        KyUtil.SetVisibleWithChildren(e1, true);
        
        e2 = CommandManager.CreateKyObject("e2", "fusion/fusion_01_02");
        e2.transform.localPosition = new Vector3(-110, 60, -5);
        KyUtil.SetVisibleWithChildren(e2, true);

        mState.ChangeState(StateRun);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    int StateRun()
    {
        mElapsedTime += DeltaTime;

        if (mState.Sequence == 0)
        {
            // Step 0 only delays the first move by 0.05 s.
            if (mElapsedTime >= 0.05f)
            {
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 0.05f)
            {
                // e1 always takes e2's previous position before e2 moves, so e1 trails one step
                // behind. For example, at step 1 e1 goes to (-110, 60, -5) and e2 to this object
                // plus (-185, 0, -5).
                e1.transform.localPosition = e2.transform.localPosition;
                e2.transform.localPosition = this.transform.localPosition + new Vector3(-185, 0, -5);
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.05f)
            {
                e1.transform.localPosition = e2.transform.localPosition;
                e2.transform.localPosition = this.transform.localPosition + new Vector3(-80, 35, -5);
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 0.05f)
            {
                e1.transform.localPosition = e2.transform.localPosition;
                e2.transform.localPosition = this.transform.localPosition + new Vector3(-235, 10, -5);
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 4)
        {
            if (mElapsedTime >= 0.05f)
            {
                e1.transform.localPosition = e2.transform.localPosition;
                e2.transform.localPosition = this.transform.localPosition + new Vector3(-140, 45, -5);
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime >= 0.05f)
            {
                e1.transform.localPosition = e2.transform.localPosition;
                e2.transform.localPosition = this.transform.localPosition + new Vector3(-210, 23, -5);
                
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 6)
        {
            if (mElapsedTime >= 0.05f)
            {
                e1.transform.localPosition = e2.transform.localPosition;
                // This offset equals e2's starting position, here shifted by this object's
                // position.
                e2.transform.localPosition = this.transform.localPosition + new Vector3(-110, 60, -5);

                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 7)
        {
            if (mElapsedTime >= 0.05f)
            {
                e1.transform.localPosition = e2.transform.localPosition;
                e2.transform.localPosition = this.transform.localPosition + new Vector3(-175, 5, -5);

                mElapsedTime = 0;
                // Going back to step 2 rather than 1 means the (-185, 0) offset is used only once,
                // while the other six repeat, one every 0.05 s or more.
                mState.Sequence = 2;
            }
        }

        return 0;
    }
}
