/*
 * Animates the sliding door, a sibling found by name, between x = -110 (closed) and x = 110 (open)
 * at 200 units per second, about 1.1 s for a full travel, and writes the scene outcome to the
 * "result" variable. Each state is run once per UpdateCore by a KyStateManager. The sibling
 * omaearm's position acts as the button press and is tested against mOpenArea and mCloseArea. Once
 * KyElevator4 sets IsArrived, a moving door goes through StateCrash and StateOpeningAfterCrashed.
 * A door that ends fully open hands control back to KyElevator4 through
 * OnChangeStateInTheElevator.
 */
using UnityEngine;
using System;

public class KyElevator4Door : KyScriptObject
{
	float mElapsedTime;

	GameObject mDoor;
	GameObject mCrash;
	GameObject mOmaeArm;

	/// <summary>
	/// Counts entries into StateClosed; StateClosed writes result only on the first one.
	/// </summary>
	int mClosedCount;

	/// <summary>
	/// mIsOpenButtonPressed is set only when StateOpening starts, and later picks the result after
	/// a crash. mIsOpenButtonPressed2 is set whenever the arm touches mOpenArea or OnOpenDoor runs,
	/// and only StateExecuteYomanai reads it.
	/// </summary>
	bool mIsOpenButtonPressed = false;
	bool mIsOpenButtonPressed2 = false;
	/// <summary>
	/// Set when the post-crash opening starts with the door left of x = 25; if it stays false, the
	/// AudioSource is removed again when the door reaches full open.
	/// </summary>
	bool mDoorSoundEffect = false;

	public enum DoorState
    {
		Closed,
		Opening,
		Opened,
		Closing
    }

	/// <summary>
	/// Rewritten on every frame of each state except StateCrash and StateExecuteYomanai;
	/// KyElevator4 polls it once to choose between StateInTheElevator and StateWaiting.
	/// </summary>
	public DoorState IsDoorState = DoorState.Opened;
    KyStateManager mState = new KyStateManager();

	/// <summary>
	/// Button hit boxes in local units (x, y, width, height); Rect.Contains takes the arm's
	/// localPosition as a Vector2, so its z is ignored. For example, the open area covers x 146 to
	/// 172 and y -93 to -69.
	/// </summary>
	Rect mOpenArea = new Rect(146, -93, 26, 24);
	Rect mCloseArea = new Rect(191, -93, 26, 24);

    protected override void Start()
    {
        base.Start();

        mDoor = KyUtil.FindSibling(this.gameObject, "door");
		mCrash = KyUtil.FindSibling(this.gameObject, "crash");
		mOmaeArm = KyUtil.FindSibling(this.gameObject, "omaearm");
		mState.ChangeState(StateOpened);

		// In Yomanai mode result is preset to 1; later states overwrite it depending on how the
		// door ends.
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
        {
			CommandManager.SetVariable("result", 1.0f);
        }
    }

    protected override void UpdateCore()
    {
		mState.Execute();
    }

	protected void OnDrawGizmos()
    {
		Gizmos.color = Color.magenta;
		GizmosUtil.DrawRect(mOpenArea);
		GizmosUtil.DrawRect(mCloseArea);
	}

	/// <summary>
	/// Driven by KyElevator4's Yomanai scene. It slides the door toward x = -110, clamps it there,
	/// sets result to 3 in Yomanai mode if the open area was ever touched, and ends the door
	/// machine.
	/// </summary>
	int StateExecuteYomanai()
	{
		if (mDoor.transform.localPosition.x > -110.0f)
		{
			mDoor.transform.Translate(new Vector3(-200.0f, 0.0f, 0.0f) * this.DeltaTime);
		}
		else
        {
			mDoor.transform.localPosition = new Vector3(-110.0f, 0.0f, 40.0f);

			if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
			{
				if (mIsOpenButtonPressed2)
				{
					CommandManager.SetVariable("result", 3.0f);
				}
			}

			mState.ChangeState(null);
		}

		return 0;
	}

    int StateClosed()
    {
		IsDoorState = DoorState.Closed;
        mElapsedTime += this.DeltaTime;

        // Sequence 1 uses a plain if, so its checks also run in the same frame as Sequence 0.
        if (mState.Sequence == 0)
        {
			KyAudioManager.Instance.Stop(0f);

			mClosedCount++;

			mState.Sequence++;
        }

        if (mState.Sequence == 1)
        {
			// While closed, touching mOpenArea reopens the door; the timeout check below still
			// runs in this same call.
			if (mOpenArea.Contains(mOmaeArm.transform.localPosition))
			{
				mIsOpenButtonPressed2 = true;

				OnOpenDoor();
			}

			// Fires 2.5 s after the door finished closing (StateClosing reset mElapsedTime). Only
			// the first closing writes result: 3, or 0 in Yomanai mode. Then comes MoveFrame(5000,
			// 0) and Sequence 2, which idles.
			if (mElapsedTime >= 2.5f)
			{
				if (mClosedCount == 1)
				{
					
					CommandManager.SetVariable("result", 3.0f);

					if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
					{
						CommandManager.SetVariable("result", 0.0f);
					}
				}
				
				CommandManager.MoveFrame(5000, 0);

				mState.Sequence++;
            }
        }

		

        return 0;
	}

