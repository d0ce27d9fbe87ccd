/*
 * Runs a timing game in which a figure switches between two poses every FRAME_DELAY, pushing a
 * stack of stones one at a time; a touch after the top stone is scored by its distance from an
 * ideal moment. Start finds the scene objects and enters StateCheckDir. Each frame, that state
 * advances the pose, the life animation and the extra-mode score, then moves stones and reads
 * input once START_FRAME has passed. A touch or a timeout kicks the stones away and shows a score,
 * and ChangeStage then builds the next stack from STAGE_STONE_COUNT. Normal mode ends after three
 * stages; endless mode ends through StateOmaeJump when the lives run out.
 */
using UnityEngine;
using System;

public class KyHellrhythm : KyScriptObject
{
	/// <summary>
	/// Stones per stage, indexed by mLevel; ChangeStage sets mStartIndex to MAX_STONE_COUNT minus
	/// the entry, so entries stay between 1 and 7, e.g. 3 gives start index 4 and uses stones 4, 5
	/// and 6.
	/// </summary>
	private static readonly int[] STAGE_STONE_COUNT = new int[]{3, 3, 7, 3, 3, 1, 1, 3, 7, 7, 1, 1, 3, 1, 1, 3, 5, 1, 5, 1, 3, 3, 7, 1, 1, 3, 5, 1, 1, 1, 1, 1, 1, 1, 1, 1, 5, 1, 5, 1, 1, 1, 1, 1, 1, 1, 1, 1, 7, 1, 7, 1, 3, 3, 7, 3, 3, 5, 1, 7, 7, 5, 1, 3, 3, 1, 1, 3, 1, 1, 1, 1, 7, 3, 3, 3, 3, 5, 1, 5, 1, 3, 3, 3, 3, 7, 1, 1, 3, 5, 1, 3, 1, 1, 5, 1, 1, 1, 1, 1, 3, 3, 7, 2, 2, 1, 1, 2, 2, 2, 1, 1, 3, 7, 4, 2, 4, 2, 1, 1, 1, 1, 6, 6, 3, 3, 7, 5, 1, 3, 3, 4, 2, 1, 1, 3, 6, 6, 2, 2, 6, 4, 1, 1, 3, 7, 3, 3, 1, 1, 3, 7, 2, 2, 1, 1, 3, 5, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 3, 7, 4, 2, 4, 2, 7, 6, 6, 3, 3, 1, 1, 2, 1, 1, 2, 3, 3, 5, 1, 5, 1, 7, 1, 1, 1, 1, 1, 1, 1, 1};

	private KyInputDrag mInput = new KyInputDrag();

	/// <summary>
	/// 여자들 포함
	/// </summary>
	private GameObject[] mOmae = new GameObject[3];

	private GameObject mHand;

	/// <summary>
	/// Indices mStartIndex to 6 form the active stack from bottom to top; lower indices are placed
	/// below BASE_LINE, e.g. with start 4, stone 0 sits at y -310.
	/// </summary>
	GameObject[] mStones = new GameObject[MAX_STONE_COUNT];

	GameObject[] mScore = new GameObject[4];

	GameObject mScoreBg;

	/// <summary>
	/// Stages completed; normal mode ends when it reaches 3, and endless mode wraps it to 0 past
	/// the end of STAGE_STONE_COUNT.
	/// </summary>
	private int mLevel = 0;

	/// <summary>
	/// Poses 0 and 1 alternate while stones move; 2 is the kick pose set by a touch.
	/// </summary>
	private int mCurrentOmae = 0;

	private bool mGoToNext = false;

	/// <summary>
	/// Sum of per-stage scores of 0 to 3 each; over three normal stages it spans 0 to 9, which
	/// ShowResult buckets.
	/// </summary>
	private int mTotalScore = 0;

	/// <summary>
	/// Height of the stone being pushed above mStartIndex; its array index is mStartIndex +
	/// mCurrentStoneLevel.
	/// </summary>
	private int mCurrentStoneLevel = 0;

	private float mElapsedTime = 0f;

