/*
 * Turns the first clear drag into one of four choices. The sprite tweens toward that side for 0.5
 * s, then snaps to a final pose and writes a score to the "result" script variable that depends on
 * the game mode. StateCheckDir is the only state and runs through mState.Execute in UpdateCore,
 * with SubState tracking progress; several steps can complete within one frame. WaitResult is the
 * outside cut-off that settles "result" from the current progress and stops further changes.
 */
using UnityEngine;

public class KyGiveme : KyScriptObject {
	/// <summary>
	/// None holds until a swipe is recognised. The other values are ordered so that (int)value - 1
	/// indexes the four-entry tables in WaitResult; for example, Right (3) gives index 2.
	/// </summary>
	private enum OmaeState{
		None,
		Left,
		Up,
		Right,
		Down,
	};
	
	private OmaeState mOmaeState;
	
	private KyStateManager mState = new KyStateManager();
	private KyInputDrag mInput = new KyInputDrag();
	/// <summary>
	/// 0 waits for a swipe, 1 creates the tween, 2 waits for the tween to end, 3 follows vertical
	/// drags, and -1 means WaitResult stopped everything.
	/// </summary>
	private int SubState ;
	private KyTweener tweener;
	
	public KyGiveme() {
	}
	
	protected override void Start() {
		base.Start();
		
		this.gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 0;
		this.gameObject.transform.localPosition = new Vector3(-55,-60,2);
		
		mState.ChangeState(this.StateCheckDir);
	}	
	
	protected override void UpdateCore() {
		mState.Execute();
	}
	
