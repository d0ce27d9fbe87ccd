/*
 * Runs a smoke-and-reaction scene from one state function driven by a KyStateManager. Every 0.4166
 * seconds of script time a smoke puff is spawned, and its sideways drift follows the public
 * direction value, which SmokeMoveRight and SmokeMoveLeft nudge within -5..5. Each frame the puffs
 * drift and randomly age their sprites, and the newest run of puffs heading toward the watched
 * side (mOmaePos) is counted. A growing count steps the head through three animations, a cough and
 * finally an "omaeMove" variable, while the boy and girl sprites switch to a bobbing laugh pose.
 * InitOmae swaps the watched side, and Counting with CheckResult turns a move tally into "result".
 */
using UnityEngine;

public class KyHomingSmoke : KyScriptObject
{
	public int direction = 5;

	/// <summary>
	/// Next script time at which a puff is emitted. It advances by one interval per emission, so at
	/// most one puff appears per frame, even after a long frame.
	/// </summary>
	float Somke_appear_timing = 0.4166f;
	/// <summary>
	/// Puff data lives in parallel arrays indexed by spawn order. Entries 0..smoke_count-1 are
	/// filled by CreateSmoke.
	/// </summary>
	GameObject[] smoke = new GameObject[100];
	/// <summary>
	/// Vertical drift shared by every puff. It is doubled in the Translate, so puffs rise 80 units
	/// per second.
	/// </summary>
	int yValue = 40;
	int[] xValue = new int[100];
	int[] xDirection = new int[100];
	float[] smoke_change = new float[100];
	int smoke_count = 0;

	GameObject mOmaeHead;
	GameObject mOmaeEffect;
	GameObject mBoy0, mBoy1, mBoyHand, mBoyEffect0, mBoyEffect1;
	GameObject mGirl0, mGirl1, mGirlHand, mGirlEffect0, mGirlEffect1;

	float mTime;
	int TimeSequence = 0;

	/// <summary>
	/// Length of the newest run of matching puffs toward the right or the left. The loop in
	/// StateCheckDir rebuilds it from scratch every frame.
	/// </summary>
	int omaeRight = 0;
	int omaeLeft = 0;

	/// <summary>
	/// Seconds into the current laugh bob cycle. It is exactly 0 only on the first laughing frame
	/// after BackNormalState.
	/// </summary>
	float mLaught = 0.0f;
	bool mIsLaught = false;

	/// <summary>
	/// True while the right side is watched (puff direction above 2, omaeMove +1). False while the
	/// left side is watched (direction below -3, omaeMove -1).
	/// </summary>
	bool mOmaePos = true;

	bool beforeTrueRight = true;
	bool beforeTrueLeft = true;

	int MoveCount = 0;

	protected override void Start()
	{
		base.Start();

		// Initialize
		mOmaeHead = this.gameObject.FindSibling("omaehead");
		mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
		mOmaeEffect = this.gameObject.FindSibling("omaeeffect");
		mBoy0 = this.gameObject.FindSibling("boy0");
		mBoy1 = this.gameObject.FindSibling("boy1");
		mBoyHand = this.gameObject.FindSibling("boyHand");
		mBoyEffect0 = this.gameObject.FindSibling("boyEffect0");
		mBoyEffect1 = this.gameObject.FindSibling("boyEffect1");
		mBoy1.SetVisibleWithChildren(false);
		mBoyHand.SetVisibleWithChildren(false);
		mBoyEffect0.SetVisibleWithChildren(false);
		mBoyEffect1.SetVisibleWithChildren(false);

		mGirl0 = this.gameObject.FindSibling("girl0");
		mGirl1 = this.gameObject.FindSibling("girl1");
		mGirlHand = this.gameObject.FindSibling("girlHand");
		mGirlEffect0 = this.gameObject.FindSibling("girlEffect0");
		mGirlEffect1 = this.gameObject.FindSibling("girlEffect1");
		mGirl1.SetVisibleWithChildren(false);
		mGirlHand.SetVisibleWithChildren(false);
		mGirlEffect0.SetVisibleWithChildren(false);
		mGirlEffect1.SetVisibleWithChildren(false);

		// No other state is ever set, so the whole scene runs inside StateCheckDir each frame.
		mState.ChangeState(StateCheckDir);
	}

