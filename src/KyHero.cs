/*
 * Plays a timed scene in which the red, blue and yellow sprite sets each show a line in turn, then
 * act together, while the player can drag, swipe or hold on the "omae" sprite. mState.Sequence
 * picks the scene step, and TimeSequecne with the mTime timer picks the sub-step inside it. Each
 * frame, StateCheckDir first turns input into the IsDrag, IsSleep, IsYawn and IsTalk flags, then
 * lets those flags cut the scene short, set omae's pose and write "result", and finally advances
 * the timeline. Any of those actions during steps 0 to 2, or anything other than talking in step
 * 3, jumps to Sequence 5 with MoveFrame(5700, 1). Otherwise step 3 ends after ten seconds with
 * MoveFrame(6000, 1) and OmaeHide. Start must run first, because it looks up every sibling object
 * the state reads.
 */
using UnityEngine;

public class KyHero : KyScriptObject
{
    GameObject mOmae;
    GameObject mTextBox;
    GameObject mOmaeMoji;
    GameObject mHeroTextBox;
	/// <summary>
	/// mTime is the seconds spent in the current Sequence, and TimeSequecne is the sub-step inside
	/// it. Both reset when steps 0 to 2 finish.
	/// </summary>
	float mTime;
    int TimeSequecne;
    float mTalkTime;
    /// <summary>
    /// Time a still touch has been held; once it reaches 0.1666 the touch counts as a talk.
    /// </summary>
    float mTouchEval;

    bool IsTalk;
    bool IsYawn;
    bool IsSleep;
    bool IsDrag;
    bool IsAse;
    /// <summary>
    /// IsSuccess is set by talking during step 3, and IsFail by dragging, sleeping or yawning then.
    /// IsAse marks that step 3 has begun.
    /// </summary>
    bool IsSuccess;
    bool IsFail;
    bool IsAction;
    /// <summary>
    /// Rises by one for each line shown, up to four, and decides the talk result.
    /// </summary>
    int HeroLineCount;
    /// <summary>
    /// Set once a vertical swipe has been handled, so each touch causes at most one yawn or sleep
    /// change; TouchUp clears it.
    /// </summary>
    bool mNewSwipe;

    GameObject[] mYellow = new GameObject[5];
    GameObject[] mRed = new GameObject[5];
    GameObject[] mBlue = new GameObject[5];
    GameObject[] mMoji = new GameObject[5];
    /// <summary>
    /// mMoji holds yellow_moji, red_moji, blue_moji, appearance and kime_moji, in that order, so
    /// the index is not the colour order used by the arrays above.
    /// </summary>
    GameObject[] mEffect = new GameObject[2];

    KyInputDrag mInput = new KyInputDrag();
    KyStateManager mState = new KyStateManager();

    KyAudioElement elem;

    public KyHero()
    {

    }

