/*
 * Plays a timed scene as a state machine: after a delay it spawns and swaps several groups of
 * sprite frames, swaps the hito face, then loops arm animations. Each frame StateCheckDir also
 * polls the "state" script variable. Once the arm phase has begun, values 0, 1 and 2 restart the
 * arms, show another body, or hide everything and call MoveFrame. HitoOut and OmaeGoRight record
 * time stamps from the running total timer, and ConfirmSecret sets a flag. MakeResult turns these
 * into the "result" and "secret" script variables.
 */
using UnityEngine;

public class KyPassageside : KyScriptObject
{
	/// <summary>
	/// Each group holds three frames created during Sequence 1; entries stay null until their step
	/// runs. mHitoFace holds two faces.
	/// </summary>
	private GameObject[]	mAse1 = new GameObject[3];
	private GameObject[]	mAse2 = new GameObject[3];
	private GameObject[]	mAse3 = new GameObject[3];
	private GameObject[]	mAse4 = new GameObject[3];
	private GameObject[]	mAse5 = new GameObject[3];
	private GameObject[]	mHitoBody = new GameObject[3];
	private GameObject[]	mHitoArm = new GameObject[3];
	private GameObject[]	mHitoFace = new GameObject[2];

	/// <summary>
	/// Becomes 1 at the end of Sequence 2 and is never cleared. Until then the "state" variable is
	/// read but not acted on.
	/// </summary>
	private int				actionStart;

	/// <summary>
	/// mElapsedTime is reset at each step and drives the per-step timings. mTotalElapsedTime only
	/// grows and is the clock for all recorded time stamps.
	/// </summary>
	private float			mElapsedTime;
	private float			mTotalElapsedTime;

	private bool OmaeSecretFlag;

	private int xState;

	private KyAudioElement	elem;

	/// <summary>
	/// Zero means the matching call has not happened yet, since both hold values of
	/// mTotalElapsedTime.
	/// </summary>
	private float			HitoOutTime;
	private float			OmaeStepAsideTime;

	private float			BeginResultCheckTimer;

	private KyStateManager	mState = new KyStateManager();

	/// <summary>
	/// Counts steps inside one sequence. The else-if chains let at most one step fire per frame, so
	/// steps run in order even when several timings have passed.
	/// </summary>
	private int				mSubSequence = 0;

	private bool			isYomanaiMode;

	protected override void Start()
	{
		base.Start();
		
		elem = KyAudioManager.Instance.AudioElements[0];

		for (int i = 0; i < 3; ++i)
		{
			// Arm names count from 1 and body names from 0, so mHitoArm[0] is "hito_arm1" while
			// mHitoBody[0] is "hito_body0".
			mHitoArm[i] = KyUtil.FindSibling(gameObject, "hito_arm" + (i + 1));
			mHitoBody[i] = KyUtil.FindSibling(gameObject, "hito_body" + i);
		}

		mHitoFace[0] = KyUtil.FindSibling(gameObject, "hito_face0");
		mHitoFace[1] = KyUtil.FindSibling(gameObject, "hito_face1");

		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			isYomanaiMode = true;
		}

		elem.Play("bgm_e_bullettrain", true, 1.0f, 1.0f, 1.0f);

