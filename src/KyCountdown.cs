/*
 * Plays a timed countdown scene frame by frame. StateCheckDir uses mState.Sequence as a step
 * number and tempTime as the seconds spent in that step. It creates and destroys number sprites
 * over ten count steps, then runs a celebration with ribbons and falling snow, then shows closing
 * text. Flags raised at set moments mark timing windows, and CheckResult, called from outside,
 * grades a call against them into InternalResult. MakeResult writes that grade, and sometimes a
 * secret value, to the script variables, while the variable end is set as the scene reaches its
 * stages.
 */
using System;
using UnityEngine;

public class KyCountdown : KyScriptObject
{
	public int 						mTime = 150;
	/// <summary>
	/// -1 means not graded yet, 0 to 3 are grades, and 4 marks the extra ending reached in step 14.
	/// </summary>
	int								InternalResult = -1;
	private GameObject[]			mBig = new GameObject[10];
	private GameObject[]			mMid = new GameObject[10];
	private GameObject[]			mSma = new GameObject[10];
	private GameObject[]			mGirl = new GameObject[2];
	private GameObject[]			mText = new GameObject[3];
	private GameObject[]			mBox = new GameObject[2];
	private GameObject[]			mHappy = new GameObject[2];
	private GameObject[]			mBackground = new GameObject[2];
	private GameObject[]			mRibon = new GameObject[4];
	private GameObject 				mSiinn;
	private GameObject 				rect;
	private GameObject				rect1;
	private GameObject				screen;
	private GameObject				mRainen;
	private GameObject[]			snow = new GameObject[20];
	/// <summary>
	/// Counts the timed events already fired in the current step so that each fires once; it is
	/// reset on every step change.
	/// </summary>
	private int						TimeSequece = 0;
	/// <summary>
	/// Exactly 0 marks a step's first frame, because it is reset to 0 on each change and only
	/// increased after the checks.
	/// </summary>
	private float					tempTime = 0;
	private int						actionStart = 0;
	private bool					start_snow = false;
	/// <summary>
	/// These flags are the windows read by CheckResult. IsResult2 runs from the start of step 11 to
	/// the start of step 12, IsCorretTiming covers the first 2.333 s of step 12, and IsResult1 runs
	/// from there to 2.5 s into step 13.
	/// </summary>
	private bool					IsCorretTiming = false;
	private bool					IgnoreTiming = false;
	private bool					MCTiming = false;
	private bool					IsResult1 = false;
	private bool					IsResult2 = false;

	private KyStateManager mState = new KyStateManager ();

	protected override void Start()
	{
		base.Start ();
		mRainen		= KyUtil.FindSibling (gameObject, "rainen");
		screen		= KyUtil.FindSibling (gameObject, "screen_gir");
		rect		= KyUtil.FindSibling (gameObject, "rect");
		mText[0]	= KyUtil.FindSibling (gameObject, "moji1");
		mText[1]	= KyUtil.FindSibling (gameObject, "moji2");
		mText[2]	= KyUtil.FindSibling (gameObject, "moji3");
		mBox[0]		= KyUtil.FindSibling (gameObject, "textbox1");
		mBackground[0] = KyUtil.FindSibling (gameObject, "bg1");
		mBackground[1] = KyUtil.FindSibling (gameObject, "bg2");
		mHappy[0]	= KyUtil.FindSibling (gameObject, "happy1");
		mHappy[1]	= KyUtil.FindSibling (gameObject, "happy2");
		KyUtil.SetVisibleWithChildren (mHappy[0], false);
		KyUtil.SetVisibleWithChildren (mHappy[1], false);
		KyUtil.SetVisibleWithChildren (mBackground[1], false);
		KyUtil.SetVisibleWithChildren (mText[1], false);
		KyUtil.SetVisibleWithChildren (mText[2], false);
		mGirl[0]	= KyUtil.FindSibling (gameObject, "bko1");
		mGirl[1]	= KyUtil.FindSibling (gameObject, "bko2");
		KyUtil.SetVisibleWithChildren (mGirl[1], false);
		// Grading is blocked until the first count step starts.
		IgnoreTiming = true;
		tempTime = 0;

		mState.ChangeState (StateCheckDir);
	}

	protected override void UpdateCore ()
	{
		mState.Execute ();
	}


