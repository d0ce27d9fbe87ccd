/*
 * Moves the man on the left of a queue through walking in, waiting behind, stepping forward and
 * bumping. It uses a KyStateManager whose state functions branch on mState.Sequence. He tweens to
 * (-55,125) over about 6.17 s, waits until the "omaestate" variable reports OneStepRight or Free,
 * then tweens to (-55,50) and idles. While idle, coming within 50 units horizontally and 15
 * vertically of the omae sibling pushes him 50 units aside and shows an "oh" or "ah" object for
 * half a second. During the walk-in and wait, the same proximity starts the door event while
 * "omaecollied" is 0. LeftManState exposes his phase to the omae script for its result.
 */
using UnityEngine;

public class KyHowToWaitLeftMan : KyScriptObject {

	/// <summary>
	/// Other scripts read this phase through LeftManState. WaitingBehind means he has not stepped
	/// forward yet.
	/// </summary>
	public enum ManState
	{
		Enter,
		WaitingBehind,
		LineUp,
	}

	/// <summary>
	/// These values match the numbers stored in the "omaestate" variable, so Waiting is 0 and Free
	/// is 3.
	/// </summary>
	public enum OmaeState
	{
		Waiting,
		OneStepLeft,
		OneStepRight,
		Free,
	}

	GameObject mSubMan;
	GameObject mOmae;
	GameObject mOh;
	GameObject mAh;

	/// <summary>
	/// The value is multiplied by 50 for the push and bubble offsets, so Left means -1 and Right
	/// means +1.
	/// </summary>
	enum CollisionDir
	{
		Left = -1,
		Right = 1,
	}

	float mElapsedTime;

	KyHowToWaitLeftMan.CollisionDir mCollisionDir;

	KyStateManager mState = new KyStateManager();
	ManState manState;

	// Use this for initialization
	protected override void Start () {
		base.Start ();

		mSubMan = this.gameObject.FindSibling("leftman");
		mSubMan.AddComponent<KyAnimWhenMove>();

		mState.ChangeState(StateManEnter);
	}
	
	// Update is called once per frame
	protected override void UpdateCore () {
		mState.Execute();
	}

	int StateManEnter()
	{
		manState = ManState.Enter;
		// The omae sibling is looked up here on first use, and the later states rely on mOmae
		// having been found in this state.
		if (mOmae == null)
		{
			mOmae = this.gameObject.FindSibling("omae");
		}
		
		Vector3 dist = this.transform.localPosition - mOmae.transform.localPosition;
		if (CommandManager.GetVariable("omaecollied") == 0.0f &&
		    dist.x > -50.0f && dist.x < 50.0f && dist.y > -15.0f && dist.y < 15.0f)
		{
			// ドアの動作を開始させる
			CommandManager.MoveFrame(EventNo._6000_00, 0);
		}



		// Sequence 0 starts the walk once. Sequence 1 polls each frame until no KyTweener is found
		// on this object, then sets the idle sprite and moves to the line-up state.
		if(mState.Sequence == 0)
		{
			KyTweener tw = mSubMan.AddComponent<KyTweener>();
			tw.IgnoreZ = true;
			tw.AutoDestroy = true;
			tw.StartPosition = this.transform.position;
			tw.UseFlag = KyTweener.UseFlags.UsePosition;
			tw.EndPosition = new Vector3(-55.0f, 125.0f, mSubMan.transform.localPosition.z);
			tw.Duration = 6.1666665f;
			tw.UseScriptTime = true;

			KySpriteAnimation sprite = GetComponent<KySpriteAnimation>();	// 歩くアニメーションに変更する
			if(sprite != null)
			{
				sprite.AnimationIndex = 2;
			}

			mState.Sequence++;
		}
		else if(mState.Sequence == 1)
		{
			if(GetComponent<KyTweener>() == null)
			{
				GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				mState.ChangeState(StateManLineUp);
			}
		}

		return 0;
	}

	int StateManLineUp()
	{
		Vector3 dist = this.transform.localPosition - mOmae.transform.localPosition;
		if (CommandManager.GetVariable("omaecollied") == 0.0f &&
		    dist.x > -50.0f && dist.x < 50.0f && dist.y > -15.0f && dist.y < 15.0f)
		{
			// ドアの動作を開始させる
			CommandManager.MoveFrame(EventNo._6000_00, 0);
		}



		float omaeState = CommandManager.GetVariable("omaestate");

		// Sequence 0 keeps reporting WaitingBehind until the omae steps right (2) or is free (3).
		// A step left (1) leaves him waiting.
		if(mState.Sequence == 0)
		{
			if(omaeState == (float)OmaeState.OneStepRight || omaeState == (float)OmaeState.Free)
			{
				KyTweener tw = mSubMan.AddComponent<KyTweener>();
				tw.IgnoreZ = true;
				tw.AutoDestroy = true;
				tw.StartPosition = this.transform.position;
				tw.UseFlag = KyTweener.UseFlags.UsePosition;
				tw.EndPosition = new Vector3(-55.0f, 50.0f, mSubMan.transform.localPosition.z);
				tw.Duration = 0.6666667f;
				tw.UseScriptTime = true;

				GetComponent<KySpriteAnimation>().AnimationIndex = 1;

				mState.Sequence++;
			}
			else
			{
				manState = ManState.WaitingBehind;
			}
		}
		else if(mState.Sequence == 1)
		{
			// The oh/ah objects are created only here, before StateManWait, so StateManCollied
			// always has them to show.
			if(GetComponent<KyTweener>() == null)
			{
				GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				mOh = CommandManager.CreateKyObject("ohr", "howtowait/howtowait_05_04");
				mAh = CommandManager.CreateKyObject("ahr", "howtowait/howtowait_05_05");

				mState.ChangeState(StateManWait);
			}
		}

		return 0;
	}

