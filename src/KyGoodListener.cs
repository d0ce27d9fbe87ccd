/*
 * Plays a timed listening exercise. After a 1.666 s lead-in, four rounds each show three dialogue
 * lines for about 1.666 s apiece, then swap to the listener face and right box for a reply window
 * watching the "temp" script variable. A 1 in a window counts that round as agreed and shows the
 * next agree image; any other positive value sets a fail flag for the rest of the run.
 * mState.Sequence picks lead-in (0), rounds (1–4) and finish (5); talkSequence picks the phase in
 * a round; tempTime times the phase. StateFinish turns the agreement count into "result".
 */
using UnityEngine;

public class KyGoodListener : KyScriptObject {
	
	private KyStateManager mState = new KyStateManager();
	/// <summary>
	/// Round n uses entries 3(n-1) to 3(n-1)+2, so round 2 shows entries 3, 4 and 5.
	/// </summary>
	private GameObject[] mConversation = new GameObject[12];
	/// <summary>
	/// Index 0 is shown while lines play, index 1 during the reply window.
	/// </summary>
	private GameObject[] mFace = new GameObject[2];
	/// <summary>
	/// The round that raises agreeCount from k to k+1 shows entry k, so agreed rounds use the
	/// images in order.
	/// </summary>
	private GameObject[] mAgree = new GameObject[4];
	private GameObject mRight;
	private GameObject mTextBox;
	
	public int mTime = 100;
	
	/// <summary>
	/// Seconds spent in the current phase. A value of 0 marks a phase's first frame, where that
	/// phase's visibility changes are made.
	/// </summary>
	private float tempTime;
	private int talkSequence;
	/// <summary>
	/// Rounds whose agreement was registered and not cancelled; StateFinish maps this to the score.
	/// </summary>
	private int agreeCount;
	/// <summary>
	/// Value of "temp" latched in the current reply window; 0 means nothing is latched yet.
	/// </summary>
	private int isAgree;
	/// <summary>
	/// Set once an agreement is shown in this window. agreeCount counts it when the window closes.
	/// </summary>
	private bool mEvaluated;
	
	private KyAudioElement elem;
	
	/// <summary>
	/// Once set, it stays set for the whole run and forces a result of 0.
	/// </summary>
	private bool IsFail;
	
	public KyGoodListener() {
	}
	
	protected override void Start() {
		base.Start();
		elem = KyAudioManager.Instance.AudioElements[0];
		
		// Every line starts hidden and is revealed only while its phase runs.
		for(int i =0; i< 12; i++) {
			mConversation[i] = KyUtil.FindSibling(this.gameObject, "moji_" + (i+1));
			KyUtil.SetVisibleWithChildren(mConversation[i], false);
		}
		
		mAgree[0] = KyUtil.FindSibling(this.gameObject, "agree1");
		mAgree[1] = KyUtil.FindSibling(this.gameObject, "agree2");
		mAgree[2] = KyUtil.FindSibling(this.gameObject, "agree3");
		mAgree[3] = KyUtil.FindSibling(this.gameObject, "agree4");
		KyUtil.SetVisibleWithChildren(mAgree[0], false);
		KyUtil.SetVisibleWithChildren(mAgree[1], false);
		KyUtil.SetVisibleWithChildren(mAgree[2], false);
		KyUtil.SetVisibleWithChildren(mAgree[3], false);
		
		mTextBox = KyUtil.FindSibling(this.gameObject, "textbox1");
		mRight = KyUtil.FindSibling(this.gameObject, "textbox2");
		
		mFace[0] = KyUtil.FindSibling(this.gameObject, "onna1");
		mFace[1] = KyUtil.FindSibling(this.gameObject, "onna2");
		
		KyUtil.SetVisibleWithChildren(mRight, false);
		KyUtil.SetVisibleWithChildren(mTextBox, false);
		KyUtil.SetVisibleWithChildren(mFace[0], true);
		KyUtil.SetVisibleWithChildren(mFace[1], false);
		
		tempTime = 0;
		
		mState.ChangeState(this.StateCheckDir);
	}	
	
	protected override void UpdateCore() {
		mState.Execute();
	}
	
