/*
 * Drives a scene whose outcome is set through public callbacks. Start caches the first audio
 * element, notes Yomanai mode and starts StateStart, which only accumulates mElapsedTime.
 * OnJumpOmae switches to StateOmaeJump, a timed chain of jumps, a rain shower and a swapped sprite
 * that ends by setting "result" and jumping to frame 8000. OnFinish instead scores the scene from
 * four event counters, the "scene" variable and mElapsedTime, OnMoveDown shows a randomly placed
 * sprite, and OnMoveRight clears the state.
 */
using UnityEngine;

public class KyTotoro : KyScriptObject
{
	private float mElapsedTime;
	private KyStateManager mState = new KyStateManager();
	private GameObject mOmaeBody;
	private GameObject mRightArm;
	private GameObject mShower;
	private GameObject mFace;
	private int mLeftEvent1;
	private int mDownEvent1;
	private int mLeftEvent2;
	private int mDownEvent2;
	private bool isYomanaiMode;
	/// <summary>
	/// Audio element 0, used for the looping rain sound.
	/// </summary>
	private KyAudioElement elem;

	protected override void Start()
	{
		base.Start();
		elem = KyAudioManager.Instance.AudioElements[0];
		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			isYomanaiMode = true;
		}
		mElapsedTime = 0f;
		mState.ChangeState(StateStart);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// Idle state: counts the seconds that OnFinish compares against 1 and 3.
	/// </summary>
	private int StateStart()
	{
		mElapsedTime += this.DeltaTime;
		return 0;
	}

