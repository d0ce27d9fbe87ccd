/*
 * Drives the player's gunman from input handlers. OnMoveRight and the three trigger handlers each
 * start a short state, and while any state is set, further input is ignored. Steps and the left
 * shot are stamped with KyWestern.TimeCount so KyWestern.OnEvaluation can compare them with the
 * enemy's timing. The up and down shots write "result" at once. The up and left shots are exposed
 * through IsUpShot and IsShot so KyWestern can skip or halt its duel.
 */
using UnityEngine;

public class KyWesternOmae : KyScriptObject {

	private float mElapsedTime;
	/// <summary>
	/// Slots 0 and 1 hold the player's first two step times, and slot 2 holds the left-shot time.
	/// Zero means the moment has not happened yet.
	/// </summary>
	private float[] mTimeCount = new float[3];
	/// <summary>
	/// Counts recorded steps and never exceeds 2, because OnMoveRight stops at mTimeCount.Length -
	/// 1.
	/// </summary>
	private int mRightCount;
	
	private bool mIsShot;
	private bool mIsUpShot;
	
	private GameObject mOmae;
	private GameObject mOmaeWalking;
	private GameObject mOmaeHat;
	private GameObject mOmaeSweat;
	private GameObject mOmaeBang;
	private GameObject mBird;
	private GameObject mBush;
	private GameObject mEnemyHat;

	private KyStateManager mState = new KyStateManager();

	protected override void Start() {
		base.Start();
		
		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mOmaeWalking = KyUtil.FindSibling(gameObject, "omaewalking");
		mOmaeWalking.transform.localPosition = new Vector3(45, -55, 10);
		mOmaeHat = KyUtil.FindSibling(gameObject, "omaehat");
		mOmaeSweat = KyUtil.FindSibling(gameObject, "omaesweat");
		mBush = KyUtil.FindSibling(gameObject, "bush");
		mEnemyHat = KyUtil.FindSibling(gameObject, "enemyhat");
	}

	protected override void UpdateCore() {
		mState.Execute();
	}
	
	/// <summary>
	/// One step uses two poses: first the walking sprite 20 units right of the standing one, then
	/// after 0.1 s the standing sprite 40 units further right. Hat and sweat follow by 20 units at
	/// each stage. Setting the state to null ends the step and reopens input. The step logic
	/// expects Sequence to be 0 on entry.
	/// </summary>
	int StateOmaeMoveRight() {
		mElapsedTime += DeltaTime;
		
		if (mState.Sequence == 0) {
			KyUtil.SetVisibleWithChildren(mOmae, false);
			mOmaeWalking.transform.localPosition = new Vector3(mOmae.transform.localPosition.x + 20, -55, 10);
			KyUtil.SetVisibleWithChildren(mOmaeWalking, true);
			
			mOmaeHat.transform.localPosition += new Vector3(20, 0, 0);
			mOmaeSweat.transform.localPosition += new Vector3(20, 0, 0);
			mElapsedTime = 0;
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			if (mElapsedTime >= 0.1f) {
				KyUtil.SetVisibleWithChildren(mOmaeWalking, false);
				
				mOmae.transform.localPosition += new Vector3(40, 0, 0);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				
				mOmaeHat.transform.localPosition += new Vector3(20, 0, 0);
				mOmaeSweat.transform.localPosition += new Vector3(20, 0, 0);
				mElapsedTime = 0;
				mState.ChangeState (null);
			}
		}
		return 0;
	}
	