	private float mElapsedTimeForOmae = 0f;

	private float mElapsedTimeForScore = 0f;

	/// <summary>
	/// Time.time of the ideal touch, or -1 until the top stone has been pushed.
	/// </summary>
	private float mExcellentTime = 0.0f;

	private KyStateManager mStateManager = new KyStateManager();

	private const float BASE_LINE = -190f;

	private const float HAND_START_X = -385f;

	private const float HAND_END_X = -185f;

	private const float STONE_START_X = -330f;

	private const float STONE_END_X = -130f;

	private const float HAND_START_Y = -170f;

	private const float STONE_DELTA_Y = 30f;

	private const int SCORE_BAD = 0;

	private const int SCORE_GOOD = 1;

	private const int SCORE_COOL = 2;

	private const int SCORE_EXCELENT = 3;

	/// <summary>
	/// Touch windows in seconds either side of mExcellentTime: about 0.133 for good, 0.083 for cool
	/// and 0.033 for excellent.
	/// </summary>
	private const float GOOD_RANGE = 1f / 7.5f;

	private const float COOL_RANGE = 1f / 12f;

	private const float EXECELENT_RANGE = 1f / 30f;

	/// <summary>
	/// Seconds before stones move or input is read.
	/// </summary>
	private const float START_FRAME = 2.7f;

	/// <summary>
	/// Length of each pose, and the duration of the hand and stone push tweens.
	/// </summary>
	private const float FRAME_DELAY = 0.2f;

	private const int MAX_STONE_COUNT = 7;

	protected override void Start()
	{
		base.Start();

		for (int i = 0; i < mOmae.Length; i++)
		{
			mOmae[i] = KyUtil.FindSibling(gameObject, "omae_" + i);
			if (i == 2)
				mOmae[i].transform.localPosition = new Vector3(15, 75, 10);
			else
				mOmae[i].transform.localPosition = new Vector3(120, 10, 10);

			KyUtil.SetVisibleWithChildren(mOmae[i], false);
		}

		mHand = KyUtil.FindSibling(gameObject, "hand");

		for (int i = 0; i < mStones.Length; i++)
		{
			mStones[i] = KyUtil.FindSibling(gameObject, "stone_" + i);
		}

		for (int i = 0; i < mScore.Length; i++)
		{
			mScore[i] = KyUtil.FindSibling(gameObject, "score_" + i);
		}

		mScoreBg = KyUtil.FindSibling(gameObject, "score_bg");
		mScoreBg.transform.localPosition = new Vector3 (-45f, 168f, 5f);

		InitStonesAndHandLocation();

		// Endless mode shows a running score and three life icons.
		mIsExtraMode = GameEngine.EndlessMode;
		if (mIsExtraMode)
		{
			KyUtil.SetText(gameObject, "ten", KyText.GetText(20051));
			for (int i = 0; i < mLife.Length; i++)
			{
				mLife[i] = KyUtil.FindSibling(gameObject, "life" + i);
			}
			mLifeHand = KyUtil.FindSibling(gameObject, "life_hand");
		}

		mStateManager.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mStateManager.Execute();
	}

	int StateCheckDir()
	{
		mElapsedTime += DeltaTime;
		mElapsedTimeForOmae += DeltaTime;
		mElapsedTimeForScore += DeltaTime;

		CheckOmaeState();

		CheckLife();

		if (mIsExtraMode)
			UpdateScoreText();

		// While the score background still carries a KyTweener, stones and input pause, so a shown
		// score stays up before the next push.
		if (getScoreVisibility()) {
			return 0;
		}

		if (mElapsedTime > START_FRAME)
		{
			MoveStone();
			CheckUserInput();
		}

		return 0;
	}