	/// <summary>
	/// Timed chain, each step resetting mElapsedTime: body and arm jump, 0.4 s later kano0 and
	/// busstop jump, 2 s later the rain starts with shower and face objects, 3 s later they go, and
	/// 2 s after that the result is set.
	/// </summary>
	private int StateOmaeJump()
	{
		mElapsedTime += this.DeltaTime;
		if (mState.Sequence == 0)
		{
			// Jump tweeners are added fresh here; each jumps 30 units over 0.2 s.
			KyJumpTweener bodyJump = mOmaeBody.AddComponent<KyJumpTweener>();
			bodyJump.JumpHeight = 30f;
			bodyJump.JumpTime = 0.2f;
			KyJumpTweener armJump = mRightArm.AddComponent<KyJumpTweener>();
			armJump.JumpHeight = 30f;
			armJump.JumpTime = 0.2f;
			bodyJump.Jump();
			armJump.Jump();
			mElapsedTime = 0f;
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (mElapsedTime >= 0.4f)
			{
				GameObject kano = KyUtil.FindSibling(base.gameObject, "kano0");
				KyJumpTweener kanoJump = kano.AddComponent<KyJumpTweener>();
				kanoJump.JumpHeight = 30f;
				kanoJump.JumpTime = 0.2f;
				GameObject busStop = KyUtil.FindSibling(base.gameObject, "busstop");
				KyJumpTweener busStopJump = busStop.AddComponent<KyJumpTweener>();
				busStopJump.JumpHeight = 30f;
				busStopJump.JumpTime = 0.2f;
				kanoJump.Jump();
				busStopJump.Jump();
				mElapsedTime = 0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
		{
			if (mElapsedTime >= 2f)
			{
				// Loops se_rain2 until Sequence 3 stops the element.
				elem.Play("se_rain2", true, 1f, 1f, 1f);
				mShower = CommandManager.CreateKyObject("shower", "totoro/shower");
				mShower.transform.localPosition = new Vector3(0f, 0f, 5f);
				KyUtil.SetVisibleWithChildren(mShower, true);
				mFace = CommandManager.CreateKyObject("face", "totoro/totoro_03_06");
				mFace.transform.localPosition = new Vector3(-35f, 81f, 7f);
				KyUtil.SetVisibleWithChildren(mFace, true);
				// kano0 is replaced by a new object, kano0_, created from another resource.
				Destroy(KyUtil.FindSibling(base.gameObject, "kano0"));
				GameObject newKano = CommandManager.CreateKyObject("kano0_", "totoro/totoro_04_02");
				newKano.transform.localPosition = new Vector3(46f, -25f, 8f);
				KyUtil.SetVisibleWithChildren(newKano, true);
				mElapsedTime = 0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 3)
		{
			if (mElapsedTime >= 3f)
			{
				elem.Stop(0f);
				Destroy(mShower);
				Destroy(mFace);
				mElapsedTime = 0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 4 && mElapsedTime >= 2f)
		{
			CommandManager.SetVariable("secret", 60f);
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 3f);
			}
			else
			{
				CommandManager.SetVariable("result", 0f);
			}
			CommandManager.MoveFrame(8000, 9);
			mState.ChangeState(null);
		}
		return 0;
	}

	/// <summary>
	/// Scores the scene into "result" from the counters leftevent1, downevent1, leftevent2,
	/// downevent2 and the "scene" variable. The checks are separate ifs, so where two match the
	/// later write stands; if scene is neither 1 nor 2, result is left as it was.
	/// </summary>
	public void OnFinish()
	{
		mLeftEvent1 = (int)CommandManager.GetVariable("leftevent1");
		mDownEvent1 = (int)CommandManager.GetVariable("downevent1");
		mLeftEvent2 = (int)CommandManager.GetVariable("leftevent2");
		mDownEvent2 = (int)CommandManager.GetVariable("downevent2");
		// Scene 2 with no events: outside Yomanai, 0.5 s gives 3, 2 s gives 2 and 4 s gives 1;
		// Yomanai gives 0 in all three time ranges.
		if (mLeftEvent1 == 0 && mLeftEvent2 == 0 && mDownEvent1 == 0 && mDownEvent2 == 0 && CommandManager.GetVariable("scene") == 2f && mElapsedTime < 1f)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 0f);
			}
			else
			{
				CommandManager.SetVariable("result", 3f);
			}
		}
		if (mLeftEvent1 == 0 && mLeftEvent2 == 0 && mDownEvent1 == 0 && mDownEvent2 == 0 && CommandManager.GetVariable("scene") == 2f && mElapsedTime >= 1f && mElapsedTime < 3f)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 0f);
			}
			else
			{
				CommandManager.SetVariable("result", 2f);
			}
		}
		if (mLeftEvent1 == 0 && mLeftEvent2 == 0 && mDownEvent1 == 0 && mDownEvent2 == 0 && CommandManager.GetVariable("scene") == 2f && mElapsedTime >= 3f)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 0f);
			}
			else
			{
				CommandManager.SetVariable("result", 1f);
			}
		}
		// Scene 2 with only first-phase events (leftevent2 and downevent2 both 0) gives 1, or 2 in
		// Yomanai; left and down give the same score.
		if (mLeftEvent1 > 0 && mLeftEvent2 == 0 && mDownEvent2 == 0 && CommandManager.GetVariable("scene") == 2f)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 2f);
			}
			else
			{
				CommandManager.SetVariable("result", 1f);
			}
		}
		if (mDownEvent1 > 0 && mLeftEvent2 == 0 && mDownEvent2 == 0 && CommandManager.GetVariable("scene") == 2f)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 2f);
			}
			else
			{
				CommandManager.SetVariable("result", 1f);
			}
		}
		// Scene 1 ignores the second-phase counters: Yomanai gives 3 if any first-phase event
		// happened and 1 if none, other modes give 0.
		if (CommandManager.GetVariable("scene") == 1f)
		{
			if (isYomanaiMode)
			{
				if (mLeftEvent1 > 0 || mDownEvent1 > 0)
				{
					CommandManager.SetVariable("result", 3f);
				}
				else
				{
					CommandManager.SetVariable("result", 1f);
				}
			}
			else
			{
				CommandManager.SetVariable("result", 0f);
			}
		}
		if (mLeftEvent2 == 1 && CommandManager.GetVariable("scene") == 2f)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 3f);
			}
			else
			{
				CommandManager.SetVariable("result", 0f);
			}
		}
		// A second-phase event in scene 2 gives 0, or 3 in Yomanai; leftevent2 counts only when
		// exactly 1, downevent2 only while leftevent2 is 0. Example: leftevent1 2 and downevent2 1
		// fail the first-phase checks and land here.
		if (mDownEvent2 > 0 && mLeftEvent2 == 0 && CommandManager.GetVariable("scene") == 2f)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 3f);
			}
			else
			{
				CommandManager.SetVariable("result", 0f);
			}
		}
	}

	/// <summary>
	/// StateOmaeJump uses these two references and is entered only through here.
	/// </summary>
	public void OnJumpOmae()
	{
		mOmaeBody = KyUtil.FindSibling(base.gameObject, "omaebody");
		mRightArm = KyUtil.FindSibling(base.gameObject, "omaerightarm");
		mState.ChangeState(StateOmaeJump);
	}

	/// <summary>
	/// Shows tok1 in scene 1 or tok2 in scene 2 at a new random position on each call, e.g. tok2
	/// anywhere in x 90 to 160 and y 155 to 170; other scene values do nothing.
	/// </summary>
	public void OnMoveDown()
	{
		if (CommandManager.GetVariable("scene") == 1f)
		{
			GameObject tok1 = KyUtil.FindSibling(base.gameObject, "tok1");
			tok1.transform.localPosition = new Vector3(Random.Range(40f, 60f), Random.Range(95f, 105f), 3f);
			KyUtil.SetVisibleWithChildren(tok1, true);
		}
		else if (CommandManager.GetVariable("scene") == 2f)
		{
			GameObject tok2 = KyUtil.FindSibling(base.gameObject, "tok2");
			tok2.transform.localPosition = new Vector3(Random.Range(90f, 160f), Random.Range(155f, 170f), 3f);
			KyUtil.SetVisibleWithChildren(tok2, true);
		}
	}

	/// <summary>
	/// Replaces the running state with none, the same call the jump chain uses to end.
	/// </summary>
	public void OnMoveRight()
	{
		mState.ChangeState(null);
	}
}
