/*
 * Runs a swipe-driven sunglasses gag. Every frame the state manager calls StateCheckDir, which
 * times an automatic slide of the worn glasses and turns drag gestures into hand poses, a second
 * pair placed on top, or a push back up. Each action starts a KyTweener and records a
 * SunglassState. UpdateCore then watches for that tween component to disappear and moves to the
 * follow-up state. Pushes up are counted, and Coach_MakeResult turns the count, plus whether down
 * or sideways swipes happened, into the script variables result and secret.
 */
using UnityEngine;

public class KyCoach : KyScriptObject
{
	/// <summary>
	/// The Sliding, UpSun, DropSun and FlySun states last while a tween runs; SlideDown, GetLeft
	/// and GetRight wait for a swipe.
	/// </summary>
	enum SunglassState
	{
		Default,
		SlidingSun0,
		SlidingSun1,
		SlideDown,
		GetLeft,
		GetRight,
		UpSun,
		DropSun,
		FlySun
	}

	private GameObject				mDefaultHand;
	private GameObject				mUpHand;
	private GameObject				mLeftHand;
	private GameObject				mRightHand;
	private GameObject				mSunglass0;
	private GameObject				mSunglass1;
	private SunglassState			mSunState;
	private KyInputDrag				mInput = new KyInputDrag ();
	private bool					Sunglass1Show = false;
	/// <summary>
	/// Chosen in DownAction. It is true when the second pair arrived on slid-down glasses, so it
	/// drops away once placed, and false after a sideways grab, so it stays on.
	/// </summary>
	private bool					IsDrop = false;
	/// <summary>
	/// Copied from Sunglass1Show when the glasses are pushed up; if set, the second pair flies off
	/// once the push tween ends.
	/// </summary>
	private bool					IsFly = false;
	/// <summary>
	/// Set when a second pair has settled without dropping. It reopens input, but only an upward
	/// swipe can act, because the other directions also need Sunglass1Show to be false.
	/// </summary>
	private bool					OnlyUpAction = false;
	/// <summary>
	/// Scoring inputs for Coach_MakeResult: the number of pushes up, whether any downward swipe
	/// happened, and whether any sideways swipe happened.
	/// </summary>
	private int						Coach_upcount = 0;
	private bool					Coach_supplement_classes = false;
	private bool					Coach_IsAction = false;
	private float					mElapsedTime = 0;

	private KyStateManager mState = new KyStateManager ();

	protected override void Start()
	{
		base.Start ();
	
		mDefaultHand	= KyUtil.FindSibling (gameObject, "hand");
		mUpHand			= KyUtil.FindSibling (gameObject, "hand_up");
		mLeftHand		= KyUtil.FindSibling (gameObject, "hand_left");
		mRightHand		= KyUtil.FindSibling (gameObject, "hand_right");
		mSunglass0		= KyUtil.FindSibling (gameObject, "sunglass");
		mSunglass1		= KyUtil.FindSibling (gameObject, "sunglass1");
		KyUtil.SetVisibleWithChildren (mDefaultHand, true);
		KyUtil.SetVisibleWithChildren (mUpHand, false);
		KyUtil.SetVisibleWithChildren (mLeftHand, false);
		KyUtil.SetVisibleWithChildren (mRightHand, false);
		KyUtil.SetVisibleWithChildren (mSunglass0, true);
		KyUtil.SetVisibleWithChildren (mSunglass1, false);
		
		// StateCheckDir is the only state set here; mState.Execute in UpdateCore runs it every
		// frame.
		mState.ChangeState (StateCheckDir);
	}

