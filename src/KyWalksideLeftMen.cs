/*
 * Drives the three left-side figures in reaction to calls from elsewhere: Start only finds the
 * figures, omae, the crash sprite and two reaction sprites, and no state runs until
 * OnLeftManCrashed, OnLeftManGoingDown or OnLeftManWaiting installs one. The crash state swaps one
 * figure for a mirrored crash sprite with a random reaction for 0.2 seconds and then sends it
 * down, going-down moves all three down every frame, and waiting sends down only those that have
 * caught up with omae.
 */
using UnityEngine;
using System.Xml.Serialization;
using KyGameLibrary;
public class KyWalksideLeftMen : KyScriptObject
{	
  public bool IsCrashed = false;
   GameObject[] mLeftMan = new GameObject[3];
   float mElapsedTime = 0;
   GameObject mOmae = null;
   GameObject mCrashedMan = null;
   GameObject mAh = null;
   GameObject mOh = null;
   int mCrashIndex = -1;
   KyStateManager mState = new KyStateManager();
   
   public KyWalksideLeftMen(){}
   // Use this for initialization
   protected override void Start ()
   {
   	base.Start();
   	for(int i = 0; i < 3; i++)
   	{
   		mLeftMan[i] = KyUtil.FindSibling(gameObject, "leftman" + i);
   	}
   	mOmae = KyUtil.FindSibling(gameObject, "omae");
   	mCrashedMan = KyUtil.FindSibling(gameObject, "crashedman");
   	mAh = KyUtil.FindSibling(gameObject, "ah");
   	mOh = KyUtil.FindSibling(gameObject, "oh");
   	mElapsedTime = 0;
   }
   
   // Update is called once per frame
   protected override void UpdateCore ()
   {
   	mState.Execute();
   }
   
   /// <summary>
   /// Expects mCrashIndex in 0..2, set by OnLeftManCrashed before this state runs.
   /// </summary>
   int StateLeftManCrashed()
   {
   	mElapsedTime += DeltaTime;
   	if(mState.Sequence == 0)
   	{
   		KyUtil.SetVisibleWithChildren(mLeftMan[mCrashIndex],false);
   		
   		mCrashedMan.transform.localPosition = mLeftMan[mCrashIndex].transform.localPosition - new Vector3(10,0,0);
   		mCrashedMan.transform.localRotation = Quaternion.Euler(0,180,0);
   		KyUtil.SetVisibleWithChildren(mCrashedMan, true);
   		
   		// Random.Range with ints excludes the upper bound, so each reaction sprite is picked half
   		// the time.
   		if(UnityEngine.Random.Range(0, 2) == 0)
   		{
   			mAh.transform.localPosition = new Vector3(mOmae.transform.localPosition.x,mOmae.transform.localPosition.y + 30,-20);
   			KyUtil.SetVisibleWithChildren(mAh, true);
   			KyAudioManager.Instance.PlayOneShot("se_doortrapped");
   		}else
   		{
   			mOh.transform.localPosition = new Vector3(mOmae.transform.localPosition.x,mOmae.transform.localPosition.y + 30,-20);
   			KyUtil.SetVisibleWithChildren(mOh, true);
   			KyAudioManager.Instance.PlayOneShot("se_doortrapped");
   		}
   		mElapsedTime = 0;
   		mState.Sequence++;
   	}else if(mState.Sequence == 1)
   	{	
   		// After 0.2 seconds the figure is restored with a downward translater and the crash and
   		// reaction sprites are hidden.
   		if(mElapsedTime >= 0.2f)
   		{
   			KyUtil.SetVisibleWithChildren(mCrashedMan, false);
	   		mLeftMan[mCrashIndex].GetComponent<KySpriteAnimation>().AnimationIndex = 1;
	   		KyTranslater translator = mLeftMan[mCrashIndex].AddComponent<KyTranslater>();
	   		translator.Duration = 300;
	   		translator.DeltaY = -140;
	   		translator.AutoDestroy = true;
	   		mLeftMan[mCrashIndex].transform.localPosition -= new Vector3(0,0,mOmae.transform.localPosition.z);
	   		KyUtil.SetVisibleWithChildren(mLeftMan[mCrashIndex], true);
	   		KyUtil.SetVisibleWithChildren(mAh,false);
	   		KyUtil.SetVisibleWithChildren(mOh,false);
	   		mState.ChangeState(null);
   		}
   		
   	}
   	return 0;
   }
   
   int StateLeftManGoingDown()
   {
   	if(mState.Sequence == 0)
   	{
   		for(int i = 0; i < 3; i++)
   		{
	   		mLeftMan[i].GetComponent<KySpriteAnimation>().AnimationIndex = 1;
   		}
   		mState.Sequence++;
   	}else if(mState.Sequence == 1)
   	{
   		for(int i = 0; i < 3; i++){
	   		// Stays in this step, so the figures keep moving down at 140 per second until another
	   		// state is installed.
	   		mLeftMan[i].transform.Translate(new Vector3(0,-140,0)*DeltaTime);
   		}
   	}
   	return 0;
   }
   
   int StateLeftManWaiting()
   {
   	if(mState.Sequence == 0)
   	{
   		float dy = 0;
   		for(int i = 0; i < 3; i++)
   		{
   			// dy below 20 covers figures less than 20 above omae and any below it, e.g. omae at
   			// 263 and a figure at 275 gives 12; those without a translater start moving down and
   			// take a z of omae's z minus their index.
   			dy = mLeftMan[i].transform.localPosition.y - mOmae.transform.localPosition.y;
   			if(dy < 20 && mLeftMan[i].GetComponent<KyTranslater>() == null)
   			{
   				KyTranslater translator = mLeftMan[i].AddComponent<KyTranslater>();
   				translator.AutoDestroy = true;
   				translator.Duration = 300;
   				translator.DeltaY = -140;
   				mLeftMan[i].transform.localPosition =
   					new Vector3(
   						mLeftMan[i].transform.localPosition.x,
   						mLeftMan[i].transform.localPosition.y,
   						mOmae.transform.localPosition.z - i);
   			}else
   			{
   				mLeftMan[i].GetComponent<KySpriteAnimation>().AnimationIndex = 0;
   			}
   		}
   		
   		// Runs a single pass and ends.
   		mState.ChangeState(null);
   	}
   	return 0;
   }
   
   public void OnLeftManCrashed(int index)
   {
   	mCrashIndex = index;
   	mElapsedTime = 0;
   	// Set here and not cleared in this class.
   	IsCrashed = true;
   	mState.ChangeState(StateLeftManCrashed);
   }
   
   public void OnLeftManGoingDown()
   {
   	mState.ChangeState(StateLeftManGoingDown);
   }
   
   public void OnLeftManWaiting()
   {
   	mState.ChangeState(StateLeftManWaiting);
   }
}
