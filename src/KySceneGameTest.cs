/*
 * Drives a hidden test screen through a per-frame state machine. Start wires five labeled buttons
 * to handlers with input off, then enters StateEnter, which fades in and hands control to
 * StateMain. StateMain turns the buttons on and, each frame, polls the Return soft key and any
 * number pad opened by the score button. The results buttons record a game mode and switch to
 * StateLeaveForDebugResults, which fades out and passes that mode to the results scene. The reset
 * buttons reinitialize and save one mode's progress without leaving the screen.
 */
using UnityEngine;

public class KySceneGameTest : KyScene {
	private GameObject mResultTable;

	private KyButtonLabeled mDebugResultsForKukiyomi;
	private KyButtonLabeled mInitForKukiyomi;
	private KyButtonLabeled mDebugResultsForYomanai;
	private KyButtonLabeled mInitForYomanai;
	private KyButtonLabeled mExtraScore;

	/// <summary>
	/// Non-null only while a score entry is pending; set by OpenKeyboardForExtraScore and cleared
	/// in StateMain once the keyboard is inactive and reports done.
	/// </summary>
	private iPhoneKeyboard mKeyboard;

	/// <summary>
	/// Mode handed to the results scene: 0 for kukiyomi, 1 for yomanai, -1 until a results button
	/// is pressed.
	/// </summary>
	int mGameMode = -1;
	/// <summary>
	/// Score text typed by the tester; parsed only when a keyboard reports done.
	/// </summary>
	string mInputString = string.Empty;
	
	/// <summary>
	/// Each state function runs once per frame through Execute and steps by its Sequence counter,
	/// so a fade is split into a start step and a polling step.
	/// </summary>
	private KyStateManager mState = new KyStateManager ();

	/// <summary>
	/// 開始処理
	/// </summary>
	void Start () {
		KyUtil.SetText( this.gameObject, "navi/title", KyText.GetText(20028) );

		mGameMode = -1;

		// [きくよみ試験のデータを表示]
		mDebugResultsForKukiyomi = KyUtil.GetComponentInChild<KyButtonLabeled>(this.gameObject, "kukiyomi");
		mDebugResultsForKukiyomi.ButtonSelected += DebugResultsForKukiyomi;
		// Buttons stay disabled until StateMain's first step, so nothing can be pressed during the
		// fade-in.
		mDebugResultsForKukiyomi.GuiEnabled = false;

		// [きくよみ試験のデータをリセット]
		mInitForKukiyomi = KyUtil.GetComponentInChild<KyButtonLabeled>(this.gameObject, "kukireset");
		mInitForKukiyomi.ButtonSelected += InitForKukiyomi;
		mInitForKukiyomi.GuiEnabled = false;

		// [よめない試験のデータを表示]
		mDebugResultsForYomanai = KyUtil.GetComponentInChild<KyButtonLabeled>(this.gameObject, "yomanai");
		mDebugResultsForYomanai.ButtonSelected += DebugResultsForYomanai;
		mDebugResultsForYomanai.GuiEnabled = false;

		// [よめない試験のデータをリセット]
		mInitForYomanai = KyUtil.GetComponentInChild<KyButtonLabeled>(this.gameObject, "yomareset");
		mInitForYomanai.ButtonSelected += InitForYomanai;
		mInitForYomanai.GuiEnabled = false;

		// [得点入力]
		mExtraScore = KyUtil.GetComponentInChild<KyButtonLabeled>(this.gameObject, "extrascore");
		mExtraScore.ButtonSelected += OpenKeyboardForExtraScore;
		mExtraScore.GuiEnabled = false;

		// 状態設定
		mState.ChangeState(StateEnter);
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	public override void Update () {
		if (mState != null) {
			mState.Execute();
		}
	}
	
	/// <summary>
	/// On platforms other than iPhone and Android, draws a 230x60 text field at (100, 20) that
	/// edits mInputString directly.
	/// </summary>
	void OnGUI() {
		// デバック用テキスト入力
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
			float x = 100;
			float y = 20;
			Rect dispPos = new Rect (x, y, 230, 60);
			mInputString = GUI.TextField (dispPos, mInputString);
		}
	}
	
