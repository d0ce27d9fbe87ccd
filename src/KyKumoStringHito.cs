/*
 * Waits 3.5 seconds of script time, then moves the sibling "hito" by (x1, y1) times DeltaTime on
 * every update. x1 and y1 start at 0 and y1 drops by 10 per update, so hito falls ever faster with
 * no sideways motion. Sequence stays 0, so this single step repeats.
 */
using UnityEngine;

using ProjectMiko;

// 104
public class KyKumoStringHito : KyScriptObject {
    KyStateManager mState = new KyStateManager();
    float mElapsedTime = 0.0f;
    
    GameObject mHito;
    float x1, y1;

    protected override void Start()
    {
        base.Start();

        mHito = KyUtil.FindSibling(this.gameObject, "hito");

        mState.ChangeState(StateCheckDir);
    }

    protected override void UpdateCore() {
        mState.Execute();
    }

    int StateCheckDir() {
        if (mState.Sequence == 0) {
            mElapsedTime += DeltaTime;
            if (mElapsedTime > 3.5) {
                mHito.transform.Translate(new Vector3(x1, y1, 0f) * DeltaTime);
                y1 -= 10;
            }
        }

        return 0;
    }
}