		// UpdateCore runs the current state every frame, so all per-frame work happens in
		// StateCheckDir.
		mState.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}
		
	int StateCheckDir()
	{
		mElapsedTime += DeltaTime;
		mTotalElapsedTime += DeltaTime;

		// Read every frame. Each branch below writes -1 back, so a value set by a script command
		// acts only once.
		xState = (int) CommandManager.GetVariable("state");


		// Value 0 restarts the arm loop at Sequence 3 with body 1 and the resting arm shown.
		// mElapsedTime is not reset, so if more than 0.6 s has passed in the current step,
		// Sequence 3 moves on to 4 in this same frame.
		if (actionStart == 1 && xState == 0)
		{
			mState.Sequence = 3;

			KyUtil.SetVisibleWithChildren(mHitoBody[2], false);
			KyUtil.SetVisibleWithChildren(mHitoBody[1], true);
			KyUtil.SetVisibleWithChildren(mHitoArm[0], true);


			CommandManager.SetVariable("state", -1);
		}
		else if (actionStart == 1 && xState == 1)
		{
			// No branch below handles Sequence 100, so after value 1 only the timers keep
			// advancing and body 2 stays shown.
			mState.Sequence = 100;

			KyUtil.SetVisibleWithChildren(mHitoFace[1], false);
			KyUtil.SetVisibleWithChildren(mHitoBody[0], false);
			KyUtil.SetVisibleWithChildren(mHitoArm[0], false);
			KyUtil.SetVisibleWithChildren(mHitoArm[1], false);
			KyUtil.SetVisibleWithChildren(mHitoArm[2], false);
			KyUtil.SetVisibleWithChildren(mHitoBody[1], false);
			KyUtil.SetVisibleWithChildren(mHitoBody[2], true);



			CommandManager.SetVariable("state", -1);
		}
		else if (actionStart == 1 && xState == 2) 
		{

			// Value 2 hides every hito part, clears the state machine and calls MoveFrame(6200,
			// 1). Returning here skips the sequence code for this frame.
			KyUtil.SetVisibleWithChildren(mHitoFace[1], false);
			KyUtil.SetVisibleWithChildren(mHitoBody[0], false);
			KyUtil.SetVisibleWithChildren(mHitoArm[0], false);
			KyUtil.SetVisibleWithChildren(mHitoArm[1], false);
			KyUtil.SetVisibleWithChildren(mHitoArm[2], false);
			KyUtil.SetVisibleWithChildren(mHitoBody[1], false);
			KyUtil.SetVisibleWithChildren(mHitoBody[2], false);
		
			CommandManager.SetVariable("state", -1);
			mState.ChangeState(null);

			CommandManager.MoveFrame(6200, 1);
			return 0;
		}





		// Sequence 0 waits 2.5 s before any frame is spawned.
		if (mState.Sequence == 0)
		{
			if (mElapsedTime > 2.5f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
				mSubSequence = 0;
			}
		}
		else if (mState.Sequence == 1)
		{
			// Steps 0 to 5 fire at 0, 0.15, 0.30, 0.45, 0.60 and 0.75 s. Each creates the next
			// frame of some groups at fixed positions and hides the frames it replaces.
			if (mSubSequence == 0)
			{
				mAse3[0] = CommandManager.CreateKyObject("ase3_1", "passageside/passageside_06_11");
				mAse3[0].transform.localPosition = new Vector3(-90, 104, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse3[0], true);
				mSubSequence++;
			}
			else if (mSubSequence == 1 && mElapsedTime > 0.15f)
			{
				mAse1[0] = CommandManager.CreateKyObject("ase1_1", "passageside/passageside_06_11");
				mAse1[0].transform.localPosition = new Vector3(-59, 152, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse1[0], true);
				mSubSequence++;
			}
			else if (mSubSequence == 2 && mElapsedTime > 0.30f)
			{
				mAse2[0] = CommandManager.CreateKyObject("ase2_1", "passageside/passageside_06_21");
				mAse2[0].transform.localPosition = new Vector3(-14, 132.5f, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse2[0], true);
				mAse4[0] = CommandManager.CreateKyObject("ase4_1", "passageside/passageside_06_11");
				mAse4[0].transform.localPosition = new Vector3(-8, 101, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse4[0], true);
				mAse5[0] = CommandManager.CreateKyObject("ase5_1", "passageside/passageside_06_11");
				mAse5[0].transform.localPosition = new Vector3(-30.5f, 88, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse5[0], true);
				mSubSequence++;
			}
			else if (mSubSequence == 3 && mElapsedTime > 0.45f)
			{
				KyUtil.SetVisibleWithChildren(mAse2[0], false);
				KyUtil.SetVisibleWithChildren(mAse5[0], false);
				mAse2[1] = CommandManager.CreateKyObject("ase2_2", "passageside/passageside_06_22");
				mAse2[1].transform.localPosition = new Vector3(-14, 132.5f, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse2[1], true);
				mAse5[1] = CommandManager.CreateKyObject("ase5_2", "passageside/passageside_06_12");
				mAse5[1].transform.localPosition = new Vector3(-30.5f, 88, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse5[1], true);
				mSubSequence++;
			}
			else if (mSubSequence == 4 && mElapsedTime > 0.60f)
			{
				KyUtil.SetVisibleWithChildren(mAse2[1], false);
				KyUtil.SetVisibleWithChildren(mAse5[1], false);
				KyUtil.SetVisibleWithChildren(mAse1[0], false);
				KyUtil.SetVisibleWithChildren(mAse3[0], false);
				KyUtil.SetVisibleWithChildren(mAse4[0], false);
				mAse2[2] = CommandManager.CreateKyObject("ase2_3", "passageside/passageside_06_23");
				mAse2[2].transform.localPosition = new Vector3(-14, 132.5f, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse2[2], true);
				mAse5[2] = CommandManager.CreateKyObject("ase5_3", "passageside/passageside_06_13");
				mAse5[2].transform.localPosition = new Vector3(-30.5f, 88, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse5[2], true);
				mAse1[1] = CommandManager.CreateKyObject("ase1_2", "passageside/passageside_06_12");
				mAse1[1].transform.localPosition = new Vector3(-59, 152, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse1[1], true);
				mAse3[1] = CommandManager.CreateKyObject("ase3_2", "passageside/passageside_06_12");
				mAse3[1].transform.localPosition = new Vector3(-90, 104, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse3[1], true);
				mAse4[1] = CommandManager.CreateKyObject("ase4_2", "passageside/passageside_06_12");
				mAse4[1].transform.localPosition = new Vector3(-8, 101, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse4[1], true);
				mSubSequence++;
			}
			else if (mSubSequence == 5 && mElapsedTime > 0.75f)
			{
				KyUtil.SetVisibleWithChildren(mAse1[1], false);
				KyUtil.SetVisibleWithChildren(mAse3[1], false);
				KyUtil.SetVisibleWithChildren(mAse4[1], false);
				mAse1[2] = CommandManager.CreateKyObject("ase1_3", "passageside/passageside_06_13");
				mAse1[2].transform.localPosition = new Vector3(-59, 152, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse1[2], true);
				mAse3[2] = CommandManager.CreateKyObject("ase3_3", "passageside/passageside_06_13");
				mAse3[2].transform.localPosition = new Vector3(-90, 104, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse3[2], true);
				mAse4[2] = CommandManager.CreateKyObject("ase4_3", "passageside/passageside_06_13");
				mAse4[2].transform.localPosition = new Vector3(-8, 101, 7.5f);
				KyUtil.SetVisibleWithChildren(mAse4[2], true);
				mSubSequence++;
			}
			else if (mElapsedTime > 0.9f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
				mSubSequence = 0;
			}
		}
		else if (mState.Sequence == 2)
		{
			// The first step hides the last frame of every group and shows face 1 instead of face
			// 0.
			if (mSubSequence == 0)
			{
				KyUtil.SetVisibleWithChildren(mAse1[2], false);
				KyUtil.SetVisibleWithChildren(mAse2[2], false);
				KyUtil.SetVisibleWithChildren(mAse3[2], false);
				KyUtil.SetVisibleWithChildren(mAse4[2], false);
				KyUtil.SetVisibleWithChildren(mAse5[2], false);
				KyUtil.SetVisibleWithChildren(mHitoFace[0], false);
				KyUtil.SetVisibleWithChildren(mHitoFace[1], true);


				mSubSequence++;
			}
			else if (mElapsedTime > 1.5f)
			{
				// If "state" already holds 1 or 2, body 1 is not shown here. The check at the top
				// of the next frame then handles that value, since actionStart is now 1.
				if (xState < 1)
				{
					KyUtil.SetVisibleWithChildren(mHitoFace[1], false);
					KyUtil.SetVisibleWithChildren(mHitoBody[0], false);
					KyUtil.SetVisibleWithChildren(mHitoBody[1], true);
					KyUtil.SetVisibleWithChildren(mHitoArm[0], true);
				}
				actionStart = 1;

				// Taken when the arm phase begins, about 4.9 s into the scene (2.5 + 0.9 + 1.5 s,
				// plus frame overshoot). MakeResult measures OmaeStepAsideTime against it.
				BeginResultCheckTimer = mTotalElapsedTime;

				mElapsedTime = 0;
				mState.Sequence++;	


			}
		}
		else if (mState.Sequence == 3)
		{
			// Sequence 3 pauses 0.6 s before the first arm swing.
			if (mElapsedTime > 0.6f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
				mSubSequence = 0;
			}
		}
		else if (mState.Sequence == 4)
		{
			// Alternates mHitoArm[1] and mHitoArm[2] every 0.2 s, then rests on mHitoArm[0] at 0.8
			// s. mSubSequence is left at 4, so Sequence 5 resets it before Sequence 6 starts.
			if (mSubSequence == 0)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[0], false); 
				KyUtil.SetVisibleWithChildren(mHitoArm[1], true);

				mSubSequence++;
			}
			else if (mSubSequence == 1 && mElapsedTime > 0.20f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[1], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[2], true);
				mSubSequence++;
			}
			else if (mSubSequence == 2 && mElapsedTime > 0.4f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[2], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[1], true);
				mSubSequence++;
			}
			else if (mSubSequence == 3 && mElapsedTime > 0.6f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[1], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[2], true);
				mSubSequence++;
			}
			else if (mSubSequence == 4 && mElapsedTime > 0.8f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[2], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[0], true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 5)
		{
			// Sequence 5 is a 1.5 s rest. It also zeroes mSubSequence for the next swing.
			if (mElapsedTime > 1.5f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
				mSubSequence = 0;
			}
		}
		else if (mState.Sequence == 6)
		{
			// Same alternation as Sequence 4 but with six swaps over 1.2 s. It ends with
			// mSubSequence at 6, which Sequence 7 resets.
			if (mSubSequence == 0)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[0], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[1], true);

				mSubSequence++;
			}
			else if (mSubSequence == 1 && mElapsedTime > 0.20f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[1], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[2], true);
				mSubSequence++;
			}
			else if (mSubSequence == 2 && mElapsedTime > 0.4f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[2], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[1], true);
				mSubSequence++;
			}
			else if (mSubSequence == 3 && mElapsedTime > 0.6f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[1], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[2], true);
				mSubSequence++;
			}
			else if (mSubSequence == 4 && mElapsedTime > 0.8f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[2], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[1], true);
				mSubSequence++;
			}
			else if (mSubSequence == 5 && mElapsedTime > 1.0f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[1], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[2], true);
				mSubSequence++;
			}
			else if (mSubSequence == 6 && mElapsedTime > 1.2f)
			{
				KyUtil.SetVisibleWithChildren(mHitoArm[2], false);
				KyUtil.SetVisibleWithChildren(mHitoArm[0], true);
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 7)
		{
			// After 3 s it returns to Sequence 4, so Sequences 4 to 7 loop until a "state" value
			// interrupts them.
			if (mElapsedTime > 3.0f)
			{
				mElapsedTime = 0;
				mState.Sequence = 4;
				mSubSequence = 0;
			}
		}

		return 0;
	}

	public void MakeResult()
	{
		DebugUtil.Log("HitoOutTime : " + HitoOutTime);
		DebugUtil.Log("OmaeStepAsideTime : " + OmaeStepAsideTime);
		DebugUtil.Log("BeginResultCheckTimer : " + BeginResultCheckTimer);

		// With HitoOut recorded, a step aside stamped before BeginResultCheckTimer gives HitoLeft.
		// An OmaeGoRight never made leaves 0, which counts as earlier once that timer is set.
		if (HitoOutTime != 0)
		{
			if (OmaeStepAsideTime < BeginResultCheckTimer)
			{
				CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HitoLeft);
			}
			else if (isYomanaiMode == true)
			{
				CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeft);
			}
			else if (OmaeStepAsideTime - BeginResultCheckTimer < 2.0f)
			{
				CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeftHitoRight);
			}
			else if (OmaeStepAsideTime - BeginResultCheckTimer < 4.0f)
			{
				CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersStraight);
			}
			else
			{
				CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HitoLeft);
			}
		}
		else
		{
			// Without HitoOut the result depends only on the mode. "secret" 44 is written only if
			// ConfirmSecret was called after any ConfirmSecret_false.
			if (isYomanaiMode == true)
			{
				CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeftHitoRight);
			}
			else
			{
				CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeft);
			}
			if (OmaeSecretFlag == true)
			{
				CommandManager.SetVariable("secret", 44);
			}
		}
	}

	public void HitoOut()
	{
		// Each call overwrites the stamp, so only the latest counts. A call at total time 0 would
		// look the same as no call to MakeResult.
		HitoOutTime = mTotalElapsedTime;
	}

	public void OmaeGoRight()
	{
		// Compared in MakeResult against BeginResultCheckTimer; an equal stamp does not count as
		// earlier.
		OmaeStepAsideTime = mTotalElapsedTime;
	}

	public void ConfirmSecret()
	{
		OmaeSecretFlag = true;
	}

	public void ConfirmSecret_false()
	{
		OmaeSecretFlag = false;
	}
}
