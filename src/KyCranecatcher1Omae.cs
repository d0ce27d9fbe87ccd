/*
 * Runs a crane game as a frame-driven state machine. The crane slides left at 50 units per second
 * until OnMoveDown starts the drop; if it passes x −340 first, the run ends with selection 0. The
 * drop steps through catcher sprite pairs 2 to 5 at 0.2 s intervals, lowers the crane to y 143,
 * and picks what was caught from the crane's x, writing it to selection. It then plays the frames
 * in reverse and lifts, and the objects held in mTarget rise and travel right with the crane until
 * it passes x 360.
 */
using UnityEngine;

public class KyCranecatcher1Omae : KyScriptObject
{
	// hashijimani 58
	private const int mCatcherDist = 58;

	private GameObject mCrane;

	/// <summary>
	/// The shown right-hand catcher frame; the state methods reassign it to another sibling at each
	/// swap, so after a swap it names the frame just made visible.
	/// </summary>
	private GameObject mCatcher;
	private GameObject mCatcher_;

	/// <summary>
	/// Each state method reads and advances Sequence to step through its own sub-phases.
	/// </summary>
	private KyStateManager mState = new KyStateManager();

	/// <summary>
	/// Seconds since the last catcher frame swap, reset at each swap and compared against 0.2.
	/// </summary>
	private float mElapsedTime;

	/// <summary>
	/// Up to three objects picked up by the drop; null entries are skipped while the crane lifts
	/// and carries.
	/// </summary>
	private GameObject[] mTarget = new GameObject[3];

	public KyCranecatcher1Omae()
	{
	}
	
	/// <summary>
	/// Looks up the crane and the first catcher pair by sibling name before any state runs, because
	/// every state dereferences them, then starts the leftward slide.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		mCrane = KyUtil.FindSibling(gameObject, "crane");

		mCatcher = KyUtil.FindSibling(gameObject, "catcher1");
		mCatcher_ = KyUtil.FindSibling(gameObject, "catcher1_");

