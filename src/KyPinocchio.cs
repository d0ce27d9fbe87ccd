/*
 * Drives a nose built from head and body segment sprites that grows and shrinks in response to
 * outside calls, and scores those calls. StateChange advances StateCount, which chooses the
 * visible segment pair, places it from the current NoseLevel, and decides whether plus and minus
 * move it along x (StateCount below 6) or along y. plus and minus change NoseLevel and start
 * 0.8-second tweens on the current segments through NoseTweener and NoseScale, which both find
 * their segment with getNoseIndex. AnswerCount counts nothing and plus calls made in the states
 * each one expects, and MakeResult turns that count into the "result" variable.
 */
using UnityEngine;

public class KyPinocchio : KyScriptObject {
	/// <summary>
	/// Layout step reached through StateChange. It selects the segment pair and the axis and
	/// direction of movement.
	/// </summary>
	int StateCount          = 0;
	/// <summary>
	/// Counts calls to nothing or plus that fall in the states each method lists. Only MakeResult
	/// reads it.
	/// </summary>
	int AnswerCount         = 0;
	/// <summary>
	/// Heads noseHead0 to noseHead6 match getNoseIndex results one to one. There is one body fewer,
	/// so heads 5 and 6 use bodies 4 and 5.
	/// </summary>
	GameObject[] mNoseBody  = new GameObject[6];
	GameObject[] mNoseHead  = new GameObject[7];
	/// <summary>
	/// Number of growth steps. plus raises it with no upper bound and minus stops at 0. StateChange
	/// uses it to place each new segment where the previous length left off.
	/// </summary>
	int NoseLevel           = 1;
	/// <summary>
	/// Distance one plus or minus moves the head, indexed by head.
	/// </summary>
	int[] MoveNoseLength    = new int[]{ 40, 30, 20, 10, 30, 40, 40 };
	/// <summary>
	/// Per body index, how far one step moves the body and how much it lengthens it. For example,
	/// at state 0 one plus moves body 0 by 20 and its x scale from 3.5 to 6.5.
	/// </summary>
	int[] MoveBodyLength    = new int[]{ 20, 15, 10,  5, 20, 20 };
	float[] MoveBodyScale   = new float[]{ 3.0F, 2.5F, 1.5F, 0.8F, 3.0F, 3.5F };

	KyStateManager mState   = new KyStateManager();

