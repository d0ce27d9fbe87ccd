/*
 * Runs a short dance sequence in which three characters jump and strike letter poses one after
 * another, while the player's own character poses once in response to a swipe. Start looks up the
 * scene objects by name and hides every pose and letter. Each frame, UpdateCore hands control to
 * mState, which runs StateCheckDir. StateCheckDir advances the characters' timeline only after
 * StartPrefab has set IsUpdate, but it reads input on every frame. A sideways swipe made while
 * IsCorrectTiming is true writes "result" through CommandManager, and the final step moves the
 * command timeline on.
 */
using UnityEngine;

public class KyYmca : KyScriptObject
{
	private GameObject mYgirl;
	private GameObject mMgirl;
	private GameObject mOmae;
	private GameObject mAgirl;
	private GameObject mYmoji;
	private GameObject mMmoji;
	private GameObject mAmoji;

	private GameObject mYgirlDone;
	private GameObject mMgirlDone;
	private GameObject mAgirlDone;
	/// <summary>
	/// Indexed by mOmaeState minus one: 0 up, 1 down, 2 left, 3 right.
	/// </summary>
	private GameObject [] mOmaeDone = new GameObject [4];
	private GameObject [] mOmaeMoji = new GameObject [4];
	/// <summary>
	/// -1 means no swipe yet and 0 means the player's pose has finished; neither value matches an
	/// animation branch. Values 1 to 4 pick the pose to play.
	/// </summary>
	private int mOmaeState = -1;
	/// <summary>
	/// Cleared by the first swipe that passes the threshold, so only one swipe is ever accepted.
	/// </summary>
	private bool ControlOnce = true;

	private KyStateManager mState = new KyStateManager();

	private KyInputDrag mInput = new KyInputDrag();

	private int state;
	private int done;

	/// <summary>
	/// Step counter within one character's turn (0 jump, 1 pose shown, 2 letter shown, 3 window
	/// closed). It gates each timed action to a single frame.
	/// </summary>
	private int HitoState;
	/// <summary>
	/// Same step counter as HitoState, but for the player's character, so both animations can
	/// overlap.
	/// </summary>
	private int OmaeState;
	private float mElapsedTime;
	/// <summary>
	/// Separate timer from mElapsedTime so the player's pose runs on its own clock while the others
	/// dance.
	/// </summary>
	private float ElapsedTime;

	private bool IsUpdate;

	private bool IsCorrectTiming;

	protected 
	override void Start()
	{
		base.Start();

		mYgirl = KyUtil.FindSibling(gameObject, "yGirl");
		mMgirl = KyUtil.FindSibling(gameObject, "mGirl");
		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mAgirl = KyUtil.FindSibling(gameObject, "aGirl");
		mYmoji = KyUtil.FindSibling(gameObject, "yMoji");
		mMmoji = KyUtil.FindSibling(gameObject, "mMoji");
		mAmoji = KyUtil.FindSibling(gameObject, "aMoji");
		KyUtil.SetVisibleWithChildren (mYmoji, false);
		KyUtil.SetVisibleWithChildren (mMmoji, false);
		KyUtil.SetVisibleWithChildren (mAmoji, false);

		mYgirlDone = KyUtil.FindSibling(gameObject, "yGirl_done");
		mMgirlDone = KyUtil.FindSibling(gameObject, "mGirl_done");
		mAgirlDone = KyUtil.FindSibling(gameObject, "aGirl_done");
		KyUtil.SetVisibleWithChildren (mYgirlDone, false);
		KyUtil.SetVisibleWithChildren (mMgirlDone, false);
		KyUtil.SetVisibleWithChildren (mAgirlDone, false);

		mOmaeDone [0] = KyUtil.FindSibling (gameObject, "yOmae");
		mOmaeDone [1] = KyUtil.FindSibling (gameObject, "mOmae");
		mOmaeDone [2] = KyUtil.FindSibling (gameObject, "crOmae");
		mOmaeDone [3] = KyUtil.FindSibling (gameObject, "cnOmae");
		mOmaeDone [3].transform.localRotation = Quaternion.Euler(0,180.0f, 0);   
		KyUtil.SetVisibleWithChildren (mOmaeDone [0], false);
		KyUtil.SetVisibleWithChildren (mOmaeDone [1], false);
		KyUtil.SetVisibleWithChildren (mOmaeDone [2], false);
		KyUtil.SetVisibleWithChildren (mOmaeDone [3], false);


		mOmaeMoji [0] = KyUtil.FindSibling (gameObject, "omaeY");
		mOmaeMoji [1] = KyUtil.FindSibling (gameObject, "omaeM");
		mOmaeMoji [2] = KyUtil.FindSibling (gameObject, "omaeCR");
		mOmaeMoji [3] = KyUtil.FindSibling (gameObject, "omaeCN");
		mOmaeMoji [3].transform.localRotation = Quaternion.Euler(0,180.0f, 0); 
		KyUtil.SetVisibleWithChildren (mOmaeMoji [0], false);
		KyUtil.SetVisibleWithChildren (mOmaeMoji [1], false);
		KyUtil.SetVisibleWithChildren (mOmaeMoji [2], false);
		KyUtil.SetVisibleWithChildren (mOmaeMoji [3], false);

		mState.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mState.Execute ();
	}

