/*
 * Shows a detailed record screen: it builds fixed frame and category label sprites, fills ten
 * score texts from saved scores with a comment sprite for each score's band, and lets the player
 * move a selector among five category rows. Start reads GameMode, RecordType and BigCategory, so
 * they must be set before it runs. A KyStateManager, stepped once per frame from Update, runs
 * StateEnter (fade in), StateMain and StateMain2 (input), then StateLeave or
 * StateLeaveForMoreDetail, which fade out and switch scene while passing these values on. The
 * selector's local y coordinate links the touch handling, SetConsolePosition and ConsoleSelected,
 * which turns it back into a row index.
 */
using UnityEngine;

public class KySceneRecordDetail : KyScene
{
	#region Fields

	/// <summary>
	/// Scores for the chosen mode and record type, read once in Start; the loop reads entries 0 to
	/// 9, so at least ten are needed.
	/// </summary>
	private int[] mScores;
	/// <summary>
	/// Selected row, 0 to 4: Start uses it to place the selector, and ConsoleSelected rewrites it
	/// before it is passed to the more-detail scene.
	/// </summary>
	private int mBigCategory;
	/// <summary>
	/// Picks where StateLeave returns: true goes to KySceneFinalResult, false goes to
	/// KySceneRecord.
	/// </summary>
	private bool mComeFromFinalResult;

	/// <summary>
	/// Selector button whose local y (145, 65, -15, -95 or -175) encodes the selected row.
	/// </summary>
	private KyButtonSprite mConsole;

	private KyConst.GameMode mGameMode;
	private KyConst.RecordType mRecordType;

	/// <summary>
	/// Touch areas for the five rows, in the same order as the selector positions.
	/// </summary>
	private Rect[] mCategoryArea = new Rect[5];
	/// <summary>
	/// One text sprite per score, found as the children "scores/category0" to "scores/category9".
	/// </summary>
	private SpriteTextCustom[] mScoreSprite = new SpriteTextCustom[10];

	private KyStateManager mState = new KyStateManager();
	private KyInputDrag mInput = new KyInputDrag();

	#endregion

	#region Methods

	public KySceneRecordDetail()
	{
	}