    int StateOpening()
    {
		IsDoorState = DoorState.Opening;

        if (mState.Sequence == 0)
        {
			// Marks that a normal opening happened; StateOpeningAfterCrashed later uses this to
			// pick result 0/3 rather than 1/2.
			mIsOpenButtonPressed = true;

			if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
			{
				Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
			}

			KyAudioManager.Instance.PlayOneShot("se_dooropen2");
			mState.Sequence++;
        }
        else if (mState.Sequence == 1)
        {
			if (mDoor.transform.localPosition.x < 110.0f)
			{
				mDoor.transform.Translate(new Vector3(200.0f, 0.0f, 0.0f) * this.DeltaTime);


				// Checked after the move, so with IsArrived set the crash fires on the first frame
				// the door is at or past x = -80 and still short of 110. Starting fully closed at
				// -110, that is after 30 units, about 0.15 s.
				if (this.GetComponent<KyElevator4>().IsArrived == true && mDoor.transform.localPosition.x >= -80.0f)
				{
					mElapsedTime = 0;

					if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
					{
						Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
					}

					KyAudioManager.Instance.Stop();

					mState.ChangeState(StateCrash);
				}
				else
				{
					if (mCloseArea.Contains(mOmaeArm.transform.localPosition))
					{
						OnCloseDoor();
					}
				}
			}
			else
            {
				// Clamps any overshoot. Arriving here with IsArrived set ends the door machine
				// with result 0 (3 in Yomanai) and moves KyElevator4 into StateInTheElevator.
				mDoor.transform.localPosition = new Vector3(110, 0, 40);

				if (this.GetComponent<KyElevator4>().IsArrived == true)
				{
					KyElevator4 elevator4 = this.GetComponent<KyElevator4>();

					CommandManager.SetVariable("result", 0.0f);
					if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
					{
						CommandManager.SetVariable("result", 3.0f);
					}

					elevator4.OnChangeStateInTheElevator();
					mState.ChangeState(null);
					return 0;
				}

				mState.ChangeState(StateOpened);
			}
        }

        return 0;
    }


	int StateOpeningAfterCrashed()
	{
		IsDoorState = DoorState.Opening;

		if (mState.Sequence == 0)
		{
			if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
			{
				Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
			}

			KyAudioManager.Instance.PlayOneShot("se_dooropen2");

            // x below 25 means the door still has more than 85 units, over 0.4 s, to travel.
            if (mDoor.transform.localPosition.x < 25.0f)
            {
				mDoorSoundEffect = true;
			}

			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (mDoor.transform.localPosition.x < 110.0f)
			{
				mDoor.transform.Translate(new Vector3(200.0f, 0.0f, 0.0f) * this.DeltaTime);
			}
			else
			{
				if (mDoorSoundEffect == false)
                {
					if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
					{
						Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
					}
				}

				mDoor.transform.localPosition = new Vector3(110, 0, 40);

				if (this.GetComponent<KyElevator4>().IsArrived == true)
				{
					KyElevator4 elevator4 = this.GetComponent<KyElevator4>();

					// Outcome after a crash: result 0 (3 in Yomanai) if StateOpening ever ran,
					// otherwise 1 (2 in Yomanai).
					if (mIsOpenButtonPressed)
                    {
						CommandManager.SetVariable("result", 0.0f);

						if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
                        {
							CommandManager.SetVariable("result", 3.0f);
						}
					}
					else
                    {
						CommandManager.SetVariable("result", 1.0f);

                        if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
                        {
							CommandManager.SetVariable("result", 2.0f);
                        }
					}

					elevator4.OnChangeStateInTheElevator();
					mState.ChangeState(null);
					return 0;
				}

				// Sequence 2 has no branch, so a door that opens here without IsArrived stays idle
				// in this state.
				mState.Sequence++;
			}
		}

		return 0;
	}



	int StateOpened()
    {
		IsDoorState = DoorState.Opened;
		
		// Touching mCloseArea starts closing; touching mOpenArea only records the press, because
		// OnOpenDoor does nothing from Opened.
		if(mCloseArea.Contains(mOmaeArm.transform.localPosition))
        {
			OnCloseDoor();
        }

		if (mOpenArea.Contains(mOmaeArm.transform.localPosition))
        {
			mIsOpenButtonPressed2 = true;
		}

		return 0;
    }

