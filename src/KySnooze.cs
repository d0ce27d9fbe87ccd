/*
 * Runs two independent timed loops. A talk loop shows a text box and then cycles three text lines,
 * and a pop-up effect of three sprites repeats while IsOmaeSleep is set. Start finds the siblings,
 * creates the effects hidden and enters StateCheckDir, which UpdateCore runs every update. The
 * talk loop counts updates and the effect loop counts seconds. Outside callers stop and restart
 * the effect, count wake-ups with GetUpAction and report that count through MakeResult.
 */
using UnityEngine;

public class KySnooze : KyScriptObject {
	// Fields
	private GameObject		mTextBox;
	/// <summary>
	/// Update countdown shared by every talk step. Start sets it to 100, each step reloads it to
	/// mTime through initValue, and it drops by one per update, so with mTime = 200 each line stays
	/// for about 200 updates.
	/// </summary>
	private int				tempTime;
	private int				talkSequence;
	private KyAudioElement	elem;
	private float			mElapsedTime;
	private int				mGetupCount;
	private int				mEffectState;
	private GameObject[]    mConversation = new GameObject[3];
	private GameObject[]    mEffect = new GameObject[3];
	
	// Variables
	public	int		mTime = 200;
	private	bool	IsOmaeSleep = true;
	
	// State manager
	private KyStateManager mState = new KyStateManager();
	
	// Constructor    
	public KySnooze() {}
	
	// KyScriptObject implementation    
	protected override void Start() {
		base.Start();
        
		// Reference
		elem = KyAudioManager.Instance.AudioElements[0];
		mConversation[0] = KyUtil.FindSibling(gameObject, "moji1");
		mConversation[1] = KyUtil.FindSibling(gameObject, "moji2");
		mConversation[2] = KyUtil.FindSibling(gameObject, "moji3");
		mTextBox = KyUtil.FindSibling(gameObject, "textbox");
		mEffect[0] = CommandManager.CreateKyObject("effect0", "snooze/snooze_05_01");
		mEffect[1] = CommandManager.CreateKyObject("effect1", "snooze/snooze_05_02");
		mEffect[2] = CommandManager.CreateKyObject("effect2", "snooze/snooze_05_03");
		
		mEffect[0].transform.localPosition = new Vector3(150.0f, 55.0f, 2.0f);
		mEffect[1].transform.localPosition = new Vector3(180.0f, 80.0f, 2.0f);
		mEffect[2].transform.localPosition = new Vector3(210.0f, 110.0f, 2.0f);
		
		KyUtil.SetVisibleWithChildren(mEffect[0], false);
		KyUtil.SetVisibleWithChildren(mEffect[1], false);
		KyUtil.SetVisibleWithChildren(mEffect[2], false);

		//次の会話が出るまで
		tempTime = 100;        
		
		// Initial state
		mState.ChangeState(StateCheckDir);
	}
	
	protected override void UpdateCore() {
		mState.Execute();
	}
	
