/*
 * Animates a pull on a roll object in four frames and records when the pull happened. Start
 * creates the roll. OnStartEvent starts StateStartEvent, which shows the roll, plays se_pull, sets
 * IsPull and copies Timer from the KyCutribbon2CenterMan component on the same GameObject. It then
 * replaces the roll every 0.1 s with the next image, 45 units lower each time.
 */
using UnityEngine;

public class KyCutribbon2Dama : KyScriptObject
{
    //-------------------------------------------------------------------------
    // Fields

    // Child objects.
    GameObject mRoll;

    // Internal state variables.
    float mElapsedTime;
    float mTimer;
    bool mIsPull;

    // State manager.
    KyStateManager mState = new KyStateManager();

    //-------------------------------------------------------------------------
    // Override implementations.

    protected override void Start()
    {
        base.Start();

        // Create child objects.
        mRoll = CommandManager.CreateKyObject("roll", "cutribbon/cutribbon2_05");
        // Not made visible here; StateStartEvent sequence 0 shows it.
        mRoll.transform.localPosition = new Vector3(90, 205, 15);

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
    // States.

    // StateStartEvent.
    int StateStartEvent()
    {
        mElapsedTime += DeltaTime;

        if (mState.Sequence == 0)
        {
            KyUtil.SetVisibleWithChildren(mRoll, true);
            KyAudioManager.Instance.PlayOneShot("se_pull");
            mIsPull = true;

            // Sampled once, so Timer keeps the seconds since the ribbon cut at the moment of the
            // pull, or 0 if the cut has not happened yet.
            mTimer = GetComponent<KyCutribbon2CenterMan>().Timer;

            mElapsedTime = 0.0f;

            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            // Three 0.1 s steps move the roll down from y 205 to 160, 115 and 70. Each step
            // destroys the old object and creates the next image in its place.
            if (mElapsedTime >= 0.1f)
            {
                Object.Destroy(mRoll);
                mRoll = CommandManager.CreateKyObject("roll", "cutribbon/cutribbon2_06");
                mRoll.transform.localPosition = new Vector3(90, 160, 15);
                KyUtil.SetVisibleWithChildren(mRoll, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.1f)
            {
                Object.Destroy(mRoll);
                mRoll = CommandManager.CreateKyObject("roll", "cutribbon/cutribbon2_07");
                mRoll.transform.localPosition = new Vector3(90, 115, 15);
                KyUtil.SetVisibleWithChildren(mRoll, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 0.1f)
            {
                Object.Destroy(mRoll);
                mRoll = CommandManager.CreateKyObject("roll", "cutribbon/cutribbon2_08");
                mRoll.transform.localPosition = new Vector3(90, 70, 15);
                KyUtil.SetVisibleWithChildren(mRoll, true);

                mElapsedTime = 0.0f;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 4)
        {
        }

        // Sequence 4 does nothing, so once the last image appears the state idles with it shown.
        return 0;
    }

    //-------------------------------------------------------------------------
    // External interfaces.

    public void OnStartEvent()
    {
        // Unconditional; IsPull stays true once set, as nothing here clears it.
        mState.ChangeState(StateStartEvent);
    }

    // Property: Timer
    public float Timer
    {
        get { return mTimer; }
    }

    // Property: IsPull
    public bool IsPull
    {
        get { return mIsPull; }
    }
}
