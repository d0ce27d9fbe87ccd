/*
 * Runs a drag mini-game: the player slides a character sideways, and the timing sets a result
 * code. Start creates the character, the caption and arrow sprites and the student text box, with
 * all hidden except the first caption, then hands StateCheckDir to the state manager, which
 * UpdateCore runs every frame. StateCheckDir steps through numbered sequences on mElapsedTime
 * timers. Until sequence 3 ends, dragging moves the character within ±210 and tracks whether it is
 * off screen. If the character ends beyond ±200, the arrow captions play and a result from 1 to 3
 * is stored based on elapsed time; otherwise a dialogue plays and result 0 is stored. Both paths
 * then jump to frame 6000.
 */
using UnityEngine;

public class KyClass : KyScriptObject
{
    //生徒テキストBOX
    GameObject         mStudentTextBox;

    GameObject mOmae;
    GameObject mTextbox;
    /// <summary>
    /// These are the left-facing [0] and right-facing [1] text boxes. The code picks which one to
    /// show from the sign of the character's x.
    /// </summary>
    GameObject[] mOmaeTextBox = new GameObject[2];
    /// <summary>
    /// While true, the end of StateCheckDir reads drag input. It is cleared when sequence 3 times
    /// out, which freezes the character.
    /// </summary>
    bool mOmaeTextBoxState = true;
    /// <summary>
    /// While true, the text box is made to follow the character's side every frame. It is cleared
    /// after sequence 2, so later sequences set the boxes themselves.
    /// </summary>
    bool IsShowOmaeTextBox = true;

    /// <summary>
    /// Indices 0–3 are the arrows for the off-screen path, 4–7 are the captions for the stay path,
    /// and 8–10 are the opening captions.
    /// </summary>
    GameObject[] mMoji = new GameObject[11];

    //タッチしたかどうか
    bool IsTouch = false;

    /// <summary>
    /// Grows every frame while CheckReusltTime is true, starting from the first frame of
    /// StateCheckDir. Sequence 7 compares it with 4 and 6 seconds.
    /// </summary>
    float ResultTime = 0f;

    /// <summary>
    /// Starts true, so timing starts at once. It becomes false while the last dragged position is
    /// outside -199..199.
    /// </summary>
    bool CheckReusltTime = true;

    /// <summary>
    /// Set when the character comes back inside after being outside. This forces result 1.
    /// </summary>
    bool IsOutOnce = false;

    //シーケンス用経過時間
    float mElapsedTime;
    //操作用変数
    Vector3 delta;

    //カーソル操作用
    KyInputDrag mInput = new KyInputDrag();

    KyStateManager mState = new KyStateManager();

    public KyClass() { }

