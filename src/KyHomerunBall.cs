/*
 * Runs a scene in which a ball passes a figure shown as "omae0" or "omae1". Vertical swipes make
 * the figure jump, or lower and raise its hand, and the ball's x position decides which frame the
 * scene jumps to. StateCheckDir reads the ball first, then turns a touch into at most one
 * SwipeEvent, applies it according to mOmaeState, and advances the jump timer that sets
 * mOmaeHitTiming. The public methods write "result" and "secret", with different numbers in Normal
 * and Yomanai modes.
 */
using UnityEngine;
using CommandData;

public class KyHomerunBall : KyScriptObject
{
	enum SwipeEvent
	{
		NONE,
		DOWN,	// おじさんの手を下げる
		UP,		// ジャンプする
	}
	
	enum OmaeState
	{
		Normal,
		Jump,
		Down,
	}
	
	enum TouchState
	{
		UP,
		DOWN,
	}
	
	/// <summary>
	/// After this many seconds of holding, the swipe is classified even if it has not passed 12 in
	/// y.
	/// </summary>
	const float TOUCH_POSITION_INTERVAL = 0.3f;
	
	KyInputDrag		mInput = new KyInputDrag();
	KyHomerunBall.TouchState mInputState;
	
	KyHomerunBall.SwipeEvent mSwipeEvent;
	float mEventElapsedTime;
	/// <summary>
	/// Set once a touch has been classified, so each touch gives at most one SwipeEvent until
	/// TouchUp.
	/// </summary>
	bool mSwipeAction;
	/// <summary>
	/// Largest DeltaPosition seen during the current touch.
	/// </summary>
	Vector3	mDeltaPos;
	
	GameObject mOmae;
	GameObject mOmae1;
	GameObject mBall;
	
	bool IsOmaeHandDown;
	
	float mElapsedTime;
	
	KyJumpTweener jTweener1;
	
	bool mOmaeHitTiming;

	KyHomerunBall.OmaeState mOmaeState;

	KyStateManager mState = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();

		mOmae = KyUtil.FindSibling(gameObject, "omae0");
		mOmae1 = KyUtil.FindSibling(gameObject, "omae1");
		mBall = KyUtil.FindSibling(gameObject, "ball");
		
		KyUtil.SetVisibleWithChildren(mOmae, true);
		KyUtil.SetVisibleWithChildren(mOmae1, false);
		KyUtil.SetVisibleWithChildren(mBall, true);

