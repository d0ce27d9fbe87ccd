/*
 * Runs a crane game with a single catchable object. The crane slides left until OnMoveDown drops
 * the claw, or until x −340 ends the run. The drop plays a five-frame claw animation in 0.2 s
 * steps, descends to y 125, chooses the catch from the crane's x, then reverses the animation,
 * lifts and carries right past x 360. After choosing the catch, SetResult turns selection into the
 * result variable, using a different mapping in Yomanai mode. The catchers are placed at z 10 and
 * the crane is clamped to z 5.
 */
using UnityEngine;

public class KyCranecatcher2 : KyScriptObject
{
	// hashijimani 58
	private const int mCatcherDist = 58;

	private GameObject mCrane;

	private GameObject mCatcher;
	private GameObject mCatcher_;

	/// <summary>
	/// The single caught object, or null after a miss; the lift and carry skip it when null.
	/// </summary>
	private GameObject mTarget;

	private KyStateManager mState = new KyStateManager();

	/// <summary>
	/// Seconds since the last catcher frame swap, zeroed at each swap.
	/// </summary>
	private float mElapsedTime;

	public KyCranecatcher2()
	{
	}
	
	/// <summary>
	/// Resolves the crane and the first catcher pair by sibling name before any state runs, because
	/// every state uses them.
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
	/// Slides left at 50 units per second with the catchers at height 91.
	/// </summary>
	int StateCraneMoveLeft()
	{
		mCrane.transform.Translate(new Vector3(-50.0f, 0.0f, 0.0f) * DeltaTime);

		mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 10.0f);
		mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 10.0f);

		// A miss records selection 0. This path does not call SetResult, so result is not written
		// here.
		if (mCrane.transform.localPosition.x < -340.0f)
		{
			CommandManager.SetVariable("selection", 0.0f);
			CommandManager.MoveFrame(2000);
			mState.ChangeState(null);
		}

		return 0;
	}

	/// <summary>
	/// Shows catcher frame 2 at once, then frames 3, 4 and 5 after more than 0.2 s each, then
	/// lowers the crane and decides the catch.
	/// </summary>
	int StateCraneMoveDown()
	{
		mElapsedTime += DeltaTime;

		if (mState.Sequence == 0)
		{
			KyUtil.SetVisibleWithChildren(mCatcher, false);
			KyUtil.SetVisibleWithChildren(mCatcher_, false);

			mCatcher = KyUtil.FindSibling(gameObject, "catcher2");
			mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 10.0f);
			KyUtil.SetVisibleWithChildren(mCatcher, true);

			mCatcher_ = KyUtil.FindSibling(gameObject, "catcher2_");
			mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 10.0f);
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
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher3_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 10.0f);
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
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher4_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 10.0f);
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
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher5_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);

				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 4)
		{
				// Descends at 40 units per second. The snap to 125 absorbs any overshoot and puts
				// the catchers at −49, which equals 125 − 174.
				if (mCrane.transform.localPosition.y > 125.0f)
				{
					mCrane.transform.Translate(new Vector3(0.0f, -40.0f, 0.0f) * DeltaTime);

					mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 10.0f);
					mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 10.0f);
				}
				else
				{
					mCrane.transform.localPosition = new Vector3(mCrane.transform.localPosition.x, 125.0f, 5.0f);
					mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, -49.0f, 10.0f);
					mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, -49.0f, 10.0f);

					// Three windows select rifle (3), robot (2) or phone (1). For example, x 5
					// lies in −5 to 15, giving the robot and selection 2. An x such as 100 matches
					// none, giving selection 0 and no target.
					if (mCrane.transform.localPosition.x >= 170.0f && mCrane.transform.localPosition.x <= 220.0f)
					{
						mTarget = KyUtil.FindSibling(gameObject, "rifle");
						CommandManager.SetVariable("selection", 3.0f);
					}
					else if (mCrane.transform.localPosition.x >= -5.0f && mCrane.transform.localPosition.x <= 15.0f)
					{
						mTarget = KyUtil.FindSibling(gameObject, "robot");
						CommandManager.SetVariable("selection", 2.0f);
					}
					else if (mCrane.transform.localPosition.x >= -175.0f && mCrane.transform.localPosition.x <= -150.0f)
					{	// TELEPHONE
						mTarget = KyUtil.FindSibling(gameObject, "phone");
						CommandManager.SetVariable("selection", 1.0f);
					}
					else
					{
						CommandManager.SetVariable("selection", 0.0f);
					}

					// Must run after selection is written above, because SetResult reads it back.
					SetResult();

					mState.ChangeState(StateCraneMoveUp);
				}
		}

		return 0;
	}

	/// <summary>
	/// Replays frames 4, 3, 2 and 1 at the bottom, then lifts the crane and mTarget together to y
	/// 265. There the catchers return to 91 (265 − 174) and the first audio element stops without
	/// fade.
	/// </summary>
	int StateCraneMoveUp()
	{
		mElapsedTime += DeltaTime;

		if (mState.Sequence == 0)
		{
			KyUtil.SetVisibleWithChildren(mCatcher, false);
			KyUtil.SetVisibleWithChildren(mCatcher_, false);

			mCatcher = KyUtil.FindSibling(gameObject, "catcher4");
			// The crane stays at y 125 through these four swaps, so −49 matches crane y − 174.
			mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, -49.0f, 10.0f);
			KyUtil.SetVisibleWithChildren(mCatcher, true);

			mCatcher_ = KyUtil.FindSibling(gameObject, "catcher4_");
			mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, -49.0f, 10.0f);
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
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, -49.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher3_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, -49.0f, 10.0f);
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
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, -49.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher2_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, -49.0f, 10.0f);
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
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, -49.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher, true);

				mCatcher_ = KyUtil.FindSibling(gameObject, "catcher1_");
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, -49.0f, 10.0f);
				KyUtil.SetVisibleWithChildren(mCatcher_, true);

				mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 4)
		{
			if (mCrane.transform.localPosition.y < 265.0f)
			{
				mCrane.transform.Translate(new Vector3(0.0f, 40.0f, 0.0f) * DeltaTime);

				if (mTarget != null)
				{
					mTarget.transform.Translate(new Vector3(0.0f, 40.0f, 0.0f) * DeltaTime);
				}

				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 10.0f);
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, mCrane.transform.localPosition.y - 174.0f, 10.0f);
			}
			else
			{
				mCrane.transform.localPosition = new Vector3(mCrane.transform.localPosition.x, 265.0f, 5.0f);
				mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 10.0f);
				mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 10.0f);

				KyAudioElement element = KyAudioManager.Instance.AudioElements[0];
				element.Stop(0.0f);

				mState.ChangeState(StateCraneMoveRight);
			}
		}

		return 0;
	}

	/// <summary>
	/// Carries the crane and target right at 50 units per second. Past x 360 the run ends, keeping
	/// selection and result as written during the descent.
	/// </summary>
	int StateCraneMoveRight()
	{
		mCrane.transform.Translate(new Vector3(50.0f, 0.0f, 0.0f) * DeltaTime);

		if (mTarget != null)
		{
			mTarget.transform.Translate(new Vector3(50.0f, 0.0f, 0.0f) * DeltaTime);
		}

		mCatcher.transform.localPosition = new Vector3(mCrane.transform.localPosition.x + mCatcherDist, 91.0f, 10.0f);
		mCatcher_.transform.localPosition = new Vector3(mCrane.transform.localPosition.x - mCatcherDist, 91.0f, 10.0f);

		if (mCrane.transform.localPosition.x > 360.0f)
		{
			CommandManager.MoveFrame(2000);
			mState.ChangeState(null);
		}

		return 0;
	}

	/// <summary>
	/// Starts the drop from the current state; the crane's x at this moment decides the catch.
	/// </summary>
	public void OnMoveDown()
	{
		mState.ChangeState(StateCraneMoveDown);
	}

	/// <summary>
	/// Derives result from selection. Selections 1 and 2 both become 1, and in Yomanai mode the
	/// values are remapped 0→2, 1→3, 3→0. Traced: the robot gives selection 2, then 1, then 3 in
	/// Yomanai mode. A miss gives 0 normally and 2 in Yomanai mode.
	/// </summary>
	void SetResult()
	{
		// Selection was set to whole numbers 0 to 3 during the descent, so the cast yields them
		// unchanged.
		int result = (int)CommandManager.GetVariable("selection");

		if (result == 2) result = 1;

		if (GameEngine.GameMode== KyConst.GameMode.Yomanai)
		{
			switch (result)
			{
			case 0: result = 2; break;
			case 1: result = 3; break;
			case 3: result = 0; break;
			}
		}

		CommandManager.SetVariable("result", result);
	}
}
