/*
 * Lets the player stand the sprite up, sit it down and slide it sideways with drag gestures, and
 * writes the script variable "result" from where it ends up. Start places the sprite at x 130 and
 * installs StateCheckDir, which then runs once per frame. StateCheckDir reads one input sample per
 * frame and uses the touch phase and drag deltas to change the pose, the sprite's height or its x
 * position. MakeResult later turns a leftover "result" of 3 into a grade based on how many times
 * the sprite stood up or sat down.
 */
using UnityEngine;

public class KyHerbivorous2 : KyScriptObject
{
    private enum OmaeState
    {
        SitDown = 0,
        StandUp = 1,
        Walking = 2,
    }

    /// <summary>
    /// Set when a sideways move starts while standing; until TouchUp clears it, the move branch is
    /// taken on every TouchDown frame and sitting down is blocked.
    /// </summary>
    bool IsDrag;
    OmaeState mOmaeState;
    /// <summary>
    /// Incremented by each stand-up and each sit-down; MakeResult grades on it.
    /// </summary>
    int mUpDownCount;
    /// <summary>
    /// While true, one stand or sit may fire; each toggle clears it and TouchUp sets it again, so
    /// one touch gives at most one toggle. It does not gate TouchUp handling or the result check
    /// below.
    /// </summary>
    bool IsInputEvent = true;

    KyStateManager mState = new KyStateManager();
    KyInputDrag mInput = new KyInputDrag();

    public KyHerbivorous2()
    {
    }

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();

        gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 0;

        gameObject.transform.localPosition = new Vector3(130, -20, 3);

        mState.ChangeState(StateCheckDir);
    }

    // Update is called once per frame
    protected override void UpdateCore ()
    {
        mState.Execute();
    }

    int StateCheckDir()
    {
        if (CommandManager.PreviewMode == false) {
            mInput.Update();
        }
        if (mInput.InputState == KyInputDrag.State.TouchDown) {
            if (IsInputEvent == true) {
                DebugUtil.Log(" ##### KyInputDrag.State.TouchDown");
                // Standing up tests DragPosition, but the move and sit-down branches test the
                // per-frame DeltaPosition.
                if (mInput.DragPosition.y > 5 && mOmaeState == OmaeState.SitDown) {
                    mUpDownCount++;
                    mOmaeState = OmaeState.StandUp;
                    gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
                    gameObject.transform.localPosition =
                        new Vector3(gameObject.transform.localPosition.x,
                                    gameObject.transform.localPosition.y + 34,
                                    gameObject.transform.localPosition.z);
                    IsInputEvent = false;
                }
                else if (mOmaeState == OmaeState.StandUp 
                    && (Mathf.Abs(mInput.DeltaPosition.x) > Mathf.Abs(mInput.DeltaPosition.y) && Mathf.Abs(mInput.DeltaPosition.x) > 3)
                        || IsDrag == true)
                {
                    // Because && binds tighter than ||, an active IsDrag enters this branch on its
                    // own, without the standing or delta tests.
                    if (IsDrag == false)
                    {
                        gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 2;
                        IsDrag = true;
                    }
                    // x only moves within -290 to 290; for example, x 280 with delta 20 gives 300,
                    // which is clamped to 290.
                    gameObject.transform.localPosition = 
                        new Vector3(Mathf.Clamp(gameObject.transform.localPosition.x + mInput.DeltaPosition.x, -290 ,290),
                                    gameObject.transform.localPosition.y,
                                    gameObject.transform.localPosition.z);
                }
                else if (mInput.DeltaPosition.y < -5.0f && mOmaeState == OmaeState.StandUp && IsDrag == false)
                {
                    mUpDownCount++;
                    mOmaeState = OmaeState.SitDown;
                    gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 0;
                    gameObject.transform.localPosition =
                        new Vector3(gameObject.transform.localPosition.x,
                                    gameObject.transform.localPosition.y - 34,
                                    gameObject.transform.localPosition.z);
                    IsInputEvent = false;
                }

            }
        }
        else if(mInput.InputState == KyInputDrag.State.TouchUp){
            // Ending a drag restores the standing frame (index 1) rather than the sitting one,
            // since moving needs a standing start.
            if (IsInputEvent == false || IsDrag == true)
            {
                if (IsDrag == true)
                {
                    gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
                    IsDrag = false;
                }
                IsInputEvent = true;
            }
        }

        // At x exactly 130 nothing is written. Left of 130 sets 0. Right of 130 sets 1 only if
        // result is not already 0, so a left visit keeps 0 even after moving back right.
        if (gameObject.transform.localPosition.x < 130) {
            CommandManager.SetVariable("result", 0);
        }
        else if (gameObject.transform.localPosition.x > 130)
        {
            if ((int)CommandManager.GetVariable("result") != 0)
            {
                CommandManager.SetVariable("result", 1);
            }
        }

        return 0;
    }

    /// <summary>
    /// Acts only if result is still 3, which StateCheckDir overwrites on any frame with x off 130.
    /// Grades: 0 toggles gives 3, 1 gives 2, 2 to 5 gives 1, and 6 or more gives 0.
    /// </summary>
    public void MakeResult()
    {
        if ((int)CommandManager.GetVariable("result") == 3) {
            if(mUpDownCount == 0){
                CommandManager.SetVariable("result", 3);                
            }
            else if(mUpDownCount == 1){
                CommandManager.SetVariable("result", 2);                
            }
            else if (mUpDownCount < 6) {
                CommandManager.SetVariable("result", 1);
            }
            else {
                CommandManager.SetVariable("result", 0);
            }
        }
    }
}
