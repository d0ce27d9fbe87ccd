/*
 * Moves a sprite between five fixed slots on x (-145, -57, 30, 120, 205) and turns where it comes
 * to rest into the "result" variable. Each public On* method installs one state function, which
 * mState runs every frame from UpdateCore. The move states share a sequence: prepare animations,
 * start a 0.2 second tween to a slot, then wait for the self-destroying tweener to vanish and snap
 * the position. OnFinish reads that position and the animation index.
 */
using UnityEngine;
using System.Xml.Serialization;
using KyGameLibrary;
public class KyTrain7Omae: KyScriptObject
{	
   KyInputDrag mInput = new KyInputDrag();
   KyStateManager mState = new KyStateManager();
   GameObject mMan1 = null;
   float mElapsedTime = 0;
   public KyTrain7Omae(){}
   float mResetX = 0;
   bool mHasMove = false;
bool IsSitFarSide = false;
bool IsSuccess = false;
bool IsGetUponHito = false;
bool IsSitOriginal = false;
   // Use this for initialization
   protected override void Start () {
   	base.Start();
   	// Its x sizes the drag range in StateOnBeginDrag, which skips that step when it is not found.
   	mMan1 = KyUtil.FindSibling(gameObject,"man1");
   	mState.ChangeState(null);
   }
   
   // Update is called once per frame
   protected override void UpdateCore () {
   	mState.Execute();
   }
   
   /// <summary>
   /// Acts only when "dragenable" is 1. Without a KyDragControl it stops audio element 0, picks
   /// sprite frame 6 or 3 depending on which of KyAnimWhenMove2's two direction indices is current,
   /// and ends; with one it only reconfigures the drag and leaves this state installed.
   /// </summary>
   int StateOnBeginDrag()
   {
   	GetComponent<KyAnimWhenMove>().EnableUpdate = false;
   	GetComponent<KyAnimWhenMove2>().EnableUpdate = true;
   	if(CommandManager.GetVariable("dragenable") == 1) 
   	{
   		if(GetComponent<KyDragControl>() == null)
   		{
   			KyAudioElement kae = KyAudioManager.Instance.AudioElements[0];
   			kae.Stop(0);
   			KyAnimWhenMove2 kawm2 = GetComponent<KyAnimWhenMove2>();
   			if(kawm2.AnimationIndex == kawm2.AnimationIndexWhenMovedRight)
   			{
   				GetComponent<KySpriteAnimation>().AnimationIndex = 6;
   			}else if(kawm2.AnimationIndex == kawm2.AnimationIndexWhenMovedLeft)
   			{
   				GetComponent<KySpriteAnimation>().AnimationIndex = 3;
   			}
   			
   			mState.ChangeState(null);
   		}else
   		{
   			
   			KyDragControl kdc = GetComponent<KyDragControl>();
   			if(mMan1 != null)
   			{
   				// Width is man1's x + 100 clamped to 147..390, e.g. x 100 gives 200 and x 400 is
   				// capped at 390.
   				kdc.Range = new Rect(-200,-30, Mathf.Clamp(mMan1.transform.localPosition.x + 100,147,390) ,0);
   			}
   			kdc.UseAudioClip = true;
   			kdc.AudioClipName = "se_walk";
   		}
   	}
   	return 0;	
   }
   
