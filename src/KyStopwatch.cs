/*
 * Runs an on-screen stopwatch in one of two modes, chosen once at Start from
 * GameEngine.EndlessMode and driven each frame through a KyStateManager. In the normal mode
 * StateStart waits 1.5 seconds and runs the watch for up to 16 seconds, and OnStop turns the stop
 * time into the "result" variable. In the extra mode each row of mTimeTable holds a target in
 * seconds and a flag, where 1 marks a red target whose display hides after 2 seconds. StateStart
 * announces the row's target and runs the watch, and OnStop hands over to StateJudge, which scores
 * the stop, shows a success or miss mark and loops back to StateStart until the table ends or a
 * third miss. UpdateWatch shows each digit by swapping which sibling digit object is visible, and
 * the digit fields hold the object currently shown.
 */
using UnityEngine;

/// <summary>
/// ストップウォッチ。
/// </summary>
public class KyStopwatch : KyScriptObject
{
	/// <summary>
	/// 経過時間の1の位（秒）
	/// </summary>
	private GameObject mS0;

	/// <summary>
	/// 経過時間の10の位（秒）
	/// </summary>
	private GameObject mS00;

	/// <summary>
	/// 経過時間の1の位（ミリ秒）
	/// </summary>
	private GameObject mMilli0;

	/// <summary>
	/// 経過時間の10の位（ミリ秒）
	/// </summary>
	private GameObject mMilli00;
	
	/// <summary>
	/// スコア取得用余剰時間モードの成功時表示
	/// </summary>
	private GameObject mO;

	/// <summary>
	/// スコア取得用余剰時間モードの失敗時表示
	/// </summary>
	private GameObject mX;

	/// <summary>
	/// ターゲット時間
	/// </summary>
	private GameObject mTargetTime;

	/// <summary>
	/// ライフ表示オブジェクトの配列
	/// </summary>
	private GameObject[] mXn = new GameObject[3];

	/// <summary>
	/// 経過時間
	/// </summary>
	private float mElapsedTime;

	/// <summary>
	/// スコア取得用余剰時間モードかどうか
	/// </summary>
	private bool mIsExtraMode;

	/// <summary>
	/// 平常時に表示している部分の非表示関数が呼ばれているかどうか
	/// </summary>
	private bool mEnable;

	/// <summary>
	/// 余剰時間モードでのステージ数を取る
	/// </summary>
	private int mExtraModeStageCount;

	/// <summary>
	/// 得点
	/// </summary>
	private int mScore;

	/// <summary>
	/// ライフの数
	/// </summary>
	private int mLife;

	/// <summary>
	/// ステートマネージャ
	/// </summary>
	private KyStateManager mState = new KyStateManager();

