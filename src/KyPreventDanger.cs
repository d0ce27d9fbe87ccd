/*
 * Makes two neighbouring characters react when this object is moved into them, and walks it back
 * to a fixed spot. While collision is enabled, StateCollisionCheck compares local x offsets to
 * other1 and other2 on every frame. When one comes too close, it switches to a left or right
 * reaction: the neighbour is pushed 20 units away and an "ah" or "oh" balloon shows for 0.7
 * seconds, then the check resumes. OnMoveBackToSit and OnMoveBackToStand instead slide the object
 * to x -4 and jump the script to a frame.
 */
using UnityEngine;

public class KyPreventDanger : KyScriptObject {
	/// <summary>
	/// Shared timer. The reaction states reset it on their first step; the move-back states only
	/// add to it.
	/// </summary>
	float mElapsedTime;

	GameObject	mOther1;
	GameObject	mOther2;
	GameObject mAh;
	GameObject mOh;
	KyStateManager	mState = new KyStateManager();
	/// <summary>
	/// Off until OnEnableCollision is called, so the initial check state does nothing.
	/// </summary>
	bool mCollision;

	KyAudioElement elem;
	protected override void Start()
	{
		base.Start();
		elem = KyAudioManager.Instance.AudioElements [0];
		mOther1 = KyUtil.FindSibling(gameObject, "other1");
		mOther2 = KyUtil.FindSibling(gameObject, "other2");

		mOh = CommandManager.CreateKyObject ("oh", "howtowait/howtowait_05_04");
		mAh = CommandManager.CreateKyObject ("ah", "howtowait/howtowait_05_05");

		mState.ChangeState(StateCollisionCheck);
	}	

	protected override void UpdateCore()
	{
		mState.Execute();
	}


	int StateCollisionCheck()
	{
		if(mCollision){
			Vector2 vec1 = mOther1.transform.localPosition - transform.localPosition;
			Vector2 vec2 = mOther2.transform.localPosition - transform.localPosition;
			// other1 reacts once its offset rises above -40, meaning it is less than 40 units to
			// the left. Both checks run in the same frame, so if both hold, ChangeState is called
			// for the right side last.
			if(vec1.x > -40){
				mState.ChangeState(StateColliedLeft);
			}

			if(vec2.x < 40){
				mState.ChangeState(StateColliedRight);
			}

		}
		return 0;
	}

	int StateColliedLeft()
	{
		mElapsedTime += DeltaTime;

		// First step only: other1 turns to face away, shifts 20 units left and gets a balloon
		// above it.
		if(mState.Sequence == 0){
			mOther1.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
			mOther1.transform.localRotation = Quaternion.Euler(0, 180, 0);
			mOther1.transform.localPosition = new Vector3(mOther1.transform.localPosition.x - 20,
			                                              mOther1.transform.localPosition.y,
			                                              mOther1.transform.localPosition.z);

			// This object's x picks the balloon. An exactly even x gives the "ah" with a sound;
			// any other value, fractions included, gives the silent "oh".
			if(transform.localPosition.x % 2 == 0){
				elem.Play("se_doortrapped", false, 5, 1, 1);
				mAh.transform.localPosition = new Vector3(mOther1.transform.localPosition.x + 40,
				                                           mOther1.transform.localPosition.y + 100, 5);
				KyUtil.SetVisibleWithChildren(mAh, true);
			}else{
				mOh.transform.localPosition = new Vector3(mOther1.transform.localPosition.x + 40,
				                                           mOther1.transform.localPosition.y + 100, 5);
				KyUtil.SetVisibleWithChildren(mOh, true);
			}
			mElapsedTime = 0;
			mState.Sequence++;
		}else if(mState.Sequence == 1 && mElapsedTime >= 0.7f){
			KyUtil.SetVisibleWithChildren(mAh, false);
			KyUtil.SetVisibleWithChildren(mOh, false);
			mOther1.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			mOther1.transform.localRotation = Quaternion.Euler(0, 0, 0);
			mState.ChangeState(StateCollisionCheck);
		}
		return 0;
	}

