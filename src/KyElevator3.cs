/*
 * Plays a timed scene in which six sibling objects, hito1 to hito6, are tweened one by one toward
 * (-400, 80) whenever the KyElevator3Door on this same object reports Opened, and catches the case
 * where the door shuts on the latest one. UpdateCore runs the current state each frame. StatePlay
 * keeps a timer and a step counter in mState.Sequence. When the latest hito lies in the door's
 * path while the door is nearly shut, StatePlay stops the door and moves to StateCrash, which
 * swaps in the crashed sprite once. OnFinish, called from outside, clears the state and writes the
 * "result" variable from flags on KyElevator3Door, KyElevator3Omae and this class.
 */
using UnityEngine;

public class KyElevator3 : KyScriptObject
{
    private KyStateManager mState = new KyStateManager();

    /// <summary>
    /// Set once in StateCrash, never cleared here, and read by OnFinish.
    /// </summary>
    private bool mIsCrashed;

    private GameObject mOmae;

    /// <summary>
    /// The most recently launched hito. It is null until the first launch, so the crash test in
    /// StatePlay is skipped until then, and only the newest hito is ever tested.
    /// </summary>
    private GameObject mHito;

    private GameObject mDoor;

    private float mElapsedTime = 0.0f;

    public KyElevator3()
    {
    }

    protected override void Start()
    {
        base.Start();

        this.mOmae = KyUtil.FindSibling(this.gameObject, "omae");
        this.mDoor = KyUtil.FindSibling(this.gameObject, "door");

        this.mElapsedTime = 0.0f;

        this.mState.ChangeState(this.StatePlay);
    }

    protected override void UpdateCore()
    {
        this.mState.Execute();
    }

    int StatePlay()
    {
        this.mElapsedTime += this.DeltaTime;

        GameObject go = null;

        KyElevator3Door door = this.GetComponent<KyElevator3Door>();

        if (this.mHito != null)
        {
            // A hito is caught when its local y is in -64..15, its x is at most -237, it is under
            // 230 units from the door with z counted, and the door's x is at most -30; no door
            // state is checked. Example: hito at (-300, 0, 16) and door at (-100, 0, 40) gives a
            // distance of about 201, and -100 <= -30, so the crash starts.
            if (this.mHito.transform.localPosition.y >= -64 && this.mHito.transform.localPosition.y <= 15)
            {
                if (this.mHito.transform.localPosition.x <= -237)
                {
                    if ((this.mHito.transform.localPosition - this.mDoor.transform.localPosition).magnitude < 230)
                    {
                        if (this.mDoor.transform.localPosition.x <= -30)
                        {
                            // OnStop stops all audio and clears the door's state, so the door
                            // stays where it is and its IsDoorState keeps its last value while
                            // StateCrash runs.
                            this.GetComponent<KyElevator3Door>().OnStop();
                            this.mElapsedTime = 0.0f;
                            this.mState.ChangeState(this.StateCrash);
                        }
                    }
                }
            }
        }

        // Each step launches the next hito after a wait measured from the previous launch: 2.5,
        // 2.5, 1.0, 1.5, 1.5 and 1.5 seconds, with tween times of 2.0, 2.6, 2.5, 4.0, 4.0 and 4.0.
        // The timer keeps growing while the door is not Opened, so a step fires on the first frame
        // the door is open once its wait has passed.
        if (mState.Sequence == 0)
        {
            if (this.mElapsedTime >= 2.5f && door.IsDoorState == KyElevator3Door.DoorState.Opened)
            {
                go = KyUtil.FindSibling(this.gameObject, "hito1");

                this.AddTweener(go, new Vector3(-400, 80, 16), 2.0f);

                this.mHito = go;

                this.mElapsedTime = 0;

                this.mState.Sequence++;
            }
        }
        else if (mState.Sequence == 1)
        {
            if (this.mElapsedTime >= 2.5f && door.IsDoorState == KyElevator3Door.DoorState.Opened)
            {
                go = KyUtil.FindSibling(this.gameObject, "hito2");

                this.AddTweener(go, new Vector3(-400, 80, 15), 2.6f);

                this.mHito = go;

                this.mElapsedTime = 0;

                this.mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (this.mElapsedTime >= 1.0f && door.IsDoorState == KyElevator3Door.DoorState.Opened)
            {
                go = KyUtil.FindSibling(this.gameObject, "hito3");

                this.AddTweener(go, new Vector3(-400, 80, 14), 2.5f);

                this.mHito = go;

                this.mElapsedTime = 0;

                this.mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (this.mElapsedTime >= 1.5f && door.IsDoorState == KyElevator3Door.DoorState.Opened)
            {
                go = KyUtil.FindSibling(this.gameObject, "hito4");

                this.AddTweener(go, new Vector3(-400, 80, 13), 4.0f);

                this.mHito = go;

                this.mElapsedTime = 0;

                this.mState.Sequence++;
            }
        }
        else if (mState.Sequence == 4)
        {
            if (this.mElapsedTime >= 1.5f && door.IsDoorState == KyElevator3Door.DoorState.Opened)
            {
                go = KyUtil.FindSibling(this.gameObject, "hito5");

                this.AddTweener(go, new Vector3(-400, 80, 12), 4.0f);

                this.mHito = go;

                this.mElapsedTime = 0;

                this.mState.Sequence++;
            }
        }
        else if (this.mState.Sequence == 5)
        {
            if (this.mElapsedTime >= 1.5f && door.IsDoorState == KyElevator3Door.DoorState.Opened)
            {
                go = KyUtil.FindSibling(this.gameObject, "hito6");

                this.AddTweener(go, new Vector3(-400, 80, 11), 4.0f);

                this.mHito = go;

                this.mElapsedTime = 0;

                this.mState.Sequence++;
            }
        }

        // Once Sequence reaches 6 no branch matches, and StatePlay only keeps the timer and the
        // crash test running.
        return KyScriptObject.StateResult.OK;
    }

    int StateCrash()
    {
        this.mElapsedTime += this.DeltaTime;

        // The Sequence guard makes the crash setup run on a single frame; later frames only add to
        // the timer.
        if (this.mState.Sequence == 0)
        {
            this.mIsCrashed = true;

            KyAudioManager.Instance.PlayOneShot("se_doortrapped");

            // 衝突した通行人をクラッシュさせる
            GameObject crashedHito = KyUtil.FindSibling(this.gameObject, "crashedhito");
            // The crashed sprite and the shout marker are placed from mHito's position, so mHito
            // must be set, which StatePlay ensures before switching here.
            crashedHito.transform.localPosition = this.mHito.transform.localPosition;
            KyUtil.SetVisibleWithChildren(this.mHito, false);
            KyUtil.SetVisibleWithChildren(crashedHito, true);

            // 通行人が叫ぶ
            GameObject go = KyUtil.FindSibling(this.gameObject, "ah");
            go.transform.localPosition = crashedHito.transform.localPosition + new Vector3(110, 200, -1);
            KyUtil.SetVisibleWithChildren(go, true);

            CommandManager.MoveFrame(6000);

            this.mElapsedTime = 0.0f;
            this.mState.Sequence++;
        }

        return KyScriptObject.StateResult.OK;
    }

    public void OnFinish()
    {
        // The hito's tween is removed so it stops moving once the scene ends.
        if (this.mHito != null && this.mHito.GetComponent<KyTweener>() != null)
        {
            GameObject.Destroy(this.mHito.GetComponent<KyTweener>());
        }

        this.mState.ChangeState(null);

        // Each check below overwrites "result", so the last matching one wins, and each has its
        // own value for Yomanai mode. Example outside Yomanai: the door closed by timeout and is
        // now Closed, omae moved and came back, no crash gives 0 from the timeout block, then 1
        // from the omae block. A pressed close button is checked last and overrides all the
        // others.
        if (!this.GetComponent<KyElevator3Door>().IsCloseButtonPressed && !this.GetComponent<KyElevator3Door>().IsDoorClosedByTimeout)
        {
            CommandManager.SetVariable("result", 3);

            if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 0);
            }
        }

        if (this.GetComponent<KyElevator3Door>().IsDoorClosedByTimeout)
        {
            CommandManager.SetVariable("result", 0);

            if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 1);
            }