	/// <summary>
	/// テーブル
	/// </summary>
	private float[,] mTimeTable =
	{
		{2.0f, 0.0f}, {2.0f, 0.0f}, {3.0f, 0.0f}, {4.0f, 0.0f}, {1.0f, 0.0f},
		{2.0f, 0.0f}, {3.0f, 0.0f}, {4.0f, 0.0f}, {5.0f, 0.0f}, {5.0f, 1.0f},
		{1.0f, 0.0f}, {2.0f, 0.0f}, {3.0f, 0.0f}, {1.0f, 0.0f}, {2.0f, 0.0f},
		{6.0f, 1.0f}, {1.0f, 0.0f}, {3.0f, 0.0f}, {4.0f, 0.0f}, {1.0f, 0.0f},
		{2.0f, 0.0f}, {3.0f, 0.0f}, {4.0f, 1.0f}, {1.0f, 0.0f}, {2.0f, 0.0f},
		{3.0f, 0.0f}, {3.0f, 0.0f}, {5.0f, 1.0f}, {1.0f, 0.0f}, {2.0f, 0.0f},
		{6.0f, 1.0f}, {1.0f, 0.0f}, {2.0f, 0.0f}, {1.0f, 0.0f}, {2.0f, 0.0f},
		{5.0f, 1.0f}, {1.0f, 0.0f}, {4.0f, 0.0f}, {2.0f, 0.0f}, {1.0f, 0.0f},
		{4.0f, 0.0f}, {5.0f, 0.0f}, {1.0f, 0.0f}, {4.0f, 1.0f}, {1.0f, 0.0f},
		{2.0f, 0.0f}, {3.0f, 0.0f}, {4.0f, 0.0f}, {1.0f, 0.0f}, {6.0f, 1.0f},
		{1.0f, 0.0f}, {3.0f, 0.0f}, {7.0f, 1.0f}, {1.0f, 0.0f}, {2.0f, 0.0f},
		{5.0f, 1.0f}, {1.0f, 0.0f}, {3.0f, 0.0f}, {7.0f, 1.0f}, {1.0f, 0.0f},
		{6.0f, 1.0f}, {1.0f, 0.0f}, {3.0f, 0.0f}, {5.0f, 1.0f}, {2.0f, 0.0f},
		{3.0f, 0.0f}, {8.0f, 1.0f}, {1.0f, 0.0f}, {2.0f, 0.0f}, {3.0f, 0.0f},
		{2.0f, 0.0f}, {1.0f, 0.0f}, {3.0f, 0.0f}, {4.0f, 1.0f}, {1.0f, 0.0f},
		{2.0f, 0.0f}, {7.0f, 1.0f}, {1.0f, 0.0f}, {2.0f, 0.0f}, {3.0f, 1.0f},
		{1.0f, 0.0f}, {4.0f, 1.0f}, {1.0f, 0.0f}, {6.0f, 1.0f}, {1.0f, 0.0f},
		{2.0f, 0.0f}, {7.0f, 1.0f}, {1.0f, 0.0f}, {5.0f, 1.0f}, {1.0f, 0.0f},
		{7.0f, 1.0f}, {2.0f, 0.0f}, {3.0f, 0.0f}, {8.0f, 1.0f}, {1.0f, 0.0f},
		{2.0f, 0.0f}, {9.0f, 1.0f}, {1.0f, 0.0f}, {3.0f, 0.0f}, {10.0f, 1.0f}
	};

	/// <summary>
	/// 開始
	/// </summary>
	protected override void Start()
	{
		base.Start();
		// The four digit fields start on the zero-digit objects, so the first call to UpdateWatch
		// hides those before it shows the computed digits.
		mS0 = KyUtil.FindSibling(gameObject, "s0");
		mS00 = KyUtil.FindSibling(gameObject, "s00");
		mMilli0 = KyUtil.FindSibling(gameObject, "milli0");
		mMilli00 = KyUtil.FindSibling(gameObject, "milli00");
		// The mode is read only here, and every state handler and OnStop branches on this flag
		// afterwards.
		mIsExtraMode = GameEngine.EndlessMode;
		if (mIsExtraMode)
		{
			mTargetTime = KyUtil.FindSibling(gameObject, "game/object");
			KyUtil.SetText(gameObject, "ten", KyText.GetText(20051));
			// mScore is still 0 at this point, so the score label starts at 0.
			KyUtil.SetText(gameObject, "score", mScore.ToString());
			mO = KyUtil.FindSibling(gameObject, "o");
			// The success and miss marks share one spot above the watch, and StateJudge only
			// toggles their visibility.
			mO.transform.localPosition = new Vector3(0.0f, 255.0f, -1.0f);
			mX = KyUtil.FindSibling(gameObject, "x");
			mX.transform.localPosition = new Vector3(0.0f, 255.0f, -1.0f);
			for (int i = 0; i < mXn.Length; i++)
			{
				mXn[i] = KyUtil.FindSibling(gameObject, "x" + i);
				// With three entries the life marks sit at x = -100, 0 and 100, and StateJudge
				// reveals one per miss from left to right.
				mXn[i].transform.localPosition = new Vector3(i * 100 - 100, -275.0f, -1.0f);
			}
		}
		mElapsedTime = 0;
		mState.ChangeState(StateStart);
	}

