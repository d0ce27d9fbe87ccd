/*
 * Lets the player drag, rotate and bend a spoon sprite. StateCheckDir reads drag input each update
 * and picks a mode by which child the touch lands on. Head or body rotate the spoon, the neck held
 * upright for a second starts SpoonBand, and anywhere else on the spoon moves it. IsRotation,
 * IsTryBend and IsDrag latch the chosen mode so it continues as the finger moves. SpoonBand steps
 * the sprite animation and sets the result, and Relocation keeps the spoon inside ±239.
 */
using System;
using UnityEngine;

public class KySpoon : KyScriptObject {
    // Fields
    private GameObject mOmae;
    
    //入力用
    private KyInputDrag mInput = new KyInputDrag();
    
    private Vector3 mStartPosition = Vector3.zero;
    
    private Vector3 mDeltaPos = Vector3.zero;
    private Vector3 mTempDrag = Vector3.zero;
    private float mValue;
    private float mZvalue;
    private float distance;
    private float mTime;
    private bool IsDrag;
    private bool IsRotation;
    private bool IsBand;
    private GameObject[] mRect = new GameObject[3];
    private bool IsTryBend;
	private float InternalFactor = 0.7f;
    
    // State manager
    private KyStateManager mState = new KyStateManager();
    
    // Constructor    
    public KySpoon() { }
    
    // KyScriptObject implementation    
    protected override void Start() {
        base.Start();
        
        // get the reference of gameobject        
        mOmae = KyUtil.FindSibling(gameObject, "omae");
        KyUtil.SetVisibleWithChildren(mOmae, true);
        mRect[0] = KyUtil.FindSibling(gameObject, "omae/head");
        mRect[1] = KyUtil.FindSibling(gameObject, "omae/body");
        mRect[2] = KyUtil.FindSibling(gameObject, "omae/neck");
		mTime = 0.0f;
        
        // Initial state
        mState.ChangeState(StateCheckDir);
    }
    
    protected override void UpdateCore() {
        mState.Execute();
	}
    
    // private method
    private int StateCheckDir() {
		if (!CommandManager.PreviewMode) {
			mInput.Update();
		} 
        
        // A drag more than 100 from where it started cancels a bend in progress, though touching
        // the neck again can restart it.
        if (mInput.InputState == KyInputDrag.State.TouchDown && Vector3.Distance(mInput.StartPosition, mInput.EndPosition) > 100.0f) {
            IsTryBend = false;
        }
        
        if (mInput.InputState == KyInputDrag.State.TouchDown) {
            
            // With C# precedence this reads hit || (IsRotation && !IsTryBend). Once rotation
            // starts, it continues wherever the finger goes until release or a bend.
            if (mRect[0].renderer.bounds.Contains(mInput.StartPosition + mInput.DragPosition + new Vector3(0.0f, 0.0f, 8.0f)) || IsRotation &&!IsTryBend) {
                SpoonRotation();
                
            } else if (mRect[1].renderer.bounds.Contains(mInput.StartPosition + mInput.DragPosition + new Vector3(0.0f, 0.0f, 8.0f)) || IsRotation && !IsTryBend) {
                SpoonRotation();
                
            // 首の位置なら折る
            } else if (mRect[2].renderer.bounds.Contains(mInput.StartPosition + mInput.DragPosition + new Vector3(0.0f, 0.0f, 8.0f)) && (mOmae.transform.localRotation.z <= 0.22 && mOmae.transform.localRotation.z >= -0.22) || IsTryBend) {
                // This is parsed as (neck hit && upright) || IsTryBend. localRotation.z is a
                // quaternion component, so ±0.22 is roughly ±25 degrees of tilt. Holding for 1 s
                // switches to SpoonBand.
                IsTryBend = true;
                
                if ( mTime < 1.0f) {
                    mTime += DeltaTime;
                    
                } else if ( mTime >= 1.0f ) {
                    mTime = 0.0f;
                    mState.ChangeState(SpoonBand);
                }
                
            } else if (mOmae.renderer.bounds.Contains(mInput.StartPosition + mInput.DragPosition + new Vector3(0.0f, 0.0f, 4.0f)) || IsDrag) {
                SpoonDrag();
                
            }
            
        } else if  (mInput.InputState == KyInputDrag.State.TouchUp){
            IsTryBend = false;
            IsRotation = false;
            IsDrag = false;
            mTime = 0.0f;
        }
        
        return 0;
    }

