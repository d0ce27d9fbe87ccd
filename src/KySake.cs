/*
 * Fills a sake cup while two wave sprites drift until the liquid overflows, then plays the
 * overflow and produces a result. OnStartWave starts the spray on the same GameObject and switches
 * to StateStartWave. That state moves the waves and grows the cup sprite from the height of wave1.
 * When a wave reaches the top, StateOverflow destroys the cup objects, swaps the background and
 * grows the overflow sprites. MakeResultData judges the recorded cup height and overflow height.
 */
using UnityEngine;


public class KySake : KyScriptObject
{
	private float mElapsedTime;
	/// <summary>
	/// Height of the overflow1 sprite when it was last grown.
	/// </summary>
	private float mResult;
	/// <summary>
	/// Cup height recorded every frame while the waves move.
	/// </summary>
	private float mResultCup;
	private bool IsSecretOpen;

	// しぶきを飛ばす.
	private GameObject mWave1, mWave2;
	private GameObject mSake;

	private bool isYomanaiMode = false;
	bool mOverflowFlag;

	private KyStateManager mState = new KyStateManager();

	protected override void Start()
	{
		base.Start();

		mWave1 = KyUtil.FindSibling(gameObject, "wave1");
		// Both waves start at y -130, side by side.
		mWave1.transform.localPosition = new Vector3(-142f, -130f, 6f);
		KyUtil.SetVisibleWithChildren(mWave1, true);

		mWave2 = KyUtil.FindSibling(gameObject, "wave2");
		mWave2.transform.localPosition = new Vector3(-278f, -130f, 6f);
		KyUtil.SetVisibleWithChildren(mWave2, true);

		// よまない料理特殊仕様か？
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			isYomanaiMode = true;
		}
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateStartWave()
	{
		mElapsedTime += DeltaTime;

		if (mWave1 != null)
		{
			// ズレを解消して右端になるまで流れる.
			mWave1.transform.Translate( new Vector3(150f, 20f, 0f) * DeltaTime);
			if (mWave1.transform.localPosition.x >= 130f)
			{
				// A wave past x 130 is moved behind the other one, 130 units to its left here and
				// 136 for wave2.
				mWave1.transform.localPosition = new Vector3(mWave2.transform.localPosition.x - 130f,mWave1.transform.localPosition.y, mWave1.transform.localPosition.z );
			}

			// 画面端まで届いたらしぶきを消す.
			if(mWave1.transform.localPosition.y >= 55f)
			{
				Destroy(mWave1);
				mState.ChangeState(StateOverflow);
				mOverflowFlag = true;
			}
		}

		if (mWave2 != null)
		{
			// ズレを解消して右端になるまで流れる.
			mWave2.transform.Translate( new Vector3(150f, 20f, 0f) * DeltaTime);
			if (mWave2.transform.localPosition.x >= 130f)
			{
				mWave2.transform.localPosition = new Vector3(mWave1.transform.localPosition.x - 136f,mWave2.transform.localPosition.y, mWave2.transform.localPosition.z );
			}

			// 画面端まで届いたらしぶきを消す.
			if(mWave2.transform.localPosition.y >= 55f)
			{
				Destroy(mWave2);
				mState.ChangeState(StateOverflow);
				mOverflowFlag = true;
			}
		}

		if (mWave1 != null)
		{
			// お猪口のコンポーネント.
			var sprite = mSake.GetComponent<SpriteSimple>();

			// らーめんと異なりお猪口側がズレるような仕様.
			sprite.Size.y = mWave1.transform.localPosition.y + 136f;
			mResultCup = sprite.Size.y;
			sprite.UpdateAll();
		}

		return 0;
	}

	private int StateOverflow()
	{
		if (CommandManager.GetVariable("touchevent") == 1f)	// Touch Skip!!
		{
			// A touch skips straight to the cleanup in Sequence 3.
			mState.Sequence = 3;	// THE END.
		}

		if (mState.Sequence == 0)
		{
			//あふれたお猪口をお猪口大でなく表示する.
			if (mWave1 != null)
			{
				// あふれたとき以下の素材は必要ないので削除
				Destroy(mWave1);
			}
			if (mWave2 != null)
			{
				// あふれたとき以下の素材は必要ないので削除
				Destroy(mWave2);
			}
			// Removes the cup and background objects and shows "bg2" in their place before the
			// overflow plays.
			Destroy(KyUtil.FindSibling(gameObject, "rectl"));
			Destroy(KyUtil.FindSibling(gameObject, "rectr"));
			Destroy(mSake);
			Destroy(KyUtil.FindSibling(gameObject, "bg"));

			// 背景差し替え.
			GameObject hBgObj = CommandManager.CreateKyObject("bg2", "sake/sake_02");
			hBgObj.transform.localPosition = new Vector3(0, -45f, 0f);
			KyUtil.SetVisibleWithChildren(hBgObj, true);
				
			//保存して次のしりとりへ遷移する.
			CommandManager.MoveFrame(500, 0);
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			//あふれたお猪口の流れを動かす.
			GameObject mOF1= KyUtil.FindSibling(gameObject, "overflow1");
			var sprite = mOF1.GetComponent<SpriteSimple>();
			// Grows by 3 per frame, not per second, so the speed depends on the frame rate.
			sprite.Size.y +=3f;
			sprite.UpdateAll();
			mResult = sprite.Size.y;

			GameObject mOF2= KyUtil.FindSibling(gameObject, "overflow2");
			var sprite2 = mOF2.GetComponent<SpriteSimple>();
			sprite2.Size.y +=3f;
			sprite2.UpdateAll();

			// 画面端(上)まで行ったら.
			if (sprite.Size.y >= 200f || sprite2.Size.y >= 200f)
			{
				// Sequence 2 has no branch, so the state stays idle until "touchevent" moves it to
				// 3.
				CommandManager.MoveFrame(600, 0);
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 3)
		{
			// 画面端に行ったら消す.
			if(KyUtil.FindSibling(gameObject, "overflow1") != null)
			{
				// Runs every frame and removes whichever overflow sprite still exists.
				Destroy(KyUtil.FindSibling(gameObject, "overflow1"));
			}
			if(KyUtil.FindSibling(gameObject, "overflow2") != null)
			{
				Destroy(KyUtil.FindSibling(gameObject, "overflow2"));
			}
		}		

		return 0;
	}

	private void MakeResultData()
	{
		// どれも正解とは言えない. あふれてもあふれてなくてもない.
		if (140f <= mResultCup && mResultCup < 170f)
		{
			// 料理の結果に応じて、ライフ分岐.
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 0f);
			}
			else
			{
				CommandManager.SetVariable("result", 3f);
			}
		}
		else
		{
			// 料理たちの中で2番目に高い閾値.
			if (mResultCup > 185f && mResult < 20f)
			{
				IsSecretOpen = true;
			}

			// 料理の結果に応じて、ライフ分岐.
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 3f);
			}
			else
			{
				CommandManager.SetVariable("result", 0f);
			}
		}

		if (IsSecretOpen == true)
		{
			DebugUtil.Log("#### SECRET OPEN!");
			CommandManager.SetVariable("secret", 43f);
		}
	}

	public void OnStartWave()
	{
		// Needs an "intheglass" sibling with a SpriteSimple and a KySakeSpray on this GameObject.
		mSake = KyUtil.FindSibling(gameObject, "intheglass");

		var sprite = mSake.GetComponent<SpriteSimple>();
		sprite.AnchorY = SpriteAnchor.Minimum;

		var spray = GetComponent<KySakeSpray>();
		spray.OnStartSparyAnimation();
		mState.ChangeState(StateStartWave);
	}
}