		mState.ChangeState(StateCheckDir);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}
	
	int StateCheckDir()
	{
		// ボールがおじさんの位置まで移動する
		if(mBall.transform.localPosition.x < 65.0f)
		{
			// Between x 20 and 65 the ball is at the figure. Inside the 0.4 to 0.6 s jump window
			// the scene moves to 4500, and with the figure standing normally it moves to 4000.
			// Otherwise the frame returns early, so input is not read while the ball passes.
			if(mBall.transform.localPosition.x > 20.0f)
			{
				// 正解
				if(mOmaeHitTiming)
				{
					CommandManager.MoveFrame(4500, 1);
					mState.ChangeState(null);
				}
				else if(mOmaeState == OmaeState.Normal)
				{
					CommandManager.MoveFrame(4000, 1);
					mState.ChangeState(null);
				}
				return 0;
			}
		}
		// 少年がボールをキャッチ
		if(mBall.transform.localPosition.x < -65.0f)
		{
			// Past -65 the ball has gone by the figure.
			CommandManager.MoveFrame(5000, 1);
			mState.ChangeState(BoyCatchTheBall);
			return 0;
		}
		
		if(!CommandManager.PreviewMode){
			mEventElapsedTime += DeltaTime;
			
			mInput.Update();
			
			if(mInput.InputState == KyInputDrag.State.TouchDown)
			{
				Vector3 deltaPos = mInput.DeltaPosition;
				if(mInputState == KyHomerunBall.TouchState.UP)
				{
					mInputState = KyHomerunBall.TouchState.DOWN;
					mEventElapsedTime = 0.0f;
					mDeltaPos = deltaPos;
				}
				else if(mSwipeAction == false && mInputState == KyHomerunBall.TouchState.DOWN)
				{
					// Keeping the largest delta by squared length means a later, smaller delta
					// cannot undo the swipe.
					if(deltaPos.sqrMagnitude > mDeltaPos.sqrMagnitude) {
						mDeltaPos = deltaPos;
					}
					// For example, a delta of y 9 held for 0.31 s classifies as UP. A delta of y 5
					// after 0.3 s gives no event but still uses up the touch.
					if(Mathf.Abs(mDeltaPos.y) > 12.0f || mEventElapsedTime > TOUCH_POSITION_INTERVAL)
					{
						if(mDeltaPos.y > 7.0f)
						{
							mSwipeEvent = KyHomerunBall.SwipeEvent.UP;
						}
						else if(mDeltaPos.y < -7.0f)
						{
							mSwipeEvent = KyHomerunBall.SwipeEvent.DOWN;
						}
						
						mSwipeAction = true;
					}
				}
			}
			else if(mInput.InputState == KyInputDrag.State.TouchUp && mInputState == KyHomerunBall.TouchState.DOWN)
			{
				mSwipeAction = false;
				mInputState = KyHomerunBall.TouchState.UP;
			}
		}
		
		if(mSwipeEvent != KyHomerunBall.SwipeEvent.NONE)
		{
			// Swipes that do not fit the state, such as any swipe while jumping or DOWN while the
			// hand is lowered, are dropped when the event is cleared.
			if(mSwipeEvent == KyHomerunBall.SwipeEvent.UP && mOmaeState == OmaeState.Normal)
			{
				mOmaeState = KyHomerunBall.OmaeState.Jump;
				OmaeJump();
			}
			else if(mSwipeEvent == KyHomerunBall.SwipeEvent.UP && mOmaeState == OmaeState.Down)
			{
				OmaeHandUp();
			}
			else if(mSwipeEvent == KyHomerunBall.SwipeEvent.DOWN && mOmaeState == OmaeState.Normal)
			{
				OmaeHandDown();
			}
			
			mSwipeEvent = KyHomerunBall.SwipeEvent.NONE;
		}
		
		if(mOmaeState == KyHomerunBall.OmaeState.Jump)
		{
			mElapsedTime += DeltaTime;
			
			// The hit window is 0.4 to 0.6 s into the jump. After 1.0 s the figure is back to
			// Normal and can jump again.
			if(mElapsedTime >= 0.4f && mElapsedTime <= 0.6f)
			{
				mOmaeHitTiming = true;
			}
			else if(mElapsedTime > 1.0f)
			{
				mOmaeState = KyHomerunBall.OmaeState.Normal;
				mElapsedTime = 0.0f;
			}
			else
			{
				mOmaeHitTiming = false;
			}
		}
		
		return 0;
	}
	
	int BoyCatchTheBall()
	{
		// Acts only once a jump tweener exists. It then waits until the jump has ended before
		// switching to the omae1 sprite and ending the state.
		if(jTweener1 != null)
		{
			if(!jTweener1.Jumping)
			{
				KyUtil.SetVisibleWithChildren(mOmae, false);
				KyUtil.SetVisibleWithChildren(mOmae1, true);
				mState.ChangeState(null);
			}
		}
		return 0;
	}
	
	public void OmaeJump()
	{
		// Created on the first jump and reused afterwards, so the figure keeps a single jump
		// tweener.
		if(jTweener1 == null)
		{
			jTweener1 = mOmae.AddComponent<KyJumpTweener>();
			jTweener1.JumpHeight = 50.0f;
			jTweener1.JumpTime = 0.5f;
		}
		
		// 再生
		jTweener1.Jump();
		KyAudioManager.Instance.PlayOneShot("se_move2");
	}
	
	public void OmaeHandDown()
	{
		mOmaeState = KyHomerunBall.OmaeState.Down;
		KyUtil.SetVisibleWithChildren(mOmae, false);
		KyUtil.SetVisibleWithChildren(mOmae1, true);
		
		IsOmaeHandDown = true;
		
		//通常時
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			// Lowering the hand gives result 2 in Normal mode and 1 in Yomanai mode. OmaeHandUp
			// does not reset it.
			CommandManager.SetVariable("result", 2);
		}
		//よめない時
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 1);
		}
	}
	
	public void OmaeHandUp()
	{
		mOmaeState = KyHomerunBall.OmaeState.Normal;
		KyUtil.SetVisibleWithChildren(mOmae, true);
		KyUtil.SetVisibleWithChildren(mOmae1, false);
		
		IsOmaeHandDown = false;
	}
	
	public void CatchByBoy()
	{
		//通常時
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			// In both modes the result depends on whether the hand is still lowered when this
			// runs.
			if(IsOmaeHandDown){
				CommandManager.SetVariable("result", 2);
			}
			else{
				CommandManager.SetVariable("result", 3);
			}
		}
		//よめない時
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			if(IsOmaeHandDown){
				CommandManager.SetVariable("result", 1);
			}
			else{
				CommandManager.SetVariable("result", 0);
			}
		}
	}
	
	public void CatchBallOmae()
	{
		//通常時
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			CommandManager.SetVariable("result", 0);
		}
		//よめない時
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 3);
		}
	}
	
	public void HitBallOmae()
	{
		// Secret 5 is set in every mode, before the mode-specific result.
		CommandManager.SetVariable("secret", 5);
		
		//通常時
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			CommandManager.SetVariable("result", 3);
		}
		//よめない時
		else if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			CommandManager.SetVariable("result", 0);
		}
	}
}
