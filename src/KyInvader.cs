/*
 * Runs a small shooting minigame as one state machine. In StatePlay, a short tap fires the
 * player's beam from omae, dragging slides omae sideways, one enemy beam falls after 2.5 seconds
 * and a car crosses the top after 7 seconds. The first hit decides the path: the enemy beam
 * touching omae leads to StateOmaeDestroy, the player's beam touching the car leads to
 * StateCarDestroy, and an unhit car ends play. Each ending writes "result", jumps to event frame
 * _5900_00 and sets the state to null; the car hit also writes "secret". HandleTouchAction turns
 * raw drag input into the tap event that StatePlay consumes.
 */
using UnityEngine;

/// <summary>
/// [secret] 侵略者の挙動を制御
/// </summary>
public class KyInvader : KyScriptObject
{
    /// <summary>
    /// TouchUp, TouchDownの長さを判定する秒数
    /// </summary>
    private const float TOUCH_POSITION_INTERVAL = 0.2f;

    /// <summary>
    /// TOUCH_POSITION_INTERVAL と比較したときに、 mEventElapsedTime が TOUCH_POSITION_INTERVAL 以下の場合は
    /// TOUCH を表す。
    /// </summary>
    private Event mEvent;

    /// <summary>
    /// タッチ開始からの経過時間
    /// </summary>
    private float mEventElapsedTime;
    /// <summary>
    /// Polled once per HandleTouchAction call; StatePlay also reads its state and DeltaPosition
    /// directly for dragging.
    /// </summary>
    private KyInputDrag mInput = new KyInputDrag();

    /// <summary>
    /// おまえへの参照
    /// </summary>
    private GameObject mOmae;

    /// <summary>
    /// すてーとまねーじゃ
    /// </summary>
    private KyStateManager mState = new KyStateManager();
    /// <summary>
    /// Tracks whether a press is in progress, so a TouchUp counts as a release only after a
    /// TouchDown was seen; it starts as UP (0).
    /// </summary>
    private KyInvader.TouchState mInputState;

    /// <summary>
    /// 敵のビーム
    /// </summary>
    private GameObject mEnemyBeam;

    /// <summary>
    /// 自分のビーム
    /// </summary>
    private GameObject mMyBeam;

    /// <summary>
    /// 電車
    /// </summary>
    private GameObject mCar;

    /// <summary>
    /// Timer for the explosion sequences, zeroed just before either destroy state is entered.
    /// </summary>
    float mElapsedTime = 0.0f;

    /// <summary>
    /// 敵のビーム発射までの経過時間
    /// </summary>
    private float mEnemyBeamTime = 0.0f;
    /// <summary>
    /// Counts from Start, not from the enemy beam, so the car appears 7 seconds into play however
    /// the beam phase went.
    /// </summary>
    private float mCarTime = 0.0f;

	# region プライベートな型 (入れ子クラスを含む)

	/// <summary>
	/// タッチの状態を表します
	/// </summary>
	enum TouchState
	{
		UP = 0,
		DOWN = 1
	}

	/// <summary>
	/// 何らかのイベントを表します
	/// </summary>
	enum Event
	{
		NONE = 0,
		TOUCH = 1,
	};

	#endregion

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();

		//おまえへの参照も取得しておく
		this.mOmae = KyUtil.FindSibling(this.gameObject, "omae");

		//mybeamへの参照を取得しておく
		this.mMyBeam = KyUtil.FindSibling(this.gameObject, "mybeam");

		//経過時間を0に
		this.mElapsedTime = 0.0f;
		this.mEnemyBeamTime = 0.0f;
		this.mCarTime = 0.0f;

		//プレイ状態へ
		this.mState.ChangeState(this.StatePlay);
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void UpdateCore()
	{
		this.mState.Execute();
	}