	KyStateManager mState = new KyStateManager();

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	int StateCheckDir()
	{
		// Emission example: with DeltaTime 0.1, mTime reaches 0.4166 on the fifth frame. One puff
		// spawns and the threshold moves to 0.8332.
		if(mTime >= Somke_appear_timing)
		{
			Somke_appear_timing += 0.4166f;
			CreateSmoke();
			KyAudioManager.Instance.PlayOneShot("se_popopo");
		}

		for(int i = 0; i < smoke_count; i++)
		{
			// Velocity is (xValue*2, 80) units per second. For example, xValue 40 drifts 80 units
			// right per second while rising.
			smoke[i].transform.Translate((new Vector3(xValue[i] * 2, yValue * 2, 0)) * DeltaTime);

			// Once a puff is 1.666 s old, it has a 50% chance each frame to go from sprite 0 to 1.
			// After 3.333 s it can go from 1 to 2. The else-if allows at most one step per puff
			// per frame.
			if((mTime - smoke_change[i]) > 1.666f && smoke[i].GetComponent<KySpriteAnimation>().AnimationIndex == 0 && RandRange())
			{
				smoke[i].GetComponent<KySpriteAnimation>().AnimationIndex = 1;
			}
			else if((mTime - smoke_change[i]) > 3.333f && smoke[i].GetComponent<KySpriteAnimation>().AnimationIndex == 1  && RandRange())
			{
				smoke[i].GetComponent<KySpriteAnimation>().AnimationIndex = 2;
			}

			// Index 0 can never match (i > 4 fails), so the first iteration always clears the
			// counter. omaeRight therefore ends as the count of consecutive matching puffs that
			// ends at the newest one, ignoring the first five puffs. Example: puffs 5, 6 and 7
			// with directions 3, 4 and 5 give omaeRight 3.
			if(mOmaePos == true)
			{
				if(i > 4 && xDirection[i] > 2)
				{
					if(beforeTrueRight == false)
					{
						omaeRight = 1;
						beforeTrueRight = true;
					}
					else if(beforeTrueRight == true)
					{
						omaeRight++;
					}
				}
				else
				{
					beforeTrueRight = false;
					omaeRight = 0;
				}
			}
			else
			{
				if(i > 4 && xDirection[i] < -3)
				{
					if(beforeTrueLeft == false)
					{
						omaeLeft = 1;
						beforeTrueLeft = true;
					}
					else if(beforeTrueLeft == true)
					{
						omaeLeft++;
					}
				}
				else
				{
					beforeTrueLeft = false;
					omaeLeft = 0;
				}
			}
		}

		// Only one branch runs per frame, so the head advances one stage at a time. A count above
		// 2 shows stage 1 and starts the laugh, above 5 shows stage 2 with a cough, and above 7
		// sets omaeMove every frame it holds. Dropping below 3 resets everything. A count of 3 to
		// 5 while in stage 1 leaves the head unchanged.
		if(mOmaePos == true)
		{
			if(omaeRight > 2 && mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex == 0)
			{
				mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
				mOmaeEffect.SetVisibleWithChildren(true);
				mIsLaught = true;
			}
			else if(omaeRight > 5 && mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex == 1)
			{
				mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				KyAudioManager.Instance.PlayOneShot("se_cough");
			}
			else if(omaeRight > 7 && mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex == 2)
			{
				CommandManager.SetVariable("omaeMove", 1.0f);
			}
			else if(omaeRight < 3)
			{
				mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				mOmaeEffect.SetVisibleWithChildren(false);
				BackNormalState();
			}
		}
		else
		{
			if(omaeLeft > 2 && mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex == 0)
			{
				mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
				mOmaeEffect.SetVisibleWithChildren(true);
				mIsLaught = true;
			}
			else if(omaeLeft > 5 && mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex == 1)
			{
				mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				KyAudioManager.Instance.PlayOneShot("se_cough");
			}
			else if(omaeLeft > 7 && mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex == 2)
			{
				CommandManager.SetVariable("omaeMove", -1.0f);
			}
			else if(omaeLeft < 3)
			{
				mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				mOmaeEffect.SetVisibleWithChildren(false);
				BackNormalState();
			}

		}

		// The laugh cycle lasts about 0.5 s. On the first laughing frame the sprites swap and the
		// sound plays. At 0.333 s the bodies and hands bob by 5 units, and at 0.5 s the effects
		// swap layouts and the cycle restarts. DeltaTime is added after the reset, so mLaught is
		// no longer 0 and the setup branch does not repeat while DeltaTime is positive.
		if(mIsLaught == true)
		{

			if(mLaught == 0)
			{
				mBoy0.SetVisibleWithChildren(false);
				mBoy1.SetVisibleWithChildren(true);
				mBoyHand.SetVisibleWithChildren(true);
				mBoyEffect0.SetVisibleWithChildren(true);
				mBoyEffect1.SetVisibleWithChildren(true);

				mGirl0.SetVisibleWithChildren(false);
				mGirl1.SetVisibleWithChildren(true);
				mGirlHand.SetVisibleWithChildren(true);
				mGirlEffect0.SetVisibleWithChildren(true);
				mGirlEffect1.SetVisibleWithChildren(true);

				KyAudioManager.Instance.PlayOneShot("se_laugh1");
			}
			else if(mLaught >= 0.333f && TimeSequence == 0)
			{
				// The truncated y shows which of the two bob positions is current, and each visit
				// flips to the other one.
				if((int)mBoy1.transform.localPosition.y == -156)
				{
					mBoy1.transform.localPosition = new Vector3(-162, -151, 8);
					mBoyHand.transform.localPosition = new Vector3(-75, -186, 9);

					mGirl1.transform.localPosition = new Vector3(185, -170, 8);
					mGirlHand.transform.localPosition = new Vector3(130, -205, 9);
				}
				else
				{
					mBoy1.transform.localPosition = new Vector3(-162, -156, 8);
					mBoyHand.transform.localPosition = new Vector3(-75, -191, 9);

					mGirl1.transform.localPosition = new Vector3(185, -175, 8);
					mGirlHand.transform.localPosition = new Vector3(130, -210, 9);
				}
				TimeSequence++;
			}
			else if(mLaught >= 0.500f && TimeSequence == 1)
			{
				if((int)mBoyEffect0.transform.localPosition.y == -40)
				{
					mBoyEffect0.transform.localPosition = new Vector3(-161, -38, 7);
					mBoyEffect1.transform.localPosition = new Vector3(-73, -107, 7);

					mGirlEffect0.transform.localPosition = new Vector3(172, -92, 7);
					mGirlEffect1.transform.localPosition = new Vector3(118, -149, 7);
				}
				else
				{
					mBoyEffect0.transform.localPosition = new Vector3(-195, -40, 7);
					mBoyEffect1.transform.localPosition = new Vector3(-100, -80, 7);
					
					mGirlEffect0.transform.localPosition = new Vector3(208, -75, 7);
					mGirlEffect1.transform.localPosition = new Vector3(128, -123, 7);
				}
				TimeSequence = 0;
				mLaught = 0.0f;
			}
	
			mLaught += DeltaTime;
		}

		// Time advances last, so this frame's emission and aging checks use the time from before
		// the frame.
		mTime += DeltaTime;

		return 0;
	}