	int StateOmaeJump()
	{
		if (mStateManager.Sequence == 0)
		{
			JumpOmae();
			mStateManager.Sequence += 1;
		}
		else if (mStateManager.Sequence == 1)
		{
			// Waits until omae is back at or below its resting height of 10 before the score
			// digits jump.
			if (mOmae[0].transform.localPosition.y <= 10)
			{
				JumpScoreText();
				mStateManager.Sequence++;

				GameObject go = KyUtil.FindChild(gameObject, "score_text1");
				// If the score text is already below -200, this goes on to sequence 3, the exit
				// slide.
				if (go.transform.localPosition.y < -200)
				{
					mStateManager.Sequence += 1;
				}
			}
		}
		else if (mStateManager.Sequence == 2)
		{
			GameObject go = KyUtil.FindChild(gameObject, "score_text1");
			if (go.transform.localPosition.y < -200)
			{
				// Returns to sequence 0, so omae and the digits jump again.
				mStateManager.Sequence = 0;
			}
		}
		else if (mStateManager.Sequence == 3)
		{
			// Slides omae right at 200 units per second; at x 360 the extra score is written to
			// result and frame 5900 plays.
			mOmae[0].transform.Translate(new Vector3(200.0f, 0.0f, 0.0f) * DeltaTime);
			if (mOmae[0].transform.localPosition.x >= 360)
			{
				mStateManager.ChangeState(null);
				CommandManager.SetVariable("result", mExtraScore);
				CommandManager.MoveFrame(5900, 0);
			}
		}

		return 0;
	}

	void CheckLife()
	{
		if (mIsExtraMode)
		{
			if (mRemainLife == 0)
			{
				// With no lives left it shows pose 0, hides the hand and score, and switches the
				// state to StateOmaeJump.
				ChangeOmaeState(0);
				KyUtil.SetVisibleWithChildren(mHand, false);
				DismissScore();
				mStateManager.ChangeState(StateOmaeJump);
			}
			else
			{
				const float normalStartPoint = 350f;
				const float normalEndPoint = 500f;
				float startX = 0f, handY = 0f, lifeX = 0f;
				// Per remaining life, the hand slides in from x 350 to startX at handY, then life
				// icon mRemainLife - 1 slides from lifeX to 500 minus lifeX, e.g. with 2 lives,
				// icon 1 moves from 160 to 340.
				switch (mRemainLife)
				{
				case 3:
					startX = 170f;
					handY = 215f;
					lifeX = 100f;
					break;
				case 2:
					startX = 220f;
					handY = 195f;
					lifeX = 160f;
					break;
				case 1:
					startX = 270f;
					handY = 225f;
					lifeX = 206f;
					break;
				}

				// mLifeMotionStatus: -1 idle, 0 start (set by ShowScore on a BAD in endless mode),
				// 1 hand sliding in, 2 hand sliding back; a life is taken only once the hand is
				// back at 350.
				if (mLifeMotionStatus == 0)
				{
					AddTweener(mLifeHand, new Vector3(normalStartPoint, handY, mLifeHand.transform.localPosition.z),
					           new Vector3(startX, handY, mLifeHand.transform.localPosition.z), FRAME_DELAY);
					mLifeMotionStatus = 1;
				}
				else if (mLifeMotionStatus == 1)
				{
					if (mLifeHand.transform.localPosition.x <= startX)
					{
						RemoveTweenersInObject(mLifeHand);
						AddTweener(mLife[mRemainLife - 1],
						           new Vector3(lifeX, mLife[mRemainLife - 1].transform.localPosition.y,
						            mLife[mRemainLife - 1].transform.localPosition.z),
						           new Vector3(normalEndPoint - lifeX, mLife[mRemainLife - 1].transform.localPosition.y,
						            mLife[mRemainLife - 1].transform.localPosition.z), FRAME_DELAY);
						AddTweener(mLifeHand, new Vector3(startX, handY, mLifeHand.transform.localPosition.z),
						           new Vector3(normalStartPoint, handY, mLifeHand.transform.localPosition.z), FRAME_DELAY);
						mLifeMotionStatus = 2;
					}
				}
				else if (mLifeMotionStatus == 2)
				{
					if (mLifeHand.transform.localPosition.x >= normalStartPoint)
					{
						mRemainLife--;
						mLifeMotionStatus = -1;
					}
				}
			}
		}
		else
		{
			// mLevel reaches 3 after the third ChangeStage, so normal mode plays three stages
			// before showing the result.
			if (mLevel >= 3)
			{
				KyAudioManager.Instance.PlayOneShot("jgl_miss");
				ShowResult();
				CommandManager.MoveFrame(5700, 0);
				mStateManager.ChangeState(null);
			}
		}
	}

