/*
 * Plays a call-and-response dance drill. A coach phase shows timed sprites and cue sounds, then a
 * student phase scores the player's reported poses against timing windows that open and close. The
 * whole cycle runs twice before a result is written. Each frame, UpdateCore runs StateCheckDir
 * through the state manager: IsCoach and IsStudent pick the phase, mState.Sequence picks the step,
 * and mTime counts down that step's duration. Nothing plays until TeachDance sets IsCoach. The
 * Omae* methods are called from outside; they record the current pose and add to CorrectTiming
 * when that pose matches the open window.
 */
using UnityEngine;

public class KyDanceLesson : KyScriptObject
{
	/// <summary>
	/// Sub-step counter inside a student step, and the one-shot flag in coach step 10. Each
	/// threshold block tests its own value and then increments it, so each block fires once per
	/// step and in order. It is reset to 0 whenever the step changes.
	/// </summary>
	private int TimeSequece;
	private bool IsCoach = false;
	private bool IsStudent = false;
	private bool mHasLooped = false;
	private const float InternalInterval = .4f;
	/// <summary>
	/// Code of the scoring window that is open now, or 0 when none is open. 1 pairs with OmaeLeft,
	/// 3 with OmaeRight, 4 with OmaeDown and 2 with OmaeUp.
	/// </summary>
	int ResultTiming = 0;
	/// <summary>
	/// Number of windows hit, summed over both student passes and never reset here. With four
	/// windows per pass, the maximum is 8.
	/// </summary>
	int CorrectTiming = 0;

	/// <summary>
	/// Seconds left in the current step. A step spots its first frame by comparing this exactly
	/// with its reset value (0.8f, InternalInterval, 1.6f or 3.2f). That works because the same
	/// constant is assigned before any DeltaTime is subtracted.
	/// </summary>
	float mTime = 0;
	/// <summary>
	/// Limits the window extension in student step 2 to once per student pass; it is cleared when
	/// the coach hands over to the student.
	/// </summary>
	bool mTimingCheck = false;
	/// <summary>
	/// True while the open window may still score. The first matching pose clears it, so repeating
	/// a pose cannot score twice in one window.
	/// </summary>
	bool PreventTwice = true;
	/// <summary>
	/// Last reported pose: -1 before any report, 0 default, 1 up, 2 left, 3 down, 4 right.
	/// </summary>
	int mOmaePose = -1;

	KyStateManager	mState = new KyStateManager();
	/// <summary>
	/// Index 0 is shown at start; indexes 1 to 8 are pose sprites, and in the student phase 7 and 8
	/// alternate on every 0.4 s beat.
	/// </summary>
	GameObject[] mCoach = new GameObject[9];
	/// <summary>
	/// All hidden at start, then shown in step-dependent combinations.
	/// </summary>
	GameObject[] mMoji = new GameObject[7];

	public KyDanceLesson()
	{
	}