	/// <summary>
	/// Appends a puff at the next free slot. Its drift and spawn direction are fixed here, so later
	/// direction changes affect only new puffs.
	/// </summary>
	void CreateSmoke()
	{
		smoke[smoke_count] = CommandManager.CreateKyObject("smoke", "homingsmoke/smoke");

		smoke[smoke_count].transform.localPosition = new Vector3(20, 30, 3);

		smoke[smoke_count].GetComponent<KySpriteAnimation>().AnimationIndex = 0;

		// The cast truncates toward zero, giving jitter of -9..9. With direction 5, xValue lands
		// in 31..49; with direction 0, it lands in -9..9.
		xValue[smoke_count] = direction * 8 - (int)Random.Range(-10f ,10f);
		xDirection[smoke_count] = direction;

		DebugUtil.Log("Direction is : " + direction);

		smoke_change[smoke_count] = mTime;

		smoke_count++;
	} 

	void EvalSmoke()
	{

	}

	/// <summary>
	/// Returns true for roughly half of all calls, whenever the uniform value in -1..1 is above
	/// zero.
	/// </summary>
	public bool RandRange()
	{
		float randnumber = Random.Range(-1.000f, 1.000f);

		if (randnumber > 0.000f)
		{
			return true;
		}
		else
		{
			return false;
		}
	}	

	/// <summary>
	/// Resets the head and crowd to their idle look, then flips the watched side. The counters
	/// rebuild from the puffs on the next frame.
	/// </summary>
	public void InitOmae()
	{
		mOmaeHead.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
		mOmaeEffect.SetVisibleWithChildren(false);
		BackNormalState();
		if(mOmaePos == true)	mOmaePos = false;
		else					mOmaePos = true;
	}


	public void SmokeMoveRight()
	{
		// Steps only while direction is -5..4, so it never goes above 5. SmokeMoveLeft mirrors
		// this with a floor of -5.
		if(direction > -6 && direction < 5)
			direction++;
	}

	public void SmokeMoveLeft()
	{
		if(direction < 6 && direction > -5)
			direction--;
	}
	
	/// <summary>
	/// Restores the idle boy and girl sprites and clears the laugh flag and timer, so the next
	/// reaction starts a fresh cycle with its setup frame.
	/// </summary>
	void BackNormalState()
	{
		mBoy0.SetVisibleWithChildren(true);
		mBoy1.SetVisibleWithChildren(false);
		mBoyHand.SetVisibleWithChildren(false);
		mBoyEffect0.SetVisibleWithChildren(false);
		mBoyEffect1.SetVisibleWithChildren(false);

		mGirl0.SetVisibleWithChildren(true);
		mGirl1.SetVisibleWithChildren(false);
		mGirlHand.SetVisibleWithChildren(false);
		mGirlEffect0.SetVisibleWithChildren(false);
		mGirlEffect1.SetVisibleWithChildren(false);

		mIsLaught = false;
		mLaught = 0.0f;
	}

	public void Counting()
	{
		MoveCount++;
	}

	/// <summary>
	/// Maps the tally straight to result 0, 1 or 2. Three or more moves all give 3.
	/// </summary>
	public void CheckResult()
	{
		if(MoveCount == 0)
		{
			CommandManager.SetVariable("result", 0);
		}
		else if(MoveCount == 1)
		{
			CommandManager.SetVariable("result", 1);
		}
		else if(MoveCount == 2)
		{
			CommandManager.SetVariable("result", 2);
		}
		else if(MoveCount >= 3)
		{
			CommandManager.SetVariable("result", 3);
		}
	}
}