	private void AddStepTranslater(GameObject obj, int[] deltaYTable, float interval)
	{
		KyStepTranslater jump = obj.AddComponent<KyStepTranslater>();
		jump.DeltaYTable = deltaYTable;
		jump.Interval = interval;
	}

	private void JumpOmae()
	{
		// The deltas 60, 30, -50 and -40 sum to zero.
		AddStepTranslater(mOmae[0], new int[] { 60, 30, -50, -40 }, 0.1f);
	}

	private void JumpScoreText()
	{
		for (int i = 1; i <= 5; i++)
		{
			GameObject text = KyUtil.FindChild(gameObject, "score_text" + i);
			int[] table = new int[5];
			switch (i)
			{
			case 1:
				table = new int[5] { 60, 10, -30, -40, -1 };
				break;
			case 2:
				table = new int[5] { 40, 10, -10, -20, -20 };
				break;
			case 3:
				table = new int[5] { 50, 15, -35, -30, 0 };
				break;
			case 4:
				table = new int[5] { 50, 15, -20, -45, 0 };
				break;
			case 5:
				table = new int[5] { 50, 15, 0, -40, -25 };
				break;
			}
			AddStepTranslater(text, table, 0.1f);
		}

		GameObject ten = KyUtil.FindChild(gameObject, "ten");
		AddStepTranslater(ten, new int[] { 60, 10, -40, -50, 20 }, 0.1f);
	}

	private void UpdateScoreText()
	{
		if (mElapsedTimeForScore >= 0.1f)
		{
			// Moves 2 points per 0.1 seconds from the pending amount into the shown score, capped
			// at 99999, so an excellent's 30 points count up over 1.5 seconds.
			if (mExtraRemainScore > 0 && mExtraScore < 99999)
			{
				mExtraScore = Mathf.Clamp(mExtraScore + 2, 0, 99999);
				mExtraRemainScore -= 2;
				int score = mExtraScore;
				// Splits the score into five digits with div running 10000, 1000, 100, 10, 1, so
				// 1234 shows as 0, 1, 2, 3, 4.
				for (int i = 1; i <= 5; i++)
				{
					int div = 100000 / (int)Mathf.Pow(10, i);
					KyUtil.SetText(gameObject, "score_text" + i, (score / div).ToString());
					score %= div;
				}
			}
			mElapsedTimeForScore = 0f;
		}
	}

	private void InitStonesAndHandLocation()
	{
		RemoveTweenersInObject(mHand);
		mHand.transform.localPosition = new Vector3(HAND_START_X, HAND_START_Y, 3);
		KyUtil.SetVisibleWithChildren(mHand, true);

		for (int i = 0; i < mStones.Length; i++)
		{
			RemoveTweenersInObject(mStones[i]);
			mStones[i].transform.localPosition = new Vector3(STONE_START_X, BASE_LINE + (i - mStartIndex) * STONE_DELTA_Y, 10 - i);
			KyUtil.SetVisibleWithChildren(mStones[i], true);
		}

		// -1 marks the ideal time as unset, so a touch now scores BAD: delta is Time.time + 1,
		// above GOOD_RANGE.
		mExcellentTime = -1;
	}

	private void ChangeOmaeState(int omaeIndex)
	{
		for (int i = 0; i < mOmae.Length; i++)
		{
			KyUtil.SetVisibleWithChildren(mOmae[i], false);
		}
		KyUtil.SetVisibleWithChildren(mOmae[omaeIndex], true);
		mCurrentOmae = omaeIndex;
	}

