/*
 * Shows one category of a saved score record as two numbered sub-scores, each with a comment image
 * picked by ten-point band, and lets the arrow buttons step through five categories in a loop. The
 * opening scene sets the mode, record type, category and return flag through the properties before
 * Start runs. Start then lays out the frame, loads the converted scores and starts the state
 * machine. Update drives StateEnter (fade in), StateMain (wait for the return key) and StateLeave
 * (fade out, then open the record overview with the same values). ShowContent and ShowScores
 * rebuild their images on every category change, destroying the previous ones first.
 */
using UnityEngine;

public class KySceneRecordMoreDetail : KyScene {
	/// <summary>
	/// Flattened sub-scores, two per category: category c uses entries 2c and 2c+1, so five
	/// categories need at least ten entries.
	/// </summary>
	private int[] mScores;
	private GameObject mCategory;
	private GameObject mSmallCategory1;
	private GameObject mSmallCategory2;
	private GameObject mSmallCategory1Text;
	private GameObject mSmallCategory2Text;
	private GameObject mSmallCategory1Comment;
	private GameObject mSmallCategory2Comment;
	/// <summary>
	/// The two comment images now on screen; ShowScores destroys each one before replacing it, so
	/// switching categories does not pile up sprites.
	/// </summary>
	private GameObject[] mSmallCategoryScoreComments = new GameObject[2];
    private SpriteTextCustom[] mScoreSprite = new SpriteTextCustom[10];
	private KyButtonSprite mArrowUp;
	private KyButtonSprite mArrowDown;
	/// <summary>
	/// Drives the screen through StateEnter, StateMain and StateLeave; each state reads Sequence to
	/// split its work over several frames.
	/// </summary>
	private KyStateManager mState = new KyStateManager();
	private KyConst.GameMode mGameMode;
	private KyConst.RecordType mRecordType;
	/// <summary>
	/// Selected category, 0 to 4; the arrows wrap it and StateLeave hands it back to the overview
	/// scene.
	/// </summary>
	private int mBigCategory;
	/// <summary>
	/// Only stored here so it can be passed on to the record overview when leaving.
	/// </summary>
	private bool mComeFromFinalResult;
	private KyAudioElement elem;

	// Use this for initialization
	private void Start () {
		
		elem = KyAudioManager.Instance.AudioElements[0];
		
		// move to top
		Transform trans = transform.Find("navi");
		Vector3 pos = trans.localPosition;
		// With an orthographic camera, orthographicSize is half the view height, so this puts the
		// navi bar at the top edge of the screen.
		pos.y = Camera.main.orthographicSize;
		trans.localPosition = pos;
		
		Transform mode = transform.Find("mode");
		pos = mode.localPosition;
		// The mode label sits a fixed 68 units below the navi bar, so it follows the bar on any
		// screen height.
		pos.y = trans.localPosition.y - 68;
		mode.localPosition = pos;
		
		mArrowUp = KyUtil.GetComponentInChild<KyButtonSprite>(gameObject, "upArrow");
		mArrowDown = KyUtil.GetComponentInChild<KyButtonSprite>(gameObject, "downArrow");
		mArrowUp.ButtonSelected += ArrowUpButtonSelected;
		mArrowDown.ButtonSelected += ArrowDownButtonSelected;
		
		// The frame at z 10 sits behind the title and content, which are placed at z 5.
		GameObject frame = CreateGameObjectFromTexture("frame", "detailed_result_01_01");
		frame.transform.localPosition = new Vector3(0f, 0f, 10f);
		
		GameObject frametitle = CreateGameObjectFromTexture("frametitle", "detailed_result_01_03");
		frametitle.transform.localPosition = new Vector3(0f, 200f, 5f);
		
		// ShowContent only places images and does not read mScores, so it can run before the
		// scores are loaded; ShowScores must wait until mScores is set below.
		ShowContent(mBigCategory);
		
		// Only the two listed modes set the label; any other mode leaves its text as it is.
		if (mGameMode == KyConst.GameMode.Standard)
		{
	        KyUtil.SetText(gameObject, "mode/name", KyText.GetText(20000));	
		}else if (mGameMode == KyConst.GameMode.Yomanai)
		{
	        KyUtil.SetText(gameObject, "mode/name", KyText.GetText(20002));	
		}
		
		// Uses the mode and record type assigned through the properties, so those must be set
		// before Start runs.
		mScores = KySaveData.RecordData.GetConvertedScores((int)mGameMode, (int)mRecordType);
		ShowScores(mBigCategory);
		
		// Everything is built before the fade-in starts, so the screen appears complete.
		mState.ChangeState(StateEnter);
	}
	
	// Update is called once per frame
	public override void Update () {
		
		
		// Runs the current state function once per frame.
		if (mState != null) mState.Execute();
		
	}
	
