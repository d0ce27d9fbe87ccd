/*
 * Runs the standing character's scene. It waits for "omaestate" to reach 2 and lets the character
 * be dragged. Once dragged more than 100 units sideways, it sends the character off screen and
 * jumps to frame 6000 after 3.5 seconds. OnSitDown instead sets omaestate to 1 and tweens the
 * character back to the centre through StateMoveToCenter, which resumes StateRun once "halt" is 0.
 * OnFinish turns omaestate and the final x into "result", differently for each game mode.
 */
using UnityEngine;

public class KyRamenshop2StandingOmae : KyScriptObject
{
    float mElapsedTime;
	KyStateManager mState = new KyStateManager();

	protected override void Start ()
	{
		base.Start();
		mState.ChangeState(StateRun);
	}
	
	protected override void UpdateCore ()
	{
        mState.Execute();
	}

	int StateRun()
	{
		mElapsedTime += DeltaTime;
		if(mState.Sequence == 0)
		{
			// Until omaestate is 2 the character is held at the centre with z 10 and animation 0.
			// At 2 it comes forward to z 2.
			if((int)CommandManager.GetVariable("omaestate") != 2){
				GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				transform.localPosition = new Vector3(0,-50,10);
			}else{
				transform.localPosition = new Vector3(0,-50,2);
				mState.Sequence+=1;
			}
		}else if(mState.Sequence == 1){
			// The drag control and the sibling "uptrigger" are removed only while the control
			// still exists. A 1.3-second tween then carries the character to x 310 or -310.
			if(transform.localPosition.x > 100 || transform.localPosition.x < -100)
			{
				KyDragControl ctrl = GetComponent<KyDragControl>();
				if(ctrl != null){
					Destroy(ctrl);
					Destroy(KyUtil.FindSibling(gameObject, "uptrigger"));
				}
				KyTweener moveTweener = gameObject.AddComponent<KyTweener>();
				moveTweener.IgnoreZ = true;
				moveTweener.AutoDestroy = true;
				moveTweener.UseFlag = KyTweener.UseFlags.UsePosition;
				moveTweener.StartPosition = transform.localPosition;
				moveTweener.EndPosition = new Vector3((transform.localPosition.x > 100)? 310: -310,-50,2);
				moveTweener.Duration = 1.3f;
				moveTweener.UseScriptTime = true;
				mState.Sequence++;
			}
		}else if(mState.Sequence == 2){
			// Waits until the tween component has removed itself before starting the 3.5-second
			// delay.
			if(GetComponent<KyTweener>() == null){
				mElapsedTime = 0;
				mState.Sequence+=1;
			}
		}else if(mState.Sequence == 3){
			if(mElapsedTime > 3.5)
			{
				CommandManager.MoveFrame(6000, 10);
				mState.ChangeState(null);
			}
		}

		return 0;
	}

	int StateMoveToCenter()
	{
		if(mState.Sequence == 0){
			// Sequence 0 waits for the return tween to end. Sequence 1, which OnSitDown sets when
			// the character is already centred, skips that wait.
			if(GetComponent<KyTweener>() == null && (int)CommandManager.GetVariable("halt") == 0){
				transform.localPosition = new Vector3(0, -50, 10);
				CommandManager.MoveFrame(2000,0);
				mState.ChangeState(StateRun);
			}
		}else if(mState.Sequence == 1 && (int)CommandManager.GetVariable("halt") == 0){
			transform.localPosition = new Vector3(0, -50, 10);
			CommandManager.MoveFrame(2000, 0);
			mState.ChangeState(StateRun);
		}

		return 0;
	}
	public void OnSitDown()
	{
		CommandManager.SetVariable("omaestate",1);
		
		KyTweener moveTweener = GetComponent<KyTweener>();
		if(moveTweener != null){
			Destroy(moveTweener);
		}

		// Within 4 units of the centre no tween is made.
		if(transform.localPosition.x >= -4 && transform.localPosition.x <= 4){
			mState.ChangeState(StateMoveToCenter);
			mState.Sequence = 1;
			return;
		}

		KyTweener moveTweener2 = gameObject.AddComponent<KyTweener>();

		moveTweener2.IgnoreZ = true;
		moveTweener2.AutoDestroy = true;
		moveTweener2.UseFlag = KyTweener.UseFlags.UsePosition;
		moveTweener2.StartPosition = transform.localPosition;
		moveTweener2.EndPosition = new Vector3(0,-50,2);
		// Duration scales with distance: from x 310 it is 1.5 seconds, and from x -155 it is 0.75.
		moveTweener2.Duration = 1.5f * (Mathf.Abs(transform.localPosition.x)/310);
		moveTweener2.UseScriptTime = true;

		mState.ChangeState(StateMoveToCenter);
	}

	public void OnFinish()
	{
		float val = CommandManager.GetVariable("omaestate");
		if(GameEngine.GameMode == KyConst.GameMode.Normal)//NORMAL
		{
			if(val == 0){
				CommandManager.SetVariable("result",0);
				CommandManager.SetVariable("secret",11);
			}else if(val == 1){
				CommandManager.SetVariable("result",0);
			}else if(val == 2){
				CommandManager.SetVariable("result",1);
				// An x beyond ±305 is only reached near the end of the exit tween to ±310, so it
				// marks which side the character left by.
				if(transform.localPosition.x > 305){
					CommandManager.SetVariable("result",3);
				}else if(transform.localPosition.x < -305){
					CommandManager.SetVariable("result",2);
				}
			}
		}else{
			// In other modes the right and left exits swap meaning. omaestate 0 sets a result only
			// when standingomaecheck is 0 or 1.
			if(val == 2){
				CommandManager.SetVariable("result",2);
				if(transform.localPosition.x > 305){
					CommandManager.SetVariable("result",0);
				}else if(transform.localPosition.x < -305){
					CommandManager.SetVariable("result",1);
				}
			}else if(val == 1){
				CommandManager.SetVariable("result",0);
			}
			if(CommandManager.GetVariable("standingomaecheck") == 1)
			{
				// A check value of 1 turns both a seated state and a never-dragged state into 3.
				if(val == 1 || val == 0){
					CommandManager.SetVariable("result",3);
				}
			}
			if(CommandManager.GetVariable("standingomaecheck") == 0 && val == 0)
			{
				CommandManager.SetVariable("result",3);
			}
		}

	}
}
