/*
 * Lets the player drag this object sideways and ends the scene with a result once it enters one of
 * two rectangles; SetResult offers a mode-dependent way to set the same variable.
 */
using UnityEngine;
using System.Xml.Serialization;
using KyGameLibrary;
public class KyTrample : KyScriptObject
{	
   private Rect mDangerousAreaForMan = new Rect(-55,-30,70 ,35);
   private Rect mDangerousAreaForOmae = new Rect(16,-30,64, 35);
   KyStateManager mState = new KyStateManager();
   KyInputDrag mInput = new KyInputDrag();
   float mElapsedTime = 0;
   public KyTrample(){}
   // Use this for initialization
   protected override void Start ()
   {
   	base.Start();
	  mState.ChangeState(StateRun);  
   }
   
   // Update is called once per frame
   protected override void UpdateCore ()
   {
   	mState.Execute();
   }
   
   int StateRun()
   {
   	if(!CommandManager.PreviewMode)
   	{
   		mInput.Update();
   	}
   	if(mInput.InputState == KyInputDrag.State.TouchDown)
   	{
   		transform.localPosition = new Vector3(
   			Mathf.Clamp(transform.localPosition.x + mInput.DeltaPosition.x,-80,55),
   			transform.localPosition.y,
   			transform.localPosition.z);
   	}
   	
   	// Rect.Contains tests x and y: the first area covers x -55 up to 15, the second 16 up to 80,
   	// both y -30 up to 5; a hit removes the KyTranslater, records 2 or 1 and jumps to frame 500.
   	if(mDangerousAreaForMan.Contains(transform.localPosition))
   	{
   		Destroy(GetComponent<KyTranslater>());
   		CommandManager.SetVariable("result",2);
   		CommandManager.MoveFrame(500,0);
   		mState.ChangeState(null);
   	}
   	if(mDangerousAreaForOmae.Contains(transform.localPosition))
   	{
   		Destroy(GetComponent<KyTranslater>());
   		CommandManager.SetVariable("result",1);
   		CommandManager.MoveFrame(500,0);
   		mState.ChangeState(null);
   	}
   	return 0;
   }
   
   void SetResult(string param)
   {
   	int result = int.Parse(param);
   	
   	if(GameEngine.GameMode == KyConst.GameMode.Yomanai)
   	{
   		// In Yomanai mode the value is mirrored, e.g. "1" becomes 2.
   		result = 3-result;
   	}
   	
   	CommandManager.SetVariable("result",result);
   }
}
