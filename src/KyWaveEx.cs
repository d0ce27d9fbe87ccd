/*
 * Runs a crowd-wave minigame: PeopleCount characters stand in a row, and a wave of animations
 * moves along the row one position every mWaveUpdateTime. The player's character at MyselfIndex
 * must answer with an up, left or right swipe at the right moment. Touch callbacks only record the
 * gesture in mEventTrigger and mEventType. The per-frame states run by mState then consume it
 * through ProcessOmae, ProcessOmaeEndless or ProcessOmae3DWave and score the timing. Normal mode
 * plays a fixed script and counts correct waves; endless mode builds waves from flag tables, may
 * fade the screen or swap in a 3D cast, and takes one of three lives per failed wave.
 */
using System;
using UnityEngine;

public class KyWaveEx : KyScriptObject
{
	/// <summary>
	/// Number of characters in the row; the arrays mSprites, mObjects, mGrounds and mTeethHitos are
	/// all sized from it.
	/// </summary>
	public int PeopleCount = 15;
	/// <summary>
	/// Slot in the row that holds the player's character ("omae"); the wave never animates this
	/// slot itself.
	/// </summary>
	public int MyselfIndex = 7;
	/// <summary>
	/// Horizontal spacing between neighbours; Start centres the row on x = 0 using it.
	/// </summary>
	public int PeopleInterval = 32;
	/// <summary>
	/// Positions the wave advances per second; mWaveUpdateTime is its reciprocal, so 5 gives 0.2 s
	/// per person.
	/// </summary>
	public float WaveSpeed = 5;
	/// <summary>
	/// Pause after a wave before the next begins; endless mode overwrites it per wave (1, 2 or
	/// mAnimInterval * 14).
	/// </summary>
	public float WaveInterval;
	/// <summary>
	/// +1 runs the wave from index 0 upward, -1 from PeopleCount - 1 downward.
	/// </summary>
	public int WaveDirection = 1;
	public int MaxWaveCount = 3;
	
	private enum EventType {
		UP,
		LEFT,
		RIGHT
	};
	
	/// <summary>
	/// Bit flags so one wave can combine a base motion, an add-on effect and a background; tested
	/// with &amp; throughout.
	/// </summary>
	private enum WaveType {
		NONE = 0,
		WAVE_SECOND_JUMP = 1,
		WAVE_3D = 2,
		WAVE_GROUND_UPDOWN = 4,
		WAVE_TEETH_MISSING = 8,
		WAVE_NARROW_EYEVIEW = 16,
		WAVE_DANCE = 32,
		WAVE_BACKGROUND_CHECK = 64,
		WAVE_BACKGROUND_COLOR = 128,
		WAVE_REVERSE = 256,
	};
	/// <summary>
	/// Wave types whose setup and cleanup happen behind a fade to black (StateFadeOut /
	/// StateFadeIn).
	/// </summary>
	const WaveType NEED_FADE_EFFECT = WaveType.WAVE_3D | WaveType.WAVE_BACKGROUND_CHECK | WaveType.WAVE_BACKGROUND_COLOR;
	/// <summary>
	/// Wave types during which the volleyball event is never scheduled.
	/// </summary>
	const WaveType AVOID_VOLLEYBALL = WaveType.WAVE_3D | WaveType.WAVE_NARROW_EYEVIEW | WaveType.WAVE_BACKGROUND_CHECK | WaveType.WAVE_BACKGROUND_COLOR;
	
	private KySpriteAnimation[] mSprites;
	private GameObject[] mObjects;
	/// <summary>
	/// Starts empty so removeTouchActions iterates nothing when AddTouchActions was skipped in
	/// preview mode.
	/// </summary>
	private GameObject[] mTouchActions = new GameObject[0];
	private GameObject[] mHatObjects;
	private float mElapsedTime = 0;
	private int mWavePos;
	/// <summary>
	/// -1 sentinel so the first position of a new wave always differs and gets animated on the
	/// first frame.
	/// </summary>
	private int mOldWavePos = -1;
	private int mWaveCount = 0;
	/// <summary>
	/// Endless-mode lives; CheckScoreEndless takes one per unevaluated wave and the game ends at
	/// zero.
	/// </summary>
	private int mLiveCount = 3;
	private float mWaveUpdateTime = 0;
	private float mAnimInterval = 0;
	
	/// <summary>
	/// Set by the touch callbacks and cleared by whichever ProcessOmae variant reads it, so each
	/// swipe is handled once.
	/// </summary>
	private bool mEventTrigger = false;
	private EventType mEventType;
	/// <summary>
	/// Locks out further player input for the rest of the current wave once an action has counted.
	/// </summary>
	private bool mNoMoreAction = false;
	private bool mActionDone = false;
	
	private bool EndlessMode;
	
	private GameObject[] mGrounds;
	private int mStageCount = 0;
	/// <summary>
	/// Total score: in normal mode the number of successful waves, in endless mode the sum of
	/// points.
	/// </summary>
	private int mScore = 0;
	/// <summary>
	/// Per-wave value: in normal mode the count of wrong actions, in endless mode the points earned
	/// by this wave.
	/// </summary>
	private int mCurrentScore = 0;
	private bool mEvaluated = false;
	/// <summary>
	/// Endless-mode animation index the wave plays on each person and that the player's swipe must
	/// match.
	/// </summary>
	private int mAnimIndex;
	private WaveType mWaveType = WaveType.NONE;
	private bool mJumpAnimation = false;
	private bool mUpdateSecondWave = false;
	private float mExtraElapsedTime = 0;
	private int mSecondWavePos;
	private int mSecondOldWavePos = -1;
	private int mSecondAnimIndex;
	private bool mGroundAnimation = false;
	private int mGroundWavePos;
	private int mGroundOldPos = -1;
	private int mGroundAnimDelay;
	/// <summary>
	/// Dance animation indices, one of which is drawn at random for a dance wave.
	/// </summary>
	private int[] mDanceWaveAnimTable = { 3, 4, 5, 6, 8, 10 };
	/// <summary>
	/// Indexed by mAnimIndex: how many positions the ground front runs ahead of the main wave, e.g.
	/// index 3 gives a lead of 2.
	/// </summary>
	private int[] mGroundAnimDelayTable = { 0, 0, 0, 2, 2, 2, 1, 0, 0, 0, 0, 0, 0, 0, 0, };
	
	private KySpriteAnimation[] mSprites3D;
	/// <summary>
	/// Size of the 3D cast; slot 2 is the player's character in that mode.
	/// </summary>
	private int m3DWaveCount = 5;
	private GameObject[] mObjects3D;
	/// <summary>
	/// Per-person flag array, 1 meaning that person has dropped out of the wave; null when no
	/// teeth-missing effect is active.
	/// </summary>
	private int[] mTeethHitos = null;
	private GameObject mBackgroundEyeview = null;
	private GameObject mBackgroundCheck = null;
	private GameObject mBackgroundColor = null;
	/// <summary>
	/// Entries sum to zero (four steps of +16, four of -16), so a person and its ground rise 64 and
	/// return to their start.
	/// </summary>
	private int[] mGroundMoveUpDelta = { 16, 16, 16, 16, -16, -16, -16, -16 };
	private int[] mGroundMoveDownDelta = { -18, -18, -18, -18, 18, 18, 18, 18 };
	/// <summary>
	/// Entries sum to -210; StateFinishAnimation later moves the characters up by 210 to undo this
	/// sink.
	/// </summary>
	private int[] mGroundFinishDelta = { -10, -20, -30, -40, -50, -60 };
	private KyWaveExFader mScreenFader = null;
	private bool mNeedFadeEffect = false;
	/// <summary>
	/// Sequence of StateEndlessWave to resume at after a fade state finishes.
	/// </summary>
	private int mNextSequence = 0;
	private bool mNeedWaiting = false;
	
	private KyWaveExVolleyBall mVolleyBall;
	private bool mVolleyBallFalling = false;
	private bool mVolleyBallStage = false;
	
	/// <summary>
	/// Picked uniformly from stage 1 on; duplicate entries weight the draw, so NONE comes up 3
	/// times in 7 and dance 2 in 7.
	/// </summary>
	private WaveType[] BASE_WAVE_TYPE = new WaveType[] {
		WaveType.NONE,
		WaveType.WAVE_SECOND_JUMP,
		WaveType.WAVE_3D,
		WaveType.WAVE_DANCE,
		WaveType.NONE,
		WaveType.WAVE_DANCE,
		WaveType.NONE,
	};
	
