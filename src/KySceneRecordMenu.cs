/*
 * Shows a record menu with two game-mode buttons and a Return soft key. Start fills MainList and
 * places the comment, then a state machine fades in (StateEnter), enables input and watches Return
 * (StateMain), and fades out to change scene according to mSceneResult (StateLeave). A list
 * selection arrives through MainMenuButtonSelected, which refuses Yomanai while GameClearCount[1]
 * is zero by showing the comment instead of leaving.
 */
using UnityEngine;
using System.Collections;

/**
 * 記録：メニュー
 */
public class KySceneRecordMenu : KyScene
{
	#region Types

	/// <summary>
	/// These values are stored as ints in the button data and cast back in MainMenuButtonSelected,
	/// so each one must match the index given in Start.
	/// </summary>
	public enum Result
	{
		None,
		Kukiyomi,
		Yomanai,
		Return,
	}

	#endregion
	
	#region Fields

	public GuiScrollList MainList;
	public SpriteTextCustom NaviSprite;

	/// <summary>
	/// Set by the button handler or by the Return key, and read by StateLeave.
	/// </summary>
	private KySceneRecordMenu.Result mSceneResult;
	private KyStateManager mState = new KyStateManager();

	#endregion

	#region Methods
	
	void Start()
	{
		NaviSprite.Text = KyText.GetText(20106);
		NaviSprite.UpdateAll();

		KyUtil.SetText(gameObject, "comment/name", KyText.GetText(20073));

		Transform tf = transform.Find("comment");
		Vector3 pos = tf.localPosition;
		// The comment's y is 230 minus the orthographic size, so a size of 240 gives -10.
		pos.y = 220+10 - Camera.main.orthographicSize; //10:補正値
		tf.localPosition = pos;

		// リストの項目を設定
		ArrayList data = new ArrayList();
		data.Add(new KyButtonLabeled.Data((int)Result.Kukiyomi, KyText.GetText(20000)));
		//もっと読ませないメニューは解禁されるまで選択出来ない
		data.Add(new KyButtonLabeled.Data((int)Result.Yomanai, KyText.GetText(20002)));
		MainList.DataSet = data;
		MainList.ButtonSelected += MainMenuButtonSelected;
		MainList.CreateList();
		// The list stays disabled until StateMain enables it.
		MainList.SetGuiEnabled(false);

		mState.ChangeState(StateEnter);
	}

	public override void Update()
	{
		if (mState != null)
		{
			mState.Execute();
		}
	}

	//初期化
	int StateEnter()
	{
		if (mState.Sequence == 0)
		{
			// If the texture is missing, the state returns without advancing Sequence, so it tries
			// to load again every frame.
			Texture texture = (Texture)Resources.Load("GameTextures/record/menu_slide_04", typeof(Texture));
			if (texture == null)
			{
				Debug.Log("Texture GameTextures/record/menu_slide_04 not found.");
				return 0;
			}
			GameObject slide = new GameObject("menuslide");
			SpriteUtil.CreateSpriteFromTexture(slide, texture);
			slide.name = "menuslide";
			slide.transform.parent = transform;
			slide.transform.localPosition = new Vector3(-160f, -60f, 1f);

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
	
	int StateMain()
	{
		if (mState.Sequence == 0)
		{
			KySoftKeys.Instance.SetGuiEnabled(true);
			MainList.SetGuiEnabled(true);
	
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			// Only the Return soft key is polled here, because list choices arrive through
			// MainMenuButtonSelected.
			if (KySoftKeys.Instance.SelectedButtonIndex == 0)
			{
				KySoftKeys.Instance.ResetAllButtons();
				mSceneResult = Result.Return;
				mState.ChangeState(StateLeave);
				return 0;
			}
		}

		return 0;
	}

	int StateLeave()
	{
		if (mState.Sequence == 0)
		{
			KySoftKeys.Instance.EnableSoftKeys(false);
			MainList.SetGuiEnabled(false);

			ScreenFader.Main.FadeOut();

			// Audio is stopped only when going to a record screen, and Return leaves it playing.
			if (mSceneResult == Result.Kukiyomi ||
			    mSceneResult == Result.Yomanai)
			{
				KyAudioManager.Instance.Stop(2f);
			}

			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (!ScreenFader.Main.FadeRunning)
			{
				switch (mSceneResult)
				{
				case Result.Kukiyomi:
				{
					// Both modes open KySceneRecord with the Recent record type.
					KySceneRecord scene = (KySceneRecord)(base.ChangeScene("KySceneRecord"));
					scene.GameMode = KyConst.GameMode.KukiYomi;
					scene.RecordType = KyConst.RecordType.Recent;
					break;
				}
					
				case Result.Yomanai:
				{
					KySceneRecord scene = (KySceneRecord)(base.ChangeScene("KySceneRecord"));
					scene.GameMode = KyConst.GameMode.Yomanai;
					scene.RecordType = KyConst.RecordType.Recent;
					break;
				}
					
				case Result.Return:
					base.ChangeScene("KySceneMainMenu");
					break;
				}
			}
			
		}

		return 0;
	}

	/**
	 * メニュー選択処理
	 */
	int MainMenuButtonSelected(object sender)
	{
		KyButtonLabeled.Data data = (KyButtonLabeled.Data)(MainList.SelectedButton.UserData);
		mSceneResult = (Result)(data.Index);
		
		// While Yomanai is locked, the list is re-enabled, the button is released, and the
		// comment's z is set to -1 while the scene stays.
		if (mSceneResult == Result.Yomanai && KySaveData.RecordData.GameClearCount[1] == 0)
		{
			MainList.SetGuiEnabled(true);
			MainList.SelectedButton.State = GuiButton.ButtonState.Up;
			MainList.SelectedButton.Refresh();

			GameObject tips = KyUtil.FindChild(gameObject, "comment");
			tips.transform.localPosition = new Vector3(tips.transform.localPosition.x, tips.transform.localPosition.y, -1f);
		}
		else
		{
			mState.ChangeState(StateLeave);
		}

		return 0;
	}

	#endregion
}
