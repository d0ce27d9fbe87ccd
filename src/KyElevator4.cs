/*
 * Drives a timed sprite sequence: pairs of sprites are flipped every 0.15 seconds at successively
 * lower positions, and then the sibling KyElevator4Door component's state decides whether the
 * figure enters or keeps waiting. Start builds every sprite and hands control to a KyStateManager,
 * whose current state method runs once per UpdateCore call. Each state counts time in mElapsedTime
 * and advances mState.Sequence one step at a time. IsArrived is raised when the front-door stage
 * begins, and the door component reads it to divert into its crash path. The door in turn calls
 * OnChangeStateInTheElevator to end the waiting loop, and the final states clear objects tagged
 * KyCondition and jump with CommandManager.MoveFrame.
 */
using UnityEngine;

public class KyElevator4 : KyScriptObject
{
	/// <summary>
	/// Seconds accumulated from DeltaTime in the current step. Each step resets it to 0 when it
	/// fires, so any overshoot past a threshold is dropped rather than carried into the next step.
	/// </summary>
	float mElapsedTime;

	/// <summary>
	/// zombie11 through zombie42 form four pairs (11/12, 21/22, 31/32, 41/42) that are used in that
	/// order. Each pair is placed 10 units below the previous one (y -20/-23, -30/-33, -40/-43,
	/// -50/-53), and its two sprites are shown alternately.
	/// </summary>
	GameObject zombie11;
    GameObject zombie12;
	GameObject zombie21;
	GameObject zombie22;
	GameObject zombie31;
	GameObject zombie32;
	GameObject zombie41;
	GameObject zombie42;
	/// <summary>
	/// zombie, zombieback, zombietalk and zombietext are only switched on from StateInTheElevator
	/// onward; zombietext is shown while zombietalk is up and is hidden together with it.
	/// </summary>
	GameObject zombie;
	GameObject zombieback;
	GameObject zombietalk;
	GameObject zombietext;

    /// <summary>
    /// Holds the current state method and its Sequence step; ChangeState(null) is used here to end
    /// the sequence.
    /// </summary>
    KyStateManager mState = new KyStateManager();

	/// <summary>
	/// Set true on the first frame of StateFrontDoor and never cleared here. KyElevator4Door checks
	/// it to turn a moving door into a crash and to route a fully opened door into
	/// StateInTheElevator.
	/// </summary>
	public bool IsArrived = false;

    protected override void Start()
    {
        base.Start();
		mElapsedTime = 0.0f;

		// The looping walk sound runs through every animation state and is stopped in
		// StateInTheElevator; the door's crash path restarts it.
		KyAudioManager.Instance.Play("se_walk", true);

		// Each sprite is created by the command manager from a resource path and then placed by
		// localPosition; the paths ending in an underscore are the partner sprites of each pair.
		zombie11 = CommandManager.CreateKyObject("zombie11", "elevator4/elevator4_03");
		zombie12 = CommandManager.CreateKyObject ("zombie12", "elevator4/elevator4_03_");

		zombie11.transform.localPosition = new Vector3(-135.0f, -20.0f, 45.0f);
		zombie12.transform.localPosition = new Vector3(-135.0f, -23.0f, 45.0f);

		zombie21 = CommandManager.CreateKyObject("zombie21", "elevator4/elevator4_04");
		zombie21.transform.localPosition = new Vector3(-135.0f, -30.0f, 45.0f);
		zombie22 = CommandManager.CreateKyObject("zombie22", "elevator4/elevator4_04_");
		zombie22.transform.localPosition = new Vector3(-135.0f, -33.0f, 45.0f);

		zombie31 = CommandManager.CreateKyObject("zombie31", "elevator4/elevator4_05");
		zombie31.transform.localPosition = new Vector3(-135.0f, -40.0f, 45.0f);
		zombie32 = CommandManager.CreateKyObject("zombie32", "elevator4/elevator4_05_");
		zombie32.transform.localPosition = new Vector3(-135.0f, -43.0f, 45.0f);

		zombie41 = CommandManager.CreateKyObject("zombie41", "elevator4/elevator4_06");
		zombie41.transform.localPosition = new Vector3(-135.0f, -50.0f, 45.0f);
		zombie42 = CommandManager.CreateKyObject("zombie42", "elevator4/elevator4_06_");
		zombie42.transform.localPosition = new Vector3(-135.0f, -53.0f, 45.0f);

		zombie = CommandManager.CreateKyObject("zombie", "elevator4/elevator4_07");
		zombie.transform.localPosition = new Vector3(-140.0f, -10.0f, 0.0f);

		zombieback = CommandManager.CreateKyObject("zombieback", "elevator4/elevator4_08");
		zombieback.transform.localPosition = new Vector3(-104.0f, -24.0f, 5.0f);
		zombietalk = CommandManager.CreateKyObject("zombietalk", "elevator4/elevator4_09");
		zombietalk.transform.localPosition = new Vector3(-104.0f, -25.0f, 5.0f);
		zombietext = CommandManager.CreateKyObject("zombietext", "elevator4/elevator4_10");
		zombietext.transform.localPosition = new Vector3(-157.0f, 90.0f, 0.0f);

		// Hands control to StateRun, which UpdateCore then drives every frame.
		mState.ChangeState(StateRun);


    }

