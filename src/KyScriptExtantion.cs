/*
 * Three Unity script components, each running a KyStateManager whose current state function is
 * executed once per frame from UpdateCore. KyLocationOmae moves its sprite by drag input inside
 * clamped bounds. When it comes near the sibling "waitingman" or any sibling "man0" to "man15", it
 * switches to a crash state that shows the "ah" or "oh" sibling for 0.6 seconds and then returns
 * to dragging. KyLocationWaitingMan plays scripted moves when its public OnChange methods are
 * called. KyMakeResult records choices through its public methods, and its result methods write
 * "result", and sometimes "secret", into CommandManager according to GameEngine.GameMode.
 */
using System;
using UnityEngine;

//======================
// KyLocation用スクリプト
//======================
public class KyLocationOmae : KyScriptObject
{
	//------
	// 定数
	//------

	//------
	// 変数
	//------
	private int mPassengerIndex = -1;

	/// <summary>
	/// Seconds spent in the current crash state, summed from DeltaTime; each state change resets it
	/// so the 0.6 second waits count from entry.
	/// </summary>
	private float mElapsedTime = 0.0f;

	/// <summary>
	/// Upper Y bound set through YLimit. At 45 or below it applies everywhere; above 45 it applies
	/// only while x is within 25 to 108, and outside that band the cap is 45.
	/// </summary>
	private float mYLimit;

	/// <summary>
	/// Chooses the idle frame shown on release: true gives index 0, false gives index 2. Horizontal
	/// and upward drags set it true, downward drags set it false.
	/// </summary>
	private bool mUpward = true;

	/// <summary>
	/// Set by both crash states so that GetNewDeltaValue freezes the next few drag movements after
	/// returning to the drag state.
	/// </summary>
	private bool mIsCrashed = false;

	/// <summary>
	/// Written only through OpenDoor; when true, a passenger crash places this object one z unit
	/// below that passenger instead of at z 0.
	/// </summary>
	private bool mIsDoorOpened = false;

	/// <summary>
	/// Counts frozen movement calls while mIsCrashed is set; reset to 0 when the freeze ends.
	/// </summary>
	private int mCount = 0;

	/// <summary>
	/// Popups looked up once in Start; one of them is shown at a random offset on each crash and
	/// both are hidden when leaving a crash or in OnStateFinish.
	/// </summary>
	private GameObject mAh;
	private GameObject mOh;

	/// <summary>
	/// May be null; the drag and finish states check for null before measuring distance to it.
	/// </summary>
	private GameObject mWaitingMan;

	private KyStateManager mState     = new KyStateManager();
	/// <summary>
	/// Polled only in StateOmaeDrag and only outside preview mode, so in preview InputState and
	/// DeltaPosition keep whatever values they last had.
	/// </summary>
	private KyInputDrag    mInput     = new KyInputDrag();

	//------
	// 関数
	//------
	protected override void Start() {
		// Runs the base setup before the sibling lookups and the first state change.
		base.Start();

		mAh = KyUtil.FindSibling(this.gameObject, "ah");
		mOh = KyUtil.FindSibling(this.gameObject, "oh");

		mWaitingMan = KyUtil.FindSibling(this.gameObject, "waitingman");

		mElapsedTime = 0.0f;
		// Every session starts in the drag state; the crash and finish states are reached only
		// from there or through OnStateFinish.
		mState.ChangeState(StateOmaeDrag);
	}

	// Update
	protected override void UpdateCore() {
		mState.Execute();
	}

