/*
 * Shows a result card chosen by the script variable "temp", then jumps the script to frame 6000.
 * DetermineResult, the public entry, maps temp and the engine's GameMode to "result", and also to
 * "secret" when temp is 3. In KukiYomi mode the card appears at once. In Yomanai mode a flag makes
 * UpdateCore show it after just over a second. Showing the card sets ControlTimer, which lets
 * StateCheckDir count 2.5 s before moving the frame and stopping the state machine. When temp is
 * 0, no card is shown but the same countdown runs.
 */
using UnityEngine;

public class KyCrabFamily : KyScriptObject {
	
	private GameObject ResultHand;
	private KyStateManager mState = new KyStateManager ();
	private KyInputDrag mInput = new KyInputDrag ();

	/// <summary>
	/// Gates the 2.5 s countdown in StateCheckDir; set by StartState, or directly when temp is 0.
	/// </summary>
	private bool ControlTimer=false;
	/// <summary>
	/// Delays StartState in Yomanai mode by way of ElapsedTime.
	/// </summary>
	private bool YomanaiTimer=false;
	private float mElapsedTime=0;
	private float ElapsedTime=0;

	protected override void Start () {
		base.Start();
		this.mState.ChangeState (this.StateCheckDir);
	}

	protected override void UpdateCore () {
		if(this.YomanaiTimer) {
			this.ElapsedTime += this.DeltaTime;
		}
		// ElapsedTime only grows while the flag is set. Resetting it and clearing the flag
		// together means StartState runs once per delay.
		if(this.ElapsedTime > 1.0f) {
			this.ElapsedTime=0.0f;
			YomanaiTimer=false;
			this.StartState();
		}
		this.mState.Execute ();
	}

	private int StateCheckDir () {
		if (this.ControlTimer) {
						this.mElapsedTime += this.DeltaTime;
				}
		if (this.mElapsedTime > 2.5f) {
						// Clearing the state right after the move makes sure frame 6000 is
						// requested only once.
						CommandManager.MoveFrame (6000, 1);
						this.mState.ChangeState (null);
				}
		return 0;
	}

	private int StartState () {
		ControlTimer = true;

		DebugUtil.Log ("******************************************");

		// temp 1 shows crabfamily_05_03, 2 shows _05_01, 3 shows _05_02.
		if(CommandManager.GetVariable("temp")==1) {
			ResultHand = CommandManager.CreateKyObject ("result_paper", "crabfamily/crabfamily_05_03");
		} else if(CommandManager.GetVariable("temp")==2) {
			ResultHand = CommandManager.CreateKyObject ("result_paper", "crabfamily/crabfamily_05_01");
		} else if(CommandManager.GetVariable("temp")==3) {
			ResultHand = CommandManager.CreateKyObject ("result_paper", "crabfamily/crabfamily_05_02");
		}
		
		// The card slides up from y -300 to -130 over 1.6 s of script time, and its tweener
		// removes itself when done.
		ResultHand.transform.localPosition = new Vector3 (0, -300, 2);
		KyUtil.SetVisibleWithChildren (ResultHand, true);
		
		KyTweener tween = ResultHand.AddComponent<KyTweener>();
		tween.IgnoreZ = false;
		tween.AutoDestroy = true;
		tween.UseFlag = KyTweener.UseFlags.UsePosition;
		tween.StartPosition = ResultHand.transform.localPosition;
		tween.EndPosition = new Vector3 (0, -130, 2);
		tween.Duration = 1.6f;
		tween.UseScriptTime = true;
		
		return 0;
	}
	/// <summary>
	/// KukiYomi maps temp 1,2,3,0 to result 3,0,1,2. Yomanai maps them to 0,3,2,1. temp 3 also sets
	/// secret 53 in both modes. Any other temp value changes nothing.
	/// </summary>
	public void DetermineResult(){
		if(GameEngine.GameMode == KyConst.GameMode.KukiYomi) {
			DebugUtil.Log ("This mode is KukiYomi");
			if(CommandManager.GetVariable("temp")==1){
				CommandManager.SetVariable ("result",3);
				this.StartState();
			}
			else if(CommandManager.GetVariable("temp")==2){
				CommandManager.SetVariable ("result",0);
				this.StartState ();
			}
			else if(CommandManager.GetVariable("temp")==3){
				CommandManager.SetVariable ("result",1);
				CommandManager.SetVariable ("secret",53);
				this.StartState ();
			}
			else if(CommandManager.GetVariable("temp")==0){
				CommandManager.SetVariable ("result",2);
				ControlTimer = true;
			}
		}
		else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				DebugUtil.Log ("This mode is Yomanai");
				if(CommandManager.GetVariable("temp")==1){
						CommandManager.SetVariable ("result",0);
						this.YomanaiTimer = true;
				}
				else if(CommandManager.GetVariable("temp")==2){
						CommandManager.SetVariable ("result",3);
						this.YomanaiTimer = true;
				}
				else if(CommandManager.GetVariable("temp")==3){
						CommandManager.SetVariable ("result",2);
						CommandManager.SetVariable ("secret",53);
						this.YomanaiTimer = true;
				}
				else if(CommandManager.GetVariable("temp")==0){
						CommandManager.SetVariable ("result",1);
						ControlTimer = true;
				}
		}
	}

}