	int StateEnter()
	{
		// Sequence 0 runs once: it shows only a Return label, keeps the soft-key GUI disabled and
		// starts the fade. Sequence 1 then polls every frame until the fade ends.
		if (mState.Sequence == 0)
		{
			KySoftKeys.Instance.SetLabels(KySoftKeys.Label.Return, KySoftKeys.Label.None);
			KySoftKeys.Instance.SetGuiEnabled(false);
			ScreenFader.Main.FadeIn();
			mState.Sequence++;
		}else if (mState.Sequence == 1)
		{
			if (!ScreenFader.Main.FadeRunning)
			{
				mState.ChangeState(StateMain);
			}
		}
		return 0;
	}
	
	int StateLeave()
	{
		// 右ソフトキー押された
		if (mState.Sequence == 0)
		{
			// Soft keys are turned off so no further press is taken during the fade-out.
			KySoftKeys.Instance.EnableSoftKeys(false);
			ScreenFader.Main.FadeOut();
			mState.Sequence++;
		}else if (mState.Sequence == 1)
		{
			// The next scene opens only after the fade-out ends. It gets the same mode and record
			// type and the category now shown, so the overview opens on the selection the player
			// ended on.
			if (!ScreenFader.Main.FadeRunning)
			{
				KySceneRecordDetail next = (KySceneRecordDetail)ChangeScene("KySceneRecordDetail");
				next.GameMode = GameMode;
				next.RecordType = RecordType;
				next.BigCategory = BigCategory;
				
				next.ComeFromFinalResult = mComeFromFinalResult;
			}
		}
		
		return 0;
	}
	
	int StateMain()
	{
		if (mState.Sequence == 0)
		{	
			// Soft keys are enabled only here, after the fade-in, so the return key cannot act
			// while the screen is still appearing.
			KySoftKeys.Instance.EnableSoftKeys(true);
			
			mState.Sequence++;
		}else if (mState.Sequence == 1)
		{
			// 右ソフトキー押された
			if (KySoftKeys.Instance.SelectedButtonIndex == 0)
			{
				// Clears the recorded press before switching to StateLeave.
				KySoftKeys.Instance.ResetAllButtons();
				mState.ChangeState(StateLeave);
			}
		}
		
		return 0;
	}
	
	int StateMovePage()
	{
		return 0;
	}
	
	/// <summary>
	/// Loads a texture from Resources under GameTextures/record, wraps it in a new sprite object
	/// named id and parents it to this scene, so the positions callers set are local to the scene.
	/// If the texture is missing, it logs the path and returns null.
	/// </summary>
	GameObject CreateGameObjectFromTexture(string id, string res)
	{	
		Texture tex;
		tex = (Texture)Resources.Load("GameTextures/record/" + res, typeof(Texture));
		if(tex == null)
		{
			Debug.Log("Texture GameTextures/record/" + res + " not found.");
			return null;
		}

		GameObject go = new GameObject (id);
		SpriteUtil.CreateSpriteFromTexture (go, tex);
		go.name = id;
		go.transform.parent = this.transform;
		return go;
	}
	