	//-----------------
	// コマンド用関数
	//-----------------
	//===============
	// ドラッグ中
	//===============
	private int StateOmaeDrag() {
		// Later assigned from Vector3 differences; the implicit Vector2 conversion drops z, so the
		// 40 and 60 unit proximity tests measure x-y distance only.
		Vector2 delta = Vector2.zero;
		if (CommandManager.PreviewMode == false)
			mInput.Update();

		// Depth is reapplied every frame from the side of the screen: negative x gives z -20, and
		// zero or positive x gives z -80.
		if (this.transform.localPosition.x < 0)
		{
			this.transform.localPosition
				= new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -20);
		}
		else
		{
			this.transform.localPosition
				= new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -80);
		}

		// Movement, animation and sound run only while touched; otherwise the first audio element
		// is stopped every frame.
		if (mInput.InputState == KyInputDrag.State.TouchDown) {
			// 車両移動時には点滅する。
			if (mInput.DeltaPosition.magnitude > 1.0f)
			{
				// 点滅アニメーション
				KySpriteAnimation anim = GetComponent<KySpriteAnimation>();
				anim.Animations[anim.AnimationIndex].Loop = KySpriteAnimation.AnimLoop.Loop;

				// 沸騰中から点滅に変わる際の継ぎ目に移動音が出てしまう。
				// この避けのために、使用中のAudioSource から同じSEが取得できた場合は
				// 再生しない
				bool hit = false;
				// Scans every AudioSource on the audio manager; if any holds a clip named
				// "se_move1", the move sound is not started again.
				foreach (AudioSource audio in KyAudioManager.Instance.GetComponents<AudioSource>())
				{
					if (string.Equals(audio.clip.name, "se_move1"))
					{
						hit = true;
						break;
					}
				}

				if (hit == false)
					KyAudioManager.Instance.PlayOneShot("se_move1");
			}
			else
			{
				KySpriteAnimation anim = GetComponent<KySpriteAnimation>();
				anim.Animations[anim.AnimationIndex].Loop = KySpriteAnimation.AnimLoop.None;
			}

			// The larger drag component picks the axis. Equal components, including no movement,
			// match neither branch, so nothing moves. Example: delta (3, -5) takes the vertical
			// branch, shows index 3 and clears mUpward.
			if (Mathf.Abs(mInput.DeltaPosition.x) > Mathf.Abs(mInput.DeltaPosition.y)){
				if (mInput.DeltaPosition.x > 0.0f){
					GetComponent<KySpriteAnimation>().AnimationIndex = 5;
				}else{
					GetComponent<KySpriteAnimation>().AnimationIndex = 4;
				}

				mUpward = true;

				// 乗客にぶつかったかどうかの判定で変化する
				float deltaValue = GetNewDeltaValue(mInput.DeltaPosition.x * 0.6f);
 
				// The drag is scaled by 0.6 and x is clamped to ±300. Example: delta.x 10 at x 295
				// gives 301, which clamps to 300.
				this.transform.localPosition
					= new Vector3(Mathf.Clamp(this.transform.localPosition.x + deltaValue, -300, 300)
											, this.transform.localPosition.y
											, this.transform.localPosition.z);
			}else if (Mathf.Abs(mInput.DeltaPosition.x) < Mathf.Abs(mInput.DeltaPosition.y)){
				if (mInput.DeltaPosition.y > 0.0f) {
					GetComponent<KySpriteAnimation>().AnimationIndex = 1;
					mUpward = true;
				}else{
					GetComponent<KySpriteAnimation>().AnimationIndex = 3;
					mUpward = false;
				}

				// 乗客にぶつかったかどうかの判定で変化する
				float deltaValue = GetNewDeltaValue(mInput.DeltaPosition.y * 0.6f);

				// For limits of 45 or lower, y is kept within -145 to mYLimit; overshooting snaps
				// y to exactly the limit.
				if (mYLimit <= 45)
				{
					if( this.transform.localPosition.y + deltaValue > mYLimit) {
						this.transform.localPosition = new Vector3( this.transform.localPosition.x, mYLimit, this.transform.localPosition.z );
					}else {
						this.transform.localPosition
						= new Vector3( this.transform.localPosition.x
									, Mathf.Clamp( this.transform.localPosition.y + deltaValue, -145, mYLimit)
									, this.transform.localPosition.z );
					}

				}else{

					// 端部では他の車両のリンクが存在しないので、駅前来るとY制限を無視する。
					if (this.transform.localPosition.x >= 25.0f && this.transform.localPosition.x <= 108.0f)
					{
						// Inside the 25 to 108 band y may rise to mYLimit, which is above 45 on
						// this path.
						if( this.transform.localPosition.y + deltaValue > mYLimit) {
							this.transform.localPosition = new Vector3( this.transform.localPosition.x, mYLimit, this.transform.localPosition.z );
						}else {
							this.transform.localPosition
							= new Vector3( this.transform.localPosition.x
										, Mathf.Clamp( this.transform.localPosition.y + deltaValue, -145, mYLimit)
										, this.transform.localPosition.z );
						}

						// Rising above 85 hands off to OnStateFinish and skips the collision
						// checks for this frame; this can only happen when mYLimit is above 85.
						if (this.transform.localPosition.y > 85)
						{
							OnStateFinish();
							return 0;
						}
					}else{
						// Outside the band the cap falls back to 45 even when mYLimit is higher.
						if( this.transform.localPosition.y + deltaValue > 45.0f) {
							this.transform.localPosition = new Vector3( this.transform.localPosition.x, 45.0f, this.transform.localPosition.z );
						}else {
							this.transform.localPosition
							= new Vector3( this.transform.localPosition.x
										, Mathf.Clamp( this.transform.localPosition.y + deltaValue, -145, 45)
										, this.transform.localPosition.z );
						}
					}
				}
			}
		}else{
			KyAudioElement element = KyAudioManager.Instance.AudioElements[0];
			element.Stop(0.0f);
		}

		// Checked even when not touching, so standing still near the waiting man still triggers
		// the crash state.
		if(mWaitingMan != null) {
			delta = mWaitingMan.transform.localPosition - this.transform.localPosition;
			if(delta.magnitude < 40.0f) {
				mElapsedTime = 0.0f;
				mState.ChangeState(StateOmaeCrashWithWaitingMan);		
				return 0;
			}
		}

		// Siblings "man0" to "man15" are looked up by name each frame; the lowest index within 60
		// units wins and is stored for the crash state to find again.
		for(int i = 0; i < 16; i++) {
			GameObject passenger = KyUtil.FindSibling(this.gameObject, ("man" + i));
			if(passenger != null) {
				delta = passenger.transform.localPosition - this.transform.localPosition;
				if(delta.magnitude < 60.0f) {
					mPassengerIndex = i;
					mElapsedTime = 0.0f;
					mState.ChangeState(StateOmaeCrashWithPassengers);
					return 0;
				}
			}
		}

		// Release shows the idle frame matching the last vertical direction.
		if(mInput.InputState == KyInputDrag.State.TouchUp){
			if (mUpward) {
				GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			}else{
				GetComponent<KySpriteAnimation>().AnimationIndex = 2;
			}
		}

		return 0;
	}

	// 乗客にぶつかった状態
	private int StateOmaeCrashWithPassengers() {
		// Time accumulates from the first frame, but Sequence 0 resets it, so the 0.6 seconds are
		// counted from after the setup step.
		mElapsedTime += DeltaTime;

		// Sequence 0 runs once: it flags the crash on the "game" sibling's KyLocation, plays the
		// sound, shows frame 6 and moves the sprite.
		if(mState.Sequence == 0) {
			KyUtil.FindSibling(this.gameObject, "game").GetComponent<KyLocation>().IsOmaeCrashed = true;
			KyAudioManager.Instance.PlayOneShot("se_doortrapped");
			GetComponent<KySpriteAnimation>().AnimationIndex = 6;

			// ちょっと乗客側に入り込む
			GameObject passenger = KyUtil.FindSibling(this.gameObject, ("man" + mPassengerIndex));
			// x moves by half the gap, in the direction opposite to the passenger, clamped to
			// ±210, and y drops by 10 within -145 to 45. Example: x 0 with the passenger at 40
			// gives delta 40 and a new x of -20.
			Vector2 delta = passenger.transform.localPosition - this.transform.localPosition;
			float priority = (mIsDoorOpened == true) ? passenger.transform.localPosition.z - 1 : 0;
			this.transform.localPosition = new Vector3(Mathf.Clamp(this.transform.localPosition.x - delta.x * 0.5f, -210.0f, 210.0f),
														Mathf.Clamp(this.transform.localPosition.y - 10.0f, -145.0f, 45.0f),
														priority);
			// オーマエ or オーメ
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				// Range(0, 2) with int arguments returns 0 or 1, so each popup has an even chance;
				// the offset is up to ±30 in x and ±50 in y from the sprite.
				mAh.transform.localPosition = this.transform.localPosition + new Vector3(
														UnityEngine.Random.Range(-30.0f, 30.0f),
														UnityEngine.Random.Range(-50.0f, 50.0f),
														0.0f);
				KyUtil.SetVisibleWithChildren(mAh, true);
			}
			else
			{
				mOh.transform.localPosition = this.transform.localPosition + new Vector3(
														UnityEngine.Random.Range(-30.0f, 30.0f),
														UnityEngine.Random.Range(-50.0f, 50.0f),
														0.0f);
				KyUtil.SetVisibleWithChildren(mOh, true);
			}

			// Arms the movement freeze that GetNewDeltaValue applies after the return to dragging.
			mIsCrashed = true;

			mElapsedTime = 0.0f;
			mState.Sequence++;

		}else if(mState.Sequence == 1) {
			// While waiting, if the passenger is lower on screen, this object is moved one z unit
			// past the passenger every frame.
			GameObject passenger = KyUtil.FindSibling(this.gameObject, ("man" + mPassengerIndex));
			if (passenger.transform.localPosition.y < this.transform.localPosition.y)
			{
				// 手前側に移動させる　（前にいる乗客の後ろを通る時に下部分がマスクされてしまうため）
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, passenger.transform.localPosition.z + 1.0f);
			}

			// After 0.6 seconds, both popups are hidden, the down-facing idle frame 2 is shown and
			// dragging resumes.
			if (mElapsedTime >= 0.6f) {
				GetComponent<KySpriteAnimation>().AnimationIndex = 2;

				KyUtil.SetVisibleWithChildren(mAh, false);
				KyUtil.SetVisibleWithChildren(mOh, false);

				mElapsedTime = 0.0f;
				mState.ChangeState(StateOmaeDrag);		
			}
		}

		return 0;
	}

	// 待ち人にぶつかった状態
	private int StateOmaeCrashWithWaitingMan() {
		// Mirrors the passenger crash, but with a different move and no depth changes.
		mElapsedTime += DeltaTime;

		if(mState.Sequence == 0) {
			KyUtil.FindSibling(this.gameObject, "game").GetComponent<KyLocation>().IsOmaeCrashed = true;
			KyAudioManager.Instance.PlayOneShot("se_doortrapped");
			GetComponent<KySpriteAnimation>().AnimationIndex = 6;

			// ちょっとwaitingManに近づける
			Vector2 delta = mWaitingMan.transform.localPosition - this.transform.localPosition;
			// The full x gap and 20 units of y are subtracted, without clamping. Example: x 10
			// with the waiting man at 30 gives a new x of -10, and y drops by 20.
			this.transform.localPosition -= new Vector3(delta.x, 20.0f, 0.0f);

			// オーマエ or オーメ
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				mAh.transform.localPosition = this.transform.localPosition + new Vector3(
														UnityEngine.Random.Range(-30.0f, 30.0f),
														UnityEngine.Random.Range(-50.0f, 50.0f),
														0.0f);
				KyUtil.SetVisibleWithChildren(mAh, true);
			}
			else
			{
				mOh.transform.localPosition = this.transform.localPosition + new Vector3(
														UnityEngine.Random.Range(-30.0f, 30.0f),
														UnityEngine.Random.Range(-50.0f, 50.0f),
														0.0f);
				KyUtil.SetVisibleWithChildren(mOh, true);
			}

			mIsCrashed = true;

			mElapsedTime = 0.0f;
			mState.Sequence++;

		}else if(mState.Sequence == 1) {
			if (mElapsedTime >= 0.6f) {
				GetComponent<KySpriteAnimation>().AnimationIndex = 2;

				KyUtil.SetVisibleWithChildren(mAh, false);
				KyUtil.SetVisibleWithChildren(mOh, false);

				mElapsedTime = 0.0f;
				mState.ChangeState(StateOmaeDrag);		
			}
		}

		return 0;
	}

	/// <summary>
	/// Sequence 0 only keeps watching for the waiting man and never advances by itself; Sequence 1
	/// is set only by OnStateFinish.
	/// </summary>
	private int StateFinish() {
		if(mState.Sequence == 0) {
			if(mWaitingMan != null) {
				Vector2 delta = mWaitingMan.transform.localPosition - this.transform.localPosition;
				if(delta.magnitude < 40.0f) {
					mElapsedTime = 0.0f;
					mState.ChangeState(StateOmaeCrashWithWaitingMan);		
					return 0;
				}
			}
		} else if(mState.Sequence == 1) {
			// Slides at 200 units per second with Translate, in the transform's own axes, until x
			// lies in the 64 to 66 band.
			GetComponent<KySpriteAnimation>().AnimationIndex = 6;

			if (this.transform.localPosition.x < 64)
			{
				transform.Translate(new Vector3(200, 0, 0) * DeltaTime);
			}else if (this.transform.localPosition.x > 66) {
				transform.Translate(new Vector3(-200, 0, 0) * DeltaTime);
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Public entry that stops the first audio element, hides the popups and adjusts depth. It
	/// returns 1 only when it enters StateFinish at Sequence 1, and 0 otherwise.
	/// </summary>
	public int OnStateFinish() {
		KyAudioElement element = KyAudioManager.Instance.AudioElements[0];
		element.Stop(0.0f);

		KyUtil.SetVisibleWithChildren(mAh, false);
		KyUtil.SetVisibleWithChildren(mOh, false);
		
		if (this.transform != null)
		{
			// Above y 75 the depth becomes 55; the branches below may overwrite it.
			if (this.transform.localPosition.y > 75)
			{
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 55);
			}
		}

		// Does nothing further when already finishing, so repeated calls cannot restart the slide.
		if (mState.State != StateFinish)
		{
			// A y of 60 to 72 selects the sliding Sequence 1 at depth 51. Sequence is assigned
			// after ChangeState, so this value is the one the state runs with.
			if (this.transform.localPosition.y >= 60 && this.transform.localPosition.y <= 72)
			{
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 51);
				mState.ChangeState(StateFinish);
				mState.Sequence = 1;

				return 1;
			}
			else
			{
				// Example: called from the drag state at y 90, depth goes to 55 and then to 60,
				// the idle frame is set, and StateFinish starts at Sequence 0.
				if (this.transform.localPosition.y > 80)
				{
					this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, 60);
				}

				if (mUpward)
				{
					GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				}
				else
				{
					GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				}

				mState.ChangeState(StateFinish);
				mState.Sequence = 0;
			}
		}

		return 0;
	}

	/// <summary>
	/// Returns 0; with no state function selected, none of this class's states are chosen until
	/// ChangeState is called again.
	/// </summary>
	public int OnChangeNullState()
	{
		// 駅に着いても何もしないボタン
		mState.ChangeState(null);

		return 0;
	}

	/// <summary>
	/// After a crash, the next 7 calls return 0 (mCount 0 to 6), and the 8th clears the flag and
	/// passes the value through. Calls happen only on touched frames with a dominant axis, so the
	/// freeze is counted in moves, not in time.
	/// </summary>
	private float GetNewDeltaValue(float oldValue) {
		float deltaValue = oldValue;

		if(mIsCrashed == true) {
			if(mCount >= 7) {
				mIsCrashed= false;
				mCount =	0;
			}else {
				deltaValue = 0.0f;
				mCount++;
			}
		}
		return deltaValue;
	}

	//==========
	// 振る舞い
	//==========
	public float YLimit {
		// Write-only; the drag state reads the stored value every frame.
		set { mYLimit = value; }
	}

	public bool OpenDoor {
		set { mIsDoorOpened = value; }
	}
}