	private int StateCheckDir()
	{
		// Until StartPrefab runs, nothing in the timeline below moves, but CheckUserInput still
		// runs.
		if (IsUpdate == true) {
			if (mState.Sequence == 0) {
				// The timer is exactly zero only on the first frame of a phase, because it is
				// increased straight after, so the jump is added once.
				if (mElapsedTime == 0.0f) {
					KyJumpTweener tw = mYgirl.AddComponent<KyJumpTweener> ();
					tw.JumpTime = 0.4f;
					tw.JumpHeight = 50.0f;
					tw.Jump ();
				}

				mElapsedTime += DeltaTime;
				// Branches are tested from the latest threshold down, and each needs the matching
				// HitoState, so at most one step fires per frame. If the first frame past 1.0 s
				// lands at 1.25 s with HitoState 0, the 1.2 s test fails and the pose step fires;
				// the letter appears on the next frame.
				if (mElapsedTime > 1.8f) {
					mElapsedTime = 0.0f;
					HitoState = 0;
					mState.Sequence += 1;
				} else if (mElapsedTime > 1.2f&&HitoState==1) {
					KyUtil.SetVisibleWithChildren (mYmoji, true);
					KyAudioManager.Instance.PlayOneShot("vo_y_plural");
					HitoState++;
				} else if (mElapsedTime > 1.0f&&HitoState==0) {
					KyUtil.SetVisibleWithChildren (mYgirl, false);
					KyUtil.SetVisibleWithChildren (mYgirlDone, true);
					KyAudioManager.Instance.PlayOneShot("se_move2");
					HitoState++;
				}
			} else if (mState.Sequence == 1) {
				if (mElapsedTime == 0.0f) {
					KyJumpTweener tw = mMgirl.AddComponent<KyJumpTweener> ();
					tw.JumpTime = 0.4f;
					tw.JumpHeight = 50.0f;
					tw.Jump ();
				}

				mElapsedTime += DeltaTime;
				// This turn runs 3.8 s instead of 1.8 s, leaving time for the player to answer.
				if (mElapsedTime > 3.8f) {
					mElapsedTime = 0.0f;
					HitoState = 0;
					mState.Sequence += 1;
				} else if (mElapsedTime > 2.0f && HitoState == 2) {
					IsCorrectTiming = false;
					HitoState++;
				} else if (mElapsedTime > 1.2f && HitoState == 1) {
					KyUtil.SetVisibleWithChildren (mMmoji, true);
					IsCorrectTiming = true;
					KyAudioManager.Instance.PlayOneShot ("vo_m_plural");
					HitoState++;
				} else if (mElapsedTime > 1.0f && HitoState == 0) {
					KyUtil.SetVisibleWithChildren (mMgirl, false);
					KyUtil.SetVisibleWithChildren (mMgirlDone, true);
					KyAudioManager.Instance.PlayOneShot ("se_move2");
					HitoState++;
				}
			}
			else if (mState.Sequence == 2) {
				if (mElapsedTime == 0.0f) {
					KyJumpTweener tw = mAgirl.AddComponent<KyJumpTweener> ();
					tw.JumpTime = 0.4f;
					tw.JumpHeight = 50.0f;
					tw.Jump ();
				}

				mElapsedTime += DeltaTime;
			if (mElapsedTime > 1.8f) {
					mElapsedTime = 0.0f;
					mState.Sequence += 1; 
				} else if (mElapsedTime > 1.2f&&HitoState==1) {
					KyUtil.SetVisibleWithChildren (mAmoji, true);
					KyAudioManager.Instance.PlayOneShot("vo_a_plural");
					HitoState++;
				} else if (mElapsedTime > 1.0f&&HitoState==0) {
					KyUtil.SetVisibleWithChildren (mAgirl, false);
					KyUtil.SetVisibleWithChildren (mAgirlDone, true);
					KyAudioManager.Instance.PlayOneShot("se_move2");
					HitoState++;
				}
			}
			else if (mState.Sequence == 3) {
				// mElapsedTime was reset when the previous turn ended, so this waits 1.0 s.
				// Sequence moves to 4, which no branch handles, so MoveFrame is called only once.
				mElapsedTime += DeltaTime;
				if (mElapsedTime > 1.0f) {
					mState.Sequence++;
					CommandManager.MoveFrame (6000, 1); 
				}
			}
		}
		CheckUserInput ();
		// The four branches below differ only in the pose index and voice line. Each one jumps,
		// switches pose at 1.0 s, shows the letter at 1.2 s, and sets mOmaeState to 0 at 1.8 s to
		// stop.
		if(mOmaeState==1){
			if (ElapsedTime == 0.0f) {
				KyJumpTweener tw = mOmae.AddComponent<KyJumpTweener> ();
				tw.JumpTime = 0.4f;
				tw.JumpHeight = 50.0f;
				tw.Jump ();
			}

			ElapsedTime += DeltaTime;
			if (ElapsedTime > 1.8f) {
				ElapsedTime = 0.0f;
				mOmaeState=0;
			} else if (ElapsedTime > 1.2f && OmaeState == 1) {
				KyUtil.SetVisibleWithChildren (mOmaeMoji [0], true);
				KyAudioManager.Instance.PlayOneShot("vo_y_plural");
				OmaeState++;
			} else if (ElapsedTime > 1.0f && OmaeState == 0) {
				KyUtil.SetVisibleWithChildren (mOmae, false);
				KyUtil.SetVisibleWithChildren (mOmaeDone [0], true);
				KyAudioManager.Instance.PlayOneShot("se_move2");
				OmaeState++;
			}
		}
		else if (mOmaeState == 2) {
			if (ElapsedTime == 0.0f) {
				KyJumpTweener tw = mOmae.AddComponent<KyJumpTweener> ();
				tw.JumpTime = 0.4f;
				tw.JumpHeight = 50.0f;
				tw.Jump ();
			}

			ElapsedTime += DeltaTime;
			if (ElapsedTime > 1.8f) {
				ElapsedTime = 0.0f;
				mOmaeState=0;
			} else if (ElapsedTime > 1.2f && OmaeState == 1) {
				KyUtil.SetVisibleWithChildren (mOmaeMoji [1], true);
				KyAudioManager.Instance.PlayOneShot("vo_m_plural");
				OmaeState++;
			} else if (ElapsedTime > 1.0f && OmaeState == 0) {
				KyUtil.SetVisibleWithChildren (mOmae, false);
				KyUtil.SetVisibleWithChildren (mOmaeDone [1], true);
				KyAudioManager.Instance.PlayOneShot("se_move2");
				OmaeState++;
			}
		} else if (mOmaeState == 3) {
			if (ElapsedTime == 0.0f) {
				KyJumpTweener tw = mOmae.AddComponent<KyJumpTweener> ();
				tw.JumpTime = 0.4f;
				tw.JumpHeight = 50.0f;
				tw.Jump ();
			}

			ElapsedTime += DeltaTime;
			if (ElapsedTime > 1.8f) {
				ElapsedTime = 0.0f;
				mOmaeState=0;
			} else if (ElapsedTime > 1.2f && OmaeState == 1) {
				KyUtil.SetVisibleWithChildren (mOmaeMoji [2], true);
				KyAudioManager.Instance.PlayOneShot("vo_c_plural");
				OmaeState++;
			} else if (ElapsedTime > 1.0f && OmaeState == 0) {
				KyUtil.SetVisibleWithChildren (mOmae, false);
				KyUtil.SetVisibleWithChildren (mOmaeDone [2], true);
				KyAudioManager.Instance.PlayOneShot("se_move2");
				OmaeState++;
			}
		} else if (mOmaeState == 4) {
			if (ElapsedTime == 0.0f) {
				KyJumpTweener tw = mOmae.AddComponent<KyJumpTweener> ();
				tw.JumpTime = 0.4f;
				tw.JumpHeight = 50.0f;
				tw.Jump ();
			}

			ElapsedTime += DeltaTime;
			if (ElapsedTime > 1.8f) {
				ElapsedTime = 0.0f;
				mOmaeState=0;
			} else if (ElapsedTime > 1.2f && OmaeState == 1) {
				KyUtil.SetVisibleWithChildren (mOmaeMoji [3], true);
				KyAudioManager.Instance.PlayOneShot("vo_c_plural");
				OmaeState++;
			} else if (ElapsedTime > 1.0f && OmaeState == 0) {
				KyUtil.SetVisibleWithChildren (mOmae, false);
				KyUtil.SetVisibleWithChildren (mOmaeDone [3], true);
				KyAudioManager.Instance.PlayOneShot("se_move2");
				OmaeState++;
			}
		}
		return 0;
	}

