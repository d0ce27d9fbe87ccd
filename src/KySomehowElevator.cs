/*
 * Simulates an elevator ride from floor 1 up to 10. Every 2.5 s, StateRun destroys the current
 * floor and floor-number objects and creates the next floor's. Start tunes nine head animations,
 * picks a random mSecret and enters StateRun. On floor 8 an even mSecret shows a one-off secret
 * text and sets "secret", and floor 9 removes it. On reaching floor 10 the code derives "result"
 * from the "upevent" and "back" variables, destroys KyCondition objects and calls MoveFrame; one
 * tick later the state is cleared.
 */
using System;
using UnityEngine;

public class KySomehowElevator : KyScriptObject {
    // Fields
    private GameObject mFloorsR;
    private GameObject mFloorsU;
    private GameObject mSecretText;
    private int mCurrentFloor;
    private float mElapsedTime;
	private int mSecret;
    
    // State manager
    private KyStateManager mState = new KyStateManager();
        
    // Constructor    
    public KySomehowElevator() {}
    
    // KyScriptObject implementation    
    protected override void Start() {
        base.Start();
        
        mFloorsR = KyUtil.FindSibling(gameObject, "floors");
        mElapsedTime = 0.0f;
        mCurrentFloor = 1;

        // Sets the first frame interval of each hito<n>head texture animation, for n = 1 to 9.
        ResetHeadsInterval(1, 2.5f);
        ResetHeadsInterval(2, 2.7f);
        ResetHeadsInterval(3, 2.5f);
        ResetHeadsInterval(4, 5.0f);
        ResetHeadsInterval(5, 2.8f);
        ResetHeadsInterval(6, 7.5f);
        ResetHeadsInterval(7, 2.5f);
        ResetHeadsInterval(8, 5.0f);
        ResetHeadsInterval(9, 5.0f);

		// Random.Range with float bounds includes both ends, giving 1000..2000. The parity decides
		// whether the floor-8 text appears, and the tens digit decides which text. For example,
		// 1234 is even and 123 is odd, so somehow_05_02 is used.
		mSecret = (int)(UnityEngine.Random.Range(1.0f, 2.0f) * 1000.0f);
        
        // Initial state
        mState.ChangeState(StateRun);
    }
    
    protected override void UpdateCore() {
        mState.Execute();
    }
    
