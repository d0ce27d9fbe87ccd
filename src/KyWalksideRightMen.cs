/*
 * Plays the reaction when omae touches one of the four rightman siblings, started by
 * KyWalksideOmae calling OnRightManCrashed with an index. The state hides that man and shows
 * crashedman, plus a randomly chosen ah or oh marker above omae. After 0.2 seconds it restores the
 * man and tweens him 75 units up, together with any chain of men close above him. OnUpdateZOrder
 * is a separate call that layers the men in z around omae according to their y.
 */
using UnityEngine;

public class KyWalksideRightMen : KyScriptObject {
	/// <summary>
	/// Set on the first crash and never cleared here; KyWalksideOmae.DetermineResult reads it.
	/// </summary>
	public bool IsCrashed = false;

	float mElapsedTime = 0;
	/// <summary>
	/// Holds -1 until OnRightManCrashed stores an index; the state indexes mRightMan with it, so
	/// the state must not run before that call.
	/// </summary>
	int mCrashIndex = -1;

	GameObject mOmae;
	GameObject mCrashedMan;
	GameObject[] mRightMan = new GameObject[4];
	KyStateManager mState = new KyStateManager();

	GameObject mAh;
	GameObject mOh;

	// Use this for initialization
	protected override void Start() {
		base.Start();
		for (int i = 0; i < 4; i++) {
			mRightMan[i] = KyUtil.FindSibling(gameObject, "rightman" + i);
		}
		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mCrashedMan = KyUtil.FindSibling(gameObject, "crashedman");
		mAh = KyUtil.FindSibling(gameObject, "ah");
		mOh = KyUtil.FindSibling(gameObject, "oh");
		mElapsedTime = 0;
	}

	// Update is called once per frame
	protected override void UpdateCore() {
		mState.Execute();
	}

	int StateRightManCrashed() {
		mElapsedTime += DeltaTime;

		if (mState.Sequence == 0) {
			KyUtil.SetVisibleWithChildren(mRightMan[mCrashIndex], false);
			// crashedman appears 10 units to the right of the hidden man; Random.Range(0, 2)
			// returns 0 or 1, giving an even split between ah and oh, both with the same sound.
			mCrashedMan.transform.localPosition = mRightMan[mCrashIndex].transform.localPosition + new Vector3(10, 0, 0);
			KyUtil.SetVisibleWithChildren(mCrashedMan, true);
			if (Random.Range(0, 2) == 0) {
				mAh.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, mOmae.transform.localPosition.y + 30, -20);
				KyUtil.SetVisibleWithChildren(mAh, true);
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
			} else {
				mOh.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, mOmae.transform.localPosition.y + 30, -20);
				KyUtil.SetVisibleWithChildren(mOh, true);
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
			}
			mElapsedTime = 0;
			mState.Sequence ++;
		} else if (mState.Sequence == 1) {
			if (mElapsedTime >= 0.2f) {
				KyUtil.SetVisibleWithChildren(mCrashedMan, false);
				mRightMan[mCrashIndex].GetComponent<KySpriteAnimation>().AnimationIndex = 1;
				// Puts the man one unit past omae's z so he is layered against omae as he moves
				// up.
				mRightMan[mCrashIndex].transform.localPosition = new Vector3(mRightMan[mCrashIndex].transform.localPosition.x, mRightMan[mCrashIndex].transform.localPosition.y,
                                                                             mOmae.transform.localPosition.z + 1);

				KyTweener rightmanTweener = mRightMan[mCrashIndex].AddComponent<KyTweener>();
				
				rightmanTweener.IgnoreZ = false;
				rightmanTweener.AutoDestroy = true;
				rightmanTweener.UseFlag = KyTweener.UseFlags.UsePosition;
				rightmanTweener.StartPosition = mRightMan[mCrashIndex].transform.localPosition;
				rightmanTweener.EndPosition = mRightMan[mCrashIndex].transform.localPosition + new Vector3(0, 75, 0);
				rightmanTweener.Duration = 0.5f;
				rightmanTweener.UseScriptTime = true;

				KyUtil.SetVisibleWithChildren(mRightMan[mCrashIndex], true);
				KyUtil.SetVisibleWithChildren(mAh, false);
				KyUtil.SetVisibleWithChildren(mOh, false);

				// Walks from the crashed man toward index 0, pushing along each man whose y is
				// less than 80 above the one below him and giving him a z one past that neighbour.
				// Example: men 0, 1 and 2 at y 150, 75 and 0 with a crash at 2 all move, while a
				// gap of 80 or more stops the chain.
				for (int i = mCrashIndex; i > 0; i--) {
					if (mRightMan[i - 1].transform.localPosition.y - mRightMan[i].transform.localPosition.y < 80) {
						mRightMan[i - 1].GetComponent<KySpriteAnimation>().AnimationIndex = 1;
						mRightMan[i - 1].transform.localPosition = new Vector3(mRightMan[i - 1].transform.localPosition.x, mRightMan[i - 1].transform.localPosition.y,
	                                                                             mRightMan[i].transform.localPosition.z + 1);
	
						KyTweener rightmanTweener2 = mRightMan[i - 1].AddComponent<KyTweener>();
						
						rightmanTweener2.IgnoreZ = false;
						rightmanTweener2.AutoDestroy = true;
						rightmanTweener2.UseFlag = KyTweener.UseFlags.UsePosition;
						rightmanTweener2.StartPosition = mRightMan[i - 1].transform.localPosition;
						rightmanTweener2.EndPosition = mRightMan[i - 1].transform.localPosition + new Vector3(0, 75, 0);
						rightmanTweener2.Duration = 0.5f;
						rightmanTweener2.UseScriptTime = true;
					} else {
						break;
					}
				}
				// Sequence 2 stays active until another ChangeState. It resets to animation 0
				// every man from the crashed index down to 0 whose tween has finished, including
				// men that never moved.
				mState.Sequence ++;
			}
		} else if (mState.Sequence == 2) {
			for (int i = mCrashIndex; i >= 0; i--) {
				if (mRightMan[i].GetComponent<KyTweener>() == null) {
					mRightMan[i].GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				}
			}
		}
		return 0;
	}

	public void OnRightManCrashed(int index) {
		mCrashIndex= index;
		mElapsedTime = 0;
		IsCrashed = true;
		mState.ChangeState(StateRightManCrashed);
	}

	/// <summary>
	/// Men above omae get z = omae z + 10 - i, men level with it share its z, and men below get
	/// omae z - 10 - i. The -i spreads neighbours apart; for example, with omae at z 0, man 2 above
	/// it gets z 8.
	/// </summary>
	public void OnUpdateZOrder() {
		for (int i = 0; i < 4; i++) {
			if (mRightMan[i].transform.localPosition.y > mOmae.transform.localPosition.y) {
				mRightMan[i].transform.localPosition = new Vector3(mRightMan[i].transform.localPosition.x, mRightMan[i].transform.localPosition.y,
				                                                   mOmae.transform.localPosition.z + 10 - i);
			} else if (mRightMan[i].transform.localPosition.y == mOmae.transform.localPosition.y) {
				mRightMan[i].transform.localPosition = new Vector3(mRightMan[i].transform.localPosition.x, mRightMan[i].transform.localPosition.y,
				                                                   mOmae.transform.localPosition.z);
			} else {
				mRightMan[i].transform.localPosition = new Vector3(mRightMan[i].transform.localPosition.x, mRightMan[i].transform.localPosition.y,
				                                                   mOmae.transform.localPosition.z - 10 - i);
			}
		}
	}
}