	private void CheckOmaeState()
	{
		if (mElapsedTimeForOmae >= FRAME_DELAY)
		{
			// Only poses 0 and 1 toggle; after a touch sets pose 2, nothing changes until
			// ChangeStage shows pose 0 again.
			switch (mCurrentOmae)
			{
			case 0:
				ChangeOmaeState(1);
				mStoneGoing = true;
				break;
			case 1:
				ChangeOmaeState(0);
				mStoneGoing = false;
				break;
			}
			mElapsedTimeForOmae = 0;
		}
	}

	/// <summary>
	/// 돌을 움직이는 애니메이션.
	/// </summary>
	private void MoveStone()
	{
		// One stone per pose cycle: sequence 0 starts the push in pose 1, sequence 1 snaps it home
		// and pulls the hand back in pose 0, and sequence 2 moves on to the next stone in pose 1.
		if (mStateManager.Sequence == 0)
		{
			if (mStoneGoing && mCurrentOmae == 1)
			{
				DismissScore();

				AddTweener(mHand, new Vector3(HAND_START_X, HAND_START_Y + (mCurrentStoneLevel) * STONE_DELTA_Y, mHand.transform.localPosition.z),
					new Vector3(HAND_END_X, HAND_START_Y + (mCurrentStoneLevel) * STONE_DELTA_Y, mHand.transform.localPosition.z), FRAME_DELAY);
				AddTweener(mStones[mStartIndex + mCurrentStoneLevel], new Vector3(STONE_START_X, BASE_LINE + (mCurrentStoneLevel) * STONE_DELTA_Y, mStones[mStartIndex + mCurrentStoneLevel].transform.localPosition.z),
					new Vector3(STONE_END_X, BASE_LINE + (mCurrentStoneLevel) * STONE_DELTA_Y, mStones[mStartIndex + mCurrentStoneLevel].transform.localPosition.z), FRAME_DELAY);

				mStateManager.Sequence += 1;
			}
		}
		else if (mStateManager.Sequence == 1)
		{
			if (!mStoneGoing && mCurrentOmae == 0)
			{
				RemoveTweenersInObject(mHand);
				RemoveTweenersInObject(mStones[mStartIndex + mCurrentStoneLevel]);
				mHand.transform.localPosition = new Vector3(HAND_END_X, mHand.transform.localPosition.y, mHand.transform.localPosition.z);
				mStones[mStartIndex + mCurrentStoneLevel].transform.localPosition = new Vector3(STONE_END_X, mStones[mStartIndex + mCurrentStoneLevel].transform.localPosition.y, mStones[mStartIndex + mCurrentStoneLevel].transform.localPosition.z);

				KyAudioManager.Instance.PlayOneShot("se_stone1");

				mStateManager.Sequence++;

				AddTweener(mHand, new Vector3(HAND_END_X, HAND_START_Y + (mCurrentStoneLevel) * STONE_DELTA_Y, mHand.transform.localPosition.z),
						   new Vector3(HAND_START_X, HAND_START_Y + (mCurrentStoneLevel) * STONE_DELTA_Y, mHand.transform.localPosition.z), FRAME_DELAY);
			}
		}
		else if (mStateManager.Sequence == 2)
		{
			if (mStoneGoing && mCurrentOmae == 1)
			{
				// Once the top stone, index 6, has been pushed, the ideal touch time is set one
				// pose after now.
				if (mStartIndex + mCurrentStoneLevel == mStones.Length - 1 && mExcellentTime == -1)
				{
					mExcellentTime = Time.time + FRAME_DELAY;
				}

				RemoveTweenersInObject(mHand);
				mCurrentStoneLevel = Mathf.Clamp(mCurrentStoneLevel + 1, 0, MAX_STONE_COUNT);
				// Past the top stone, the level steps back and sequence 3 waits for a touch or the
				// timeout.
				if (mStartIndex + mCurrentStoneLevel == mStones.Length)
				{
					mCurrentStoneLevel -= 1;
					mStateManager.Sequence += 1;
				}
				else
				{
					mStateManager.Sequence = 0;
				}
				mHand.transform.localPosition = new Vector3(HAND_START_X, HAND_START_Y + (mCurrentStoneLevel) * STONE_DELTA_Y, mHand.transform.localPosition.z);
			}
		}
		else if (mStateManager.Sequence == 3 && mGoToNext)
		{
			ChangeStage();
			ChangeOmaeState(0);
		}
	}