    protected override void UpdateCore()
    {
		// Single per-frame entry point: all timing in the states depends on this calling the
		// current state once per update.
		mState.Execute();
	}

	/// <summary>
	/// Walks the first three pairs. Sequences 0-5 alternate zombie11/zombie12, 6-11 alternate
	/// zombie21/zombie22, and 12-17 alternate zombie31/zombie32, each step waiting 0.15 s. Eighteen
	/// steps at 0.15 s make about 2.7 s before StateFrontDoor takes over. A long frame still
	/// advances only one step, because the timer is reset rather than reduced.
	/// </summary>
	int StateRun()
	{
		mElapsedTime += this.DeltaTime;

		if (mState.Sequence == 0)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie12, false);
				KyUtil.SetVisibleWithChildren(zombie11, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 1)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie11, false);
				KyUtil.SetVisibleWithChildren(zombie12, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie12, false);
                KyUtil.SetVisibleWithChildren(zombie11, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie11, false);
                KyUtil.SetVisibleWithChildren(zombie12, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 4)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie12, false);
                KyUtil.SetVisibleWithChildren(zombie11, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 5)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie11, false);
                KyUtil.SetVisibleWithChildren(zombie12, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }
        else if (mState.Sequence == 6)
        {
			// Hand-off step: both sprites of the previous pair are hidden before the next pair is
			// shown, so the earlier pair does not stay on screen.
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie11, false);
				KyUtil.SetVisibleWithChildren(zombie12, false);
				KyUtil.SetVisibleWithChildren(zombie22, false);
				KyUtil.SetVisibleWithChildren(zombie21, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
        }
		else if (mState.Sequence == 7)
        {
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie21, false);
				KyUtil.SetVisibleWithChildren(zombie22, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
			
		}
		else if (mState.Sequence == 8)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie22, false);
				KyUtil.SetVisibleWithChildren(zombie21, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}
		else if (mState.Sequence == 9)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie21, false);
				KyUtil.SetVisibleWithChildren(zombie22, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}
		else if (mState.Sequence == 10)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie22, false);
				KyUtil.SetVisibleWithChildren(zombie21, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}
		else if (mState.Sequence == 11)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie21, false);
				KyUtil.SetVisibleWithChildren(zombie22, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}
		else if (mState.Sequence == 12)
        {
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie21, false);
				KyUtil.SetVisibleWithChildren(zombie22, false);
				KyUtil.SetVisibleWithChildren(zombie32, false);
				KyUtil.SetVisibleWithChildren(zombie31, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
			
		}
		else if (mState.Sequence == 13)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie31, false);
				KyUtil.SetVisibleWithChildren(zombie32, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}
		else if (mState.Sequence == 14)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie32, false);
				KyUtil.SetVisibleWithChildren(zombie31, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}
		else if (mState.Sequence == 15)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie31, false);
				KyUtil.SetVisibleWithChildren(zombie32, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}
		else if (mState.Sequence == 16)
		{
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie32, false);
				KyUtil.SetVisibleWithChildren(zombie31, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
            
		}else if(mState.Sequence == 17)
        {
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie31, false);
				KyUtil.SetVisibleWithChildren(zombie32, true);
				mElapsedTime = 0;
                // The last step swaps sprites and leaves the state in the same frame, so
                // StateFrontDoor starts with no wait.
                mState.ChangeState(StateFrontDoor);
            }
        }

        return 0;
	}

	/// <summary>
	/// Shows the fourth pair, raises IsArrived and toggles zombie41/zombie42 four more times at
	/// 0.15 s. On Sequence 5 it reads the door: Opened sends control to StateInTheElevator and
	/// parks the door machine with OnChangeNullState. Closed, Opening or Closing all go to
	/// StateWaiting.
	/// </summary>
	int StateFrontDoor()
	{
		mElapsedTime += this.DeltaTime;

		if (mState.Sequence == 0)
		{
			KyUtil.SetVisibleWithChildren(zombie31, false);
			KyUtil.SetVisibleWithChildren(zombie32, false);
			KyUtil.SetVisibleWithChildren(zombie42, false);
			KyUtil.SetVisibleWithChildren(zombie41, true);
			// From here on the door turns a close into a crash, and an opening crashes once its x
			// reaches -80.
			IsArrived = true;

			mElapsedTime = 0;
			mState.Sequence++;
			
		}
		else if (mState.Sequence == 1)
        {
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie41, false);
				KyUtil.SetVisibleWithChildren(zombie42, true);
				mElapsedTime = 0;
				mState.Sequence++;
			}

		}
		else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie42, false);
                KyUtil.SetVisibleWithChildren(zombie41, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }

        }
        else if (mState.Sequence == 3)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie41, false);
                KyUtil.SetVisibleWithChildren(zombie42, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }

        }
        else if (mState.Sequence == 4)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie42, false);
                KyUtil.SetVisibleWithChildren(zombie41, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }

        }
        else if (mState.Sequence == 5)
        {
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie41, false);
				KyUtil.SetVisibleWithChildren(zombie42, true);
				mElapsedTime = 0;
				// Checked once, about 0.75 s after IsArrived was set (five 0.15 s steps); a door
				// that is still moving at this moment counts as not open.
				if (this.GetComponent<KyElevator4Door>().IsDoorState == KyElevator4Door.DoorState.Opened)
				{
					mState.ChangeState(StateInTheElevator);
                    // Clears the door's state so its arm-area checks no longer run while the
                    // figure is inside.
                    GetComponent<KyElevator4Door>().OnChangeNullState();
                }
				else
                {
					mState.ChangeState(StateWaiting);
				}
			}
        }

        return 0;
	}

	/// <summary>
	/// Sequence 0 swaps in the single zombie sprite and silences audio. Sequence 1, one frame
	/// later, either hands over to StateExecuteYomanai in Yomanai mode, or clears every
	/// KyCondition-tagged object, calls MoveFrame(5000, 99) and ends the machine.
	/// </summary>
	int StateInTheElevator()
	{
        mElapsedTime += this.DeltaTime;

		if (mState.Sequence == 0)
		{
			KyUtil.SetVisibleWithChildren(zombie41, false);
			KyUtil.SetVisibleWithChildren(zombie42, false);
			KyAudioManager.Instance.Stop(0f);
			KyUtil.SetVisibleWithChildren(zombie, true);
			mElapsedTime = 0;
			mState.Sequence++;

		}
		else if(mState.Sequence == 1)
        {
			if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
			{
				mElapsedTime = 0;
				mState.ChangeState(StateExecuteYomanai);
				return 0;
			}

			// FindGameObjectsWithTag returns an empty array when nothing carries the tag, so the
			// loop then does nothing. Unity's Destroy is deferred to the end of the frame, after
			// MoveFrame below has been called.
			GameObject[] o = GameObject.FindGameObjectsWithTag ("KyCondition");
			foreach(GameObject i in o){
				Destroy(i);
			}

			CommandManager.MoveFrame(5000, 99);

			mState.ChangeState(null);
		}

        return 0;
	}


	/// <summary>
	/// Timed scene for Yomanai mode. After 1.5 s the door slides shut and the arm moves; 2.5 s
	/// later zombieback replaces zombie; 1 s later zombietalk; 1 s later zombietext; 2 s later back
	/// to zombieback. 1 s after that comes the same cleanup and MoveFrame(5000, 99) as
	/// StateInTheElevator, about 9 s in total.
	/// </summary>
	int StateExecuteYomanai()
	{
		mElapsedTime += this.DeltaTime;

		if (mState.Sequence == 0)
		{
			if (mElapsedTime >= 1.5f)
			{
				// Starts the door's StateExecuteYomanai, which slides the door to x = -110 and may
				// set result to 3. It also attaches a KyTranslater to the sibling omaearm with
				// Duration 100, DeltaX 100 and AutoDestroy set.
				GetComponent<KyElevator4Door>().OnChageStateExecuteYomani();
				GameObject omaeArm = KyUtil.FindSibling(this.gameObject, "omaearm");
				KyTranslater translater = omaeArm.AddComponent<KyTranslater>();
				translater.AutoDestroy = true;
				translater.Duration = 100.0f;
				translater.DeltaX = 100.0f;

				mElapsedTime = 0;
				mState.Sequence++;
				
			}
		}
		else if (mState.Sequence == 1)
        {
			if (mElapsedTime >= 2.5f)
			{
				KyUtil.SetVisibleWithChildren(zombie, false);
				KyUtil.SetVisibleWithChildren(zombieback, true);

				mElapsedTime = 0;
				mState.Sequence++;

			}
		}
		else if (mState.Sequence == 2)
        {
			if (mElapsedTime >= 1.0f)
			{
				KyUtil.SetVisibleWithChildren(zombieback, false);
				KyUtil.SetVisibleWithChildren(zombietalk, true);

				mElapsedTime = 0;
				mState.Sequence++;

			}
		}
		else if (mState.Sequence == 3)
		{
			if (mElapsedTime >= 1.0f)
			{
				KyUtil.SetVisibleWithChildren(zombietext, true);

				mElapsedTime = 0;
				mState.Sequence++;

			}
		}
		else if (mState.Sequence == 4)
		{
			if (mElapsedTime >= 2.0f)
			{
				KyUtil.SetVisibleWithChildren(zombietalk, false);
				KyUtil.SetVisibleWithChildren(zombietext, false);
				KyUtil.SetVisibleWithChildren(zombieback, true);

				mElapsedTime = 0;
				mState.Sequence++;

			}
		}
		else if (mState.Sequence == 5)
		{
			if (mElapsedTime >= 1.0f)
			{
				GameObject[] o = GameObject.FindGameObjectsWithTag("KyCondition");
				foreach (GameObject i in o)
				{
					Destroy(i);
				}

				CommandManager.MoveFrame(5000, 99);

				mElapsedTime = 0;
				// Moves to Sequence 6, which no branch handles, so the state keeps running but
				// does nothing and the cleanup cannot repeat.
				mState.Sequence++;

			}
		}

		return 0;
	}

	

	/// <summary>
	/// Endless loop: four 0.15 s steps toggle zombie41/zombie42, and Sequence 3 resets to 0 instead
	/// of advancing. The exit is OnChangeStateInTheElevator, which the door calls when it finishes
	/// opening with IsArrived set.
	/// </summary>
	int StateWaiting()
	{
		mElapsedTime += this.DeltaTime;

		if (mState.Sequence == 0)
        {
			if (mElapsedTime >= 0.15f)
			{
				KyUtil.SetVisibleWithChildren(zombie42, false);
				KyUtil.SetVisibleWithChildren(zombie41, true);
				mElapsedTime = 0;
				mState.Sequence++;
				
			}
		}
        else if (mState.Sequence == 1)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie41, false);
                KyUtil.SetVisibleWithChildren(zombie42, true);
                mElapsedTime = 0;
                mState.Sequence++;

            }
        }
        else if (mState.Sequence == 2)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie42, false);
                KyUtil.SetVisibleWithChildren(zombie41, true);
                mElapsedTime = 0;
                mState.Sequence++;
            }
        }else if(mState.Sequence == 3)
        {
            if (mElapsedTime >= 0.15f)
            {
                KyUtil.SetVisibleWithChildren(zombie41, false);
                KyUtil.SetVisibleWithChildren(zombie42, true);
                mElapsedTime = 0;
                mState.Sequence=0;
            }
        }
        return 0;
	}

	/// <summary>
	/// Called by KyElevator4Door once the door is fully open with IsArrived set; it replaces
	/// whatever state is running, including StateWaiting.
	/// </summary>
	public void OnChangeStateInTheElevator()
	{
		mState.ChangeState(StateInTheElevator);
	}

	/// <summary>
	/// Jumps straight to the Yomanai scene, skipping StateInTheElevator's sprite swap and audio
	/// stop.
	/// </summary>
	public void OnChageStateExecuteYomani()
	{
		mState.ChangeState(StateExecuteYomanai);
	}
}