	int StateClosing()
	{
		IsDoorState = DoorState.Closing;

		if (mState.Sequence == 0)
		{
			if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
			{
				Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
			}

			KyAudioManager.Instance.PlayOneShot("se_dooropen2");
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (mDoor.transform.localPosition.x > -110.0f)
			{
				mDoor.transform.Translate(new Vector3(-200.0f, 0.0f, 0.0f) * this.DeltaTime);

				// With IsArrived set, any closing frame short of x = -110 turns into a crash, so
				// the door cannot complete a close after arrival.
				if (this.GetComponent<KyElevator4>().IsArrived == true)
				{
					

					mElapsedTime = 0;

					if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
					{
						Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
					}

					KyAudioManager.Instance.Stop();

					mState.ChangeState(StateCrash);
				}
                else
                {
					if (mOpenArea.Contains(mOmaeArm.transform.localPosition))
					{
						OnOpenDoor();
					}
				}
			}
			else
			{
				mDoor.transform.localPosition = new Vector3(-110, 0, 40);

				mElapsedTime = 0;
				mState.ChangeState(StateClosed);
			}
		}

		return 0;
	}

	int StateCrash()
    {
		mElapsedTime += this.DeltaTime;

		if (mState.Sequence == 0)
        {
			// UnityEngine.Random.Range with int arguments excludes the upper bound, so x is
			// -180..49 and y is -20..79, converted to float for the Vector3.
			mCrash.transform.localPosition = new Vector3(UnityEngine.Random.Range(-180, 50), UnityEngine.Random.Range(-20, 80), 0);
			KyUtil.SetVisibleWithChildren(mCrash, true);
			

			KyAudioManager.Instance.PlayOneShot("se_doortrapped");

			mElapsedTime = 0;
			mState.Sequence++;
		}
        else if (mState.Sequence == 1)
        {
			if (mElapsedTime >= 0.7f)
			{
				mCrash.transform.localPosition = new Vector3(UnityEngine.Random.Range(-180, 50), UnityEngine.Random.Range(-20, 80), 0);
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
				mElapsedTime = 0;
				mState.Sequence++;

			}
		}
		else if (mState.Sequence == 2)
		{
			if (mElapsedTime >= 0.7f)
			{
				mCrash.transform.localPosition = new Vector3(UnityEngine.Random.Range(-180, 50), UnityEngine.Random.Range(-20, 80), 0);
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
				mElapsedTime = 0;
				mState.Sequence++;

			}
		}
		else if (mState.Sequence == 3)
		{
			if (mElapsedTime >= 0.7f)
			{
				mCrash.transform.localPosition = new Vector3(UnityEngine.Random.Range(-180, 50), UnityEngine.Random.Range(-20, 80), 0);
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
				// Four trapped sounds play in all, 0.7 s apart; the walk loop restarts with the
				// last one, 0.7 s before the door reopens.
				KyAudioManager.Instance.Play("se_walk", true);


				mElapsedTime = 0;
				mState.Sequence++;

			}
		}
		else if (mState.Sequence == 4)
        {
			if (mElapsedTime >= 0.7f)
			{
				// The crash sprite is destroyed rather than hidden before the door reopens.
				UnityEngine.Object.Destroy(mCrash);
				mElapsedTime = 0;
				mState.ChangeState(StateOpeningAfterCrashed);
			}
		}

		return 0;
    }

	/// <summary>
	/// Records the press even when it is otherwise ignored; only Closed or Closing switch to
	/// StateOpening, with a switch sound.
	/// </summary>
	public void OnOpenDoor()
	{
		mIsOpenButtonPressed2 = true;

		if (mState.State == StateClosed || mState.State == StateClosing)
		{
			KyAudioManager.Instance.PlayOneShot("se_switch");

			mState.ChangeState(StateOpening);
		}
	}

	/// <summary>
	/// Only Opened or Opening switch to StateClosing, so repeated touches while already closing do
	/// nothing.
	/// </summary>
	public void OnCloseDoor()
	{

		if (mState.State == StateOpened || mState.State == StateOpening)
		{
			KyAudioManager.Instance.PlayOneShot("se_switch");

			mState.ChangeState(StateClosing);
		}
	}

	/// <summary>
	/// Called by KyElevator4 when the figure goes inside, clearing the door's state.
	/// </summary>
	public void OnChangeNullState()
    {
		mState.ChangeState(null);
    }

	public void OnChageStateExecuteYomani()
    {
		mState.ChangeState(StateExecuteYomanai);
    }
}
