/*
 * Moves omae diagonally toward a fixed sun point each update while a drag can slow or steer it,
 * and grades how close it got. StateMoving runs three phases split by x position, darkening the
 * background as omae nears the sun. Once x passes 125 it settles "result" and calls MoveFrame.
 * Reaching the small goal box around the sun at any point switches to StateEclipse, which writes
 * its own result and stops. In Yomanai mode the closest distance is tracked to choose between two
 * results.
 */
using System;
using UnityEngine;

public class KySolareclipse : KyScriptObject {
    // Fields
    private float           mElapsedTime;
    private bool            mOneTimeCheck;
    private GameObject      mOmae;
    private GameObject      mBG;
    
    private Vector3         mSunPosition = new Vector3(0.0f, 120.0f, 10.0f);
    /// <summary>
    /// Rect from (-4, 116) with size 8 spans x -4..4 and y 116..124, a small box centred on the
    /// sun's (0, 120).
    /// </summary>
    private Rect            mGoal = new Rect(-4.0f, 116.0f, 8.0f, 8.0f);
    
    private bool            IsDokiDoki;

	//Yomanai用
	private bool            isYomanaiMode;
	/// <summary>
	/// Only Yomanai mode lowers this, keeping the smallest distance to the sun seen. A value still
	/// above 126 at the end gives result 3.
	/// </summary>
	private float           mMinMagnitude = 480.0f;
    
    // State manager
    private KyStateManager mState = new KyStateManager();
    
    // 入力用
    private KyInputDrag mInput = new KyInputDrag();
    
    // Constructor    
    public KySolareclipse() {}
    
    // KyScriptObject implementation    
    protected override void Start() {
        base.Start();
        
        // get the reference of gameobject        
        mOmae = KyUtil.FindSibling(gameObject, "omae");
        mBG = KyUtil.FindSibling(gameObject, "bg");

		if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
			isYomanaiMode = true;
		}