	/// <summary>
	/// 実行
	/// </summary>
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// 状態処理：開始
	/// </summary>
	private int StateStart()
	{
		// Time accumulates here in every sequence, so each waiting step resets mElapsedTime to 0
		// when it moves on, and the running watch shows the time since the last reset.
		mElapsedTime += DeltaTime;
		if (mIsExtraMode)
		{
			if (mState.Sequence == 0)
			{
				// ストップウォッチが動き始める前の1.5秒間で次のターゲット時間を告知する
				mEnable = false;
				// After 1.5 seconds the current row's target is written and coloured by the row's
				// flag, and the display returns to zeros; sequence 1 then waits one more second
				// before the watch runs.
				if (mElapsedTime >= 1.5f)
				{
					KyUtil.SetText(gameObject, "object", KyText.GetText(20057) + mTimeTable[mExtraModeStageCount, 0].ToString() + KyText.GetText(20059));
					// 赤いターゲットタイムが出題された場合赤色フォントに変更する
					if (mTimeTable[mExtraModeStageCount, 1] == 1.0f){
						SpriteTextCustom sp = mTargetTime.GetComponent<SpriteTextCustom>();
						sp.FontColor = Color.red;
						sp.UpdateAll();
					}
					else{
						SpriteTextCustom sp = mTargetTime.GetComponent<SpriteTextCustom>();
						sp.FontColor = Color.black;
						sp.UpdateAll();
					}
					ResetWatch();
					mElapsedTime = 0.0f;
					mState.Sequence++;
				}
			}
			else if (mState.Sequence == 1)
			{
				if (mElapsedTime >= 1.0f){
					mElapsedTime = 0.0f;
					// OnStop can act in the extra mode only from here on, so presses during the
					// announcement and the 1-second pause are ignored.
					mEnable = true;
					mState.Sequence++;
				}
			}
			else if (mState.Sequence == 2)
			{
				// 赤いターゲット時間だった場合は2秒経過でストップウォッチの表示を消す（通常のストップウォッチは消さない）
				if (mElapsedTime < 16.0f) {
					// For a red row the watch runs visibly for the first 2 seconds and is then
					// hidden, so the player must time the rest unseen.
					if (mTimeTable[mExtraModeStageCount, 1] == 1.0f && mElapsedTime > 2.0f) {
						HideWatch();
					} else {
						UpdateWatch();
					}
				} else {
					// Reaching 16 seconds counts as a stop; mEnable is still true, so OnStop moves
					// to StateJudge with mElapsedTime near 16, which is outside the 0.3-second
					// window of every target in the table.
					OnStop();
					mEnable = false;
					mState.Sequence += 1;
				}
			}
		}
		else
		{
			if (mState.Sequence == 0)
			{
				// The normal mode has no announcement step: it waits 1.5 seconds, then restarts
				// the time from zero and runs the watch.
				if (mElapsedTime >= 1.5f)
				{
					mElapsedTime = 0.0f;
					mState.Sequence++;
				}
			}
			else if (mState.Sequence == 1)
			{
				// The watch is capped at 16 seconds; on timeout OnStop records the result, and
				// this branch then jumps to frame 1500 and clears the state.
				if (mElapsedTime < 16.0f)
				{
					UpdateWatch();
				}
				else
				{
					OnStop();
					CommandManager.MoveFrame(1500, 0);
					mState.ChangeState(null);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// 状態処理：判定
	/// </summary>
	private int StateJudge()
	{
		// StateJudge never adds DeltaTime, so mElapsedTime keeps the stop time; the first 30 calls
		// only pause before the judgement.
		if (mState.Sequence >= 0 && mState.Sequence < 30)
		{
			mState.Sequence++;
		}
		// ストップウォッチ成功判定
		else if (mState.Sequence == 30)
		{
			// A stop within 0.3 seconds of the target succeeds and scores by distance; for a
			// 3-second target, 2.75 gives 80, 2.85 gives 90, 3.05 gives 100, 3.15 gives 90 and
			// 3.25 gives 80, while 3.35 goes to the miss branch.
			if (mElapsedTime >= mTimeTable[mExtraModeStageCount, 0] - 0.3f && mElapsedTime <= mTimeTable[mExtraModeStageCount, 0] + 0.3f)
			{
				// スコア分け
				mScore += mElapsedTime < mTimeTable[mExtraModeStageCount, 0] - 0.2f ? 80 :
						  mElapsedTime < mTimeTable[mExtraModeStageCount, 0] - 0.1f ? 90 :
						  mElapsedTime <= mTimeTable[mExtraModeStageCount, 0] + 0.1f ? 100 :
						  mElapsedTime <= mTimeTable[mExtraModeStageCount, 0] + 0.2f ? 90 :
						  80;
				KyUtil.SetText(gameObject, "score", mScore.ToString());
				// The stage advances before the end check at sequence 1100, so success on the last
				// row makes the count equal the row count.
				mExtraModeStageCount++;
				mElapsedTime = 0.0f;
				mState.Sequence = 1000;
			}
			else
			{
				mState.Sequence = 2000;
			}
		}
		// 成功
		else if (mState.Sequence == 1000)
		{
			// The success mark then stays up while sequences 1001 to 1099 pass.
			KyAudioManager.Instance.PlayOneShot("se_pinpon", 2.0f, 1.0f);
			KyUtil.SetVisibleWithChildren(mO, true);
			mState.Sequence++;
		}
		else if (mState.Sequence >= 1001 && mState.Sequence < 1100)
		{
			mState.Sequence++;
		}
		else if (mState.Sequence == 1100)
		{
			KyUtil.SetVisibleWithChildren(mO, false);
			// Clearing every row ends the run with the score as "result"; otherwise the script
			// jumps to frame 100 and StateStart announces the next row.
			if (mExtraModeStageCount == mTimeTable.GetLength(0))
			{
				CommandManager.SetVariable("result", mScore);
				CommandManager.MoveFrame(3000, 0);
				mState.ChangeState(null);
			}
			else
			{
				CommandManager.MoveFrame(100, 0);
				mState.ChangeState(StateStart);
			}
		}
		// 失敗
		else if (mState.Sequence == 2000)
		{
			KyAudioManager.Instance.PlayOneShot("se_yes", 2.0f, 1.0f);
			KyUtil.SetVisibleWithChildren(mX, true);
			mState.Sequence++;
		}
		else if (mState.Sequence >= 2001 && mState.Sequence < 2100)
		{
			mState.Sequence++;
		}
		else if (mState.Sequence == 2100)
		{
			KyUtil.SetVisibleWithChildren(mX, false);
			// The life mark is shown before mLife increments, so marks fill indices 0, 1 and 2 and
			// the third miss ends the run; a miss on the last row also ends it, because no row
			// follows.
			KyUtil.SetVisibleWithChildren(mXn[mLife], true);
			mLife++;
			if (mLife > 2 || mExtraModeStageCount + 1 >= mTimeTable.GetLength(0))
			{
				CommandManager.SetVariable("result", mScore);
				CommandManager.MoveFrame(3000, 0);
				mState.ChangeState(null);
			}
			else
			{
				// A missed row is skipped, not retried.
				mExtraModeStageCount++;
				CommandManager.MoveFrame(100, 0);
				mState.ChangeState(StateStart);
			}
		}
		return 0;
	}

	/// <summary>
	/// ストップウォッチの初期化
	/// </summary>
	private void ResetWatch()
	{
		// Every digit variant from 1 to 9 is hidden and each zero digit is shown, so the watch
		// reads all zeros; the tens of seconds has only s0 and s1, which is why s1 is hidden on
		// its own.
		for (int i = 1; i < 10; i++)
		{
			KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli0" + i), false);
			KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli" + i), false);
			KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s0" + i), false);
		}
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli00"), true);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli0"), true);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s00"), true);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s1"), false);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s0"), true);

	}