	protected override void UpdateCore ()
	{
		mState.Execute ();
		// Each branch treats a missing KyTweener on the moving pair as the end of its tween; every
		// tween in this class is created with AutoDestroy set. At most one branch matches per
		// frame, since each tests a different mSunState.
		if (mSunState == SunglassState.SlidingSun0 && mSunglass0.GetComponent<KyTweener>() == null)
		{
			// The automatic slide is done, so the glasses wait in the lowered spot for a swipe.
			mSunState = SunglassState.SlideDown;
		}
		else if (mSunState == SunglassState.UpSun && mSunglass0.GetComponent<KyTweener>() == null)
		{
			// A push made while the second pair was on chains into the fly-off; otherwise the
			// cycle restarts and the idle timer runs again.
			if (IsFly) FlySunglass ();
			else mSunState = SunglassState.Default;
			KyUtil.SetVisibleWithChildren (mDefaultHand, true);
			KyUtil.SetVisibleWithChildren (mUpHand, false);
			KyUtil.SetVisibleWithChildren (mLeftHand, false);
			KyUtil.SetVisibleWithChildren (mRightHand, false);
			KyUtil.SetVisibleWithChildren (mSunglass0, true);
		}
		else if (mSunState == SunglassState.SlidingSun1 && mSunglass1.GetComponent<KyTweener>() == null)
		{
			// Without a drop, the state stays SlidingSun1, so this branch sets OnlyUpAction again
			// every frame until UpAction moves on.
			if (IsDrop) DropSunglass ();
			else OnlyUpAction = true;
		}
		else if (mSunState == SunglassState.DropSun && mSunglass1.GetComponent<KyTweener>() == null)
		{
			// Drop and fly-off end the same way: the second pair is hidden and the default pose
			// restored, which lets the idle timer run again.
			Sunglass1Show = false;
			KyUtil.SetVisibleWithChildren (mSunglass1, false);
			mSunState = SunglassState.Default;
			KyUtil.SetVisibleWithChildren (mDefaultHand, true);
			KyUtil.SetVisibleWithChildren (mUpHand, false);
			KyUtil.SetVisibleWithChildren (mLeftHand, false);
			KyUtil.SetVisibleWithChildren (mRightHand, false);
			KyUtil.SetVisibleWithChildren (mSunglass0, true);
		}
		else if (mSunState == SunglassState.FlySun && mSunglass1.GetComponent<KyTweener>() == null)
		{
			Sunglass1Show = false;
			KyUtil.SetVisibleWithChildren (mSunglass1, false);
			mSunState = SunglassState.Default;
			KyUtil.SetVisibleWithChildren (mDefaultHand, true);
			KyUtil.SetVisibleWithChildren (mUpHand, false);
			KyUtil.SetVisibleWithChildren (mLeftHand, false);
			KyUtil.SetVisibleWithChildren (mRightHand, false);
			KyUtil.SetVisibleWithChildren (mSunglass0, true);
		}
	}

    /// <summary>
    /// Runs the idle timer, then reads one drag gesture. Input is taken only in SlideDown, GetLeft
    /// or GetRight, or with OnlyUpAction set, so swipes made during a tween are ignored. Always
    /// returns 0.
    /// </summary>
    private int StateCheckDir()
    {
		//In case of SunglassState Default, Increasing ElapsedTime
		if (mSunState == SunglassState.Default && Sunglass1Show == false) mElapsedTime += DeltaTime;
		//In case of elapsedTime is 2.666, if slideDown
		if (mElapsedTime >= 2.666f && mSunState == SunglassState.Default)
		{
			SlideSunglass ();
			mElapsedTime = 0;
		}
		
		// In preview mode the drag input is not refreshed, so no new gesture is read.
		if(!CommandManager.PreviewMode )mInput.Update();
		if (mInput.InputState == KyInputDrag.State.TouchDown) 
		{
			if (mSunState == SunglassState.SlideDown || mSunState == SunglassState.GetLeft || mSunState == SunglassState.GetRight
				|| OnlyUpAction == true)
			{
				// Directions are tested in order with a threshold of 7. An upward drag wins over a
				// sideways one; for example, a delta of (10, 8) counts as a push up.
				if (mInput.DeltaPosition.y > 7)
				{
					UpAction ();
					// Every accepted push counts toward the score, including one that sends a
					// second pair flying.
					++Coach_upcount;
				}
				else if (mInput.DeltaPosition.x > 7 && Sunglass1Show == false)
				{
					RightAction ();
					Coach_IsAction = true;
				}
				else if (mInput.DeltaPosition.x < -7 && Sunglass1Show == false)
				{
					LeftAction ();
					Coach_IsAction = true;
				}
				else if (mInput.DeltaPosition.y < -7 && Sunglass1Show == false)
				{
					DownAction ();
					// Records that a downward swipe ever happened; Coach_MakeResult uses it for
					// the secret value.
					Coach_supplement_classes = true;
				}
			}
		}

        return 0;
    }