	private int StateCheckDir ()
	{
		if (start_snow)
		{
			for (int i=0; i < 20; ++i) {
				// Once snowDrop has created the snow, it falls at 25 units per second.
				snow [i].transform.Translate (new Vector3(0, -25, 0) * DeltaTime);
			}
		}
		if (mState.Sequence == 0)
		{
			// Step 0 is a 2.333 s lead-in before the first number.
			if (tempTime < 2.333f) tempTime += DeltaTime;
			else {++mState.Sequence; tempTime = 0;}
		}
		else if (mState.Sequence == 1)
		{
			// Every count step lasts until tempTime reaches 1.167 s, then stops the sound and
			// advances. At 0.583 s the large number is replaced with the mid-size one.
			if (tempTime == 0)
			{
				KyAudioManager.Instance.PlayOneShot ("se_countdown");
				KyUtil.SetVisibleWithChildren (screen, false);
				KyUtil.SetVisibleWithChildren (rect, false);
				KyUtil.SetVisibleWithChildren (mText[0], false);
				KyUtil.SetVisibleWithChildren (mBox[0], false);
				mBig [mState.Sequence - 1] = CommandManager.CreateKyObject ("b" + mState.Sequence.ToString (), "countdown/countdown_11_10");
				mBig [mState.Sequence - 1].transform.localPosition = new Vector3 (0, 86, 9);
				KyUtil.SetVisibleWithChildren (mBig[mState.Sequence - 1], true);
				mSma [mState.Sequence - 1] = CommandManager.CreateKyObject ("r" + mState.Sequence.ToString (), "countdown/countdown_09_10");
				mSma [mState.Sequence - 1].transform.localPosition = new Vector3 (170, 173, 4);
				KyUtil.SetVisibleWithChildren (mSma[mState.Sequence - 1], true);
				// Grading opens with the first number.
				IgnoreTiming = false;
			}
			else if (tempTime >= 0.583f && TimeSequece == 0)
			{
				KyUtil.SetVisibleWithChildren (mGirl[0], false);
				KyUtil.SetVisibleWithChildren (mGirl[1], true);
				UnityEngine.Object.Destroy (mBig[mState.Sequence - 1]);
				mMid [mState.Sequence - 1] = CommandManager.CreateKyObject ("s" + mState.Sequence.ToString (), "countdown/countdown_10_10");
				mMid [mState.Sequence - 1].transform.localPosition = new Vector3 (0, 86, 9);
				KyUtil.SetVisibleWithChildren (mMid[mState.Sequence - 1], true);
				++TimeSequece;
			}

			if (tempTime < 1.167f) tempTime += DeltaTime;
			else {++mState.Sequence; tempTime = 0; TimeSequece = 0; KyAudioManager.Instance.Stop (0);}
		}
		else if (mState.Sequence >= 2 && mState.Sequence <= 10)
		{
			// Steps 2 to 10 remove the previous step's mid and small sprites (index Sequence - 2)
			// and build new ones at index Sequence - 1. The name suffix counts down: step 2 loads
			// countdown_11_09 and countdown_09_19, and step 10 loads countdown_11_01 and
			// countdown_09_11.
			if (tempTime == 0)
			{
				KyAudioManager.Instance.PlayOneShot ("se_countdown");
				KyUtil.SetVisibleWithChildren (mGirl[1], false);
				KyUtil.SetVisibleWithChildren (mGirl[0], true);
				UnityEngine.Object.Destroy (mMid[mState.Sequence - 2]);
				UnityEngine.Object.Destroy (mSma[mState.Sequence - 2]);
				mBig [mState.Sequence - 1] = CommandManager.CreateKyObject ("b" + mState.Sequence.ToString (), "countdown/countdown_11_0" + (11 - mState.Sequence).ToString ());
				mBig [mState.Sequence - 1].transform.localPosition = new Vector3 (0, 86, 9);
				KyUtil.SetVisibleWithChildren (mBig[mState.Sequence - 1], true);
				mSma [mState.Sequence - 1] = CommandManager.CreateKyObject ("r" + mState.Sequence.ToString (), "countdown/countdown_09_" + (21 - mState.Sequence).ToString ());
				mSma [mState.Sequence - 1].transform.localPosition = new Vector3 (170, 173, 4);
				KyUtil.SetVisibleWithChildren (mSma[mState.Sequence - 1], true);
			}
			else if (tempTime >= 0.583f && TimeSequece == 0)
			{
				KyUtil.SetVisibleWithChildren (mGirl[0], false);
				KyUtil.SetVisibleWithChildren (mGirl[1], true);
				UnityEngine.Object.Destroy (mBig[mState.Sequence - 1]);
				mMid [mState.Sequence - 1] = CommandManager.CreateKyObject ("s" + mState.Sequence.ToString (), "countdown/countdown_10_0" + (11 - mState.Sequence).ToString ());
				mMid [mState.Sequence - 1].transform.localPosition = new Vector3 (0, 86, 9);
				KyUtil.SetVisibleWithChildren (mMid[mState.Sequence - 1], true);
				++TimeSequece;
			}

			if (tempTime < 1.167f) tempTime += DeltaTime;
			else {++mState.Sequence; tempTime = 0; TimeSequece = 0; KyAudioManager.Instance.Stop (0);}
		}
		else if (mState.Sequence == 11)
		{
			// Step 11 clears the last count sprites, which step 10 stored at index 9, and opens
			// the IsResult2 window.
			if (tempTime == 0)
			{
				UnityEngine.Object.Destroy (mRainen);
				UnityEngine.Object.Destroy (mMid[9]);
				UnityEngine.Object.Destroy (mSma[9]);
				KyUtil.SetVisibleWithChildren (mGirl[1], false);
				KyUtil.SetVisibleWithChildren (mGirl[0], true);
				KyUtil.SetVisibleWithChildren (mHappy[0], true);
				IsResult2 = true;
			}
			else if (tempTime >= 1.1f && TimeSequece == 0)
			{
				// At 1.1 s a 480 by 480 white sprite appears and the snow is created. The first
				// frame of step 12 destroys the sprite about 0.07 s later.
				rect1 = CommandManager.CreateKyObject ("rect1");
				SpriteSimple com = rect1.AddComponent<SpriteSimple>(); 	
				if(com != null)
				{ 	com.Size = new Vector2( 480.0f, 480.0f ); 		
					com.MainColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f ); 		
					com.UpdateAll(); 	
				} 
				snowDrop ();
				++TimeSequece;
			}

			if (tempTime < 1.167f) tempTime += DeltaTime;
			else
			{
				// All four ribbons are created at once here. Step 12 shows them one by one and
				// destroys each one as the next appears.
				mRibon[0] = CommandManager.CreateKyObject ("ribon1", "countdown/countdown_04");
				mRibon[0].transform.localPosition = new Vector3 (0, 95, 7);
				mRibon[1] = CommandManager.CreateKyObject ("ribon2", "countdown/countdown_03");
				mRibon[1].transform.localPosition = new Vector3 (0, 115, 7);
				mRibon[2] = CommandManager.CreateKyObject ("ribon3", "countdown/countdown_05_01");
				mRibon[2].transform.localPosition = new Vector3 (0, 45, 7);
				mRibon[3] = CommandManager.CreateKyObject ("ribon4", "countdown/countdown_05_02");
				mRibon[3].transform.localPosition = new Vector3 (0, -20, 7);
				mState.Sequence += 1; tempTime = 0; TimeSequece = 0;
			}
		}
		else if (mState.Sequence == 12)
		{
			if (tempTime == 0)
			{
				UnityEngine.Object.Destroy (rect1);
				KyUtil.SetVisibleWithChildren (mHappy[0], false);
				KyUtil.SetVisibleWithChildren (mHappy[1], true);
				KyUtil.SetVisibleWithChildren (mGirl[0], false);
				KyUtil.SetVisibleWithChildren (mGirl[1], true);
				KyUtil.SetVisibleWithChildren (mBackground[0], false);
				KyUtil.SetVisibleWithChildren (mBackground[1], true);
				KyUtil.SetVisibleWithChildren (mRibon[0], true);
				// The IsCorretTiming window opens as IsResult2 closes.
				IsCorretTiming = true;
				IsResult2 = false;
			}
			else if (tempTime >= 1.167f && TimeSequece == 0)
			{
				UnityEngine.Object.Destroy (mRibon[0]);
				KyUtil.SetVisibleWithChildren (mRibon[1], true);
				++TimeSequece;
			}
			else if (tempTime >= 2.333f && TimeSequece == 1)
			{
				// At 2.333 s IsCorretTiming closes and IsResult1 opens in the same frame.
				IsCorretTiming = false;
				IsResult1 = true;
				KyUtil.SetVisibleWithChildren (mBackground[1], false);
				KyUtil.SetVisibleWithChildren (mBackground[0], true);
				UnityEngine.Object.Destroy (mRibon[1]);
				KyUtil.SetVisibleWithChildren (mRibon[2], true);
				++TimeSequece;
			}
			else if (tempTime >= 3.5f && TimeSequece == 2)
			{
				CommandManager.SetVariable ("end", (float) 2);
				KyUtil.SetVisibleWithChildren (mHappy[1], false);
				KyUtil.SetVisibleWithChildren (mHappy[0], true);
				UnityEngine.Object.Destroy (mRibon[2]);
				KyUtil.SetVisibleWithChildren (mRibon[3], true);
				++TimeSequece;
			}
			if (tempTime < 4.667f) tempTime += DeltaTime;
			else {++mState.Sequence; tempTime = 0; TimeSequece = 0;}
		}
		else if (mState.Sequence == 13)
		{
			if (tempTime == 0)
			{
				UnityEngine.Object.Destroy (mRibon[3]);
				mBox[1] = CommandManager.CreateKyObject ("textbox2", "countdown/countdown_09_02");
				mBox[1].transform.localPosition = new Vector3 (0, 110, 3);
			}
			else if (tempTime >= 2.5f && TimeSequece == 0)
			{
				KyUtil.SetVisibleWithChildren (mGirl[1], false);
				KyUtil.SetVisibleWithChildren (mGirl[0], true);
				KyUtil.SetVisibleWithChildren (mBox[1], true);
				KyUtil.SetVisibleWithChildren (mText[1], true);
				KyUtil.SetVisibleWithChildren (rect, true);
				// At 2.5 s grading is blocked again as the closing text appears, which also ends
				// IsResult1.
				IgnoreTiming = true;
				MCTiming = true;
				IsResult1 = false;
				++TimeSequece;
			}
			else if (tempTime >= 5f && TimeSequece == 1)
			{
				UnityEngine.Object.Destroy (mText[1]);
				KyUtil.SetVisibleWithChildren (mText[2], true);
				++TimeSequece;
			}
			// After 9.167 s the scene goes to step 14 via CommandManager.MoveFrame, but only in
			// Yomanai mode with nothing graded. Otherwise it ends: Sequence -1 matches no branch,
			// so only the snow keeps moving, and end is set to 1.
			if (tempTime < 9.167f) tempTime += DeltaTime;
			else if(GameEngine.GameMode == KyConst.GameMode.Yomanai && InternalResult == -1){
				CommandManager.MoveFrame(3333, 1);
				++mState.Sequence; tempTime = 0; TimeSequece = 0;
			}
			else
			{
				mState.Sequence = -1;
				CommandManager.SetVariable ("end", (float) 1);
			}
		}
		else if (mState.Sequence == 14)
		{
			if (tempTime == 0)
			{
				// Step 14 reopens grading with every window flag already false, so a CheckResult
				// call in Yomanai mode here grades 3.
				IgnoreTiming = false;
				MCTiming = false;
				KyUtil.SetVisibleWithChildren (rect, false);
				KyUtil.SetVisibleWithChildren (mBox[1], false);
				KyUtil.SetVisibleWithChildren (mText[2], false);
			}
			else if (tempTime >= 1 && TimeSequece == 0)
			{
				mSiinn = CommandManager.CreateKyObject ("siinn", "countdown/countdown_15");
				mSiinn.transform.localPosition = new Vector3 (0, 0, 0);
				KyUtil.SetVisibleWithChildren (mSiinn, true);
				// In Yomanai mode, MakeResult turns 4 into result 3 plus secret 62. A later
				// CheckResult call in this step can overwrite it with 3.
				InternalResult = 4;
				++TimeSequece;
			}
			else if (tempTime >= 5 && TimeSequece == 1)
			{
				mState.Sequence = -1;
				CommandManager.SetVariable ("end", (float) 1);
				++TimeSequece;
			}
			// Unlike the other steps, tempTime has no cap here; the step ends at 5 s.
			tempTime += DeltaTime;
		}

