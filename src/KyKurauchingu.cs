/*
 * Turns one drag gesture at a time into a tap or a four-way swipe event, and feeds that event into
 * a three-step motion sequence (init, set, start) that jumps the scenario to timeline frames.
 * Scenario time builds up only while input is being read, and the player's set and start actions
 * are stamped against that clock. AlarmSetTime and AlarmStartTime stamp the set and start cues on
 * the same clock. MakeResult then compares all the stamps, writes "result" and possibly "secret",
 * and freezes input, so it has to run after both cues have fired.
 */
using UnityEngine;

/// <summary>
/// クラウチングゲームスクリーンオブジェクト
/// </summary>
public class KyKurauchingu : KyScriptObject
{
	/// <summary>
	/// One shared threshold: a press held longer than 0.3 s becomes a swipe instead of a tap, and
	/// MakeResult uses the same 0.3 s as the window for a quick reaction to the start cue.
	/// </summary>
	private const float TOUCH_POSITION_INTERVAL = 0.3f;	// スワイプを判断するためのチェック間隔
	
	// モーションシーケンス
	private int MOTION_INIT = 0;
	private int MOTION_SET  = 1;
	private int MOTION_START = 2;

	private enum Event
	{
		NONE,
		LEFT,
		RIGHT,
		UP,
		DOWN,
		TOUCH,
	}

	private enum TouchState
	{
		UP,		// 指を離し      =上げ
		DOWN,	// 指を押し        下げ
	}

	private Vector3 UnitVectorX = new Vector3(1.0f, 0.0f, 0.0f);		// x軸の単位ベクトル
	private Vector3 UnitVectorY = new Vector3(0.0f, 1.0f, 0.0f);		// y軸の単位ベクトル

	private KyInputDrag mInput = new KyInputDrag();
	private KyStateManager mState = new KyStateManager();
	/// <summary>
	/// Starts as UP, the first enum member, so the first TouchDown frame is handled as a fresh
	/// press.
	/// </summary>
	private TouchState mInputState;
	private float mEventElapsedTime;		// スワイプを判断するための経過時間
	private float mTotalElapsedTime;		// 全経過時間

	private bool mSwipeAction;              // スワイプ中フラグ        スワイプを認識したらtrueになる
	private Event mEvent = Event.NONE;		// スワイプを判別後のステータス

	/// <summary>
	/// Each of these stamps stays 0 until its event happens, and MakeResult reads 0 as "did not
	/// happen". A nonzero stamp needs at least one frame of accumulated time.
	/// </summary>
	private float mSetTime;					// Setしたときの時間

	private float mStartTime;				// 号砲の音がなった時間
	private bool mTimeOut;					// 時間切れ               オマエが何かのアクションを起こし制限時間が来たか、を判断
	private float mOmaeSetTime;				// オマエがSET(SWIPE)した時間
	private float mOmaeStartTime;			// オマエがスタートした時間
	private bool mBackToReady;				// きよしの元へ戻ったか

	private bool isYomanaiMode;				// 読まないモード
	private Vector3 mDeltaPos;    // デルタポジション         指の移動量         指が移動した量

	protected override void Start()
	{
		base.Start();

		// 読まないモードかどうか
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai) isYomanaiMode = true;

