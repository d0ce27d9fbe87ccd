/*
 * Watches the sibling omaearm and omae objects to track where omae goes, and records the outcome
 * in three public flags. StateCheckingOmaeArm waits for the arm to be dragged to x 130 or less,
 * then hides the arm, sets omae at (209, -43) and switches to StateCheckingOmae. Each frame,
 * StateCheckingOmae checks whether omae came back right, was caught by the door reported by
 * KyElevator3Door on this object, or passed x -350. OnOmaeMoveOut and OnOmaeMoveBack tween omae
 * between the two ends at a fixed speed; OnOmaeStopToFinish and OmaeCrashed end the checks.
 */
using UnityEngine;

public class KyElevator3Omae : KyScriptObject
{
    private KyStateManager mState = new KyStateManager();

    private GameObject mOmae;

    private GameObject mOmaeArm;

    private GameObject mDoor;

    /// <summary>
    /// These flags are read by KyElevator3.OnFinish; none is reset in this class.
    /// </summary>
    public bool IsOmaeMoved = false;

    public bool IsOmaeBack = false;

    public bool IsOmaeCrashed = false;

    private float mElapsedTime = 0;

    public KyElevator3Omae()
    {
    }

    protected override void Start()
    {
        base.Start();

        this.mOmae = KyUtil.FindSibling(this.gameObject, "omae");
        this.mOmaeArm = KyUtil.FindSibling(this.gameObject, "omaearm");
        this.mDoor = KyUtil.FindSibling(this.gameObject, "door");

        this.mElapsedTime = 0;

        this.mState.ChangeState(this.StateCheckingOmaeArm);
    }

    protected override void UpdateCore()
    {
        this.mState.Execute();
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
    }

    int StateCheckingOmaeArm()
    {
        if (this.mOmaeArm.transform.localPosition.x <= 130)
        {
            this.IsOmaeMoved = true;

            CommandManager.MoveFrame(3000);

            KyAudioManager.Instance.Play("se_move8", true);

            // The arm is moved to x 240 and hidden. When StateCheckingOmae later shows it again,
            // it is already past the 130 threshold and does not trigger at once.
            this.mOmaeArm.transform.localPosition = new Vector3(240, -140, 25);
            KyUtil.SetVisibleWithChildren(this.mOmaeArm, false);

            this.mOmae.transform.localPosition = new Vector3(209, -43, 20);

            this.mElapsedTime = 0;

            this.mState.ChangeState(this.StateCheckingOmae);
        }

        return KyScriptObject.StateResult.OK;
    }

    int StateCheckingOmae()
    {
        // Omae counts as back only after moving right of its start x 209, with y below -42 and no
        // tween left. OnOmaeMoveBack ends at (210, -43), which meets this once its tween has
        // destroyed itself.
        if (this.mOmae.transform.localPosition.x > 209)
        {
            if (this.mOmae.transform.localPosition.y < -42 && this.mOmae.GetComponent<KyTweener>() == null)
            {
                this.mOmae.transform.localPosition = new Vector3(210, -43, 20);
                KyUtil.SetVisibleWithChildren(this.mOmaeArm, true);

                this.IsOmaeBack = true;

                CommandManager.MoveFrame(250);

                KyAudioElement element = KyAudioManager.Instance.AudioElements[0];
                element.Stop(0.0f);

                this.mState.ChangeState(this.StateCheckingOmaeArm);
            }
        }

        if (this.GetComponent<KyElevator3Door>().IsDoorState == KyElevator3Door.DoorState.Closed)
        {
            // With the door closed, omae inside x -350 to -105 and above y 20 is caught at once.
            if (this.mOmae.transform.localPosition.x > -350 && this.mOmae.transform.localPosition.x < -105 && this.mOmae.transform.localPosition.y > 20)
            {
                KyAudioManager.Instance.PlayOneShot("se_doortrapped");

                this.OmaeCrashed();

                return KyScriptObject.StateResult.OK;
            }
        }

        if (this.GetComponent<KyElevator3Door>().IsDoorState == KyElevator3Door.DoorState.Closing)
        {
            // This is the same geometry as the hito test in KyElevator3, applied only while the
            // door is Closing.
            if (this.mOmae.transform.localPosition.y >= -64 && this.mOmae.transform.localPosition.y <= 15)
            {
                if (this.mOmae.transform.localPosition.x <= -237)
                {
                    if ((this.mOmae.transform.localPosition - this.mDoor.transform.localPosition).magnitude < 230)
                    {
                        if (this.mDoor.transform.localPosition.x <= -30)
                        {
                            this.GetComponent<KyElevator3Door>().OnStop();

                            KyAudioManager.Instance.PlayOneShot("se_doortrapped");

                            this.OmaeCrashed();

                            return KyScriptObject.StateResult.OK;
                        }
                    }
                }
            }
        }

        // Passing x -350 ends the state only when an object named omaeback exists; if none is
        // found, the check repeats every frame.
        if (this.mOmae.transform.localPosition.x < -350)
        {
            GameObject go = CommandManager.Find("omaeback");
            if (go != null)
            {
                GameObject.Destroy(go);

                CommandManager.MoveFrame(6000);

                this.mState.ChangeState(null);
            }
        }

        return KyScriptObject.StateResult.OK;
    }

