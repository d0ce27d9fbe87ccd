/*
 * Counts how the player's upward-drag yells line up with speech windows and turns that count into
 * a result. StateCheckDir runs every update; on an upward drag it starts a 1.6 s yell animation
 * and sound and scores the yell through SpeechResponse. SpeechTime opens a numbered window,
 * FinishSpeechTime closes it, and SpeechMakeResult maps the final count to "result".
 */
using UnityEngine;

public class KySpeech : KyScriptObject {
    // Fields
    private GameObject mOmae;

    /// <summary>
    /// The first counted yell in a speech window clears this, and FinishSpeechTime sets it again,
    /// so each window counts at most once.
    /// </summary>
    private bool    Speech_PreventDoubleCount = true;
    private int     Speech_Count = 2;   //初期値
    private bool    IsYell;
    private float   mElapsedTime;
    private bool    Speech_IsSpeechTiming;
    private int     Speech_State;
    
    // 入力用
    private KyInputDrag mInput = new KyInputDrag();

    // State manager
    private KyStateManager mState = new KyStateManager();
    
    // Constructor    
    public KySpeech() {}
    
    // KyScriptObject implementation    
    protected override void Start() {
        base.Start();
        
        // get the reference of gameobject        
        mOmae = KyUtil.FindSibling(gameObject, "omae");
        KyUtil.SetVisibleWithChildren(mOmae, true);
        mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
        
        // Initial state
        mState.ChangeState(StateCheckDir);
    }
    
    protected override void UpdateCore() {
        mState.Execute();
    }
    
    // private method
    private int StateCheckDir() {
        if (!CommandManager.PreviewMode)
		{
			mInput.Update();
		}
        
        if (!IsYell)	{
            if (mInput.InputState == KyInputDrag.State.TouchDown) {
                // An upward drag of more than 10 in one update starts a yell. Further drags are
                // ignored while the 1.6 s yell lasts.
                if (mInput.DeltaPosition.y > 10.0f) {
                    IsYell = true;
                    SpeechResponse();
                    mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
                    KyAudioManager.Instance.PlayOneShot("se_cheer2");
                }                
            }
        }
        
        if (IsYell) {
            mElapsedTime += DeltaTime;
            if (mElapsedTime > 1.6f) {
                IsYell = false;
                mOmae.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
                mElapsedTime = 0.0f;
            }
        }
        
        return 0;
    }
    
    public void SpeechTime(){
        Speech_IsSpeechTiming = true;
        Speech_State++;
    }
    
    public void FinishSpeechTime(){
        DebugUtil.Log(" ### Speech_Count : " + Speech_Count);
        Speech_IsSpeechTiming = false;
        Speech_PreventDoubleCount = true;
    }
    
    private void SpeechResponse(){
        if(Speech_IsSpeechTiming && Speech_PreventDoubleCount){
            // Windows 2 and 4 subtract and every other window adds. Starting from 2, yelling only
            // in windows 1, 3 and 5 gives 5.
            if(Speech_State == 2 || Speech_State == 4){
                Speech_Count--;
            } else {
                Speech_Count++;
            }
            Speech_PreventDoubleCount = false;  //フレームが変わるまで(メッセージが消えるまで)連続応答しないように制限をかける
        }
    }
    
    public void SpeechMakeResult(){
        DebugUtil.Log(" ### Speech_Count : " + Speech_Count);
        // Only exactly 8 gives 3. Counts of 0 or less, or 9 and above, fall to 0.
        if(Speech_Count == 8){
            CommandManager.SetVariable("result", 3.0f);
        } else if (Speech_Count >= 4 && Speech_Count <= 7){
            CommandManager.SetVariable("result", 2.0f);
        } else if (Speech_Count >= 1 && Speech_Count <= 3){
            CommandManager.SetVariable("result", 1.0f);
        } else {
            CommandManager.SetVariable("result", 0.0f);
        }
    }
}
