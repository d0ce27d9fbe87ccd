/*
 * Reads drag gestures each frame and turns them into jumps of the script's playback frame, with a
 * sound for each move. The single state, StateCheckDir, hands off to CheckUserInput. That method
 * sorts a drag by the sign of its x or y delta and tracks the facing direction, whether the figure
 * is standing, and a step count. The first turn to the right records the current playback frame
 * and starts a timer, which UpdateCore advances until a left turn stops it. SetResult folds these
 * fields into the script variable "result", from 0 to 3.
 */
using UnityEngine;

public class KyCowboy : KyScriptObject {

	private KyInputDrag mInput = new KyInputDrag();
	private KyStateManager mStateManager = new KyStateManager();

	/// <summary>
	/// Smallest drag delta on either axis that counts as a gesture; a delta of exactly 9 is
	/// ignored.
	/// </summary>
	private const int DELTA_POSTION = 9;
	private const int STRANGER_APPEAR_FRAME = 350;
	private const int CLOSE_DOOR_FRAME = 620;
	/// <summary>
	/// Direction codes kept in mCurrentDirection; the figure starts at CENTER.
	/// </summary>
	private const int LEFT = 1;
	private const int RIGHT = 2;
	private const int CENTER = 3;

	private bool mIsStanding = false;
	private int mCurrentDirection = CENTER;
	/// <summary>
	/// -1 records that a left drag happened, and SetResult turns it into 0; otherwise it stays 0
	/// until SetResult picks a value.
	/// </summary>
	private int mResult = 0;
	/// <summary>
	/// Latches after one gesture, so a single touch moves at most once until TouchUp clears it.
	/// </summary>
	private bool mIsPressed = false;
	private int mStepCount = 0;
	/// <summary>
	/// Seconds spent facing right; advanced only while mIsWatching is set.
	/// </summary>
	private float mElaspedTime = 0.0f;
	private bool mIsWatching = false;
	/// <summary>
	/// Playback frame at the first right turn; compared with STRANGER_APPEAR_FRAME and
	/// CLOSE_DOOR_FRAME in SetResult.
	/// </summary>
	private int mRightFrame = 0;

	protected override void Start() {
		base.Start ();
		this.mStateManager.ChangeState (this.StateCheckDir);
	}

	protected override void UpdateCore() {
		this.mStateManager.Execute ();

		if(this.mIsWatching == true) {
			this.mElaspedTime += this.DeltaTime;
		}
	}

	private int StateCheckDir() {
		this.CheckUserInput ();
		return 0;
	}

	private void CheckUserInput() {
		this.mInput.Update ();

		if (this.mInput.InputState == KyInputDrag.State.TouchDown) {
			if (this.mIsPressed == false) {
				// x is tested before y, so a diagonal drag past the threshold on both axes counts
				// as horizontal.
				if (this.mInput.DeltaPosition.x > DELTA_POSTION) {
					if (this.mCurrentDirection != RIGHT) {
						// Only the first right turn records the frame. Once the timer has grown, a
						// later right turn after a left turn neither restarts it nor overwrites
						// mRightFrame.
						if (this.mElaspedTime == 0.0f && this.mIsWatching == false) {
							this.mIsWatching = true;
							this.mRightFrame = CommandManager.FramePosition;
						}
						// Target frame for a right turn: 2200 while sitting, 3200 while standing.
						int frame = 2200;
						if (this.mIsStanding == true) {
							frame = 3200;
						}
						this.mCurrentDirection = RIGHT;
						KyAudioManager.Instance.PlayOneShot ("se_glare");
						CommandManager.MoveFrame (frame, 0);
						this.mStepCount ++;
					}
					// Set even when already facing right, so a repeated drag uses up the touch
					// without moving.
					this.mIsPressed = true;
				} else if (this.mInput.DeltaPosition.x < -DELTA_POSTION) {
					if (this.mCurrentDirection != LEFT) {
						int frame = 2000;
						if (this.mIsStanding == true) {
							frame = 3000;
						}
						this.mCurrentDirection = LEFT;
						KyAudioManager.Instance.PlayOneShot ("se_move2");
						CommandManager.MoveFrame (frame, 0);
						this.mStepCount ++;
						this.mIsWatching = false;
					}
					// Any left drag marks the result, even one made while already facing left.
					this.mResult = -1;
					this.mIsPressed = true;
				} else if (this.mInput.DeltaPosition.y > DELTA_POSTION) {
					// Stand up in the current direction: LEFT goes to 3000, RIGHT to 3200, CENTER
					// to 3400. Does nothing if already standing.
					if (this.mIsStanding == false) {
						KyAudioManager.Instance.PlayOneShot ("se_chair");
						int frame = 3400;
						switch (this.mCurrentDirection) {
						case LEFT:
							frame = 3000;
							break;
						case RIGHT:
							frame = 3200;
							break;
						case CENTER:
							frame = 3400;
							break;
						}
						CommandManager.MoveFrame (frame, 0);

						this.mIsStanding = true;
						this.mStepCount ++;
					}
					this.mIsPressed = true;
				} else if (this.mInput.DeltaPosition.y < -DELTA_POSTION) {
					// Down drag: when standing, sit facing the same way (2000, 2200 or 2400) with
					// a chair sound. When sitting, reset silently to CENTER at 2400. The step
					// count rises in both cases.
					int frame = 2000;
					if (this.mIsStanding == true) {
						if (this.mCurrentDirection == LEFT) {
							frame = 2000;
						} else if (this.mCurrentDirection == RIGHT) {
							frame = 2200;
						} else if (this.mCurrentDirection == CENTER) {
							frame = 2400;
						}
						KyAudioManager.Instance.PlayOneShot ("se_chair");
					} else {
						this.mCurrentDirection = CENTER;
						frame = 2400;
					}
					this.mStepCount ++;
					this.mIsStanding = false;
					CommandManager.MoveFrame (frame, 0);
					this.mIsPressed = true;

				}
			}
		} else if (this.mInput.InputState == KyInputDrag.State.TouchUp) {
			this.mIsPressed = false;
		}
	}

	/// <summary>
	/// A left drag wins and gives 0. Facing right with the first right turn in [350, 620): one step
	/// gives 3; two steps ending standing give 2; sitting, or at least 2 s of watching, gives 1. A
	/// single right turn before frame 350 gives 2. Not facing right, a turn before 350 with 2 s or
	/// more of watching and two or more steps gives 1. Example: first right turn at frame 400 while
	/// sitting, with no other steps, gives 3.
	/// </summary>
	private void SetResult() {
		if (this.mResult == -1) {
			this.mResult = 0;
		} else if (this.mCurrentDirection == RIGHT) {
			if (this.mRightFrame >= STRANGER_APPEAR_FRAME && this.mRightFrame < CLOSE_DOOR_FRAME) {
				if (this.mStepCount == 1) {
					this.mResult = 3;
				} else if (this.mStepCount == 2 && this.mIsStanding == true) {
					this.mResult = 2;
				} else if(this.mIsStanding == false || this.mElaspedTime >= 2.0f) {
					this.mResult = 1;
				}
			} else if(this.mRightFrame < STRANGER_APPEAR_FRAME && this.mStepCount == 1) {
				this.mResult = 2;
			}
		} else if(this.mRightFrame < STRANGER_APPEAR_FRAME && this.mElaspedTime >= 2.0f && this.mStepCount >= 2) {
			this.mResult = 1;
		}

		CommandManager.SetVariable ("result", this.mResult);
	}

}