	protected override void Start () {
        base.Start();

        elem = KyAudioManager.Instance.AudioElements[0];

		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mTextBox = KyUtil.FindSibling(gameObject, "textbox1");
        mOmaeMoji = KyUtil.FindSibling(gameObject, "omae_moji");
        KyUtil.SetVisibleWithChildren(mOmae, false);
        KyUtil.SetVisibleWithChildren(mTextBox, false);
        KyUtil.SetVisibleWithChildren(mOmaeMoji, false);

		mMoji[0] = KyUtil.FindSibling(gameObject, "yellow_moji");
		mMoji[1] = KyUtil.FindSibling(gameObject, "red_moji");
		mMoji[2] = KyUtil.FindSibling(gameObject, "blue_moji");
		mMoji[3] = KyUtil.FindSibling(gameObject, "appearance");
		mMoji[4] = KyUtil.FindSibling(gameObject, "kime_moji");

		for(int i = 0; i < 5; i++){
			mYellow[i] = KyUtil.FindSibling(gameObject, "yellow" + i.ToString() );
			mRed[i] = KyUtil.FindSibling(gameObject, "red" + i.ToString() );
			mBlue[i] = KyUtil.FindSibling(gameObject, "blue" + i.ToString() );
			KyUtil.SetVisibleWithChildren(mYellow[i], false);
			KyUtil.SetVisibleWithChildren(mRed[i], false);
			KyUtil.SetVisibleWithChildren(mBlue[i], false);

			// mMoji is filled before this loop, so all five text objects are hidden here as well.
			KyUtil.SetVisibleWithChildren(mMoji[i], false);
            
        }

        mEffect[0] = KyUtil.FindSibling(gameObject, "effect1");
        mEffect[1] = KyUtil.FindSibling(gameObject, "effect2");
        KyUtil.SetVisibleWithChildren(mEffect[0], false);
        KyUtil.SetVisibleWithChildren(mEffect[1], false);

        mHeroTextBox = KyUtil.FindSibling(gameObject, "textbox");
		KyUtil.SetVisibleWithChildren(mHeroTextBox, false);

		// Only frame 0 of each colour is visible at the start; the timeline replaces it later.
		KyUtil.SetVisibleWithChildren(mYellow[0], true);
		KyUtil.SetVisibleWithChildren(mRed[0], true);
		KyUtil.SetVisibleWithChildren(mBlue[0], true);

		mTime = 0.0f;
		mState.ChangeState(StateCheckDir);

        // In Yomanai mode the result starts at 1, and later poses switch it to 0, 2 or 3.
        if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
        {
			CommandManager.SetVariable("result", 1);
        }
	}

	protected override void UpdateCore(){
		mState.Execute();
	}

	int StateCheckDir(){
         if (CommandManager.PreviewMode == false) {
             mInput.Update();
         }

        // Gestures are ignored while a talk is playing, so a talk always runs its full time.
        if (mInput.InputState == KyInputDrag.State.TouchDown && IsTalk == false) {
			Vector3 delta = mInput.DeltaPosition;
			DebugUtil.Log("Delta Position.x : " + delta.x);
			DebugUtil.Log("Delta Position.y : " + delta.y);

			// A touch that moves less than 3 in each axis, with no other action and no swipe yet,
			// adds frame time. On the next frame past 0.1666, the else branch starts a talk and
			// clears the other flags.
			if(mTouchEval < 0.1666f && delta.x < 3 && delta.x > -3 && delta.y < 3 && delta.y > -3 && IsDrag == false && IsSleep == false && IsYawn == false && mNewSwipe == false){
				mTouchEval += DeltaTime;
			}
            else if( mTouchEval >= 0.1666f){
				IsTalk = true;
				IsSleep = false;
				IsYawn = false;
				IsDrag = false;
			}

			// A sideways delta over 5 that is larger than the vertical one starts a drag, and an
			// active drag keeps following delta.x. Drag only moves omae while it is neither
			// sleeping nor yawning, and it always writes result 0.
			if(((delta.x > 5 || delta.x < -5) && System.Math.Abs(delta.x) > System.Math.Abs(delta.y)) || IsDrag == true){
				if(IsSleep == false && IsYawn == false){
					IsDrag = true;
					CommandManager.SetVariable("result", 0);
					mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
					mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x + delta.x, mOmae.transform.localPosition.y, mOmae.transform.localPosition.z);
				}
			}
			// An upward swipe over 30 starts a yawn or wakes a sleeper. A downward swipe under -30
			// starts sleep or ends a yawn. So a second swipe in the other direction undoes the
			// first rather than switching action.
			if(IsDrag == false && mNewSwipe == false){
				if(delta.y > 30 && IsSleep == false){
					IsYawn = true;
					mNewSwipe = true;
					mTouchEval = 0; 
				}
				else if(delta.y > 30 && IsSleep == true){
					IsSleep = false;
					mNewSwipe = true;
				}

				if(delta.y < -30 && IsYawn == false){
					IsSleep = true;
					mNewSwipe = true;
					mTouchEval = 0; 
				}
				else if(delta.y < -30 && IsYawn == true){
					IsYawn = false;
					mNewSwipe = true;
				}
			}
        }
		else if (mInput.InputState == KyInputDrag.State.TouchUp) {
			mTouchEval = 0;
            IsDrag = false;
            mNewSwipe = false;
        }