	private int StateCheckDir() {
		if (CommandManager.PreviewMode == false) {
			mInput.Update();
		}
		
		
		// Tests run left, up, right, down, so a drag of (-20, 20) resolves to Left. Drags within
		// 15 units on both axes leave SubState at 0, and the check repeats next frame.
		if(mInput.InputState == KyInputDrag.State.TouchDown && SubState == 0){
			
			if (mInput.DeltaPosition.x < -15) {
				SubState++;
				mOmaeState = OmaeState.Left;
			} 
			else if (mInput.DeltaPosition.y > 15) {
				SubState++;
				mOmaeState = OmaeState.Up;
			}
			else if (mInput.DeltaPosition.x > 15) {
				SubState++;
				mOmaeState = OmaeState.Right;
			}
			else if (mInput.DeltaPosition.y < -15) {
				SubState++;
				mOmaeState = OmaeState.Down;
			}
		}
		
		// Runs in the same frame as the swipe. Each case attaches a fresh KyTweener from the
		// current local position to a target for that side, and SubState 2 waits for that
		// component to be gone.
		if(SubState == 1) {
			switch(mOmaeState) {
			case OmaeState.Left:
				tweener = this.gameObject.AddComponent<KyTweener>();
				tweener.IgnoreZ = false;
				tweener.AutoDestroy = true;
				tweener.UseFlag = KyTweener.UseFlags.UsePosition;
				tweener.StartPosition = this.gameObject.transform.localPosition;
				tweener.EndPosition = new Vector3(-173,-72,2);
				tweener.Duration = 0.5f;
				tweener.UseScriptTime = true;

				SubState++;
				break;
			case OmaeState.Up:
				tweener = this.gameObject.AddComponent<KyTweener>();
				tweener.IgnoreZ = false;
				tweener.AutoDestroy = true;
				tweener.UseFlag = KyTweener.UseFlags.UsePosition;
				tweener.StartPosition = this.gameObject.transform.localPosition;
				tweener.EndPosition = new Vector3(-23,25,2);
				tweener.Duration = 0.5f;
				tweener.UseScriptTime = true;
				SubState++;
				break;
			case OmaeState.Right:
				tweener = this.gameObject.AddComponent<KyTweener>();
				tweener.IgnoreZ = false;
				tweener.AutoDestroy = true;
				tweener.UseFlag = KyTweener.UseFlags.UsePosition;
				tweener.StartPosition = this.gameObject.transform.localPosition;
				tweener.EndPosition = new Vector3(182,-60,2);
				tweener.Duration = 0.5f;
				tweener.UseScriptTime = true;
				SubState++;
				break;
			case OmaeState.Down:
				tweener = this.gameObject.AddComponent<KyTweener>();
				tweener.IgnoreZ = false;
				tweener.AutoDestroy = true;
				tweener.UseFlag = KyTweener.UseFlags.UsePosition;
				tweener.StartPosition = this.gameObject.transform.localPosition;
				tweener.EndPosition = new Vector3(-104,-145,2);
				tweener.Duration = 0.5f;
				tweener.UseScriptTime = true;
				SubState++;
				break;
			default:
				break;
			}
		}
		// On the swipe frame the new tweener is still attached, so this only completes after it is
		// removed. Results for Tadashii/Yomanai are Left 3/0, Up 0/3, Right 1/2, Down 2/1; other
		// modes leave "result" untouched.
		if(SubState == 2) {
			if(gameObject.GetComponent<KyTweener>() == null) {
				this.gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
				switch(mOmaeState) {
				case OmaeState.Left:
					CommandManager.SetVariable("temp", 2);
					this.gameObject.transform.localPosition = new Vector3(-160,-90,2);
					if(GameEngine.GameMode == KyConst.GameMode.Tadashii) {
						CommandManager.SetVariable("result", 3);
					}
					else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
						CommandManager.SetVariable("result", 0);
					}

					SubState++;
					break;
				case OmaeState.Up:
					this.gameObject.transform.localPosition = new Vector3(-10,5,2);
					if(GameEngine.GameMode == KyConst.GameMode.Tadashii) {
						CommandManager.SetVariable("result", 0);
					}
					else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
						CommandManager.SetVariable("result", 3);
					}

					SubState++;
					break;
				case OmaeState.Right:
					// Right is the only choice that mirrors the sprite, turning it 180 degrees
					// about Y.
					this.gameObject.transform.localRotation = Quaternion.Euler(0,180.0f,0);
					this.gameObject.transform.localPosition = new Vector3(187,-90,2);

					if(GameEngine.GameMode == KyConst.GameMode.Tadashii) {
						CommandManager.SetVariable("result", 1);
					}
					else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
						CommandManager.SetVariable("result", 2);
					}
					SubState++;
					break;
				case OmaeState.Down:
					this.gameObject.transform.localPosition = new Vector3(-90,-165,2);
					if(GameEngine.GameMode == KyConst.GameMode.Tadashii) {
						CommandManager.SetVariable("result", 2);
					}
					else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
						CommandManager.SetVariable("result", 1);
					}
					SubState++;
					break;
				default:
					break;
				}
			}
		}
		// SubState never advances past 3; later vertical drags replace the choice. Up is reapplied
		// every frame while selected, resetting "temp" to 0 and rewriting the Up result. Down only
		// switches the animation and keeps the earlier result.
		if(SubState == 3) {
			if(mInput.InputState == KyInputDrag.State.TouchDown){
				if (mInput.DeltaPosition.y > 15 ) {
					mOmaeState = OmaeState.Up;
				}
				else if (mInput.DeltaPosition.y < -15 ) {
					mOmaeState = OmaeState.Down;
				}
			}
			if(gameObject.GetComponent<KyTweener>() == null) {

				switch(mOmaeState) {
				case OmaeState.Up:
					this.gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 0;
					CommandManager.SetVariable("temp", 0);
					if(GameEngine.GameMode == KyConst.GameMode.Tadashii) {
						CommandManager.SetVariable("result", 0);
					}
					else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
						CommandManager.SetVariable("result", 3);
					}
					break;
				case OmaeState.Down:
					this.gameObject.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
					break;
				default:
					break;
				}

			}
		}

		
		return 0;
	}
	
	
	/// <summary>
	/// Settles the choice. With no swipe it writes the mode's default, and while the tween is
	/// pending it writes what SubState 2 would. At SubState 3 the values already written stand.
	/// SubState -1 matches no branch afterwards.
	/// </summary>
	public void WaitResult () {
		if (SubState == 0) {
			if(GameEngine.GameMode == KyConst.GameMode.Tadashii) {
				CommandManager.SetVariable("result", 0);
			}
			else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 1);
			}
		}
		else if ((SubState == 1 || SubState == 2) && mOmaeState != OmaeState.None) {
			if (mOmaeState == OmaeState.Left) {
				CommandManager.SetVariable("temp", 2);
			}
			// Example: Down is 4, so index 3 gives 2 in Tadashii and 1 in Yomanai, matching the
			// Down case in SubState 2.
			int index = (int)mOmaeState - 1;
			if(GameEngine.GameMode == KyConst.GameMode.Tadashii) {
				CommandManager.SetVariable("result", new int[] {3, 0, 1, 2}[index]);
			}
			else if(GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", new int[] {0, 3, 2, 1}[index]);
			}
		}
		SubState = -1;
	}

}
