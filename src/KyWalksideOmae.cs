/*
 * Moves the omae object one step per command using KyStateManager states chosen by OnMoveDown,
 * OnMoveLeft, OnMoveRight and OnMoveUp. It reports contact with the leftman or rightman siblings
 * to the KyWalksideLeftMen and KyWalksideRightMen components on the game sibling. Each On method
 * plays a walk sound, resets mElapsedTime and installs one state method. UpdateCore then runs that
 * method every frame, and it advances through mState.Sequence until it calls ChangeState(null). A
 * step ends when the auto-destroying KyTweener added to omae is gone. DetermineResult turns the
 * final position, the crash flags and mSecretOpened into the script variables result and secret.
 */
using UnityEngine;

public class KyWalksideOmae : KyScriptObject {

	/// <summary>
	/// Length in seconds of every omae and leftman step tween started here; the crash reaction in
	/// KyWalksideRightMen uses its own 0.5 seconds.
	/// </summary>
	private const float MOVE_DURATION = 0.3f;

	/// <summary>
	/// Set only by OnMoveUp and never cleared in this class; once set, DetermineResult overrides
	/// result and writes secret.
	/// </summary>
	bool mSecretOpened = false;

	/// <summary>
	/// Seconds since the last reset, advanced by DeltaTime at the top of each state method; the On
	/// methods and the sequence steps reset it, so the 5.0 and 0.6 second checks measure from those
	/// points.
	/// </summary>
	float mElapsedTime = 0;

	GameObject mOmae;
	GameObject mGame;
	/// <summary>
	/// Fixed sizes of 4 and 3 are filled in Start from siblings rightman0 to rightman3 and leftman0
	/// to leftman2, and the loops below hard-code the same bounds.
	/// </summary>
	GameObject[] mRightMan = new GameObject[4];
	GameObject[] mLeftMan = new GameObject[3];
	KyStateManager mState = new KyStateManager();