	/// <summary>
	/// After the swap to the shooting sprite, a bird spawns 80 units left of it at y 300. It falls
	/// at 600 units per second until y reaches -190 or lower, then is replaced by a second sprite
	/// at the same spot. The state then rests at Sequence 3 and is never cleared, so all later
	/// input stays blocked.
	/// </summary>
	int StateOmaeTriggerUp() {
		mElapsedTime += DeltaTime;
		
		if (mState.Sequence == 0) {
			Destroy(mOmaeSweat);

			mOmaeBang = CommandManager.CreateKyObject("omaeup", "western/western_04_01");
			mOmaeBang.transform.localPosition = mOmae.transform.localPosition + new Vector3(0, 20, 0);
			
			Destroy(mOmae);
			Destroy(mOmaeWalking);

			KyUtil.SetVisibleWithChildren(mOmaeBang, true);
			mOmaeHat.transform.localRotation = Quaternion.Euler(0, 180, 0);
			mOmaeHat.transform.localPosition += new Vector3(-4, -14, 0);
			
			mBird = CommandManager.CreateKyObject("deadbird", "western/western_09_01");
			mBird.transform.localPosition = new Vector3(mOmaeBang.transform.localPosition.x - 80, 300, 6);
			KyUtil.SetVisibleWithChildren(mBird, true);
			
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			mBird.transform.Translate(new Vector3(0, -600, 0) * DeltaTime);
			
			if (mBird.transform.localPosition.y <= -190) {
				mState.Sequence++;
			}
		} else if (mState.Sequence == 2) {
			Vector3 pos = mBird.transform.localPosition;
			Destroy(mBird);
			
			mBird = CommandManager.CreateKyObject("deadbird2", "western/western_09_02");
			mBird.transform.localPosition = pos;
			KyUtil.SetVisibleWithChildren(mBird, true);
			
			mState.Sequence++;
		}
		return 0;
	}
	