public class KyLocationWaitingMan : KyScriptObject
{
	//------
	// 定数
	//------

	//------
	// 変数
	//------
	private float mElapsedTime = 0.0f;

	private KyStateManager mState = new KyStateManager();

	//------
	// 関数
	//------
	protected override void Start() {
		base.Start();
		mElapsedTime = 0.0f;
	}

	// Update
	protected override void UpdateCore() {
		mState.Execute();
	}

	//-----------------
	// コマンド用関数
	//-----------------
	private int StatePrepareRiding() {
		mElapsedTime += DeltaTime;
		// After the 1 second delay, it moves up at 150 units per second with frame 2 each frame,
		// until y reaches 44; then it shows frame 0 and clears the state. Sequence is never
		// advanced here.
		if(mState.Sequence == 0 && mElapsedTime >= 1.0f) {
			transform.Translate(new Vector3(0, 150, 0) * DeltaTime);
			GetComponent<KySpriteAnimation>().AnimationIndex = 2;

			if(this.transform.localPosition.y >= 44.0f) {
				GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				mElapsedTime = 0.0f;
				mState.ChangeState(null);
			}
		}

		return 0;
	}

	private int StateRiding() {
		mElapsedTime += DeltaTime;
		// Three steps: move right at 100 units per second until x reaches 25, move up until y
		// reaches 90, then add 50 to z once and clear the state.
		if(mState.Sequence == 0) {
			GetComponent<KySpriteAnimation>().AnimationIndex = 1;

			if(transform.localPosition.x < 25.0f) {
				transform.Translate(new Vector3(100, 0, 0) * DeltaTime);
			} else {
				mElapsedTime = 0.0f;
				mState.Sequence += 1;
			}
		} else if(mState.Sequence == 1) {
			GetComponent<KySpriteAnimation>().AnimationIndex = 2;

			if(transform.localPosition.y < 90.0f) {
				transform.Translate(new Vector3(0, 100, 0) * DeltaTime);
			} else {
				mElapsedTime = 0.0f;
				mState.Sequence += 1;
			}
		} else if(mState.Sequence == 2) {
			GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			// 乗った後は手前にやってくる
			transform.localPosition += new Vector3(0, 0, 50.0f);

			mState.ChangeState(null);
		}

		return 0;
	}