	// Use this for initialization
	protected override void Start() {
		base.Start();

		for (int i = 0; i < 4; i++) {
			mRightMan[i] = KyUtil.FindSibling(gameObject, "rightman" + i);
		}

		mOmae = KyUtil.FindSibling(gameObject, "omae");

		for (int i = 0; i < 3; i++) {
			mLeftMan[i] = KyUtil.FindSibling(gameObject, "leftman" + i);
		}

		mGame = KyUtil.FindSibling(gameObject, "game");

		mElapsedTime = 0;

		// In Yomanai mode result starts at 2 before any move; DetermineResult can later overwrite
		// it.
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			CommandManager.SetVariable("result", 2);
		}
	}

	// Update is called once per frame
	protected override void UpdateCore() {
		mState.Execute();
	}

	/// <summary>
	/// Sequence 0 picks a branch. On the left half (x &lt; 0), omae and each leftman above it tween
	/// down 75 units, then sequence 1 waits for the end. On the right half only omae moves, then
	/// sequence 10 checks rightman contact. Once y is at or below -180, both branches switch to
	/// sequence 2, a continuous slide. Example: from y = -150 a step ends at -225, so the next down
	/// command goes straight to sequence 2.
	/// </summary>
	int StateMoveDown() {
		mElapsedTime += DeltaTime;

		// Checked on every frame in every sequence, so a start value of 2 calls MoveFrame(6000,
		// 10) repeatedly while the state runs.
		if ((int)CommandManager.GetVariable("start") == 2) {
			CommandManager.MoveFrame(6000, 10);
		}

		if (mState.Sequence == 0) {
			if (mOmae.transform.localPosition.x < 0) {
				if (mOmae.transform.localPosition.y > -180.0f) {
					KyTweener omaeTweener = mOmae.AddComponent<KyTweener>();

					omaeTweener.IgnoreZ = false;
					omaeTweener.AutoDestroy = true;
					omaeTweener.UseFlag = KyTweener.UseFlags.UsePosition;
					omaeTweener.StartPosition = mOmae.transform.localPosition;
					omaeTweener.EndPosition = mOmae.transform.localPosition - new Vector3(0, 75, 0);
					omaeTweener.Duration = MOVE_DURATION;
					omaeTweener.UseScriptTime = true;
					
					mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				   
   					if (mOmae.transform.localPosition.x < 0) {
						for (int i = 0; i < 3; i++) {
							// Only leftmen higher than omae are moved with it and switched to
							// animation 1; any already below stay where they are.
							if (mLeftMan[i].transform.localPosition.y > mOmae.transform.localPosition.y) {
								KyTweener leftmanTweener = mLeftMan[i].AddComponent<KyTweener>();
								
								leftmanTweener.IgnoreZ = false;
								leftmanTweener.AutoDestroy = true;
								leftmanTweener.UseFlag = KyTweener.UseFlags.UsePosition;
								leftmanTweener.StartPosition = mLeftMan[i].transform.localPosition;
								leftmanTweener.EndPosition = mLeftMan[i].transform.localPosition - new Vector3(0, 75, 0);
								leftmanTweener.Duration = MOVE_DURATION;
								leftmanTweener.UseScriptTime = true;
								
								mLeftMan[i].GetComponent<KySpriteAnimation>().AnimationIndex = 1;
							}
						}
					}
				} else {
					// At or below -180 no tween is added, and sequence 2 starts its 5 second timer
					// from zero.
					mElapsedTime = 0.0f;
					mState.Sequence = 2;
					return 0;   
				}
		   
				mElapsedTime = 0.0f;
				mState.Sequence++;
			} else {
				if (mOmae.transform.localPosition.y > -180.0f)
				{
					KyTweener omaeTweener = mOmae.AddComponent<KyTweener>();

					omaeTweener.IgnoreZ = false;
					omaeTweener.AutoDestroy = true;
					omaeTweener.UseFlag = KyTweener.UseFlags.UsePosition;
					omaeTweener.StartPosition = mOmae.transform.localPosition;
					omaeTweener.EndPosition = mOmae.transform.localPosition - new Vector3(0, 75, 0);
					omaeTweener.Duration = MOVE_DURATION;
					omaeTweener.UseScriptTime = true;
					
					mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				
				} else {
					mElapsedTime = 0.0f;
					mState.Sequence = 2;
					return 0;  
				}
				// Right-half steps skip sequence 1 and go to 10, which checks rightman overlap
				// while the tween is still running.
				mState.Sequence = 10;
			}
		} else if (mState.Sequence == 1) {
			// mOmaeの動きが終わった。
			if (mOmae.GetComponent<KyTweener>() == null)
			{
				// The tween has removed itself, so the step is over and omae and all three leftmen
				// go back to animation 0 before the state ends.
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				for (int i = 0; i < 3; i++) {
					mLeftMan[i].GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				}
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		} else if (mState.Sequence == 2) {
			// A per-second vector times DeltaTime gives a steady fall of 140 units per second with
			// no tween and no lower bound; after 5 seconds about 700 units have been covered and
			// control moves to frame 6000.
			mOmae.transform.Translate(new Vector3(0, -140, 0) * DeltaTime);
			for (int i = 0; i < 3; i++) {
				mLeftMan[i].transform.Translate(new Vector3(0, -140, 0) * DeltaTime);	
			}
			if (mElapsedTime >= 5.0f) {
				CommandManager.MoveFrame(6000, 0);
				mState.ChangeState(null);
			}
		} else if (mState.Sequence == 10) {
			float y = 0;
			for (int i = 0; i < 4; i++) {
				// A rightman counts as hit when its y is within 10 units of omae's current,
				// still-tweening y; x is not compared here. The first match in index order wins,
				// and sequence 11 plays the reaction.
				y = mRightMan[i].transform.localPosition.y - mOmae.transform.localPosition.y;
 				if (y < 10 && y > -10) {
					KyWalksideRightMen rightMen = mGame.GetComponent<KyWalksideRightMen>();
					rightMen.OnRightManCrashed(i);
					mState.Sequence ++;
					return 0;
				}
			}
			if (mOmae.GetComponent<KyTweener>() == null)
			{

				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		} else if (mState.Sequence == 11) {
			// Reaction pose 4 is held until sequence 12 has seen 0.6 seconds, then control returns
			// to frame 1000.
			mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 4;
			mElapsedTime = 0;
			mState.Sequence ++;
		} else if (mState.Sequence == 12) {
			if (mElapsedTime >= 0.6f) {
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		}

		return 0;
	}

	/// <summary>
	/// From x &gt; 50, omae tweens to x = -45 at its current y, and KyWalksideLeftMen is told
	/// OnLeftManWaiting. From any other x nothing moves, but sequence 1 still runs its contact
	/// check against the current position.
	/// </summary>
	int StateMoveLeft() {
		mElapsedTime += DeltaTime;

		if ((int)CommandManager.GetVariable("start") == 2) {
			CommandManager.MoveFrame(6000, 10);
		}

		if (mState.Sequence == 0) {
			if (mOmae.transform.localPosition.x > 50.0f) {
				KyTweener omaeTweener = mOmae.AddComponent<KyTweener>();
				
				omaeTweener.IgnoreZ = false;
				omaeTweener.AutoDestroy = true;
				omaeTweener.UseFlag = KyTweener.UseFlags.UsePosition;
				omaeTweener.StartPosition = mOmae.transform.localPosition;
				omaeTweener.EndPosition = new Vector3(-45, mOmae.transform.localPosition.y, mOmae.transform.localPosition.z);
				omaeTweener.Duration = MOVE_DURATION;
				omaeTweener.UseScriptTime = true;
				
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex= 1;

				KyWalksideLeftMen leftMen = mGame.GetComponent<KyWalksideLeftMen>();
				leftMen.OnLeftManWaiting();
			}
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if (mState.Sequence == 1) {
			float x = 0;
			for (int i = 0; i < 3; i++) {
				x = mLeftMan[i].transform.localPosition.x - mOmae.transform.localPosition.x;			
				// A hit needs the leftman's x to be greater than omae's x minus 10, and the two y
				// values to be exactly equal, with no tolerance.
				if (x > -10) {
					if (mLeftMan[i].transform.localPosition.y == mOmae.transform.localPosition.y) {
						KyWalksideLeftMen leftMen = mGame.GetComponent<KyWalksideLeftMen>();
						leftMen.OnLeftManCrashed(i);
						mState.Sequence ++;
						return 0;
					}
				}
			}

			if (mOmae.GetComponent<KyTweener>() == null)
			{
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		} else if (mState.Sequence == 2) {
			// Pose 3 is the left-side reaction; StateMoveRight and the right-half branches use
			// pose 4.
			mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
			mElapsedTime = 0;
			mState.Sequence ++;
		} else if (mState.Sequence == 3) {
			if (mElapsedTime >= 0.6f) {
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Mirrors StateMoveLeft: from x &lt; -40, omae tweens to x = 52 and KyWalksideLeftMen receives
	/// OnLeftManGoingDown.
	/// </summary>
	int StateMoveRight() {
		mElapsedTime += DeltaTime;

		if ((int)CommandManager.GetVariable("start") == 2) {
			CommandManager.MoveFrame(6000, 10);
		}

		if (mState.Sequence == 0) {
			if (mOmae.transform.localPosition.x < -40.0f) {
				KyTweener omaeTweener = mOmae.AddComponent<KyTweener>();
				
				omaeTweener.IgnoreZ = false;
				omaeTweener.AutoDestroy = true;
				omaeTweener.UseFlag = KyTweener.UseFlags.UsePosition;
				omaeTweener.StartPosition = mOmae.transform.localPosition;
				omaeTweener.EndPosition = new Vector3(52, mOmae.transform.localPosition.y, mOmae.transform.localPosition.z);
				omaeTweener.Duration = MOVE_DURATION;
				omaeTweener.UseScriptTime = true;
				
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex= 1;

				KyWalksideLeftMen leftMen = mGame.GetComponent<KyWalksideLeftMen>();
				leftMen.OnLeftManGoingDown();
			}
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if (mState.Sequence == 1) {
			float x = 0;

			KyWalksideRightMen rightMen = mGame.GetComponent<KyWalksideRightMen>();

			// The rightmen's z order is recomputed relative to omae on every frame of the tween,
			// before contact is checked.
			rightMen.OnUpdateZOrder();

			for (int i = 0; i < 4; i++) {
				x = mRightMan[i].transform.localPosition.x - mOmae.transform.localPosition.x;
				// A hit needs the rightman's x to be less than omae's x plus 10, and the y values
				// to match exactly. Example: a rightman at x = 40 on omae's row is hit once omae
				// passes x = 30 on its way to 52.
				if (x < 10) {
					if (mRightMan[i].transform.localPosition.y == mOmae.transform.localPosition.y) {
						rightMen.OnRightManCrashed(i);
						mState.Sequence ++;
						return 0;
					}
				}
			}

			if (mOmae.GetComponent<KyTweener>() == null)
			{
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		} else if (mState.Sequence == 2) {
			mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 4;
			mElapsedTime = 0;
			mState.Sequence ++;
		} else if (mState.Sequence == 3) {
			if (mElapsedTime >= 0.6f) {
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		}
		return 0;
	}

	/// <summary>
	/// Below y = 420, omae alone tweens up 75 units. Sequence 1 then checks contact only on the
	/// side omae is on, chosen by the sign of its x.
	/// </summary>
	int StateMoveUp() {
		mElapsedTime += DeltaTime;

		if ((int)CommandManager.GetVariable("start") == 2) {
			CommandManager.MoveFrame(6000, 10);
		}

		if (mState.Sequence == 0) {
			if (mOmae.transform.localPosition.y < 420.0f) {
				KyTweener omaeTweener = mOmae.AddComponent<KyTweener>();
				
				omaeTweener.IgnoreZ = false;
				omaeTweener.AutoDestroy = true;
				omaeTweener.UseFlag = KyTweener.UseFlags.UsePosition;
				omaeTweener.StartPosition = mOmae.transform.localPosition;
				omaeTweener.EndPosition = mOmae.transform.localPosition + new Vector3(0, 75, 0);
				omaeTweener.Duration = MOVE_DURATION;
				omaeTweener.UseScriptTime = true;
				
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
			}
			mElapsedTime = 0.0f;
			mState.Sequence ++;
		} else if (mState.Sequence == 1) {
			float y = 0;

			if (mOmae.transform.localPosition.x < 0) {
				for (int i = 0; i < 3; i++) {
					y = mLeftMan[i].transform.localPosition.y - mOmae.transform.localPosition.y;
	 				// On the left half, contact is ignored once omae is above y = 405; otherwise
	 				// the ±10 window matches the one in the down step.
	 				if (mOmae.transform.localPosition.y <= 405) {
						if (y < 10 && y > -10) {
							KyWalksideLeftMen leftMen = mGame.GetComponent<KyWalksideLeftMen>();
							leftMen.OnLeftManCrashed(i);
							mState.Sequence += 1;
							return 0;
						}
					}
				}
			} else {
				for (int i = 0; i < 4; i++) {
					y = mRightMan[i].transform.localPosition.y - mOmae.transform.localPosition.y;
	 				if (y < 10 && y > -10) {
						KyWalksideRightMen rightMen = mGame.GetComponent<KyWalksideRightMen>();
						rightMen.OnRightManCrashed(i);
						mState.Sequence += 1;
						return 0;
					}
				}
			}
			if (mOmae.GetComponent<KyTweener>() == null)
			{
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		} else if (mState.Sequence == 2) {
			// The reaction pose depends on the side: 3 on the left half and 4 on the right, as in
			// the horizontal steps.
			if (mOmae.transform.localPosition.x < 0) {
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
			} else {
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 4;
			}
			mElapsedTime = 0;
			mState.Sequence ++;
		} else if (mState.Sequence == 3) {
			if (mElapsedTime >= 0.6f) {
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				// 見回る
				CommandManager.MoveFrame(1000, 0);
				mState.ChangeState(null);
			}
		}


		return 0;
	}

	/// <summary>
	/// Replacing the state mid-step leaves any KyTweener already added to omae in place.
	/// </summary>
	public void OnMoveDown() {
		KyAudioManager.Instance.PlayOneShot("se_walk");

		mElapsedTime = 0;
		mState.ChangeState(StateMoveDown);
	}

	public void OnMoveLeft() {
		KyAudioManager.Instance.PlayOneShot("se_walk");

		mElapsedTime = 0;
		mState.ChangeState(StateMoveLeft);
	}
	
	public void OnMoveRight() {
		KyAudioManager.Instance.PlayOneShot("se_walk");

		mElapsedTime = 0;
		mState.ChangeState(StateMoveRight);
	}

	public void OnMoveUp() {
		// Any up command sets the flag, even when omae is already at the top and no tween starts.
		mSecretOpened = true;
		KyAudioManager.Instance.PlayOneShot("se_walk");

		mElapsedTime = 0;
		mState.ChangeState(StateMoveUp);
	}

	/// <summary>
	/// Later assignments win. Reaching y &lt; -180 or x exactly 52 gives 3, or 0 in Yomanai. A
	/// crash on either side then overrides this with 0, or 3 in Yomanai. mSecretOpened overrides
	/// once more and also sets secret to 40. Example: a right step to 52 that hits a rightman ends
	/// with result 0.
	/// </summary>
	void DetermineResult() {
		if (mOmae.transform.localPosition.y < -180.0f || mOmae.transform.localPosition.x == 52) {
			CommandManager.SetVariable("result", 3);
			if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 0);
			}
		}
		if (mGame.GetComponent<KyWalksideLeftMen>().IsCrashed || mGame.GetComponent<KyWalksideRightMen>().IsCrashed) {
			CommandManager.SetVariable("result", 0);
			if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 3);
			}
		}
		
		if (mSecretOpened) {
			CommandManager.SetVariable("result", 0);
			if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 3);
			}
			CommandManager.SetVariable("secret", 40);
		}
	}
}