	void Start()
	{
		// The navi bar's y is set to the camera's orthographic size, and the mode bar is placed 68
		// units below it.
		Transform navi = transform.Find("navi");
		Vector3 pos = navi.localPosition;
		pos.y = Camera.main.orthographicSize;
		navi.localPosition = pos;

		Transform mode = transform.Find("mode");
		pos = mode.localPosition;
		pos.y = navi.localPosition.y - 68f;
		mode.localPosition = pos;

		// The frame sits at z 10, behind the title and the category labels at z 5.
		GameObject frame = CreateGameObjectFromTexture("frame", "detailed_result_01_00");
		frame.transform.localPosition = new Vector3(0f, 0f, 10f);
		
		GameObject frametitle = CreateGameObjectFromTexture("frametitle", "detailed_result_01_03");
		frametitle.transform.localPosition = new Vector3(0f, 200f, 5f);
		
		GameObject c1 = CreateGameObjectFromTexture("c1", "detailed_result_01_30");
		c1.transform.localPosition = new Vector3(-192f, 145f, 5f);
		
		GameObject c11 = CreateGameObjectFromTexture("c11", "detailed_result_01_10");
		c11.transform.localPosition = new Vector3(-126f, 164f, 5f);
		
		GameObject c12 = CreateGameObjectFromTexture("c12", "detailed_result_01_11");
		c12.transform.localPosition = new Vector3(-123f, 123f, 5f);
		
		GameObject c2 = CreateGameObjectFromTexture("c2", "detailed_result_01_31");
		c2.transform.localPosition = new Vector3(-192f, 65f, 5f);
		
		GameObject c21 = CreateGameObjectFromTexture("c21", "detailed_result_01_12");
		c21.transform.localPosition = new Vector3(-123f, 85f, 5f);
		
		GameObject c22 = CreateGameObjectFromTexture("c22", "detailed_result_01_13");
		c22.transform.localPosition = new Vector3(-126f, 45f, 5f);
		
		GameObject c3 = CreateGameObjectFromTexture("c3", "detailed_result_01_32");
		c3.transform.localPosition = new Vector3(-192f, -15f, 5f);
		
		GameObject c31 = CreateGameObjectFromTexture("c31", "detailed_result_01_14");
		c31.transform.localPosition = new Vector3(-126f, 4f, 5f);
		
		GameObject c32 = CreateGameObjectFromTexture("c32", "detailed_result_01_15");
		c32.transform.localPosition = new Vector3(-126f, -35f, 5f);
		
		GameObject c4 = CreateGameObjectFromTexture("c4", "detailed_result_01_33");
		c4.transform.localPosition = new Vector3(-192f, -95f, 5f);
		
		GameObject c41 = CreateGameObjectFromTexture("c41", "detailed_result_01_16");
		c41.transform.localPosition = new Vector3(-112f, -76f, 5f);
		
		GameObject c42 = CreateGameObjectFromTexture("c42", "detailed_result_01_17");
		c42.transform.localPosition = new Vector3(-127f, -115f, 5f);
		
		GameObject c5 = CreateGameObjectFromTexture("c5", "detailed_result_01_34");
		c5.transform.localPosition = new Vector3(-192f, -175f, 5f);
		
		GameObject c51 = CreateGameObjectFromTexture("c51", "detailed_result_01_18");
		c51.transform.localPosition = new Vector3(-126f, -157f, 5f);
		
		GameObject c52 = CreateGameObjectFromTexture("c52", "detailed_result_01_19");
		c52.transform.localPosition = new Vector3(-138f, -196f, 5f);

		// Only these two modes set the "mode/name" text; any other mode leaves it as it is.
		if (mGameMode == KyConst.GameMode.KukiYomi)
		{
			KyUtil.SetText(gameObject, "mode/name", KyText.GetText(20000));
		}
		else if (mGameMode == KyConst.GameMode.Yomanai)
		{
			KyUtil.SetText(gameObject, "mode/name", KyText.GetText(20002));
		}

		mScores = KySaveData.RecordData.GetConvertedScores((int)mGameMode, (int)mRecordType);
		for (int i = 0; i < 10; ++i)
		{
			mScoreSprite[i] = KyUtil.GetComponentInChild<SpriteTextCustom>(gameObject, "scores/category"+i);
			mScoreSprite[i].renderer.enabled = true;
			mScoreSprite[i].Text = mScores[i].ToString();
			mScoreSprite[i].UpdateAll();
		
			GameObject comment = null;
			// Each band of ten selects its own texture, for example a score of 47 falls in 40 to
			// 49 and gives detailed_result_01_24, and 100 gives detailed_result_01_29.
			if (mScores[i] >= 0 && mScores[i] < 10)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_20");
			}
			else if (mScores[i] >= 10 && mScores[i] < 20)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_21");
			}
			else if (mScores[i] >= 20 && mScores[i] < 30)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_22");
			}
			else if (mScores[i] >= 30 && mScores[i] < 40)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_23");
			}
			else if (mScores[i] >= 40 && mScores[i] < 50)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_24");
			}
			else if (mScores[i] >= 50 && mScores[i] < 60)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_25");
			}
			else if (mScores[i] >= 60 && mScores[i] < 70)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_26");
			}
			else if (mScores[i] >= 70 && mScores[i] < 80)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_27");
			}
			else if (mScores[i] >= 80 && mScores[i] < 90)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_28");
			}
			else if (mScores[i] >= 90 && mScores[i] <= 100)
			{
				comment = CreateGameObjectFromTexture("comment"+i, "detailed_result_01_29");
			}

			// Comments sit at x 105, and each y matches the label row for that score index.
			switch (i)
			{
			case 0:
				comment.transform.localPosition = new Vector3(105f, 164f, 5f);
				break;
			case 1:
				comment.transform.localPosition = new Vector3(105f, 124f, 5f);
				break;
			case 2:
				comment.transform.localPosition = new Vector3(105f, 85f, 5f);
				break;
			case 3:
				comment.transform.localPosition = new Vector3(105f, 45f, 5f);
				break;
			case 4:
				comment.transform.localPosition = new Vector3(105f, 4f, 5f);
				break;
			case 5:
				comment.transform.localPosition = new Vector3(105f, -35f, 5f);
				break;
			case 6:
				comment.transform.localPosition = new Vector3(105f, -75f, 5f);
				break;
			case 7:
				comment.transform.localPosition = new Vector3(105f, -116f, 5f);
				break;
			case 8:
				comment.transform.localPosition = new Vector3(105f, -156f, 5f);
				break;
			case 9:
				comment.transform.localPosition = new Vector3(105f, -196f, 5f);
				break;

			default:
				break;
			
			}
		}

		// The selector stays disabled until StateMain, and SetConsolePosition puts it back on the
		// row given in BigCategory.
		mConsole = KyUtil.GetComponentInChild<KyButtonSprite>(gameObject, "console");
		mConsole.ButtonSelected += ConsoleSelected;
		mConsole.GuiEnabled = false;
		SetConsolePosition(mBigCategory);

		// Rect.Set takes x, y, width and height, so row 0 spans y 107 to 183 and holds the
		// selector y 145, and each lower row holds its own selector y the same way.
		mCategoryArea[0].Set(-212, 107, 455, 76);
		mCategoryArea[1].Set(-212, 26, 455, 76);
		mCategoryArea[2].Set(-212, -54, 455, 76);
		mCategoryArea[3].Set(-212, -134, 455, 76);
		mCategoryArea[4].Set(-212, -215, 455, 76);

		mState.ChangeState(StateEnter);
	}

	/// <summary>
	/// Runs the current state once per frame.
	/// </summary>
	public override void Update()
	{
		if (mState != null)
		{
			mState.Execute();
		}
	}

	/// <summary>
	/// Sequence 0 sets the soft keys and starts the fade in, and sequence 1 waits for the fade to
	/// end before input is enabled.
	/// </summary>
	int StateEnter()
	{
		if (mState.Sequence == 0)
		{
			KySoftKeys.Instance.SetLabels(KySoftKeys.Label.Return, KySoftKeys.Label.None);
			KySoftKeys.Instance.SetGuiEnabled(false);

			ScreenFader.Main.FadeIn();

			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (!ScreenFader.Main.FadeRunning)
			{
				mState.ChangeState(StateMain);
			}
		}

		return 0;
	}

	/// <summary>
	/// Fades out with the soft keys disabled, and once the fade ends it opens the previous scene
	/// and passes it the mode.
	/// </summary>
	int StateLeave()
	{
		if (mState.Sequence == 0)
		{
			KySoftKeys.Instance.EnableSoftKeys(false);
			
			ScreenFader.Main.FadeOut();

			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (!ScreenFader.Main.FadeRunning)
			{
				if (mComeFromFinalResult)
				{
					KySceneFinalResult scene = (KySceneFinalResult)(base.ChangeScene("KySceneFinalResult"));
					scene.GameMode = this.GameMode;
					// The flag tells the final result scene that it was reached from this screen.
					scene.ComeFromRecordDetail = true;
				}
				else
				{
					KySceneRecord scene = (KySceneRecord)(base.ChangeScene("KySceneRecord"));
					scene.GameMode = this.GameMode;
					scene.RecordType = this.RecordType;
				}
			}

		}

		return 0;
	}

	/// <summary>
	/// Uses the same fade out as StateLeave, but opens the more-detail scene and passes it the row
	/// chosen in ConsoleSelected and the return flag, so that scene can go back along the same
	/// route.
	/// </summary>
	int StateLeaveForMoreDetail()
	{
		if (mState.Sequence == 0)
		{
			KySoftKeys.Instance.EnableSoftKeys(false);
			
			ScreenFader.Main.FadeOut();

			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (!ScreenFader.Main.FadeRunning)
			{
				KySceneRecordMoreDetail scene = (KySceneRecordMoreDetail)(base.ChangeScene("KySceneRecordMoreDetail"));
				scene.GameMode = this.GameMode;
				scene.RecordType = this.RecordType;
				scene.BigCategory = this.BigCategory;
				scene.ComeFromFinalResult = this.mComeFromFinalResult;
			}
		}
		
		return 0;
	}

	/// <summary>
	/// Lasts one frame: it enables the soft keys and the selector, then hands over to StateMain2.
	/// </summary>
	int StateMain()
	{
		KySoftKeys.Instance.EnableSoftKeys(true);

		mConsole.GuiEnabled = true;
		mState.ChangeState(StateMain2);

		return 0;
	}
	
	int StateMain2()
	{
		// Soft key 0 is Return.
		if (KySoftKeys.Instance.SelectedButtonIndex == 0)
		{
			KySoftKeys.Instance.ResetAllButtons();
			mState.ChangeState(StateLeave);
		}

		if (mState.Sequence == 0)
		{
			// Sequence 0 reads input, and a touch-down inside any row moves on to sequence 1,
			// which handles that touch on the next frame.
			mInput.Update();
			if (mInput.InputState == KyInputDrag.State.TouchDown)
			{
				bool isTouch = false;
				for (int i = 0; i < mCategoryArea.Length; ++i)
				{
					if (mCategoryArea[i].Contains(mInput.StartPosition))
					{
						isTouch = true;
						break;
					}
				}
				
				if (isTouch)
				{
					mState.Sequence = 1;
				}
			}
		}
		else if (mState.Sequence == 1)
		{
			// A touch on the selector itself is left to the button, which raises ConsoleSelected;
			// any other row touch plays the cursor sound and moves the selector to that row.
			if (mConsole.HitTest(mInput.StartPosition))
			{
			}
			else
			{
				KyAudioManager.Instance.PlayOneShot("se_cursor");

				if (mCategoryArea[0].Contains(mInput.StartPosition))
				{
					mConsole.transform.localPosition = new Vector3(17f, 145f, 1f);
				}
				else if (mCategoryArea[1].Contains(mInput.StartPosition))
				{
					mConsole.transform.localPosition = new Vector3(17f, 65f, 1f);
				}
				else if (mCategoryArea[2].Contains(mInput.StartPosition))
				{
					mConsole.transform.localPosition = new Vector3(17f, -15f, 1f);
				}
				else if (mCategoryArea[3].Contains(mInput.StartPosition))
				{
					mConsole.transform.localPosition = new Vector3(17f, -95f, 1f);
				}
				else if (mCategoryArea[4].Contains(mInput.StartPosition))
				{
					mConsole.transform.localPosition = new Vector3(17f, -175f, 1f);
				}
			}

			// Goes back to waiting for the next touch.
			mState.Sequence = 0;
		}

		return 0;
	}

	int StateMovePage()
	{
		return 0;
	}

	/// <summary>
	/// Loads the texture GameTextures/record/&lt;res&gt; and makes a sprite object named id under
	/// this scene; if the texture is missing it logs a message and returns null.
	/// </summary>
	GameObject CreateGameObjectFromTexture(string id, string res)
	{
		Texture texture = (Texture)Resources.Load("GameTextures/record/"+res, typeof(Texture));
		if (texture == null)
		{
			Debug.Log("Texture GameTextures/record/"+res+" not found.");
			return null;
		}
		
		GameObject go = new GameObject(id);
		SpriteUtil.CreateSpriteFromTexture(go, texture);
		go.name = id;
		go.transform.parent = transform;
		
		return go;
	}

	/// <summary>
	/// Maps the selector's y back to a row: 145 gives 0, 65 gives 1, -15 gives 2, -95 gives 3 and
	/// -175 gives 4, and any other y keeps the previous row. Comparing floats exactly works here
	/// because only these literal values are ever assigned to it.
	/// </summary>
	int ConsoleSelected(object sender)
	{
		mConsole.State = GuiButton.ButtonState.Up;
		mConsole.GuiEnabled = false;

		if (mConsole.transform.localPosition.y == 145f)
		{
			mBigCategory = 0;
		}
		else if (mConsole.transform.localPosition.y == 65f)
		{
			mBigCategory = 1;
		}
		else if (mConsole.transform.localPosition.y == -15f)
		{
			mBigCategory = 2;
		}
		else if (mConsole.transform.localPosition.y == -95f)
		{
			mBigCategory = 3;
		}
		else if (mConsole.transform.localPosition.y == -175f)
		{
			mBigCategory = 4;
		}

		mState.ChangeState(StateLeaveForMoreDetail);
		return 0;
	}

	/// <summary>
	/// Does the reverse of the mapping in ConsoleSelected, and any value outside 0 to 4 puts the
	/// selector on row 0.
	/// </summary>
	void SetConsolePosition(int bigCategory)
	{
		switch (bigCategory)
		{
		case 0:
			mConsole.transform.localPosition = new Vector3(17f, 145f, 1f);
			break;
		case 1:
			mConsole.transform.localPosition = new Vector3(17f, 65f, 1f);
			break;
		case 2:
			mConsole.transform.localPosition = new Vector3(17f, -15f, 1f);
			break;
		case 3:
			mConsole.transform.localPosition = new Vector3(17f, -95f, 1f);
			break;
		case 4:
			mConsole.transform.localPosition = new Vector3(17f, -175f, 1f);
			break;
			
		default:
			mConsole.transform.localPosition = new Vector3(17f, 145f, 1f);
			break;
		}
	}

	#endregion

	#region Properties

	public KyConst.GameMode GameMode
	{
		get { return mGameMode; }
		set { mGameMode = value; }
	}

	public KyConst.RecordType RecordType
	{
		get { return mRecordType; }
		set { mRecordType = value; }
	}

	public int BigCategory
	{
		get { return mBigCategory; }
		set { mBigCategory = value; }
	}

	/// <summary>
	/// This property can only be set; the value is read inside the class.
	/// </summary>
	public bool ComeFromFinalResult
	{
		set { mComeFromFinalResult = value; }
	}
	
	#endregion
}