	override protected void Start()
	{
		base.Start();

		mCoach[0] = KyUtil.FindSibling(gameObject, "coach"			);
		KyUtil.SetVisibleWithChildren(mCoach[0], true );
		mCoach[1] = KyUtil.FindSibling(gameObject, "coach_left"    );
		mCoach[2] = KyUtil.FindSibling(gameObject, "coach_right"   );
		mCoach[3] = KyUtil.FindSibling(gameObject, "coach_center"  );
		mCoach[4] = KyUtil.FindSibling(gameObject, "coach_down"    );
		mCoach[5] = KyUtil.FindSibling(gameObject, "coach_up"      );
		mCoach[6] = KyUtil.FindSibling(gameObject, "coach_hi"      );
		mCoach[7] = KyUtil.FindSibling(gameObject, "coach_clap1"   );
		mCoach[8] = KyUtil.FindSibling(gameObject, "coach_clap2"   );
		for( int i = 1; i < 9; ++i )
		{
			KyUtil.SetVisibleWithChildren(mCoach[i], false );
		}

		mMoji[0] = KyUtil.FindSibling(gameObject, "tori"	);
		mMoji[1] = KyUtil.FindSibling(gameObject, "san"		);
		mMoji[2] = KyUtil.FindSibling(gameObject, "go"		);
		mMoji[3] = KyUtil.FindSibling(gameObject, "to"		);
		mMoji[4] = KyUtil.FindSibling(gameObject, "the"		);
		mMoji[5] = KyUtil.FindSibling(gameObject, "heaven"	);
		mMoji[6] = KyUtil.FindSibling(gameObject, "hi"		);
		for( int i = 0; i < 7; ++i )
		{
			KyUtil.SetVisibleWithChildren(mMoji[i], false );
		}

		// Equals the first-frame value of coach step 0, so the first TeachDance call starts the
		// demonstration from its opening step.
		mTime = 0.8f;

		mState.ChangeState(StateCheckDir);
	}
	override protected void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// Always returns 0. Both phase blocks are tested in the same call, so on the coach-to-student
	/// handover the first student step also runs in that frame.
	/// </summary>
	int StateCheckDir()
	{
		if( IsCoach == true )
		{
			// Coach steps 0 to 10 share one pattern. On the first frame (mTime equal to its reset
			// value) the step swaps sprites and usually plays the cue, then counts down; once
			// mTime is no longer positive, it advances Sequence and loads the next duration.
			// Example: step 0 lasts 0.8 s and hands step 1 a 0.4 s interval.
			if( mState.Sequence == 0 )
			{
				if( mTime == 0.8f )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mCoach[8], false );
					KyUtil.SetVisibleWithChildren(mMoji[6], false );
					KyUtil.SetVisibleWithChildren(mCoach[0], false );
					KyUtil.SetVisibleWithChildren(mCoach[1], true );
					KyUtil.SetVisibleWithChildren(mMoji[0], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = InternalInterval;
				}
			}
			else if( mState.Sequence == 1 )
			{
				if( mTime == InternalInterval )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mCoach[1], false );
					KyUtil.SetVisibleWithChildren(mCoach[3], true );
					KyUtil.SetVisibleWithChildren(mMoji[1], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = InternalInterval;
				}
			}
			else if( mState.Sequence == 2 )
			{
				// Steps 2 and 5 only clear the captions, giving a silent 0.4 s gap before the next
				// pose.
				if( mTime == InternalInterval )
				{
					KyUtil.SetVisibleWithChildren(mMoji[0], false );
					KyUtil.SetVisibleWithChildren(mMoji[1], false );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = 0.8f;
				}
			}	
			else if( mState.Sequence == 3 )
			{
				if( mTime == 0.8f )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mCoach[3], false );
					KyUtil.SetVisibleWithChildren(mCoach[2], true );
					KyUtil.SetVisibleWithChildren(mMoji[0], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = InternalInterval;
				}
			}
			else if( mState.Sequence == 4 )
			{
				if( mTime == InternalInterval )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mCoach[2], false );
					KyUtil.SetVisibleWithChildren(mCoach[3], true );
					KyUtil.SetVisibleWithChildren(mMoji[1], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = InternalInterval;
				}
			}
			else if( mState.Sequence == 5 )
			{
				if( mTime == InternalInterval )
				{
					KyUtil.SetVisibleWithChildren(mMoji[0], false );
					KyUtil.SetVisibleWithChildren(mMoji[1], false );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = 0.8f;
				}
			}
			else if( mState.Sequence == 6 )
			{
				if( mTime == 0.8f )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mCoach[3], false );
					KyUtil.SetVisibleWithChildren(mCoach[4], true );
					KyUtil.SetVisibleWithChildren(mMoji[2], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = InternalInterval;
				}
			}
			else if( mState.Sequence == 7 )
			{
				if( mTime == InternalInterval )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mMoji[3], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = InternalInterval;
				}
			}
			else if( mState.Sequence == 8 )
			{
				if( mTime == InternalInterval )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mMoji[4], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = 0.8f;
				}
			}
			else if( mState.Sequence == 9 )
			{
				if( mTime == 0.8f )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mCoach[4], false );
					KyUtil.SetVisibleWithChildren(mCoach[5], true );
					KyUtil.SetVisibleWithChildren(mMoji[2], false );
					KyUtil.SetVisibleWithChildren(mMoji[3], false );
					KyUtil.SetVisibleWithChildren(mMoji[4], false );
					KyUtil.SetVisibleWithChildren(mMoji[5], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					mTime = mTime - DeltaTime;
				}
				else
				{
					mState.Sequence += 1;
					mTime = 0.8f;
				}
			}
			else if( mState.Sequence == 10 )
			{
				if( mTime == 0.8f )
				{
					KyAudioManager.Instance.PlayOneShot("se_move3");
					KyUtil.SetVisibleWithChildren(mCoach[5], false );
					KyUtil.SetVisibleWithChildren(mCoach[6], true );
					KyUtil.SetVisibleWithChildren(mMoji[5], false );
					KyUtil.SetVisibleWithChildren(mMoji[6], true );
					mTime = mTime - DeltaTime;
				}
				else if( mTime > 0 )
				{
					// In the last 0.4 s of this step, this hides the caption and jumps the
					// timeline once; TimeSequece stops it repeating on later frames.
					if( mTime <= InternalInterval && TimeSequece == 0 )
					{
						KyUtil.SetVisibleWithChildren(mMoji[6], false );
						CommandManager.MoveFrame(2000,3);
						TimeSequece += 1;
					}
					mTime = mTime - DeltaTime;
				}
				else
				{
					// Hands over to the student: step 0 gets a 1.6 s span and the per-pass flags
					// are cleared.
					mState.Sequence = 0;
					mTime = 1.6f;
					IsCoach = false;
					IsStudent = true;
					mTimingCheck = false;
					TimeSequece = 0;
				}
			}
		}

		if( IsStudent == true )
		{
// Student steps 0 and 1 last 1.6 s, with a threshold every 0.4 s. At 1.6 the window opens
// (ResultTiming 1 here, 3 in step 1), at 1.2 the clap sprite flips, at 0.8 the window closes and
// at 0.4 the captions clear. So a pose scores only in about the first 0.8 s of the step.
if (mState.Sequence == 0) {
if (mTime <= 1.6f && TimeSequece == 0) {
	KyUtil.SetVisibleWithChildren(mCoach[6], false);
	KyUtil.SetVisibleWithChildren(mMoji[6], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	KyUtil.SetVisibleWithChildren(mMoji[0], true);
	ResultTiming = 1;
	PreventTwice = true;
	TimeSequece += 1;
}
else if (mTime <= 1.2f && TimeSequece == 1) {
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	TimeSequece += 1;
}
else if (mTime <= 0.8f && TimeSequece == 2) {
	KyUtil.SetVisibleWithChildren(mCoach[8], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	KyUtil.SetVisibleWithChildren(mMoji[1], true);
	// The cue sound is skipped while the last reported pose is the default one.
	if (mOmaePose != 0) {
		KyAudioManager.Instance.PlayOneShot("se_move3");
	}
	CommandManager.MoveFrame(2100,3);
	ResultTiming = 0;
	PreventTwice = false;
	TimeSequece += 1;
}
else if (mTime <= InternalInterval && TimeSequece == 3) {
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	KyUtil.SetVisibleWithChildren(mMoji[0], false);
	KyUtil.SetVisibleWithChildren(mMoji[1], false);
	TimeSequece += 1;
}
// The else-if chain runs at most one threshold block per frame, so after a long frame the next
// block fires on the following frame.
if (mTime > 0) {
	mTime = mTime - DeltaTime;
}
else {
	mState.Sequence += 1;
	mTime = 1.6f;
	TimeSequece = 0;
}
}
else if (mState.Sequence == 1) {
if (mTime <= 1.6f && TimeSequece == 0) {
	KyUtil.SetVisibleWithChildren(mCoach[8], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	KyUtil.SetVisibleWithChildren(mMoji[0], true);
	ResultTiming = 3;
	PreventTwice = true;
	TimeSequece += 1;
}
else if (mTime <= 1.2f && TimeSequece == 1) {
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	TimeSequece += 1;
}
else if (mTime <= 0.8f && TimeSequece == 2) {
	KyUtil.SetVisibleWithChildren(mCoach[8], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	KyUtil.SetVisibleWithChildren(mMoji[1], true);
	if (mOmaePose != 0) {
		KyAudioManager.Instance.PlayOneShot("se_move3");
	}
	CommandManager.MoveFrame(2100,3);
	ResultTiming = 0;
	PreventTwice = false;
	TimeSequece += 1;
}
else if (mTime <= InternalInterval && TimeSequece == 3) {
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	KyUtil.SetVisibleWithChildren(mMoji[0], false);
	KyUtil.SetVisibleWithChildren(mMoji[1], false);
	TimeSequece += 1;
}
if (mTime > 0) {
	mTime = mTime - DeltaTime;
}
else {
	mState.Sequence += 1;
	// Step 2 runs for 3.2 s and holds two windows.
	mTime = 3.2f;
	TimeSequece = 0;
}
}
else if (mState.Sequence == 2) {
// The down window (ResultTiming 4) opens at 3.2 and closes at 2.4; the up window (ResultTiming 2)
// opens at 1.6 and closes at 0.8.
if (mTime <= 3.2f && TimeSequece == 0) {
	KyUtil.SetVisibleWithChildren(mCoach[8], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	KyUtil.SetVisibleWithChildren(mMoji[2], true);
	ResultTiming = 4;
	PreventTwice = true;
	TimeSequece += 1;
}
else if (mTime <= 2.8f && TimeSequece == 1) {
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	TimeSequece += 1;
}
else if (mTime <= 2.4f && TimeSequece == 2) {
	// The extra cues at 2.4 and 2.0 sound only while the last pose is down.
	if (mOmaePose == 3) {
		KyAudioManager.Instance.PlayOneShot("se_move3");
	}
	KyUtil.SetVisibleWithChildren(mCoach[8], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	KyUtil.SetVisibleWithChildren(mMoji[3], true);
	ResultTiming = 0;
	PreventTwice = false;
	TimeSequece += 1;
}
else if (mTime <= 2.0f && TimeSequece == 3) {
	if (mOmaePose == 3) {
		KyAudioManager.Instance.PlayOneShot("se_move3");
	}
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	KyUtil.SetVisibleWithChildren(mMoji[4], true);
	TimeSequece += 1;
}
else if (mTime <= 1.6f && TimeSequece == 4) {
	KyUtil.SetVisibleWithChildren(mCoach[8], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	KyUtil.SetVisibleWithChildren(mMoji[2], false);
	KyUtil.SetVisibleWithChildren(mMoji[3], false);
	KyUtil.SetVisibleWithChildren(mMoji[4], false);
	KyUtil.SetVisibleWithChildren(mMoji[5], true);
	ResultTiming = 2;
	PreventTwice = true;
	TimeSequece += 1;
}
else if (mTime <= 1.2f && TimeSequece == 5) {
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	TimeSequece += 1;
}
else if (mTime <= 0.8f && TimeSequece == 6) {
	KyUtil.SetVisibleWithChildren(mCoach[8], false);
	KyUtil.SetVisibleWithChildren(mCoach[7], true);
	ResultTiming = 0;
	PreventTwice = false;
	TimeSequece += 1;
}
else if (mTime <= InternalInterval && TimeSequece == 7) {
	KyUtil.SetVisibleWithChildren(mCoach[7], false);
	KyUtil.SetVisibleWithChildren(mCoach[8], true);
	KyUtil.SetVisibleWithChildren(mMoji[5], false);
	TimeSequece += 1;
}
if (mTime > 0) {
	// If the last pose is down while mTime is still at least 2.9, mTime is pushed back to 3.2,
	// once per pass. This delays the rest of the step by up to 0.3 s; for example, at 3.0 the step
	// gains 0.2 s.
	if (mOmaePose == 3) {
		if (mTime >= 2.9f && mTimingCheck == false) {
			mTime = 3.2f;
			mTimingCheck = true;
		}
	}
	mTime = mTime - DeltaTime;
}
else {
	// End of a student pass: control returns to coach step 0 with the 0.8 s its first-frame check
	// expects.
	mState.Sequence = 0;
	mTime = 0.8f;
	IsCoach = true;
	IsStudent = false;
	TimeSequece = 0;
	// The second completed student pass ends the lesson instead: both phases are switched off, so
	// StateCheckDir does nothing on later frames.
	if (mHasLooped == true)
	{
		IsCoach = false;
		IsStudent = false;
		// Grade from CorrectTiming out of 8: all 8 gives 3, 5 to 7 gives 2, 1 to 4 gives 1, and
		// none gives 0.
		if(CorrectTiming == 8 ){
			CommandManager.SetVariable("result",3);
		}else if(CorrectTiming >= 5 ){
			CommandManager.SetVariable("result",2);
		}else if(CorrectTiming >= 1 ){
			CommandManager.SetVariable("result",1);
		}else{
			CommandManager.SetVariable("result",0);
		}
		// Every object in the scene tagged KyCondition is destroyed before the timeline jumps.
		GameObject[] tagConditions = GameObject.FindGameObjectsWithTag("KyCondition");
		foreach( GameObject obj in tagConditions )
		{
			Destroy(obj);
		}
		CommandManager.MoveFrame(5800,99);
	}
	else
	{
		// After the first pass only, the flag is set and the timeline jumps; the coach
		// demonstration then plays again.
		mHasLooped = true;
		CommandManager.MoveFrame(1600,3);
	}
}
}
		}

		return 0;
	}

	/// <summary>
	/// Starts the coach phase; because mTime still holds its reset value, coach step 0 begins on
	/// the next update.
	/// </summary>
	public void TeachDance()
	{
		IsCoach = true;
	}

	/// <summary>
	/// Records the default pose, which never scores.
	/// </summary>
	public void omaeDefault()
	{
		mOmaePose = 0;
	}

	/// <summary>
	/// Scores once if the left window (ResultTiming 1) is open and unused. The pose is recorded
	/// even outside a window, and the cue-sound checks read it.
	/// </summary>
	public void OmaeLeft()
	{
		if ( ResultTiming == 1 && PreventTwice == true ) {
			CorrectTiming += 1;
			PreventTwice = false;
		}
		mOmaePose = 2;
	}

	/// <summary>
	/// Scores once in an open, unused right window (ResultTiming 3), then records the pose.
	/// </summary>
	public void OmaeRight()
	{
		if ( ResultTiming == 3 && PreventTwice == true ) {
			CorrectTiming += 1;
			PreventTwice = false;
		}

		mOmaePose = 4;
	}

	/// <summary>
	/// Scores once in an open, unused up window (ResultTiming 2), then records the pose.
	/// </summary>
	public void OmaeUp()
	{
		if ( ResultTiming == 2 && PreventTwice == true ) {
			CorrectTiming += 1;
			PreventTwice = false;
		}

		mOmaePose = 1;
	}

	/// <summary>
	/// Scores once in an open, unused down window (ResultTiming 4). The recorded pose 3 also drives
	/// the extra cues and the one-time extension in student step 2.
	/// </summary>
	public void OmaeDown()
	{
		if ( ResultTiming == 4 && PreventTwice == true ) {
			CorrectTiming += 1;
			PreventTwice = false;
			DebugUtil.Log (" ######################### omae DownAction = "+ mTime);
		}

		mOmaePose = 3;
	}
}