	/// <summary>
	/// タッチを処理します
	/// </summary>
	private void HandleTouchAction()
	{
		//プレビューモード時か、DeltaTimeが0だったら、何もしない
		if (CommandManager.PreviewMode == true ||
		   KyScriptTime.DeltaTime == 0.0f)
			return;

		//経過時間に前更新からの経過時間を加算します
		mEventElapsedTime += KyScriptTime.DeltaTime;

		//更新(InputDragは前フレームからの経過時間を使用するので時間の加算は上で行っている)
		mInput.Update();

		//タッチが開始したら、タッチの状態開始に持っていく
		if (mInput.InputState == KyInputDrag.State.TouchDown)
		{
			// A held touch keeps reporting TouchDown, but only the first one of a press resets the
			// timer, so the timer measures from the start of the press. A release after 0.15 s
			// becomes a tap; a release after 0.3 s fires nothing.
			if (mInputState == TouchState.UP)
			{
				//開始状態にして、
				mInputState = TouchState.DOWN;

				//経過時間を0に
				mEventElapsedTime = 0;
			}
		}
		//タッチしていて離したとき
		else if (mInput.InputState == KyInputDrag.State.TouchUp &&
				 (mInputState == TouchState.DOWN))  //タッチが押していなかったらは無視
		{
			// もし経過時間が許容範囲内の場合はタッチとみなす
			if (mEventElapsedTime <= TOUCH_POSITION_INTERVAL)
			{
				// タッチ状態を記録
				mEvent = Event.TOUCH;
			}

			// 元の状態に戻す
			mInputState = TouchState.UP;
		}
	}