	int StateColliedRight()
	{
		mElapsedTime += DeltaTime;
		
		if(mState.Sequence == 0){
			// Mirror of the left case, without the rotation: other2 moves 20 units right and the
			// balloon sits 20 units to its left.
			mOther2.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
			mOther2.transform.localPosition = new Vector3(mOther2.transform.localPosition.x + 20,
				                                          mOther2.transform.localPosition.y,
				                                          mOther2.transform.localPosition.z);

			if(transform.localPosition.x % 2 == 0){
				elem.Play("se_doortrapped", false, 5, 1, 1);
				mAh.transform.localPosition = new Vector3(mOther2.transform.localPosition.x - 20,
				                                          mOther2.transform.localPosition.y + 100, 5);
				KyUtil.SetVisibleWithChildren(mAh, true);
			}else{
				mOh.transform.localPosition = new Vector3(mOther2.transform.localPosition.x - 20,
				                                          mOther2.transform.localPosition.y + 100, 5);
				KyUtil.SetVisibleWithChildren(mOh, true);
			}

			mElapsedTime = 0;
			mState.Sequence++;
		}else if(mState.Sequence == 1 && mElapsedTime >= 0.7f){
			KyUtil.SetVisibleWithChildren(mAh, false);
			KyUtil.SetVisibleWithChildren(mOh, false);
			mOther2.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			mState.ChangeState(StateCollisionCheck);
		}
		return 0;
	}

	int StateMoveBackAndSit()
	{
		mElapsedTime += DeltaTime;
		// Once 0.7 seconds have built up, any reaction still showing is cleared; this repeats on
		// every later frame.
		if(mElapsedTime >= 0.7f){
			KyUtil.SetVisibleWithChildren(mAh, false);
			KyUtil.SetVisibleWithChildren(mOh, false);
			mOther2.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			mOther1.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
		}

		if(mState.Sequence == 0){
			// The arrival band is x -5 to -3. On arrival the position snaps to (-4, -350, 14), the
			// sibling "omae1" shows and the script jumps to frame 1000. Sequence 1 then idles.
			if(transform.localPosition.x >= -5 && transform.localPosition.x <= -3){
				transform.localPosition = new Vector3(-4, -350, 14);
				KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject,"omae1"), true);
				CommandManager.MoveFrame(1000, 0);
				mState.Sequence++;
			}else if(transform.localPosition.x < -5){
				// Steps toward -4 at 150 units per second, clamped to the remaining gap so it
				// cannot overshoot. For example, from x -100 at DeltaTime 0.02 the step is min(3,
				// 96) = 3.
				transform.Translate(new Vector3(Mathf.Min(150 * DeltaTime, -4 - transform.localPosition.x), 0, 0));
			}else if(transform.localPosition.x > -3){
				transform.Translate(new Vector3(Mathf.Max(-150 * DeltaTime, -4 - transform.localPosition.x), 0, 0));
			}
		}else if(mState.Sequence == 1){
		}

		return 0;
	}
	
	int StateMoveBackAndStand()
	{

		mElapsedTime += DeltaTime;
		if(mElapsedTime >= 0.7f){
			KyUtil.SetVisibleWithChildren(mAh, false);
			KyUtil.SetVisibleWithChildren(mOh, false);
			mOther2.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			mOther1.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
		}

		if(mState.Sequence == 0){
				// Same approach as StateMoveBackAndSit; only the target frame, 3000, differs.
				if(transform.localPosition.x >= -5 && transform.localPosition.x <= -3){
					
					transform.localPosition = new Vector3(-4, -350, 14);
					KyUtil.SetVisibleWithChildren(KyUtil.FindSibling(gameObject,"omae1"), true);
					CommandManager.MoveFrame(3000, 0);
					mState.Sequence++;
				}else if(transform.localPosition.x < -5){
					transform.Translate(new Vector3(Mathf.Min(150 * DeltaTime, -4 - transform.localPosition.x), 0, 0));
				}else if(transform.localPosition.x > -3){
					transform.Translate(new Vector3(Mathf.Max(-150 * DeltaTime, -4 - transform.localPosition.x), 0, 0));
				}
		}else if(mState.Sequence == 1){
		}

		return 0;
	}
	public void OnMoveBackToSit()
    {
        mState.ChangeState(StateMoveBackAndSit);
	}

	public void OnMoveBackToStand()
    {
        mState.ChangeState(StateMoveBackAndStand);
	}

	public void OnEnableCollision()
	{
		mState.ChangeState(StateCollisionCheck);
		mCollision = true;
	}

	/// <summary>
	/// Leaves the current state running. A reaction already under way still finishes and returns to
	/// the check, which then does nothing.
	/// </summary>
	public void OnDisableCollision()
    {
        mCollision = false;
    }
}
