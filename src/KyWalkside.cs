/*
 * Builds three background and three escalator pieces, lets the escalator and the characters on it
 * ride down for a while, then switches to an endless upward background scroll. Start creates and
 * stacks the pieces and finds the character siblings, StateMoveEsclator moves everything down at
 * 70 units per second after a 2 second wait, and once the first escalator piece reaches y -328 it
 * snaps all objects to a fixed layout and hands over to StateScrollBg, which signals "start" and
 * keeps looping the backgrounds.
 */
using UnityEngine;
using System.Xml.Serialization;
using KyGameLibrary;
public class KyWalkside : KyScriptObject
{	
   GameObject mOmae = null;
   GameObject[] mEsclator = new GameObject[3];
   GameObject[] mBg = new GameObject[3];
   GameObject[] mRightMan = new GameObject[4];
   GameObject[] mLeftMan = new GameObject[3];
   float mElapsedTime = 0;
   KyStateManager mState = new KyStateManager();
   
   public KyWalkside(){}
   // Use this for initialization
   protected override void Start ()
   {
   	base.Start();
   	for(int i = 0; i < 3; i++)
   	{
   		mBg[i] = CommandManager.CreateKyObject("bg" + i, "walkside/walkside_00");
	   	mEsclator[i] = CommandManager.CreateKyObject("esclator"+ i,"walkside/walkside_01");
   	}
   	mBg[0].transform.localPosition = new Vector3(0, 0, 90);
   	KyUtil.SetVisibleWithChildren(mBg[0], true);
   	// Backgrounds stack downward 467 apart (0, -467, -934); escalator pieces stack upward 227
   	// apart from -173.
   	mBg[1].transform.localPosition = new Vector3(0, mBg[0].transform.localPosition.y - 467,90);
   	KyUtil.SetVisibleWithChildren(mBg[1], true);
   	mBg[2].transform.localPosition = new Vector3(0, mBg[1].transform.localPosition.y - 467,90);
   	KyUtil.SetVisibleWithChildren(mBg[2], true);
   	mEsclator[0].transform.localPosition = new Vector3(3,-173,70);
   	KyUtil.SetVisibleWithChildren(mEsclator[0], true);
   	mEsclator[1].transform.localPosition = new Vector3(3,mEsclator[0].transform.localPosition.y + 227,70);
   	KyUtil.SetVisibleWithChildren(mEsclator[1], true);
   	mEsclator[2].transform.localPosition = new Vector3(3,mEsclator[1].transform.localPosition.y + 227,70);
   	KyUtil.SetVisibleWithChildren(mEsclator[2], true);
   	for(int i = 0; i < 4; i++)
   	{
   		mRightMan[i] = KyUtil.FindSibling(gameObject,"rightman" + i);
   	}
   	mOmae = KyUtil.FindSibling(gameObject, "omae");
   	for(int i = 0; i < 3; i++)
   	{
   		mLeftMan[i] = KyUtil.FindSibling(gameObject, "leftman" + i);
   	}
   	mElapsedTime = 0;
   	mState.ChangeState(StateMoveEsclator);
   }
   
   // Update is called once per frame
   protected override void UpdateCore ()
   {
   	mState.Execute();
   }
   
   int StateMoveEsclator()
   {
   	// The 2 second wait is measured from Start, which zeroes the timer.
   	mElapsedTime += DeltaTime;
   	if(mElapsedTime >= 2)
   	{
   		
	   		for(int i = 0; i < 3; i++)
		   	{
		   		mEsclator[i].transform.Translate(new Vector3(0,-70,0) *DeltaTime);
		   	}
		   	for(int i = 0; i < 4; i++)
		   	{
		   		mRightMan[i].transform.Translate(new Vector3(0,-70,0) *DeltaTime);
		   	}
		   	mOmae.transform.Translate(new Vector3(0,-70,0) *DeltaTime);
		   	for(int i = 0; i < 3; i++)
		   	{
		   		mLeftMan[i].transform.Translate(new Vector3(0,-70,0) *DeltaTime);
		   	}
		   	
		   	// From -173 to -328 is 155 units, about 2.2 seconds at 70 per second after the wait.
		   	if(mEsclator[0].transform.localPosition.y <= -328)
		   	{
		   		mEsclator[0].transform.localPosition = new Vector3(3,-328,70);
	   			mEsclator[1].transform.localPosition = new Vector3(3,mEsclator[0].transform.localPosition.y + 227,70);
	   			mEsclator[2].transform.localPosition = new Vector3(3,mEsclator[1].transform.localPosition.y + 227,70);
	   			// Fixed layout: right men at y -187, -37, 113, 263, omae level with the top one at
	   			// 263, left men above it at 413, 563, 713, each with its own z.
	   			mRightMan[3].transform.localPosition = new Vector3(60,-187,20);
	   			mRightMan[2].transform.localPosition = new Vector3(60,mRightMan[3].transform.localPosition.y + 150,30);
	   			mRightMan[1].transform.localPosition = new Vector3(60,mRightMan[2].transform.localPosition.y + 150,40);
	   			mRightMan[0].transform.localPosition = new Vector3(60,mRightMan[1].transform.localPosition.y + 150,50);
	   			mOmae.transform.localPosition = new Vector3(-45,mRightMan[0].transform.localPosition.y,10);
	   			mLeftMan[2].transform.localPosition = new Vector3(-45,mOmae.transform.localPosition.y + 150,15);
	   			mLeftMan[1].transform.localPosition = new Vector3(-45,mLeftMan[2].transform.localPosition.y + 150,16);
	   			mLeftMan[0].transform.localPosition = new Vector3(-45,mLeftMan[1].transform.localPosition.y + 150,17);
			   	mElapsedTime = 0;
			   	mState.ChangeState(StateScrollBg);
		   	}
   		
   		
   	}
   	
   	return 0;
   }
   
   int StateScrollBg()
   {	
   		mElapsedTime += DeltaTime;
   		for(int i = 0; i < 3; i++)
   		{
	   		mBg[i].transform.Translate(new Vector3(0,70,0) * DeltaTime);
	   		// A piece that reaches 480 is placed 467 below the piece before it in the cycle
	   		// ((i+2)%3), e.g. bg0 goes under bg2, so the three keep a seamless chain.
	   		if(mBg[i].transform.localPosition.y >= 480)
	   		{
	   			mBg[i].transform.localPosition = new Vector3(0,mBg[(i+2)%3].transform.localPosition.y-467,90);
	   		}
   		}
   		// Runs once on entry: sets "start" and drops the references, which this state no longer
   		// moves.
   		if(mState.Sequence == 0)
   		{
   			CommandManager.SetVariable("start",1);
   			for(int i = 0 ;i < 3; i++)
   			{
   				mEsclator[i] = null;
   			}
   			for(int i = 0; i < 4; i++)
   			{
   				mRightMan[i] = null;
   			}
   			mOmae = null;
   			for(int i = 0; i < 3; i++)
   			{
   				mLeftMan[i] = null;
   			}
   			mState.Sequence++;
   		}
   	return 0;
   }
}