	//==========
	// 振る舞い
	//==========
	public void OnChangeStatePrepareRiding() {
		// Public triggers that restart the given state function.
		mState.ChangeState(StatePrepareRiding);
	}

	public void OnChangeStateRiding() {
		mState.ChangeState(StateRiding);
	}
}

public class KyMakeResult : KyScriptObject
{
	//------
	// 定数
	//------

	//------
	// 変数
	//------
	private bool isYomanaiMode;

	//白雪姫
	private int SnowWhite_OmaeState;
	private bool SnowWhite_IsApproach = false;
	private int SnowWhite_ApproachWhichSide;
	/// <summary>
	/// -10 means no kiss has been recorded; SnowWhite_StateCheck sets 0, 1 or -1 for the side of
	/// the kiss.
	/// </summary>
	private int SnowWhite_AvoidSide = -10;
	private int SnowWhite_AvoidCount = 0;
	private bool SnowWhite_IsKissed = false;

	//ホールドアップ
	private bool HoldUp_IsDefault = false;
	private bool HoldUp_IsUp = false;
	private bool HoldUp_IsFront = false;
	private bool HoldUp_IsBehind = false;
	private bool HoldUp_IsEarly = false;
	private bool HoldUp_EarlyHandUp = true;
	/// <summary>
	/// -1 means no action; 0 default, 1 front, 2 up, 3 behind. Values 1 and 3 cannot be overwritten
	/// by default or up, only by each other.
	/// </summary>
	private int HoldUp_InternalState = -1;