	/// <summary>
	/// まず最初はプレイ状態
	/// </summary>
	/// <returns>常に0</returns>
	private int StatePlay()
	{
		//タッチアクションを処理する
		HandleTouchAction();

		//タッチイベントが発生していたら、
		if (this.mEvent == Event.TOUCH)
		{
			//ビームが発射されていなかったら、
			if (this.mMyBeam.GetComponent<KyTweener>() == null)
			{
				//自分のビームの位置を自機の位置に合わせて、
				this.mMyBeam.transform.localPosition = this.mOmae.transform.localPosition;

				// 上に進んで、0.8秒かけてy=280まで進みます
				KyTweener tweener = this.mMyBeam.AddComponent<KyTweener>();
				// The beam tweens from omae's position straight up to y = 280 in 0.8 seconds with
				// z 0. While this tweener exists no new shot is fired, so only one player beam
				// flies at a time.
				tweener.IgnoreZ = true;
				tweener.AutoDestroy = true;
				tweener.UseFlag = KyTweener.UseFlags.UsePosition;
				tweener.StartPosition = this.mMyBeam.transform.localPosition;
				tweener.EndPosition = new Vector3(this.mMyBeam.transform.localPosition.x,
													280f,
													0);
				tweener.Duration = 0.8f;
				tweener.UseScriptTime = true;

				KyAudioManager.Instance.PlayOneShot("se_invadershot");
			}
			// The tap is consumed even when a beam is already in flight, so taps during a shot are
			// dropped. Dragging below moves omae by the drag's x delta, clamped to [-205, 205].
			mEvent = Event.NONE;

		}

		//タッチしていたら、おまえの移動の処理を行います
		if (mInput.InputState == KyInputDrag.State.TouchDown)
		{
			//画面内に収まるようにクランプする
			this.mOmae.transform.localPosition = new Vector3(
					  Mathf.Clamp(this.mOmae.transform.localPosition.x + mInput.DeltaPosition.x,
					  -10 - 195,
					  10 + 195),
					  this.mOmae.transform.localPosition.y,
					  this.mOmae.transform.localPosition.z);

		}

		//おまえと敵のビームの当たり判定
		if (this.mEnemyBeam != null)
		{
			//敵ビームの座標からおまえの座標を引いて差分をだして、
			Vector3 loc = this.mEnemyBeam.transform.localPosition - this.mOmae.transform.localPosition;

			// A hit is a beam less than 15 above omae's y and within 34 sideways. No lower y bound
			// is checked, so a beam that has passed below omae within that width also counts.
			if (loc.y < 15 && Mathf.Abs(loc.x) < 34)
			{
				//敵のビームを破壊して、
				GameObject.Destroy(this.mEnemyBeam);

				//経過時間をクリアして、
				this.mElapsedTime = 0.0f;

				//おまえ大破
				this.mState.ChangeState(this.StateOmaeDestroy);

				// Returning here skips the timers and spawn steps for this update.
				return 0;
			}
		}

		//電車と自分のビームの当たり判定
		if (this.mCar != null)
		{
			//自分のビームから電車の座標を引いて差分をだして、
			Vector3 loc = this.mMyBeam.transform.localPosition - this.mCar.transform.localPosition;

			// The car is hit when the player's beam is between 15 below and 5 above it and within
			// 45 sideways. Removing the car's tweener freezes it where it was struck.
			if (loc.y < 5 && loc.y > -15 && Mathf.Abs(loc.x) < 45)
			{
				//玉が当たった!!!
				DebugUtil.Log("Beam Collision!!!");

				//自分のビームを終了
				KyUtil.SetVisibleWithChildren(this.mMyBeam, false);

				//電車を停止
				GameObject.Destroy(this.mCar.GetComponent<KyTweener>());

				//経過時間をクリアして、
				this.mElapsedTime = 0.0f;

				//電車大破
				this.mState.ChangeState(this.StateCarDestroy);

				return 0;
			}
		}

		//経過時間を加算し、2.5秒経過で敵ビーム発射、7秒経過で電車出現
		this.mEnemyBeamTime += this.DeltaTime;
		// Both timers run only while StatePlay runs, and a hit returns before they advance.
		this.mCarTime += this.DeltaTime;

		if (this.mState.Sequence == 0)
		{
			// Step 0 spawns the single enemy beam at (0, 300) and tweens it to (0, -300) in 0.8
			// seconds, which is 750 units per second.
			if (this.mEnemyBeamTime >= 2.5f)
			{
				// enemybeamオブジェクトを作り
				this.mEnemyBeam = CommandManager.CreateKyObject("enemyBeam", "invader/invader_03");

				//ビームの開始位置を設定
				this.mEnemyBeam.transform.localPosition = new Vector3(0, 300, 0);

				//表示します。
				KyUtil.SetVisibleWithChildren(this.mEnemyBeam, true);

				KyTweener tweener = this.mEnemyBeam.AddComponent<KyTweener>();
				tweener.IgnoreZ = true;
				tweener.AutoDestroy = true;
				tweener.UseFlag = KyTweener.UseFlags.UsePosition;
				tweener.StartPosition = this.mEnemyBeam.transform.localPosition;
				tweener.EndPosition = new Vector3(0, -300f, 0);
				tweener.Duration = 0.8f;
				tweener.UseScriptTime = true;

				KyAudioManager.Instance.PlayOneShot("se_invadershot");

				mState.Sequence++;
			}
		}
		else if (this.mState.Sequence == 1)
		{
			//　ティーウィーンの情報を取得して、時間が経つと破壊
			if (this.mEnemyBeam != null && this.mEnemyBeam.GetComponent<KyTweener>() == null)
			{
				//敵のビームを破壊
				GameObject.Destroy(this.mEnemyBeam);
				// After its tween ends the beam is destroyed; Unity's null comparison then treats
				// mEnemyBeam as null, which turns off the hit test above.
				mState.Sequence++;
			}
		}
		else if (this.mState.Sequence == 2)
		{
			// The car enters at (300, 210) and crosses to (-300, 210) over 7 seconds.
			if (this.mCarTime >= 7.0f)
			{
				//電車を生成
				this.mCar = CommandManager.CreateKyObject("car", "invader/invader_01");

				//開始位置に電車を置く
				this.mCar.transform.localPosition = new Vector3(300, 210, 0);

				//表示します。
				KyUtil.SetVisibleWithChildren(this.mCar, true);

				//電車をスライドさせます
				KyTweener tweener = this.mCar.AddComponent<KyTweener>();
				tweener.IgnoreZ = true;
				tweener.AutoDestroy = true;
				tweener.UseFlag = KyTweener.UseFlags.UsePosition;
				tweener.StartPosition = this.mCar.transform.localPosition;
				tweener.EndPosition = new Vector3(-300, 210f, 0);
				tweener.Duration = 7;
				tweener.UseScriptTime = true;

				KyAudioManager.Instance.PlayOneShot("se_invaderufo");
				mState.Sequence++;
			}
		}
		else if (this.mState.Sequence == 3)
		{
			// A car that finishes its tween without being hit ends the game with result 3.
			if (this.mCar != null && this.mCar.GetComponent<KyTweener>() == null)
			{
				//電車が通り過ぎたら結果を3にして、イベントフレームに飛ばす
				Destroy(this.mCar);
				CommandManager.SetVariable("result", 3);
				CommandManager.MoveFrame(EventNo._5900_00, 0);

				this.mState.ChangeState(null);
			}
		}

		return 0;
	}