		if(IsTalk == true){
			if(IsDrag == true){
				DebugUtil.Log("IsDrag : " + IsDrag);
			}
			if(IsSleep == true){
				DebugUtil.Log("IsSleep : " + IsSleep);
			}
			if(IsYawn == true){
				DebugUtil.Log("IsYawn : " + IsYawn);
			}
		}

		if(mState.Sequence < 3 && (IsDrag || IsSleep || IsYawn || IsTalk) && IsAse == false){
			DebugUtil.Log("mState.Sequence : " + mState.Sequence);

			if(mState.Sequence == 0){
				DebugUtil.Log("Why not");
				Destroy(mMoji[1]);
			}
			else if(mState.Sequence == 1){
				Destroy(mMoji[2]);
			}
			else if(mState.Sequence == 2){
				Destroy(mMoji[0]);
			}
			Destroy(mHeroTextBox);
			Destroy(mMoji[3]);
			KyUtil.SetVisibleWithChildren(mRed[4], true);
			KyUtil.SetVisibleWithChildren(mBlue[4], true);
			KyUtil.SetVisibleWithChildren(mYellow[4], true);
			// Sequence 5 has no timeline block below, so the timed scene stops, and these checks
			// cannot fire again.
			mState.Sequence = 5;
			CommandManager.MoveFrame(5700, 1);
		}
		else if(mState.Sequence == 3 && IsFail == false && IsTalk == true){
			IsSuccess = true;
		}
		else if(mState.Sequence == 3 && (IsDrag || IsSleep || IsYawn)){
			IsFail = true;
			Destroy(mEffect[0]);
			Destroy(mEffect[1]);
			Destroy(mMoji[4]);
			KyUtil.SetVisibleWithChildren(mRed[4], true);
			KyUtil.SetVisibleWithChildren(mBlue[4], true);
			KyUtil.SetVisibleWithChildren(mYellow[4], true);
			mState.Sequence = 5;
			CommandManager.MoveFrame(5700, 1);
		}
			
