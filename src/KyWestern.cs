/*
 * Runs the enemy side of the duel and the scoring. A rolling bush comes first, and if the player
 * has not fired by the time it leaves, StateDuel shows three countdown numbers, walks the enemy
 * two steps between them, then fires. After the shot the scene either ends early or scores the
 * player. mTime runs through every state and is the clock both this class and KyWesternOmae use
 * for timestamps. KyWesternOmae can halt this state machine through OnChangeStateNull.
 */
using UnityEngine;

public class KyWestern : KyScriptObject {

	private float mElapsedTime;
	private float mTime;
	private float mRotateValue;
	/// <summary>
	/// Holds the times of the enemy's first and second step and of the third countdown. A zero
	/// entry means that moment has not come yet, and OnEvaluation relies on this.
	/// </summary>
	private float[] mTimeCount = new float[3];
	
	/// <summary>
	/// Bit set: 1 when the player's first step fell within a second of the enemy's, 2 for the
	/// second step, 3 for both.
	/// </summary>
	private int mCorrect;
	
	private GameObject mBush;
	private GameObject mNum;
	private GameObject mEnemy;
	private GameObject mEnemyHat;
	private GameObject mEnemyWalking;
	private GameObject mEnemyBang;
	private GameObject mOmaeHat;
	
	private bool isYomanaiMode = false;
	
	private KyAudioElement elem;

	private KyStateManager mState = new KyStateManager();

	protected override void Start() {
		base.Start();
		
		// Countdown and walking sounds play through this first audio element.
		elem = KyAudioManager.Instance.AudioElements[0];
		
		mBush = KyUtil.FindSibling(gameObject, "bush");
		mEnemy = KyUtil.FindSibling(gameObject, "enemy");
		mEnemyHat = KyUtil.FindSibling(gameObject, "enemyhat");
		mEnemyWalking = KyUtil.FindSibling(gameObject, "enemywalking");
		mOmaeHat = KyUtil.FindSibling(gameObject, "omaehat");
		
		// Chooses which result table OnEvaluation and the early-loss path in StateDuel use.
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			isYomanaiMode = true;
		}