	/// <summary>
	/// Both pairs snap to the resting spot (95, 84). The second pair then tweens up and to the
	/// left, off to (-65, 270), in 0.5 s, and UpdateCore hides it once the tween is gone.
	/// </summary>
	void FlySunglass ()
	{
		mSunglass0.transform.localPosition = new Vector3 (95, 84, 4);
		mSunglass1.transform.localPosition = new Vector3 (95, 84, 4);
		KyTweener tween = mSunglass1.AddComponent<KyTweener> ();
		tween.IgnoreZ = false;
		tween.AutoDestroy = true;
		tween.UseFlag = KyTweener.UseFlags.UsePosition;
		tween.StartPosition = mSunglass1.transform.localPosition;
		tween.EndPosition = new Vector3 (-65, 270, 4);
		tween.Duration = 0.5f;
		tween.UseScriptTime = true;
		mSunState = SunglassState.FlySun;
	}

	/// <summary>
	/// Works like FlySunglass, but the second pair falls straight down to y -270.
	/// </summary>
	void DropSunglass ()
	{
		mSunglass0.transform.localPosition = new Vector3 (95, 84, 4);
		mSunglass1.transform.localPosition = new Vector3 (95, 84, 4);
		KyTweener tween = mSunglass1.AddComponent<KyTweener> ();
		tween.IgnoreZ = false;
		tween.AutoDestroy = true;
		tween.UseFlag = KyTweener.UseFlags.UsePosition;
		tween.StartPosition = mSunglass1.transform.localPosition;
		tween.EndPosition = new Vector3 (95, -270, 4);
		tween.Duration = 0.5f;
		tween.UseScriptTime = true;
		mSunState = SunglassState.DropSun;
	}

	/// <summary>
	/// Shows the second pair 79 units above the resting spot (y 163) and lowers it to y 84 over 1
	/// s. IsDrop must be decided before mSunState is overwritten.
	/// </summary>
	void DownAction ()
	{
		Sunglass1Show = true;
		KyUtil.SetVisibleWithChildren (mSunglass1, true);
		if (mSunState == SunglassState.SlideDown) IsDrop = true;
		else if (mSunState == SunglassState.GetLeft || mSunState == SunglassState.GetRight) IsDrop = false;
		mSunState = SunglassState.SlidingSun1;
		mSunglass1.transform.localPosition = new Vector3 (95, 163, 4);
		KyTweener tween = mSunglass1.AddComponent<KyTweener> ();
		tween.IgnoreZ = false;
		tween.AutoDestroy = true;
		tween.UseFlag = KyTweener.UseFlags.UsePosition;
		tween.StartPosition = mSunglass1.transform.localPosition;
		tween.EndPosition = new Vector3 (95, 84, 4);
		tween.Duration = 1;
		tween.UseScriptTime = true;
	}

	/// <summary>
	/// A sideways grab swaps in the matching hand and hides the worn glasses. The state holds until
	/// an up or down swipe, because the idle timer only runs in Default.
	/// </summary>
	void RightAction ()
	{
		mSunState = SunglassState.GetRight;
		KyUtil.SetVisibleWithChildren (mDefaultHand, false);
		KyUtil.SetVisibleWithChildren (mUpHand, false);
		KyUtil.SetVisibleWithChildren (mLeftHand, false);
		KyUtil.SetVisibleWithChildren (mRightHand, true);
        KyUtil.SetVisibleWithChildren(mSunglass0, false);
	}

	void LeftAction ()
	{
		mSunState = SunglassState.GetLeft;
		KyUtil.SetVisibleWithChildren (mDefaultHand, false);
		KyUtil.SetVisibleWithChildren (mUpHand, false);
		KyUtil.SetVisibleWithChildren (mLeftHand, true);
		KyUtil.SetVisibleWithChildren (mRightHand, false);
        KyUtil.SetVisibleWithChildren(mSunglass0, false);
	}
	
