/*
 * Runs an activation-code entry screen as a state machine that is polled every frame. Start sets
 * up the labels and enters StateSnInput. Update runs the current state and then advances the
 * message blink. StateSnInput moves through mState.Sequence: it builds the input prefab, waits for
 * the fade, opens the number pad, and mirrors the typed text into two rows. The button callbacks
 * only set Sequence, to 3 for yes or 99 for no, so they take effect on the next Execute. Leaving
 * resets IAPManager and loads the main menu.
 */
using System;
using UnityEngine;

public class KySceneIap : KyScene
{
	public GameObject SnConfirmPrefab;
	public GameObject SnCodeInputPrefab;

	GameObject gobj;

	/// <summary>
	/// Holds the same "message" object that dispCommunicating writes text into; CommunicatingUpdate
	/// recolours its vertices.
	/// </summary>
	GameObject	Communicating;					/// 通信中表示
	bool		CommunicatingFlag;				/// 通信中フラグ
	/// <summary>
	/// Used as a phase angle in radians for Mathf.Sin; it is reset to 1 each time the message is
	/// shown.
	/// </summary>
	float		CommunicatingAlpha;				/// 通信中表示用 alpha値
	iPhoneKeyboard	keyboard;
	KyStateManager	mState			= new KyStateManager();		/// public ではないけど
	String			input_str		= String.Empty;
	GuiButton		mButtonYes;
	GuiButton		mButtonNo;
	GuiButton		mButtonIAP;
	GameObject		mDialogBox;
	public int		errCode;					/// 固有コード
	public String	pinCodeResult	= String.Empty;
	String			input_str2		= String.Empty;
	public string NextScene;

	private void Start()
	{
		//============== お約束 ==============
		KyUtil.AlignTop(KyUtil.FindChild(gameObject, "navi"), 0f);
		KyUtil.SetText(gameObject, "navi/label", "IAP");

		KyUtil.AlignBottom(KyUtil.FindChild(gameObject, "message"), 45f);
		KyUtil.SetText(gameObject, "message", "TEST");

		Communicating = KyUtil.FindChild(gameObject, "message");
		dispCommunicating(false);							/// 通信中かどうか

		KySoftKeys.Instance.SetLabels(KySoftKeys.Label.None, KySoftKeys.Label.None);

		mState.ChangeState(StateSnInput);
	}

	public override void Update()
	{
		if (mState != null) {
			mState.Execute();
		}

		CommunicatingUpdate();									/// 通信中アニメカット変更
	}