	/// <summary>
	/// Add-on effect ORed onto the base type; four of its eight entries carry WAVE_GROUND_UPDOWN or
	/// WAVE_TEETH_MISSING alone, one carries both.
	/// </summary>
	private WaveType[] ADDON_WAVE_EFFECT = new WaveType[] {
		WaveType.NONE,
		WaveType.WAVE_GROUND_UPDOWN,
		WaveType.WAVE_TEETH_MISSING,
		WaveType.WAVE_TEETH_MISSING | WaveType.WAVE_GROUND_UPDOWN,
		WaveType.NONE,
		WaveType.WAVE_GROUND_UPDOWN,
		WaveType.WAVE_TEETH_MISSING,
		WaveType.NONE,
	};
	
	private WaveType[] ADDON_WAVE_BACKGROUND = new WaveType[] {
		WaveType.NONE,
		WaveType.WAVE_NARROW_EYEVIEW,
		WaveType.WAVE_BACKGROUND_CHECK,
		WaveType.WAVE_BACKGROUND_COLOR,
		WaveType.NONE,
		WaveType.NONE,
	};
	
	/// <summary>
	/// Fixed wave list for the first stage, indexed directly by mWaveCount; entry 0 matches the
	/// NONE wave set up by StateSetInitialWave.
	/// </summary>
	private WaveType[] STAGE0_WAVE_TYPE = new WaveType[] {
		WaveType.NONE,
		WaveType.WAVE_REVERSE,
		WaveType.WAVE_SECOND_JUMP,
		WaveType.WAVE_SECOND_JUMP | WaveType.WAVE_REVERSE,
		WaveType.WAVE_GROUND_UPDOWN,
		WaveType.WAVE_TEETH_MISSING,
		WaveType.WAVE_NARROW_EYEVIEW,
		WaveType.WAVE_DANCE,
		WaveType.WAVE_BACKGROUND_CHECK,
		WaveType.WAVE_BACKGROUND_COLOR,
	};
	
	private KyStateManager mState = new KyStateManager();
	
	protected override void Start() {
		base.Start();
		
		// Endless mode creates grounds, fader and volleyball; normal mode instead hides the score,
		// its unit label and the lives display.
		EndlessMode = GameEngine.EndlessMode;
		if (EndlessMode) {
			UpdateScoreText();
			
			mGrounds = new GameObject[PeopleCount];
			mScreenFader = KyUtil.GetComponentInChild<KyWaveExFader>(gameObject, "fader");
			mVolleyBall = KyUtil.GetComponentInChild<KyWaveExVolleyBall>(gameObject, "volleyball");
		} else {
			var score = KyUtil.FindChild(gameObject, "score");
			KyUtil.SetActiveWithChildren(score, false);
			var ten = KyUtil.FindChild(gameObject, "ten");
			ten.active = false;
			var live = KyUtil.FindChild(gameObject, "live");
			KyUtil.SetActiveWithChildren(live, false);
		}
		
		mSprites = new KySpriteAnimation[PeopleCount];
		mObjects = new GameObject[PeopleCount];
		for (int i = 0; i < PeopleCount; i++) {
			// Only the MyselfIndex slot gets the player prefab; all other slots share the crowd
			// prefab.
			var obj = (i != MyselfIndex) ? CommandManager.CreateKyObject("hito", "waveex/KyWaveExHito") : CommandManager.CreateKyObject("omae", "waveex/KyWaveExOmae");
			mSprites[i] = obj.GetComponent<KySpriteAnimation>();
			mSprites[i].AnimationIndex = 0;
			
			var pos = obj.transform.position;
			// Centres the row on x = 0: with 15 people and spacing 32, index 0 lands at -224,
			// index 7 at 0 and index 14 at 224.
			pos.x = (-(PeopleCount - 1 - 2 * i)) * PeopleInterval / 2;
			if (EndlessMode) {
				// Endless mode lowers the row to y = -110 and puts a ground piece 123 units below
				// each person, one step further back in local z than the person.
				pos.y = -110;
				obj.transform.position = pos;
				var ground = CommandManager.CreateKyObject("ground", "waveex/ground");
				pos.y += -123f;
				ground.transform.position = pos;
				ground.transform.parent = transform;
				ground.transform.localPosition += new Vector3(0, 0, -2);
				KyUtil.SetVisibleWithChildren(ground, true);
				mGrounds[i] = ground;
			} else {
				obj.transform.position = pos;
			}
			
			obj.transform.parent = transform;
			obj.transform.localPosition += new Vector3(0, 0, -1f);
			mObjects[i] = obj;
		}
		
		// In preview mode no gesture objects exist, and StateWaving also skips ProcessOmae.
		if (!CommandManager.PreviewMode) {
			AddTouchActions();
		}
		
		KyAudioManager.Instance.PlayOneShot("se_cheer1");
		
		mState.ChangeState(StateWait);
	}

	protected override void UpdateCore() {
		mState.Execute();
	}
	
	/// <summary>
	/// After 2.3 s the music starts and the mode decides whether the scripted or the endless loop
	/// runs.
	/// </summary>
	private int StateWait() {
		mElapsedTime += KyScriptTime.DeltaTime;
		if (mElapsedTime > 2.3f) {
			KyAudioManager.Instance.Play("bgm_michel", true);

			if (EndlessMode) {
				mState.ChangeState(StateSetInitialWave);
			} else {
				mState.ChangeState(StateWaving);
			}
		}
		
		return 0;
	}
	