    /// <summary>
    /// Refreshes the two sub-score numbers and their comment images for one category; for example,
    /// category 3 reads mScores[6] and mScores[7].
    /// </summary>
    private void ShowScores(int bigCategory)
    {
        for (int i = 0; i < 2; ++i)
        {
            mScoreSprite[i] = KyUtil.GetComponentInChild<SpriteTextCustom>(gameObject,
                "scores/category" + i);
            // Makes the number sprite visible, and UpdateAll below redraws it after the text
            // changes.
            mScoreSprite[i].GetComponent<Renderer>().enabled = true;
            mScoreSprite[i].Text = mScores[bigCategory * 2 + i].ToString();
            mScoreSprite[i].UpdateAll();
            // Removes the comment image of the category shown before, ahead of creating the new
            // one.
            if (mSmallCategoryScoreComments[i] != null)
            {
                Destroy(mSmallCategoryScoreComments[i]);
            }
            // set comments
            if (mScores[bigCategory * 2 + i] >= 0 && mScores[bigCategory * 2 + i] < 10)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_20");
            }else if (mScores[bigCategory * 2 + i] >= 10 && mScores[bigCategory * 2 + i] < 20)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_21");
            }else if (mScores[bigCategory * 2 + i] >= 20 && mScores[bigCategory * 2 + i] < 30)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_22");
            }else if (mScores[bigCategory * 2 + i] >= 30 && mScores[bigCategory * 2 + i] < 40)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_23");
            }else if (mScores[bigCategory * 2 + i] >= 40 && mScores[bigCategory * 2 + i] < 50)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_24");
            }else if (mScores[bigCategory * 2 + i] >= 50 && mScores[bigCategory * 2 + i] < 60)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_25");
            }else if (mScores[bigCategory * 2 + i] >= 60 && mScores[bigCategory * 2 + i] < 70)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_26");
            }else if (mScores[bigCategory * 2 + i] >= 70 && mScores[bigCategory * 2 + i] < 80)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_27");
            }else if (mScores[bigCategory * 2 + i] >= 80 && mScores[bigCategory * 2 + i] < 90)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_28");
            }else if (mScores[bigCategory * 2 + i] >= 90 && mScores[bigCategory * 2 + i] <= 100)
            {
                mSmallCategoryScoreComments[i] = CreateGameObjectFromTexture("comment" + i, "detailed_result_01_29");
            }
            // i is only 0 or 1 here, so the first comment goes to y 164 and the second to y -35,
            // level with the sub-category headers that ShowContent places at y 164 and -36.
            switch (i)
            {
                case 0:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, 164, 5);
                    break;
                case 1:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, -35, 5);
                    break;
                case 2:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, 85, 5);
                    break;
                case 3:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, 45, 5);
                    break;
                case 4:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, 4, 5);
                    break;
                case 5:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, -35, 5);
                    break;
                case 6:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, -75, 5);
                    break;
                case 7:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, -116, 5);
                    break;
                case 8:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, -156, 5);
                    break;
                case 9:
                    mSmallCategoryScoreComments[i].transform.localPosition = new Vector3(105, -196, 5);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the category header, the two sub-category headers and their description texts. All
    /// previous images are destroyed first, so a value outside 0 to 4 matches no branch and leaves
    /// the area empty.
    /// </summary>
    private void ShowContent(int bigCategory)
    {
        
        if (mCategory != null)
        {
            Destroy(mCategory);
        }
        if (mSmallCategory1 != null)
        {
            Destroy(mSmallCategory1);
        }
        if (mSmallCategory2 != null)
        {
            Destroy(mSmallCategory2);
        }
        if (mSmallCategory1Text != null)
        {
            Destroy(mSmallCategory1Text);
        }
        if (mSmallCategory2Text != null)
        {
            Destroy(mSmallCategory2Text);
        }
        if (mSmallCategory1Comment != null)
        {
            Destroy(mSmallCategory1Comment);
        }
        if (mSmallCategory2Comment != null)
        {
            Destroy(mSmallCategory2Comment);
        }
        
        // Each branch follows one pattern: category c uses header detailed_result_01_3c,
        // sub-headers 01_ numbered 10+2c and 11+2c, and texts 02_ numbered 2c+1 and 2c+2. Only the
        // x offsets of the sub-headers differ between categories.
        if (bigCategory == 0)
        {
            mCategory = CreateGameObjectFromTexture("c", "detailed_result_01_30");
            mCategory.transform.localPosition = new Vector3(-196, -15, 5);
            
            mSmallCategory1 = CreateGameObjectFromTexture("c1", "detailed_result_01_10");
            mSmallCategory2 = CreateGameObjectFromTexture("c2", "detailed_result_01_11");
            mSmallCategory1.transform.localPosition = new Vector3(-127, 164, 5);
            mSmallCategory2.transform.localPosition = new Vector3(-125, -36, 5);
            
            mSmallCategory1Text = CreateGameObjectFromTexture("text1", "detailed_result_02_01");
            mSmallCategory2Text = CreateGameObjectFromTexture("text2", "detailed_result_02_02");
            mSmallCategory1Text.transform.localPosition = new Vector3(20, 83, 5);
            mSmallCategory2Text.transform.localPosition = new Vector3(20, -117, 5);
        }else if (bigCategory == 1)
        {
            mCategory = CreateGameObjectFromTexture("c", "detailed_result_01_31");
            mCategory.transform.localPosition = new Vector3(-196, -15, 5);
            
            mSmallCategory1 = CreateGameObjectFromTexture("c1", "detailed_result_01_12");
            mSmallCategory2 = CreateGameObjectFromTexture("c2", "detailed_result_01_13");
            mSmallCategory1.transform.localPosition = new Vector3(-123, 164, 5);
            mSmallCategory2.transform.localPosition = new Vector3(-127, -36, 5);
            
            mSmallCategory1Text = CreateGameObjectFromTexture("text1", "detailed_result_02_03");
            mSmallCategory2Text = CreateGameObjectFromTexture("text2", "detailed_result_02_04");
            mSmallCategory1Text.transform.localPosition = new Vector3(20, 83, 5);
            mSmallCategory2Text.transform.localPosition = new Vector3(20, -117, 5);
        }else if (bigCategory == 2)
        {
            mCategory = CreateGameObjectFromTexture("c", "detailed_result_01_32");
            mCategory.transform.localPosition = new Vector3(-196, -15, 5);
            
            mSmallCategory1 = CreateGameObjectFromTexture("c1", "detailed_result_01_14");
            mSmallCategory2 = CreateGameObjectFromTexture("c2", "detailed_result_01_15");
            mSmallCategory1.transform.localPosition = new Vector3(-126, 164, 5);
            mSmallCategory2.transform.localPosition = new Vector3(-126, -36, 5);
            
            mSmallCategory1Text = CreateGameObjectFromTexture("text1", "detailed_result_02_05");
            mSmallCategory2Text = CreateGameObjectFromTexture("text2", "detailed_result_02_06");
            mSmallCategory1Text.transform.localPosition = new Vector3(20, 83, 5);
            mSmallCategory2Text.transform.localPosition = new Vector3(20, -117, 5);            
        }else if (bigCategory == 3)
        {
            mCategory = CreateGameObjectFromTexture("c", "detailed_result_01_33");
            mCategory.transform.localPosition = new Vector3(-196, -15, 5);
            
            mSmallCategory1 = CreateGameObjectFromTexture("c1", "detailed_result_01_16");
            mSmallCategory2 = CreateGameObjectFromTexture("c2", "detailed_result_01_17");
            mSmallCategory1.transform.localPosition = new Vector3(-115, 164, 5);
            mSmallCategory2.transform.localPosition = new Vector3(-130, -36, 5);
            
            mSmallCategory1Text = CreateGameObjectFromTexture("text1", "detailed_result_02_07");
            mSmallCategory2Text = CreateGameObjectFromTexture("text2", "detailed_result_02_08");
            mSmallCategory1Text.transform.localPosition = new Vector3(20, 83, 5);
            mSmallCategory2Text.transform.localPosition = new Vector3(20, -117, 5);
        }else if (bigCategory == 4)
        {
            mCategory = CreateGameObjectFromTexture("c", "detailed_result_01_34");
            mCategory.transform.localPosition = new Vector3(-196, -15, 5);
            
            mSmallCategory1 = CreateGameObjectFromTexture("c1", "detailed_result_01_18");
            mSmallCategory2 = CreateGameObjectFromTexture("c2", "detailed_result_01_19");
            mSmallCategory1.transform.localPosition = new Vector3(-126, 164, 5);
            mSmallCategory2.transform.localPosition = new Vector3(-137, -36, 5);
            
            mSmallCategory1Text = CreateGameObjectFromTexture("text1", "detailed_result_02_09");
            mSmallCategory2Text = CreateGameObjectFromTexture("text2", "detailed_result_02_10");
            mSmallCategory1Text.transform.localPosition = new Vector3(20, 83, 5);
            mSmallCategory2Text.transform.localPosition = new Vector3(20, -117, 5);
        }
    }

    private int ArrowUpButtonSelected(object sender)
    {
        // Returns the arrow button to the Up state after the press.
        mArrowUp.State = GuiButton.ButtonState.Up;
        // Steps back with wrap-around: adding 5 before the modulo keeps the value non-negative, so
        // 0 becomes (0 - 1 + 5) % 5 = 4.
        mBigCategory = ((mBigCategory - 1) + 5) % 5;
        ShowContent(mBigCategory);
        // Content is rebuilt first and then scores, matching the order in Start.
        ShowScores(mBigCategory);
        return 0;
    }

    private int ArrowDownButtonSelected(object sender)
    {
        mArrowDown.State = GuiButton.ButtonState.Up;
        // Steps forward with wrap-around; for example, 4 becomes (4 + 1 + 5) % 5 = 0.
        mBigCategory = ((mBigCategory + 1) + 5) % 5;
        ShowContent(mBigCategory);
        ShowScores(mBigCategory);
        return 0;
    }
	
	/// <summary>
	/// Set by the scene that opens this one and read in Start to pick the mode label and the
	/// scores.
	/// </summary>
	public KyConst.GameMode GameMode
	{
		get
		{
			return mGameMode;
		}
		set
		{
			mGameMode = value;
		}
	}
	
	public KyConst.RecordType RecordType
	{
		get
		{
			return mRecordType;
		}
		set
		{
			mRecordType = value;
		}
	}
	
	/// <summary>
	/// Starting category from the caller; after the arrows change it, it holds the current
	/// selection that is passed back on leave.
	/// </summary>
	public int BigCategory
	{
		get
		{
			return mBigCategory;
		}
		set
		{
			mBigCategory = value;
		}
	}
	
	/// <summary>
	/// Write-only; StateLeave only forwards the value to the next scene.
	/// </summary>
	public bool ComeFromFinalResult 
	{
		set
		{
			mComeFromFinalResult = value;
		}
	}
}