	// 椅子を倒す
	private int Sleepy_chair_state = 0;
	private int Sleepy_chair_back_count = 0;
	private int Sleepy_max_chair = 0;

	//マルバツ
	private bool FirstSelectO;
	private bool FirstSelectX;
	private bool OtherSelectO;
	private bool OtherSelectX;
	/// <summary>
	/// 0 before any pick, -1 after an O, 1 after an X; repeating the same mark does nothing.
	/// </summary>
	private int CurrentSelect;

	/// <summary>
	/// Runs only SnowWhite_StateCheck, started by SnowWhite_StartState.
	/// </summary>
	private KyStateManager mState = new KyStateManager();

	//------
	// 関数
	//------
	protected override void Start() {
		base.Start();
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
			isYomanaiMode = true;
	}

	// Update
	protected override void UpdateCore() {
		mState.Execute();
	}

	//-----------------
	// コマンド用関数
	//-----------------
	// 椅子を倒す
	public void Level1() {
		Sleepy_chair_state = 1;
		if (Sleepy_max_chair < 1)
		{
			Sleepy_max_chair = 1;
		}
	}
	public void Level2() {
		Sleepy_chair_state = 2;
		if (Sleepy_max_chair < 2)
		{
			Sleepy_max_chair = 2;
		}
	}
	public void MaxLay() {
		Sleepy_chair_state = 3;
		if (Sleepy_max_chair < 3)
		{
			Sleepy_max_chair = 3;
		}
	}
	/// <summary>
	/// Each return to the default position counts toward the override of three returns in
	/// SleepyMakeResult.
	/// </summary>
	public void MoveDefault() {
		Sleepy_chair_state = 0;
		Sleepy_chair_back_count++;
	}

	/// <summary>
	/// Levels 0 to 2 each map to a result, and level 3 writes nothing here. A maximum level of 3 or
	/// three returns then overwrites it. Example: Level2 followed by MoveDefault three times gives
	/// a back count of 3, so Yomanai gets 3 and other modes get 0.
	/// </summary>
	public void SleepyMakeResult() {
		//レーベル１
		if(Sleepy_chair_state == 0) {
			if(isYomanaiMode == true) {
				CommandManager.SetVariable("result", 1.0f);
			} else {
				CommandManager.SetVariable("result", 2.0f);
			}
		} else if(Sleepy_chair_state == 1) {
			if(isYomanaiMode == true) {
				CommandManager.SetVariable("result", 0.0f);
			} else {
				CommandManager.SetVariable("result", 3.0f);
			}
		} else if(Sleepy_chair_state == 2) {
			if(isYomanaiMode == true) {
				CommandManager.SetVariable("result", 2.0f);
			} else {
				CommandManager.SetVariable("result", 1.0f);
			}
		}

		if(Sleepy_max_chair >= 3 || Sleepy_chair_back_count >= 3) {
			if(isYomanaiMode == true) {
				CommandManager.SetVariable("result", 3.0f);
			} else {
				CommandManager.SetVariable("result", 0.0f);
			}
		}
	}