            if (this.GetComponent<KyElevator3Door>().IsDoorState == KyElevator3Door.DoorState.Opened)
            {
                CommandManager.SetVariable("result", 3);

                if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
                {
                    CommandManager.SetVariable("result", 0);
                }
            }
        }

        if (this.GetComponent<KyElevator3Omae>().IsOmaeMoved && this.GetComponent<KyElevator3Omae>().IsOmaeBack)
        {
            CommandManager.SetVariable("result", 1);

            if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 2);
            }
        }

        if (this.GetComponent<KyElevator3Omae>().IsOmaeMoved && !this.GetComponent<KyElevator3Omae>().IsOmaeBack)
        {
            CommandManager.SetVariable("result", 0);

            if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 3);
            }
        }

        if (this.mIsCrashed)
        {
            CommandManager.SetVariable("result", 0);

            if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 3);

                if (this.GetComponent<KyElevator3Omae>().IsOmaeMoved && this.GetComponent<KyElevator3Omae>().IsOmaeBack)
                {
                    CommandManager.SetVariable("result", 2);
                }
            }
        }

        // Omae being caught also sets "secret" to 27, which the later checks leave in place.
        if (this.GetComponent<KyElevator3Omae>().IsOmaeCrashed)
        {
            CommandManager.SetVariable("secret", 27);
            CommandManager.SetVariable("result", 0);

            if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 3);
            }
        }

        // 勝手にエレベータに乗られてドアを閉じ、入れないようにした
        if (this.GetComponent<KyElevator3Door>().IsCloseButtonPressed)
        {
            CommandManager.SetVariable("result", 0);

            if (this.GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
                CommandManager.SetVariable("result", 3);
            }
        }
    }

    private void AddTweener(GameObject obj, Vector3 end, float duration)
    {
        // The tween runs from the current local position to end, z included since IgnoreZ is
        // false, and AutoDestroy removes the component when done; the move sound plays once per
        // launch.
        KyTweener tweener = obj.AddComponent<KyTweener>();
        tweener.IgnoreZ = false;
        tweener.AutoDestroy = true;

        tweener.UseFlag = KyTweener.UseFlags.UsePosition;
        tweener.StartPosition = obj.transform.localPosition;
        tweener.EndPosition = end;
        tweener.Duration = duration;
        tweener.UseScriptTime = true;

        KyAudioManager.Instance.PlayOneShot("se_move8");
    }
}