	private void ShowResult()
	{
		int score = 0;
		// Example: a total of 7 over three stages gives COOL; only a perfect 9 gives EXCELENT.
		switch (mTotalScore)
		{
		case 0:
		case 1:
		case 2:
			score = SCORE_BAD;
			break;
		case 3:
		case 4:
		case 5:
			score = SCORE_GOOD;
			break;
		case 6:
		case 7:
		case 8:
			score = SCORE_COOL;
			break;
		case 9:
			score = SCORE_EXCELENT;
			break;
		}

		GameObject go = null;

		// Any grade above BAD shows result_0 and BAD shows result_1; it then slides from x -380 to
		// -170 over one second.
		if (score > SCORE_BAD)
			go = KyUtil.FindSibling(gameObject, "result_0");
		else
			go = KyUtil.FindSibling(gameObject, "result_1");

		KyUtil.SetVisibleWithChildren(mHand, false);
		KyUtil.SetVisibleWithChildren(go, true);
		go.transform.localPosition = new Vector3(-380.0f, 0.0f, 5.0f);
		AddTweenerWithChangeLocation(go, new Vector3(HAND_START_Y, 0.0f, 5.0f));
		ShowScore (score);

		CommandManager.SetVariable("result", score);
	}

	private void ChangeStage()
	{
		mLevel++;
		if (mLevel >= STAGE_STONE_COUNT.Length)
		{
			mLevel = 0;
		}
		// e.g. mLevel 2 gives 7 stones and start index 0.
		mStartIndex = MAX_STONE_COUNT - STAGE_STONE_COUNT[mLevel];
		InitStonesAndHandLocation();
		mCurrentStoneLevel = 0;
		mStateManager.Sequence = 0;
		mGoToNext = false;
	}

	/// <summary>
	/// 사용자는 화면을 터치한다. 
	/// </summary>
	private void CheckUserInput()
	{
		if (!CommandManager.PreviewMode)
		{
			mInput.Update();
		}

		if (mInput.InputState == KyInputDrag.State.TouchDown)
		{
			// mIsPressed keeps a held touch from scoring twice; it clears only on a frame with no
			// touch and no timeout.
			if (!mIsPressed)
			{
				ChangeOmaeState(2);
				KickStones(false);
				// Endless mode adds ten pending points per score step, e.g. cool adds 20.
				int score = CalculateScore();
				mTotalScore += score;
				mExtraRemainScore += score * 10;
				ShowScore(score);
				mStateManager.Sequence = 3;
				mGoToNext = true;
				mIsPressed = true;
			}
		}
		else if (mExcellentTime != -1
			&& Time.time >= mExcellentTime + FRAME_DELAY * 9)
		{
			// With no touch, 1.8 seconds (FRAME_DELAY * 9) after the ideal time the stones fall
			// back and BAD is shown.
			KickStones(true);
			ShowScore(SCORE_BAD);
			mGoToNext = true;
		}
		else
		{
			mIsPressed = false;
		}
	}

	/// <summary>
	/// 주인공이 화면을 클릭한 시간
	/// </summary>
	/// <returns></returns>
	private int CalculateScore()
	{
		int score = SCORE_BAD;
		// Example: a touch 0.05 s from mExcellentTime is within GOOD and COOL but not EXCELLENT,
		// so it scores COOL (2).
		float delta = Mathf.Abs(mExcellentTime - Time.time);
		if (delta <= GOOD_RANGE)
		{
			score = SCORE_GOOD;
			if (delta <= COOL_RANGE)
			{
				score = SCORE_COOL;
				if (delta <= EXECELENT_RANGE)
				{
					score = SCORE_EXCELENT;
				}
			}
		}

		return score;
	}

	private void RemoveTweenersInObject(GameObject obj)
	{
		KyTweener[] exist = obj.GetComponents<KyTweener>();
		foreach (KyTweener tw in exist)
		{
			Destroy(tw);
		}
	}