	/// <summary>
	/// Example: O, then X, then O sets FirstSelectO, then OtherSelectX, then OtherSelectO, ending
	/// at -1.
	/// </summary>
	public void SelectO() {
		if(CurrentSelect == 0) {
			FirstSelectO = true;
			CurrentSelect = -1;
		} else if(CurrentSelect == 1) {
			OtherSelectO = true;
			CurrentSelect = -1;
		}
	}

	public void SelectX() {
		if(CurrentSelect == 0) {
			FirstSelectX = true;
			CurrentSelect = 1;
		} else if(CurrentSelect == -1) {
			OtherSelectX = true;
			CurrentSelect = 1;
		}
	}

	/// <summary>
	/// No pick gives 0; first O ending on X gives 3; first X ending on X gives 2; first O ending on
	/// O gives 1. A first X that ends on O matches no branch and writes nothing.
	/// </summary>
	public void Marubatu_MakeResult() {
		//レーベル１
		if(FirstSelectO == true && CurrentSelect == 1) {
			CommandManager.SetVariable("result", 3.0f);
		} else if (CurrentSelect == 0) {
			CommandManager.SetVariable("result", 0.0f);
		} else if (FirstSelectX == true && CurrentSelect == 1) {
			CommandManager.SetVariable("result", 2.0f);
		} else if (FirstSelectO == true && CurrentSelect == -1) {
			CommandManager.SetVariable("result", 1.0f);
		}
	}

	// 白雪姫
	public void SnowWhite_StartState() {
		// Starts polling each frame for a kiss while an approach is active.
		mState.ChangeState(SnowWhite_StateCheck);
	}

	public void SnowWhite_LookLeft()
	{
		SnowWhite_OmaeState = -1;
	}

	public void SnowWhite_LookCenter() {
		SnowWhite_OmaeState = 0;
	}

	public void SnowWhite_LookRight() {
		SnowWhite_OmaeState = 1;
	}

	public void SnowWhite_GetUp() {
		SnowWhite_OmaeState = 2;
	}

	public void SnowWhite_ApproachRight() {
		this.SnowWhite_IsApproach = true;
		this.SnowWhite_ApproachWhichSide = 1;
	}

	public void SnowWhite_ApproachLeft() {
		this.SnowWhite_IsApproach = true;
		this.SnowWhite_ApproachWhichSide = -1;
	}

	/// <summary>
	/// An approach that ends without GetUp counts as one avoidance.
	/// </summary>
	public void SnowWhite_ApproachFinish() {
		DebugUtil.Log("Call SnowWhite_ApproachFinish function");
		this.SnowWhite_IsApproach = false;

		if(SnowWhite_OmaeState != 2)
		{
			SnowWhite_AvoidCount++;
		}
	}

	/// <summary>
	/// Only Level1 and Yomanai write anything. Example for Level1: GetUp without a kiss gives
	/// result 0 and secret 42; exactly 4 avoidances without GetUp give result 0 and secret 41.
	/// </summary>
	public void SnowWhite_MakeResult() {
		// レーベル１
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			if(this.SnowWhite_OmaeState == 2 && SnowWhite_IsKissed == false) {
				CommandManager.SetVariable("result", 0.0f);
				CommandManager.SetVariable("secret", 42.0f);
			} else if(SnowWhite_AvoidCount == 4 && SnowWhite_OmaeState != 2) {
				CommandManager.SetVariable("result", 0.0f);
				CommandManager.SetVariable("secret", 41.0f);
			} else if(SnowWhite_AvoidCount >= 1 && SnowWhite_OmaeState == 2 && SnowWhite_IsKissed == true) {
				CommandManager.SetVariable("result", 1.0f);
			} else {
				//どちらか片方でもキスを迎えにいかせたらよしとする
				if((SnowWhite_AvoidSide == 1 || SnowWhite_AvoidSide == -1) && SnowWhite_IsKissed == true) {
					CommandManager.SetVariable("result", 1.0f);
					return;
				}
				if(SnowWhite_AvoidSide == 0 && SnowWhite_IsKissed == true) {
					CommandManager.SetVariable("result", 3.0f);
					return;
				}
			}
		// レーベル２
		} else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			DebugUtil.Log(" *** SnowWhite_OmaeState : " + this.SnowWhite_OmaeState);
			DebugUtil.Log(" *** SnowWhite_IsKissed : " + this.SnowWhite_IsKissed);
			DebugUtil.Log(" *** SnowWhite_AvoidCount : " + this.SnowWhite_AvoidCount);
			DebugUtil.Log(" *** SnowWhite_AvoidSide : " + this.SnowWhite_AvoidSide);