    private void OmaeCrashed()
    {
        this.IsOmaeCrashed = true;

        // 衝突したお前をクラッシュさせる
        GameObject crashedOmae = KyUtil.FindSibling(this.gameObject, "crashedomae");
        crashedOmae.transform.localPosition = this.mOmae.transform.localPosition;
        KyUtil.SetVisibleWithChildren(this.mOmae, false);
        KyUtil.SetVisibleWithChildren(crashedOmae, true);

        // お前が叫ぶ
        GameObject go = KyUtil.FindSibling(this.gameObject, "ah");
        go.transform.localPosition = crashedOmae.transform.localPosition + new Vector3(110, 200, -1);
        KyUtil.SetVisibleWithChildren(go, true);

        CommandManager.MoveFrame(6000);

        // Clearing the state stops all further checks here, so a crash is reported once.
        this.mState.ChangeState(null);
    }

    public void OnOmaeMoveOut()
    {
        // Any running tween is destroyed first so that the new one replaces it.
        KyTweener tweener = this.mOmae.GetComponent<KyTweener>();
        if (tweener != null)
        {
            GameObject.Destroy(tweener);
        }

        tweener = this.mOmae.AddComponent<KyTweener>();
        tweener.IgnoreZ = false;
        tweener.AutoDestroy = true;

        tweener.UseFlag = KyTweener.UseFlags.UsePosition;
        tweener.StartPosition = this.mOmae.transform.localPosition;
        tweener.EndPosition = new Vector3(-400, 80, 20);
        // The duration scales so that a full trip from (210, -43, 20) to (-400, 80, 20), about 622
        // units, takes 5 seconds. Example: starting from the midpoint (-95, 18.5, 20) gives 2.5
        // seconds.
        tweener.Duration = 5.0f * ((tweener.StartPosition - tweener.EndPosition).magnitude / (new Vector3(210, -43, 20) - tweener.EndPosition).magnitude);
        tweener.UseScriptTime = true;
    }

    public void OnOmaeMoveBack()
    {
        KyTweener tweener = this.mOmae.GetComponent<KyTweener>();
        if (tweener != null)
        {
            GameObject.Destroy(tweener);
        }

        tweener = this.mOmae.AddComponent<KyTweener>();
        tweener.IgnoreZ = false;
        tweener.AutoDestroy = true;

        tweener.UseFlag = KyTweener.UseFlags.UsePosition;
        tweener.StartPosition = this.mOmae.transform.localPosition;
        tweener.EndPosition = new Vector3(210, -43, 20);
        // This uses the same full-trip distance as OnOmaeMoveOut, so both directions move at the
        // same speed, about 124 units per second.
        tweener.Duration = 5.0f * ((tweener.StartPosition - tweener.EndPosition).magnitude / (new Vector3(-400, 80, 20) - tweener.EndPosition).magnitude);
        tweener.UseScriptTime = true;
    }

    public void OnOmaeStopToFinish()
    {
        KyTweener tweener = this.mOmae.GetComponent<KyTweener>();
        if (tweener != null)
        {
            GameObject.Destroy(tweener);
        }

        // Clearing the state ends all outcome checks, so none of the flags change after this.
        this.mState.ChangeState(null);
    }
}