	/// <summary>
	/// Replaces the bush twice, 0.1 s apart, then removes it. As with the up shot, the state stays
	/// at Sequence 3 and is never cleared.
	/// </summary>
	int StateOmaeTriggerDown() {
		mElapsedTime += DeltaTime;
		
		if (mState.Sequence == 0) {
			Destroy(mOmaeSweat);

			mOmaeBang = CommandManager.CreateKyObject("omaedown", "western/western_04_02");
			mOmaeBang.transform.localPosition = mOmae.transform.localPosition + new Vector3(0, 20, 0);
			
			Destroy(mOmae);
			Destroy(mOmaeWalking);
			
			KyUtil.SetVisibleWithChildren(mOmaeBang, true);
			mOmaeHat.transform.localRotation = Quaternion.Euler(0, 180, 0);
			mOmaeHat.transform.localPosition += new Vector3(24, -14, 0);
			
			GameObject bush2 = CommandManager.CreateKyObject("bush2", "western/western_01_02");
			bush2.transform.localPosition = mBush.transform.localPosition;
			Destroy(mBush);
			
			mBush = bush2;
			KyUtil.SetVisibleWithChildren(mBush, true);
			mElapsedTime = 0;
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			if (mElapsedTime >= 0.1f) {
				GameObject bush3 = CommandManager.CreateKyObject("bush3", "western/western_01_03");
				bush3.transform.localPosition = mBush.transform.localPosition;
				Destroy(mBush);

				mBush = bush3;
				KyUtil.SetVisibleWithChildren(mBush, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 2) {
			if (mElapsedTime >= 0.1f) {
				Destroy(mBush);
				
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Sequence 1 runs one frame after the shot. The enemy hat is handed to a KyTranslater, and
	/// scoring runs with mTimeCount[2] and IsShot already set. Then the state rests at Sequence 2
	/// and is never cleared.
	/// </summary>
	int StateOmaeTriggerLeft() {
		mElapsedTime += DeltaTime;
		
		if (mState.Sequence == 0) {
			Destroy(mOmaeSweat);

			mOmaeBang = CommandManager.CreateKyObject("omaeleft", "western/western_04_02");
			mOmaeBang.transform.localPosition = mOmae.transform.localPosition + new Vector3(0, 20, 0);
			
			Destroy(mOmae);
			Destroy(mOmaeWalking);
			
			KyUtil.SetVisibleWithChildren(mOmaeBang, true);
			mOmaeHat.transform.localRotation = Quaternion.Euler(0, 180, 0);
			mOmaeHat.transform.localPosition += new Vector3(24, -14, 0);
			
			mElapsedTime = 0;
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			KyTranslater translator = mEnemyHat.AddComponent<KyTranslater>();
			translator.AutoDestroy = true;
			translator.DeltaX = -150;
			translator.DeltaY = 500;
			translator.Duration = 3.0f;
			translator.UseScriptTime = true;
			translator.IgnoreZ = true;
			GetComponent<KyWestern>().OnEvaluation();
			mState.Sequence++;
		}
		return 0;
	}
	
	/// <summary>
	/// Example: steps at 9.5, 11.0 and 12.0 all move the player, but only 9.5 and 11.0 are stored,
	/// since recording stops once two entries are filled.
	/// </summary>
	public void OnMoveRight() {
		if (mState.State != null) {
			return;
		}

		// Every handler ignores input once the player stands at x 260 or beyond.
		if (mOmae.transform.localPosition.x < 260) {
			KyAudioManager.Instance.PlayOneShot("se_walk");
			if (mRightCount < mTimeCount.Length - 1) {
				mTimeCount[mRightCount] = GetComponent<KyWestern>().TimeCount;
				mRightCount++;
			}
			mState.ChangeState (StateOmaeMoveRight);
		}
	}
	
	public void OnTriggerUp() {
		if (mState.State != null) {
			return;
		}
		
		if (mOmae.transform.localPosition.x < 260) {
			KyAudioManager.Instance.PlayOneShot("se_gun2");
			// "secret" gets 55 here and 56 for the down shot, so the two are told apart.
			CommandManager.SetVariable("secret", 55);
			if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 3);
			} else {
				CommandManager.SetVariable("result", 0);
			}
			mIsUpShot = true;
			// Stops KyWestern's duel only if its bush is already gone.
			GetComponent<KyWestern>().OnChangeStateNull();
			mState.ChangeState (StateOmaeTriggerUp);
		}
	}
	
	public void OnTriggerDown() {
		// A down shot counts only while a bush exists and the player is at or to the right of it;
		// otherwise MoveFrame(2, 0) runs. A busy state, or x at or beyond 260, returns without
		// either.
		if (mState.State != null) {
			return;
		}
		if (mBush != null && mOmae.transform.localPosition.x >= mBush.transform.localPosition.x) {
			if (mOmae.transform.localPosition.x < 260) {
				KyAudioManager.Instance.PlayOneShot("se_gun2");
				CommandManager.SetVariable("secret", 56);
				if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
					CommandManager.SetVariable("result", 3);
				} else {
					CommandManager.SetVariable("result", 0);
				}
				GetComponent<KyWestern>().OnChangeStateNull();
				mState.ChangeState (StateOmaeTriggerDown);
			}
			return;
		}
		CommandManager.MoveFrame(2, 0);
	}
	
	public void OnTriggerLeft() {
		if (mState.State != null) {
			return;
		}
		
		if (mOmae.transform.localPosition.x < 260) {
			KyAudioManager.Instance.PlayOneShot("se_gun2");
			// Stamped on KyWestern's clock so OnEvaluation can see whether the shot came before
			// the third countdown.
			mTimeCount[2] = GetComponent<KyWestern>().TimeCount;
			mIsShot = true;
			GetComponent<KyWestern>().OnChangeStateNull();
			mState.ChangeState (StateOmaeTriggerLeft);
		}
	}
	
	/// <summary>
	/// Returns the array itself, so KyWestern reads its current values rather than a snapshot.
	/// </summary>
	public float[] OmaeTimeCount {
		get {
			return mTimeCount;
		}
	}
	
	public bool IsShot {
		get {
			return mIsShot;
		}
	}
	
	public bool IsUpShot {
		get {
			return mIsUpShot;
		}
	}

}