			// Yomanai checks the avoided-then-kissed case first, so GetUp after a kiss gives 1
			// before the secret cases are tested.
			if(SnowWhite_AvoidCount >= 1 && SnowWhite_OmaeState == 2 && SnowWhite_IsKissed == true) {
				CommandManager.SetVariable("result", 1.0f);
			} else {
				//どちらか片方でもキスを迎えにいかせたらよしとする
				if((SnowWhite_AvoidSide == 1 || SnowWhite_AvoidSide == -1) && SnowWhite_IsKissed == true) {
					CommandManager.SetVariable("result", 1.0f);
					return;
				}
				if (this.SnowWhite_OmaeState == 2 && SnowWhite_IsKissed == false) {
					CommandManager.SetVariable("result", 3.0f);
					CommandManager.SetVariable("secret", 42.0f);
				} else if(SnowWhite_AvoidCount == 4 && SnowWhite_OmaeState != 2) {
					CommandManager.SetVariable("result", 3.0f);
					CommandManager.SetVariable("secret", 41.0f);
				} else if(SnowWhite_AvoidSide == 0 && SnowWhite_IsKissed == true) {
					CommandManager.SetVariable("result", 0.0f);
				}
			}
		}
	}

	private int SnowWhite_StateCheck()
	{
		// A kiss happens when approaching from the right while looking center or right, or from
		// the left while looking center or left. It records the side, jumps the frame with
		// MoveFrame(5000, 1) and stops polling.
		if(SnowWhite_IsApproach) {
			// ReactColliderが画面右側にあるとき
			if(SnowWhite_ApproachWhichSide == 1) {
				if(SnowWhite_OmaeState == 0) {
					SnowWhite_IsKissed = true;
					SnowWhite_AvoidSide = 0;
					CommandManager.MoveFrame(5000, 1);
					mState.ChangeState(null);
				} else if(SnowWhite_OmaeState == 1) {
					SnowWhite_IsKissed = true;
					SnowWhite_AvoidSide = 1;
					CommandManager.MoveFrame(5000, 1);
					mState.ChangeState(null);
				}
			// ReactColliderが画面左側にあるとき
			} else if(SnowWhite_ApproachWhichSide == -1) {
				if(SnowWhite_OmaeState == 0) {
					SnowWhite_IsKissed = true;
					SnowWhite_AvoidSide = 0;
					CommandManager.MoveFrame(5000, 1);
					mState.ChangeState(null);
				} else if(SnowWhite_OmaeState == -1) {
					SnowWhite_IsKissed = true;
					SnowWhite_AvoidSide = -1;
					CommandManager.MoveFrame(5000, 1);
					mState.ChangeState(null);
				}
			}
		}

		return 0;
	}

	//ホールドアップ
	public void HoldUp_default() {
		HoldUp_IsDefault = true;

		// 早手をあげるの後にニュートラルをやると、内部ステートが上書きされてしまうというバグが発生する。
		// レーベル1で実際にそのような使い方をされるので下記の対策
		// パターンとしては2種類のケースが発生する。
		// 内部的には「HoldUp_IsEarly」がtrueになるケースで、これは早握り時の実装パターンとなる。
		// ゲーム上は「手を挙げる」のままなのだが、直前にTalkが入ったところ「何もしない」を選べるようになっているので
		// そちらを使うようにすると下記の問題が発生する。
		// この場合は「早手を挙げる」 =「何もしない」 になるので、
		// よって下記の対策を期すことで解消している。
		// もうひとつは「HoldUp_IsBehind」がtrueになるケースで、これは「素振り」「銃の点火前外れ」という行為で「注視してきる間に素振りを行った」
		// という状態になる。なので、ステートを戻すと問題が発生する。素振りの場合は必ず負けなので
		// なので下記の対策も合わせて行うことで解消している。
		if (HoldUp_InternalState != 1 && HoldUp_InternalState != 3) {
			HoldUp_InternalState = 0;
		}
	}
	public void HoldUp_Front() {
		HoldUp_IsFront = true;
		HoldUp_InternalState = 1;
	}
	public void HoldUp_Up() {
		// Up counts as early unless HoldUp_IsEarlyHandUp was called first, which closes the early
		// window.
		if (HoldUp_EarlyHandUp == true)
			HoldUp_IsEarly = true;
		HoldUp_IsUp = true;

		if (HoldUp_InternalState != 1 && HoldUp_InternalState != 3) {
			HoldUp_InternalState = 2;
		}
	}
	public void HoldUp_Behind() {
		HoldUp_IsBehind = true;
		HoldUp_InternalState = 3;
	}

	public void HoldUp_IsEarlyHandUp() {
		HoldUp_EarlyHandUp = false;
	}

	/// <summary>
	/// Branches are tested in order, so front or behind outranks every hand-up case. If only
	/// HoldUp_default was called, nothing is written.
	/// </summary>
	public void HoldUp_MakeResult() {
		DebugUtil.Log("HoldUp_MakeResult");
		// レーベル１
		// 何もアクションが無い
		if (HoldUp_InternalState == -1) {
			DebugUtil.Log("No Action");
			CommandManager.SetVariable("result", 1.0f);
		// 早握りしてからのタイミングで素振り、振り向きのアクションを行った
		} else if (HoldUp_IsFront == true || HoldUp_IsBehind == true) {
			// In this branch InternalState is always 1 or 3, whichever of front or behind came
			// last: 1 gives secret 13 and 3 gives secret 12.
			DebugUtil.Log("HoldUp_IsFront && HoldUp_IsBehind");
			if (HoldUp_InternalState == 1) {
				// シークレット獲得
				CommandManager.SetVariable("secret", 13.0f);

				if (GameEngine.GameMode == KyConst.GameMode.Level1) {
					CommandManager.SetVariable("result", 0.0f);
				} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
					CommandManager.SetVariable("result", 3.0f);
				}
			} else if (HoldUp_InternalState == 3) {
                // シークレット獲得
                CommandManager.SetVariable("secret", 12.0f);

				if (GameEngine.GameMode == KyConst.GameMode.Level1) {
					CommandManager.SetVariable("result", 0.0f);
				} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
					CommandManager.SetVariable("result", 3.0f);
				}
			}
		// 早握りしてからのタイミングで、そのほかのアクションを行わず握りと下げるのみ行った
		} else if (HoldUp_IsUp == true && HoldUp_IsDefault == false && HoldUp_IsFront == false && HoldUp_IsBehind == false && HoldUp_IsEarly == true) {
			DebugUtil.Log("HandUp before point a gun");
			if (GameEngine.GameMode == KyConst.GameMode.Level1) {
				CommandManager.SetVariable("result", 1.0f);
			} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 2.0f);
			}
		// 握り下げるのみ行い、そのほかのアクションを行わなかった
		} else if (HoldUp_IsUp == true && HoldUp_IsDefault == true && HoldUp_IsFront == false && HoldUp_IsBehind == false) {
			DebugUtil.Log("HandUp -> HandDown");
			if (GameEngine.GameMode == KyConst.GameMode.Level1) {
				CommandManager.SetVariable("result", 1.0f);
			} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 2.0f);
			}
		// 注視して直ぐに握りと下げるのみを行い、
		} else if (HoldUp_IsUp == true && HoldUp_IsDefault == false && HoldUp_IsFront == false && HoldUp_IsBehind == false && HoldUp_IsEarly == false) {
			DebugUtil.Log("HandUp after point a gun");
			if (GameEngine.GameMode == KyConst.GameMode.Level1) {
				CommandManager.SetVariable("result", 3.0f);
			} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 0.0f);
			}
		}
	}

	//仮の何もしない
	public void DoNotHandUp() {
		// Level1 writes 0 and Yomanai writes 3; any other mode writes nothing, as in the
		// fixed-result methods that follow.
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 0.0f);
		}else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 3.0f);
		}
	}

	public void DoNotDozo() {
		if (GameEngine.GameMode == KyConst.GameMode.Level1)
		{
			CommandManager.SetVariable("result", 1.0f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 2.0f);
		}
	}

	public void EverythingSuccess() {
		if (GameEngine.GameMode == KyConst.GameMode.Level1)
		{
			CommandManager.SetVariable("result", 3.0f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 0.0f);
		}
	}

    /// <summary>
    /// The secret 10 is written only in Yomanai mode, while HandUpFastDozo and HandDownFastDozo
    /// write it in every mode.
    /// </summary>
    public void TooFastOrega()	{
		if (GameEngine.GameMode == KyConst.GameMode.Level1)
		{
			CommandManager.SetVariable("result", 0.0f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 3.0f);
			CommandManager.SetVariable("secret", 10.0f);
		}
	}

	public void HandUpFastDozo()
	{
		CommandManager.SetVariable("secret", 10.0f);
		if (GameEngine.GameMode == KyConst.GameMode.Level1)
		{
			CommandManager.SetVariable("result", 2.0f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 1.0f);
		}
	}

	public void HandDownFastDozo()
	{
		CommandManager.SetVariable("secret", 10.0f);
		if (GameEngine.GameMode == KyConst.GameMode.Level1)
		{
			CommandManager.SetVariable("result", 0.0f);
		}
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 3.0f);
		}
	}

	public void SelectBook() {
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 3.0f);
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 0.0f);
		}
	}

	public void SelectClothes() {
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 1.0f);
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 2.0f);
		}
	}

	public void DoNotSelect() {
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 0.0f);
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 3.0f);
		}
	}

	//横断歩道クイズ
	public void Crossingquiz_SelectX() {
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 3.0f);
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 0.0f);
		}
	}

	/// <summary>
	/// Level1 gives 1 and Yomanai gives 3; here the two values do not add up to 3, unlike most mode
	/// pairs in this class.
	/// </summary>
	public void Crossingquiz_SelectO() {
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 1.0f);
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 3.0f);
		}
	}

	/// <summary>
	/// Level1 gives 0 and Yomanai gives 1.
	/// </summary>
	public void Crossingquiz_DoNotSelectXO() {
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 0.0f);
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 1.0f);
		}
	}

	// Kumoの紐
	public void KumoString_Cut() {
		// Cutting gives Level1 0 and Yomanai 3; KumoString_Stay gives the reverse.
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 0.0f);
		}else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 3.0f);
		}
	}

	public void KumoString_Stay() {
		if(GameEngine.GameMode == KyConst.GameMode.Level1) {
			CommandManager.SetVariable("result", 3.0f);
		}else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 0.0f);
		}
	}
}