    protected override void Start()
    {
        base.Start();

        mOmae = CommandManager.CreateKyObject("omae", "class/omae");

        mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;  //0:左向き大きい / 1:右向き大きい /2:左向き小さい
        mOmae.transform.localPosition = new Vector3(0.0f, 40.0f, 4.0f);

        mOmaeTextBox[0] = KyUtil.FindSibling(gameObject, "omae_textbox1");
        mOmaeTextBox[1] = KyUtil.FindSibling(gameObject, "omae_textbox2");

        //最初は常に左向きに
        KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], false);

        //矢印用意
        //矢印 左
        mMoji[0] = CommandManager.CreateKyObject("moji0", "class/class_05_06");
        //矢印 右
        mMoji[1] = CommandManager.CreateKyObject("moji1", "class/class_05_05");
        //矢印 上
        mMoji[2] = CommandManager.CreateKyObject("moji2", "class/class_05_04");
        //矢印 下
        mMoji[3] = CommandManager.CreateKyObject("moji3", "class/class_05_03");
        //位置調整
        mMoji[0].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        mMoji[1].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        mMoji[2].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        mMoji[3].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        //非表示に
        KyUtil.SetVisibleWithChildren(mMoji[0], false);
        KyUtil.SetVisibleWithChildren(mMoji[1], false);
        KyUtil.SetVisibleWithChildren(mMoji[2], false);
        KyUtil.SetVisibleWithChildren(mMoji[3], false);
        //吹き出し　モブキャラ　先輩
        //吹き出し
        mMoji[4] = CommandManager.CreateKyObject("moji4", "class/class_08");
        //先輩
        mMoji[5] = CommandManager.CreateKyObject("moji5", "class/class_05_02");
        //吹き出し
        mMoji[6] = CommandManager.CreateKyObject("moji6", "class/class_09");
        //先輩
        mMoji[7] = CommandManager.CreateKyObject("moji7", "class/class_05_01");
        mMoji[4].transform.localPosition = new Vector3(-170f, 55f, 0.0f);
        mMoji[5].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        mMoji[6].transform.localPosition = new Vector3(-170f, 55f, 0.0f);
        mMoji[7].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        KyUtil.SetVisibleWithChildren(mMoji[4], false);
        KyUtil.SetVisibleWithChildren(mMoji[5], false);
        KyUtil.SetVisibleWithChildren(mMoji[6], false);
        KyUtil.SetVisibleWithChildren(mMoji[7], false);
        //その他
        mMoji[8] = CommandManager.CreateKyObject("moji8", "class/class_05_09");
        mMoji[9] = CommandManager.CreateKyObject("moji9", "class/class_05_08");
        mMoji[10] = CommandManager.CreateKyObject("moji10", "class/class_05_07");
        mMoji[8].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        mMoji[9].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        mMoji[10].transform.localPosition = new Vector3(0.0f, 200.0f, 2.0f);
        KyUtil.SetVisibleWithChildren(mMoji[10], false);
        KyUtil.SetVisibleWithChildren(mMoji[9], false);
        // Only the first opening caption starts visible.
        KyUtil.SetVisibleWithChildren(mMoji[8], true);

        //生徒テキストBOX
        mStudentTextBox = CommandManager.CreateKyObject("hitoBox", "class/class_07");
        KyUtil.SetVisibleWithChildren(mStudentTextBox, false);
        mStudentTextBox.transform.localPosition = new Vector3(-161.0f, 50.0f, 1.0f);

        mState.ChangeState(StateCheckDir);
    }

    protected override void UpdateCore()
    {
        mState.Execute();
    }

    /// <summary>
    /// あなたは
    /// </summary>
    /// <returns></returns>
    private int StateCheckDir()
    {
        mElapsedTime += DeltaTime;

        if (CheckReusltTime == true)
        {
            ResultTime += DeltaTime;
        }
        
        // Sequences 0–2 swap the opening captions. Each timer is zeroed after passing its
        // threshold, so the one-frame overshoot is dropped.
        if (mState.Sequence == 0)
        {
            if (mElapsedTime >  1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[8], false);
                KyUtil.SetVisibleWithChildren(mMoji[9], true);
                mElapsedTime = 0;
                mState.Sequence += 1;

            }
        }
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[9], false);
                KyUtil.SetVisibleWithChildren(mMoji[10], true);
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[10], false);

                KyUtil.SetVisibleWithChildren(mOmaeTextBox[0], false);	            //対象者テキストBOX 左向き
                KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], false);	            //対象者テキストBOX 右向き

                IsShowOmaeTextBox = false;
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 3)
        {
            // After 4 s, sequence 3 locks input, sets the small pose at y -55 and stops audio.
            // Beyond ±200 the run goes to the arrows (sequence 4); otherwise it goes to the
            // dialogue (sequence 10).
            if (mElapsedTime > 4.0f)
            {
                mElapsedTime = 0;

                mOmaeTextBoxState = false;

                mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2;  //0:左向き大きい / 1:右向き大きい /2:左向き小さい
                mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -55.0f, mOmae.transform.localPosition.z);
                KyAudioManager.Instance.StopAll();

                //やり直し判定
                if (mOmae.transform.localPosition.x > 200.0f || mOmae.transform.localPosition.x < -200.0f)
                {
                    mState.Sequence = 4;
                }
                else
                {
                    mState.Sequence = 10;
                }
            }
        }
        else if (mState.Sequence == 4)
        {
            // The arrow captions 0–3 run in turn, with the text box on the character's side. The
            // visibility calls repeat each frame until the timer expires.
            if ( mOmae.transform.localPosition.x > 0.0f )
			{
				KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], true);	            //対象者テキストBOX 右向き
			}
			else
			{
				KyUtil.SetVisibleWithChildren(mOmaeTextBox[0], true);               //対象者テキストBOX 左向き
			}
            KyUtil.SetVisibleWithChildren(mMoji[0], true);
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[0], false);
                KyUtil.SetVisibleWithChildren(mMoji[1], true);
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[1], false);
                KyUtil.SetVisibleWithChildren(mMoji[2], true);
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 6)
        {
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mMoji[2], false);
                KyUtil.SetVisibleWithChildren(mMoji[3], true);
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 7)
        {
            if (mElapsedTime > 2.0f)
            {
                // The opening captions take over 4.5 s and ResultTime counts from the start.
                // Leaving at 3.0 s and staying out gives result 3; leaving at 5.0 s gives 2.
                // Coming back inside even once gives 1.
                if (ResultTime < 4 && !IsOutOnce)
                {
                    //結果演出１
                    CommandManager.SetVariable("result", 3f);

                }
                else if (ResultTime < 6 && !IsOutOnce)
                {
                    //結果演出２
                    CommandManager.SetVariable("result", 2f);

                }
                else
                {
                    //結果演出
                    CommandManager.SetVariable("result", 1f);

                }
				
                mState.ChangeState(null);
                CommandManager.MoveFrame(6000, 1);
            }
        }
        else if (mState.Sequence == 10)
        {
            // Sequences 10–13 alternate the student box (captions 4 and 6) with the character's
            // box (captions 5 and 7). Result 0 is stored 2 s into the last one.
            KyUtil.SetVisibleWithChildren(mStudentTextBox, true);
            KyUtil.SetVisibleWithChildren(mMoji[4], true);
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mStudentTextBox, false);
                KyUtil.SetVisibleWithChildren(mMoji[4], false);
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 11)
        {
            if (mOmae.transform.localPosition.x > 0.0f)
			{
				KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], true);	            //対象者テキストBOX 右向き
			}
			else
			{
				KyUtil.SetVisibleWithChildren(mOmaeTextBox[0], true);               //対象者テキストBOX 左向き
			}
            KyUtil.SetVisibleWithChildren(mMoji[5], true);
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mOmaeTextBox[0], false);	            //対象者テキストBOX 左向き
                KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], false);	            //対象者テキストBOX 右向き
                KyUtil.SetVisibleWithChildren(mMoji[5], false);
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 12)
        {
            KyUtil.SetVisibleWithChildren(mStudentTextBox, true);
            KyUtil.SetVisibleWithChildren(mMoji[6], true);
            if (mElapsedTime > 1.5f)
            {
                KyUtil.SetVisibleWithChildren(mStudentTextBox, false);
                KyUtil.SetVisibleWithChildren(mMoji[6], false);
                mElapsedTime = 0;
                mState.Sequence += 1;
            }
        }
        else if (mState.Sequence == 13)
        {
            if (mOmae.transform.localPosition.x > 0.0f)
			{
				KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], true);	            //対象者テキストBOX 右向き
			}
			else
			{
				KyUtil.SetVisibleWithChildren(mOmaeTextBox[0], true);               //対象者テキストBOX 左向き
			}
            KyUtil.SetVisibleWithChildren(mMoji[7], true);
            if (mElapsedTime > 2.0f)
            {
                mState.ChangeState(null);
                CommandManager.SetVariable("result", 0f);
                CommandManager.MoveFrame(6000, 1);
            }
        }

        // The drag code runs after the sequence code in the same frame, so input is handled during
        // sequences 0 to 3. Input is polled only outside preview mode.
        if (mOmaeTextBoxState == true)
        {
            if (CommandManager.PreviewMode == false)
            {
                mInput.Update();
            }

            if (mInput.InputState == KyInputDrag.State.TouchDown)
            {

                // Movement over one unit starts se_move1 only if no AudioSource on the audio
                // manager already holds that clip. This checks the clip name, not whether the clip
                // is playing.
                if (mInput.DeltaPosition.magnitude > 1.0f)
                {
                    //移動ＳＥのループ再生
                    bool moveSEPlaying = false;
                    //再生していない場合
                    foreach (AudioSource thissource in KyAudioManager.Instance.GetComponents<AudioSource>())
                    {
                        if (thissource.clip.name == "se_move1")
                        {
                            moveSEPlaying = true;
                            break;
                        }
                    }

                    if (moveSEPlaying == false)
                    {
                        KyAudioManager.Instance.PlayOneShot("se_move1");
                    }
                }

                mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 1; //0:左向き大きい / 1:右向き大きい /2:左向き小さい
                mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -55.0f, 4.0f);

                // The character's x is clamped to ±210: at x 200, a drag of 15 lands on 210, not
                // 215.
                if ((mOmae.transform.localPosition.x + mInput.DeltaPosition.x)  > 210.0f)
                {
                    mOmae.transform.localPosition = new Vector3(210.0f, -55.0f, 4.0f);
                }
                else if ((mOmae.transform.localPosition.x + mInput.DeltaPosition.x) < -210.0f)
                {
                    mOmae.transform.localPosition = new Vector3(-210.0f, -55.0f, 4.0f);
                }
                else
                {
                    mOmae.transform.localPosition += new Vector3(mInput.DeltaPosition.x, 0.0f, 0.0f);
                }

                //画面出たか判定処理
                if (mOmae.transform.localPosition.x >= -199.0f && mOmae.transform.localPosition.x <= 199.0f)
                {
                    if (CheckReusltTime != true)
                    {
                        IsOutOnce = true;
                    }

                    CheckReusltTime = true;
                }
                else
                {
                    CheckReusltTime = false;
                }


                IsTouch = true;
            }
            else if (mInput.InputState == KyInputDrag.State.TouchUp && IsTouch == true)
            {
                mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2; //0:左向き大きい / 1:右向き大きい /2:左向き小さい
                KyAudioManager.Instance.StopAll();
                IsTouch = false;
            }

            if (IsShowOmaeTextBox == true)
            {
                // When x is above 0, the right-facing box [1] shows; otherwise the left-facing box
                // [0] shows.
                if (mOmae.transform.localPosition.x > 0.0f)
                {
                    KyUtil.SetVisibleWithChildren(mOmaeTextBox[0], false);	            //対象者テキストBOX 左向き
                    KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], true);	            //対象者テキストBOX 右向き
                }
                else
                {
                    KyUtil.SetVisibleWithChildren(mOmaeTextBox[0], true);               //対象者テキストBOX 左向き
                    KyUtil.SetVisibleWithChildren(mOmaeTextBox[1], false);	            //対象者テキストBOX 右向き
                }
            }

        }//if ( mOmaeTextBoxState == true )


        return 0;
    }
}
