/*
 * Drives a side-step minigame character by swapping which sibling sprite object is visible, one
 * frame at a time, and scores the player's left/right input pattern. The public On* entry points
 * start an action only when the state manager is idle: they snapshot the sprite's position into
 * mCurrentPosition and hand control to a state handler, which UpdateCore ticks on each update.
 * Each handler advances mState.Sequence once its delay has passed, hides the frame held in mOmae
 * and shows the next one at an offset from that snapshot. Left and right moves also feed
 * PushDirection, which counts completed back-and-forth patterns and marks the run as failed if the
 * net offset reaches two steps. OnEvaluation switches state without waiting for idle; the finish
 * state then writes the "result" and optional "secret" variables through CommandManager before
 * jumping to frame 9000.
 */
using UnityEngine;

//------------------------------------------------------------------------
// Ky MiniGame Object
//------------------------------------------------------------------------
public class KySidestep : KyScriptObject {
	/// <summary>
	/// Net of all left (-1) and right (+1) moves pushed while mAlive is true; PushDirection keeps
	/// it within -1..1, and a move that would reach -2 or 2 ends the run.
	/// </summary>
	private int mDirectionSum;
	/// <summary>
	/// Number of moves in the current pattern, from 1 to 4; reset to 1 when the third move repeats
	/// the first direction, and to 0 after a success.
	/// </summary>
	private int mDirectionState;
	/// <summary>
	/// Direction of the first move of a pattern, compared against the third move.
	/// </summary>
	private int mOldDirection;
	/// <summary>
	/// Count of completed patterns, read by both finish states to pick the result.
	/// </summary>
	private int mSuccessCount;
	/// <summary>
	/// 0 until a jump sets 1 or a sit-down sets -1, and the later of the two wins; the finish
	/// states turn 1 into secret 58 and -1 into secret 57.
	/// </summary>
	private int mSecretState;
	/// <summary>
	/// Stays true until a jump, a sit-down or an out-of-range move; once false, PushDirection
	/// ignores further moves, so mSuccessCount is frozen.
	/// </summary>
	private bool mAlive = true;
	/// <summary>
	/// Set once in Start from the game mode. It turns off the drop-down check, turns on the
	/// off-screen check and selects StateFinishYomanai.
	/// </summary>
	private bool isYomanaiMode = false;
	/// <summary>
	/// Set only in Yomanai mode, when a move starts from an x at or beyond ±220.
	/// </summary>
	private bool mBeyondScreen = false;
	/// <summary>
	/// Time since the current animation frame was shown. Every state adds DeltaTime first and
	/// zeroes this on each frame change, so each threshold is the hold time of one frame.
	/// </summary>
	private float mElapsedTime = 0.0f;
	/// <summary>
	/// Net step count that keeps changing even after mAlive goes false; it is read only to choose
	/// the step sound.
	/// </summary>
	private int OmaePosition = 0;
	/// <summary>
	/// Position of the displayed sprite captured when an action begins; every frame position in the
	/// states is an offset from it.
	/// </summary>
	private Vector3 mCurrentPosition = Vector3.zero;
	/// <summary>
	/// Currently displayed sprite object; each state hides it, reassigns it to the next frame's
	/// sibling and shows that.
	/// </summary>
	private GameObject mOmae;
	/// <summary>
	/// Holds the active state handler; State is null while idle, and that is the condition every
	/// On* method except OnEvaluation checks before starting an action.
	/// </summary>
	private KyStateManager mState = new KyStateManager();