	/// <summary>
	/// Both the glasses and the raised hand restart from fixed lowered positions and tween up 21
	/// units (63 to 84, and -44 to -23) over 0.666 s.
	/// </summary>
	void UpAction ()
	{
		mSunState = SunglassState.UpSun;
		mUpHand.transform.localPosition = new Vector3 (66, -44, 6);
		mSunglass0.transform.localPosition = new Vector3 (95, 63, 4);
		KyUtil.SetVisibleWithChildren (mDefaultHand, false);
		KyUtil.SetVisibleWithChildren (mUpHand, true);
		KyUtil.SetVisibleWithChildren (mLeftHand, false);
		KyUtil.SetVisibleWithChildren (mRightHand, false);
		KyUtil.SetVisibleWithChildren (mSunglass0, true);
		// Stored now because UpdateCore decides on the fly-off only after this tween ends.
		if (Sunglass1Show) IsFly = true;
		else IsFly = false;
		if (OnlyUpAction) OnlyUpAction = false;
		KyTweener tween = mSunglass0.AddComponent<KyTweener> ();
		tween.IgnoreZ = false;
		tween.AutoDestroy = true;
		tween.UseFlag = KyTweener.UseFlags.UsePosition;
		tween.StartPosition = mSunglass0.transform.localPosition;
		tween.EndPosition = new Vector3 (95, 84, 4);
		tween.Duration = 0.666f;
		tween.UseScriptTime = true;
		KyTweener tween2 = mUpHand.AddComponent<KyTweener> ();
		tween2.IgnoreZ = false;
		tween2.AutoDestroy = true;
		tween2.UseFlag = KyTweener.UseFlags.UsePosition;
		tween2.StartPosition = mUpHand.transform.localPosition;
		tween2.EndPosition = new Vector3 (66, -23, 6);
		tween2.Duration = 0.666f;
		tween2.UseScriptTime = true;
	}

	/// <summary>
	/// Moves the worn glasses from where they sit to y 63 in 0.666 s; UpdateCore switches to
	/// SlideDown afterwards.
	/// </summary>
	void SlideSunglass ()
	{
		mSunState = SunglassState.SlidingSun0;
		KyTweener tween = mSunglass0.AddComponent<KyTweener> ();
		tween.IgnoreZ = false;
		tween.AutoDestroy = true;
		tween.UseFlag = KyTweener.UseFlags.UsePosition;
		tween.StartPosition = mSunglass0.transform.localPosition;
		tween.EndPosition = new Vector3 (95, 63, 4);
		tween.Duration = 0.666f;
		tween.UseScriptTime = true;
	}

	/// <summary>
	/// Normal mode rewards pushes: 9 or more gives 3, 7 to 8 gives 2, 4 to 6 gives 1, and anything
	/// less gives 0, so 8 pushes give 2. Yomanai mode reverses this: 7 or more gives 0, 4 to 6
	/// gives 1, and 1 to 3 gives 2.
	/// </summary>
	public void Coach_MakeResult ()
	{
		DebugUtil.Log ("Coach_upcount : " + Coach_upcount);
		if (GameEngine.GameMode == KyConst.GameMode.Normal) 
		{
			if (Coach_upcount >= 9) CommandManager.SetVariable ("result", (float) 3);
			else if (Coach_upcount >= 7) CommandManager.SetVariable ("result", (float) 2);
			else if (Coach_upcount >= 4) CommandManager.SetVariable ("result", (float) 1);
			else if (Coach_upcount >= 0) CommandManager.SetVariable ("result", (float) 0);
            // In Normal mode, any downward swipe also sets secret to 22, whatever the count.
            if (Coach_supplement_classes == true) CommandManager.SetVariable("secret", 22f);
		}
        else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
        {
            DebugUtil.Log("Yomanai mode");
            if (Coach_upcount >= 7) CommandManager.SetVariable("result", (float)0);
            else if (Coach_upcount >= 4) CommandManager.SetVariable("result", (float)1);
            else if (Coach_upcount >= 0)
            {
            	// Coach_upcount only increments from 0, so this branch covers counts 0 to 3. With
            	// zero pushes the result is 3, and a downward swipe also adds secret 22. A
            	// sideways swipe without any downward one gives 2.
            	if (Coach_upcount == 0 && Coach_supplement_classes == false && Coach_IsAction == false)
                	CommandManager.SetVariable("result", 3f);
            	else if (Coach_upcount == 0 && Coach_supplement_classes == true)
            	{
                	CommandManager.SetVariable("result", 3f);
                	CommandManager.SetVariable("secret", 22f);
            	}
            	else CommandManager.SetVariable("result", 2f);
            }
        }
	}
}