   /// <summary>
   /// Step 0 switches to the move animation, step 1 picks the slot and starts the tween, step 2
   /// waits for it to end.
   /// </summary>
   int StateOnMoveDown()
   {
	if(mState.Sequence == 0)
	{
		GetComponent<KyAnimWhenMove2>().EnableUpdate = false;
		GetComponent<KySpriteAnimation>().AnimationIndex = 2;
		GetComponent<KyAnimWhenMove>().EnableUpdate = true;
		
   			KyAudioElement kae = KyAudioManager.Instance.AudioElements[0];
   			kae.Stop(0);
		
		mState.Sequence++;
	
	}else if(mState.Sequence == 1)
	{	
		// Bands split between neighbouring slots, e.g. x 100 lies in 75..162 and goes to 120; the
		// assignment inside each call keeps the target for step 2.
		if(transform.localPosition.x <= -101)
		{
			OmaeTweener(mResetX = -145);
			IsGetUponHito = true;
		}else if(transform.localPosition.x > -101 && transform.localPosition.x <= -13)
		{
			OmaeTweener(mResetX = -57);
			IsSitOriginal = true;
		}else if(transform.localPosition.x > -13 && transform.localPosition.x <= 75)
		{
			OmaeTweener(mResetX = 30);
			IsSuccess = true;
		}else if(transform.localPosition.x > 75 && transform.localPosition.x <= 162)
		{
			OmaeTweener(mResetX = 120);
			IsSuccess = true;
		}else if(transform.localPosition.x > 162)
		{
			OmaeTweener(mResetX = 205);
			IsSitFarSide = true;
		}
		mState.Sequence++;
	}else if(mState.Sequence == 2)
	{
		// The tweener has AutoDestroy set, so its absence means the move ended; the -145 slot
		// rests at y -15, the others at -30.
		if(GetComponent<KyTweener>() == null)
		{
			if(transform.localPosition.x == -145)
			{
				transform.localPosition = new Vector3(-145,-15,0);
			}else
			{
				transform.localPosition = new Vector3(mResetX,-30,0);
			}
			
			GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			mState.ChangeState(null);
		}
	}
	return 0;
   }
   
