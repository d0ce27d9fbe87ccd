/*
 * Runs a timed can-rolling sequence as numbered steps of one state. Each step waits on
 * mElapsedTime, swaps in a new can sprite and starts a position tween on it. In step 3, pressing
 * legstate to 1 while the can is inside mGoalArea gives result 3; if 5 seconds pass without that,
 * the result is 0 and the scene jumps ahead. Step 4 resets legstate, and step 5 gives a second
 * press worth result 1.
 */
using UnityEngine;

/// <summary>
/// [可～どうろ缶ん]
/// 
/// Bet1:変数[legstate]  0=缶蹴り 1=踏む
/// </summary>
public class KyCan : KyScriptObject
{
	private GameObject mCanObject = null;
	private GameObject mSweat = null;
	private float mElapsedTime = 0;	

    /// <summary>
    /// Spans x 120 to 155 and y -60 to -30; Rect.Contains with a Vector3 tests only x and y.
    /// </summary>
    private Rect mGoalArea = new Rect(120, -60, 35, 30);
	
	private KyStateManager mState = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();
		
		mCanObject = CommandManager.CreateKyObject("can1", "can/can_07_01");
		mCanObject.transform.localPosition = new Vector3(260, -20, 0);
		KyUtil.SetVisibleWithChildren(mCanObject, true);

		mSweat = CommandManager.CreateKyObject("sweat", "can/can_02");
		mSweat.transform.localPosition = new Vector3(-107, 41, 3);