    private int SpoonBand() {
        if (mState.Sequence == 0) {
            // mTime is 0 on entry, so the first step runs at once. After that, a step repeats each
            // time mTime passes 0.8333 s and is reset. From index 0 the sprite reaches 3 after
            // about 1.7 s, and the next step ends with result 3.
            if ( mTime == 0.0f ) {
                if(mOmae.GetComponent<SpriteTexAnim>().AnimationIndex < 3) {
                    KyAudioManager.Instance.PlayOneShot("se_short");
                    mOmae.GetComponent<SpriteTexAnim>().AnimationIndex++;
                } else {
                    CommandManager.SetVariable("result", 3.0f);
                    CommandManager.MoveFrame(6000, 1);
                    mState.ChangeState(null);
                    return 0;
                }
                
                // Spoons on the right half are pushed back inside the edges after each bend step.
                if (mOmae.transform.localPosition.x > 0f && Relocation()) {
                    DebugUtil.Log("Spoon is relocated");
                }
                
                mTime += DeltaTime;
            } else if (mTime <= 0.8333f) {
                mTime += DeltaTime;
            } else if (mTime > 0.8333f) {
                mTime = 0.0f;
            }
        }
        return 0;
    }

    private void SpoonDrag() {
        DebugUtil.Log("Spoon Drag State");
        IsDrag = true;
        
        
        // Movement is skipped on any update where Relocation had to push the spoon back, so the
        // clamp takes priority over the drag.
        if(!Relocation()) {
				mOmae.transform.localPosition += new Vector3(mInput.DeltaPosition.x, mInput.DeltaPosition.y, 0.0f) * (InternalFactor);            
        }
    }

    /// <summary>
    /// Projects the bounds forward by the current drag delta and shifts the spoon by whatever would
    /// cross ±239. For example, min.x -230 with delta.x -15 reaches -245, so the spoon moves 6 to
    /// the right. Returns whether any shift happened.
    /// </summary>
    private bool Relocation() {
        float x = 0.0f;
        float y = 0.0f;
        
        if (mOmae.renderer.bounds.min.x + mInput.DeltaPosition.x < -239.0f) {
            x = -239.0f - (mOmae.renderer.bounds.min.x + mInput.DeltaPosition.x);
        } 
        
        if (mOmae.renderer.bounds.min.y + mInput.DeltaPosition.y < -239.0f) {
            y = -239.0f - (mOmae.renderer.bounds.min.y + mInput.DeltaPosition.y);
        } 
        
        if (mOmae.renderer.bounds.max.x + mInput.DeltaPosition.x > 239.0f) {
            x = 239.0f - (mOmae.renderer.bounds.max.x + mInput.DeltaPosition.x);
        } 
        
        if (mOmae.renderer.bounds.max.y + mInput.DeltaPosition.y > 239.0f) {
            y = 239.0f - (mOmae.renderer.bounds.max.y + mInput.DeltaPosition.y);
        }
        mOmae.transform.localPosition += new Vector3(x, y, 0.0f);
        
        if (x != 0 || y != 0) {
            DebugUtil.Log("Return true");
            return true; // if the Spoon's position is far behind the screen, it returns true.
        }
        DebugUtil.Log("Return false");
        return false; // doesn't return true if statement is false
    }

    private void SpoonRotation() {
        IsRotation = true;

        mDeltaPos = mInput.DeltaPosition;

        // Vector3.zero marks that there is no previous point, so the first call uses the drag's
        // start position.
        if (mStartPosition == Vector3.zero) {
            mStartPosition = mInput.StartPosition;
        }
        
        // The quadrant of the previous touch point around the spoon fixes the sign of each delta
        // axis. For example, above-right with delta (-2, 3) adds 2 + 3 = 5 degrees. A point
        // exactly level with or in line with the spoon matches no branch.
        if (mStartPosition.x > mOmae.transform.localPosition.x && mStartPosition.y > mOmae.transform.localPosition.y) {
            mZvalue += -mDeltaPos.x + mDeltaPos.y;
            mOmae.transform.localRotation = Quaternion.Euler(0,0,mZvalue);
            
        } else if (mStartPosition.x < mOmae.transform.localPosition.x && mStartPosition.y > mOmae.transform.localPosition.y){
            mZvalue += -mDeltaPos.x - mDeltaPos.y;
            mOmae.transform.localRotation = Quaternion.Euler(0,0,mZvalue);
            
        } else if (mStartPosition.x < mOmae.transform.localPosition.x && mStartPosition.y < mOmae.transform.localPosition.y){
            mZvalue += mDeltaPos.x - mDeltaPos.y;
            mOmae.transform.localRotation = Quaternion.Euler(0,0,mZvalue);
            
        } else if (mStartPosition.x > mOmae.transform.localPosition.x && mStartPosition.y < mOmae.transform.localPosition.y){
            mZvalue += mDeltaPos.x + mDeltaPos.y;
            mOmae.transform.localRotation = Quaternion.Euler(0,0,mZvalue);
            
        }
        mStartPosition = mInput.EndPosition;
    }
}