	/// <summary>
	/// Uses the standing frame sidestep_01 as the first displayed sprite and records whether the
	/// game runs in Yomanai mode, which changes both the move rules and the scoring.
	/// </summary>
	protected override void Start() {
		base.Start();
		// Init object links
		mOmae = KyUtil.FindSibling(gameObject, "sidestep_01");

		if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			isYomanaiMode = true;
		}
	}
	
	/// <summary>
	/// Runs whichever state handler is active; with no state set, nothing animates.
	/// </summary>
	protected override void UpdateCore() {
		mState.Execute ();
	}
	
	//--------------------------------------------------------------------
	// State
	//--------------------------------------------------------------------
	private int StateStartJump()
	{
		// Frame 04_01 shows at once and 04_02 after 0.08 s. A KyJumpTweener then runs a 0.2 s jump
		// of height 50 on 04_02, and after 0.4 s it is removed and 04_01 shows again for 0.08 s
		// before the standing frame returns and the state goes idle. Because step 0 runs on the
		// first tick, the first frame change has no delay.
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmae = KyUtil.FindSibling(gameObject, "sidestep_04_01");
			mOmae.transform.localPosition = mCurrentPosition;
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 1) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_04_02");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 2) {
			// The tweener is added to the 04_02 frame shown in the previous step; step 3 destroys
			// it after 0.4 s, twice the jump time.
			KyJumpTweener tweener = mOmae.AddComponent<KyJumpTweener>();
			tweener.JumpTime = 0.2f;
			tweener.JumpHeight = 50.0f;
			tweener.Jump();
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 3) {
			if(mElapsedTime >= 0.4f) {
				Destroy(mOmae.GetComponent<KyJumpTweener>());
				KyUtil.SetVisibleWithChildren(mOmae, false);
				// mOmae still points to 04_02 here, so 04_01 is shown through a fresh lookup and
				// keeps the position set in step 0.
				KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "sidestep_04_01"), true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 4) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "sidestep_04_01"), false);
				// sidestep_01 is shown without a new position, so it keeps whatever position it
				// last had.
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_01");
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				// Clearing the state lets the On* methods accept the next action.
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Plays the crouch frames 05_05 down to 05_01, 0.08 s apart, all at the snapshot position.
	/// Unlike the other actions it ends on 05_01 rather than the standing frame, so the character
	/// stays crouched until another action hides 05_01.
	/// </summary>
	private int StateStartSitDown()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_05");
			mOmae.transform.localPosition = mCurrentPosition;
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 1) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_04");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 2) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_03");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 3) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_02");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 4) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_01");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.ChangeState(null);
			}
		}

		return 0;
	}

	/// <summary>
	/// Reverse of the sit-down: frames 05_02 up to 05_05 and then sidestep_01, each after 0.08 s.
	/// It leaves mAlive and mSecretState alone, so standing up does not undo a sit-down's effect on
	/// scoring.
	/// </summary>
	private int StateStartStandUp()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_02");
			mOmae.transform.localPosition = mCurrentPosition;
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 1) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_03");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 2) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_04");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 3) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_05_05");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 4) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_01");
				mOmae.transform.localPosition = mCurrentPosition;
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Left fall, entered from StateStartMoveLeft. The first three frames match the left step;
	/// frames 03_01 to 03_05 then sit 55 to 60 units left and 5 to 200 below the snapshot y. Delays
	/// of 0.08, 0.07 and then six of 0.08 s give at least 0.63 s before the sprite is hidden.
	/// </summary>
	private int StateLeftDropDown()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			KyAudioManager.Instance.PlayOneShot("se_fall");
			
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_02");
			// Like the step frames, these first fall frames use y 0 rather than the snapshot's y.
			mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 10.0f, 0.0f, 0.0f);
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 1) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_01");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 35.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 2) {
			if(mElapsedTime >= 0.07f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_11");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 45.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 3) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_01");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 55.0f, mCurrentPosition.y - 5.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 4) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_02");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 60.0f, mCurrentPosition.y - 35.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 5) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_03");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 60.0f, mCurrentPosition.y - 80.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 6) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_04");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 60.0f, mCurrentPosition.y - 140.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 7) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_05");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 60.0f, mCurrentPosition.y - 200.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			} 
		} else if(mState.Sequence == 8) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mElapsedTime = 0.0f;
				// Leaves the sprite hidden and sends command playback to frame 6000 instead of
				// returning to a standing frame.
				CommandManager.MoveFrame(6000, 0);
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Moves one 55-unit step left over four frames, shown at offsets of 10, 35, 45 and 55, and
	/// ends on the standing frame 55 left of the snapshot. Step 0 runs with no delay and also
	/// decides whether this move becomes a fall instead.
	/// </summary>
	private int StateStartMoveLeft()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			// OnStartMoveLeft has already decremented OmaePosition, so se_step2 plays when the
			// move brings the net count to 0 (for example a left step from 1); otherwise se_step1
			// plays.
			if(OmaePosition == 0)
			{
				KyAudioManager.Instance.PlayOneShot("se_step2");
			}
			else
			{
				KyAudioManager.Instance.PlayOneShot("se_step1");
			}

			if(isYomanaiMode == true)
			{
				// Checks the pre-step position. For example, starting from x 0, four left steps
				// reach -220 and the fifth sets the flag; the step still plays normally.
				if(mOmae.transform.localPosition.x <= -220f)
				{
					DebugUtil.Log("--- LEFT Beyond Screen");
					mBeyondScreen = true;
				}
			}

			if(isYomanaiMode == false)
			{
				// Exact float comparison against the pre-step x. For example, from x 0 one left
				// step leaves the sprite at exactly -55, so the next left step in normal mode
				// becomes a fall. The early return leaves the current frame visible, and the drop
				// state's first step hides it.
				if(mOmae.transform.localPosition.x == -55.0f) {
					mState.ChangeState(StateLeftDropDown);
					return 0;
				}
			}
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_02");
			mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 10.0f, 0.0f, 0.0f);
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 1) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_01");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 35.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 2) {
			if(mElapsedTime >= 0.07f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_11");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 45.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 3) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_10");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 55.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 4) {
			if(mElapsedTime >= 0.1f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_01");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x - 55.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Right-hand counterpart of StateLeftDropDown, with positive x offsets and frames 02_06, 02_05
	/// and 02_04. The shared 03_0x fall frames are turned 180° about Y before each is shown, so
	/// they face the other way.
	/// </summary>
	private int StateRightDropDown()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			KyAudioManager.Instance.PlayOneShot("se_fall");
			
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_06");
			mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 10.0f, 0.0f, 0.0f);
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 1) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_05");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 35.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 2) {
			if(mElapsedTime >= 0.07f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_04");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 45.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 3) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_01");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 55.0f, mCurrentPosition.y - 5.0f, 0.0f);
				mOmae.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 4) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_02");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 60.0f, mCurrentPosition.y - 35.0f, 0.0f);
				mOmae.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 5) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_03");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 60.0f, mCurrentPosition.y - 80.0f, 0.0f);
				mOmae.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 6) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_04");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 60.0f, mCurrentPosition.y - 140.0f, 0.0f);
				mOmae.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 7) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_03_05");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 60.0f, mCurrentPosition.y - 200.0f, 0.0f);
				mOmae.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			} 
		} else if(mState.Sequence == 8) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mElapsedTime = 0.0f;
				// As in the left fall, the sprite is left hidden and playback jumps to frame 6000.
				CommandManager.MoveFrame(6000, 0);
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Right-hand counterpart of StateStartMoveLeft, with the same timings, offsets of +10, +35,
	/// +45 and +55, and frames 02_06, 02_05, 02_04 and 02_03, ending on the standing frame 55 right
	/// of the snapshot.
	/// </summary>
	private int StateStartMoveRight()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			if(OmaePosition == 0)
			{
				KyAudioManager.Instance.PlayOneShot("se_step2");
			}
			else
			{
				KyAudioManager.Instance.PlayOneShot("se_step1");
			}

			if(isYomanaiMode == true)
			{
				// From x 0, four right steps reach 220, so the fifth right step sets
				// mBeyondScreen.
				if(mOmae.transform.localPosition.x >= 220f)
				{
					DebugUtil.Log("--- RIGHT Beyond Screen");
					mBeyondScreen = true;
				}
			}

			if(isYomanaiMode == false)
			{
				// From x 0, one right step lands on exactly 55, so a second right step in normal
				// mode becomes StateRightDropDown.
				if(mOmae.transform.localPosition.x == 55.0f) {
					mState.ChangeState(StateRightDropDown);
					return 0;
				}
			}
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_06");
			mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 10.0f, 0.0f, 0.0f);
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if(mState.Sequence == 1) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_05");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 35.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 2) {
			if(mElapsedTime >= 0.07f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_04");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 45.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 3) {
			if(mElapsedTime >= 0.08f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_02_03");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 55.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 4) {
			if(mElapsedTime >= 0.1f) {
				KyUtil.SetVisibleWithChildren(mOmae, false);
				mOmae = KyUtil.FindSibling(gameObject, "sidestep_01");
				mOmae.transform.localPosition = new Vector3(mCurrentPosition.x + 55.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mElapsedTime = 0.0f;
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Waits 1.5 s, then maps the run to result 0–3. Result 3 needs four or more patterns with
	/// mAlive still true; otherwise three or more patterns give 2. Every branch except the first
	/// and the "one or more with no secret" branch also writes secret 58 or 57 when a jump or
	/// sit-down happened.
	/// </summary>
	private int StateFinish()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			if(mElapsedTime >= 1.5f) {
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 1) {
			DebugUtil.Log(" ## mAlive=" + mAlive);
			DebugUtil.Log(" ## mSecretState=" + mSecretState);
			// For example, five patterns followed by a jump fail the first test and take the
			// second, giving secret 58 and result 2. Two patterns with no jump or sit-down skip
			// the third test and get result 1. One pattern after a sit-down falls to the last
			// branch, giving secret 57 and result 0.
			if(mSuccessCount >= 4 && mAlive == true) {
				CommandManager.SetVariable("result", 3.0f);
			} else if(mSuccessCount >= 3) {
				if(mSecretState != 0) {
					if(mSecretState == 1) {
						CommandManager.SetVariable("secret", 58.0f);
					} else {
						CommandManager.SetVariable("secret", 57.0f);
					}
				}
				CommandManager.SetVariable("result", 2.0f);
			} else if(mSuccessCount >= 2 && mSecretState != 0) {
				if(mSecretState == 1) {
					CommandManager.SetVariable("secret", 58.0f);
				} else {
					CommandManager.SetVariable("secret", 57.0f);
				}
				CommandManager.SetVariable("result", 1.0f);
			} else if(mSuccessCount >= 1 && mSecretState == 0) {
				CommandManager.SetVariable("result", 1.0f);
			} else {
				if(mSecretState != 0) {
					if(mSecretState == 1) {
						CommandManager.SetVariable("secret", 58.0f);
					} else {
						CommandManager.SetVariable("secret", 57.0f);
					}
				}
				CommandManager.SetVariable("result", 0.0f);
			}
			// Clearing the state after the jump to frame 9000 means the variables are written only
			// once.
			CommandManager.MoveFrame(9000, 0);
			mState.ChangeState(null);
		}	
		return 0;
	}

	/// <summary>
	/// Yomanai scoring runs the other way: with mAlive still true the result is 0. After a failure,
	/// fewer patterns score higher, but only if the character went off screen or jumped or sat
	/// down.
	/// </summary>
	private int StateFinishYomanai()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0) {
			if(mElapsedTime >= 1.5f) {
				mState.Sequence ++;
			}
		} else if(mState.Sequence == 1) {
			DebugUtil.Log(" ## mSuccessCount=" + mSuccessCount);
			DebugUtil.Log(" ## mAlive=" + mAlive);
			DebugUtil.Log(" ## mSecretState=" + mSecretState);
			DebugUtil.Log(" ## mBeyondScreen=" + mBeyondScreen);
			if(mAlive == true) {
				CommandManager.SetVariable("result", 0.0f);
			} else {
				// With mAlive false: three patterns and a jump give secret 58 and result 1. One
				// pattern with only mBeyondScreen set gives secret 57, because mSecretState 0
				// takes the else branch, and result 3. No off-screen move and no jump or sit-down
				// gives result 0 and no secret.
				if(mSuccessCount >= 3 && (mBeyondScreen == true || mSecretState != 0)) {
					if(mSecretState == 1) {
						CommandManager.SetVariable("secret", 58.0f);
					} else {
						CommandManager.SetVariable("secret", 57.0f);
					}
					CommandManager.SetVariable("result", 1.0f);
				} else if(mSuccessCount >= 2 && (mBeyondScreen == true || mSecretState != 0)) {
					if(mSecretState == 1) {
						CommandManager.SetVariable("secret", 58.0f);
					} else {
						CommandManager.SetVariable("secret", 57.0f);
					}
					CommandManager.SetVariable("result", 2.0f);
				} else if(mSuccessCount < 2 && (mBeyondScreen == true || mSecretState != 0)) {
					if(mSecretState == 1) {
						CommandManager.SetVariable("secret", 58.0f);
					} else {
						CommandManager.SetVariable("secret", 57.0f);
					}
					CommandManager.SetVariable("result", 3.0f);
				} else {
					CommandManager.SetVariable("result", 0.0f);
				}
			}
			CommandManager.MoveFrame(9000, 0);
			mState.ChangeState(null);
		}
		return 0;
	}

	//------------------------------------------------------------------------
	// Public methods
	//------------------------------------------------------------------------
	public void OnStartJump()
	{
		// Ignored while any action is animating. A jump stops pattern scoring by clearing mAlive
		// and records secret state 1, replacing an earlier sit-down's -1.
		if(mState.State == null) {
			mAlive = false;
			mSecretState = 1;
			mCurrentPosition = mOmae.transform.localPosition;
			mState.ChangeState(StateStartJump);	
		}
	}

	public void OnStartSitDown()
	{
		if(mState.State == null) {
			mAlive = false;
			// Like a jump, this stops pattern scoring, but it records -1, which later becomes
			// secret 57.
			mSecretState = -1;
			mCurrentPosition = mOmae.transform.localPosition;
			mState.ChangeState(StateStartSitDown);	
		}
	}

	public void OnStartStandUp()
	{
		if(mState.State == null) {
			// Only captures the position; the scoring state is unchanged.
			mCurrentPosition = mOmae.transform.localPosition;
			mState.ChangeState(StateStartStandUp);	
		}
	}

	public void OnStartMoveLeft()
	{
		if(mState.State == null) {
			// OmaePosition and PushDirection update before the state starts, so a move that turns
			// into a fall still counts, and the step sound sees the new count.
			OmaePosition -= 1;
			PushDirection(-1);
            // Snapshot taken before the state runs. The edge checks read mOmae's pre-step x, and
            // all frame offsets use this value.
            mCurrentPosition = mOmae.transform.localPosition;
			mState.ChangeState(StateStartMoveLeft);
		}
	}
	
	public void OnStartMoveRight()
	{
		if(mState.State == null) {
			OmaePosition += 1;
			PushDirection(1);
			mCurrentPosition = mOmae.transform.localPosition;
			mState.ChangeState(StateStartMoveRight);
		}
	}

	/// <summary>
	/// Does not wait for idle: it replaces any running action with the finish state. Zeroing
	/// mElapsedTime starts the 1.5 s wait from this call.
	/// </summary>
	public void OnEvaluation()
	{
		mElapsedTime = 0.0f;
		if(isYomanaiMode == true)
		{
			mState.ChangeState (StateFinishYomanai);
		} else
		{
			mState.ChangeState (StateFinish);
		}
	}

	/// <summary>
	/// Scores alternating moves. If the first move is d, the second must be -d, since a second d
	/// makes the sum ±2 and ends the run. A third move equal to d restarts the count at 1, while -d
	/// followed by d on the fourth move brings the sum back to 0 and counts a success. For example,
	/// L R R L gives sums -1, 0, 1, 0 across states 1–4, so mSuccessCount rises by one and the
	/// state resets to 0.
	/// </summary>
	private void PushDirection(int direction)
	{
		if(mAlive == false) {
			return;
		}

		mDirectionSum += direction;
		mDirectionState ++;

		// The range check uses the sum after this move is added; the move that reaches -2 or 2 is
		// not undone, and clearing mAlive stops all later counting.
		if (-2 < mDirectionSum && mDirectionSum < 2) {
			if(mDirectionState == 1) {
				mOldDirection = direction;
			} else if(mDirectionState == 3) {
				// Restarting at 1 leaves mOldDirection as it is, since it already equals this
				// direction. For example, L R L R R L restarts at the third L and then succeeds
				// once on the final L.
				if(mOldDirection == direction) {
					mDirectionState = 1;
				}
			} else if(mDirectionState == 4){ 
				if(mDirectionSum == 0) {
					mSuccessCount ++;
					mDirectionState = 0;
					DebugUtil.Log("------ SUCCESS=" + mSuccessCount);
				}
			}
		} else {
			DebugUtil.Log("--- out of range!");
			mAlive = false;
		}
	}
}