		mState.ChangeState(StateRollingCan);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateRollingCan()
	{
		mElapsedTime += DeltaTime;

		if (mState.Sequence == 0)
		{
			if (mElapsedTime >= 3.0f)
			{
				// First roll: 3 seconds after Start, the can moves from (260,-20) to (120,-20)
				// over 1.3 seconds.
				KyTweener tween = mCanObject.AddComponent<KyTweener>();
				tween.IgnoreZ = false;
				tween.AutoDestroy = true;
				tween.UseFlag = KyTweener.UseFlags.UsePosition;
				tween.StartPosition = mCanObject.transform.localPosition;
				tween.EndPosition = new Vector3(120, -20, 0);
				tween.Duration = 1.3f;
				tween.UseScriptTime = true;

				KyAudioManager.Instance.PlayOneShot("se_rollingcan");

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 1)
		{
			// Waits both for the tween to remove itself through AutoDestroy and for 1.4 seconds,
			// so the can has stopped at (120,-20) before it is replaced.
			if (mCanObject.GetComponent<KyTweener>() == null 
				&& mElapsedTime >= 1.4f)
			{
				Destroy(mCanObject);

				KyUtil.SetVisibleWithChildren(mSweat, true);

				mCanObject = CommandManager.CreateKyObject("can2", "can/can_07_02");
				mCanObject.transform.localPosition = new Vector3(120, -20, 0);
				KyUtil.SetVisibleWithChildren(mCanObject, true);

				KyTweener tween = mCanObject.AddComponent<KyTweener>();
				tween.IgnoreZ = false;
				tween.AutoDestroy = true;
				tween.UseFlag = KyTweener.UseFlags.UsePosition;
				tween.StartPosition = mCanObject.transform.localPosition;
				tween.EndPosition = new Vector3(260, -120, 0);
				tween.Duration = 1.6f;
				tween.UseScriptTime = true;

				KyAudioManager.Instance.PlayOneShot("se_rollingcan");

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
		{
			// After 2 seconds the third can starts at (-65,-260) and crosses to (260,45) over 4.5
			// seconds, which brings it through the goal area inside step 3's 5-second window.
			if (mElapsedTime >= 2f)
			{
				Destroy(mCanObject);

				mCanObject = CommandManager.CreateKyObject("can3", "can/can_07_03");
				mCanObject.transform.localPosition = new Vector3(-65, -260, 0);
				KyUtil.SetVisibleWithChildren(mCanObject, true);

				KyTweener tween = mCanObject.AddComponent<KyTweener>();
				tween.IgnoreZ = false;
				tween.AutoDestroy = true;
				tween.UseFlag = KyTweener.UseFlags.UsePosition;
				tween.StartPosition = mCanObject.transform.localPosition;
				tween.EndPosition = new Vector3(260, 45, 0);
				tween.Duration = 4.5f;
				tween.UseScriptTime = true;

				KyAudioManager.Instance.PlayOneShot("se_rollingcan");

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 3)
		{	
			if (CommandManager.GetVariable("legstate") == 1.0f  
                       && mGoalArea.Contains( mCanObject.transform.localPosition))
			{
				// Removing the tween freezes the can where it was hit, and any AudioSource on the
				// audio manager is removed before the hit sound plays.
				Destroy(mCanObject.GetComponent<KyTweener>());

				if (KyAudioManager.Instance.GetComponent<AudioSource>() != null)
				{
					Destroy(KyAudioManager.Instance.GetComponent<AudioSource>());
				}

				KyAudioManager.Instance.PlayOneShot("se_turtle");

				CommandManager.SetVariable("result" , 3.0f);
				
				mElapsedTime = 0;
				mState.Sequence++;
			}
			else if (mElapsedTime >= 5.0f)
			{
				// On timeout the result is 0, every object tagged KyCondition is destroyed and the
				// frame jumps. ChangeState(null) then ends the state, so no later step runs.
				CommandManager.SetVariable("result" , 0.0f);

				GameObject[] kylist = GameObject.FindGameObjectsWithTag("KyCondition");
				foreach (GameObject ky in kylist)
				{
					Destroy(ky);
				}
				// ここで固定を変更
				CommandManager.MoveFrame(2000, 10);

				mState.ChangeState(null);

			}
			// 缶を蹴った時(130以降)にSEを鳴らす
			else if (mCanObject.transform.localPosition.x > 130.0f)
			{
				// Plays the rolling sound only while the audio manager has no AudioSource
				// component.
				if (KyAudioManager.Instance.GetComponent<AudioSource>() == null)
				{
					KyAudioManager.Instance.PlayOneShot("se_rollingcan");
				}
			}
		}
		
		else if (mState.Sequence == 4)
		{
			if (mElapsedTime >= 0.5f)
			{
				Destroy(mCanObject);
				KyUtil.SetVisibleWithChildren(mSweat, false);
				
				mCanObject = CommandManager.CreateKyObject("can4", "can/can_07_04");
				mCanObject.transform.localPosition = new Vector3(150, -65, 0);
				KyUtil.SetVisibleWithChildren(mCanObject, true);
				
				// Resets legstate so that step 5 needs a fresh press.
				CommandManager.SetVariable("legstate", 0f);
				
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 5)
		{	
			// A press within 2 seconds gives result 1, swaps omae1 for omae2 at the same position
			// and rolls a new can away. Otherwise the frame jumps after 2 seconds with result
			// still 3 from step 3. Step 6 has no branch, so the state idles there.
			if (CommandManager.GetVariable("legstate") == 1.0f)
			{
				Destroy(mCanObject);
				KyUtil.SetVisibleWithChildren(mSweat, true);
				
				// omae1 を omae2に書き換える
				GameObject omae1 = KyUtil.FindSibling(base.gameObject, "omae1");
				GameObject omae2 = KyUtil.FindSibling(base.gameObject, "omae2");
				omae2.transform.localPosition = omae1.transform.localPosition;
				KyUtil.SetVisibleWithChildren(omae1, false);
				KyUtil.SetVisibleWithChildren(omae2, true);
				
				CommandManager.SetVariable("result" , 1.0f);
				
				GameObject[] kylist = GameObject.FindGameObjectsWithTag("KyCondition");
				foreach (GameObject ky in kylist)
				{
					Destroy(ky);
				}
				CommandManager.MoveFrame(2000, 10);
				
				mCanObject = CommandManager.CreateKyObject("can5", "can/can_07_02");
				mCanObject.transform.localPosition = new Vector3(150, -65, 0);
				KyUtil.SetVisibleWithChildren(mCanObject, true);

				KyTweener tween = mCanObject.AddComponent<KyTweener>();
				tween.IgnoreZ = false;
				tween.AutoDestroy = true;
				tween.UseFlag = KyTweener.UseFlags.UsePosition;
				tween.StartPosition = mCanObject.transform.localPosition;
				tween.EndPosition = new Vector3(260, -190, 0);
				tween.Duration = 1.5f;
				tween.UseScriptTime = true;
				
				KyAudioManager.Instance.PlayOneShot("se_rollingcan");
				
				mElapsedTime = 0;
				mState.Sequence++;
			}
			else if (mElapsedTime >= 2f)
			{
				GameObject[] kylist = GameObject.FindGameObjectsWithTag("KyCondition");
				foreach (GameObject ky in kylist)
				{
					Destroy(ky);
				}
				CommandManager.MoveFrame(2000, 10);
				
				mState.ChangeState(null);
			}
		}

		return 0;

	}
}