	private int StateWaving() {
		// Sequence 0 starts a wave, 1 moves it until it leaves the row, 2 scores it after a pause,
		// 3 waits a second before finishing.
		if (mState.Sequence == 0) {
			mEvaluated = false;
			mElapsedTime = 0;
			SetupWave();
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			mElapsedTime += KyScriptTime.DeltaTime;
			UpdateWave();
			
			// UpdateWave sets mWavePos to -1 for the all-at-once waves, so those leave this
			// sequence immediately.
			if (mWavePos >= PeopleCount || mWavePos < 0) {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 2) {
			mElapsedTime += KyScriptTime.DeltaTime;
			
			// After the last wave the whole row slides right 3 units per frame; it stops once the
			// leftmost person was at x ≥ 260 before this frame's move, e.g. from -224 that takes
			// about 162 frames.
			if (mWaveCount == MaxWaveCount) {
				var prev = mObjects[0].transform.position;
				UpdateCharactersPosition(3, 0);
				if (prev.x >= 260) {
					// Pushing mWaveCount past MaxWaveCount ends the slide and lets the timed
					// branch below score the last wave and go to sequence 3.
					mWaveCount++;
				}
			} else {
				// Waits the configured gap plus six animation frames, e.g. WaveInterval 1 and
				// WaveSpeed 5 give 1 + 6 * 0.133 ≈ 1.8 s.
				if (mElapsedTime >= (WaveInterval + mAnimInterval * 6)) {
					CheckScore();
					
					if (mWaveCount >= MaxWaveCount) {
						mElapsedTime = 0;
						mState.Sequence++;
					} else {
						mState.Sequence = 0;
					}
				}
			}
		} else if (mState.Sequence == 3) {
			mElapsedTime += KyScriptTime.DeltaTime;
			if (mElapsedTime >= 1) {
				mState.ChangeState(StateFinish);
			}
		}
		
		// Runs in every sequence, so swipes are read and judged even between waves.
		if (!CommandManager.PreviewMode)
			ProcessOmae();
		
		return 0;
	}
	
	private void SetupWave() {
		// mAnimInterval is two thirds of a wave step; with WaveSpeed 5 that is 0.2 s per person
		// and about 0.133 s per animation frame.
		mWaveUpdateTime = 1f / WaveSpeed;
		mAnimInterval = mWaveUpdateTime / 1.5f;
		mWavePos = (WaveDirection > 0) ? 0 : (PeopleCount - 1);
		mOldWavePos = -1;
		// Counting starts here, so the first wave is 1; UpdateWave and ProcessOmae use this number
		// as the animation index to match.
		++mWaveCount;
		mNoMoreAction = false;
		mActionDone = false;
		if (mWaveCount == 12) {
			removeTouchActions();
		}
	}
	
	private void UpdateWave() {
		// These wave numbers switch the whole row at once instead of travelling; mWavePos = -1
		// then ends sequence 1 in StateWaving.
		if (mWaveCount == 7 ||
			mWaveCount == 9 ||
			mWaveCount == 11 ||
			mWaveCount == 12) {
			UpdateAnimationAll(mWaveCount);
			mWavePos = -1;
			return;
		}
		
		if (mElapsedTime >= mWaveUpdateTime) {
			mWavePos += WaveDirection;
			mElapsedTime = 0;
		}
		
		if (mWavePos != mOldWavePos) {
			mOldWavePos = mWavePos;
			// The player's slot is skipped so only the player's own swipe animates it.
			if (mWavePos != MyselfIndex && mWavePos >= 0 && mWavePos < PeopleCount) {
				mSprites[mWavePos].AnimationIndex = mWaveCount;
				mSprites[mWavePos].Restart();
				// Wave 5 additionally sends a hat flying from each person the wave reaches.
				if (mWaveCount == 5) {
					CreateHatAndThrow(mWavePos);
				}
			}
		}
	}
	
	private int StateFinish() {
		// Endless mode reports raw points; normal mode maps the count of correct waves to 0–3,
		// e.g. 6 correct waves give 2.
		if (EndlessMode) {
			CommandManager.SetVariable("result", mScore);
		} else if (mScore >= 8) {
			CommandManager.SetVariable("result", 3f);
		} else if (mScore >= 5) {
			CommandManager.SetVariable("result", 2f);
		} else if (mScore >= 2) {
			CommandManager.SetVariable("result", 1f);
		} else {
			CommandManager.SetVariable("result", 0f);
		}
		
		CommandManager.MoveFrame(2000, 0);
		mState.ChangeState(null);
		return 0;
	}
	
	private int StateSetInitialWave() {
		mWaveCount = 0;
		mOldWavePos = -1;
		mNoMoreAction = false;
		mWaveType = WaveType.NONE;
		
		// The first endless wave always runs at 6 per second: mWaveUpdateTime ≈ 0.167 s and
		// mAnimInterval ≈ 0.111 s.
		WaveSpeed = 6f;
		mWaveUpdateTime = 1f / WaveSpeed;
		mAnimInterval = mWaveUpdateTime / 1.5f;
		
		DebugUtil.Log(" --- mAnimInterval=" + mAnimInterval);
		DebugUtil.Log(" --- mWaveUpdateTime=" + mWaveUpdateTime);
		
		WaveDirection = 1;
		mWavePos = 0;
		mAnimIndex = 1;
		
		mState.ChangeState(StateEndlessWave);
		return 0;
	}
	
	private int StateEndlessWave() {
		mElapsedTime += KyScriptTime.DeltaTime;
		
		// Sequences 0–6 set up the current mWaveType step by step, 7–8 run the wave, 9–10 wind it
		// down, 11 scores and picks the next type, 12 ends the game.
		if (mState.Sequence == 0) {
			// A fading type first fades to black and comes back at sequence 1; ChangeState starts
			// the fade state at its own sequence 0.
			if ((mWaveType & NEED_FADE_EFFECT) != 0) {
				mNextSequence = 1;
				mState.ChangeState(StateFadeOut);
				mNeedFadeEffect = true;
			} else {
				mState.Sequence++;
			}
		} else if (mState.Sequence == 1) {
			// Only one background setup runs, chosen in this priority order when several flags are
			// set.
			if ((mWaveType & WaveType.WAVE_3D) != 0) {
				Setup3DWave();
			} else if ((mWaveType & WaveType.WAVE_NARROW_EYEVIEW) != 0) {
				SetupNarrowEyeview();
				mNeedWaiting = true;
			} else if ((mWaveType & WaveType.WAVE_BACKGROUND_CHECK) != 0) {
				SetupBackgroundCheck();
			} else if ((mWaveType & WaveType.WAVE_BACKGROUND_COLOR) != 0) {
				SetupBackgroundColor();
			}
			// After fading in, StateFadeIn returns to sequence 2, or switches straight to
			// State3DWave for a 3D wave, so sequences 2–7 are not run on that path.
			if (mNeedFadeEffect) {
				mNextSequence = 2;
				mState.ChangeState(StateFadeIn);
			} else {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 2) {
			// Gives the eye-view overlay six animation frames before the teeth and wave steps
			// start.
			if (mNeedWaiting) {
				// wait animation finish
				if (mElapsedTime >= mAnimInterval * 6) {
					mNeedWaiting = false;
					mElapsedTime = 0;
					mState.Sequence++;
				}
			} else {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 3) {
			// Five people drop out before the wave starts; sequence 4 then waits ten animation
			// frames for that.
			if ((mWaveType & WaveType.WAVE_TEETH_MISSING) != 0) {
				SetupTeethMissing();
				mNeedWaiting = true;
			}
			if (mVolleyBallFalling) {
				// The ball starts falling half an animation frame after this point, ahead of the
				// wave.
				mVolleyBall.StartFalling(mAnimInterval * 0.5f);
			}
			
			mElapsedTime = 0;
			mState.Sequence++;
		} else if (mState.Sequence == 4) {
			if (mNeedWaiting) {
				// wait animation finish
				if (mElapsedTime >= mAnimInterval * 10) {
					mNeedWaiting = false;
					mElapsedTime = 0;
					mState.Sequence++;
				}
			} else {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 5) {
			// Everyone stands up before a dance wave; sequence 6 waits WaveInterval for that
			// animation.
			if ((mWaveType & WaveType.WAVE_DANCE) != 0) {
				SetupDanceWave(true);
				mNeedWaiting = true;
			}
			
			mElapsedTime = 0;
			mState.Sequence++;
		} else if (mState.Sequence == 6) {
			// mEventTrigger is cleared on leaving, so a swipe made during the setup pause is not
			// counted against the coming wave.
			if (mNeedWaiting) {
				// wait animation finish
				if (mElapsedTime >= WaveInterval) {
					mNeedWaiting = false;
					mElapsedTime = 0;
					mState.Sequence++;
					mEventTrigger = false;
				}
			} else {
				mElapsedTime = 0;
				mState.Sequence++;
				mEventTrigger = false;
			}
		} else if (mState.Sequence == 7) {
			// Continues until the primary front has left the row at either end.
			UpdateEndlessWave();
			ProcessOmaeEndless();
			
			if (mWavePos >= PeopleCount || mWavePos < 0) {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 8) {
			// A second-jump wave keeps running until its second front has also left the row, then
			// waits 14 animation frames.
			if (mJumpAnimation) {
				if (mSecondWavePos >= 0 && mSecondWavePos < PeopleCount) {
					UpdateEndlessWave();
					ProcessOmaeEndless();
				} else {
					mElapsedTime = 0;
					mState.Sequence++;
					// 少し猶予を持たせる
					WaveInterval = mAnimInterval * 14; // 16 is original, but feel decelerate
					mNeedWaiting = true;
				}
			} else if ((mWaveType & WaveType.WAVE_DANCE) != 0) {
				// wait animation finish
				if (mElapsedTime >= WaveInterval * 2) {
					CleanupDanceWave();
					mElapsedTime = 0;
					mState.Sequence++;
					mNeedWaiting = true;
				}
			} else {
				// If no swipe tossed the ball during the wave, the pending volleyball is dropped
				// here.
				if (mVolleyBallFalling) {
					mVolleyBallFalling = false;
				}
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 9) {
			if (mNeedWaiting) {
				// wait animation finish
				if (mElapsedTime >= WaveInterval) {
					mNeedWaiting = false;
					if (mJumpAnimation) {
						mJumpAnimation = false;
						// 座ります
						if (mSprites[MyselfIndex].AnimationIndex == 2) {
							UpdateAnimation(MyselfIndex, 14);
						}
					} else if ((mWaveType & WaveType.WAVE_DANCE) != 0) {
						SetupDanceWave(false);
					}
					mElapsedTime = 0;
					mState.Sequence++;
					// reset interval
					WaveInterval = 1f;
				}
			} else {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 10) {
			// Teeth-missing people return after five animation frames; CleanupTeethMissing nulls
			// the array, so this runs once, and WaveInterval grows to 2 s.
			if (mTeethHitos != null) {
				if (mElapsedTime >= mAnimInterval * 5) {
					CleanupTeethMissing();
					WaveInterval = 2f;
				}
			}
			if (mElapsedTime >= WaveInterval + mAnimInterval * 6) {
				// A fading type fades to black before scoring; StateFadeOut resumes at sequence
				// 11.
				if (mNeedFadeEffect) {
					mNextSequence = mState.Sequence + 1;
					mState.ChangeState(StateFadeOut);
				} else {
					mElapsedTime = 0;
					mState.Sequence++;
				}
			}
		} else if (mState.Sequence == 11) {
			CheckScoreEndless();
			UpdateScoreText();
			
			// The next type is chosen before the old background is removed, so cleanup can see
			// both.
			var prevType = mWaveType;
			if (mLiveCount > 0) {
				SetupAndGetNextWaveType();
			} else {
				mWaveType = WaveType.NONE;
			}
			
			if ((prevType & WaveType.WAVE_3D) != 0) {
				Cleanup3DWave();
			} else if ((prevType & WaveType.WAVE_NARROW_EYEVIEW) != 0) {
				// The eye-view overlay is kept when the next wave also uses it and is not 3D;
				// SetupNarrowEyeview then reuses the existing object.
				if ((mWaveType & WaveType.WAVE_NARROW_EYEVIEW) == 0 ||
					(mWaveType & WaveType.WAVE_3D) != 0) {
					CleanupNarrowEyeview();
				}
			} else if ((prevType & WaveType.WAVE_BACKGROUND_CHECK) != 0) {
				CleanupBackgroundCheck();
			} else if ((prevType & WaveType.WAVE_BACKGROUND_COLOR) != 0) {
				CleanupBackgroundColor();
			}
			
			if (mLiveCount > 0) {
				// When the screen is already black from sequence 10, the initial fade-out of
				// sequence 0 is skipped.
				if (mNeedFadeEffect) {
					mState.Sequence = 1;
				} else {
					// return to new wave setup
					mState.Sequence = 0;
				}
			} else {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 12) {
			// A game that ended on a faded wave first fades back in, and the 1 s wait starts from
			// there.
			if (mNeedFadeEffect) {
				mNextSequence = mState.Sequence;
				mState.ChangeState(StateFadeIn);
			} else if (mElapsedTime >= 1) {
				mState.ChangeState(StateFinishAnimation);
			}
		}
		return 0;
	}
	
	private int StateFinishAnimation() {
		mElapsedTime += KyScriptTime.DeltaTime;
		if (mState.Sequence == 0) {
			// Same speed as the first endless wave, but the front steps every two animation frames
			// (≈ 0.222 s).
			WaveSpeed = 6f;
			mWaveUpdateTime = 1f / WaveSpeed;
			mAnimInterval = mWaveUpdateTime / 1.5f;
			mWaveUpdateTime = mAnimInterval * 2;
			
			// Two fronts start at the player and move outward, mWavePos to the right and
			// mSecondWavePos to the left.
			mWavePos = MyselfIndex;
			mSecondWavePos = MyselfIndex;
			mOldWavePos = -1;
			mAnimIndex = 15;
			
			mElapsedTime = 0;
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			UpdateFinishAnimation();
			// Only the right-hand front is checked; the left one ends together with it when
			// MyselfIndex is the middle slot, as with 15 and 7.
			if (mWavePos >= PeopleCount) {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mState.Sequence == 2) {
			if (mElapsedTime >= 1.5f) {
				UpdateAnimationAllEndless(12);
				// Lifts every person by the 210 units they sank in UpdateFinishAnimation and moves
				// the row 480 units left; grounds are not moved.
				UpdateCharactersPosition(-480, 210);
				
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if(mState.Sequence == 3){
			// Walks the row back right 4 units per frame until the player is at x ≥ 0, e.g. 120
			// frames from -480.
			var pos = mObjects[MyselfIndex].transform.position.x;
			if(pos < 0){
				UpdateCharactersPosition(4,0);
			}else{
				UpdateAnimationAllEndless(4);
				
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if(mState.Sequence == 4){
			var scorePos = (KyUtil.FindChild(gameObject, "score")).transform.position;
			// Slides the score toward the lower left until it reaches x ≤ 84 or y ≤ 0.
			if(scorePos.x > 84 && scorePos.y > 0){
				UpdateScoreTextPosition();
			}else{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else if (mElapsedTime >= 1.5f) {
			mState.ChangeState(StateFinish);
		}
		return 0;
	}
	
	private void UpdateScoreTextPosition(){
		var scoreObj = KyUtil.FindChild(gameObject, "score");
		var tenObj = KyUtil.FindChild(gameObject,"ten");
		
		var scorePos = scoreObj.transform.position;
		var tenPos = tenObj.transform.position;
		// Score and its unit label move together by (-2, -4) per frame so they stay aligned.
		scorePos.x =  scorePos.x - 2f;
		scorePos.y = scorePos.y - 4f;
		tenPos.x =  tenPos.x - 2f;
		tenPos.y = tenPos.y - 4f;
		
		scoreObj.transform.position = scorePos;
		tenObj.transform.position = tenPos;
	}
	
	private void UpdateFinishAnimation() {
		if (mElapsedTime >= mWaveUpdateTime) {
			mWavePos++;
			mSecondWavePos--;
			mElapsedTime = 0;
		}
		
		// On the first step both fronts sit on MyselfIndex; the first test includes that slot and
		// the second excludes it, so the player is animated once.
		if (mWavePos != mOldWavePos) {
			mOldWavePos = mWavePos;
			if (MyselfIndex <= mWavePos && mWavePos < PeopleCount) {
				UpdateAnimation(mWavePos, mAnimIndex);
				var stepTranslater = mObjects[mWavePos].AddComponent<KyStepTranslater>();
				// Each reached person and its ground get the same sinking table, so both drop 210
				// units together.
				stepTranslater.DeltaYTable = mGroundFinishDelta;
				stepTranslater.Interval = mAnimInterval;
				
				var stepTranslater2 = mGrounds[mWavePos].AddComponent<KyStepTranslater>();
				stepTranslater2.DeltaYTable = mGroundFinishDelta;
				stepTranslater2.Interval = mAnimInterval;
			}
			if (0 <= mSecondWavePos && mSecondWavePos < MyselfIndex) {
				UpdateAnimation(mSecondWavePos, mAnimIndex);
				var stepTranslater = mObjects[mSecondWavePos].AddComponent<KyStepTranslater>();
				stepTranslater.DeltaYTable = mGroundFinishDelta;
				stepTranslater.Interval = mAnimInterval;
				
				var stepTranslater2 = mGrounds[mSecondWavePos].AddComponent<KyStepTranslater>();
				stepTranslater2.DeltaYTable = mGroundFinishDelta;
				stepTranslater2.Interval = mAnimInterval;
			}
		}
	}
	
	private void SetupAndGetNextWaveType() {
		// Every new wave advances mWaveCount and resets the per-wave flags and the pause to 1 s.
		mWaveCount++;
		mOldWavePos = -1;
		mEvaluated = false;
		mNoMoreAction = false;
		WaveInterval = 1f;
		
		/* Stage 判定 */
		if (mWaveCount >= STAGE0_WAVE_TYPE.Length) {
			// Ten waves per stage: wave 10 starts stage 1 and wave 20 stage 2; mStageCount rises
			// by at most one per call.
			var stage = mWaveCount / STAGE0_WAVE_TYPE.Length;
			if (mStageCount != stage) {
				mStageCount++;
				// Re-arms the volleyball so it can appear at most once per stage.
				mVolleyBallStage = false;
				DebugUtil.Log("------------ STAGE UP " + mStageCount);
			}
		}
		
		// In stage 0 waves 1–9 come straight from STAGE0_WAVE_TYPE; speed stays at its previous
		// value.
		if (mStageCount == 0) {
			mWaveType = STAGE0_WAVE_TYPE[mWaveCount];
			if ((mWaveType & WaveType.WAVE_REVERSE) != 0) {
				WaveDirection = -1;
			} else {
				WaveDirection = 1;
			}
			
			if ((mWaveType & WaveType.WAVE_DANCE) != 0) {
				int index = UnityEngine.Random.Range(0, mDanceWaveAnimTable.Length);
				mAnimIndex = mDanceWaveAnimTable[index];
			} else {
				// Second-jump waves use animation 2 for the first jump; all other non-dance waves
				// use 1.
				mAnimIndex = ((mWaveType & WaveType.WAVE_SECOND_JUMP) != 0) ? 2 : 1;
			}
			
		} else {
			// 少し速くする
			WaveSpeed = UnityEngine.Random.Range(5f, 7f);
			mWaveUpdateTime = 1f / WaveSpeed;
			mAnimInterval = mWaveUpdateTime / 1.5f;
			
			WaveDirection = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
			
			DebugUtil.Log("## WaveSpeed=" + WaveSpeed);
			DebugUtil.Log(" --- mAnimInterval=" + mAnimInterval);
			DebugUtil.Log(" --- mWaveUpdateTime=" + mWaveUpdateTime);
			
			var prevType = mWaveType;
			// Draws until the full combination differs from the previous wave's.
			while (mWaveType == prevType) {
				int index = UnityEngine.Random.Range(0, BASE_WAVE_TYPE.Length);
				mWaveType = BASE_WAVE_TYPE[index];
				
				// 3Dキャラ連続回避
				if (mWaveType == WaveType.WAVE_3D) {
					// Resetting to prevType forces another draw, so two 3D waves never follow each
					// other.
					if ((prevType & WaveType.WAVE_3D) != 0) {
						mWaveType = prevType;
						continue;
					}
				}
				
				if (mWaveType == WaveType.WAVE_DANCE) {
					index = UnityEngine.Random.Range(0, mDanceWaveAnimTable.Length);
					mAnimIndex = mDanceWaveAnimTable[index];
				} else {
					mAnimIndex = (mWaveType == WaveType.WAVE_SECOND_JUMP) ? 2 : 1;
				}
				
				index = UnityEngine.Random.Range(0, ADDON_WAVE_EFFECT.Length);
				mWaveType |= ADDON_WAVE_EFFECT[index];
				index = UnityEngine.Random.Range(0, ADDON_WAVE_BACKGROUND.Length);
				mWaveType |= ADDON_WAVE_BACKGROUND[index];
				// The hat dance (animation 5) never gets the colour background.
				if (mAnimIndex == 5 && (mWaveType & WaveType.WAVE_BACKGROUND_COLOR) != 0) {
					mWaveType &= ~WaveType.WAVE_BACKGROUND_COLOR;
				}
			}
		}
		
		// The wave always starts at the end of the row given by the chosen direction.
		mWavePos = (WaveDirection > 0) ? 0 : (PeopleCount - 1);
		
		if ((mWaveType & WaveType.WAVE_SECOND_JUMP) != 0) {
			mJumpAnimation = true;
			mExtraElapsedTime = 0;
			mUpdateSecondWave = false;
			// The second front uses jump animation 13, starts at the same end and waits five
			// animation frames in UpdateEndlessWave.
			mSecondAnimIndex = 13;
			mSecondWavePos = mWavePos;
		}
		
		if ((mWaveType & WaveType.WAVE_GROUND_UPDOWN) != 0 &&
			(mWaveType & WaveType.WAVE_3D) == 0) {
			mGroundAnimation = true;
			// The ground front starts one step outside the row; -2 differs from every position it
			// takes, so its first in-row step always registers.
			mGroundWavePos = mWavePos - WaveDirection;
			mGroundOldPos = -2;
			mGroundAnimDelay = mGroundAnimDelayTable[mAnimIndex];
		}
		
		// The volleyball is scheduled only for plain animation-1 waves from stage 1 on, outside
		// AVOID_VOLLEYBALL types, once per stage.
		if (mAnimIndex == 1 &&
			(mWaveType & AVOID_VOLLEYBALL) == 0 &&
			mStageCount > 0 && mVolleyBallStage == false) {
			mVolleyBallFalling = true;
			mVolleyBallStage = true;
		}
		DebugUtil.Log(" -- NEW mWaveType=" + mWaveType);
	}
	
	private int StateFadeOut() {
		if (mState.Sequence == 0) {
			// Fades to black over 0.8 s, then returns to StateEndlessWave at mNextSequence.
			mScreenFader.Fade(Color.clear, Color.black, 0.8f);
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			if (!mScreenFader.FadeRunning) {
				mState.ChangeState(StateEndlessWave);
				mState.Sequence = mNextSequence;
			}
		}
		return 0;
	}
	
	private int StateFadeIn() {
		if (mState.Sequence == 0) {
			mScreenFader.Fade(Color.black, Color.clear, 1f);
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			if (!mScreenFader.FadeRunning) {
				mState.ChangeState(StateEndlessWave);
				// Sequence 12 is the game-over fade; other targets keep the flag only when the
				// wave still needs a fade-out afterward.
				if (mNextSequence == 12) {
					mNeedFadeEffect = false;
					mState.Sequence = mNextSequence;
					mElapsedTime = 0;
				} else {
					mState.Sequence = mNextSequence;
					mElapsedTime = 0;
					if ((mWaveType & WaveType.WAVE_3D) != 0) {
						// The 3D wave runs in its own state, which hands back to sequence 8 of
						// StateEndlessWave.
						mState.ChangeState(State3DWave);
						mElapsedTime = 0;
					} else if ((mWaveType & NEED_FADE_EFFECT) == 0) {
						mNeedFadeEffect = false;
					}
				}
			}
		}
		return 0;
	}
	
	private int State3DWave() {
		mElapsedTime += KyScriptTime.DeltaTime;
		if (mState.Sequence == 0) {
			Update3DWave();
			ProcessOmae3DWave();
			
			// The 3D front covers only m3DWaveCount slots.
			if (mWavePos >= m3DWaveCount || mWavePos < 0) {
				mElapsedTime = 0;
				mState.Sequence++;
			}
		} else {
			mState.ChangeState(StateEndlessWave);
			mState.Sequence = 8;
		}
		return 0;
	}
	
	private void Setup3DWave() {
		HideNormalHitoObjects();
		HideGroundObjects();
		
		// The 3D cast is created once and later only shown or hidden; each starts on its own idle
		// animation i.
		if (mSprites3D == null) {
			mSprites3D = new KySpriteAnimation[m3DWaveCount];
			mObjects3D = new GameObject[m3DWaveCount];
			for (int i = 0; i < m3DWaveCount; i++) {
				var obj = CommandManager.CreateKyObject("hito3D", "waveex/KyWaveExtraHito3D");
				mSprites3D[i] = obj.GetComponent<KySpriteAnimation>();
				mSprites3D[i].AnimationIndex = i;
				
				obj.transform.parent = transform;
				mObjects3D[i] = obj;
			}
		} else {
			foreach (var obj in mObjects3D) {
				KyUtil.SetVisibleWithChildren(obj, true);
			}
		}
		
		mWavePos = (WaveDirection > 0) ? 0 : (m3DWaveCount - 1);
		
		// The 3D wave steps 0.1 s slower per position than the normal wave.
		mWaveUpdateTime += 0.1f;
	}
	
	private void Cleanup3DWave() {
		foreach (var obj in mObjects3D) {
			KyUtil.SetVisibleWithChildren(obj, false);
		}
		ShowNormalHitoObjects();
		ShowGroundObjects();
		
		// In later stages SetupAndGetNextWaveType, which runs before this cleanup, has already
		// recomputed mWaveUpdateTime, so the 0.1 s is taken back only in stage 0.
		if (mStageCount == 0) {
			mWaveUpdateTime -= 0.1f;
		}
	}
	
	private void SetupTeethMissing() {
		mTeethHitos = new int[PeopleCount];
		// Picks five distinct people other than the player; this needs at least five others in the
		// row.
		int count = 5;
		while (count > 0) {
			int pos = UnityEngine.Random.Range(0, PeopleCount);
			if (pos == MyselfIndex)
				continue;
			
			if (mTeethHitos[pos] == 0) {
				mTeethHitos[pos] = 1;
				count--;
			}
		}
		
		for (int i = 0; i < PeopleCount; i++) {
			if (mTeethHitos[i] == 1) {
				var stepTranslater = mObjects[i].AddComponent<KyStepTranslater>();
				// The dropping person moves 76 units down (eight steps of 7, then 20) in 0.1 s
				// steps; CleanupTeethMissing moves the same 76 back up.
				stepTranslater.DeltaYTable = new int[] { -7, -7, -7, -7, -7, -7, -7, -7, -20 };
				stepTranslater.Interval = 0.1f;
			}
		}
	}
	
	private void CleanupTeethMissing() {
		for (int i = 0; i < PeopleCount; i++) {
			if (mTeethHitos[i] == 1) {
				var stepTranslater = mObjects[i].AddComponent<KyStepTranslater>();
				stepTranslater.DeltaYTable = new int[] { 20, 7, 7, 7, 7, 7, 7, 7, 7 };
				stepTranslater.Interval = 0.1f;
			}
		}
		mTeethHitos = null;
	}
	
	private void SetupNarrowEyeview() {
		// Reuses an existing overlay, so consecutive eye-view waves share one object.
		if (mBackgroundEyeview == null) {
			mBackgroundEyeview = CommandManager.CreateKyObject("eyeview", "waveex/extra_wave_00");
			mBackgroundEyeview.transform.parent = transform;
			mBackgroundEyeview.transform.localPosition += new Vector3(0, -20, -1.5f);
			KyUtil.SetVisibleWithChildren(mBackgroundEyeview, true);
		}
	}
	
	private void CleanupNarrowEyeview() {
		Destroy(mBackgroundEyeview);
		mBackgroundEyeview = null;
	}
	
	private void SetupDanceWave(bool standup) {
		// true stands everyone up before the dance; false sits everyone down and destroys the hats
		// thrown during a hat dance.
		if (standup) {
			UpdateAnimationAllEndless(2);
			// 帽子持ってる人いるかも
			if (mAnimIndex == 5) {
				// Hat dances need this array, since CreateHatAndThrow stores each hat by position
				// in endless mode.
				mHatObjects = new GameObject[PeopleCount];
			}
		} else {
			UpdateAnimationAllEndless(14);
			// 全部destroy
			if (mAnimIndex == 5) {
				foreach (var hat in mHatObjects) {
					Destroy(hat);
				}
				mHatObjects = null;
			}
		}
	}
	
	private void CleanupDanceWave() {
		// End pose follows the dance: 8 ends in 9, 10 in 11, others in 7.
		if (mAnimIndex == 8) {
			UpdateAnimationAllEndless(9);
		} else if (mAnimIndex == 10) {
			UpdateAnimationAllEndless(11);
		} else {
			UpdateAnimationAllEndless(7);
		}
	}

	private void SetupBackgroundCheck() {
		if (UnityEngine.Random.Range(0, 2) == 0) {
			mBackgroundCheck = CommandManager.CreateKyObject("bg_check", "waveex/extra_wave_01");
		} else {
			mBackgroundCheck = CommandManager.CreateKyObject("bg_check", "waveex/extra_wave_02");
		}
		mBackgroundCheck.transform.parent = transform;
		KyUtil.SetVisibleWithChildren(mBackgroundCheck, true);
	}
	
	private void CleanupBackgroundCheck() {
		Destroy(mBackgroundCheck);
	}
	
	private void SetupBackgroundColor() {
		// black, reverse meshes color
		if (mWaveCount % 2 == 1) {
			SetHitosMeshAlpha(0.1f);
		} else {
			mBackgroundColor = CommandManager.CreateKyObject("bg_black");
			var sprite = mBackgroundColor.AddComponent<SpriteSimple>();
			sprite.Size = new Vector2(480f, 480f);
			sprite.MainColor = new Color(0.12f, 0.12f, 0.12f, 1f);
			sprite.PixelFitting = false;
			sprite.UpdateAll();
			
			mBackgroundColor.transform.parent = transform;
			mBackgroundColor.transform.localPosition += new Vector3(0, 0, -0.5f);
			KyUtil.SetVisibleWithChildren(mBackgroundColor, true);
		}
	}
	
	private void CleanupBackgroundColor() {
		// Undoes whichever variant SetupBackgroundColor chose; mBackgroundColor is non-null only
		// for the panel.
		if (mBackgroundColor != null) {
			Destroy(mBackgroundColor);
			mBackgroundColor = null;
		} else {
			SetHitosMeshAlpha(1f);
		}
	}
	
	private void UpdateEndlessWave() {
		// The ground front leads the main wave by mGroundAnimDelay positions. With delay 2 and
		// direction +1 it raises persons 0, 1 and 2 on successive steps before the main wave
		// touches person 0.
		if (mGroundAnimation) {
			if (mElapsedTime >= mWaveUpdateTime) {
				mGroundWavePos += WaveDirection;
			}
			// for beginning delay
			else if ((mGroundWavePos < mGroundAnimDelay) ||
				(mGroundWavePos >= PeopleCount - mGroundAnimDelay)) {
				return;
			}
			
			if (mGroundWavePos != mGroundOldPos) {
				mGroundOldPos = mGroundWavePos;
				if (0 <= mGroundWavePos && mGroundWavePos < PeopleCount) {
					if (mTeethHitos != null && mTeethHitos[mGroundWavePos] == 1) {
						
					} else {
						// Even wave numbers raise the row and odd ones lower it.
						bool moveUp = (mWaveCount % 2 == 0);
						int[] delta;
						if (moveUp) {
							delta = mGroundMoveUpDelta;
						} else {
							delta = mGroundMoveDownDelta;
						}
						
						var stepTranslater = mObjects[mGroundWavePos].AddComponent<KyStepTranslater>();
						stepTranslater.DeltaYTable = delta;
						stepTranslater.Interval = mAnimInterval;
						
						var groundStepTranslater = mGrounds[mGroundWavePos].AddComponent<KyStepTranslater>();
						groundStepTranslater.DeltaYTable = delta;
						groundStepTranslater.Interval = mAnimInterval;
						
						// In an eye-view wave the overlay moves with the player's ground, keeping
						// the view aligned.
						if ((mWaveType & WaveType.WAVE_NARROW_EYEVIEW) != 0 &&
							mGroundWavePos == MyselfIndex) {
							var eyewiewTranslater = mBackgroundEyeview.AddComponent<KyStepTranslater>();
							eyewiewTranslater.DeltaYTable = delta;
							eyewiewTranslater.Interval = mAnimInterval;
						}
					}
				}else{
					// Leaving the row ends the ground animation for this wave.
					mGroundAnimation = false;
				}
				
				// The timer is reset during the lead so the main wave does not step; it starts
				// when the ground front reaches its lead position.
				if (WaveDirection > 0) {
					if (mGroundWavePos < mGroundAnimDelay) {
						mElapsedTime = 0;
						return;
					} else if (mGroundWavePos == mGroundAnimDelay) {
						mElapsedTime = 0;
					}
				} else {
					if (mGroundWavePos >= PeopleCount - mGroundAnimDelay) {
						mElapsedTime = 0;
						return;
					} else if (mGroundWavePos == PeopleCount - mGroundAnimDelay - 1) {
						mElapsedTime = 0;
					}
				}
			}
		}
		
		if (mElapsedTime >= mWaveUpdateTime) {
			mWavePos += WaveDirection;
			mElapsedTime = 0;
		}
		
		// The second front starts five animation frames after the first, with its own timer in
		// mExtraElapsedTime.
		if (mJumpAnimation) {
			mExtraElapsedTime += KyScriptTime.DeltaTime;
			if (mUpdateSecondWave) {
				UpdateSecondWave();
			} else {
				if (mExtraElapsedTime >= mAnimInterval * 5) {
					mUpdateSecondWave = true;
					mExtraElapsedTime = 0;
				}
			}
		}
		
		if (mWavePos != mOldWavePos) {
			mOldWavePos = mWavePos;
			// Skips the player and people who dropped out for the teeth effect.
			if (mWavePos != MyselfIndex && mWavePos >= 0 && mWavePos < PeopleCount) {
				if (mTeethHitos != null && mTeethHitos[mWavePos] == 1) {
					return;
				} else {
					UpdateAnimation(mWavePos, mAnimIndex);
					if (mAnimIndex == 5) {
						CreateHatAndThrow(mWavePos);
					}
				}
			}
		}
	}
	
	private void UpdateSecondWave() {
		// Steps on mExtraElapsedTime instead of mElapsedTime, so it keeps its own spacing behind
		// the main front.
		if (mExtraElapsedTime >= mWaveUpdateTime) {
			mSecondWavePos += WaveDirection;
			mExtraElapsedTime = 0;
		}
		
		if (mSecondWavePos != mSecondOldWavePos) {
			mSecondOldWavePos = mSecondWavePos;
			if (mSecondWavePos != MyselfIndex && mSecondWavePos >= 0 && mSecondWavePos < PeopleCount) {
				if (mTeethHitos != null && mTeethHitos[mSecondWavePos] == 1) {
					return;
				} else {
					UpdateAnimation(mSecondWavePos, mSecondAnimIndex);
				}
			}
		}
	}
	
	private void Update3DWave() {
		if (mElapsedTime >= mWaveUpdateTime) {
			mWavePos += WaveDirection;
			mElapsedTime = 0;
		}
		
		if (mWavePos != mOldWavePos) {
			mOldWavePos = mWavePos;
			// Slot 2 is the player; animation i + m3DWaveCount is character i's wave motion, e.g.
			// character 3 plays animation 8.
			if (mWavePos != 2 && mWavePos >= 0 && mWavePos < m3DWaveCount) {
				int index = mWavePos + m3DWaveCount;
				mSprites3D[mWavePos].AnimationIndex = index;
				mSprites3D[mWavePos].Animations[index].Interval = mAnimInterval;
				mSprites3D[mWavePos].Restart();
			}
		}
	}
	
	private void UpdateAnimation(int pos, int animIndex) {
		mSprites[pos].AnimationIndex = animIndex;
		// Ties the animation's frame interval to the current wave speed before restarting it.
		mSprites[pos].Animations[animIndex].Interval = mAnimInterval;
		mSprites[pos].Restart();
	}
	
	private void UpdateAnimationAll(int animIndex) {
		bool myself = true;
		// On waves 9 and 11 the player joins only if it performed the preceding animation, e.g.
		// the right swipe that plays 8 on wave 8.
		if (mWaveCount == 9 || mWaveCount == 11) {
			if (mSprites[MyselfIndex].AnimationIndex != mWaveCount - 1) {
				myself = false;
			}
		}
		for (int i = 0; i < PeopleCount; i++) {
			if (i == MyselfIndex && !myself) {
				continue;
			}
			
			mSprites[i].AnimationIndex = animIndex;
			mSprites[i].Restart();
		}
	}
	
	private void UpdateAnimationAllEndless(int animIndex) {
		bool myself = true;
		// Animations 9 and 11 end dances 8 and 10; the player joins only if it performed that
		// dance.
		if (animIndex == 9 || animIndex == 11) {
			if (mSprites[MyselfIndex].AnimationIndex != animIndex - 1) {
				myself = false;
			}
		}
		for (int i = 0; i < PeopleCount; i++) {
			if (i == MyselfIndex && !myself) {
				continue;
			}
			
			UpdateAnimation(i, animIndex);
		}
	}
	
	private void CreateHatAndThrow(int index) {
		GameObject hat;
		if (index != MyselfIndex) {
			hat = CommandManager.CreateKyObject("hat", "waveex/waveex_02");
		} else
			hat = CommandManager.CreateKyObject("hat_omae", "waveex/waveex_07");
		
		KyUtil.SetVisibleWithChildren(hat, true);
		var pos = mObjects[index].transform.position;
		// The hat starts at (-22, +19) from its owner and drifts 280 left and 40 up over 4 s of
		// script time.
		pos.x -= 22;
		pos.y += 19;
		
		hat.transform.position = pos;
		var translater = hat.AddComponent<KyTranslater>();
		translater.DeltaX = -280;
		translater.DeltaY = 40;
		translater.Duration = 4f;
		translater.UseScriptTime = true;
		
		// Only endless mode keeps hats, so SetupDanceWave(false) can destroy them.
		if (EndlessMode) {
			mHatObjects[index] = hat;
		}
	}
	
	private void UpdateCharactersPosition(int deltaX, int deltaY) {
		// Moves only the characters; ground pieces stay where they are.
		foreach (var obj in mObjects) {
			var pos = obj.transform.position;
			pos.x += deltaX;
			pos.y += deltaY;
			obj.transform.position = pos;
		}
	}
	
	private void AddTouchActions() {
		// Three slide gestures of 12 units, up, left and right; AutoDestroy false keeps them
		// active for the whole game.
		var up = new GameObject("touchUp");
		var upAction = up.AddComponent<KyTriggerTouchAction>();
		upAction.Action = KyTriggerTouchAction.ActionType.Slide;
		upAction.Direction = new Vector3(0, 12, 0);
		upAction.Trigger += OnTriggerUp;
		upAction.AutoDestroy = false;
		up.transform.parent = CommandManager.RootObject.transform;
		
		var left = new GameObject("touchLeft");
		var leftAction = left.AddComponent<KyTriggerTouchAction>();
		leftAction.Action = KyTriggerTouchAction.ActionType.Slide;
		leftAction.Direction = new Vector3(-12, 0, 0);
		leftAction.Trigger += OnTriggerLeft;
		leftAction.AutoDestroy = false;
		left.transform.parent = CommandManager.RootObject.transform;
		
		var right = new GameObject("touchRight");
		var rightAction = right.AddComponent<KyTriggerTouchAction>();
		rightAction.Action = KyTriggerTouchAction.ActionType.Slide;
		rightAction.Direction = new Vector3(12, 0, 0);
		rightAction.Trigger += OnTriggerRight;
		rightAction.AutoDestroy = false;
		right.transform.parent = CommandManager.RootObject.transform;
		
		mTouchActions = new GameObject[3];
		mTouchActions[0] = up;
		mTouchActions[1] = left;
		mTouchActions[2] = right;
	}
	
	private void removeTouchActions() {
		foreach (var action in mTouchActions) {
			Destroy(action);
		}
	}
	
	private void OnTriggerUp(object sender, EventArgs args) {
		mEventTrigger = true;
		mEventType = EventType.UP;
	}
	
	private void OnTriggerLeft(object sender, EventArgs args) {
		// In normal mode side swipes are ignored during the first two waves.
		if (EndlessMode || mWaveCount >= 3) {
			mEventTrigger = true;
			mEventType = EventType.LEFT;
		}
	}
	
	private void OnTriggerRight(object sender, EventArgs args) {
		if (EndlessMode || mWaveCount >= 3) {
			mEventTrigger = true;
			mEventType = EventType.RIGHT;
		}
	}
	
	private void ProcessOmae() {
		if (mEventTrigger) {
			mEventTrigger = false;
			var animIndex = 0;
			// Any swipe is consumed here, but it is ignored while the player's animation still
			// runs or after a locking action.
			if (mSprites[MyselfIndex].AnimRunning || mNoMoreAction) {
				return;
			}
			
			// Maps the swipe to an animation by wave number: up gives 1, 2 or 4, left gives 5, 6
			// or 10, right gives 3 or 8.
			if (mEventType == EventType.UP) {
				if (mWaveCount == 1) {
					animIndex = 1;
				} else if (mWaveCount == 2) {
					// The first up swipe on wave 2 plays 2 and later ones play 4; left on wave 5
					// behaves the same with 5 then 6.
					if (mActionDone == false) {
						animIndex = 2;
						mActionDone = true;
					} else {
						animIndex = 4;
					}
				} else {
					animIndex = 4;
				}
			} else if (mEventType == EventType.LEFT) {
				if (mWaveCount == 5) {
					if (mActionDone == false) {
						animIndex = 5;
						mActionDone = true;
						CreateHatAndThrow(MyselfIndex);
					} else {
						animIndex = 6;
					}
				} else if (mWaveCount == 10) {
					animIndex = 10;
					// Waves 10 and 8 lock further input after their special move.
					mNoMoreAction = true;
				} else {
					animIndex = 6;
				}
			} else if (mEventType == EventType.RIGHT) {
				if (mWaveCount == 8) {
					animIndex = 8;
					mNoMoreAction = true;
				} else {
					animIndex = 3;
				}
			} else {
				return;
			}
			
			KyAudioManager.Instance.PlayOneShot("vo_fhou");

			mSprites[MyselfIndex].AnimationIndex = animIndex;
			mSprites[MyselfIndex].Restart();
			Evaluate(animIndex);
		}
	}
	
	private void Evaluate(int animIndex) {
		var delta = mWavePos - MyselfIndex;
		DebugUtil.Log("## delta=" + delta);
		
		// Succeeds only when the chosen animation equals the wave number and the front is within
		// one person, e.g. a right swipe (3) on wave 3 with the front at 8.
		if (-1 <= delta && delta <= 1 && mWaveCount == animIndex) {
			mEvaluated = true;
			return;
		}
		// Wrong or mistimed actions count as misses in mCurrentScore.
		mCurrentScore++;
	}
	
	private void CheckScore() {
		// One miss cancels the wave even if a correct action was also made; each clean wave adds
		// 1.
		if (mCurrentScore > 0) {
			mEvaluated = false;
		}
		if (mEvaluated) {
			mScore++;
		}
		mCurrentScore = 0;
	}
	
	private void ProcessOmaeEndless() {
		if (mEventTrigger) {
			mEventTrigger = false;
			// Starts from the wave's animation; a matching swipe must play it.
			var animIndex = mAnimIndex;
			if (mSprites[MyselfIndex].AnimRunning) {
				return;
			}
			
			// In a jump wave the first action locks input; the next swipe unlocks once to play the
			// second jump, animation 13.
			if (mJumpAnimation && mNoMoreAction) {
				animIndex = mSecondAnimIndex;
				mNoMoreAction = false;
			}
			
			if (mNoMoreAction) {
				return;
			}
			
			// Valid pairs: up for 1, 2, 4 and 13; left for 5, 6 and 10; right for 3 and 8. Others
			// are ignored without penalty.
			if (mEventType == EventType.UP) {
				if (animIndex == 1 ||
					animIndex == 2 ||
					animIndex == 4 ||
					animIndex == 13) {
				} else {
					animIndex = 0;
				}
			} else if (mEventType == EventType.LEFT) {
				if (animIndex == 5) {
					CreateHatAndThrow(MyselfIndex);
				} else if (animIndex != 6 && animIndex != 10) {
					animIndex = 0;
				}
			} else if (mEventType == EventType.RIGHT) {
				if (animIndex != 3 && animIndex != 8) {
					animIndex = 0;
				}
			} else {
				return;
			}
			
			if (animIndex == 0) {
				return;
			}
			
			// A counted action locks input for the rest of the wave.
			mNoMoreAction = true;
			KyAudioManager.Instance.PlayOneShot("vo_fhou");

			UpdateAnimation(MyselfIndex, animIndex);
			if (mVolleyBallFalling) {
				var posY = mObjects[MyselfIndex].transform.position.y;
				// Hitting the ball scores a flat 60 instead of timing by distance.
				if (mVolleyBall.TossVolleyBall(posY)) {
					mEvaluated = true;
					mCurrentScore = 60;
				}
				mVolleyBallFalling = false;
			} else if (mJumpAnimation && animIndex == mSecondAnimIndex) {
				// The second jump is judged against the second front and adjusts the first jump's
				// points.
				EvaluateSecond();
			} else {
				EvaluateEndless();
				// The first jump stays unevaluated until the second jump succeeds, so skipping it
				// fails the wave.
				if (mJumpAnimation) {
					// 時間差で詐欺となるプレイをここで弾く
					mEvaluated = false;
				}
			}
		}
	}
	
	private void ProcessOmae3DWave() {
		if (mEventTrigger) {
			mEventTrigger = false;
			// The 3D wave accepts only an up swipe, once, and always plays the success motion in
			// slot 2.
			if (mSprites3D[2].AnimRunning || mNoMoreAction) {
				return;
			}
			
			if (mEventType == EventType.UP) {
			} else {
				return;
			}
			mNoMoreAction = true;
			KyAudioManager.Instance.PlayOneShot("vo_fhou");

			int animIndex = 2 + m3DWaveCount; // success motion animation
			mSprites3D[2].AnimationIndex = animIndex;
			mSprites3D[2].Animations[animIndex].Interval = mAnimInterval;
			mSprites3D[2].Restart();
			
			mEvaluated = true;
			// Points by distance to slot 2: 0 gives 60, 1 gives 50, 2 gives 40.
			var delta = mWavePos - 2;
			if (delta == 0) {
				mCurrentScore = 60;
			} else if (-1 <= delta && delta <= 1) {
				mCurrentScore = 50;
			} else if (-2 <= delta && delta <= 2) {
				mCurrentScore = 40;
			} else {
				mEvaluated = false;
				mCurrentScore = 0;
			}
		}
	}
	
	private void EvaluateEndless() {
		// Points fall by 10 per person of distance: 0 gives 60, 2 gives 40, 4 gives 20, 5 or more
		// fails with 0. For example, a front at 9 with MyselfIndex 7 scores 40.
		var delta = mWavePos - MyselfIndex;
		DebugUtil.Log("## delta=" + delta);
		
		mEvaluated = true;
		if (delta == 0) {
			mCurrentScore = 60;
		} else if (-1 <= delta && delta <= 1) {
			mCurrentScore = 50;
		} else if (-2 <= delta && delta <= 2) {
			mCurrentScore = 40;
		} else if (-3 <= delta && delta <= 3) {
			mCurrentScore = 30;
		} else if (-4 <= delta && delta <= 4) {
			mCurrentScore = 20;
		} else {
			mEvaluated = false;
			mCurrentScore = 0;
		}
	}
	
	private void EvaluateSecond() {
		// Skipped when the first jump earned nothing, leaving the wave unevaluated.
		if (mCurrentScore != 0) {
			var delta = mSecondWavePos - MyselfIndex;
			DebugUtil.Log("## delta second=" + delta);
			
			// The first jump's points stay for an exact second jump, lose 10 within two people and
			// 20 within four, e.g. 50 becomes 30 at distance 3.
			if (delta == 0) {
				// no more evaluate
				mEvaluated = true;
			} else if (-2 <= delta && delta <= 2) {
				mCurrentScore -= 10;
				mEvaluated = true;
			} else if (-4 <= delta && delta <= 4) {
				mCurrentScore -= 20;
				mEvaluated = true;
			} else {
				mEvaluated = false;
				mCurrentScore = 0;
			}
		}
	}
	
	private void CheckScoreEndless() {
		// A successful wave adds its points; any other wave costs a life and updates the lives
		// display.
		if (mEvaluated) {
			mScore += mCurrentScore;
		} else {
			mLiveCount--;
			DebugUtil.Log("## mLiveCount=" + mLiveCount);
			var live = KyUtil.GetComponentInChild<KyWaveExLive>(gameObject, "live");
			live.LiveNumber = mLiveCount;
		}
	}
	
	private void UpdateScoreText() {
		var obj = KyUtil.GetComponentInChild<KySpriteNumber2>(gameObject, "score");
		obj.Number = mScore;
		obj.Update();
	}
	
	private void ShowNormalHitoObjects() {
		foreach (var obj in mObjects) {
			KyUtil.SetVisibleWithChildren(obj, true);
		}
	}
	
	private void ShowGroundObjects() {
		foreach (var obj in mGrounds) {
			KyUtil.SetVisibleWithChildren(obj, true);
		}
	}
	
	private void HideNormalHitoObjects() {
		foreach (var obj in mObjects) {
			KyUtil.SetVisibleWithChildren(obj, false);
		}
	}
	
	private void HideGroundObjects() {
		foreach (var ground in mGrounds) {
			KyUtil.SetVisibleWithChildren(ground, false);
		}
	}
	
	private void SetHitosMeshAlpha(float alpha) {
		// Changes the vertex colour alpha of every person except the player.
		for (int i = 0; i < PeopleCount; i++) {
			if (i == MyselfIndex) {
				continue;
			}
			var mesh = mObjects[i].GetComponent<MeshFilter>().mesh;
			var colors = mesh.colors;
			for (int j = 0; j < colors.Length; j++) {
				colors[j].a = alpha;
			}
			mesh.colors = colors;
		}
	}
}
