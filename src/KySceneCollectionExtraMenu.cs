/*
 * Runs the extras menu as a small state machine: Start fills the list with three entries and
 * enters StateEnter, and Update runs the current state each frame. StateEnter adds a slide sprite
 * and fades in, StateMain enables input and watches the soft keys, and StateLeave fades out and
 * changes scene. A list pick or the return soft key sets mSceneResult before StateLeave, which
 * reads it once the fade ends.
 */
using UnityEngine;
using System.Collections;

public class KySceneCollectionExtraMenu : KyScene {
	public enum Result {
		None = 0,
		Stopwatch,
		Wave,
		Hellrhythm,
		Return,
	};
	
	public GuiScrollList MainList;
	public SpriteTextCustom NaviSprite;
	public KyConst.GameMode GameMode;
	
	private Result mSceneResult = Result.None;
	private KyStateManager mState = new KyStateManager();
	
	// Use this for initialization
	void Start () {
		NaviSprite.Text = KyText.GetText(20108);
		NaviSprite.UpdateAll();
		{
			ArrayList dataSet = new ArrayList();
			// Data indices 1 to 3 match the Stopwatch, Wave and Hellrhythm values of Result,
			// because the handler casts the index straight to Result.
			dataSet.Add(new KyButtonLabeled.Data(1, KyText.GetText(20054)));
			dataSet.Add(new KyButtonLabeled.Data(2, KyText.GetText(20052)));
			dataSet.Add(new KyButtonLabeled.Data(3, KyText.GetText(20053)));
			MainList.DataSet = dataSet;
			MainList.ButtonSelected += MainMenuButtonSelected;
			MainList.CreateList();
			// The list stays disabled until StateMain, so no pick can arrive during the fade-in.
			MainList.SetGuiEnabled(false);
		}
		mState.ChangeState(StateEnter);
	}
	
	// Update is called once per frame
	public override void Update () {
		if (mState != null) {
			mState.Execute();
		}
	}
	
	private int StateEnter(){
		if (mState.Sequence == 0){
			Texture texture = (Texture)Resources.Load(
				"GameTextures/menu/menu_slide_06", typeof(Texture));
			if (texture == null){
				Debug.Log("Texture GameTextures/menu/menu_slide_06 not found.");
				// Without the texture the state stays at sequence 0 and retries every frame, so
				// the menu never fades in.
				return 0;
			}
				GameObject go = new GameObject("menuslide");
				SpriteUtil.CreateSpriteFromTexture(go, texture);
				go.name = "menuslide";
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(-130.0f, -60.0f, 1.0f);
				KySoftKeys.Instance.SetLabels(KySoftKeys.Label.Return, KySoftKeys.Label.None);
				KySoftKeys.Instance.SetGuiEnabled(false);
				ScreenFader.Main.FadeIn();
				mState.Sequence++;
		}
		else if (mState.Sequence == 1){
			if (ScreenFader.Main.FadeRunning == false){
				mState.ChangeState(StateMain);
			}
		}
		return 0;
	}
	
	private int StateMain(){
		if (mState.Sequence == 0){
			KySoftKeys.Instance.SetGuiEnabled(true);
			MainList.SetGuiEnabled(true);
			mState.Sequence++;
		}
		else if (mState.Sequence == 1){
			switch (KySoftKeys.Instance.SelectedButtonIndex) {
			// Soft key index 0 is the Return label set in StateEnter.
			case 0:
				KySoftKeys.Instance.ResetAllButtons();
				mSceneResult = Result.Return;
				mState.ChangeState(StateLeave);
				break;
			default: break;
			}
		}
		return 0; 
	}
	
	private int StateLeave(){
		if (mState.Sequence == 0){
			KySoftKeys.Instance.EnableSoftKeys(false);
			MainList.SetGuiEnabled(false);
			ScreenFader.Main.FadeOut();
			mState.Sequence++;
		}
		else if (mState.Sequence == 1){
			// The next scene is chosen only once the fade-out ends, and every collection list gets
			// 6 pages of 4 items.
			if (ScreenFader.Main.FadeRunning == false){
				switch (mSceneResult){
				case Result.Stopwatch:
				{
					KySceneCollectionList scene = ChangeScene("KySceneCollectionList") as KySceneCollectionList;
					scene.CollectionType = KyCollectionIndexTable.CollectionType.Stopwatch;
					scene.PageMax = 6;
					scene.ItemCountInPage = 4;
					break;
				}
				case Result.Wave:
				{
					KySceneCollectionList scene = ChangeScene("KySceneCollectionList") as KySceneCollectionList;
					scene.CollectionType = KyCollectionIndexTable.CollectionType.Wave;
					scene.PageMax = 6;
					scene.ItemCountInPage = 4;
					break;
				}
				case Result.Hellrhythm:{
					KySceneCollectionList scene = ChangeScene("KySceneCollectionList") as KySceneCollectionList;
					scene.CollectionType = KyCollectionIndexTable.CollectionType.Hellrhythm;
					scene.PageMax = 6;
					scene.ItemCountInPage = 4;
					break;
				}
				case Result.Return: // to main menu
				{
					ChangeScene("KySceneCollectionMenu");
					break;
				}
				}
			}
		}
		return 0;
	}
	
	private int MainMenuButtonSelected(object sender){
		KyButtonLabeled.Data data = (KyButtonLabeled.Data)(MainList.SelectedButton.UserData);
		mSceneResult = (Result)data.Index;
		// A pick goes straight to StateLeave, which turns off the list and soft keys before fading
		// out.
		mState.ChangeState(StateLeave);
		return 0;
	}
}
