/*
 * Runs a timed shooting-star minigame: Start finds the sibling objects, sets which are shown and
 * starts looping music, and UpdateCore hands each update to a state manager set to StateCheckDir.
 * That one state moves omae diagonally, turns short taps into SpeedDown calls, and steps a
 * numbered sequence that shows and hides message boxes while counting them in pray. Each ending
 * writes the "result" variable and calls CommandManager.MoveFrame. DropStar, called from outside,
 * switches omae to a fall and to a separate ending. IsDrop, IsSuccess, IsInputAction, pray and
 * mState.Sequence are the state these paths share.
 */
using UnityEngine;

public class KyShootingStar2 : KyScriptObject
{
    /// <summary>
    /// Moving object: its x position past 295 can end the scene, and once IsDrop is set it only
    /// falls.
    /// </summary>
    private GameObject mOmae = null;
    /// <summary>
    /// Shown at start, then swapped for hito1 at step 20 or 25, or for hito2 in the ending reached
    /// with pray at 3.
    /// </summary>
    private GameObject mHito_0 = null;
    private GameObject mHito_1 = null;
    private GameObject mHito_2 = null;
    private GameObject mTextBox = null;
    private GameObject mMoji_0 = null;
    private GameObject mMoji_1 = null;
    /// <summary>
    /// Time spent in the current timed step; every step from 0 to 8 resets it to exactly 0.0f, and
    /// the next step reads that zero as its first update.
    /// </summary>
    private float mTime = 0;
    /// <summary>
    /// Fall speed, kept as an int and lowered by 20 each update, so the fall speeds up: 0, -20, -40
    /// and so on units per second.
    /// </summary>
    private int mDrop = 0;
    /// <summary>
    /// Counts how often moji1 has been shown (steps 3, 5 and 7), from 0 to 3; it chooses the result
    /// value.
    /// </summary>
    private int pray = 0;
    private bool IsDrop = false;
    private bool IsSuccess = false;
    /// <summary>
    /// Set by SpeedDown or SpeedUp and never cleared; when omae crosses x 295 it decides whether
    /// the result comes from pray or is 0.
    /// </summary>
    private bool IsInputAction = false;

    /// <summary>
    /// Lets a TouchUp count as a tap only after a TouchDown was seen; mElapsedTime adds up the hold
    /// time in seconds.
    /// </summary>
    private bool IsTouchDown = false;
    private float mElapsedTime = 0.0f;

    /// <summary>
    /// Filled from siblings star0 to star4 in Start and shown together only in the ending reached
    /// with pray at 3.
    /// </summary>
    private GameObject[] mStar = new GameObject[5];
    /// <summary>
    /// Speed of omae in units per second, scaled by DeltaTime. SpeedDown and SpeedUp scale both
    /// axes by the same factor, so the direction does not change.
    /// </summary>
    float mXSpeed = 45.0f;
    float mYSpeed = -30.0f;
    private KyInputDrag mInput = new KyInputDrag();
    private KyStateManager mState = new KyStateManager();