        // Initial state
        mState.ChangeState(StateMoving);
    }
    
    protected override void UpdateCore() {
        mState.Execute();
    }
    
    private int StateMoving() {
        mElapsedTime += DeltaTime;
        // Converting to Vector2 drops z, so the distance uses only x and y.
        Vector2 toSun = mSunPosition - mOmae.transform.localPosition;
        
		// マグニチュードの最低値を設定する処理
        if (isYomanaiMode && (mMinMagnitude > toSun.magnitude)) {
            mMinMagnitude = toSun.magnitude;
        }

		// ドキドキ設定
        if (!mOneTimeCheck && (toSun.magnitude < 100.0f)) {
            // This fires once. MoveFrame(1000, 0) is called the first time the distance drops
            // below 100, and IsDokiDoki then forces result 1 at the end of sequence 2.
            mOneTimeCheck = true;
            CommandManager.MoveFrame(1000, 0);
            IsDokiDoki = true;
        }

        // 再生１
        if(mState.Sequence == 0) {
            
            if (!CommandManager.PreviewMode)
			{
				mInput.Update();
			}
            
            if (mInput.InputState == KyInputDrag.State.TouchDown) {
                // A drag can only slow or steer. The x speed is 40 + 3 times dx, clamped to 1..40,
                // so dx = -5 gives 25 units per second, and a rightward drag never exceeds the
                // default 40.
                mOmae.transform.Translate(new Vector3(Mathf.Clamp(40.0f + mInput.DeltaPosition.x * 3.0f, 1.0f, 40.0f), Mathf.Clamp(20.0f + mInput.DeltaPosition.y * 3.0f, -30.0f, 60.0f ), 0.0f) * DeltaTime);
            } else {
                mOmae.transform.Translate(new Vector3(40.0f, 20.0f, 0.0f) * DeltaTime);
            }
            
            if (mOmae.transform.localPosition.x >  -68.0f) {
                mState.Sequence += 1;
            }
        } 
        // 一回離す
        else if (mState.Sequence == 1) {
            
            if (!CommandManager.PreviewMode)
			{
				mInput.Update();
			}
            
            if (mInput.InputState == KyInputDrag.State.TouchDown) {
                mOmae.transform.Translate(new Vector3(Mathf.Clamp(25.0f + mInput.DeltaPosition.x * 3.0f, 1.0f, 25.0f), Mathf.Clamp(20.0f + mInput.DeltaPosition.y * 3.0f, -30.0f, 40.0f ), 0.0f) * DeltaTime);
            } else {
                mOmae.transform.Translate(new Vector3(25.0f, 13.0f, 0.0f) * DeltaTime);
            }
            
            SpriteSimple BgSprite = mBG.GetComponent<SpriteSimple>(); 
            // Brightness is 0.7 times distance / 126, clamped to 0..0.7. A distance of 126 or more
            // gives 0.7 grey, 63 gives 0.35, and reaching the sun gives black.
            BgSprite.MainColor = new Color(Mathf.Clamp(0.7f * (toSun.magnitude / 126.0f), 0.0f,    0.7f),
                                           Mathf.Clamp(0.7f * (toSun.magnitude / 126.0f), 0.0f,    0.7f),
                                           Mathf.Clamp(0.7f * (toSun.magnitude / 126.0f), 0.0f,    0.7f), 1.0f);
            BgSprite.UpdateAll();
            
            if (mOmae.transform.localPosition.x >  20.0f) {
                mState.Sequence += 1;
            }
        }
        // 再生２
        else if (mState.Sequence == 2) {
            if (!CommandManager.PreviewMode)
			{
				mInput.Update();
			}
            
            if (mInput.InputState == KyInputDrag.State.TouchDown) {
                mOmae.transform.Translate(new Vector3(Mathf.Clamp(40.0f + mInput.DeltaPosition.x * 3.0f, 1.0f, 40.0f), Mathf.Clamp(20.0f + mInput.DeltaPosition.y * 3.0f, 1.0f, 40.0f), 0.0f) * DeltaTime);
            } else {
                mOmae.transform.Translate(new Vector3(40.0f, 20.0f, 0.0f) * DeltaTime);
            }
            
            SpriteSimple BgSprite = mBG.GetComponent<SpriteSimple>(); 
            BgSprite.MainColor = new Color(Mathf.Clamp(0.7f * (toSun.magnitude / 126.0f), 0.0f,    0.7f),
                                           Mathf.Clamp(0.7f * (toSun.magnitude / 126.0f), 0.0f,    0.7f),
                                           Mathf.Clamp(0.7f * (toSun.magnitude / 126.0f), 0.0f,    0.7f), 1.0f);
            BgSprite.UpdateAll();
            
            if (mOmae.transform.localPosition.x > 125.0f) {
                // Passing x = 125 restores full grey and settles the result. IsDokiDoki gives 1
                // first; otherwise Yomanai mode picks 3 or 2 by closest approach; otherwise the
                // result is 0.
                BgSprite.MainColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
                BgSprite.UpdateAll();
                CommandManager.MoveFrame(3000, 0);
                

                if (IsDokiDoki) {
                    CommandManager.SetVariable("result", 1.0f);
                } else if (isYomanaiMode) {
                    DebugUtil.Log("---- mMinMagnitude=" + mMinMagnitude);
                    if (mMinMagnitude > 126) {
                        CommandManager.SetVariable("result", 3.0f);
                    } else {
                        CommandManager.SetVariable("result", 2.0f);
                    }
                } else {
                    CommandManager.SetVariable("result", 0.0f);
                }
                
                mState.Sequence += 1;
            }
        }
        // お前、太陽の中へ
        else if (mState.Sequence == 3) {
            mOmae.transform.Translate(new Vector3(45.0f, 20.0f, 0.0f) * DeltaTime);
        }
        
        // This is checked every update after the sequence step, in any sequence. Entering the box
        // blackens the background and hands over to StateEclipse with Sequence reset to 0.
        if (mGoal.Contains(mOmae.transform.localPosition)) {
            SpriteSimple BgSprite = mBG.GetComponent<SpriteSimple>(); 
            BgSprite.MainColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            BgSprite.UpdateAll();
            mState.ChangeState(StateEclipse);
        }
        
        return 0;
    }
    
    private int StateEclipse() {
        // This runs on the next update only. It writes result 0 in Yomanai mode and 3 otherwise,
        // replacing any earlier value, then calls MoveFrame(2000, 0), and the null state stops all
        // further updates.
        if (mState.Sequence == 0) {
			if (isYomanaiMode) {
				CommandManager.SetVariable("result", 0.0f);
			} else {
				CommandManager.SetVariable("result", 3.0f);
			}
			
            CommandManager.MoveFrame(2000, 0);
            mState.ChangeState(null);
        }
        return 0;
    }
}
