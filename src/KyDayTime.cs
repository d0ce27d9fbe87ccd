/*
 * Scores a clap-along. The timeline calls ClapTiming at each cue, and every fresh touch plays a
 * clap with a half-second effect. A touch within 0.5 s after the latest cue counts as correct.
 * StateCheckDir runs every frame to advance the clock, read input and drive the effect. MakeResult
 * turns the hit count, capped at 4, into the result variable.
 */
using UnityEngine;

public class KyDayTime : KyScriptObject
{
	private KyInputDrag		mInput = new KyInputDrag();
	private KyStateManager	mState = new KyStateManager();
	private GameObject mClapEffect0;
	private GameObject mClapEffect1;
	private GameObject mClapEffect2;
	private int CorrectAnswerCount = 0;
	private bool IsTouch;
	private bool IsEffect;
	/// <summary>
	/// Number of cues so far. CorrectAnswerCount must stay below it to score, so each cue can be
	/// hit at most once.
	/// </summary>
	private int PreventOverlap = 0;
	private float mElapsedTime = 0;
	private float mAnswerTime = 0;
	private float mEffectTime = 0;

	public KyDayTime()
	{
	}

	override protected void Start()
	{
		base.Start();

		mClapEffect0		= CommandManager.CreateKyObject( "effect0", "daytime/daytime_14_01"					);
		mClapEffect1		= CommandManager.CreateKyObject( "effect1", "daytime/daytime_14_02"					);
		mClapEffect2		= CommandManager.CreateKyObject( "effect2", "daytime/daytime_14_03"					);
		mClapEffect0.transform.localPosition = new Vector3(-180,-155,0);
		mClapEffect1.transform.localPosition = new Vector3(0,-200,0);
		mClapEffect2.transform.localPosition = new Vector3(180,-155,0);

		KyUtil.SetVisibleWithChildren( mClapEffect0, false );
		KyUtil.SetVisibleWithChildren( mClapEffect1, false );
		KyUtil.SetVisibleWithChildren( mClapEffect2, false );

		mState.ChangeState(StateCheckDir);
	}
	override protected void UpdateCore()
	{
		mState.Execute();
	}

	int StateCheckDir()
	{
		mElapsedTime += DeltaTime;

		if( !CommandManager.PreviewMode )
		{
			mInput.Update();
		}

		// IsTouch lets only the first TouchDown frame count until a TouchUp arrives.
		if( mInput.InputState == KyInputDrag.State.TouchDown && IsTouch == false)
		{
			IsEffect = true;
			mEffectTime = 0;
			KyAudioManager.Instance.PlayOneShot("se_clap3");
			DebugUtil.Log("Mathf.Abs(mAnswerTime - mElapsedTime) = "+Mathf.Abs(mAnswerTime - mElapsedTime));
			DebugUtil.Log("CorrectAnswerCount = " +CorrectAnswerCount );
			// mAnswerTime holds the latest cue, so only taps within 0.5 s after it qualify.
			// Example: cue at 3.0 s, tap at 3.4 s scores if that cue has not been hit yet.
			if ( Mathf.Abs(mAnswerTime - mElapsedTime)<0.5f && CorrectAnswerCount < 4 && CorrectAnswerCount < PreventOverlap ) {
				CorrectAnswerCount += 1;
			}
			IsTouch = true;
		}
		else if( mInput.InputState == KyInputDrag.State.TouchUp ) 
		{
			IsTouch = false;
		}
		if( IsEffect == true )
		{
			// A new touch resets mEffectTime to 0, which re-shows the three effects and restarts
			// their 0.5 s display.
			if( mEffectTime == 0 )
			{
				KyUtil.SetVisibleWithChildren( mClapEffect0, true );
				KyUtil.SetVisibleWithChildren( mClapEffect1, true );
				KyUtil.SetVisibleWithChildren( mClapEffect2, true );
			}
			else if( mEffectTime > 0.5f)
			{
				IsEffect = false;
				KyUtil.SetVisibleWithChildren( mClapEffect0, false );
				KyUtil.SetVisibleWithChildren( mClapEffect1, false );
				KyUtil.SetVisibleWithChildren( mClapEffect2, false );
				mEffectTime = 0;
			}
			mEffectTime += DeltaTime;
		}
		return 0;
	}

	public void ClapTiming()
	{
		PreventOverlap += 1;
		mAnswerTime = mElapsedTime;
	}
	public void MakeResult()
	{
		DebugUtil.Log ( " ##### Call MakeResult function" );
		// 4 hits gives 3, 2 or 3 gives 2, 1 gives 1, and none gives 0.
		if( CorrectAnswerCount == 4)
		{
			CommandManager.SetVariable("result",3);
		}
		else if( CorrectAnswerCount > 1)
		{
			CommandManager.SetVariable("result",2);
		}
		else if( CorrectAnswerCount == 1)
		{
			CommandManager.SetVariable("result",1);
		}
		else{
			CommandManager.SetVariable("result",0);
		}
	}
}
