/*
 * Runs the door as a four-state machine and publishes the current state in IsDoorState for
 * KyElevator3 and KyElevator3Omae to poll. The sibling omaearm acts as the finger: when its local
 * position falls inside mOpenArea or mCloseArea, it presses the open or close button through
 * OnOpenDoor and OnCloseDoor. StateOpening and StateClosing slide the sibling door object between
 * x -110 and x 145, then snap it to the end point. IsCloseButtonPressed and IsDoorClosedByTimeout
 * record how a close began and are read by KyElevator3.OnFinish.
 */
using UnityEngine;

public class KyElevator3Door : KyScriptObject
{
    public enum DoorState
    {
        Closed,
        Opening,
        Opened,
        Closing
    }

    private KyStateManager mState = new KyStateManager();

    private GameObject mDoor;

    private GameObject mOmaeArm;

    private float mElapsedTime = 0;

    public bool IsCloseButtonPressed = false;

    public bool IsDoorClosedByTimeout = false;

    /// <summary>
    /// Rect takes x, y, width and height, so the open button spans x 146 to 172 and y -93 to -69;
    /// Contains tests only the x and y of omaearm's local position. Example: an arm at (150, -80)
    /// presses open.
    /// </summary>
    private Rect mOpenArea = new Rect(146, -93, 26, 24);

    private Rect mCloseArea = new Rect(191, -93, 26, 24);

    /// <summary>
    /// Starts as Opened, but Start enters StateClosed, which writes Closed on the first update;
    /// each state method rewrites this value every frame.
    /// </summary>
    public DoorState IsDoorState = DoorState.Opened;

    public KyElevator3Door()
    {
    }

    protected override void Start()
    {
        base.Start();

        this.mDoor = KyUtil.FindSibling(this.gameObject, "door");
        this.mOmaeArm = KyUtil.FindSibling(this.gameObject, "omaearm");

        this.mElapsedTime = 0;

        this.mState.ChangeState(this.StateClosed);
    }

    protected override void UpdateCore()
    {
        this.mState.Execute();
    }

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        GizmosUtil.DrawRect(this.mOpenArea);
        GizmosUtil.DrawRect(this.mCloseArea);
    }

    int StateClosed()
    {
        this.IsDoorState = DoorState.Closed;

        if (this.mOpenArea.Contains(this.mOmaeArm.transform.localPosition))
        {
            this.OnOpenDoor();
        }

        return KyScriptObject.StateResult.OK;
    }

    int StateOpening()
    {
        this.IsDoorState = DoorState.Opening;

        // Any AudioSource component on the audio manager is destroyed before the door sound plays;
        // StateClosing does the same.
        if (this.mState.Sequence == 0)
        {
            if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
            {
                GameObject.Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
            }

            KyAudioManager.Instance.PlayOneShot("se_dooropen2");

            this.mState.Sequence++;
        }
        else if (this.mState.Sequence == 1)
        {
            if (this.mDoor.transform.localPosition.x < 145)
            {
                // The door moves at 230 units per second, so the full 255-unit run from -110 to
                // 145 takes about 1.1 seconds; the snap below removes any overshoot.
                this.mDoor.transform.Translate(new Vector3(230.0f, 0.0f, 0.0f) * DeltaTime);

                // ドアが開いている最中に「閉」がタッチされた
                if (this.mCloseArea.Contains(this.mOmaeArm.transform.localPosition))
                {
                    this.IsCloseButtonPressed = true;

                    this.OnCloseDoor();
                }
            }
            else
            {
                this.mDoor.transform.localPosition = new Vector3(145, 0, 40);

                this.mElapsedTime = 0.0f;
                this.mState.ChangeState(this.StateOpened);
            }
        }

        return KyScriptObject.StateResult.OK;
    }

    int StateOpened()
    {
        this.IsDoorState = DoorState.Opened;

        this.mElapsedTime += this.DeltaTime;

        if (this.mState.Sequence == 0)
        {
            // After 5.5 seconds open, the door closes by itself unless the arm is on the open
            // button. Holding the arm there pins the timer at 4.0, so the door closes about 1.5
            // seconds after the arm leaves.
            if (this.mElapsedTime >= 5.5f && !this.mOpenArea.Contains(this.mOmaeArm.transform.localPosition))
            {
                this.IsDoorClosedByTimeout = true;

                // 閉じる処理を行う
                this.mState.ChangeState(this.StateClosing);
            }
            else if (this.mOpenArea.Contains(this.mOmaeArm.transform.localPosition))
            {
                this.mElapsedTime = 4.0f;
            }
            else if (this.mCloseArea.Contains(this.mOmaeArm.transform.localPosition))
            {
                this.IsCloseButtonPressed = true;

                this.OnCloseDoor();
            }
        }

        return KyScriptObject.StateResult.OK;
    }

    int StateClosing()
    {
        this.IsDoorState = DoorState.Closing;

        if (this.mState.Sequence == 0)
        {
            if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
            {
                GameObject.Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
            }

            KyAudioManager.Instance.PlayOneShot("se_dooropen2");

            this.mState.Sequence++;
        }
        else if (this.mState.Sequence == 1)
        {
            if (this.mDoor.transform.localPosition.x > -110)
            {
                this.mDoor.transform.Translate(new Vector3(-230.0f, 0.0f, 0.0f) * DeltaTime);

                // Touching open while closing reverses the door; the timer is reset to 0 in
                // StateOpening when the door is fully open again.
                if (this.mOpenArea.Contains(this.mOmaeArm.transform.localPosition))
                {
                    this.OnOpenDoor();
                }
            }
            else
            {
                this.mDoor.transform.localPosition = new Vector3(-110, 0, 40);

                this.mState.ChangeState(this.StateClosed);
            }
        }

        return KyScriptObject.StateResult.OK;
    }

    public void OnOpenDoor()
    {
        // Only a closed or closing door reacts, so repeated presses during Opening or Opened
        // neither replay the switch sound nor restart the state.
        if (this.mState.State == this.StateClosed || this.mState.State == this.StateClosing)
        {
            KyAudioManager.Instance.PlayOneShot("se_switch");

            this.mState.ChangeState(this.StateOpening);
        }
    }

    public void OnCloseDoor()
    {
        if (this.mState.State == this.StateOpened || this.mState.State == this.StateOpening)
        {
            KyAudioManager.Instance.PlayOneShot("se_switch");

            this.mState.ChangeState(this.StateClosing);
        }
    }

    public void OnStop()
    {
        // Clearing the state freezes the door at its current position, and IsDoorState keeps its
        // last value.
        KyAudioManager.Instance.StopAll();
        this.mState.ChangeState(null);
    }
}
