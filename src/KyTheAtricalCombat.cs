/*
 * Plays a timed sword-closing motion by showing five sibling sprites, hito1 to hito5, one at a
 * time, while the player can drag omae sideways or swipe down. Start places the sprites and enters
 * StateClosingHitoSword, which UpdateCore runs each frame; it steps mStateManager.Sequence from 0
 * up to 3, in Yomanai mode may step back down and replay the motion, and speeds up as
 * mRebirthCount grows. CheckUserInput sets the mIsMoved and mIsDown flags that the state reads to
 * reach Sequence 4. SetResult then turns those flags, the repeat count and the swipe timing into
 * the "result" variable before the scene jumps to frame 5100.
 */
using UnityEngine;

public class KyTheAtricalCombat : KyScriptObject
{
	private const int MAX_REPEAT_COUNT = 8;
	private const float STEP1_DELAY = 2.4f;
	private const float STEP1_REVERSE_DELAY = 0.4f;
	private float mElapsedTime;
	/// <summary>
	/// Divides every pose delay in the state except the closing 3 s wait; raised at Sequence 3 once
	/// mRebirthCount reaches 3.
	/// </summary>
	private float mSpeed = 1f;
	private float mTimeCheck;
	/// <summary>
	/// Counts forward arrivals at the last pose (Sequence 3); reaching MAX_REPEAT_COUNT ends the
	/// loop.
	/// </summary>
	private int mRebirthCount;

	private KyStateManager mStateManager = new KyStateManager();
	private GameObject[] mHito = new GameObject[5];
	private GameObject mOmae;
	/// <summary>
	/// Direction of play through the poses: true steps from hito1 toward hito5, false steps back
	/// toward hito1.
	/// </summary>
	private bool mFoward = true;
	private bool mIsMoved;
	private bool mIsWaiting;
	/// <summary>
	/// Must be true for a down swipe to register; a sideways drag clears it and only a touch-up
	/// sets it again, so a swipe needs a fresh touch after moving.
	/// </summary>
	private bool mIsPressed = true;
	private bool mIsDown;
	private bool mHasResult;
	private KyInputDrag mInput = new KyInputDrag();
	/// <summary>
	/// Where the motion was when the down swipe came: 1 before Sequence 3, 2 at Sequence 3, left 0
	/// if it came at Sequence 4.
	/// </summary>
	private int mSwordCloseTiming;

