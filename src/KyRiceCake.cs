/*
 * Plays a timed rice-cake pounding scene and sets the script engine's result and secret variables.
 * Start hides the four text objects, shows each character in pose 0 and starts StateCheckDir,
 * which UpdateCore runs every frame. The sequence steps through the "se-no" call and three
 * strikes. At each step it swaps poses by hiding one object and showing another, destroys the
 * previous text and plays voices. The hit handlers and MakeResult share the "result" and "secret"
 * variables through CommandManager, and MakeResult reads the 63 or 64 that the hit handlers leave
 * in "secret".
 */
using UnityEngine;

public class KyRiceCake : KyScriptObject
{
	private GameObject mRight;
	private GameObject mTextBox;
	/// <summary>
	/// Sub-step counter within the current step. The first-frame branch of each step runs only
	/// while it is 0, and each later pose change advances it so that it fires once. It is reset to
	/// 0 whenever the step advances.
	/// </summary>
	private int TimeSequece;
	/// <summary>
	/// Seconds spent in the current step, summed from DeltaTime and reset to 0 on every advance.
	/// </summary>
	private float tempTime;
	private KyAudioElement elem;
	/// <summary>
	/// Index 0 is the "se-no" text and 1 to 3 are the successive parts of the chant. Each part is
	/// destroyed when the next one is shown.
	/// </summary>
	private GameObject[] mMoji = new GameObject[4];
	/// <summary>
	/// For each character, index 0 is the resting pose and 1 the raised pose. Index 2 is shown only
	/// in step 4.
	/// </summary>
	private GameObject[] mYoung = new GameObject[3];
	private GameObject[] mOld = new GameObject[3];
	private GameObject[] mOmae = new GameObject[3];
	private GameObject[] mRibon = new GameObject[20];
	public int mSeno = 100;
	public int mTime = 150;
	private KyStateManager mState = new KyStateManager();