	// private method
	private int StateCheckDir() {
		// テキストボックス１
		if(mState.Sequence == 0) {
			if(tempTime != 0) {
				tempTime--;
			} else if(tempTime == 0){
				initValue();
				mState.Sequence += 1;
			}
		}
		// テキスト 1
		else if (mState.Sequence == 1) {
			if(tempTime == mTime) {
				KyUtil.SetVisibleWithChildren(mTextBox, true);
				KyUtil.SetVisibleWithChildren(mConversation[talkSequence % 3], true);
			}
			if(tempTime != 0) {
				tempTime--;
			} else if(tempTime == 0){
				initValue();
				mState.Sequence += 1;
			}   	
		}
		// テキスト 2
		else if (mState.Sequence == 2) {
			if(tempTime == mTime) {
				KyUtil.SetVisibleWithChildren(mConversation[talkSequence++ % 3], false);
				KyUtil.SetVisibleWithChildren(mConversation[talkSequence % 3], true);
			}
			if(tempTime != 0) {
				tempTime--;
			} else if(tempTime == 0){
				initValue();
				mState.Sequence += 1;
			}
		}
		// テキスト 3
		else if (mState.Sequence == 3) {
			if(tempTime == mTime) {
				KyUtil.SetVisibleWithChildren(mConversation[talkSequence++ % 3], false);
				KyUtil.SetVisibleWithChildren(mConversation[talkSequence % 3], true);
			}
			if(tempTime != 0) {
				tempTime--;
			} else if(tempTime == 0){
				initValue();
				mState.Sequence += 1;
			}
		}
		// テキスト 4 → 2 に戻す
		else if (mState.Sequence == 4) {
			if(tempTime == mTime) {
				KyUtil.SetVisibleWithChildren(mConversation[talkSequence++ % 3], false);
				KyUtil.SetVisibleWithChildren(mConversation[talkSequence % 3], true);
			}
			if(tempTime != 0) {
				tempTime--;
			} else if(tempTime == 0){
				initValue();
				mState.Sequence = 2;
			}
		}
		
		// This keeps growing after StopEffect. GoToTheSleep zeroes it so that a restarted cycle
		// begins at the first mark.
		mElapsedTime += DeltaTime;
		
		// The else-if chain advances at most one step per update. Effects 0, 1 and 2 appear at
		// 0.5, 1.0 and 1.5 s, then vanish in reverse at 2.0, 2.5 and 3.0 s, when the clock
		// restarts.
		if(IsOmaeSleep) {
			// 吹き出し部分
			if(mElapsedTime > 0.5f && mEffectState == 0) {
				mEffectState = 1;
				KyUtil.SetVisibleWithChildren(mEffect[0], true);
				
			} else if(mElapsedTime > 1.0f && mEffectState == 1) {
				mEffectState = 2;
				KyUtil.SetVisibleWithChildren(mEffect[1], true);
				
			} else if(mElapsedTime > 1.5f && mEffectState == 2) {
				mEffectState = 3;
				KyUtil.SetVisibleWithChildren(mEffect[2], true);
				
			} else if(mElapsedTime > 2.0f && mEffectState == 3) {
				mEffectState = 4;
				KyUtil.SetVisibleWithChildren(mEffect[2], false);
				
			} else if(mElapsedTime > 2.5f && mEffectState == 4) {
				mEffectState = 5;
				KyUtil.SetVisibleWithChildren(mEffect[1], false);
				
			} else if(mElapsedTime > 3.0f && mEffectState == 5) {
				mEffectState = 0;
				mElapsedTime = 0.0f;
				KyUtil.SetVisibleWithChildren(mEffect[0], false);
				
			}
		}
		
		return 0;
	}

	// initialize all value
	private void initValue() {
		tempTime = mTime;
	}

	public void StopEffect() {
	KyUtil.SetVisibleWithChildren(mEffect[0], false);
		KyUtil.SetVisibleWithChildren(mEffect[1], false);
		KyUtil.SetVisibleWithChildren(mEffect[2], false);
		IsOmaeSleep = false;
		
	}
	
	/// <summary>
	/// The first two calls jump with MoveFrame(100, 0), and the third and later calls use
	/// MoveFrame(4000, 0).
	/// </summary>
	public void GetUpAction() {
		mGetupCount++;
		
		if(mGetupCount > 2) {
			CommandManager.MoveFrame(4000, 0);
		} else {
			CommandManager.MoveFrame(100, 0);
		}
	}
	
	public void GoToTheSleep() {
		IsOmaeSleep = true;
		mElapsedTime = 0.0f;
		mEffectState = 0;
	}

	/// <summary>
	/// Counts 0 to 3 map straight to result, and a count above 3 leaves result unchanged.
	/// </summary>
	public void MakeResult() {
		if(mGetupCount == 0) {
			CommandManager.SetVariable("result", 0.0f);	
		} else if (mGetupCount == 1) {
			CommandManager.SetVariable("result", 1.0f);	
		} else if (mGetupCount == 2) {
			CommandManager.SetVariable("result", 2.0f);	
		} else if (mGetupCount == 3) {
			CommandManager.SetVariable("result", 3.0f);	
		}
	}
}