	int StateManWait()
	{
		manState = ManState.LineUp;
		if(mState.Sequence == 0)
		{
			if(GetComponent<KyAnimWhenMove>() != null)	Destroy(GetComponent<KyAnimWhenMove>());
			mState.Sequence++;
		}
		else if(mState.Sequence == 1)
		{
			// Uses the same box as the door check: |dx| < 50 and |dy| < 15.
			Vector3 dist = this.transform.localPosition - mOmae.transform.localPosition;

			// オマエの上下方向移動の判定が、オマエの移動速度と比較して遅いが、
			// 相手の挙動を強く見てるだけなので、軽いうちは問題ないはず。
			if (dist.x > -50.0f && dist.x < 50.0f && dist.y > -15.0f && dist.y < 15.0f)
			{
				// 当たり判定
				if (dist.x > 0.0f) mCollisionDir = CollisionDir.Left;
				else 		  mCollisionDir = CollisionDir.Right;

				// A man to the right of the omae (dist.x > 0) gets Left, so x - (-1*50) pushes him
				// 50 units right; otherwise he moves 50 units left. The y shift is three times the
				// gap, clamped to -50..240. For example, dist.y 10 raises him by 30.
				this.transform.localPosition = new Vector3(
					this.transform.localPosition.x - ((int)mCollisionDir * 50),
					Mathf.Clamp(this.transform.localPosition.y + dist.y * 3, -50, 240),	// もしオマエの感覚がせまかったら、当たり判定を強めに拾う（二つ目の引数）
					this.transform.localPosition.z);

				mState.ChangeState(StateManCollied);
			}
		}
		return 0;
	}

	int StateManCollied()
	{
		if (mState.Sequence == 0)
		{
			// In Normal mode a bump scores 0; other modes store 3.
			if (GameEngine.GameMode == KyConst.GameMode.Normal)	CommandManager.SetVariable("result", 0);
			else											CommandManager.SetVariable("result", 3);				// SCRタイム用

			KyAudioManager.Instance.PlayOneShot("se_doortrapped");

			this.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
			this.GetComponent<KySpriteAnimation>().Update();	// 描画を即座に変更するため

			// Mirrors the sprite for a bump from the right. Sequence 1 flips it back, so each flip
			// is paired.
			if(mCollisionDir == CollisionDir.Right)
			{
				Vector3 scale = this.transform.localScale;
				scale.x *= -1.0f;
				this.transform.localScale = scale;
			}
			if(Random.Range(0, 2) == 0)
			{
				// The bubble sits 50 units toward the collision side and 100 units up, and its z
				// is then forced to 0.
				mOh.transform.localPosition = this.transform.localPosition + new Vector3(((int)mCollisionDir) * 50, 100);
				Vector3 localPos = mOh.transform.localPosition;
				localPos.z = 0;
				mOh.transform.localPosition = localPos;
				mOh.SetVisibleWithChildren(true);
			}
			else
			{
				mAh.transform.localPosition = this.transform.localPosition + new Vector3(((int)mCollisionDir) * 50, 100);
				Vector3 localPos = mAh.transform.localPosition;
				localPos.z = 0;
				mAh.transform.localPosition = localPos;
				mAh.SetVisibleWithChildren(true);
			}
			mElapsedTime = 0.0f;
			mState.Sequence++;
		}
		else if(mState.Sequence == 1)
		{
			// After 0.5 s of script time the bubbles hide, the mirror is undone and he returns to
			// idle contact checks, so he can be bumped again.
			mElapsedTime += DeltaTime;
			if(mElapsedTime >= 0.5)
			{
				mOh.SetVisibleWithChildren(false);
				mAh.SetVisibleWithChildren(false);

				if(mCollisionDir == CollisionDir.Right)
				{
					Vector3 scale = this.transform.localScale;
					scale.x *= -1.0f;
					this.transform.localScale = scale;
				}

				this.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				mState.ChangeState(StateManWait);
			}
		}
		return 0;
	}

	public void OnFinish()
	{
		// Hands the state manager a null state, ending the sequence driven above.
		mState.ChangeState(null);
	}

	public ManState LeftManState
	{
		get
		{
			return manState;
		}
	}

}