    protected override void Start()
    {
        base.Start();

        mOmae = KyUtil.FindSibling(this.gameObject, "omae");
        KyUtil.SetVisibleWithChildren(mOmae, true);

        mHito_0 = KyUtil.FindSibling(this.gameObject, "hito0");
        KyUtil.SetVisibleWithChildren(mHito_0, true);

        mHito_1 = KyUtil.FindSibling(this.gameObject, "hito1");
        KyUtil.SetVisibleWithChildren(mHito_1, false);

        mHito_2 = KyUtil.FindSibling(this.gameObject, "hito2");
        KyUtil.SetVisibleWithChildren(mHito_2, false);

        mTextBox = KyUtil.FindSibling(this.gameObject, "TextBox");
        KyUtil.SetVisibleWithChildren(mTextBox, false);

        mMoji_0 = KyUtil.FindSibling(this.gameObject, "moji0");
        KyUtil.SetVisibleWithChildren(mMoji_0, false);

        mMoji_1 = KyUtil.FindSibling(this.gameObject, "moji1");
        KyUtil.SetVisibleWithChildren(mMoji_1, false);

        for (int i = 0; i < 5; i++) {
            mStar[i] = KyUtil.FindSibling(this.gameObject, "star" + i);
            KyUtil.SetVisibleWithChildren(mStar[i], false);
        }

        // Looping music. Each ending stops it before its one-shot sound, except the step 21 path
        // when pray is 3.
        KyAudioManager.Instance.Play("bgm_rhythm", true);

        mTime = 0;
        mState.ChangeState(StateCheckDir);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    int StateCheckDir()
    {
        // In preview mode input is not polled, so the last InputState is kept.
        if (!CommandManager.PreviewMode) {
            this.mInput.Update();
        }
            
        if(this.mInput.InputState == KyInputDrag.State.TouchDown ){
            IsTouchDown = true;

            mElapsedTime += this.DeltaTime;
        } else if(mInput.InputState == KyInputDrag.State.TouchUp && IsTouchDown) {
            IsTouchDown = false;

            // A press released within 0.2 s counts as a tap; a longer hold is ignored but still
            // resets the timer.
            if(mElapsedTime <= 0.2f) {
                this.SpeedDown();
            } 

            mElapsedTime = 0;
        }

        if (IsDrop == false) {
            mOmae.transform.Translate(new Vector3(mXSpeed, mYSpeed, 0) * this.DeltaTime);
        } else {
            mOmae.transform.Translate(new Vector3(0.0f, mDrop, 0) * this.DeltaTime);
            mDrop -= 20;
        }

        // Both ending checks run only during steps 0 to 9. Steps 20 and above skip them, so a
        // dropped star cannot end the scene here.
        if (mState.Sequence < 10) {
            // IsSuccess is set on the first update of step 8. On the next update this branch fires
            // with pray at 3 and jumps to sequence 100, which no step branch handles, so the timed
            // wait of step 8 never runs out.
            if (pray == 3 && IsSuccess == true) {
                KyAudioManager.Instance.Stop();

                CommandManager.SetVariable("result", 0);

                KyAudioManager.Instance.PlayOneShot ("jgl_disappointed1");

                KyUtil.SetVisibleWithChildren(mTextBox, false);
                KyUtil.SetVisibleWithChildren(mMoji_0, false);
                KyUtil.SetVisibleWithChildren(mMoji_1, false);
                KyUtil.SetVisibleWithChildren(mHito_0, false);
                KyUtil.SetVisibleWithChildren(mHito_1, false);
                KyUtil.SetVisibleWithChildren(mHito_2, true);

                KyUtil.SetVisibleWithChildren(mStar[0], true);
                KyUtil.SetVisibleWithChildren(mStar[1], true);
                KyUtil.SetVisibleWithChildren(mStar[2], true);
                KyUtil.SetVisibleWithChildren(mStar[3], true);
                KyUtil.SetVisibleWithChildren(mStar[4], true);

                CommandManager.MoveFrame(4000, 1);

                this.mState.Sequence = 100;
            }
            else if (mOmae.transform.localPosition.x > 295.0f && pray < 3) {
                if (IsInputAction == true) {
                    if (pray == 0) {
                        CommandManager.SetVariable("result", 3);
                        this.mState.Sequence = 25;

                        CommandManager.MoveFrame(4000, 1);
                    }
                    else if (pray == 1) {
                        CommandManager.SetVariable("result", 2);
                        this.mState.Sequence = 25;

                        CommandManager.MoveFrame(4000, 1);
                    }
                    else if (pray == 2) {
                        CommandManager.SetVariable("result", 1);
                        this.mState.Sequence = 25;

                        CommandManager.MoveFrame(4000, 1);
                    }
                }
                else {
                    CommandManager.SetVariable("result", 0);
                    this.mState.Sequence = 25;

                    CommandManager.MoveFrame(4000, 1);
                }
            }
        }

        // Each of steps 0 to 8 lasts while mTime <= 1.666, about 100 updates at 60 per second. It
        // then resets mTime and moves to the next step.
        if(this.mState.Sequence == 0) {
            if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 1) {
            // mTime == 0.0f marks the step's first update, so its show, hide and pray++ actions
            // run once. This needs DeltaTime above zero to move mTime off zero.
            if(mTime == 0.0f) {
                KyUtil.SetVisibleWithChildren(mTextBox, true);
                KyUtil.SetVisibleWithChildren(mMoji_0, true);
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 2) {
            if(mTime == 0.0f) {
                KyUtil.SetVisibleWithChildren(mTextBox, false);
                KyUtil.SetVisibleWithChildren(mMoji_0, false);
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 3) {
            if(mTime == 0.0f) {
                KyUtil.SetVisibleWithChildren(mTextBox, true);
                KyUtil.SetVisibleWithChildren(mMoji_1, true);
                // First of three increments, at steps 3, 5 and 7, so step 8 starts with pray at 3.
                pray++;
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 4) {
            if(mTime == 0.0f) {
                KyUtil.SetVisibleWithChildren(mTextBox, false);
                KyUtil.SetVisibleWithChildren(mMoji_1, false);
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 5) {
            if(mTime == 0.0f) {
                KyUtil.SetVisibleWithChildren(mTextBox, true);
                KyUtil.SetVisibleWithChildren(mMoji_1, true);
                pray++;
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 6) {
            if(mTime == 0.0f) {
                KyUtil.SetVisibleWithChildren(mTextBox, false);
                KyUtil.SetVisibleWithChildren(mMoji_1, false);
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 7) {
            if(mTime == 0.0f) {
                KyUtil.SetVisibleWithChildren(mTextBox, true);
                KyUtil.SetVisibleWithChildren(mMoji_1, true);
                pray++;
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 8) {
            if(mTime == 0.0f) {
                IsSuccess = true;
                KyUtil.SetVisibleWithChildren(mTextBox, false);
                KyUtil.SetVisibleWithChildren(mMoji_1, false);
                this.mTime += this.DeltaTime;
            } else if(this.mTime <= 1.666f){
                this.mTime += this.DeltaTime;
            }else{
                mTime = 0.0f;
                this.mState.Sequence++;
            }
        } else if(this.mState.Sequence == 20) {
            // Reached only through DropStar. It hides the messages, swaps hito0 for hito1 and
            // moves on to step 21 at the next update.
            KyUtil.SetVisibleWithChildren(mTextBox, false);
            KyUtil.SetVisibleWithChildren(mMoji_0, false);
            KyUtil.SetVisibleWithChildren(mMoji_1, false);
            KyUtil.SetVisibleWithChildren(mHito_0, false);
            KyUtil.SetVisibleWithChildren(mHito_1, true);
            this.mState.Sequence++;
        } else if(this.mState.Sequence == 21) {

            // Same mapping as the x 295 ending, 3 minus pray, but pray 3 gives 0 without stopping
            // the music or playing a sound.
            if (pray == 0)
            {
                CommandManager.SetVariable("result", 3);
                KyAudioManager.Instance.Stop();
                KyAudioManager.Instance.PlayOneShot("jgl_fun");
            }
            else if (pray == 1)
            {
                CommandManager.SetVariable("result", 2);
                KyAudioManager.Instance.Stop();
                KyAudioManager.Instance.PlayOneShot("jgl_fun");
            }
            else if (pray == 2)
            {
                CommandManager.SetVariable("result", 1);
                KyAudioManager.Instance.Stop();
                KyAudioManager.Instance.PlayOneShot("jgl_fun");
            }
            else if (pray == 3)
            {
                CommandManager.SetVariable("result", 0);
            }


            CommandManager.MoveFrame(4000, 1);
            // Step 22 has no branch, so from here on only motion and input continue.
            this.mState.Sequence++;
        } else if(this.mState.Sequence == 25) {

            // Reached from the x 295 check. It plays jgl_fun even when the result is 0, then stops
            // at step 26, which no branch handles.
            KyAudioManager.Instance.Stop();

            KyAudioManager.Instance.PlayOneShot("jgl_fun");

            KyUtil.SetVisibleWithChildren(mTextBox, false);
            KyUtil.SetVisibleWithChildren(mMoji_0, false);
            KyUtil.SetVisibleWithChildren(mMoji_1, false);
            KyUtil.SetVisibleWithChildren(mHito_0, false);
            KyUtil.SetVisibleWithChildren(mHito_1, true);
            this.mState.Sequence++;
        }
        return 0;
    }

    // Down the speed of the falling star
    public void SpeedDown(){
        DebugUtil.Log(" ##### SpeedDown funcation called");
        IsInputAction = true;

        // Slows only while mXSpeed is above 40. From the start, 45 becomes 39.15 and -30 becomes
        // -26.1, so later taps only set IsInputAction. After a SpeedUp, taps slow it again until
        // it drops below 40.
        if(mXSpeed > 40.0f) {
            mXSpeed *= 0.87f;
            mYSpeed *= 0.87f;
        }
    }

    // Up the speed of the falling star
    public void SpeedUp(){
        DebugUtil.Log(" &&&&& SpeedUp funcation called");
        IsInputAction = true;

        // No upper bound: two calls take 45 to 101.25.
        mXSpeed *= 1.5f;
        mYSpeed *= 1.5f;
    }

    public void DropStar() {
        // Polls input itself, with no preview-mode check.
        this.mInput.Update();

        // A drag whose horizontal change is under 7 units drops the star from any sequence and
        // starts the step 20 and 21 ending.
        if (Mathf.Abs(mInput.DeltaPosition.x) < 7.0f) {
            DebugUtil.Log(" @@@@@ DropDown funcation called");

            IsDrop = true;
            this.mState.Sequence = 20;
        }
    }
}