    private int StateRun() {
        mElapsedTime += DeltaTime;

		// The increment below makes mSecret odd, so this block runs at most once, 0.8 s into floor
		// 8.
		if(mSecret % 2 == 0 && mCurrentFloor == 8 && mElapsedTime >= 0.8f) {
			if(mSecret / 10 % 2 == 0) {
				mSecretText = CommandManager.CreateKyObject("text", "somehow/somehow_05_01");
			} else {
				mSecretText = CommandManager.CreateKyObject("text", "somehow/somehow_05_02");
			}
			mSecretText.transform.localPosition = new Vector3(130, 125, 25);
			KyUtil.SetVisibleWithChildren(mSecretText, true);
			CommandManager.SetVariable("secret", 15.0f);
			mSecret += 1;
		}
        
        if (mElapsedTime >= 2.5f) {
            // Each 2.5 s tick swaps in the next floor's objects. Once floor 10 has been shown for
            // a full tick, the state is cleared and updates stop.
            if (mCurrentFloor != 10) {
                Destroy(mFloorsR);
                Destroy(mFloorsU);
            } else {
                mState.ChangeState(null);
                return 0;
            }
            
            mCurrentFloor++;
            
            if (mCurrentFloor < 10) {
                mFloorsR = CommandManager.CreateKyObject("floors", "somehow/somehow_02_0" + mCurrentFloor);
                if (mCurrentFloor >= 3) {
                    // Number sprites lag the floor by two: floor 3 loads somehow_01_01 and floor
                    // 10 loads somehow_01_08. Floors 1 and 2 get none.
                    mFloorsU = CommandManager.CreateKyObject("number", "somehow/somehow_01_0" + (mCurrentFloor - 2) );
                    
                    if (mFloorsU != null) {
                        switch(mCurrentFloor) {
                            case 3:
                                mFloorsU.transform.localPosition = new Vector3(-227, 232, 0);
                                break;
                            
                            case 4:
                                mFloorsU.transform.localPosition = new Vector3(-205, 229, 0);
                                break;
                            
                            case 5:
                                mFloorsU.transform.localPosition = new Vector3(-182, 225, 0);
                                break;
                            
                            case 6:
                                mFloorsU.transform.localPosition = new Vector3(-161, 221, 0);
                                break;
                           
                            case 7:
                                mFloorsU.transform.localPosition = new Vector3(-139, 215, 0);
                                break;

                            case 8:
                                mFloorsU.transform.localPosition = new Vector3(-117, 207, 0);
                                break;

                            case 9:
                                mFloorsU.transform.localPosition = new Vector3(-94, 200, 0);
								// Floor 9 removes the secret text created on floor 8.
								if(mSecretText != null) {
									Destroy(mSecretText);
								}
                                break;

                            default:
                                Debug.LogWarning("Wrong value!!");
                                break;
                        }
                    }
                    
                    KyUtil.SetVisibleWithChildren(mFloorsU, true);
                }
            } else {
                // Floor 10 has two digits, so its floor path has no zero padding.
                mFloorsR = CommandManager.CreateKyObject("floors", "somehow/somehow_02_" + mCurrentFloor);
                mFloorsU = CommandManager.CreateKyObject("number", "somehow/somehow_01_0" + (mCurrentFloor - 2) );
                
                if (mFloorsU != null) {
                    mFloorsU.transform.localPosition = new Vector3(-72, 194, 0);
                    KyUtil.SetVisibleWithChildren(mFloorsU, true);
                }

				//一番上に着いた時、下に降りていく時条件式ないとき
                if (CommandManager.GetVariable("upevent") <= 2.0f) {
                    // These checks run in order, and later ones override earlier ones. For
                    // example, upevent 0 with back 0 ends at 1, upevent 2 with back 1 ends at 0,
                    // and upevent strictly between 2 and 3 with back not 1 sets nothing.
                    CommandManager.SetVariable("result", 3.0f);
                }
                
				//失敗時、opエレベーターを降りる条件式ない時（条件式あり：必中扉の方に入る）
				if (CommandManager.GetVariable("upevent") == 0.0f && CommandManager.GetVariable("back") == 0.0f ) {
                    CommandManager.SetVariable("result", 1.0f);
                }

				//上へのボタンを押した時
                if (CommandManager.GetVariable("upevent") >= 3.0f) {
                    CommandManager.SetVariable("result", 0.0f);
                }
				
				//下へのボタンを押した時
                if (CommandManager.GetVariable("back") == 1.0f) {
                    CommandManager.SetVariable("result", 0.0f);
                }
                
                GameObject[] go = GameObject.FindGameObjectsWithTag("KyCondition");
                foreach (GameObject obj in go) {
                    Destroy (obj);
                }
                
                CommandManager.MoveFrame(9000, 3);
            }
            
            if(mFloorsR != null) {
                mFloorsR.transform.localPosition = new Vector3(10, 70, 0);
                KyUtil.SetVisibleWithChildren(mFloorsR, true);
            }
            
            // This is reset only on a floor change, so each floor lasts 2.5 s from its creation.
            mElapsedTime = 0.0f;
        }
        
        return 0;
    }
    
    /// <summary>
    /// Looks up hito&lt;index&gt;head among the siblings and overwrites the interval of its first
    /// animation frame.
    /// </summary>
    private void ResetHeadsInterval(int index, float interval) {
        GameObject go = KyUtil.FindSibling(gameObject, "hito" + index + "head");
        go.GetComponent< KyTextureAnimation >().Frames[0].Interval = interval;
    }
}