		return 0;
	}

	/// <summary>
	/// Creates 20 snow sprites in a five-column, four-row grid above the view. The columns sit at x
	/// -192, -92, 18, 118 and 218, and the rows at y 290, 380, 470 and 560, 90 apart.
	/// </summary>
	void snowDrop ()
	{
		for (int i=0; i < 20; ++i){
			snow[i] = CommandManager.CreateKyObject ("snow", "countdown/countdown_06");
		}
		snow [0].transform.localPosition = new Vector3 (-192, 290, 5.3f);
		snow [1].transform.localPosition = new Vector3 (-92, 290, 5.3f);
		snow [2].transform.localPosition = new Vector3 (18, 290, 5.3f);
		snow [3].transform.localPosition = new Vector3 (118, 290, 5.3f);
		snow [4].transform.localPosition = new Vector3 (218, 290, 5.3f);
		snow [5].transform.localPosition = new Vector3 (-192, 380, 5.3f);
		snow [6].transform.localPosition = new Vector3 (-92, 380, 5.3f);
		snow [7].transform.localPosition = new Vector3 (18, 380, 5.3f);
		snow [8].transform.localPosition = new Vector3 (118, 380, 5.3f);
		snow [9].transform.localPosition = new Vector3 (218, 380, 5.3f);
		snow [10].transform.localPosition = new Vector3 (-192, 470, 5.3f);
		snow [11].transform.localPosition = new Vector3 (-92, 470, 5.3f);
		snow [12].transform.localPosition = new Vector3 (18, 470, 5.3f);
		snow [13].transform.localPosition = new Vector3 (118, 470, 5.3f);
		snow [14].transform.localPosition = new Vector3 (218, 470, 5.3f);
		snow [15].transform.localPosition = new Vector3 (-192, 560, 5.3f);
		snow [16].transform.localPosition = new Vector3 (-92, 560, 5.3f);
		snow [17].transform.localPosition = new Vector3 (18, 560, 5.3f);
		snow [18].transform.localPosition = new Vector3 (118, 560, 5.3f);
		snow [19].transform.localPosition = new Vector3 (218, 560, 5.3f);
		for (int i=0; i < 20; ++i) {
			KyUtil.SetVisibleWithChildren (snow[i], true);
		}
		start_snow = true;
	}

	/// <summary>
	/// In Normal mode only the first call that lands in a window counts: IsCorretTiming gives 3,
	/// IsResult2 gives 2 and IsResult1 gives 1. A call outside every window, or any later call,
	/// sets 0. Nothing changes while IgnoreTiming is set.
	/// </summary>
	public void CheckResult ()
	{
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			if (IgnoreTiming == false)
			{
				if (IsCorretTiming == true && InternalResult == -1) InternalResult = 3;
				else if (IsResult2 == true && InternalResult == -1) InternalResult = 2;
				else if (IsResult1 == true && InternalResult == -1) InternalResult = 1;
				else InternalResult = 0;
			}
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			// Yomanai mode overwrites on every call and reverses the scale: a call outside every
			// window gives 3, IsResult1 gives 2 unless the grade is already 0, IsResult2 gives 1,
			// and IsCorretTiming gives 0.
			if (IgnoreTiming == false)
			{
				if (IsCorretTiming == false && IsResult1 == false && IsResult2 == false) InternalResult = 3;
				else if (IsResult1==true && InternalResult!= 0) InternalResult = 2;
				else if (IsResult2==true) InternalResult = 1;
				else if (IsCorretTiming==true) InternalResult = 0;
			}
		}
	}
	/// <summary>
	/// In Normal mode, a scene with no grade at all gives result 0 and secret 62. In Yomanai mode,
	/// the step-14 value 4 becomes result 3 with secret 62.
	/// </summary>
	public void MakeResult ()
	{	
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			if (InternalResult == -1) {InternalResult = 0; CommandManager.SetVariable ("secret", 62f);}
			CommandManager.SetVariable ("result", InternalResult);
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai){
			if (InternalResult == 4) {CommandManager.SetVariable ("secret", 62f); InternalResult=3;}
			CommandManager.SetVariable ("result", InternalResult);
		}
	}
}