   int StateOnMoveLeft()
   {
   	if(mState.Sequence == 0)
   	{
   		// At the leftmost slot it ends without moving.
   		if(transform.localPosition.x != -145)
   		{
   			GetComponent<KyAnimWhenMove2>().EnableUpdate = false;
			GetComponent<KyAnimWhenMove>().EnableUpdate = true;
			GetComponent<KySpriteAnimation>().AnimationIndex = 2;
			mState.Sequence++;
   		}else
   		{
   			mState.ChangeState(null);
   		}
   		
   		
   	}else if(mState.Sequence == 1)
	{
		// Exact matches hold because step 2 snaps x to mResetX; from any other x no tween starts
		// and step 2 snaps back to the previous mResetX.
		if(transform.localPosition.x == 205)
		{
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = 120);
			IsSuccess = true;
		}else if(transform.localPosition.x == 120)
		{
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = 30);
			IsSuccess = true;
		}else if(transform.localPosition.x == 30)
		{
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = -57);
			IsSitOriginal = true;
		}else if(transform.localPosition.x == -57)
		{
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = -145);
			IsGetUponHito = true;
		}
		mState.Sequence++;
	}else if(mState.Sequence == 2)
	{
		if(GetComponent<KyTweener>() == null)
		{
			if(transform.localPosition.x == -145)
			{
				transform.localPosition = new Vector3(-145,-15,0);
			}else
			{
				transform.localPosition = new Vector3(mResetX,-30,0);
			}
			
			GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			mState.ChangeState(null);
		}
	}	
   	
   	return 0;
   }
   
   int StateOnMoveRight()
   {
   	if(mState.Sequence == 0)
   	{
   		// Mirror of the left move; at the rightmost slot (205) it ends at once.
   		if(transform.localPosition.x != 205)
   		{
   			GetComponent<KyAnimWhenMove2>().EnableUpdate = false;
			GetComponent<KyAnimWhenMove>().EnableUpdate = true;
			// Leaving -145 first restores the y of -30 shared by the other slots.
			if(transform.localPosition.x == -145)
				transform.localPosition = new Vector3(-145,-30,0);
			GetComponent<KySpriteAnimation>().AnimationIndex = 2;
			mState.Sequence++;
   		}else
   		{
   			mState.ChangeState(null);
   		}
   	}else if(mState.Sequence == 1)
	{
		if(transform.localPosition.x == -145){
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = -57);
			IsSitOriginal = true;
		}else if(transform.localPosition.x == -57){
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = 30);
			IsSuccess = true;
			
		}else if(transform.localPosition.x == 30)
		{
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = 120);
			IsSuccess = true;
		}else if(transform.localPosition.x == 120)
		{
			KyAudioManager.Instance.PlayOneShot("se_walk");
			OmaeTweener(mResetX = 205);
			IsSitFarSide = true;
		}
		mState.Sequence++;
	}else if(mState.Sequence == 2)
	{
		if(GetComponent<KyTweener>() == null)
		{
			GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			transform.localPosition = new Vector3(mResetX,-30,0);
			mState.ChangeState(null);
		}
	}
   	
   	return 0;
   }
   
   /// <summary>
   /// The end y is always -30, so the -145 slot gets its -15 only from the snap after the tween.
   /// </summary>
   void OmaeTweener(float x)
   {
   	mHasMove = true;
   	KyTweener tweenPos = gameObject.AddComponent<KyTweener>();
	tweenPos.IgnoreZ = false;
	tweenPos.AutoDestroy = true;
	tweenPos.UseFlag = KyTweener.UseFlags.UsePosition;
	tweenPos.StartPosition = transform.localPosition;
	tweenPos.EndPosition = new Vector3(x,-30,0);
	tweenPos.Duration = 0.2f;
	tweenPos.UseScriptTime = true;// 一時停止対策
   }
   
   public void OnBeginDrag()
   {
   	mState.ChangeState(StateOnBeginDrag);
   }
   
   public void OnMoveDown()
   {
   	mState.ChangeState(StateOnMoveDown);
   }
   
   public void OnMoveLeft()
   {
   	mHasMove = true;
   	mState.ChangeState(StateOnMoveLeft);
   }
   
   public void OnMoveRight()
   {
   	mHasMove = true;
   	mState.ChangeState(StateOnMoveRight);
   }
   
   /// <summary>
   /// The first four blocks apply only while animation 0 shows, and exact x values let at most one
   /// slot match: 30 or 120 give 3, 205 gives 1, -57 or -145 give 0, and Yomanai mode turns these
   /// into 0, 2 and 3.
   /// </summary>
   public void OnFinish()
   {
   	if(GetComponent<KySpriteAnimation>().AnimationIndex == 0)
   	{
   		if(transform.localPosition.x == 30 || transform.localPosition.x == 120)
   		{
   			CommandManager.SetVariable("result",3);
   			if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
   			{
   				CommandManager.SetVariable("result",0);
   			}
   		}
   	}
	if(GetComponent<KySpriteAnimation>().AnimationIndex == 0){
		if(transform.localPosition.x == 205)
		{
			CommandManager.SetVariable("result",1);
   			if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
   			{
   				CommandManager.SetVariable("result",2);
   			}
		}
	}
	
	if(GetComponent<KySpriteAnimation>().AnimationIndex == 0){
		if(transform.localPosition.x == -57)
		{
			CommandManager.SetVariable("result",0);
			if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
   			{
   				CommandManager.SetVariable("result",3);
   			}
		}
	}
	if(GetComponent<KySpriteAnimation>().AnimationIndex == 0){
		if(transform.localPosition.x == -145)
		{
			CommandManager.SetVariable("result",0);
			CommandManager.SetVariable("secret",25);
			if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
   			{
   				CommandManager.SetVariable("result",3);
   			}
		}
	}
	// Any other animation counts like the -57 slot.
	if(GetComponent<KySpriteAnimation>().AnimationIndex != 0)
	{
		CommandManager.SetVariable("result",0);
		if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
   			{
   				CommandManager.SetVariable("result",3);
   			}
	}
    // Checked last, so in Yomanai mode it overrides all of the above whenever mHasMove was never
    // set.
    if(mHasMove == false && GameEngine.GameMode == KyConst.GameMode.Yomanai)
	  {
	  	CommandManager.SetVariable("result",1);
	  }
   }
   
   public void HasUserInput()
   {
   	mHasMove = true;
   }
}
