/*
 * Runs a five-step sight test in which each chart object stays up for mInterval seconds. The
 * direction reported through OnCheckEvent and the "eventvalue" variable is scored against the
 * expected direction for the current step. StateStart walks the steps through mState.Sequence,
 * swapping eyestest1 through eyestest5, and then hands over to StateFinish. StateFinish turns the
 * five marks into "result" (0 to 3) or a "secret" value, removes KyCondition objects and moves the
 * frame on.
 */
using UnityEngine;
using JsonFx.Json;

public class KyEyesTest : KyScriptObject
{
	private KyStateManager mState = new KyStateManager();
	private GameObject mEyeTest;

	private float mElapsedTime = 0.0f;
	private float mInterval = 2.5f;
	/// <summary>
	/// Per-step marks: -1 means no answer, 1 right, 0 wrong; the fifth starts at 1 and drops to 0
	/// if any direction is given during it.
	/// </summary>
	private int[] mTestResult = { -1, -1, -1, -1, 1 };
	private const int mRight = 1;
	private const int mDown = 2;
	private const int mUp = 3;
	private const int mLeft = 4;
	private GameObject mEventHandler;
	/// <summary>
	/// Set by OnCheckEvent and cleared when StateStart consumes it, so each call is scored at most
	/// once, on the next update.
	/// </summary>
	private bool mCheckEvent = false;
	
	protected override void Start()
	{
		base.Start();

		mElapsedTime = 0.0f;
		mEyeTest = CommandManager.CreateKyObject("eyestest1",
												 "eyestest/eyestest1");
		KyUtil.SetVisibleWithChildren(mEyeTest, true);
		mState.ChangeState(StateStart);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateStart()
	{
		int direction = 0;
		// Re-shows the chart whenever its renderer is not visible, which also covers the charts
		// created in later steps.
		if (mEyeTest.renderer.isVisible == false) {
			KyUtil.SetVisibleWithChildren(mEyeTest, true);
		}
		if (mState.Sequence == 0) {
			if (mCheckEvent == true) {
				mCheckEvent = false;
				direction = (int)CommandManager.GetVariable("eventvalue");
				DebugUtil.Log("#0 direction=" + direction + " mTestResult[0]=" + mTestResult[0]);
				// A second answer in the same step finds the mark no longer -1 and sets it to 0,
				// even if the direction is right.
				if (mTestResult[0] == -1 && direction == mRight) {
					mTestResult[0] = 1;
				} else {
					mTestResult[0] = 0;
				}
			}
			mElapsedTime += DeltaTime;
			if (mElapsedTime >= mInterval) {
				mElapsedTime = 0.0f;
				Destroy(mEyeTest);
				mEyeTest = CommandManager.CreateKyObject("eyestest2",
														 "eyestest/eyestest2");
				mState.Sequence += 1;
			}
		}
		else if (mState.Sequence == 1) {
			if (mCheckEvent == true) {
				mCheckEvent = false;
				direction = (int)CommandManager.GetVariable("eventvalue");
				if (mTestResult[1] == -1 && direction == mDown) {
					mTestResult[1] = 1;
				} else {
					mTestResult[1] = 0;
				}
			}
			mElapsedTime += DeltaTime;
			if (mElapsedTime >= mInterval) {
				mElapsedTime = 0.0f;
				Destroy(mEyeTest);
				mEyeTest = CommandManager.CreateKyObject("eyestest3",
														 "eyestest/eyestest3");
				mState.Sequence += 1;
			}
		}
		else if (mState.Sequence == 2) {
			if (mCheckEvent == true) {
				mCheckEvent = false;
				direction = (int)CommandManager.GetVariable("eventvalue");
				if (mTestResult[2] == -1 && direction == mUp) {
					mTestResult[2] = 1;
				} else {
					mTestResult[2] = 0;
				}
			}
			mElapsedTime += DeltaTime;
			if (mElapsedTime >= mInterval) {
				mElapsedTime = 0.0f;
				Destroy(mEyeTest);
				mEyeTest = CommandManager.CreateKyObject("eyestest4",
														 "eyestest/eyestest4");
				mState.Sequence += 1;
			}
		}
		else if (mState.Sequence == 3) {
			if (mCheckEvent == true) {
				mCheckEvent = false;
				direction = (int)CommandManager.GetVariable("eventvalue");
				if (mTestResult[3] == -1 && direction == mRight) {
					mTestResult[3] = 1;
				} else {
					mTestResult[3] = 0;
				}
			}
			mElapsedTime += DeltaTime;
			if (mElapsedTime >= mInterval) {
				mElapsedTime = 0.0f;
				Destroy(mEyeTest);
				mEyeTest = CommandManager.CreateKyObject("eyestest5",
														 "eyestest/eyestest5");
				mState.Sequence += 1;
			}
		}
		else if (mState.Sequence == 4) {
			if (mCheckEvent == true) {
				mCheckEvent = false;
				direction = (int)CommandManager.GetVariable("eventvalue");
				// Any of the four directions fails the last step; values outside 1 to 4 leave its
				// mark at 1.
				if (direction >= mRight && direction <= mLeft) {
					mTestResult[4] = 0;
				}
			}
			mElapsedTime += DeltaTime;
			if (mElapsedTime >= mInterval) {
				mElapsedTime = 0.0f;
				mState.ChangeState(StateFinish);
			}
		}
	
		return 0;
	}

	private int StateFinish()
	{
		DebugUtil.Log(" ### StateFinish");
		int sum = 0;

		for (int i = 0; i < mTestResult.Length; i++) {
			DebugUtil.Log("mTestResult[" + i + "]=" + mTestResult[i]);
			sum += mTestResult[i];
		}
		
		// The first four marks can only sum to -4 if all are -1, so this case means no input at
		// all during the whole test.
		if (sum == -3 && mTestResult[4] == 1) {
			CommandManager.SetVariable("result", 0);
			CommandManager.SetVariable("secret", 1);			
		} else {	
			// Otherwise unanswered steps count as zero; for example right, right, right, wrong,
			// then no input on the last gives 1+1+1+0+1 = 4 and result 2.
			sum = 0;

			for (int i = 0; i < mTestResult.Length; i++) {
				if (mTestResult[i] != -1) {
					sum += mTestResult[i];
				}
			}

			if (sum == 5) {
				CommandManager.SetVariable("result", 3);
			} else if (sum == 3 || sum == 4) {
				CommandManager.SetVariable("result", 2);
			} else if (sum == 1 || sum == 2) {
				CommandManager.SetVariable("result", 1);
			} else {
				CommandManager.SetVariable("result", 0);
			}
		}
		
		GameObject[] conditions = GameObject.FindGameObjectsWithTag("KyCondition");
		foreach (GameObject condition in conditions) {
			Destroy(condition);
		}

		CommandManager.MoveFrame(6000, 3);

		// Clearing the state makes the finish step run only once.
		mState.ChangeState(null);

		return 0;
	}
	
	public void OnCheckEvent()
	{
		mCheckEvent = true;
	}

	public void WhyEnd()
	{
		DebugUtil.Log("Why End Function Called");
	}
}