	/// <summary>
	/// 開始状態からの遷移処理
	/// </summary>
	private int StateEnter() {
		// Sequence 0 runs once to start the fade-in; Sequence 1 waits until the fade ends before
		// switching to StateMain.
		if (mState.Sequence == 0) {
			KyAudioManager.Instance.Stop(2);
			
			KySoftKeys.Instance.SetLabels(KySoftKeys.Label.Return, KySoftKeys.Label.None);
			KySoftKeys.Instance.SetGuiEnabled(false);
			ScreenFader.Main.FadeIn();
			
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			if(!ScreenFader.Main.FadeRunning) {
				mState.ChangeState(StateMain);
			}
		}
		return 0;
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	private int StateLeaveForDebugResults() {
		if (mState.Sequence == 0) {
			// Soft keys go off before the fade-out so Return cannot start another transition
			// mid-fade.
			KySoftKeys.Instance.EnableSoftKeys(false);
			mDebugResultsForKukiyomi.GuiEnabled = false;
			mDebugResultsForYomanai.GuiEnabled = false;
			mInitForKukiyomi.GuiEnabled = false;
			mInitForYomanai.GuiEnabled = false;
			ScreenFader.Main.FadeOut();
			mState.Sequence++;
		} else if (mState.Sequence == 1) {
			// When the fade ends, the results scene loads and receives the stored mode, for
			// example 1 after the yomanai button.
			if(!ScreenFader.Main.FadeRunning) {
				KySceneDebugResults scene = (KySceneDebugResults)ChangeScene("KySceneDebugResults");
			    scene.GameMode = mGameMode;
			}
		}
		return 0;
	}
	
	private int StateLeave() {
		if(mState.Sequence == 0) {
			KySoftKeys.Instance.EnableSoftKeys(false);
			ScreenFader.Main.FadeOut();
			mState.Sequence++;
		}
		else if(mState.Sequence == 1) {
			if(!ScreenFader.Main.FadeRunning) {
				KyScene scene = ChangeScene( "KySceneMainMenu" );
			}
		}
		return 0;
	}

	/// <summary>
	/// メイン状態
	/// </summary>
	private int StateMain() {
		// 初期設定
		if (mState.Sequence == 0) {
			KySoftKeys.Instance.EnableSoftKeys(true);
			mDebugResultsForKukiyomi.GuiEnabled = true;
			mDebugResultsForYomanai.GuiEnabled = true;
			mInitForKukiyomi.GuiEnabled = true;
			mInitForYomanai.GuiEnabled = true;
			mExtraScore.GuiEnabled = true;
			
			mState.Sequence++;
		}
		else if (mState.Sequence == 1) {
			// もどる
			if (KySoftKeys.Instance.SelectedButtonIndex == 0) {
				KySoftKeys.Instance.ResetAllButtons();
				mState.ChangeState(StateLeave);
			}

			if(mKeyboard != null){
				Debug.Log("mKeyboard.active="+mKeyboard.active+" mInputString="+mInputString+" mKeyboard.done="+mKeyboard.done);
				// While the keyboard is visible its text is copied every frame; when done, the
				// label shows the text and TrialScore changes only if the text parses as an int,
				// so an empty entry keeps the old score.
				if(mKeyboard.active){
					mInputString = mKeyboard.text;
					DebugUtil.Log("mInputString="+mInputString);
					
					if(mKeyboard.done){
						Debug.Log("mKeyboard.done is true... mInputString="+mInputString);
						mKeyboard.active = false;
						KyUtil.SetText( this.gameObject, "extrascore/name", mInputString );
						int score;
						if (int.TryParse(mInputString, out score)) {
							KyApplication.Instance.TrialScore = score;
						}
						Debug.Log("TrialScore="+KyApplication.Instance.TrialScore);
					}
				}else{
					// A keyboard that closed with done set gets the same apply step, then the
					// reference is dropped so polling stops.
					if(mKeyboard.done){
						Debug.Log("mKeyboard.done is true... mInputString="+mInputString);
						mKeyboard.active = false;
						KyUtil.SetText( this.gameObject, "extrascore/name", mInputString );
						int score;
						if (int.TryParse(mInputString, out score)) {
							KyApplication.Instance.TrialScore = score;
						}
						Debug.Log("TrialScore="+KyApplication.Instance.TrialScore);
						mKeyboard = null;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// きくよみ試験のデータを表示
	/// </summary>
	int DebugResultsForKukiyomi( object sender ) {
		mDebugResultsForKukiyomi.State = GuiButton.ButtonState.Up;
		// Disabled so a second press cannot restart the leave state during the fade-out.
		mDebugResultsForKukiyomi.GuiEnabled = false;
		mGameMode = 0;

		mState.ChangeState(StateLeaveForDebugResults);
		return 0;
	}

	/// <summary>
	/// きくよみ試験のデータをリセット
	/// </summary>
	int InitForKukiyomi( object sender ) {
		mInitForKukiyomi.State = GuiButton.ButtonState.Up;

		// Resets kukiyomi progress in memory and writes it to storage at once.
		KySaveData.IntermitData1.Initialize ();
		KySaveData.Instance.Save (KySaveData.DataKind.Intermit1);

		return 0;
	}

	/// <summary>
	/// よめない試験のデータを表示
	/// </summary>
	int DebugResultsForYomanai( object sender ) {
		mDebugResultsForYomanai.State = GuiButton.ButtonState.Up;
		mDebugResultsForYomanai.GuiEnabled = false;
		mGameMode = 1;
		mState.ChangeState(StateLeaveForDebugResults);
		return 0;
	}

	/// <summary>
	/// よめない試験のデータをリセット
	/// </summary>
	int InitForYomanai( object sender ) {
		mInitForYomanai.State = GuiButton.ButtonState.Up;

		KySaveData.IntermitData2.Initialize ();
		KySaveData.Instance.Save (KySaveData.DataKind.Intermit2);
		return 0;
	}

	/// <summary>
	/// 得点入力
	/// </summary>
	int OpenKeyboardForExtraScore( object sender ) {
		DebugUtil.Log("OpenKeyboardForextraScore() called!!");
		mExtraScore.State = GuiButton.ButtonState.Up;
		// Opens an empty number pad; StateMain reads its text on later frames.
		mKeyboard = iPhoneKeyboard.Open("", iPhoneKeyboardType.NumberPad);
		return 0;
	}
}