	//	debug
	void OnGUI() {
		// Off mobile, this text field writes input_str directly so a code can be entered without
		// the number pad.
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android) {
			float x = 100; float y = 20;
			Rect reg = new Rect(x, y, 230, 60);
	        input_str = GUI.TextField (reg, input_str);
		}
	}

	private void dispCommunicating(bool disp)
	{
		if (disp == true) {
			KyUtil.SetText(gameObject, "message", KyText.GetText(24040));
			CommunicatingAlpha = 1f;
		}
		else {
			KyUtil.SetText(gameObject, "message", String.Empty);
		}

		CommunicatingFlag = disp;
	}

	//	CommunicatingFlag があらわれたら、テキスト点滅してるように表示
	private void CommunicatingUpdate()
	{
		if (CommunicatingFlag == true) {
			if (Communicating != null)
			{
				// The alpha is sin(phase)/3 + 0.66, which ranges from about 0.33 to 0.99. The
				// phase starts at 1, so the first frame gives about 0.94, and a full blink takes
				// 160 frames.
				float alpha = Mathf.Sin(CommunicatingAlpha);
				CommunicatingAlpha += (float)(Mathf.PI / 80f);
				Color color = new Color(0f, 0f, 0f, (alpha / 3 + 0.66f));
				SpriteUtil.SetVerticesColor(Communicating, color);
			} else {
				print ("Communicating NULL?");
			}
		}
	}

	//	メニュー
	private int StateSnInput()
	{
		if (mState.Sequence == 0) {
			// Only the first pass builds the prefab; if the prefab is unassigned, the screen
			// leaves straight away.
			if (gobj == null && SnCodeInputPrefab != null) {
				gobj = GameObject.Instantiate(SnCodeInputPrefab) as GameObject;
				gobj.transform.parent = transform;
				input_str = String.Empty;
				KyUtil.SetText(gobj, "message", "請輸入啟動碼");
				KyUtil.SetText(gobj, "btnYes", KyText.GetText(22002));
				KyUtil.SetText(gobj, "btnNo", KyText.GetText(22003));
				GuiButton yes = KyUtil.GetComponentInChild<GuiButton>(gobj, "btnYes");
				GuiButton no  = KyUtil.GetComponentInChild<GuiButton>(gobj, "btnNo");
				// The buttons stay disabled until the fade ends, so a tap cannot jump the sequence
				// early.
				yes.GuiEnabled = false;
				no.GuiEnabled = false;
				yes.ButtonSelected += StatePinInputYes;
				no .ButtonSelected += StatePinInputNo;
				GuiButton waku = KyUtil.GetComponentInChild<GuiButton>(gobj, "pinwaku");
				waku.GuiEnabled = false;
				waku.ButtonSelected += StatePinWaku;
				dispCommunicating(false);
				mState.Sequence += 1;
			}
			else {
				mState.ChangeState(StateLeave);
				mState.Sequence = 0;
			}

		}
		else if (mState.Sequence == 1) {
			if (!ScreenFader.Main.FadeRunning) {

				GuiButton yes = KyUtil.GetComponentInChild<GuiButton>(gobj, "btnYes");
				GuiButton no  = KyUtil.GetComponentInChild<GuiButton>(gobj, "btnNo");
				yes.GuiEnabled = true;
				no.GuiEnabled = true;
				keyboard = iPhoneKeyboard.Open("", iPhoneKeyboardType.NumberPad);
				mState.Sequence += 1;
			}
		}
		else if (mState.Sequence == 2) {
			//	入力処理
			if (keyboard.active) {
				input_str = keyboard.text;
				if (keyboard.done) {
					keyboard.active = false;
				}
			}
			else {
				GuiButton waku = KyUtil.GetComponentInChild<GuiButton>(gobj, "pinwaku");
				if (!waku.GuiEnabled) {
					waku.ChangeState(GuiButton.ButtonState.Up);
					waku.GuiEnabled = true;
				}
			}

			// Writing the truncated text back keeps the keyboard at the 16-digit cap; 17 digits
			// become the first 16.
			if (input_str.Length > 16) {
				input_str = input_str.Substring(0, 16);
				keyboard.text = input_str;
			}
			// Row one shows the first 8 digits and row two the rest. For example, 12 digits show
			// "12345678" above and "9012" below.
			if (input_str.Length <= 8) {
				KyUtil.SetText(gobj, "pincode", input_str);
				KyUtil.SetText(gobj, "pincode2", String.Empty);
 			}
			else if (input_str.Length <= 16) {
				KyUtil.SetText(gobj, "pincode", input_str.Substring(0, 8));
				KyUtil.SetText(gobj, "pincode2", input_str.Substring(8));
			}

		}
		else if (mState.Sequence == 3) {
					// This repeats every frame, storing the code and restarting the blink, until Y
					// is released.
					SendSnCodeToCheck(input_str);
			dispCommunicating(true);
			GuiButton waku = KyUtil.GetComponentInChild<GuiButton>(gobj, "pinwaku");
			waku.GuiEnabled = false;
			if (Input.GetKeyUp(KeyCode.Y)) {
				mState.Sequence += 1;
			}
		}
		else if (mState.Sequence == 99) {
			mState.ChangeState(StateLeave);
			mState.Sequence = 0;
		}

		return 0;
	}

	private int StatePinInputYes(object sender)
	{
		mState.Sequence = 3;
		return 0;
	}

	private int StatePinInputNo(object sender)
	{
		mState.Sequence = 99;
		return 0;
	}

	private int StatePinWaku(object sender)
	{
		keyboard = iPhoneKeyboard.Open(input_str, iPhoneKeyboardType.NumberPad);
		GuiButton waku = KyUtil.GetComponentInChild<GuiButton>(gobj, "pinwaku");
		waku.GuiEnabled = false;
		print("PinWaku Push");
		return 0;
	}

	private int StateLeave()
	{
		(FindObjectOfType(typeof(IAPManager)) as IAPManager).reset();
		ChangeScene("KySceneMainMenu");
		return 0;
	}

	public void SendSnCodeToCheck(String m_PIN){
		print ("pin code = "+m_PIN);
		// The confirmed code stays readable in the public pinCodeResult.
		pinCodeResult = m_PIN;
	}
	

}
