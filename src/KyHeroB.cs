/*
 * Runs a timed touch scene around the sprite found as sibling "omae". Single-finger vertical drags
 * move it between animation indices 2, 5 and 6 and write the "result" and "secret" variables. A
 * two-finger spread instead plays a scripted ending. StateCheckDir is the only state and runs
 * every frame through UpdateCore. mState.Sequence holds the phase (0 waiting, 1 failure countdown,
 * 2 spread sequence), while mTime and TimeSequence time the steps inside a phase. Start must run
 * first because it fills every object field and sets the initial "result" of 1.
 */
using UnityEngine;
public class KyHeroB : KyScriptObject
{
	GameObject mOmae;
	GameObject mOmaeBox;
	
	GameObject[] mOmaeMoji = new GameObject[3];
	/// <summary>
	/// For each colour pair, index 0 is rotated by HeroRotation and index 1 starts hidden, then is
	/// shown when phase 1 begins.
	/// </summary>
	GameObject[] mYellow = new GameObject[2];
	GameObject[] mRed = new GameObject[2];
	GameObject[] mBlue = new GameObject[2];
	
	Vector3	DragPos = new Vector3();
	/// <summary>
	/// Stays -1 until a downward drag from pose 2 sets it to 0. From then on, an upward drag from
	/// pose 2 no longer overwrites "result" and "secret".
	/// </summary>
	int mInternalResult = -1;
	
	 Vector2 touch0 = new Vector2();
	 Vector2 touch1 = new Vector2();
	 float distance;
	
	KyInputDrag mInput = new KyInputDrag();
	/// <summary>
	/// Cleared when a drag is acted on and set again on TouchUp, so each touch changes the pose at
	/// most once.
	/// </summary>
	bool IsInput = true;
	
	/// <summary>
	/// Step counter inside a phase; each step bumps it so that its branch runs only once.
	/// </summary>
	int TimeSequence;
	float mTime;
	bool IsSuccess;
	/// <summary>
	/// -1 means no drag from pose 2 has been taken, 1 means an upward one and 0 a downward one.
	/// Phase 2 writes the Normal-mode result only while it is still -1.
	/// </summary>
	int InternalResult = -1;
	
	KyStateManager mState = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();
		
		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mOmaeBox = KyUtil.FindSibling(gameObject, "omaebox");
		KyUtil.SetVisibleWithChildren(mOmaeBox, false);
		// Index 0 holds "omaemoji2", so the array index is the number in the name minus two.
		for(int index=0; index < 3; ++index){
			mOmaeMoji[index] = KyUtil.FindSibling(gameObject, string.Format("omaemoji{0}", index + 2));
			KyUtil.SetVisibleWithChildren(mOmaeMoji[index], false);
		}
		mYellow[0] = KyUtil.FindSibling(gameObject, "yellow3");
		mYellow[1] = KyUtil.FindSibling(gameObject, "yellow5");
		KyUtil.SetVisibleWithChildren(mYellow[1], false);
		mRed[0] = KyUtil.FindSibling(gameObject, "red3");
		mRed[1] = KyUtil.FindSibling(gameObject, "red5");
		KyUtil.SetVisibleWithChildren(mRed[1], false);
		mBlue[0] = KyUtil.FindSibling(gameObject, "blue3");
		mBlue[1] = KyUtil.FindSibling(gameObject, "blue5");
		KyUtil.SetVisibleWithChildren(mBlue[1], false);
		
		mTime = 0.0f;
	