	private void AddTweenerWithChangeLocation(GameObject obj, Vector3 endPosition)
	{
		AddTweener(obj, obj.transform.localPosition, endPosition, 1f);
	}

	private void AddTweener(GameObject obj, Vector3 startPosition, Vector3 endPosition, float duration)
	{
		KyTweener tween = obj.AddComponent<KyTweener>();
		tween.UseFlag = KyTweener.UseFlags.UsePosition;
		tween.StartPosition = startPosition;
		tween.EndPosition = endPosition;
		tween.Duration = duration;
	}

	private void AddTweenerWithoutChangeLocation(GameObject obj)
	{
		// Start equals end, so the tweener only occupies time; getScoreVisibility depends on its
		// presence.
		AddTweenerWithChangeLocation(obj, obj.transform.localPosition);
	}

	private void ShowScore(int score)
	{
		DismissScore();
		mScore[score].transform.localPosition = new Vector3(-68f, 190f, 4f);
		KyUtil.SetVisibleWithChildren (mScoreBg, true);
		KyUtil.SetVisibleWithChildren (mScore[score], true);
		RemoveTweenersInObject(mScoreBg);
		RemoveTweenersInObject (mScore[score]);
		AddTweenerWithoutChangeLocation(mScoreBg);
		AddTweenerWithoutChangeLocation (mScore[score]);
		// A BAD in endless mode starts the life-loss animation in CheckLife.
		if (mIsExtraMode && score == SCORE_BAD)
			mLifeMotionStatus = 0;
	}

	bool getScoreVisibility()
	{
		KyTweener tween = mScoreBg.GetComponent<KyTweener>();
		if (tween == null) {
			return false;
		}
		return true;
	}

	private void DismissScore()
	{
		KyUtil.SetVisibleWithChildren (mScoreBg, false);
		foreach (GameObject go in mScore)
		{
			KyUtil.SetVisibleWithChildren(go, false);
		}
	}

	private void KickStones(bool itself)
	{
		float newX = STONE_START_X;
		float newY = BASE_LINE;

		KyAudioManager.Instance.PlayOneShot("se_stone2");

		// Walks from the current stone down to the bottom of the stack; stones above it stay in
		// place.
		for (int i = mStartIndex + mCurrentStoneLevel; i >= mStartIndex; i--)
		{
			// Integer Random.Range excludes its upper bound, so y offsets run -200 to 199. On a
			// touch x stays STONE_START_X; on a timeout stones scatter near STONE_END_X and below
			// the baseline.
			newY = BASE_LINE + UnityEngine.Random.Range(-200, 200);
			if (itself)
			{
				newX = STONE_END_X + UnityEngine.Random.Range(-100, 100);
				newY = BASE_LINE + UnityEngine.Random.Range(-300, -100);
			}
			KyTweener tween = mStones[i].AddComponent<KyTweener>();
			tween.AutoDestroy = true;
			tween.UseFlag = KyTweener.UseFlags.UsePosition;
			tween.StartPosition = mStones[i].transform.localPosition;
			tween.EndPosition = new Vector3(newX, newY, mStones[i].transform.localPosition.z);
			tween.Duration = 0.5f;
			tween.UseScriptTime = true;
		}

		mStoneGoing = false;
	}

	/// <summary>
	/// Matches STAGE_STONE_COUNT[0] of 3, so stage 0 uses stones 4 to 6.
	/// </summary>
	private int mStartIndex = MAX_STONE_COUNT - 3; // 4

	private int mCursor = 1;

	private bool mIsPressed;

	private bool mStoneGoing;


	GameObject[] mLife = new GameObject[3];

	int mRemainLife = 3;

	int mLifeHandCursor = 1;

	GameObject mLifeHand;

	int mLifeMotionStatus = -1;

	/// <summary>
	/// Shown score, capped at 99999; mExtraRemainScore holds the points still to count up.
	/// </summary>
	int mExtraScore;

	int mExtraRemainScore;

	bool mIsExtraMode = false;
}
