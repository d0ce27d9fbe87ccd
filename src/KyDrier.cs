/*
 * Runs a drag-to-walk scene: dragging slides omae along a fixed diagonal, and its x position
 * decides the outcome. Walking left to -135 hits the wall, and reaching 125 sets the waiting men
 * moving. Coming within 135 units of man1 after that is a crash, and reaching 230 walks omae out
 * of frame. Each outcome switches to its own state, which ends by moving the timeline. OnFinish,
 * called from outside, grades by the men's WaitingTime and the gauge variable.
 */
using UnityEngine;
using System;

public class KyDrier : KyScriptObject
{
	private KyInputDrag		mInput = new KyInputDrag();
	private KyStateManager	mState = new KyStateManager();
	/// <summary>
	/// Only the part of each drag along this direction is applied, so omae stays on one line.
	/// </summary>
	private Vector3 mDir = new Vector3(-284f, 49f, 0f).normalized;
	private float mElapsedTime = 0;
	private bool mMove = true;
	private bool mCheck = false;
	GameObject mOmae;
	GameObject mMan;

	public KyDrier()
	{
	}

	override protected void Start()
	{
		base.Start();

		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mMan = KyUtil.FindSibling(gameObject, "man1");
		mInput.UsingGetMouseButton = true;

		mState.ChangeState(StateOmaeMove);
	}
	override protected void UpdateCore()
	{
		mState.Execute();
	}

	int StateOmaeMove()
	{
		if (!CommandManager.PreviewMode)
		{
			mInput.Update();
		}

		if (mInput.InputState == KyInputDrag.State.TouchDown)
		{
			mCheck = true;
			// The walk sound starts only for a drag of more than 1 unit, and only when no
			// AudioSource on the audio manager already holds that clip, so copies do not stack.
			if (mInput.DeltaPosition.magnitude > 1)
			{
				bool walkSEtouchCheck = false;
				AudioSource[] audios = KyAudioManager.Instance.GetComponents<AudioSource>();
				foreach (AudioSource audio in audios) {
					if (audio.clip.name.Equals ("se_walk")) {
						walkSEtouchCheck = true;
						break;
					}
				}
				if (walkSEtouchCheck == false) {
					KyAudioManager.Instance.PlayOneShot ("se_walk");
				}
			}
			mOmae.transform.localPosition += Vector3.Project(mInput.DeltaPosition, mDir);
			KyDrierWaitingMen waitingMen = KyUtil.FindSibling(gameObject, "men").GetComponent<KyDrierWaitingMen>();

			if (mOmae.transform.localPosition.x <= -135)
			{
				mElapsedTime = 0;

				KyAudioElement audioDry = KyAudioManager.Instance.AudioElements [0];
				audioDry.Stop (0);
				KyAudioManager.Instance.PlayOneShot ("se_doortrapped");
				// Wall outcome: result 1 if WaitingTime is under 1, otherwise 0.
				if ( waitingMen.WaitingTime < 1 ) {
					CommandManager.SetVariable ("result", 1);
				} else {
					CommandManager.SetVariable ("result", 0 );
				}
				CommandManager.SetVariable ("secret",17);
				mState.ChangeState(StateWallCrash);
				return 0;


			}

			// mMove makes the men's move call happen once.
			if (mOmae.transform.localPosition.x >= 125 && mMove == true)
			{
				mMove = false;
				waitingMen.OnChangeStateToMoveMen();
			}

			if (mOmae.transform.localPosition.x >= 230)
			{
				mState.ChangeState(StateOmaeGoOutSide);
			}

			if (mMove == false)
			{
				// Assigning to a Vector2 drops z, so the distance is measured in the x-y plane
				// only.
				Vector2 Crash = mMan.transform.localPosition - mOmae.transform.localPosition;
				if (Crash.magnitude <= 135)
				{
					waitingMen.OnCrash();

					KyAudioElement audioDry = KyAudioManager.Instance.AudioElements [0];
					audioDry.Stop (0);
					KyAudioManager.Instance.PlayOneShot ("se_doortrapped");
					CommandManager.SetVariable ("result", 0);
					mState.ChangeState(StateCrash);
				}
			}

		}

		// On release after a touch, this stops the first audio element and steps omae's animation
		// to the next index.
		if (mInput.InputState == KyInputDrag.State.TouchUp && mCheck == true)
		{
			mCheck = false;
			KyAudioElement audioDry = KyAudioManager.Instance.AudioElements [0];
			audioDry.Stop (0);
			mOmae.GetComponent<KySpriteAnimation>().AnimationIndex += 1;
		}

		return 0;
	}
	int StateCrash()
	{
		mElapsedTime += DeltaTime;

		// Sequence 0 runs once: it swaps omae for the crashed sprite at the same spot, removes
		// whichever man1hand objects exist, and jumps the timeline. Later frames do nothing.
		if ( mState.Sequence == 0)
		{
			GameObject crashed = CommandManager.CreateKyObject("crashed", "drier/drier_02_05");
			crashed.transform.localPosition = mOmae.transform.localPosition;
			Destroy(mOmae);

			KyUtil.SetVisibleWithChildren(crashed, true);

			GameObject	man1Hand = KyUtil.FindSibling(gameObject, "man1hand");
			if (man1Hand !=null)
			{
				Destroy(man1Hand);
			}
			man1Hand = KyUtil.FindSibling(gameObject, "man1hand2");
			if (man1Hand !=null)
			{
				Destroy(man1Hand);
			}
			man1Hand = KyUtil.FindSibling(gameObject, "man1hand3");
			if (man1Hand !=null)
			{
				Destroy(man1Hand);
			}
				
			mElapsedTime = 0;
			CommandManager.MoveFrame(5200, 0);
			mState.Sequence += 1;
		}
		return 0;
	}

