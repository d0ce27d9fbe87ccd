/*
 * Slides a row of scenery pieces to a halt and then sends three figures off screen.
 * StateTrainStopping moves three walls and the poster sideways at a speed that falls each frame
 * until the poster reaches its resting x, then snaps the pieces into place and hands over to
 * StateMenOut. That state runs a timed sequence in which three of the men change animation, tween
 * off to the right and are destroyed, while the command script jumps to frame 500. Start must find
 * every named sibling first, as both states use them without checks.
 */
using UnityEngine;

public class KyTrain7 : KyScriptObject
{
	private GameObject mWall1;
	private GameObject mWall2;
	private GameObject mWall3;
	private GameObject mKanoPoster;
	private GameObject mMan0;
	private GameObject mMan1;
	private GameObject mMan2;
	private GameObject mMan3;
	private GameObject mOmae;
	/// <summary>
	/// Grows by 0.5 each frame of the slide and slows it: speed is 150 minus this, but never below
	/// 20.
	/// </summary>
	private float mWeight;
	private float mElapsedTime;
	private KyStateManager mState = new KyStateManager();
	/// <summary>
	/// Audio element 1; its sound is stopped once the men have left.
	/// </summary>
	private KyAudioElement elem;

	protected override void Start()
	{
		base.Start();
		elem = KyAudioManager.Instance.AudioElements[1];
		mWall1 = KyUtil.FindSibling(base.gameObject, "wall1");
		mWall2 = KyUtil.FindSibling(base.gameObject, "wall2");
		mWall3 = KyUtil.FindSibling(base.gameObject, "wall3");
		mKanoPoster = KyUtil.FindSibling(base.gameObject, "kanoposter");
		mMan0 = KyUtil.FindSibling(base.gameObject, "man0");
		mMan1 = KyUtil.FindSibling(base.gameObject, "man1");
		mMan2 = KyUtil.FindSibling(base.gameObject, "man2");
		mMan3 = KyUtil.FindSibling(base.gameObject, "man3");
		mOmae = KyUtil.FindSibling(base.gameObject, "omae");
		mState.ChangeState(StateTrainStopping);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateTrainStopping()
	{
		mElapsedTime += this.DeltaTime;
		DebugUtil.Log("##### mKano=" + mKanoPoster.transform.localPosition.x + " mWeight=" + mWeight + " DeltaTime=" + this.DeltaTime);
		// Each frame moves walls and poster by clamp(150 - mWeight, 20, 150) units per second
		// times the frame time clamped to 0.016 to 0.03 s, which limits how far one frame moves
		// them. After 100 frames mWeight is 50, so a 0.02 s frame moves 100 * 0.02 = 2 units; from
		// frame 260 on the speed stays at 20.
		if (mKanoPoster.transform.localPosition.x < -82.5f)
		{
			mWall1.transform.Translate(new Vector3(Mathf.Clamp(150f - mWeight, 20f, 150f), 0f, 0f) * Mathf.Clamp(this.DeltaTime, 0.016f, 0.03f));
			mWall2.transform.Translate(new Vector3(Mathf.Clamp(150f - mWeight, 20f, 150f), 0f, 0f) * Mathf.Clamp(this.DeltaTime, 0.016f, 0.03f));
			mWall3.transform.Translate(new Vector3(Mathf.Clamp(150f - mWeight, 20f, 150f), 0f, 0f) * Mathf.Clamp(this.DeltaTime, 0.016f, 0.03f));
			mKanoPoster.transform.Translate(new Vector3(Mathf.Clamp(150f - mWeight, 20f, 150f), 0f, 0f) * Mathf.Clamp(this.DeltaTime, 0.016f, 0.03f));
			mWeight += 0.5f;
		}
		else
		{
			// Snaps poster, wall1 and wall2 to fixed resting positions (wall3 is not snapped) and
			// resets the timer for StateMenOut.
			mKanoPoster.transform.localPosition = new Vector3(-83f, 72f, 9f);
			mWall1.transform.localPosition = new Vector3(51f, 72f, 10f);
			mWall2.transform.localPosition = new Vector3(276f, 72f, 11f);
			mElapsedTime = 0f;
			mState.ChangeState(StateMenOut);
		}
		// Runs in the same frame even after the state change above; the snapped poster at -83 is
		// past -150, so the men show animation 1 when the slide ends.
		if (mKanoPoster.transform.localPosition.x > -150f)
		{
			mMan0.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
			mMan1.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
			mMan2.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
			mMan3.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
		}
		return 0;
	}

	/// <summary>
	/// Sequence: a 0.5 s wait then animation 2, a 1.2 s pause, one frame that starts the exits,
	/// then cleanup once they finish.
	/// </summary>
	private int StateMenOut()
	{
		mElapsedTime += this.DeltaTime;
		if (mState.Sequence == 0)
		{
			if (mElapsedTime >= 0.5f)
			{
				mMan1.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				mMan2.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				mMan3.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
				mElapsedTime = 0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 1)
		{
			if (mElapsedTime >= 1.2f)
			{
				mElapsedTime = 0f;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
		{
			mMan1.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
			// Each tweener moves a man from where he stands to a point off to the right over 1.7 s
			// of script time, with AutoDestroy set.
			KyTweener kyTweener = mMan1.AddComponent<KyTweener>();
			kyTweener.IgnoreZ = false;
			kyTweener.AutoDestroy = true;
			kyTweener.UseFlag = KyTweener.UseFlags.UsePosition;
			kyTweener.StartPosition = mMan1.transform.localPosition;
			kyTweener.EndPosition = new Vector3(300f, -30f, 0f);
			kyTweener.Duration = 1.7f;
			kyTweener.UseScriptTime = true;
			mMan2.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
			KyTweener kyTweener2 = mMan2.AddComponent<KyTweener>();
			kyTweener2.IgnoreZ = false;
			kyTweener2.AutoDestroy = true;
			kyTweener2.UseFlag = KyTweener.UseFlags.UsePosition;
			kyTweener2.StartPosition = mMan2.transform.localPosition;
			kyTweener2.EndPosition = new Vector3(390f, -30f, 0f);
			kyTweener2.Duration = 1.7f;
			kyTweener2.UseScriptTime = true;
			mMan3.GetComponent<KySpriteAnimation>().AnimationIndex = 3;
			KyTweener kyTweener3 = mMan3.AddComponent<KyTweener>();
			kyTweener3.IgnoreZ = false;
			kyTweener3.AutoDestroy = true;
			kyTweener3.UseFlag = KyTweener.UseFlags.UsePosition;
			kyTweener3.StartPosition = mMan3.transform.localPosition;
			kyTweener3.EndPosition = new Vector3(475f, -30f, 0f);
			kyTweener3.Duration = 1.7f;
			kyTweener3.UseScriptTime = true;
			mMan0.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
			GameObject[] array = GameObject.FindGameObjectsWithTag("KyCondition");
			foreach (GameObject obj in array)
			{
				Destroy(obj);
			}
			// Objects tagged KyCondition are removed before the script moves to frame 500, while
			// the exits are still running.
			CommandManager.MoveFrame(500, 10);
			mState.Sequence++;
		}
		else if (mState.Sequence == 3 && mMan1.GetComponent<KyTweener>() == null)
		{
			elem.Stop(0f);
			Destroy(mMan1);
			Destroy(mMan2);
			Destroy(mMan3);
			mState.Sequence++;
		}
		return 0;
	}
}