	protected override void Start()
	{
		base.Start();
		for(int i = 0; i < 7; i++){
			mNoseHead[i] = KyUtil.FindSibling(gameObject, "noseHead" + i);
			KyUtil.SetVisibleWithChildren(mNoseHead[i],false);
		}
		for(int i = 0; i < 6; i++){
			mNoseBody[i] = KyUtil.FindSibling(gameObject, "noseBody" + i);
			KyUtil.SetVisibleWithChildren(mNoseBody[i],false);
		}
		// Only the first pair starts visible. The 3.5 x scale matches the base that StateChange
		// uses when it sizes body 1.
		KyUtil.SetVisibleWithChildren(mNoseHead[0],true);
		KyUtil.SetVisibleWithChildren(mNoseBody[0],true);
		mNoseBody[0].transform.localScale = new Vector3(3.5F, 1, 1);

		mState.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// Idle state. All work happens in the public methods.
	/// </summary>
	int StateCheckDir()
	{
		return 0;
	}

	/// <summary>
	/// Counts a no-change answer only in states 0, 1 and 7, and moves nothing.
	/// </summary>
	public void nothing()
	{
		switch(StateCount){
		case 0:
		case 1:
		case 7:
			AnswerCount++;
			break;
		}
	}

	public void plus()
	{	
		KyAudioManager.Instance.PlayOneShot("se_long");
		
		NoseLevel++;
		switch(StateCount){
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 8:
		case 9:
			AnswerCount++;
			break;
		}

		// Direction depends on the state: +1 for states 0, 2, 3, 8 and 9, -1 for 1, 5, 6 and 7.
		// State 4 gets no position tween.
		if (StateCount == 0 || StateCount == 2 || StateCount == 3) {
			NoseTweener (1, 1);
		} else if (StateCount == 1 || StateCount == 5){
			NoseTweener (-1, 1);
		} else if (StateCount == 6 || StateCount == 7){
			NoseTweener (-1, 1);
		} else if (StateCount == 8 || StateCount == 9){
			NoseTweener (1, 1);
		}
		NoseScale (1);
	}

	public void minus()
	{
		KyAudioManager.Instance.PlayOneShot("se_short");
		
		// At NoseLevel 0 nothing moves, so the nose never shrinks below zero steps. The sound
		// still plays.
		if(NoseLevel == 0){
			NoseLevel = 0;
		}else{
			NoseLevel--;

			// Each state uses the opposite direction from plus, so a plus followed by a minus
			// returns the segments to their place once the first tween has ended.
			if (StateCount == 0 || StateCount == 2 || StateCount == 3) {
				NoseTweener (-1,-1);
			} else if (StateCount == 1 || StateCount == 5){
				NoseTweener (1,-1);
			} else if (StateCount == 6 || StateCount == 7){
				NoseTweener (1,-1);
			} else if (StateCount == 8 || StateCount == 9){
				NoseTweener (-1,-1);
			}
			NoseScale(-1);
		}
	}
	/// <summary>
	/// Each call moves to the next layout: it hides the old pair, shows the new one and places it
	/// from NoseLevel. States 7 and 9 keep the previous layout, and state 4 leaves no segment
	/// visible.
	/// </summary>
	public void StateChange()
	{
		StateCount++;
		if(StateCount == 1){
			KyUtil.SetVisibleWithChildren(mNoseHead[0], false);
			KyUtil.SetVisibleWithChildren(mNoseHead[1], true);
			// Example: NoseLevel 1 puts head 1 at x -172 and body 1 at x -150 with scale 3.5. Each
			// extra level shifts them by 30 and 15, the same steps as MoveNoseLength[1] and
			// MoveBodyLength[1].
			mNoseHead[1].transform.localPosition = new Vector3(-30*NoseLevel - 142, 0, 2);
			
			KyUtil.SetVisibleWithChildren(mNoseBody[0], false);
			KyUtil.SetVisibleWithChildren(mNoseBody[1], true);
			mNoseBody[1].transform.localPosition = new Vector3((1 - NoseLevel) * 15 - 150 ,-3 ,3);
			mNoseBody[1].transform.localScale = new Vector3((NoseLevel - 1) * 3 + 3.5f, 1, 1);
		}else if(StateCount == 2){
			KyUtil.SetVisibleWithChildren(mNoseHead[1], false);
			KyUtil.SetVisibleWithChildren(mNoseHead[2], true);
			mNoseHead[2].transform.localPosition = new Vector3(20*NoseLevel - 116,-37, 2);
			
			KyUtil.SetVisibleWithChildren(mNoseBody[1], false);
			KyUtil.SetVisibleWithChildren(mNoseBody[2], true);
			mNoseBody[2].transform.localPosition = new Vector3((NoseLevel-1) * 10 - 111, -38.2f, 3);
			mNoseBody[2].transform.localScale = new Vector3((NoseLevel - 1) * 1.5f + 2.0f, 1, 1);
		}else if(StateCount == 3){
			KyUtil.SetVisibleWithChildren(mNoseHead[2], false);
			KyUtil.SetVisibleWithChildren(mNoseHead[3], true);
			mNoseHead[3].transform.localPosition = new Vector3(10*NoseLevel - 146, -50, 2);

			KyUtil.SetVisibleWithChildren(mNoseBody[2], false);
			KyUtil.SetVisibleWithChildren(mNoseBody[3], true);
			mNoseBody[3].transform.localPosition = new Vector3((NoseLevel - 1) * 5 - 143, -50.3f, 3);
			mNoseBody[3].transform.localScale = new Vector3((NoseLevel - 1) * 0.8f + 0.9f, 1, 1);
		}else if(StateCount == 4){
			KyUtil.SetVisibleWithChildren(mNoseHead[3], false);
			KyUtil.SetVisibleWithChildren(mNoseBody[3], false);
		}else if(StateCount == 5){
			// Only a head is shown here; state 5 has no visible body segment.
			KyUtil.SetVisibleWithChildren(mNoseHead[4], true);
			mNoseHead[4].transform.localPosition = new Vector3(-30*NoseLevel - 174, -243, 2);
		}else if(StateCount == 6){
			KyUtil.SetVisibleWithChildren(mNoseHead[4], false);
			KyUtil.SetVisibleWithChildren(mNoseHead[5], true);
			mNoseHead[5].transform.localPosition = new Vector3(89, -40*NoseLevel - 97, 2);
			
			KyUtil.SetVisibleWithChildren(mNoseBody[4], true);
			mNoseBody[4].transform.localPosition = new Vector3(92, (1 - NoseLevel)*20 - 106, 3);
			// From state 6 on the segments are vertical: length goes into the y scale and the
			// tweens move along y.
			mNoseBody[4].transform.localScale = new Vector3(1, (NoseLevel - 1) * 3.5f + 4.0f, 1);
		}else if(StateCount == 8){
			KyUtil.SetVisibleWithChildren(mNoseHead[5], false);
			KyUtil.SetVisibleWithChildren(mNoseHead[6], true);
			mNoseHead[6].transform.localPosition = new Vector3(95 ,40*NoseLevel - 25, 2);

			KyUtil.SetVisibleWithChildren(mNoseBody[4], false);
			KyUtil.SetVisibleWithChildren(mNoseBody[5], true);
			mNoseBody[5].transform.localPosition = new Vector3(92, (NoseLevel - 1)*20 - 17, 3);
			mNoseBody[5].transform.localScale = new Vector3(1, (NoseLevel - 1) * 3.5f + 3.5f, 1);
		}
	}

	/// <summary>
	/// Starts a position tween on the current head and body from where they are now, shifted one
	/// step along x before state 6 and along y after. The eval argument is not read. Each call adds
	/// a new KyTweener with AutoDestroy set.
	/// </summary>
	void NoseTweener(int direction, int eval)
	{
		int index = 0;
		index = getNoseIndex ();

		KyTweener nTweenerHead = mNoseHead [index].AddComponent<KyTweener>();
		nTweenerHead.IgnoreZ = false;
		nTweenerHead.AutoDestroy = true;
		nTweenerHead.UseFlag = KyTweener.UseFlags.UsePosition;
		nTweenerHead.StartPosition = mNoseHead[index].transform.localPosition;

		if (StateCount < 6) {
			if(direction > 0){
				nTweenerHead.EndPosition = new Vector3 (mNoseHead [index].transform.localPosition.x + MoveNoseLength [index], mNoseHead [index].transform.localPosition.y, 2);
			}else{
				nTweenerHead.EndPosition = new Vector3 (mNoseHead [index].transform.localPosition.x - MoveNoseLength [index], mNoseHead [index].transform.localPosition.y, 2);
			}
		} else {
			if(direction > 0){
				nTweenerHead.EndPosition = new Vector3 (mNoseHead [index].transform.localPosition.x, mNoseHead [index].transform.localPosition.y + MoveNoseLength [index], 2);
			}else{
				nTweenerHead.EndPosition = new Vector3 (mNoseHead [index].transform.localPosition.x, mNoseHead [index].transform.localPosition.y - MoveNoseLength [index], 2);
			}
		}
		nTweenerHead.Duration = 0.8f;
		nTweenerHead.UseScriptTime = true; 

		// There is one more head than body, so head indices 5 and 6 map to bodies 4 and 5.
		if(index >= 5) index--;
		KyTweener nTweenerBody = mNoseBody[index].AddComponent<KyTweener>();
		nTweenerBody.IgnoreZ = false;
		nTweenerBody.AutoDestroy = true;
		nTweenerBody.UseFlag = KyTweener.UseFlags.UsePosition;
		nTweenerBody.StartPosition = mNoseBody[index].transform.localPosition;
		if (StateCount < 6) {
			if(direction > 0){
				nTweenerBody.EndPosition = new Vector3 (mNoseBody [index].transform.localPosition.x + MoveBodyLength [index], mNoseBody [index].transform.localPosition.y, 3);
			}else{
				nTweenerBody.EndPosition = new Vector3 (mNoseBody [index].transform.localPosition.x - MoveBodyLength [index], mNoseBody [index].transform.localPosition.y, 3);
			}
		} else {
			if(direction > 0){
				nTweenerBody.EndPosition = new Vector3 (mNoseBody [index].transform.localPosition.x, mNoseBody [index].transform.localPosition.y + MoveBodyLength [index], 3);
			}else{
				nTweenerBody.EndPosition = new Vector3 (mNoseBody [index].transform.localPosition.x, mNoseBody [index].transform.localPosition.y - MoveBodyLength [index], 3);
			}
		}
		nTweenerBody.Duration = 0.8f;
		nTweenerBody.UseScriptTime = true;
	}

	/// <summary>
	/// Tweens the current body's scale by MoveBodyScale on x before state 6 or on y after, setting
	/// the other axis to 1.
	/// </summary>
	void NoseScale(int eval)
	{
		int index = getNoseIndex ();
		if(index >= 5) index--;
		KyTweener nTweenerBody = mNoseBody[index].AddComponent<KyTweener>();
		nTweenerBody.IgnoreZ = false;
		nTweenerBody.AutoDestroy = true;
		nTweenerBody.UseFlag = KyTweener.UseFlags.UseScale;
		nTweenerBody.StartScale = mNoseBody[index].transform.localScale;

		if (StateCount < 6) {
			if(eval > 0){
				nTweenerBody.EndScale = new Vector3 (mNoseBody [index].transform.localScale.x + MoveBodyScale [index], 1, 1);
			}else{
				nTweenerBody.EndScale = new Vector3 (mNoseBody [index].transform.localScale.x - MoveBodyScale [index], 1, 1);
			}
		} else {
			if(eval > 0){
				nTweenerBody.EndScale = new Vector3 (1, mNoseBody [index].transform.localScale.y + MoveBodyScale [index], 1);
			}else{
				nTweenerBody.EndScale = new Vector3 (1, mNoseBody [index].transform.localScale.y - MoveBodyScale [index], 1);
			}
		}
		nTweenerBody.Duration = 0.8f;
		nTweenerBody.UseScriptTime = true;
	}

	/// <summary>
	/// Maps StateCount to the head index of the visible segment. State 4 and anything above 9 fall
	/// back to 0.
	/// </summary>
	int getNoseIndex()
	{
		if(StateCount == 0) return 0;
		if(StateCount == 1) return 1;
		if(StateCount == 2) return 2;
		if(StateCount == 3) return 3;
		if(StateCount == 5) return 4;
		if(StateCount == 6) return 5;
		if(StateCount == 7) return 5;
		if(StateCount == 8) return 6;
		if(StateCount == 9) return 6;
		return 0;
	}

	/// <summary>
	/// Example: ten counted answers give 3, seven give 2 and four give 1. Fewer than 3 or more than
	/// 10 give 0.
	/// </summary>
	public void MakeResult()
	{
		if(AnswerCount == 10) {
			CommandManager.SetVariable("result", 3);
		} else if (AnswerCount >= 6 && AnswerCount <= 9) {	
			CommandManager.SetVariable("result", 2);
		} else if (AnswerCount >= 3 && AnswerCount <= 5) {	
			CommandManager.SetVariable("result", 1);
		} else {
			CommandManager.SetVariable("result", 0);
		}
	}

}