	protected override void Start()
	{
		base.Start();

		mMoji[0] = KyUtil.FindSibling(gameObject, "moji1");
		mMoji[1] = KyUtil.FindSibling(gameObject, "moji2");
		mMoji[2] = KyUtil.FindSibling(gameObject, "moji3");
		mMoji[3] = KyUtil.FindSibling(gameObject, "moji4");
		mYoung[0] = KyUtil.FindSibling(gameObject, "young_hand1");
		mYoung[1] = KyUtil.FindSibling(gameObject, "young_hand2");
		mYoung[2] = KyUtil.FindSibling(gameObject, "young_hand3");
		mOld[0] = KyUtil.FindSibling(gameObject, "old_hand1");
		mOld[1] = KyUtil.FindSibling(gameObject, "old_hand2");
		mOld[2] = KyUtil.FindSibling(gameObject, "old_hand3");
		mOmae[0] = KyUtil.FindSibling(gameObject, "omae_hand1_1");
		mOmae[1] = KyUtil.FindSibling(gameObject, "omae_hand1_2");
		mOmae[2] = KyUtil.FindSibling(gameObject, "omae_hand1_3");

		KyUtil.SetVisibleWithChildren(mMoji[0], false);
		KyUtil.SetVisibleWithChildren(mMoji[1], false);
		KyUtil.SetVisibleWithChildren(mMoji[2], false);
		KyUtil.SetVisibleWithChildren(mMoji[3], false);

		KyUtil.SetVisibleWithChildren(mYoung[0], true);
		KyUtil.SetVisibleWithChildren(mYoung[1], false);
		KyUtil.SetVisibleWithChildren(mYoung[2], false);

		KyUtil.SetVisibleWithChildren(mOld[0], true);
		KyUtil.SetVisibleWithChildren(mOld[1], false);
		KyUtil.SetVisibleWithChildren(mOld[2], false);

		KyUtil.SetVisibleWithChildren(mOmae[0], true);
		KyUtil.SetVisibleWithChildren(mOmae[1], false);
		KyUtil.SetVisibleWithChildren(mOmae[2], false);

		tempTime = 0f;

		// Starts the timed sequence from Sequence 0.
		mState.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateCheckDir()
	{
		// While "temp" is 1 the state is cleared, but the rest of this call still runs for the
		// current frame.
		if (CommandManager.GetVariable("temp") == 1f)
		{
			mState.ChangeState(null);
		}

		// Each step runs its first-frame actions, waits until tempTime reaches the step length,
		// then zeroes tempTime and TimeSequece and increments Sequence. The lengths are 0.833,
		// 1.25, 1, 1, 1.5 and 1.25 seconds.
		if (mState.Sequence == 0)
		{
			// セ〜のの直前まで待機する.
			if (tempTime < 0.833f)
			{
				tempTime += DeltaTime;
			}
			else
			{
				// Any overshoot past 0.833 is dropped, so step 1 starts from zero.
				tempTime = 0f;

				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 1)
		{
			// セ〜の表示&SE再生.
			if (tempTime >= tempTime * 0f && TimeSequece == 0)
			{
				// Runs on the step's first frame only, because TimeSequece becomes 1 here and
				// later frames fall through to the timing branches.
				DebugUtil.Log(" ### Show SeNo!!");

				KyUtil.SetVisibleWithChildren(mMoji[0], true);
				KyAudioManager.Instance.PlayOneShot("vo_se-no");

				TimeSequece++;
				// This frame's time is counted here, so the step still lasts 1.25 seconds in
				// total.
				tempTime += DeltaTime;
			}
			else if (tempTime < 1.25f)
			{
				tempTime += DeltaTime;
			}
			else
			{
				tempTime = 0f;

				mState.Sequence += 1;
				TimeSequece = 0;
			}
		}
		else if (mState.Sequence == 2)
		{
			// 古い人が力強くつく.
			if (tempTime >= tempTime * 0f && TimeSequece == 0)
			{
				// 1コマ目.
				DebugUtil.Log(" ### 1111111");

				// セ〜のを非表示.
				Destroy(mMoji[0]);

				// “よぉいしょぉ”をの最初の文字を表示.
				KyUtil.SetVisibleWithChildren(mMoji[1], true);

				// 小槌男の体位置を変更・上にあげる.
				KyUtil.SetVisibleWithChildren(mYoung[0], false);
				KyUtil.SetVisibleWithChildren(mYoung[1], true);

				// 若い人が小槌を打つ準備.
				KyUtil.SetVisibleWithChildren(mOld[0], false);
				KyUtil.SetVisibleWithChildren(mOld[1], true);

				// お前も準備.
				KyUtil.SetVisibleWithChildren(mOmae[0], false);
				KyUtil.SetVisibleWithChildren(mOmae[1], true);
				KyAudioManager.Instance.PlayOneShot("vo_yoisho");

				TimeSequece++;
				tempTime += DeltaTime;
			}
			else if (tempTime < 1f)
			{
				// 1コマ目と違うときだけ処理をしたいとき.
				// 2コマ目.
				if (tempTime >= 0.5f && TimeSequece == 1)
				{
					// 古い人が降りたて状態に戻る.
					DebugUtil.Log(" ### 2222222");

					// At 0.5 s every character returns to pose 0. Moving TimeSequece from 1 to 2
					// keeps this swap from repeating before the step ends at 1 s.
					KyUtil.SetVisibleWithChildren(mYoung[0], true);
					KyUtil.SetVisibleWithChildren(mYoung[1], false);

					KyUtil.SetVisibleWithChildren(mOld[0], true);
					KyUtil.SetVisibleWithChildren(mOld[1], false);

					KyUtil.SetVisibleWithChildren(mOmae[0], true);
					KyUtil.SetVisibleWithChildren(mOmae[1], false);

					TimeSequece++;
				}

				tempTime += DeltaTime;
			}
			else
			{
				DebugUtil.Log(" ### Next 1111111");

				tempTime = 0f;

				mState.Sequence += 1;
				TimeSequece = 0;
			}
		}
		else if (mState.Sequence == 3)
		{
			// 若い人が軽く小槌を置く.
			if (tempTime >= tempTime * 0f && TimeSequece == 0)
			{
				// 3コマ目.
				DebugUtil.Log(" ### 3333333");

				// “よぉいしょぉ”の2つ目を表示.
				Destroy(mMoji[1]);
				// Step 3 repeats step 2's pose pattern, with the next chant part and no voice.
				KyUtil.SetVisibleWithChildren(mMoji[2], true);

				// 小槌男の体位置を変更・下に降ろす.
				KyUtil.SetVisibleWithChildren(mYoung[0], false);
				KyUtil.SetVisibleWithChildren(mYoung[1], true);

				// お前が準備.
				KyUtil.SetVisibleWithChildren(mOld[0], false);
				KyUtil.SetVisibleWithChildren(mOld[1], true);

				// 若い人も準備.
				KyUtil.SetVisibleWithChildren(mOmae[0], false);
				KyUtil.SetVisibleWithChildren(mOmae[1], true);

				TimeSequece++;
				tempTime += DeltaTime;
			}
			else if (tempTime < 1f)
			{
				// 1コマ目と違うときだけ処理をしたいとき.
				// 2コマ目.
				if (tempTime >= 0.5f && TimeSequece == 1)
				{
					// お前と古い人が降りたて状態に戻る.
					DebugUtil.Log(" ### 444444444");

					KyUtil.SetVisibleWithChildren(mYoung[0], true);
					KyUtil.SetVisibleWithChildren(mYoung[1], false);

					KyUtil.SetVisibleWithChildren(mOld[0], true);
					KyUtil.SetVisibleWithChildren(mOld[1], false);

					KyUtil.SetVisibleWithChildren(mOmae[0], true);
					KyUtil.SetVisibleWithChildren(mOmae[1], false);

					TimeSequece++;
				}

				tempTime += DeltaTime;
			}
			else
			{
				DebugUtil.Log(" ### Next 1111111");

				tempTime = 0f;

				mState.Sequence += 1;
				TimeSequece = 0;
			}
		}
		else if (mState.Sequence == 4)
		{
			// 最後の時だけ共通の仕様.
			if (tempTime >= tempTime * 0f && TimeSequece == 0)
			{
				// 5コマ目.
				DebugUtil.Log(" ### 5555555555");

				// “よぉいしょぉ”の3つ目を表示.
				Destroy(mMoji[2]);
				// mOmae is not changed in this step, so it stays in the resting pose it returned
				// to in step 3.
				KyUtil.SetVisibleWithChildren(mMoji[3], true);

				// 小槌男の体位置を変更・下に降ろす.
				KyUtil.SetVisibleWithChildren(mYoung[0], false);
				KyUtil.SetVisibleWithChildren(mYoung[1], true);

				// 若い人が準備.
				KyUtil.SetVisibleWithChildren(mOld[0], false);
				KyUtil.SetVisibleWithChildren(mOld[1], true);

				// "timing" is 1 only from the start of this step until 0.5 s in, when it is set
				// back to 0. This is the window in which the script engine can see the strike
				// timing.
				CommandManager.SetVariable("timing", 1f);

				TimeSequece++;
				tempTime += DeltaTime;
			}
			else if (tempTime < 1.5f)
			{
				// 1コマ目と違うときだけ処理をしたいとき.
				// 2コマ目.
				if (tempTime >= 0.5f && TimeSequece == 1)
				{
					// 6コマ目.
					DebugUtil.Log(" ### 66666666");

					CommandManager.SetVariable("timing", 0f);

					// ひよこが飛ぶ.
					KyUtil.SetVisibleWithChildren(mYoung[1], false);
					KyUtil.SetVisibleWithChildren(mYoung[2], true);

					// 古い人が飛ぶ.
					KyUtil.SetVisibleWithChildren(mOld[1], false);
					KyUtil.SetVisibleWithChildren(mOld[2], true);

					// At 1.0 s the flying pose 2 returns to pose 1. Pose 0 is restored only when
					// the 1.5 s step ends.
					TimeSequece++;
				}
				else if (tempTime >= 1f && TimeSequece == 2)
				{
					// 7コマ目.
					DebugUtil.Log(" ### 77777777");

					KyUtil.SetVisibleWithChildren(mYoung[1], true);
					KyUtil.SetVisibleWithChildren(mYoung[2], false);

					KyUtil.SetVisibleWithChildren(mOld[1], true);
					KyUtil.SetVisibleWithChildren(mOld[2], false);

					TimeSequece++;
				}

				tempTime += DeltaTime;
			}
			else
			{
				DebugUtil.Log(" ### Next 1111111");

				// ひよこと古い人が元の位置に戻る.
				KyUtil.SetVisibleWithChildren(mYoung[0], true);
				KyUtil.SetVisibleWithChildren(mYoung[1], false);

				KyUtil.SetVisibleWithChildren(mOld[0], true);
				KyUtil.SetVisibleWithChildren(mOld[1], false);

				tempTime = 0f;

				mState.Sequence += 1;
				TimeSequece = 0;
			}
		}
		else if (mState.Sequence == 5)
		{
			// 次の文章が出現まで待機(約2秒).
			if (tempTime < 1.25f)
			{
				tempTime += DeltaTime;
			}
			else
			{
				// After 1.25 s the state is cleared and nothing more runs from this object.
				mState.ChangeState(null);
			}
		}

		return 0;
	}

	/// <summary>
	/// Normal mode gives result 0 when "secret" holds 63 or 64 from HitLeftHito or HitRightHito,
	/// and 1 otherwise. Yomanai mode always gives result 2 and clears "secret". Other modes leave
	/// both variables unchanged.
	/// </summary>
	public void MakeResult()
	{
		var secret = CommandManager.GetVariable("secret");
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			if (secret == 63f || secret == 64f)
			{
				CommandManager.SetVariable("result", 0f);
			}
			else
			{
				CommandManager.SetVariable("result", 1f);
			}
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 2f);
			CommandManager.SetVariable("secret", 0f);
		}
	}

	/// <summary>
	/// Sets result by mode (0 in Normal, 3 in Yomanai) and always stores 64 in "secret" for
	/// MakeResult to read.
	/// </summary>
	public void HitRightHito()
	{
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			CommandManager.SetVariable("result", 0f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 3f);
		}
		CommandManager.SetVariable("secret", 64f);
	}

	/// <summary>
	/// Same as HitRightHito, except that it stores 63 in "secret".
	/// </summary>
	public void HitLeftHito()
	{
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			CommandManager.SetVariable("result", 0f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 3f);
		}
		CommandManager.SetVariable("secret", 63f);
	}

	/// <summary>
	/// Sets only "result", to 3 in Normal and 0 in Yomanai, and leaves "secret" untouched.
	/// </summary>
	public void OmaeSuccess()
	{
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			CommandManager.SetVariable("result", 3f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 0f);
		}
	}
}