	protected override void Start()
	{
		base.Start();
		mOmae = KyUtil.FindSibling(gameObject, "omae");

		mHito[0] = KyUtil.FindSibling(gameObject, "hito1");
		mHito[0].transform.localPosition = new Vector3(-100f, -40f, 2f);
		KyUtil.SetVisibleWithChildren(mHito[0], true);

		mHito[1] = KyUtil.FindSibling(gameObject, "hito2");
		mHito[1].transform.localPosition = new Vector3(-61f, -40f, 2f);
		KyUtil.SetVisibleWithChildren(mHito[1], false);

		mHito[2] = KyUtil.FindSibling(gameObject, "hito3");
		mHito[2].transform.localPosition = new Vector3(-82f, -45f, 2f);
		KyUtil.SetVisibleWithChildren(mHito[2], false);

		mHito[3] = KyUtil.FindSibling(gameObject, "hito4");
		mHito[3].transform.localPosition = new Vector3(-75f, -45f, 2f);
		KyUtil.SetVisibleWithChildren(mHito[3], false);

		mHito[4] = KyUtil.FindSibling(gameObject, "hito5");
		mHito[4].transform.localPosition = new Vector3(-75f, -35f, 2f);
		KyUtil.SetVisibleWithChildren(mHito[4], false);

		// Yomanai mode starts with result 3; SetResult may overwrite it later.
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 3f);
		}
		mStateManager.ChangeState(StateClosingHitoSword);
	}

	protected override void UpdateCore()
	{
		mStateManager.Execute();
	}

	private int StateClosingHitoSword()
	{
		mElapsedTime += this.DeltaTime;
		if (mStateManager.Sequence == 0)
		{
			// The first pose waits 2.4 s going forward but only 0.4 s when returning; with mSpeed
			// 3, for example, the forward wait is 0.8 s.
			float delay = mFoward ? STEP1_DELAY : STEP1_REVERSE_DELAY;
			if (mElapsedTime > delay / mSpeed)
			{
				if (mFoward)
				{
					KyUtil.SetVisibleWithChildren(mHito[0], false);
					KyUtil.SetVisibleWithChildren(mHito[1], true);
					mStateManager.Sequence++;
				}
				else
				{
					// Returning to hito1 leaves Sequence at 0, so the next step is a fresh forward
					// wait.
					KyUtil.SetVisibleWithChildren(mHito[0], true);
					KyUtil.SetVisibleWithChildren(mHito[1], false);
				}
				// Turns play forward again after each pass through Sequence 0 while the repeat
				// count allows it.
				if (mRebirthCount <= MAX_REPEAT_COUNT)
				{
					mFoward = true;
				}
				mElapsedTime = 0f;
			}
		}
		else if (mStateManager.Sequence == 1)
		{
			if (mElapsedTime > 0.2f / mSpeed)
			{
				if (mFoward)
				{
					KyUtil.SetVisibleWithChildren(mHito[1], false);
					KyUtil.SetVisibleWithChildren(mHito[2], true);
					mStateManager.Sequence++;
				}
				else
				{
					KyUtil.SetVisibleWithChildren(mHito[1], true);
					KyUtil.SetVisibleWithChildren(mHito[2], false);
					mStateManager.Sequence--;
				}
				mElapsedTime = 0f;
			}
		}
		else if (mStateManager.Sequence == 2)
		{
			if (mElapsedTime > 0.2f / mSpeed)
			{
				if (mFoward)
				{
					KyUtil.SetVisibleWithChildren(mHito[2], false);
					KyUtil.SetVisibleWithChildren(mHito[3], true);
					mStateManager.Sequence++;
				}
				else
				{
					KyUtil.SetVisibleWithChildren(mHito[2], true);
					KyUtil.SetVisibleWithChildren(mHito[3], false);
					mStateManager.Sequence--;
				}
				mElapsedTime = 0f;
			}
		}
		else if (mStateManager.Sequence == 3 && mElapsedTime > 1.5f / mSpeed)
		{
			// Last pose reached going forward. Torome mode sets the count to 7 so the increment
			// below makes it 8; Yomanai mode ends the loop only if the player has moved or swiped,
			// and otherwise reverses.
			if (mFoward)
			{
				KyAudioManager.Instance.PlayOneShot("se_saya");
				KyUtil.SetVisibleWithChildren(mHito[3], false);
				KyUtil.SetVisibleWithChildren(mHito[4], true);
				if (GameEngine.GameMode == KyConst.GameMode.Torome)
				{
					mRebirthCount = 7;
				}
				else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
				{
					if (mIsMoved || mIsDown)
					{
						mStateManager.Sequence++;
					}
					else
					{
						mFoward = false;
					}
				}
				mRebirthCount++;
			}
			else if (mIsMoved || mIsDown)
			{
				// While reversing, a move or swipe made since ends the loop at once; without one
				// the motion steps back to hito4.
				mStateManager.Sequence++;
			}
			else
			{
				KyUtil.SetVisibleWithChildren(mHito[3], true);
				KyUtil.SetVisibleWithChildren(mHito[4], false);
				mStateManager.Sequence--;
			}
			if (mRebirthCount >= 3)
			{
				// Integer division: counts 3, 4, 5, 6, 7, 8 give mSpeed 2, 3, 3, 4, 4, 5.
				mSpeed = 1 + mRebirthCount / 2;
			}
			// Where the branch above left Sequence at 3, the eighth pass ends the loop; this is
			// how Torome mode, whose count is 8 after its first pass, reaches Sequence 4.
			if ((mRebirthCount == MAX_REPEAT_COUNT || mHasResult) && mStateManager.Sequence == 3)
			{
				mStateManager.Sequence++;
			}
			mElapsedTime = 0f;
		}
		// Input is polled every frame until the first down swipe; after it, movement and further
		// swipes are ignored.
		if (!mIsDown)
		{
			CheckUserInput();
		}
		// The closing wait counts 3 s from entering Sequence 4, since that step reset
		// mElapsedTime, and is not scaled by mSpeed.
		if (mStateManager.Sequence == 4 && mElapsedTime > 3f)
		{
			SetResult();
			// Every object tagged KyCondition is removed before the jump to frame 5100, and the
			// state is then cleared.
			GameObject[] array = GameObject.FindGameObjectsWithTag("KyCondition");
			foreach (GameObject obj in array)
			{
				Destroy(obj);
			}
			CommandManager.MoveFrame(5100, 0);
			mStateManager.ChangeState(null);
		}
		return 0;
	}

	/// <summary>
	/// Reads the drag: a mostly downward stroke of more than 9 units counts once as the down swipe,
	/// and a horizontal stroke of at least 4 units slides omae by half the drag.
	/// </summary>
	private void CheckUserInput()
	{
		// In preview mode mInput is not updated, so whatever state it already holds is read.
		if (!CommandManager.PreviewMode)
		{
			mInput.Update();
		}
		if (mInput.InputState == KyInputDrag.State.TouchDown)
		{
			if (mInput.DeltaPosition.y < -9f && Mathf.Abs(mInput.DeltaPosition.y) > Mathf.Abs(mInput.DeltaPosition.x) && mIsPressed)
			{
				mIsPressed = false;
				mIsDown = true;
				if (mStateManager.Sequence < 3)
				{
					mSwordCloseTiming = 1;
				}
				else if (mStateManager.Sequence == 3)
				{
					mSwordCloseTiming = 2;
				}
				KyAudioManager.Instance.PlayOneShot("se_falldown");
				CommandManager.MoveFrame(5000, 0);
				// Only a swipe during Sequence 4 records mTimeCheck, the seconds since that
				// sequence began, which Torome scoring uses.
				if (mStateManager.Sequence == 4)
				{
					mTimeCheck = mElapsedTime;
				}
			}
			else if (Mathf.Abs(mInput.DeltaPosition.x) >= 4f)
			{
				// Example: omae at x 160 with a drag of +30 gives 175, clamped to 170.
				float x = Mathf.Clamp(mOmae.transform.localPosition.x + mInput.DeltaPosition.x * 0.5f, -175f, 170f);
				mOmae.transform.localPosition = new Vector3(x, mOmae.transform.localPosition.y, mOmae.transform.localPosition.z);
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
				mIsMoved = true;
				mIsPressed = false;
			}
		}
		else if (mInput.InputState == KyInputDrag.State.TouchUp)
		{
			// Release restores the idle animation only if the drag animation is showing, and
			// re-arms the down swipe.
			if (mOmae.GetComponent<KySpriteAnimation>().AnimationIndex == 1)
			{
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			}
			mIsPressed = true;
		}
	}

	/// <summary>
	/// Writes "result" from how the scene ended and marks it done. Torome mode scores the swipe
	/// time within Sequence 4: above 0 up to 1 s gives 3, above 1 and under 2 s gives 0, 2 s up to
	/// under 3 s gives 1, and no swipe leaves the value as it was. Yomanai mode scores by
	/// mRebirthCount, whether the player swiped and, on the first pass, where the swipe came.
	/// </summary>
	private void SetResult()
	{
		if (mGameEngine.GameMode == KyConst.GameMode.Torome)
		{
			if (mStateManager.Sequence == 4)
			{
				if (mTimeCheck > 0f && mTimeCheck <= 1f)
				{
					CommandManager.SetVariable("result", 3f);
				}
				else if (mTimeCheck > 1f && mTimeCheck < 2f)
				{
					CommandManager.SetVariable("result", 0f);
				}
				else if (mTimeCheck >= 2f && mTimeCheck < 3f)
				{
					CommandManager.SetVariable("result", 1f);
				}
			}
		}
		else if (mGameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			if (mIsDown)
			{
				// A swipe on the first pass before hito5 (timing 1) gives 3; a swipe at hito5 on
				// that pass (timing 2) gives 0.
				if (mRebirthCount == 1 && mSwordCloseTiming == 1)
				{
					CommandManager.SetVariable("result", 3f);
				}
				else if (mRebirthCount == 1 && mSwordCloseTiming == 2)
				{
					CommandManager.SetVariable("result", 0f);
				}
				else if (mRebirthCount >= 2)
				{
					CommandManager.SetVariable("result", 1f);
				}
			}
			else if (mRebirthCount == 1)
			{
				// No swipe: one pass gives 1; more passes give 2, or 3 if omae was never moved.
				CommandManager.SetVariable("result", 1f);
			}
			else if (mRebirthCount >= 2)
			{
				CommandManager.SetVariable("result", 2f);
				if (!mIsMoved)
				{
					CommandManager.SetVariable("result", 3f);
				}
			}
		}
		mHasResult = true;
	}
}