		mState.ChangeState(StateCraneMoveLeft);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// Movement is scaled by DeltaTime, so the speed is per second, not per frame. The catchers
	/// follow the crane's x at the fixed height 91. Crossing x −340 without a drop records
	/// selection 0 and clears the state.
	/// </summary>
	int StateCraneMoveLeft()
	{
		mCrane.transform.Translate(new Vector3(-50.0f, 0.0f, 0.0f) * DeltaTime);

		mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 40.0f);
		mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 40.0f);

		if (mCrane.transform.localPosition.x < -340.0f)
		{
			CommandManager.SetVariable("selection", 0.0f);
			CommandManager.MoveFrame(3000);
			mState.ChangeState(null);
		}

		return 0;
	}

	/// <summary>
	/// Shows catcher frame 2 as soon as Sequence is 0, then frames 3, 4 and 5 after more than 0.2 s
	/// each, so the descent starts about 0.6 s after the drop. Only then does the crane lower and
	/// decide the catch.
	/// </summary>
	int StateCraneMoveDown()
	{
		mElapsedTime += DeltaTime;

		// The old pair is hidden and the new pair is positioned before it is shown, so only one
		// frame pair is visible and it never appears at a stale spot.
		if (mState.Sequence == 0)
		{
			KyUtil.SetVisibleWithChildren(mCatcher, false);
			KyUtil.SetVisibleWithChildren(mCatcher_, false);

			mCatcher = KyUtil.FindSibling(gameObject, "catcher2");
			mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 40.0f);
			KyUtil.SetVisibleWithChildren(mCatcher, true);

			mCatcher_ = KyUtil.FindSibling(gameObject, "catcher2_");
			mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 40.0f);
			KyUtil.SetVisibleWithChildren(mCatcher_, true);

			// Restarting the timer here makes the next 0.2 s wait measure from this swap.
			mElapsedTime = 0.0f;
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (mElapsedTime > 0.2f)
			{
				KyUtil.SetVisibleWithChildren(mCatcher, false);
				KyUtil.SetVisibleWithChildren(mCatcher_, false);

				mCatcher = KyUtil.FindSibling(gameObject, "catcher3");
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher3_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);

				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
		{
			if (mElapsedTime > 0.2f)
			{
				KyUtil.SetVisibleWithChildren(mCatcher, false);
				KyUtil.SetVisibleWithChildren(mCatcher_, false);

				mCatcher = KyUtil.FindSibling(gameObject, "catcher4");
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher4_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);

				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 3)
		{
			if (mElapsedTime > 0.2f)
			{
				KyUtil.SetVisibleWithChildren(mCatcher, false);
				KyUtil.SetVisibleWithChildren(mCatcher_, false);

				mCatcher = KyUtil.FindSibling(gameObject, "catcher5");
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher5_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);

				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 4)
		{
				// The crane lowers at 40 units per second with the catchers 174 below it. Once y
				// is 143 or less, it snaps to exactly 143, so an overshoot from a large DeltaTime
				// does not change the resting height.
				if (mCrane.transform.localPosition.y > 143.0f)
				{
					mCrane.transform.Translate(new Vector3(0.0f, -40.0f, 0.0f) * DeltaTime);

					mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
					mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				}
				else
				{
					mCrane.transform.localPosition = new Vector3(mCrane.transform.localPosition.x, 143.0f, 35.0f);
					// At rest the catchers sit at 143 − 174 = −31.
					mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
					mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);

					// The crane's x chooses the catch. Windows over one object give odd
					// selections, windows between two neighbours give even ones and grab both, and
					// −187 to −167 grabs three. For example, x 90 falls in 80–100, giving the
					// robot and selection 3. An x outside every window, such as 120, gives 0 and
					// leaves mTarget as it was.
					if (mCrane.transform.localPosition.x >= 196.0f && mCrane.transform.localPosition.x <= 224.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "cat1");
						CommandManager.SetVariable("selection", 1.0f);
					}
					else if (mCrane.transform.localPosition.x >= 140.0f && mCrane.transform.localPosition.x <= 150.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "cat1");
						mTarget[1] = KyUtil.FindSibling(gameObject, "robot");
						CommandManager.SetVariable("selection", 2.0f);
					}
					else if (mCrane.transform.localPosition.x >= 80.0f && mCrane.transform.localPosition.x <= 100.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "robot");
						CommandManager.SetVariable("selection", 3.0f);
					}
					else if (mCrane.transform.localPosition.x >= 25.0f && mCrane.transform.localPosition.x <= 45.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "robot");
						mTarget[1] = KyUtil.FindSibling(gameObject, "girl1");
						CommandManager.SetVariable("selection", 4.0f);
					}
					else if (mCrane.transform.localPosition.x >= -11.0f && mCrane.transform.localPosition.x <= -3.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "girl1");
						CommandManager.SetVariable("selection", 5.0f);
					}
					else if (mCrane.transform.localPosition.x >= -45.0f && mCrane.transform.localPosition.x <= -25.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "girl1");
						mTarget[1] = KyUtil.FindSibling(gameObject, "cat2");
						CommandManager.SetVariable("selection", 6.0f);
					}
					else if (mCrane.transform.localPosition.x >= -90.0f && mCrane.transform.localPosition.x <= -75.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "cat2");
						CommandManager.SetVariable("selection", 7.0f);
					}
					else if (mCrane.transform.localPosition.x >= -187.0f && mCrane.transform.localPosition.x <= -167.0f)
					{
						mTarget[0] = KyUtil.FindSibling(gameObject, "girl2");
						mTarget[1] = KyUtil.FindSibling(gameObject, "girl3");
						mTarget[2] = KyUtil.FindSibling(gameObject, "girl4");
						CommandManager.SetVariable("selection", 8.0f);
					}
					else
					{
						CommandManager.SetVariable("selection", 0.0f);
					}

					// The lift begins in the same frame the catch is decided.
					mState.ChangeState(StateCraneMoveUp);
				}
		}

		return 0;
	}

	/// <summary>
	/// Mirrors the descent: shows frames 4, 3, 2 and 1 at 0.2 s intervals while the crane stays at
	/// the bottom, then raises the crane and any caught objects together.
	/// </summary>
	int StateCraneMoveUp()
	{
		mElapsedTime += DeltaTime;

		if (mState.Sequence == 0)
		{
			KyUtil.SetVisibleWithChildren(mCatcher, false);
			KyUtil.SetVisibleWithChildren(mCatcher_, false);

			mCatcher = KyUtil.FindSibling(gameObject, "catcher4");
			mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
			KyUtil.SetVisibleWithChildren(mCatcher, true);

			mCatcher_ = KyUtil.FindSibling(gameObject, "catcher4_");
			mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
			KyUtil.SetVisibleWithChildren(mCatcher_, true);

			mElapsedTime = 0.0f;
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (mElapsedTime > 0.2f)
			{
				KyUtil.SetVisibleWithChildren(mCatcher, false);
				KyUtil.SetVisibleWithChildren(mCatcher_, false);

				mCatcher = KyUtil.FindSibling(gameObject, "catcher3");
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher3_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);

				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
		{
			if (mElapsedTime > 0.2f)
			{
				KyUtil.SetVisibleWithChildren(mCatcher, false);
				KyUtil.SetVisibleWithChildren(mCatcher_, false);

				mCatcher = KyUtil.FindSibling(gameObject, "catcher2");
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher2_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);

				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 3)
		{
			if (mElapsedTime > 0.2f)
			{
				KyUtil.SetVisibleWithChildren(mCatcher, false);
				KyUtil.SetVisibleWithChildren(mCatcher_, false);

				mCatcher = KyUtil.FindSibling(gameObject, "catcher1");
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);
				
				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher1_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);
				
				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 4)
		{
			// The crane and its targets move by the same step each frame, so the caught objects
			// keep their offset to the claw while rising.
			if (mCrane.transform.localPosition.y < 265.0f)
			{
				mCrane.transform.Translate(new Vector3(0.0f, 40.0f, 0.0f) * DeltaTime);

				for (int i = 0; i < mTarget.Length; i++)
				{
					if (mTarget[i] != null)
					{
						mTarget[i].transform.Translate(new Vector3(0.0f, 40.0f, 0.0f) * DeltaTime);
					}
				}

				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 40.0f);
			}
			else
			{
				// Snaps to y 265 and puts the catchers at 91, which is 265 − 174, the same height
				// the horizontal states use.
				mCrane.transform.localPosition = new Vector3(mCrane.transform.localPosition.x, 265.0f, 35.0f);
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 40.0f);
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 40.0f);

				// Stops the first audio element immediately, with no fade, as the lift ends.
				KyAudioElement element = KyAudioManager.Instance.AudioElements[0];
				element.Stop(0.0f);

				mState.ChangeState(StateCraneMoveRight);
			}
		}

		return 0;
	}

	/// <summary>
	/// Carries the crane and caught objects right at 50 units per second. Past x 360 it ends the
	/// run, leaving selection as the descent set it.
	/// </summary>
	int StateCraneMoveRight()
	{
		mCrane.transform.Translate(new Vector3(50.0f, 0.0f, 0.0f) * DeltaTime);

		for (int i = 0; i < mTarget.Length; i++)
		{
			if (mTarget[i] != null)
			{
				mTarget[i].transform.Translate(new Vector3(50.0f, 0.0f, 0.0f) * DeltaTime);
			}
		}

		mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 40.0f);
		mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 40.0f);

		if (mCrane.transform.localPosition.x > 360.0f)
		{
			CommandManager.MoveFrame(3000);
			mState.ChangeState(null);
		}

		return 0;
	}

	/// <summary>
	/// Starts the drop from whatever state is running. The crane keeps the x it slid to, and that x
	/// later picks the catch.
	/// </summary>
	public void OnMoveDown()
	{
		mState.ChangeState(StateCraneMoveDown);
	}
}