		// With no action, omae stands at y -120 on frame 0. Drag is not handled here, because the
		// drag branch above already set its frame and position.
		if(IsDrag == false && IsSleep == false && IsYawn == false && IsTalk == false){
			mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -120, mOmae.transform.localPosition.z);
			mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
		}
		else if(IsDrag == false && IsSleep == false && IsYawn == true && IsTalk == false){
			CommandManager.SetVariable("result", 0);
            if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
				CommandManager.SetVariable("result", 2);
            }
			mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -120, mOmae.transform.localPosition.z);
			mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
		}
		else if(IsDrag == false && IsSleep == true && IsYawn == false && IsTalk == false){
			CommandManager.SetVariable("result", 0);
            if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
            {
				CommandManager.SetVariable("result", 3);
            }
			mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -165, mOmae.transform.localPosition.z);
			mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 4;
		}
		else if(IsDrag == false && IsSleep == false && IsYawn == false && IsTalk == true){
			// The first talk frame is the one with mTalkTime 0. It writes result as HeroLineCount
			// capped at 3 (0 in Yomanai), so after two lines the result is 2. It also places the
			// speech box and text above omae's current position.
			if(mTalkTime == 0.0f){
                if(HeroLineCount >= 3){
					CommandManager.SetVariable("result", 3);
				}
				else if (HeroLineCount >= 2){
					CommandManager.SetVariable("result", 2);
				}
				else if (HeroLineCount >= 1){
					CommandManager.SetVariable("result", 1);
				}
				else if (HeroLineCount >= 0){
					CommandManager.SetVariable("result", 0);
				}
                if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
                {
                    CommandManager.SetVariable("result", 0);
                }
                mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
				mTextBox.transform.localPosition = new Vector3(mOmae.transform.localPosition.x - 103, mOmae.transform.localPosition.y + 193, mTextBox.transform.localPosition.z);
				KyUtil.SetVisibleWithChildren(mTextBox, true);
				mOmaeMoji.transform.localPosition = new Vector3(mOmae.transform.localPosition.x - 107, mOmae.transform.localPosition.y + 210, mOmaeMoji.transform.localPosition.z);
				KyUtil.SetVisibleWithChildren(mOmaeMoji, true);

				mTalkTime += DeltaTime;
			}
			else if(mTalkTime >= 1.666f){
				IsTalk = false;
				mTalkTime = 0.0f;
				KyUtil.SetVisibleWithChildren(mTextBox, false);
				KyUtil.SetVisibleWithChildren(mOmaeMoji, false);
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0; 
			}
            else
            {
                mTalkTime += DeltaTime;
			}
		}

		// Steps 0, 1 and 2 use the same three sub-steps. At 0.8333 the colour's frame 1 replaces
		// frame 0 and frames 3 and 4 move. At 1.6666 the speech box, that colour's text and
		// appearance appear and HeroLineCount rises. At 3.3333 the timer resets and the next step
		// begins.
		if(mState.Sequence == 0){
			if(mTime >= 0.8333f && TimeSequecne == 0){
				KyUtil.SetVisibleWithChildren(mRed[1], true);
				Destroy(mRed[0]);
				mRed[3].transform.localPosition = new Vector3(-94, -98, 8.1f);
				mRed[4].transform.localPosition = new Vector3(-65, -62, 7.9f);
				TimeSequecne++;
				// A firing sub-step also adds frame time here, so mTime rises by DeltaTime on
				// every frame except the one that resets it.
				mTime += DeltaTime;
			}
			else if(mTime >= 1.6666f && TimeSequecne == 1){
				mHeroTextBox.transform.localPosition = new Vector3(-2, 87, 9);
				KyUtil.SetVisibleWithChildren(mHeroTextBox, true);
				KyUtil.SetVisibleWithChildren(mMoji[1], true);
				mMoji[3].transform.localPosition = new Vector3(80, 107, 8);
				KyUtil.SetVisibleWithChildren(mMoji[3], true);
				HeroLineCount++;
				TimeSequecne++;
				mTime += DeltaTime;
			}
			else if(mTime >= 3.3333f && TimeSequecne == 2){
				mTime = 0.0f;
				TimeSequecne = 0;
				mState.Sequence++;
				KyUtil.SetVisibleWithChildren(mMoji[3], false);
				KyUtil.SetVisibleWithChildren(mHeroTextBox, false);
				Destroy(mMoji[1]);
			}
			else{
				mTime += DeltaTime;
			}
		}
		else if(mState.Sequence == 1){
			if(mTime >= 0.8333f && TimeSequecne == 0){
				KyUtil.SetVisibleWithChildren(mBlue[1], true);
				Destroy(mBlue[0]);
				mBlue[3].transform.localPosition = new Vector3(-167, -117, 7.1f);
				mBlue[4].transform.localPosition = new Vector3(-138, -85, 6.9f);
				TimeSequecne++;
				mTime += DeltaTime;
			}
			else if(mTime >= 1.6666f && TimeSequecne == 1){
				mHeroTextBox.transform.localPosition = new Vector3(-71, 79, 9);
				KyUtil.SetVisibleWithChildren(mHeroTextBox, true);
				KyUtil.SetVisibleWithChildren(mMoji[2], true);
				mMoji[3].transform.localPosition = new Vector3(11, 99, 8);
				KyUtil.SetVisibleWithChildren(mMoji[3], true);
				HeroLineCount++;
				TimeSequecne++;
				mTime += DeltaTime;
			}
			else if(mTime >= 3.3333f && TimeSequecne == 2){
				mTime = 0.0f;
				TimeSequecne = 0;
				mState.Sequence++;
				KyUtil.SetVisibleWithChildren(mMoji[3], false);
				KyUtil.SetVisibleWithChildren(mHeroTextBox, false);
				Destroy(mMoji[2]);
			}
			else{
				mTime += DeltaTime;
			}
		}
		else if(mState.Sequence == 2){
			if(mTime >= 0.8333f && TimeSequecne == 0){
				KyUtil.SetVisibleWithChildren(mYellow[1], true);
				Destroy(mYellow[0]);
				mYellow[3].transform.localPosition = new Vector3(-32, -86, 9.1f);
				mYellow[4].transform.localPosition = new Vector3(0, -53, 8.9f);
				TimeSequecne++;
				mTime += DeltaTime;
			}
			else if(mTime >= 1.6666f && TimeSequecne == 1){
				mHeroTextBox.transform.localPosition = new Vector3(65, 87, 9);
				KyUtil.SetVisibleWithChildren(mHeroTextBox, true);
				KyUtil.SetVisibleWithChildren(mMoji[0], true);
				mMoji[3].transform.localPosition = new Vector3(147, 107, 8);
				KyUtil.SetVisibleWithChildren(mMoji[3], true);
				HeroLineCount++;
				TimeSequecne++;
				mTime += DeltaTime;
			}
			else if(mTime >= 3.3333f && TimeSequecne == 2){
				mTime = 0.0f;
				TimeSequecne = 0;
				mState.Sequence++;
				KyUtil.SetVisibleWithChildren(mMoji[3], false);
				KyUtil.SetVisibleWithChildren(mHeroTextBox, false);
				Destroy(mMoji[0]);
				// Appearance is used only for the three single lines, so it is destroyed after the
				// last one. The interruption branch above only destroys it while Sequence is below
				// 3.
				Destroy(mMoji[3]);
			}
			else{
				mTime += DeltaTime;
			}
		}
		else if(mState.Sequence == 3){
			// mTime is 0 on entry, so this runs on the first frame of step 3. It swaps all three
			// colours from frame 1 to frame 2, repositions frames 3 and 4, shows the effects and
			// kime_moji, and counts a fourth line.
			if(mTime >= 0.0f && TimeSequecne == 0){
                IsAse = true;
				KyUtil.SetVisibleWithChildren(mRed[2], true);
				KyUtil.SetVisibleWithChildren(mBlue[2], true);
				KyUtil.SetVisibleWithChildren(mYellow[2], true);
				Destroy(mRed[1]);
				Destroy(mBlue[1]);
				Destroy(mYellow[1]);
				mRed[3].transform.localPosition = new Vector3(-124, -80, 8.1f);
				mRed[4].transform.localPosition = new Vector3(-98, -43, 7.9f);
				mBlue[3].transform.localPosition = new Vector3(-200, -94, 7.1f);
				mBlue[4].transform.localPosition = new Vector3(-173, -59, 6.9f);
				mYellow[3].transform.localPosition = new Vector3(-49, -64, 9.1f);
				mYellow[4].transform.localPosition = new Vector3(-23, -28, 8.9f);
                KyUtil.SetVisibleWithChildren(mEffect[0], true);
                KyUtil.SetVisibleWithChildren(mEffect[1], true);
                KyUtil.SetVisibleWithChildren(mMoji[4], true);
                HeroLineCount++;
                TimeSequecne++;
            }
			else if(mTime >= 3.0f && TimeSequecne == 1){
                KyUtil.SetVisibleWithChildren(mEffect[0], false);
                KyUtil.SetVisibleWithChildren(mEffect[1], false);
                KyUtil.SetVisibleWithChildren(mMoji[4], false);
                TimeSequecne++;
			}
			else if(mTime >= 5.0f && TimeSequecne == 2){
                if(IsSuccess == false){
					IsAction = true;
					Destroy(mEffect[0]);
					Destroy(mEffect[1]);
					Destroy(mMoji[4]);
					KyUtil.SetVisibleWithChildren(mRed[4], true);
					KyUtil.SetVisibleWithChildren(mBlue[4], true);
					KyUtil.SetVisibleWithChildren(mYellow[4], true);
				}
				TimeSequecne++;
			}
			else if(mTime >= 10.0f && TimeSequecne == 3){
				CommandManager.MoveFrame(6000, 1);
				OmaeHide();
			}
			// Step 3 adds frame time once at the end, whatever sub-step fired, unlike steps 0 to
			// 2.
			mTime += DeltaTime;
		}
        return 0;
	}

	/// <summary>
	/// Replacing the state with null stops StateCheckDir, so input, poses and result writes all
	/// stop.
	/// </summary>
	public void OmaeHide(){
		mState.ChangeState(null);
	}
}
