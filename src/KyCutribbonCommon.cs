/*
 * Runs a timed ribbon-cutting scene as a chain of three state methods, StateGameStart,
 * StateCutting and StateConfused, each stepping through mState.Sequence on every UpdateCore call.
 * Each step waits until mElapsedTime passes its threshold; the timer grows by DeltaTime and goes
 * back to 0 on every advance. The step then swaps the dialogue object in mText, shows or hides the
 * speaker, or moves and replaces scissors and ribbon pieces. Whichever of the siblings
 * "cutribbon01" or "cutribbon02" is found decides how the cut starts and how "result" and "secret"
 * are written. Both ending paths destroy every object tagged "KyCondition", call
 * CommandManager.MoveFrame and clear the state.
 */
using UnityEngine;

/*
 * リボンを切る
 */
public class KyCutribbonCommon : KyScriptObject
{
	/// <summary>
	/// Only toggled between shown and hidden around each line of dialogue; it is never destroyed
	/// here.
	/// </summary>
	private GameObject		mSpeaker;				// スピーカー
	/// <summary>
	/// Current dialogue object; each new line destroys the old one before CreateKyObject makes the
	/// next, so one "text" object exists at a time.
	/// </summary>
	private GameObject		mText;					// セリフ

    /// <summary>
    /// Found by the name "scissors1_" at Start and shown at the cut. Once the cut has played out it
    /// is destroyed and the field is pointed at the "scissors1" sibling instead; mScissors3 follows
    /// the same path.
    /// </summary>
    private GameObject      mScissors1;             // はさみ１
    private GameObject      mScissors3;             // はさみ３

    /// <summary>
    /// Pieces created right after the cut, then destroyed and recreated 0.1 s later at new
    /// positions.
    /// </summary>
    private GameObject      mCutribbon1;            // リボン１
    private GameObject      mCutribbon2;            // リボン２
    private GameObject      mCutribbon3;            // リボン３
    private GameObject      mCutribbon4;            // リボン４

	/// <summary>
	/// Seconds spent in the current step; every branch that advances the sequence or changes state
	/// sets it back to 0, so the next threshold counts from that moment.
	/// </summary>
	private float			mElapsedTime;			// 経過時間
    /// <summary>
    /// A copy of KyCutribbon2Dama.IsPull taken once, at the last intro line, and read again only
    /// when the result is decided.
    /// </summary>
    private bool            mIsPullCheck;           // ハンカチを引っ張ったか
    /// <summary>
    /// Changes the values written by most tests in the cutribbon02 result table.
    /// </summary>
    private bool            mIsYomanai;             // カイリのタロット判定にするか

	// クラスのインスタンスを作成
	private KyStateManager	mState = new KyStateManager();

	/// <summary>
	/// このコンポーネントのインスタンスが初期化される前に実行
	/// </summary>
    protected override void Start()
    {
        base.Start();

        // Read only here, so the mode seen by this scene is fixed at Start.
        mIsYomanai = (GameEngine.GameMode == KyConst.GameMode.Yomanai) ? true : false;

		// スピーカー
		mSpeaker = KyUtil.FindSibling(gameObject, "speaker");
		// セリフ
		mText = KyUtil.FindSibling(gameObject, "text");

        // はさみ１
        mScissors1 = KyUtil.FindSibling(gameObject, "scissors1_");
        // はさみ３
        mScissors3 = KyUtil.FindSibling(gameObject, "scissors3_");
        
		// 時間を初期化
		mElapsedTime = 0;

		// Starts with the intro; UpdateCore then drives whatever state mState holds.
		mState.ChangeState(StateGameStart);
	}

	/// <summary>
	/// InvokeRepeatingで一定間隔で実行する処理
	/// </summary>
	protected override void UpdateCore()
	{
		// ステート名を渡して実行
		mState.Execute();
	}