	/// <summary>
	/// Same as StateCrash, without removing the hands.
	/// </summary>
	int StateWallCrash()
	{
		mElapsedTime += DeltaTime;

		if ( mState.Sequence == 0)
		{
			GameObject crashed = CommandManager.CreateKyObject("crashed", "drier/drier_02_05");
			crashed.transform.localPosition = mOmae.transform.localPosition;
			Destroy(mOmae);

			KyUtil.SetVisibleWithChildren(crashed, true);

			mElapsedTime = 0;
			CommandManager.MoveFrame(5200, 0);
			mState.Sequence += 1;
		}
		return 0;
	}

	/// <summary>
	/// Input is no longer read here. Omae walks right at 50 units per second until x reaches 400,
	/// then the state is cleared.
	/// </summary>
	int StateOmaeGoOutSide()
	{
		mOmae.transform.Translate(new Vector3(50, 0, 0)*DeltaTime);
		if (mOmae.transform.localPosition.x >= 400)
		{
			CommandManager.MoveFrame(5000, 1);
			mState.ChangeState(null);
		}
		return 0;
	}

	public void OnFinish()
	{
		KyDrierWaitingMen waitingMen = KyUtil.FindSibling(gameObject, "men").GetComponent<KyDrierWaitingMen>();
		// Result by WaitingTime: under 1 gives 3, 1 to under 3 gives 2, and 3 to under 5 gives 1.
		// At 5 or more, result is left unchanged.
		if (waitingMen.WaitingTime < 1)
		{
			CommandManager.SetVariable("result", 3);
		}
		else if (waitingMen.WaitingTime >= 1 && waitingMen.WaitingTime < 3)
		{
			CommandManager.SetVariable("result", 2);
		}

		else if (waitingMen.WaitingTime >= 3 && waitingMen.WaitingTime < 5)
		{
			CommandManager.SetVariable("result", 1);
		}

		// A zero gauge overrides the grade with result 0 and secret 18.
		if (CommandManager.GetVariable ("gauge") == 0) {
			CommandManager.SetVariable ("result", 0);
			CommandManager.SetVariable ("secret", 18);
		}
		CommandManager.MoveFrame(5200, 0);
	}

}