		// Default result before any input. It stays 1 if the 6.6666 s phase-0 timer runs out with
		// no drag and no spread.
		CommandManager.SetVariable("result", 1);
		mState.ChangeState(StateCheckDir);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}
	
	int StateCheckDir()
	{
		// In preview mode the drag input is not polled, so drags never register, though
		// Input.touchCount is still read below.
		if(!CommandManager.PreviewMode){
			mInput.Update();
		}
		
		// Exactly one touch is required so that a two-finger spread is not also read as a drag.
		if(mInput.InputState == KyInputDrag.State.TouchDown && !IsSuccess && IsInput && Input.touchCount == 1)
		{
			DragPos = mInput.DragPosition;
			DebugUtil.Log("DragPos Position.x : " + DragPos.x);
			DebugUtil.Log("DragPos Position.y : " + DragPos.y);
			
			// The ±15 thresholds leave a dead zone. A DragPosition.y between -15 and 15 does
			// nothing and keeps IsInput set, so the same touch can still act once it goes past a
			// threshold.
			if(DragPos.y > 15)
			{
				IsInput = false;
				// From the neutral pose 2 an upward drag goes to pose 5, and from pose 6 it
				// returns to 2. Any other pose is left as it is, though IsInput is already cleared
				// for this touch.
				if(mOmae.GetComponent<KySpriteAnimation>().AnimationIndex == 2)
				{
						
						// Skipped once a downward drag from pose 2 has happened, so the result
						// written by that drag stands.
						if (mInternalResult != 0)
						{
							CommandManager.SetVariable("result", 1);
							//駄々をこねるを選んだ
							CommandManager.SetVariable("secret", 24);
							InternalResult = 1;
							
							//よめない時
							if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
							{
								CommandManager.SetVariable("result", 2);
							}
						}
						
						// Each pose has its own y position: -82 for pose 5, -115 for pose 2 and
						// -135 for pose 6. The x and z values are kept.
						mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -82.0f, mOmae.transform.localPosition.z);
						mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 5;
					
					// MissionFailed only acts in phase 0, so the first pose change starts the
					// failure countdown and later changes just swap poses.
					MissionFailed();
				}
				else if (mOmae.GetComponent<KySpriteAnimation>().AnimationIndex == 6)
				{
					mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -115.0f, mOmae.transform.localPosition.z);
					mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
					MissionFailed();
				}
			}
			else if(DragPos.y < -15)
			{
				IsInput = false;
				 if (mOmae.GetComponent<KySpriteAnimation>().AnimationIndex == 2)
				{
					// A downward drag from pose 2 gives result 0 in Normal mode and 3 in Yomanai
					// mode.
					CommandManager.SetVariable("result", 0);
					InternalResult = 0;
					//よめない時
					if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
					{
						CommandManager.SetVariable("result", 3);
					}
					
					mInternalResult = 0;
					mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -135.0f, mOmae.transform.localPosition.z);
					mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 6;
					MissionFailed();
				}
				else if (mOmae.GetComponent<KySpriteAnimation>().AnimationIndex == 5)
				{

					mOmae.transform.localPosition = new Vector3(mOmae.transform.localPosition.x, -115.0f, mOmae.transform.localPosition.z);
					mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
					MissionFailed();
				}
			}
			
		}
		else if(mInput.InputState == KyInputDrag.State.TouchUp)
		{
			IsInput = true;
		}

		
		 // Checked every frame, including phase 1, so a spread during the failure countdown still
		 // switches to phase 2 while IsSuccess is unset.
		 if(Input.touchCount == 2 && !IsSuccess)
		{
			touch0 = Input.GetTouch(0).position;
		    touch1 = Input.GetTouch(1).position;
		
		    // Touch positions are in screen pixels, and a distance above 35 counts as a spread.
		    // For example, touches at (100,100) and (130,120) are about 36.1 apart and pass.
		    distance = Vector2.Distance(touch0, touch1);
		    DebugUtil.Log("Distance : " + distance);
			
			if(distance > 35){
				mState.Sequence = 2;
				IsSuccess = true;
				mTime = 0.0f;
				TimeSequence = 0;
			}
		}
		
		if(mState.Sequence == 0)
		{
			// After 6.6666 s with no pose change, the scene enters phase 1 the same way
			// MissionFailed does, leaving "result" at the 1 from Start.
			if(mTime < 6.6666f)
			{
				mTime += DeltaTime;
			}
			else
			{
				mTime = 0.0f;
				mState.Sequence++;
				KyUtil.SetVisibleWithChildren(mYellow[1], true);
				KyUtil.SetVisibleWithChildren(mRed[1], true);
				KyUtil.SetVisibleWithChildren(mBlue[1], true);
			}
		}
		else if(mState.Sequence == 1)
		{
			// Phase 1 lasts 4.1666 s, and "jgl_miss" plays once at 2.5 s, guarded by TimeSequence.
			if(mTime < 4.1666f)
			{
				mTime += DeltaTime;
				
				if(mTime >= 2.5f && TimeSequence == 0)
				{
					KyAudioManager.Instance.PlayOneShot("jgl_miss");
					TimeSequence++;
				}
			}
			else
			{
				// The state is not changed here, so the timer and sound counter restart and the
				// phase keeps running after MoveFrame.
				mTime = 0.0f;
				TimeSequence = 0;
				CommandManager.MoveFrame(6000, 3);
			}
		}
		else if(mState.Sequence == 2)
		{	
			// Phase 2 is an else-if chain, so at most one step runs per frame, with times counted
			// from the spread. Steps 1 and 2 share the 1 s mark, so step 2 comes at least one
			// frame after step 1.
			if(mTime >= 0 && TimeSequence == 0)
			{
				HeroRotation();
				
				// In Normal mode, only a spread with no drag taken from pose 2 gets result 3 and
				// secret 23. In Yomanai mode the result becomes 0 regardless of earlier drags.
				if (GameEngine.GameMode == KyConst.GameMode.Normal && InternalResult == -1)
				{
					CommandManager.SetVariable("result", 3);
					CommandManager.SetVariable("secret", 23);
				}
				//よめない時
				else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
				{
					CommandManager.SetVariable("result", 0);
				}
				KyAudioManager.Instance.PlayOneShot("bgm_thrill");
				mOmaeBox.transform.localPosition = new Vector3 (-65, 155.0f, KyConst.Z_UNIT*3);
				KyUtil.SetVisibleWithChildren(mOmaeBox, true);
				KyUtil.SetVisibleWithChildren(mOmaeMoji[0], true);
				mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
				
				mOmae.transform.localScale = new Vector3(145.6f, 201.6f, 1.0f);
				mOmae.transform.localPosition = new Vector3 (135.0f, -100.0f, KyConst.Z_UNIT*6);
				
						
				DebugUtil.Log(" ### mOmae.transform.localScale.x=" + mOmae.transform.localScale.x);
				DebugUtil.Log(" ### mOmae.transform.localScale.y=" + mOmae.transform.localScale.y);
				DebugUtil.Log(" ### mOmae.transform.localScale.z=" + mOmae.transform.localScale.z);
				
				// Two tweeners run together for 1 s. One scales from 145.6×201.6 to 291.2×403.2,
				// and the other moves from (135,-100) to (118,5).
				KyTweener jTweener1 = mOmae.AddComponent<KyTweener>();
				jTweener1.IgnoreZ = false;
				jTweener1.AutoDestroy = true;
				jTweener1.UseFlag |= KyTweener.UseFlags.UseScale;
				jTweener1.StartScale = mOmae.transform.localScale;
				jTweener1.EndScale = new Vector3(mOmae.transform.localScale.x*2, mOmae.transform.localScale.y*2, 1.0f);
				jTweener1.Duration = 1.0f;
				jTweener1.UseScriptTime = true;
				
				KyTweener jTweener2 = mOmae.AddComponent<KyTweener>();
				jTweener2.IgnoreZ = false;
				jTweener2.AutoDestroy = true;
				jTweener2.UseFlag |= KyTweener.UseFlags.UsePosition;
				jTweener2.StartPosition = mOmae.transform.localPosition;
				jTweener2.EndPosition = new Vector3(118.0f, 5.0f, KyConst.Z_UNIT*6);
				jTweener2.Duration = 1.0f;
				jTweener2.UseScriptTime = true;
				
				DebugUtil.Log("mOmae.GetComponent<KyTweener>()=" + mOmae.GetComponent<KyTweener>());

				TimeSequence++;
			}
			else if(mTime >= 1 && TimeSequence == 1 )
			{
				// Waits until no KyTweener is left on mOmae, so this step can come later than the
				// 1 s mark.
				if(mOmae.GetComponent<KyTweener>() == null)
				{
					KyUtil.SetVisibleWithChildren(mOmaeMoji[0], false);
					KyUtil.SetVisibleWithChildren(mOmaeMoji[1], true);
					mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 4;
					TimeSequence++;
				}
			}
			else if(mTime >= 1 && TimeSequence == 2 )
			{
				// Right after the tween, a fixed size and position replace whatever the tweeners
				// left.
				mOmae.transform.localScale = new Vector3(235.2f, 465.6f, 1.0f);
				mOmae.transform.localPosition = new Vector3 (200.0f, 41.0f, KyConst.Z_UNIT*6);
				TimeSequence++;
			}
			else if(mTime >= 2 && TimeSequence == 3 )
			{
				KyUtil.SetVisibleWithChildren(mOmaeMoji[1], false);
				KyUtil.SetVisibleWithChildren(mOmaeMoji[2], true);
				TimeSequence++;
			}
			else if(mTime >= 3 && TimeSequence == 4 )
			{
				KyUtil.SetVisibleWithChildren(mOmaeMoji[2], false);
				KyUtil.SetVisibleWithChildren(mOmaeBox, false);
				TimeSequence++;
			}
			else if(mTime >= 6 && TimeSequence == 5 )
			{
				// After 6 s the scene moves on, and passing null to the state manager ends
				// StateCheckDir.
				CommandManager.MoveFrame(6000, 1);
				mState.ChangeState(null);
			}
			
			mTime += DeltaTime;
		}
		
		
		
		
		
		return 0;
	}
	
	/// <summary>
	/// Rotates index 0 of each colour pair from 0 to 45 degrees about z over 1 s. UseFlag is
	/// assigned rather than or-ed, so only rotation is tweened.
	/// </summary>
	void HeroRotation()
	{
		KyTweener jTweener1 = mYellow[0].AddComponent<KyTweener>();
		jTweener1.IgnoreZ = false;
		jTweener1.AutoDestroy = true;
		jTweener1.UseFlag = KyTweener.UseFlags.UseRotation;
		jTweener1.StartRotation = new Vector3(0.0f, 0.0f, 0.0f);
		jTweener1.EndRotation = new Vector3(0.0f, 0.0f, 45.0f);
		jTweener1.Duration = 1.0f;
		jTweener1.UseScriptTime = true;
		
		KyTweener jTweener2 = mRed[0].AddComponent<KyTweener>();
		jTweener2.IgnoreZ = false;
		jTweener2.AutoDestroy = true;
		jTweener2.UseFlag = KyTweener.UseFlags.UseRotation;
		jTweener2.StartRotation = new Vector3(0.0f, 0.0f, 0.0f);
		jTweener2.EndRotation = new Vector3(0.0f, 0.0f, 45.0f);
		jTweener2.Duration = 1.0f;
		jTweener2.UseScriptTime = true;
		
		KyTweener jTweener3 = mBlue[0].AddComponent<KyTweener>();
		jTweener3.IgnoreZ = false;
		jTweener3.AutoDestroy = true;
		jTweener3.UseFlag = KyTweener.UseFlags.UseRotation;
		jTweener3.StartRotation = new Vector3(0.0f, 0.0f, 0.0f);
		jTweener3.EndRotation = new Vector3(0.0f, 0.0f, 45.0f);
		jTweener3.Duration = 1.0f;
		jTweener3.UseScriptTime = true;
	}
	
	/// <summary>
	/// Acts only in phase 0: it resets the timer, starts the failure countdown and shows the
	/// index-1 objects. Calls in later phases do nothing.
	/// </summary>
	void MissionFailed()
	{
		if(mState.Sequence == 0)
		{
			mTime = 0.0f;
			mState.Sequence = 1;
		
			KyUtil.SetVisibleWithChildren(mYellow[1], true);
			KyUtil.SetVisibleWithChildren(mRed[1], true);
			KyUtil.SetVisibleWithChildren(mBlue[1], true);
		}
	}
}