		mElapsedTime = 0;
		mState.ChangeState (StateRollingBush);
	}

	protected override void UpdateCore() {
		mState.Execute();
	}
	
	int StateRollingBush() {
		mElapsedTime += DeltaTime;
		mTime += DeltaTime;
		
		if (mState.Sequence == 0) {
			if (mBush != null) {
				// Spins the bush at 180 degrees per second. The exit test below reads x, which
				// this class never changes.
				mRotateValue += 180 * DeltaTime;
				mBush.transform.localRotation = Quaternion.Euler(0, 0, mRotateValue % 360);
				
				if (mBush.transform.localPosition.x < -350) {
					Destroy(mBush);
					bool isShot = GetComponent<KyWesternOmae>().IsShot;
					bool isUpShot = GetComponent<KyWesternOmae>().IsUpShot;
					// If the player fired up or left during the bush pass, the duel never starts.
					// With the bush gone, this state then does nothing on later frames.
					if (!isShot && !isUpShot) {
						mElapsedTime = 0;
						mState.ChangeState (StateDuel);
					}
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Each Sequence step waits on mElapsedTime, acts once, zeroes the timer and advances. Counted
	/// from the start of the duel, the numbers appear at about 0.5, 2.1 and 3.7 s, the enemy steps
	/// at 1.5 and 3.1 s, and it fires at 4.2 s. Each wait can overshoot by part of a frame.
	/// </summary>
	int StateDuel() {
		mElapsedTime += DeltaTime;
		mTime += DeltaTime;
		
		if (mState.Sequence == 0) {
			if (mElapsedTime >= 0.5f) {
				elem.Play("se_countdown",false,1,1,1);
				mNum = CommandManager.CreateKyObject("num1", "western/western_02_01");
				mNum.transform.localPosition = new Vector3(0, 150, 2);
				KyUtil.SetVisibleWithChildren(mNum, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 1) {
			if (mElapsedTime >= 1.0f) {
				// This is the enemy's first step, which OnEvaluation matches against the player's
				// first recorded step.
				mTimeCount[0] = mTime;
				
				KyUtil.SetVisibleWithChildren(mEnemy, false);
				// Each step shows the walking sprite 20 units left, then 0.1 s later the standing
				// sprite 40 units left. The hat moves 20 units at each stage to follow.
				mEnemyWalking.transform.localPosition = new Vector3(mEnemy.transform.localPosition.x - 20, -55, 15);
				KyUtil.SetVisibleWithChildren(mEnemyWalking, true);
				
				elem.Play("se_walk",false,1,1,1);
				mEnemyHat.transform.localPosition += new Vector3(-20, 0, 0);
				
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2) {
			if (mElapsedTime >= 0.1f) {
				KyUtil.SetVisibleWithChildren(mEnemyWalking, false);

				mEnemy.transform.localPosition += new Vector3(-40, 0, 0);
				KyUtil.SetVisibleWithChildren(mEnemy, true);
				
				mEnemyHat.transform.localPosition += new Vector3(-20, 0, 0);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 3) {
			if (mElapsedTime >= 0.5f) {
				Destroy(mNum);

				elem.Play("se_countdown",false,1,1,1);
				mNum = CommandManager.CreateKyObject("num2", "western/western_02_02");
				mNum.transform.localPosition = new Vector3(0, 150, 2);
				KyUtil.SetVisibleWithChildren(mNum, true);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 4) {
			if (mElapsedTime >= 1.0f) {
				mTimeCount[1] = mTime;
				
				KyUtil.SetVisibleWithChildren(mEnemy, false);
				mEnemyWalking.transform.localPosition = new Vector3(mEnemy.transform.localPosition.x - 20, -55, 15);
				KyUtil.SetVisibleWithChildren(mEnemyWalking, true);
				
				elem.Play("se_walk",false,1,1,1);
				mEnemyHat.transform.localPosition += new Vector3(-20, 0, 0);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 5) {
			if (mElapsedTime >= 0.1f) {
				KyUtil.SetVisibleWithChildren(mEnemyWalking, false);
				
				mEnemy.transform.localPosition += new Vector3(-40, 0, 0);
				KyUtil.SetVisibleWithChildren(mEnemy, true);
				
				mEnemyHat.transform.localPosition += new Vector3(-20, 0, 0);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 6) {
			if (mElapsedTime >= 0.5f) {
				Destroy(mNum);

				elem.Play("se_countdown",false,1,1,1);
				mNum = CommandManager.CreateKyObject("num3", "western/western_02_03");
				mNum.transform.localPosition = new Vector3(0, 150, 2);
				KyUtil.SetVisibleWithChildren(mNum, true);

				// Marks the third countdown. OnEvaluation treats a shot while this is still 0 as
				// early.
				mTimeCount[2] = mTime;

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 7) {
			if (mElapsedTime >= 0.5f) {
				mEnemyBang = CommandManager.CreateKyObject("enemybang", "western/western_06_03");
				mEnemyBang.transform.localPosition = mEnemy.transform.localPosition;
				Destroy(mEnemy);
				Destroy(mEnemyWalking);
				Destroy(mNum);
				KyUtil.SetVisibleWithChildren(mEnemyBang, true);
				mEnemyHat.transform.localRotation = Quaternion.Euler(0, 180, 0);
				mEnemyHat.transform.localPosition += new Vector3(4, -14, 0);
				KyAudioManager.Instance.PlayOneShot("se_gun2");
				
				// A player hat beyond x 260 skips OnEvaluation, and the result is set here from
				// the mode alone.
				if (mOmaeHat.transform.localPosition.x > 260) {
					// 早撃ちで敵が負ける
					if (isYomanaiMode) {
						CommandManager.SetVariable("result", 3);
					} else {
						CommandManager.SetVariable("result", 0);
					}
					CommandManager.MoveFrame(6000, 0);
				} else {
					OnEvaluation();
					CommandManager.MoveFrame(5000, 0);
				}

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 8) {
			// Final step: the player's hat keeps drifting up and to the right every frame, with no
			// end condition.
			mOmaeHat.transform.Translate(new Vector3(100, 600, 0) * DeltaTime);
		}
		return 0;
	}

	/// <summary>
	/// KyWesternOmae calls this when the player fires. It stops this state machine only once the
	/// bush is gone, which halts the countdown and the enemy shot. During the bush pass, the IsShot
	/// and IsUpShot check in StateRollingBush keeps the duel from starting instead.
	/// </summary>
	public void OnChangeStateNull() {
		if (mBush == null) {
			mState.ChangeState (null);
		}
	}

	/// <summary>
	/// Reached either from the enemy shot or from KyWesternOmae after a left shot. Each later
	/// SetVariable overwrites an earlier one, so where conditions overlap the last matching block
	/// decides "result". When none match, whatever was set before stays.
	/// </summary>
	public void OnEvaluation() {
		float[] omaeTimeCount = GetComponent<KyWesternOmae>().OmaeTimeCount;
		bool isShot = GetComponent<KyWesternOmae>().IsShot;
		// Both entries must be nonzero, so a step not taken never counts. Example: the enemy steps
		// at 10.2 and the player at 9.5, giving a gap of 0.7 < 1.0, so bit 1 is set.
		if (mTimeCount[0] > 0 && omaeTimeCount[0] > 0) {
			if (Mathf.Abs(mTimeCount[0] - omaeTimeCount[0]) < 1.0f) {
				mCorrect = 1;
			}
		}
		if (mTimeCount[1] > 0 && omaeTimeCount[1] > 0) {
			if (Mathf.Abs(mTimeCount[1] - omaeTimeCount[1]) < 1.0f) {
				mCorrect += 2;
			}
		}
		
		// X ボタン来ないと思わせ作戦
		if (isYomanaiMode) {
			// 正解なしのケース
			if(mCorrect == 0 && !isShot) {
				// 敵の方が早く歩いた場合 -> 確率 低め
				if(omaeTimeCount[0] > 0) {
					// A nonzero first entry means the player took at least one step.
					CommandManager.SetVariable("result", 3);
				} else {
					// 敵も自分も遅く歩いた場合
					CommandManager.SetVariable("result", 0);
				}
			}
			
			// 早撃ちで敵が負ける -> 確率 超低め
			if(isShot && mTimeCount[2] == 0) {
				// A shot with mTimeCount[2] still 0 came before the third number appeared.
				CommandManager.SetVariable("result", 3);
			}
			// 空振りだった場合 -> 確率 早撃ちしたと勘違い ->超低め
			if(mCorrect == 0 && isShot && mTimeCount[2] > 0) {
				CommandManager.SetVariable("result", 2);
			}
			
			// どちらも正確に歩いた場合
			if (mCorrect == 1 || mCorrect == 2) {
				// プレイヤーの早撃ちで同時に当たった場合
				if (mTimeCount[2] > 0) {
					// Only one of the two steps matched, and the third number has been shown.
					if(!isShot) {
						// 判定負け -> 勝つ確率が超低め
						CommandManager.SetVariable("result", 2);
					} else {
						// 引き分け -> 負ける確率が超低め
						CommandManager.SetVariable("result", 1);
					}
				}
			}
			
			// 正確な位置関数が同時に当たった場合
			if(mCorrect == 3 && isShot && mTimeCount[2] > 0) {
				// When both steps match but no shot was made, no block in this mode sets "result".
				CommandManager.SetVariable("result", 0);
			}
		}
		// プレイヤーが有利な見せ方
		else {
			// 正確な位置関数が同時に当たった場合
			if(mCorrect == 3 && isShot && mTimeCount[2] > 0) {
				CommandManager.SetVariable("result", 3);
			}
			// ほぼ正確に歩いてどちらも当たった場合
			if (mCorrect == 1 || mCorrect == 2) {
				// プレイヤーのほうが早撃ちで、同時に当たった場合
				if (mTimeCount[2] > 0) {
					if(isShot) {
						CommandManager.SetVariable("result", 2);
					} else {
						CommandManager.SetVariable("result", 1);
					}
				}
			}
			// 正確にではないけれども敵が正確な位置にいるから当たった場合
			if(mCorrect == 0 && isShot && mTimeCount[2] > 0) {
				CommandManager.SetVariable("result", 1);
			}
			// 正確にではないけれどもどちらも当たらなかった場合
			if(mCorrect == 0 && !isShot) {
				CommandManager.SetVariable("result", 0);
			}
			// This check runs last in this mode, so an early shot sets 0 even when an earlier
			// block matched.
			if(isShot && mTimeCount[2] == 0) {
				CommandManager.SetVariable("result", 0);
			}
		}
	}
	
	/// <summary>
	/// Running total since Start. KyWesternOmae reads it to stamp the player's steps and shot on
	/// the same clock as mTimeCount.
	/// </summary>
	public float TimeCount {
		get {
			return mTime;
		}
	}
	
}
