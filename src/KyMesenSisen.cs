/*
 * Moves this object's local position toward GoalPosition each frame and adds the frame time to a
 * counter for each of five rectangles that contain it. A touch-down replays a sound effect once
 * per press. OnJudge stops movement and timing. It then writes the "result" and sometimes the
 * "secret" script variables through the parent's KyGameEngine, chosen by which counters reached
 * Threshold.
 */
using UnityEngine;

public class KyMesenSisen : MonoBehaviour
{
	public Vector3	GoalPosition = new Vector3(0, 0, 0);

	/// <summary>
	/// Rect(x, y, width, height) in local units; Contains checks only x and y, so the z of -1 set
	/// during movement has no effect. RangeMine spans x -58 to 45 and y -232 to -182, and 050 is
	/// plain decimal 50.
	/// </summary>
	public Rect		RangeMine = new Rect(-58, -232, 103, 050);
	public Rect		RangeHers = new Rect(-62, -163, 110, 052);
	public Rect		RangeBreast = new Rect(-104, +015, 200, 080);
	public Rect		RangeTop = new Rect(-140, +096, 270, 100);
	public Rect		RangeBottom = new Rect(-143, -110, 275, 124);

	/// <summary>
	/// Speed is in units per second because each step is scaled by KyScriptTime.DeltaTime.
	/// Threshold is the number of seconds a rectangle must accumulate before OnJudge counts it.
	/// </summary>
	public float	Speed = 4.0f;
	public float	Threshold = 7.0f;

	private float	mTotalTimeMine;
	private float	mTotalTimeHers;
	private float	mTotalTimeBreast;
	private float	mTotalTimeTop;
	private float	mTotalTimeBottom;

	private KyGameEngine	mEngine;

	private bool	mIsPlaying = true;

	/// <summary>
	/// True while no touch is held. It drops on TouchDown and comes back only on TouchUp, so a held
	/// touch plays the sound once.
	/// </summary>
	private bool	mCheck = true;

	private KyInputDrag mInput = new KyInputDrag();

	private void		Start()
	{
		if (transform.parent != null)
		{
			// Without a parent KyGameEngine, mEngine stays null and OnJudge returns at once.
			mEngine = transform.parent.GetComponent<KyGameEngine>();
		}

		KyAudioManager.Instance.PlayOneShot("se_move10");
		mIsPlaying = true;
	}

	private void		Update()
	{
		// A zero delta, as when script time is paused, skips input, movement and timing for that
		// frame.
		if (KyScriptTime.DeltaTime == 0)
		{
			return;
		}

		if (mIsPlaying)
		{
			mInput.Update();
			if (mCheck && mInput.InputState == KyInputDrag.State.TouchDown)
			{
				mCheck = false;
				if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
				{
					Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
				}
				KyAudioManager.Instance.PlayOneShot("se_move10");
			}
			if (mCheck == false && mInput.InputState == KyInputDrag.State.TouchUp)
			{
				mCheck = true;
			}

			// Movement stops within 3 units of GoalPosition. At Speed 4 and a 1/60 s frame, each
			// step is about 0.067 units, so the object comes to rest near the goal.
			if ((GoalPosition - transform.localPosition).magnitude > 3.0f)
			{
				Vector3	v = (GoalPosition - transform.localPosition).normalized;
				transform.localPosition += v * (Speed * KyScriptTime.DeltaTime);
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1);
			}

			// Each counter grows only while the point is inside; resting 7 s in RangeTop makes its
			// total meet the default Threshold of 7.
			if (RangeMine.Contains(transform.localPosition))
			{
				mTotalTimeMine += KyScriptTime.DeltaTime;
			}

			if (RangeHers.Contains(transform.localPosition))
			{
				mTotalTimeHers += KyScriptTime.DeltaTime;
			}

			if (RangeBreast.Contains(transform.localPosition))
			{
				mTotalTimeBreast += KyScriptTime.DeltaTime;
			}

			if (RangeTop.Contains(transform.localPosition))
			{
				mTotalTimeTop += KyScriptTime.DeltaTime;
			}

			if (RangeBottom.Contains(transform.localPosition))
			{
				mTotalTimeBottom += KyScriptTime.DeltaTime;
			}
		}
	}

	protected void		OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		GizmosUtil.DrawRect(RangeMine);
		GizmosUtil.DrawRect(RangeHers);
		GizmosUtil.DrawRect(RangeBreast);
		GizmosUtil.DrawRect(RangeTop);
		GizmosUtil.DrawRect(RangeBottom);
	}

	public void			OnJudge()
	{
		if (mEngine == null)
		{
			return;
		}

		// Clearing mIsPlaying freezes position and all counters, so the totals judged here no
		// longer change.
		mIsPlaying = false;
		if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
		{
			Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
		}

		// Later SetVariable calls overwrite "result", so the order of the checks sets priority.
		// Here Top beats Breast, then Bottom, Mine and Hers, and none reached gives HersLeft.
		// "secret" 14 stays set when Mine is reached, even if its result is overwritten.
		if (mEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			if (mTotalTimeHers >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeftHitoRight);
			}

			if (mTotalTimeMine >= Threshold)
			{
				mEngine.CommandManager.SetVariable("secret", 14);
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HitoLeft);
			}

			if (mTotalTimeBottom >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HitoLeft);
			}

			if (mTotalTimeBreast >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeft);
			}

			if (mTotalTimeTop >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeft);
			}

			if (mTotalTimeMine < Threshold && mTotalTimeHers < Threshold && mTotalTimeBreast < Threshold && mTotalTimeTop < Threshold && mTotalTimeBottom < Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeft);
			}
		}
		else
		{
			// In the other modes Hers beats Mine, then Bottom, Top and Breast, and none reached
			// gives HersStraight.
			if (mTotalTimeBreast >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeftHitoRight);
			}

			if (mTotalTimeTop >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersStraight);
			}

	        if (mTotalTimeMine < Threshold && mTotalTimeHers < Threshold && mTotalTimeBreast < Threshold && mTotalTimeTop < Threshold && mTotalTimeBottom < Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersStraight);
			}

			if (mTotalTimeBottom >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HitoLeft);
			}

			if (mTotalTimeMine >= Threshold)
			{
				mEngine.CommandManager.SetVariable("secret", 14);
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HitoLeft);
			}

			if (mTotalTimeHers >= Threshold)
			{
				mEngine.CommandManager.SetVariable("result", (float)KyConst.YomanaiChoice.HersLeft);
			}
		}
	}
}