	/// <summary>
	/// ゲームスタート
	/// </summary>
	private int StateGameStart()
	{
		mElapsedTime += DeltaTime;

		// Steps 0 to 5 each wait 2.5 s, so the dialogue lines appear at 2.5, 5, 7.5, 10, 12.5 and
		// 15 seconds after start; step 6 waits 2.0 s more and hands over to StateCutting at 17 s.
		if(mState.Sequence == 0)
		{
			// セリフ１（リボンを引っ張って切ってね）
			if(mElapsedTime >= 2.5f)
			{
				// This step only places and reveals the speaker and the text object found at
				// Start; later steps replace the text with new CreateKyObject results.
				mSpeaker.transform.localPosition = new Vector3(-135, 170, 0);
				KyUtil.SetVisibleWithChildren(mSpeaker, true);
                mText.transform.localPosition = new Vector3(-37, 170, 0);
				KyUtil.SetVisibleWithChildren(mText, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 1)
		{
			// セリフ２（２つのリボンを同時に切るのが今回の目的よ。）
			if(mElapsedTime >= 2.5f)
			{
				// Destroying before creating keeps a single "text" object; the new one also needs
				// SetVisibleWithChildren before it appears.
				GameObject.Destroy(mText);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_02");
                mText.transform.localPosition = new Vector3(-30, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 2)
		{
			// セリフ３（こんな風に切ってね）
			if(mElapsedTime >= 2.5f)
			{
				GameObject.Destroy(mText);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_03");
                mText.transform.localPosition = new Vector3(-15, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 3)
        {
			// 「リボンは左右の手で同時にギリギリまで引っ張ってから切ろうっと♪」
			if(mElapsedTime >= 2.5f)
			{
				GameObject.Destroy(mText);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_04");
                mText.transform.localPosition = new Vector3(0, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 4)
		{
			// 「ほら♪ ここから引っ張ってね♪」
			if(mElapsedTime >= 2.5f)
			{
				GameObject.Destroy(mText);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_05");
                mText.transform.localPosition = new Vector3(-120, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
        else if(mState.Sequence == 5)
        {
			// セリフ６（上手くできるかしら？）
			if(mElapsedTime >= 2.5f)
			{
				GameObject.Destroy(mText);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_06");
                mText.transform.localPosition = new Vector3(-30, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);

                GameObject cutribbon2Object = KyUtil.FindSibling(this.gameObject, "cutribbon02");
                if(cutribbon2Object != null)
                {
                    // IsPull is sampled here, before "enablecutting" is set to 0 below, and this
                    // snapshot is what the final "secret" 35 test reads.
                    mIsPullCheck = cutribbon2Object.GetComponent<KyCutribbon2Dama>().IsPull;
                }

                // 落としたハンカチの判定を無くす
                 CommandManager.SetVariable("enablecutting", 0);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 6)
		{
			// 時間計測開始
			if(mElapsedTime >= 2.0f)
			{
				GameObject.Destroy(mText);
				KyUtil.SetVisibleWithChildren(mSpeaker, false);
				mElapsedTime = 0;
				mState.ChangeState(StateCutting);
			}
		}

		return 0;
	}

	/// <summary>
	/// 切る
	/// </summary>
	private int StateCutting()
	{
		mElapsedTime += DeltaTime;

		// Step 0 fires 1.0 s into this state, about 18 s after the scene began.
		if(mState.Sequence == 0)
		{
			// 切る瞬間
			if(mElapsedTime >= 1.0f)
			{
                // If a "cutribbon02" sibling exists, its KyCutribbon2CenterMan starts the cut.
                // Otherwise the "cutribbon01" sibling is used: when its KyCutribbon1Cut already
                // reports IsCut, every sound stops and "jgl_success1" plays, and then its
                // KyCutribbon1Omae starts the cut.
                GameObject cutribbon2Object = KyUtil.FindSibling(this.gameObject, "cutribbon02");
                if(cutribbon2Object != null)
                {
                    KyCutribbon2CenterMan component = cutribbon2Object.GetComponent<KyCutribbon2CenterMan>();
                    component.OnStartCutting();
                }
                else
                {
                    GameObject cutribbon1Object = KyUtil.FindSibling(this.gameObject, "cutribbon01");
                    KyCutribbon1Cut cutribbon1 = cutribbon1Object.GetComponent<KyCutribbon1Cut>();
                    if(cutribbon1.IsCut)
                    {
                        KyAudioManager.Instance.StopAll();
                        KyAudioManager.Instance.PlayOneShot("jgl_success1");
                    }

                    KyCutribbon1Omae component = cutribbon1Object.GetComponent<KyCutribbon1Omae>();
                    component.OnStartCutting();
                }

				// はさみ１とはさみ３は非表示
				GameObject temp_gameObject = KyUtil.FindSibling(this.gameObject, "scissors1");
				// The scene's own "scissors1" and "scissors3" are hidden while the separately
				// found "scissors1_" and "scissors3_" objects are placed and shown in their stead.
				KyUtil.SetVisibleWithChildren(temp_gameObject, false);
				temp_gameObject = KyUtil.FindSibling(this.gameObject, "scissors3");
				KyUtil.SetVisibleWithChildren(temp_gameObject, false);

                // カイリのはさみ
                mScissors1.transform.localPosition = new Vector3(-171, -83, 8);
                KyUtil.SetVisibleWithChildren(mScissors1, true);
                mScissors3.transform.localPosition = new Vector3(139, -83, 8);
                KyUtil.SetVisibleWithChildren(mScissors3, true);

				// mElapsedTime is not reset here; step 1 has no wait and resets it before step 2
				// starts counting.
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 1)
		{
			// 切った後の１
			// リボンのオリジナルは削除
			GameObject ribbon1 = KyUtil.FindSibling(gameObject, "ribbon1");
			GameObject.Destroy(ribbon1);
			GameObject ribbon3 = KyUtil.FindSibling(gameObject, "ribbon3");
			GameObject.Destroy(ribbon3);

            // Step 1 runs on the very next update, after "ribbon1" and "ribbon3" are destroyed,
            // and puts two pieces on each side in their place.
            mCutribbon1 = CommandManager.CreateKyObject("cutribbon1_", "cutribbon/cutribbon_01_05");
            mCutribbon1.transform.localPosition = new Vector3(-220, -122, 8);
            KyUtil.SetVisibleWithChildren(mCutribbon1, true);
            mCutribbon2 = CommandManager.CreateKyObject("cutribbon2_", "cutribbon/cutribbon_01_07");
            mCutribbon2.transform.localPosition = new Vector3(-150, -95, 8);
            KyUtil.SetVisibleWithChildren(mCutribbon2, true);

            mCutribbon3 = CommandManager.CreateKyObject("cutribbon3_", "cutribbon/cutribbon_01_05");
            mCutribbon3.transform.localPosition = new Vector3(85, -122, 8);
            KyUtil.SetVisibleWithChildren(mCutribbon3, true);
            mCutribbon4 = CommandManager.CreateKyObject("cutribbon4_", "cutribbon/cutribbon_01_07");
            mCutribbon4.transform.localPosition = new Vector3(155, -95, 8);
            KyUtil.SetVisibleWithChildren(mCutribbon4, true);

			mElapsedTime = 0;
			mState.Sequence++;
		}
		else if(mState.Sequence == 2)
		{
			// 切った後の２
			if(mElapsedTime >= 0.1f)
			{
				// 0.1 s after the pieces appear, both flowers move up by 3 units in y. Each piece
				// is then destroyed and recreated under its name without the trailing underscore,
				// with another image and position.
				GameObject temp_gameObject1 = KyUtil.FindSibling(this.gameObject, "flower1");
				temp_gameObject1.transform.localPosition = new Vector3(
										temp_gameObject1.transform.localPosition.x,
										temp_gameObject1.transform.localPosition.y + 3,
										temp_gameObject1.transform.localPosition.z);
				temp_gameObject1 = KyUtil.FindSibling(this.gameObject, "flower3");
				temp_gameObject1.transform.localPosition = new Vector3(
										temp_gameObject1.transform.localPosition.x,
										temp_gameObject1.transform.localPosition.y + 3,
										temp_gameObject1.transform.localPosition.z);

                GameObject.Destroy(mCutribbon1);
                mCutribbon1 = CommandManager.CreateKyObject("cutribbon1", "cutribbon/cutribbon_01_02");
                mCutribbon1.transform.localPosition = new Vector3(-230, -143, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon1, true);

                GameObject.Destroy(mCutribbon2);
                mCutribbon2 = CommandManager.CreateKyObject("cutribbon2", "cutribbon/cutribbon_01_08");
                mCutribbon2.transform.localPosition = new Vector3(-145, -98, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon2, true);

                GameObject.Destroy(mCutribbon3);
                mCutribbon3 = CommandManager.CreateKyObject("cutribbon3", "cutribbon/cutribbon_01_02");
                mCutribbon3.transform.localPosition = new Vector3(55, -143, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon3, true);

                GameObject.Destroy(mCutribbon4);
                mCutribbon4 = CommandManager.CreateKyObject("cutribbon4", "cutribbon/cutribbon_01_08");
                mCutribbon4.transform.localPosition = new Vector3(165, -98, 8);
                KyUtil.SetVisibleWithChildren(mCutribbon4, true);

                GameObject cutribbon1Object = KyUtil.FindSibling(this.gameObject, "cutribbon01");
                // A cut that cutribbon01 reports as done ends the scene here: "result" 0 and
                // "secret" 34 are set, and StateConfused never runs. In every other case,
                // including when cutribbon01 is not found, the sequence goes on.
                if((cutribbon1Object != null) && (cutribbon1Object.GetComponent<KyCutribbon1Cut>().IsCut))
                {
                    CommandManager.SetVariable("result", 0);
                    CommandManager.SetVariable("secret", 34);

                    // 全てのコンポーネント削除
                    GameObject[] find = GameObject.FindGameObjectsWithTag("KyCondition");
                    foreach(GameObject f in find)
                    {
                        GameObject.Destroy(f);
                    }

                    CommandManager.MoveFrame(5000, 3);

                    // Once the state is cleared, no later step of this class runs.
                    mState.ChangeState(null);     // ゲーム終了ん
                }
                else
                {
    				mElapsedTime = 0;
    				mState.Sequence++;
                }
			}
		}
        else if(mState.Sequence == 3)
        {
			// 切った後の３
			if(mElapsedTime >= 1.5f)
			{
                // 1.5 s later the moved "scissors1_" and "scissors3_" objects are destroyed. The
                // fields then point at the scene's "scissors1" and "scissors3", which were hidden
                // at the cut and are shown again here.
                GameObject.Destroy(mScissors1);
                mScissors1 = KyUtil.FindSibling(gameObject, "scissors1");
                KyUtil.SetVisibleWithChildren(mScissors1, true);
                GameObject.Destroy(mScissors3);
                mScissors3 = KyUtil.FindSibling(gameObject, "scissors3");
                KyUtil.SetVisibleWithChildren(mScissors3, true);

				mElapsedTime = 0;
				mState.ChangeState(StateConfused);
			}
		}

		return 0;
	}

	/// <summary>
	/// 迷う
	/// </summary>
	private int StateConfused()
	{
		mElapsedTime += DeltaTime;

		// The whole state lasts 25.4 s before step 25: 3.0 s, then 0.3 s, seventeen 1.0 s steps (2
		// to 18), 0.1 s, and five more 1.0 s steps (20 to 24). Many steps do nothing but wait.
		if(mState.Sequence == 0)
		{
			// 余韻
			if(mElapsedTime >= 3.0)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 1)
		{
			// 迷っているカイリ１
			if(mElapsedTime >= 0.3f)
			{
				// StateGameStart destroyed mText before the handover, so a fresh "text" object is
				// created here rather than reused.
				KyUtil.SetVisibleWithChildren(mSpeaker, true);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_07");
                mText.transform.localPosition = new Vector3(-45, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 2)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 3)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 4)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 5)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 6)
		{
			// 迷っているカイリ２
			if(mElapsedTime >= 1.0f)
			{
				KyUtil.SetVisibleWithChildren(mSpeaker, false);
				// Speaker and text are cleared between lines, so the waits in steps 7 and 11 show
				// neither.
				Destroy(mText);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 7)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 8)
		{
			// 迷っているカイリ３
			if(mElapsedTime >= 1.0f)
			{
				KyUtil.SetVisibleWithChildren(mSpeaker, true);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_08");
                mText.transform.localPosition = new Vector3(-45, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 9)
		{
			// 迷っているカイリ４
			if(mElapsedTime >= 1.0f)
			{			
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 10)
		{
			// 迷っているカイリ５
			if(mElapsedTime >= 1.0f)
			{
				KyUtil.SetVisibleWithChildren(mSpeaker, false);
				Destroy(mText);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 11)
		{
			// 余韻
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 12)
		{
			// チリヌちゃんの発見
			if(mElapsedTime >= 1.0f)
			{
				KyUtil.SetVisibleWithChildren(mSpeaker, true);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_09");
                mText.transform.localPosition = new Vector3(20, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 13)
		{
			// 迷ったカイリ
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 14)
		{
			// チリヌちゃんの登場
			if(mElapsedTime >= 1.0f)
			{
				// Steps 14 and 16 replace the line shown in step 12 with _02_10 and then _02_09
				// again. The speaker stays visible until step 18 hides it and destroys the text.
				Destroy(mText);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_10");
                mText.transform.localPosition = new Vector3(20, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 15)
		{
			// 切ったカイリ
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 16)
		{
			// チリヌちゃんの発見
			if(mElapsedTime >= 1.0f)
			{
				Destroy(mText);
                mText = CommandManager.CreateKyObject("text", "cutribbon/cutribbon_02_09");
                mText.transform.localPosition = new Vector3(20, 170, 0);
                KyUtil.SetVisibleWithChildren(mText, true);

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 17)
		{
			// 迷ったカイリ
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 18)
		{
			if(mElapsedTime >= 1.0f)
			{
				Destroy(mText);
				KyUtil.SetVisibleWithChildren(mSpeaker, false);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 19)
		{
			if(mElapsedTime >= 0.1f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 20)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 21)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 22)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 23)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 24)
		{
			if(mElapsedTime >= 1.0f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 25)
		{
            // Step 25 runs without a wait and settles "result". For cutribbon01, a cut with
            // CutCount 4 or more gives 3, and a cut with 3 gives 2. Uncut with 2 or more gives 1,
            // and uncut below 2 gives 0. A cut with CutCount under 3 matches none of these tests,
            // so "result" keeps its earlier value.
            GameObject gameObject1 = KyUtil.FindSibling(this.gameObject, "cutribbon01");
            if(gameObject1 != null)
            {
                // リボンを切って４回以上 result = 3
                if((gameObject1.GetComponent<KyCutribbon1Cut>().IsCut)
                        && (gameObject1.GetComponent<KyCutribbon1Cut>().CutCount >= 4))
                {
                    CommandManager.SetVariable("result", 3);
                }

                // リボンを切って３回 result = 2
                if((gameObject1.GetComponent<KyCutribbon1Cut>().IsCut)
                        && (gameObject1.GetComponent<KyCutribbon1Cut>().CutCount >= 3)
                        && (gameObject1.GetComponent<KyCutribbon1Cut>().CutCount < 4))
                {
                    CommandManager.SetVariable("result", 2);
                }

                if(!gameObject1.GetComponent<KyCutribbon1Cut>().IsCut
                        && (gameObject1.GetComponent<KyCutribbon1Cut>().CutCount >= 2))
                {
                    CommandManager.SetVariable("result", 1);
                }

                if(!gameObject1.GetComponent<KyCutribbon1Cut>().IsCut
                        && (gameObject1.GetComponent<KyCutribbon1Cut>().CutCount < 2))
                {
                    CommandManager.SetVariable("result", 0);
                }
            }

            // The cutribbon02 tests run in order, and a later match overwrites an earlier one.
            // Example outside mIsYomanai mode: IsPull is true, Timer is 0 and the snapshot is
            // false. The first test sets 3, then the "Timer == 0.0f" test sets 0, so 0 stands.
            GameObject gameObject2 = KyUtil.FindSibling(this.gameObject, "cutribbon02");
            if(gameObject2 != null)
            {
                // ハンカチ版
                if(gameObject2.GetComponent<KyCutribbon2Dama>().IsPull && (gameObject2.GetComponent<KyCutribbon2Dama>().Timer < 2.0f))
                {
                    // IsPull with Timer under 2.0 gives 0 in mIsYomanai mode and 3 otherwise;
                    // Timer of 2.0 or more gives 1 or 2 respectively.
                    if(mIsYomanai)
                    {
                        CommandManager.SetVariable("result", 0);
                    }
                    else
                    {
                        CommandManager.SetVariable("result", 3);
                    }
                }

                // 左右に少しずつ引いた
                if(gameObject2.GetComponent<KyCutribbon2Dama>().IsPull && (gameObject2.GetComponent<KyCutribbon2Dama>().Timer >= 2.0f))
                {
                    if(mIsYomanai)
                    {
                        CommandManager.SetVariable("result", 1);
                    }
                    else
                    {
                        CommandManager.SetVariable("result", 2);
                    }
                }

                // ハンカチを引っ張らずに終了
                if(!gameObject2.GetComponent<KyCutribbon2Dama>().IsPull)
                {
                    if(mIsYomanai)
                    {
                        CommandManager.SetVariable("result", 3);
                    }
                    else
                    {
                        CommandManager.SetVariable("result", 0);
                    }
                }

                // ハンカチを落としたらダメ
                if(mIsPullCheck)
                {
                    // When the snapshot is true, "secret" becomes 35. The next test needs the
                    // snapshot false, so only the last test can still write "result", and it
                    // writes the same 3.
                    CommandManager.SetVariable("secret", 35);
                    if(mIsYomanai)
                    {
                        CommandManager.SetVariable("result", 3);
                    }
                    else
                    {
                        CommandManager.SetVariable("result", 0);
                    }
                }

                // リボン側に持っていかなかったらダメ
                if(!mIsPullCheck && (gameObject2.GetComponent<KyCutribbon2Dama>().Timer == 0.0f))
                {
                    // The test compares Timer exactly with 0.0f, so any nonzero Timer skips it.
                    if(mIsYomanai)
                    {
                        CommandManager.SetVariable("result", 2);
                    }
                    else
                    {
                        CommandManager.SetVariable("result", 0);
                    }
                }

                // ハンカチを落としたらダメ ゼロ
                if(gameObject2.GetComponent<KyCutribbon2Dama>().IsPull && (gameObject2.GetComponent<KyCutribbon2Dama>().Timer == 0.0f)
                        && mIsYomanai)
                {
                    // Applies only in mIsYomanai mode, so there IsPull with Timer 0 always ends at
                    // 3, whatever the earlier tests wrote.
                    CommandManager.SetVariable("result", 3);
                }
            }

			// 全てのコンポーネント削除
			GameObject[] find = GameObject.FindGameObjectsWithTag("KyCondition");
			foreach(GameObject f in find)
			{
				Destroy(f);
			}

            // Same shutdown as the early success path: tagged objects are destroyed, MoveFrame
            // gets the same arguments, and the state is cleared.
            CommandManager.MoveFrame(5000, 3);

			mState.ChangeState(null);     // ゲーム終了ん
		}

		return 0;
	}
}
