/*
 * Moves this object on each update by (x, y) scaled by DeltaTime through Transform.Translate,
 * lowering y by gap every update so the path bends downward. It stops once its world x passes
 * destination: LtoR 1 means moving toward larger x, and any other value toward smaller x. At that
 * point x and y are zeroed, so later updates leave the object in place. gap is applied per update
 * rather than per second.
 */
using UnityEngine;

using ProjectMiko;

// 103
public class KyKumoMove : KyScriptObject {
    public float x, y;
    public int destination;
    public int gap;
    public int LtoR;    //left to right

    private KyStateManager mState = new KyStateManager();

    protected override void Start()
    {
        base.Start();

        mState.ChangeState(StateCheckDir);
    }

    protected override void UpdateCore() {
        mState.Execute();
    }

    int StateCheckDir() {
        if (LtoR == 1) {
            if (transform.position.x < destination) {
                transform.Translate(new Vector3(x, y, 0f) * DeltaTime);
                y -= gap;
            } else {
                x = 0;
                y = 0;
            }
        } else {
            if (transform.position.x > destination) {
                transform.Translate(new Vector3(x, y, 0f) * DeltaTime);
                y -= gap;
            } else {
                x = 0;
                y = 0;
            }
        }

        return 0;
    }
}