		//最初にレディー状態から始める
		mState.ChangeState(StateMotion);
	}

	protected override void UpdateCore()
	{
		// Classification runs first, so any event it produces is acted on in the same frame.
		HandleTouchAction();

		if (mEvent != Event.NONE)
		{
			mState.Execute();
			// The event is cleared after one state step, so a single gesture can cause at most one
			// transition.
			mEvent = Event.NONE;
		}
	}

	/// <summary>
	/// Transitions: INIT with UP goes to SET and stamps the set time. INIT or SET with RIGHT or
	/// TOUCH goes to START and stamps the start time. SET with DOWN returns to INIT and sets
	/// mBackToReady. LEFT does nothing, and START ignores every event.
	/// </summary>
	private int StateMotion()
	{
		DebugUtil.Log("=== mEvent = " + mEvent);

		if (mState.Sequence == MOTION_INIT)
		{
			if (mEvent == Event.UP)
			{
				mState.Sequence = MOTION_SET;
				CommandManager.MoveFrame(3000);		// SET待機フレームへの移行
				mOmaeSetTime = mTotalElapsedTime;
			}
			else if (mEvent == Event.RIGHT || mEvent == Event.TOUCH)
			{
				mState.Sequence = MOTION_START;
				CommandManager.MoveFrame(4000);		// スプリンター待機フレームへの移行
				mOmaeStartTime = mTotalElapsedTime;
			}
		}
		else if (mState.Sequence == MOTION_SET)
		{
			if (mEvent == Event.DOWN)
			{
				mState.Sequence = MOTION_INIT;
				CommandManager.MoveFrame(2000);		// READY待機フレームへの移行
				mBackToReady = true;
			}
			else if (mEvent == Event.RIGHT || mEvent == Event.TOUCH)
			{
				mState.Sequence = MOTION_START;
				CommandManager.MoveFrame(4000, 1);		// スプリンター待機フレームへの移行   パスでは止められない
				mOmaeStartTime = mTotalElapsedTime;
			}
		}
		else if (mState.Sequence == MOTION_START)
		{
			
		}

		return 0;
	}

	/// <summary>
	/// タッチのアクション
	/// </summary>
	private void HandleTouchAction()
	{
		// In preview mode, on paused frames with zero delta, and after MakeResult, neither the
		// clock nor input advances, so the stamps cannot change once a result is made.
		if (CommandManager.PreviewMode || KyScriptTime.DeltaTime == 0f || mTimeOut)
		{
			return;
		}

		mTotalElapsedTime += KyScriptTime.DeltaTime;	// シナリオ上の全経過時間
		mEventElapsedTime += KyScriptTime.DeltaTime;    // スワイプを判断するための経過時間    今回と前回の間の時間

		// Drag状態の更新
		mInput.Update();

		// タッチ中or終了直前
		if (mInput.InputState == KyInputDrag.State.TouchDown)
		{
			// 移動方向         移動量
			Vector3 deltaPosition = mInput.DeltaPosition;

			// First frame of a press: restart the swipe timer and seed the largest movement with
			// this frame's delta.
			if (mInputState == TouchState.UP)							// タッチ直後
			{
				// タッチ開始者
				mInputState = TouchState.DOWN;
				mEventElapsedTime = 0.0f;

				mDeltaPos = deltaPosition;								                   // 最初の移動量を記録する
			}
			else if (mSwipeAction == false && mInputState == TouchState.DOWN)		// タッチ中かつスワイプ中でない   
			{
				// Keeps the largest single-frame delta, not a running sum. Squared length above
				// 225 means more than 15 units in one frame; for example, a delta of (12, 10)
				// gives 244 and triggers a swipe immediately. Otherwise the swipe fires once the
				// press exceeds 0.3 s.
				if (deltaPosition.sqrMagnitude > mDeltaPos.sqrMagnitude)		       // 比較して大きい方を
				{
					mDeltaPos = deltaPosition;		// 移動量を代入
				}

				// mDeltaPosに15p以上indicatorが動いていれば、又は経過秒が、TOUCH_POSITION_INTERVAL (=0.3f) を越えていれば
				// DoSwipeAction()を実行
				if (mDeltaPos.sqrMagnitude > 225.0f || mEventElapsedTime > TOUCH_POSITION_INTERVAL)
				{
					DoSwipeAction();
					mSwipeAction = true;			// Swipeを行ったのでtrueにする
				}
			}
		}
		else if (mInput.InputState == KyInputDrag.State.TouchUp && mInputState == TouchState.DOWN)
		{
			// A release counts as a tap only if no swipe fired and the press lasted at most 0.3 s.
			// In every other case the swipe flag is cleared for the next press.
			if (!mSwipeAction && mEventElapsedTime <= TOUCH_POSITION_INTERVAL)
			{
				DoTouchAction();
			}
			else
			{
                mSwipeAction = false;
			}

			mInputState = TouchState.UP;
		}
	}

	/// <summary>
	/// スワイプのアクション
	/// </summary>
	private void DoSwipeAction()
	{
		// Vector3.Dot=３次元座標の内積の値を返す．fxは、ｘ軸の値…(fx,0) = ()内積
		// mDeltaPos =(fx,fy) ,UnitVector.x = ?(fx,0),UnitVector.y = ?(0,fy)
		float fx = Vector3.Dot(mDeltaPos, UnitVectorX);		// x軸の内積の値
		float fy = Vector3.Dot(mDeltaPos, UnitVectorY);		// y軸の内積の値

		// The dominant axis wins, and a tie goes to the horizontal. For example, (20, -30) has
		// |fx| 20 < |fy| 30, so it gives DOWN. A zero delta sets no event, so a long press that
		// never moved produces nothing.
		if (Mathf.Abs(fx) >= Mathf.Abs(fy))	// x軸の方が大きい場合  //fxの絶対値の方が大きい場合
		{
			if (fx > 0.0f)
			{
				mEvent = Event.RIGHT;
			}
			else if (fx < 0.0f)
			{
				mEvent = Event.LEFT;
			}
		}
		else
		{
			if (fy > 0.0f)
			{
				mEvent = Event.UP;
			}
			else if (fy < 0.0f)
			{
				mEvent = Event.DOWN;
			}
		}
	}

	/// <summary>
	/// タッチ時のアクション
	/// </summary>
	private void DoTouchAction()
	{
		mEvent = Event.TOUCH;
	}

	public void AlarmSetTime()
	{
		// Called on the set cue; the stamp uses the same clock as the player's actions so the two
		// can be compared directly.
		mSetTime = mTotalElapsedTime;	     // Setした時の時間を代入する     蹴上げの予告    // SET 時間をmSetTimeに代入
		KyAudioManager.Instance.PlayOneShot("vo_set");      // SE発動
	}
	public void AlarmStartTime()
	{
		mStartTime = mTotalElapsedTime;			// Startした時間を代入する        スパートの予告     // START 時間を　mStartTimeに代入する
		KyAudioManager.Instance.PlayOneShot("se_pistol2");    //   SE発動
	}

	/// <summary>
	/// Read-less branch: returning to ready gives 3. A set at or after the set cue but before the
	/// gun gives 2 if the player never started; otherwise it can only add secret 37, for a start
	/// within 0.3 s of the gun. A set at or after the gun, or a start when no gun fired, gives 1.
	/// Starting without setting gives 3, and anything else gives 1.
	/// </summary>
	public void MakeResult()      // 読まない、読むの分岐処理    
	{
		// Stops HandleTouchAction so no later input or time can move the stamps compared below.
		mTimeOut = true;      // 止めない

		if (isYomanaiMode) // 読まないモード
		{
			if (mBackToReady)  //   mBackToReady = true
			{
				CommandManager.SetVariable("result", 3);   // RE_READ正解（予告に対するきよしの反応を読むことができなかった）
			}
			else if (mSetTime > 0.0f && mOmaeSetTime >= mSetTime)     
			{
				if (mStartTime > 0.0f)
				{
					if (mOmaeSetTime < mStartTime)
					{
						if (mOmaeStartTime == 0.0f)
						{
							CommandManager.SetVariable("result", 2);		// UP正解(Readyのまま)                          読んだ（予告に対するきよしの反応が正しかった）
						}
						else
						{
							float fElapsedTime = mOmaeStartTime - mStartTime; //それ(号砲)に反応した時間-それの時間=経過時間
							if (fElapsedTime >= 0.0f && fElapsedTime < TOUCH_POSITION_INTERVAL)		  // 0.3f
							{
								DebugUtil.Log(" ### Yomanai SECRET!");
								CommandManager.SetVariable("secret", 37);
							}
						}
					}
					else
					{
						CommandManager.SetVariable("result", 1);	// RIGHT不正解(Set→Start)
					}
				}
				else if (mOmaeStartTime > 0.0f)		//下に下りてから不正解
				{
					CommandManager.SetVariable("result", 1);	// RIGHT不正解(Set→Start)
				}
			}
			else if (mOmaeSetTime == 0.0f && mOmaeStartTime > 0.0f)
			{
				CommandManager.SetVariable("result", 3);	// RE_DOWN正解(Set→戻る)
			}
			else
			{
				CommandManager.SetVariable("result", 1);		// RIGHT不正解
			}
		}
		else
		{
			// Reading branch: only a set at or after the set cue, with no return to ready, scores.
			// Starting at or after the gun with the set before it gives 3, plus secret 37 if the
			// start came under 0.3 s after the gun. A start when no gun fired gives 2, and a set
			// before the gun with no start gives 1. Other combinations leave "result" as it was.
			if (!mBackToReady && mSetTime > 0.0f && mOmaeSetTime >= mSetTime)
			{
				if (mOmaeStartTime >= mStartTime && mOmaeSetTime < mStartTime)
				{
					CommandManager.SetVariable("result", 3);			// RE_DOWN正解(Set→号砲)
					float fElapsedTime = mOmaeStartTime - mStartTime;	// それ(号砲)に反応した時間-それの時間=経過時間
					if (fElapsedTime < TOUCH_POSITION_INTERVAL)
					{
						DebugUtil.Log(" ### SECRET!");
						CommandManager.SetVariable("secret", 37);
					}
				}
				else if (mOmaeStartTime > 0.0f)
				{
					if (mStartTime == 0.0f)
					{
						CommandManager.SetVariable("result", 2);		// UP正解(Readyのまま)
					}
				}
				else if (mOmaeStartTime == 0.0f && mOmaeSetTime < mStartTime)
				{
					CommandManager.SetVariable("result", 1);		// RIGHT不正解
				}
			}
		}
	}
}