	private int StateCheckDir() {
		// Lead-in: waits about 1.666 s and clears the round counters before round 1 begins on a
		// later frame.
		if(mState.Sequence == 0) {
			if(tempTime < 1.666f) {
				tempTime += DeltaTime;
			}
			else {
				tempTime = 0;
				talkSequence = 0;
				agreeCount = 0;
				mState.Sequence += 1;
			}
		}
		else if(mState.Sequence == 1) {
			if(talkSequence == 0) {
				// This is true only on a phase's first frame, because every later frame adds
				// DeltaTime before the next test.
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, true);
					KyUtil.SetVisibleWithChildren(mConversation[0], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 1) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[0], false);
					KyUtil.SetVisibleWithChildren(mConversation[1], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 2) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[1], false);
					KyUtil.SetVisibleWithChildren(mConversation[2], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 3) {
				// Reply window: the speaker's box and face are swapped for the right box and the
				// listener face for about 1.666 s.
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, false);
					KyUtil.SetVisibleWithChildren(mConversation[2], false);
					KyUtil.SetVisibleWithChildren(mRight, true);
					KyUtil.SetVisibleWithChildren(mFace[0], false);
					KyUtil.SetVisibleWithChildren(mFace[1], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					// Latches only while nothing is held and before 1.5 s, so a value first
					// appearing in the last 0.166 s is ignored.
					if(isAgree == 0 && tempTime < 1.5f) {
						isAgree = (int)CommandManager.GetVariable("temp");
					}
					// 正解入力（１回のみ）
					if(!mEvaluated && isAgree == 1) {
						// agreeCount is at most 3 here since there are only four windows, so the
						// modulo never wraps.
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], true);
						mEvaluated = true;
						DebugUtil.Log("------------- true ------------");
					}
					// 正解状態で押し継続状態
					else if(isAgree == 1 && (int)CommandManager.GetVariable("temp") == 0) {
						// A release hides the image but keeps mEvaluated set, so the round still
						// counts. A later 1 in the same window does not show the image again,
						// because mEvaluated is already true.
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
						isAgree = 0;
					}
					// 正解状態で違う入力が入ったとき
					else if(isAgree > 0 && isAgree != 1) {
						// Any other positive value, such as the 2 KyGiveme writes for a left
						// swipe, cancels this round and fails the run. The branches are exclusive,
						// so this runs only when that value is the one latched. That happens when
						// it is the first value latched, or after a release to 0 and a fresh
						// latch.
						mEvaluated = false;
						isAgree = 0;
						IsFail = true;
					}
					
					tempTime += DeltaTime;
				}
				else if(talkSequence == 3 && tempTime >= 1.666f) {
					// The round counts only if mEvaluated survived the window. For example, 1 then
					// a release counts, but 1, a release, then 2 does not.
					if(isAgree == 1) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
					}
					if(mEvaluated) {
						agreeCount++;
						mEvaluated = false;
					}
					
					DebugUtil.Log("------- agreeCount=" + agreeCount);
					tempTime = 0;
					isAgree = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 4) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mRight, false);
					KyUtil.SetVisibleWithChildren(mFace[0], true);
					KyUtil.SetVisibleWithChildren(mFace[1], false);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence = 0;
					mState.Sequence += 1;
				}
			}
		}
		
		// This is a separate if rather than an else-if, so round 2's first phase runs in the same
		// frame that round 1 ends. Rounds 3 and 4 are chained the same way.
		if(mState.Sequence == 2) {
			if(talkSequence == 0) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, true);
					KyUtil.SetVisibleWithChildren(mConversation[3], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 1) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[3], false);
					KyUtil.SetVisibleWithChildren(mConversation[4], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 2) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[4], false);
					KyUtil.SetVisibleWithChildren(mConversation[5], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 3) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, false);
					KyUtil.SetVisibleWithChildren(mConversation[5], false);
					KyUtil.SetVisibleWithChildren(mRight, true);
					KyUtil.SetVisibleWithChildren(mFace[0], false);
					KyUtil.SetVisibleWithChildren(mFace[1], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					if(isAgree == 0 && tempTime < 1.5f) {
						isAgree = (int)CommandManager.GetVariable("temp");
					}
					// 正解入力（１回のみ）
					if(!mEvaluated && isAgree == 1) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], true);
						mEvaluated = true;
						DebugUtil.Log("------------- true ------------");
					}
					// 正解状態で押し継続状態
					else if(isAgree == 1 && (int)CommandManager.GetVariable("temp") == 0) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
						isAgree = 0;
					}
					// 正解状態で違う入力が入ったとき
					else if(isAgree > 0 && isAgree != 1) {
						mEvaluated = false;
						isAgree = 0;
						IsFail = true;
					}
					
					tempTime += DeltaTime;
				}
				else if(talkSequence == 3 && tempTime >= 1.666f) {
					if(isAgree == 1) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
					}
					if(mEvaluated) {
						agreeCount++;
						mEvaluated = false;
					}
					
					DebugUtil.Log("------- agreeCount=" + agreeCount);
					tempTime = 0;
					isAgree = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 4) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mRight, false);
					KyUtil.SetVisibleWithChildren(mFace[0], true);
					KyUtil.SetVisibleWithChildren(mFace[1], false);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence = 0;
					mState.Sequence += 1;
				}
			}
		} 
		
		if(mState.Sequence == 3) {
			if(talkSequence == 0) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, true);
					KyUtil.SetVisibleWithChildren(mConversation[6], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 1) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[6], false);
					KyUtil.SetVisibleWithChildren(mConversation[7], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 2) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[7], false);
					KyUtil.SetVisibleWithChildren(mConversation[8], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 3) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, false);
					KyUtil.SetVisibleWithChildren(mConversation[8], false);
					KyUtil.SetVisibleWithChildren(mRight, true);
					KyUtil.SetVisibleWithChildren(mFace[0], false);
					KyUtil.SetVisibleWithChildren(mFace[1], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					if(isAgree == 0 && tempTime < 1.5f) {
						isAgree = (int)CommandManager.GetVariable("temp");
					}
					// 正解入力（１回のみ）
					if(!mEvaluated && isAgree == 1) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], true);
						mEvaluated = true;
					}
					// 正解状態で押し継続状態
					else if(isAgree == 1 && (int)CommandManager.GetVariable("temp") == 0) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
						isAgree = 0;
					}
					// 正解状態で違う入力が入ったとき
					else if(isAgree > 0 && isAgree != 1) {
						mEvaluated = false;
						isAgree = 0;
						IsFail = true;
					}
					
					tempTime += DeltaTime;
				}
				else{
					if(isAgree == 1) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
					}
					if(mEvaluated) {
						agreeCount++;
						mEvaluated = false;
					}
					
					DebugUtil.Log("------- agreeCount=" + agreeCount);
					tempTime = 0;
					isAgree = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 4) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mRight, false);
					KyUtil.SetVisibleWithChildren(mFace[0], true);
					KyUtil.SetVisibleWithChildren(mFace[1], false);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence = 0;
					mState.Sequence += 1;
				}
			}
		} 
		
		if(mState.Sequence == 4) {
			if(talkSequence == 0) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, true);
					KyUtil.SetVisibleWithChildren(mConversation[9], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 1) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[9], false);
					KyUtil.SetVisibleWithChildren(mConversation[10], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 2) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mConversation[10], false);
					KyUtil.SetVisibleWithChildren(mConversation[11], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 3) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mTextBox, false);
					KyUtil.SetVisibleWithChildren(mConversation[11], false);
					KyUtil.SetVisibleWithChildren(mRight, true);
					KyUtil.SetVisibleWithChildren(mFace[0], false);
					KyUtil.SetVisibleWithChildren(mFace[1], true);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					if(isAgree == 0 && tempTime < 1.5f) {
						isAgree = (int)CommandManager.GetVariable("temp");
					}
					// 正解入力（１回のみ）
					if(!mEvaluated && isAgree == 1) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], true);
						mEvaluated = true;
						DebugUtil.Log("------------- true ------------");
					}
					// 正解状態で押し継続状態
					else if(isAgree == 1 && (int)CommandManager.GetVariable("temp") == 0) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
						isAgree = 0;
					}
					// 正解状態で違う入力が入ったとき
					else if(isAgree > 0 && isAgree != 1) {
						mEvaluated = false;
						isAgree = 0;
						IsFail = true;
					}
					
					tempTime += DeltaTime;
				}
				else {
					if(isAgree == 1) {
						KyUtil.SetVisibleWithChildren(mAgree[agreeCount%4], false);
					}
					if(mEvaluated) {
						agreeCount++;
						mEvaluated = false;
					}
					
					DebugUtil.Log("------- agreeCount=" + agreeCount);
					tempTime = 0;
					isAgree = 0;
					talkSequence++;
				}
			}
			else if(talkSequence == 4) {
				if(tempTime == 0) {
					KyUtil.SetVisibleWithChildren(mRight, false);
					KyUtil.SetVisibleWithChildren(mFace[0], true);
					KyUtil.SetVisibleWithChildren(mFace[1], false);
					tempTime += DeltaTime;
				}
				else if(tempTime < 1.666f) {
					tempTime += DeltaTime;
				}else {
					tempTime = 0;
					talkSequence = 0;
					mState.Sequence += 1;
				}
			}
		}
		else if(mState.Sequence == 5) {
			if(tempTime == 0) {
				StateFinish();
				tempTime += DeltaTime;
			}
			else if(tempTime < 1.666f) {
				tempTime += DeltaTime;
			}else {
				mState.ChangeState(null);
			}
		}

		return 0;
	}
	
	/// <summary>
	/// Any failure overrides the count. Otherwise 4 agreements give 3, 3 give 2, 1 or 2 give 1, and
	/// 0 gives 0. For example, agreeCount 2 with no fail gives 1, and agreeCount 4 with IsFail
	/// gives 0.
	/// </summary>
	private int StateFinish() {	
		if(agreeCount >= 4 && !IsFail) {
			CommandManager.SetVariable("result", 3);
		}
		else if(agreeCount >= 3 && !IsFail) {
			CommandManager.SetVariable("result", 2);
		}
		else if(agreeCount >= 1 && !IsFail) {
			CommandManager.SetVariable("result", 1);
		}
		else {
			CommandManager.SetVariable("result", 0);
		}
		return 0;
	}
}