	void CheckUserInput()
	{
		// In preview mode, mInput is not updated, so its state and delta stay as they were.
		if (CommandManager.PreviewMode == false) {
			mInput.Update ();
		}

		// Horizontal movement is checked first, so a diagonal drag of (15, 20) counts as a right
		// swipe. Movement within 10 units on both axes is ignored and can be retried on a later
		// frame.
		if ((mInput.InputState == KyInputDrag.State.TouchDown)&& (ControlOnce == true)) {
			if (mInput.DeltaPosition.x > 10.0f) { 
				if (IsCorrectTiming == true) {
					// A right swipe scores 1 and a left swipe scores 3, and only inside the
					// window. Vertical swipes never set "result", and a miss leaves it untouched.
					CommandManager.SetVariable ("result", 1f);
				}
				mOmaeState = 4;
				ControlOnce = false;
			}
			else if(mInput.DeltaPosition.x < -10.0f){
				if (IsCorrectTiming == true) {
					CommandManager.SetVariable ("result", 3f);
				}
				mOmaeState = 3;
				ControlOnce = false;
			}
			else if(mInput.DeltaPosition.y > 10.0f){
				mOmaeState = 1;
				ControlOnce = false;
			}
			else if(mInput.DeltaPosition.y < -10.0f){
				mOmaeState = 2;
				ControlOnce = false;
			}
		}
	}
	public void
	StartPrefab()
	{
		DebugUtil.Log(" ### StartPrefab");
		// Starts the characters' timeline on the next frame that StateCheckDir runs.
		IsUpdate = true;
	}
}
