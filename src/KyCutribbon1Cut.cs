/*
 * Runs one ribbon-cutting attempt. OnStartEvent starts StateStartEvent, and UpdateCore advances it
 * each frame through mState.Execute. The state swaps the two scissors sprites and counts the
 * attempt. When the "enablecutting" command variable is nonzero, it also replaces the ribbon with
 * cut pieces in two steps. Without a cut the state returns to null so another attempt can start.
 * After a cut it waits for "enablecutting" to equal 1 and then tells the KyCutribbon1Omae
 * component on the same GameObject to show its confused face. IsCut and CutCount expose the
 * outcome, and KyCutribbon1Omae reads IsCut.
 */
using UnityEngine;
using JsonFx.Json;

public class KyCutribbon1Cut : KyScriptObject
{
    //-------------------------------------------------------------------------
    // Fields

    // Child objects.
    GameObject mScissors;
    /// <summary>
    /// Alternate scissors sprite shown for 0.1 s during each snip, in place of mScissors; Start
    /// fixes its position once.
    /// </summary>
    GameObject mScissors_;
    /// <summary>
    /// Cut pieces: a first pair is created at sequence 0 and destroyed and replaced by a second
    /// pair at sequence 1.
    /// </summary>
    GameObject mCutribbon1;
    GameObject mCutribbon2;

    // Internal state variables.
    bool mIsCut;
    /// <summary>
    /// Counts every snip, cut or not, because it is incremented before the enablecutting check.
    /// </summary>
    int mCutCount;
    float mElapsedTime;

    // State manager.
    KyStateManager mState = new KyStateManager();

    //-------------------------------------------------------------------------
    // Override implementations.

    protected override void Start()
    {
        base.Start();

        // Get child objects.
        mScissors = KyUtil.FindSibling(gameObject, "scissors2");
        mScissors_ = KyUtil.FindSibling(gameObject, "scissors2_");
        mScissors_.transform.localPosition = new Vector3(-16, -83, 8);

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

        // Runs for a single frame: sound, count and sprite swap happen together, then elapsed time
        // restarts so the 0.1 s wait in sequence 1 is measured from here.
        if (mState.Sequence == 0)
        {
            KyAudioManager.Instance.PlayOneShot("se_cut");
            mCutCount += 1;
            KyUtil.SetVisibleWithChildren(mScissors, false);
            KyUtil.SetVisibleWithChildren(mScissors_, true);
            // Any nonzero value allows the cut; 2 later adds the success sound at sequence 1, and
            // 1 triggers the confused face at sequence 2.
            if (CommandManager.GetVariable("enablecutting") != 0)
            {
                Object.Destroy(KyUtil.FindSibling(gameObject, "ribbon2"));

                mCutribbon1 = CommandManager.CreateKyObject("cutribbon5_", "cutribbon/cutribbon_01_05");
                mCutribbon1.transform.localPosition = new Vector3(-70, -122, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon1, true);
                mCutribbon2 = CommandManager.CreateKyObject("cutribbon6_", "cutribbon/cutribbon_01_07");
                mCutribbon2.transform.localPosition = new Vector3(5, -95, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon2, true);

                mIsCut = true;
            }

            mElapsedTime = 0.0f;

            mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 0.1f)
            {
                KyUtil.SetVisibleWithChildren(mScissors_, false);
                KyUtil.SetVisibleWithChildren(mScissors, true);

                // Without a cut the state goes back to null, which is the only condition under
                // which OnStartEvent starts another attempt.
                if (mIsCut)
                {
                    GameObject flower2 = KyUtil.FindSibling(gameObject, "flower2");
                    flower2.transform.localPosition = new Vector3(flower2.transform.localPosition.x,
                                                                  flower2.transform.localPosition.y + 3,
                                                                  flower2.transform.localPosition.z);
                    Object.Destroy(mCutribbon1);
                    mCutribbon1 = CommandManager.CreateKyObject("cutribbon5", "cutribbon/cutribbon_01_02");
                    mCutribbon1.transform.localPosition = new Vector3(-100, -143, 8);
                    KyUtil.SetVisibleWithChildren(mCutribbon1, true);
                    Object.Destroy(mCutribbon2);
                    mCutribbon2 = CommandManager.CreateKyObject("cutribbon6", "cutribbon/cutribbon_01_08");
                    mCutribbon2.transform.localPosition = new Vector3(10, -98, 8);
                    KyUtil.SetVisibleWithChildren(mCutribbon2, true);

					// The cast truncates, so a stored 2.0 matches; StopAll runs first so the
					// success jingle plays on its own.
					if ((int)CommandManager.GetVariable("enablecutting") == 2)
					{
	                    KyAudioManager.Instance.StopAll();
	                    KyAudioManager.Instance.PlayOneShot("jgl_success1");
					}

                    mState.Sequence++;
                }
                else
                {
                    mState.ChangeState(null);
                }
            }
        }
        else if (mState.Sequence == 2)
        {
            // Polled every frame. A match moves to sequence 3, which has no branch, so the state
            // stays non-null and later OnStartEvent calls are ignored. With enablecutting at 2
            // this never matches, and the state also stays here.
            if (CommandManager.GetVariable("enablecutting") == 1.0f)
            {
                GetComponent<KyCutribbon1Omae>().OnShowingConfusedFace();
                mState.Sequence++;
            }
        }

        return 0;
    }

    //-------------------------------------------------------------------------
    // External interfaces.

    public void OnStartEvent()
    {
        // Ignored while an attempt is running or after a cut, since only a null state lets it
        // start.
        if (mState.State == null)
        {
            mState.ChangeState(StateStartEvent);
        }
    }

    // Property: IsCut
    public bool IsCut
    {
        get { return mIsCut; }
    }

    // Property: CutCount
    public int CutCount
    {
        get { return mCutCount; }
    }
}