	/// <summary>
	/// おまえが朽ちるような状態らしい
	/// </summary>
	/// <returns>常に0</returns>
	private int StateOmaeDestroy()
	{
		//経過時間更新
		this.mElapsedTime += this.DeltaTime;

		//目を離すな
		if (this.mState.Sequence == 0)
		{
			//おまえを隠す
			KyUtil.SetVisibleWithChildren(this.mOmae, false);

			//ばくはつのようなものを表示する
			GameObject crash = CommandManager.CreateKyObject("crash1", "invader/invader_05");

			//位置を調整
			crash.transform.localPosition = this.mOmae.transform.localPosition;

			//表示しよう
			KyUtil.SetVisibleWithChildren(crash, true);

			//sound effect
			KyAudioManager.Instance.PlayOneShot("se_invaderexplosion");

			// Step 0 runs once: omae is hidden and crash1 is placed at its last position. The
			// timer was zeroed before the state change and also counts this update.
			mState.Sequence++;

		}
		else if (this.mState.Sequence == 1)
		{
			// After 0.3 seconds crash1 is removed and the timer restarts, so crash2 gets its own
			// 0.3 seconds; the whole explosion lasts about 0.6 seconds.
			if (this.mElapsedTime >= 0.3f)
			{
				//経過時刻が0.3秒
				Destroy(KyUtil.FindSibling(this.gameObject, "crash1"));
				this.mElapsedTime = 0.0f;
				mState.Sequence++;
			}
		}
		else if (this.mState.Sequence == 2)
		{
			//もう一つフレームを用意して彩を加える
			GameObject crash2 = CommandManager.CreateKyObject("crash2", "invader/invader_06");

			//位置を調整
			crash2.transform.localPosition = this.mOmae.transform.localPosition;
			//表示しよう
			KyUtil.SetVisibleWithChildren(crash2, true);

			// Step 2 advances on the same update without waiting.
			mState.Sequence++;

		}
		else if (this.mState.Sequence == 3)
		{

			if (this.mElapsedTime >= 0.3f)
			{
				//経過時刻が0.3秒
				Destroy(KyUtil.FindSibling(this.gameObject, "crash2"));
				//しんだ
				Destroy(this.mOmae);
				// omae is destroyed only here, after both frames, since its position was still
				// needed to place crash2.
				mState.Sequence++;
			}
		}
		else if (this.mState.Sequence == 4)
		{
			//結果を0に切り替えて、イベントフレームに飛ばす
			CommandManager.SetVariable("result", 0);
			// A destroyed omae ends with result 0.
			CommandManager.MoveFrame(EventNo._5900_00, 0);

			this.mState.ChangeState(null);
		}

		return 0;
	}

	/// <summary>
	/// 電車が朽ちるような状態の時に呼び出し
	/// </summary>
	/// <returns>常に0</returns>
	private int StateCarDestroy()
	{
		//経過時間更新
		this.mElapsedTime += this.DeltaTime;

		//目を離すな
		if (this.mState.Sequence == 0)
		{
			//電車を隠す
			KyUtil.SetVisibleWithChildren(this.mCar, false);

			//ばくはつのようなものを表示する
			GameObject crash = CommandManager.CreateKyObject("crash3", "invader/invader_02");

			//位置を調整
			crash.transform.localPosition = this.mCar.transform.localPosition;

			//表示しよう
			KyUtil.SetVisibleWithChildren(crash, true);

			//sound effect
			KyAudioManager.Instance.PlayOneShot("se_invaderexplosion");

			mState.Sequence++;

		}
		else if (this.mState.Sequence == 1)
		{
			// Unlike the omae sequence, the timer is not reset after crash3. The 1.0 check below
			// therefore counts from the hit, and the 300 sprite shows for about 0.7 seconds.
			if (this.mElapsedTime >= 0.3f)
			{
				//経過時刻が0.3秒
				Destroy(KyUtil.FindSibling(this.gameObject, "crash3"));

				mState.Sequence++;
			}
		}

		else if (this.mState.Sequence == 2)
		{
			//300点を表示する
			GameObject ten = CommandManager.CreateKyObject("n300", "invader/invader_00");

			//位置を調整
			ten.transform.localPosition = this.mCar.transform.localPosition;
			//表示しよう
			KyUtil.SetVisibleWithChildren(ten, true);

			// The score sprite sits where the hidden car stopped.
			mState.Sequence++;

		}
		else if (this.mState.Sequence == 3)
		{
			if (this.mElapsedTime >= 1.0f)
			{ 
				//経過時刻が1.0f
				Destroy(KyUtil.FindSibling(this.gameObject, "n300"));
				// The car object is destroyed only after the score sprite is gone, since its
				// position was read for both sprites.
				Destroy(this.mCar);

				mState.Sequence++;
			}
		}
		else if (this.mState.Sequence == 4)
		{
			//SECRET26
			CommandManager.SetVariable("secret", 26);
			//結果を0にして、イベントフレームに飛ばす
			CommandManager.SetVariable("result", 0);
			// A car hit sets "secret" to 26 and, like the omae loss, result 0 before the jump.
			CommandManager.MoveFrame(EventNo._5900_00, 0);

			this.mState.ChangeState(null);
		}

		return 0;
	}
}