	/// <summary>
	/// ストップウォッチの非表示
	/// </summary>
	private void HideWatch()
	{
		// Works like ResetWatch but also hides the zero digits and the m00, m0 and h0 objects;
		// UpdateWatch shows all of these again on its next call.
		for (int i = 1; i < 10; i++)
		{
			KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli0" + i), false);
			KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli" + i), false);
			KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s0" + i), false);
		}
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli00"), false);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "milli0"), false);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s00"), false);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s1"), false);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "s0"), false);

		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "m00"), false);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "m0"), false);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "h0"), false);

	}

	/// <summary>
	/// ストップウォッチの更新
	/// </summary>
	private void UpdateWatch()
	{

		// ミリ秒
		int mil = (int)(mElapsedTime * 100.0f) % 10;
		// mil is the hundredths digit: at 3.47 seconds, (int)347 % 10 gives 7 and selects milli07;
		// the old object is hidden before the field is repointed, so one digit per place stays
		// visible.
		KyUtil.SetVisibleWithChildren(mMilli00, false);
		switch (mil)
		{
			case 0: mMilli00 = KyUtil.FindSibling(gameObject, "milli00"); break;
			case 1: mMilli00 = KyUtil.FindSibling(gameObject, "milli01"); break;
			case 2: mMilli00 = KyUtil.FindSibling(gameObject, "milli02"); break;
			case 3: mMilli00 = KyUtil.FindSibling(gameObject, "milli03"); break;
			case 4: mMilli00 = KyUtil.FindSibling(gameObject, "milli04"); break;
			case 5: mMilli00 = KyUtil.FindSibling(gameObject, "milli05"); break;
			case 6: mMilli00 = KyUtil.FindSibling(gameObject, "milli06"); break;
			case 7: mMilli00 = KyUtil.FindSibling(gameObject, "milli07"); break;
			case 8: mMilli00 = KyUtil.FindSibling(gameObject, "milli08"); break;
			case 9: mMilli00 = KyUtil.FindSibling(gameObject, "milli09"); break;
			default: mMilli00 = KyUtil.FindSibling(gameObject, "milli00"); break;
		}
		// Each digit object is moved to its fixed slot before it is shown, so the variants need no
		// shared position in the scene.
		mMilli00.transform.localPosition = new Vector3(75, 26, 0);
		KyUtil.SetVisibleWithChildren(mMilli00, true);

		// mil2 is the tenths digit times ten: at 3.47 seconds, 347 % 100 - 7 = 40 selects milli4.
		int mil2 = (int)(mElapsedTime * 100.0f) % 100 - mil;
		KyUtil.SetVisibleWithChildren(mMilli0, false);
		switch (mil2)
		{
			case 0: mMilli0 = KyUtil.FindSibling(gameObject, "milli0"); break;
			case 10: mMilli0 = KyUtil.FindSibling(gameObject, "milli1"); break;
			case 20: mMilli0 = KyUtil.FindSibling(gameObject, "milli2"); break;
			case 30: mMilli0 = KyUtil.FindSibling(gameObject, "milli3"); break;
			case 40: mMilli0 = KyUtil.FindSibling(gameObject, "milli4"); break;
			case 50: mMilli0 = KyUtil.FindSibling(gameObject, "milli5"); break;
			case 60: mMilli0 = KyUtil.FindSibling(gameObject, "milli6"); break;
			case 70: mMilli0 = KyUtil.FindSibling(gameObject, "milli7"); break;
			case 80: mMilli0 = KyUtil.FindSibling(gameObject, "milli8"); break;
			case 90: mMilli0 = KyUtil.FindSibling(gameObject, "milli9"); break;
			default: mMilli0 = KyUtil.FindSibling(gameObject, "milli0"); break;
		}
		mMilli0.transform.localPosition = new Vector3(57, 26, 0);
		KyUtil.SetVisibleWithChildren(mMilli0, true);


		// 秒
		int s = (int)(mElapsedTime) % 10;
		// s is the ones digit of whole seconds; at 3.47 it is 3 and selects s03.
		KyUtil.SetVisibleWithChildren(mS00, false);
		switch (s)
		{
			case 0: mS00 = KyUtil.FindSibling(gameObject, "s00"); break;
			case 1: mS00 = KyUtil.FindSibling(gameObject, "s01"); break;
			case 2: mS00 = KyUtil.FindSibling(gameObject, "s02"); break;
			case 3: mS00 = KyUtil.FindSibling(gameObject, "s03"); break;
			case 4: mS00 = KyUtil.FindSibling(gameObject, "s04"); break;
			case 5: mS00 = KyUtil.FindSibling(gameObject, "s05"); break;
			case 6: mS00 = KyUtil.FindSibling(gameObject, "s06"); break;
			case 7: mS00 = KyUtil.FindSibling(gameObject, "s07"); break;
			case 8: mS00 = KyUtil.FindSibling(gameObject, "s08"); break;
			case 9: mS00 = KyUtil.FindSibling(gameObject, "s09"); break;
			default: mS00 = KyUtil.FindSibling(gameObject, "s00"); break;

		}
		mS00.transform.localPosition = new Vector3(33, 30, 0);
		KyUtil.SetVisibleWithChildren(mS00, true);

		// s2 is the tens of seconds times ten, and since the watch stops at 16 seconds it is 0 or
		// 10; at 12.3 seconds, 12 - 2 = 10 selects s1.
		int s2 = (int)(mElapsedTime) % 100 - s;
		KyUtil.SetVisibleWithChildren(mS0, false);
		switch (s2)
		{
			case 0: mS0 = KyUtil.FindSibling(gameObject, "s0"); break;
			case 10: mS0 = KyUtil.FindSibling(gameObject, "s1"); break;
			default: mS0 = KyUtil.FindSibling(gameObject, "s0"); break;
		}
		mS0.transform.localPosition = new Vector3(9, 30, 0);
		KyUtil.SetVisibleWithChildren(mS0, true);

		// 分、時
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "m00"), true);
		// The minute and hour digits are not computed and are only shown again here, after
		// HideWatch may have hidden them.
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "m0"), true);
		KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject, "h0"), true);
	}

	/// <summary>
	/// 停止
	/// </summary>
	public void OnStop()
	{
		if (mIsExtraMode)
		{
			// mEnable lets only the first stop in the running sequence count; later calls, and
			// calls during the announcement, return at once.
			if (!mEnable)
			{
				return;
			}
			mEnable = false;
			// 赤いターゲットタイムを押した場合は最後に表示を出してから判定
			if (mTimeTable[mExtraModeStageCount, 1] == 1.0f) {
				// For a red row the hidden display is refreshed so the stop time shows before the
				// judgement.
				UpdateWatch();
			}
			mState.ChangeState(StateJudge);
		}
		else
		{
			KyAudioManager.Instance.PlayOneShot("se_stopwatch");
			// The checks run in order and later ones overwrite "result": a stop in [10, 10.01)
			// gives 3 and secret 21, one in (10, 11) gives 3, one in [5, 6) gives 2, and any other
			// stop stays 0.
			CommandManager.SetVariable("result", 0);
			// 隠し改造の判定
			if (mElapsedTime >= 10 && mElapsedTime < 10.01)
			{
				CommandManager.SetVariable("result", 3);
				CommandManager.SetVariable("secret", 21);
			}
			if (mElapsedTime > 10 && mElapsedTime < 11)
			{
				CommandManager.SetVariable("result", 3);
			}
			if (mElapsedTime >= 5 && mElapsedTime < 6)
			{
				CommandManager.SetVariable("result", 2);
			}
			CommandManager.MoveFrame(3000, 0);
			mState.ChangeState(null);
		}
	}
}
