/*
 * Runs a timed roll call in which six name plates appear one after another inside a call frame.
 * For each of the first five plates, a "vo_hai_kids" voice plays and one of two reply graphics
 * shows once the plate has been up for mCallName seconds. StateCheckDir drives every step through
 * mState.Sequence: NextStudent advances the sequence and shows the next plate, and Reset zeroes
 * both timers between steps. While the sixth plate is up, IsCorrectTiming is true, and the public
 * Omae methods write "result" and "secret" only then.
 */
using UnityEngine;
using JsonFx.Json;

public class KyEntrance : KyScriptObject
{
	GameObject mCallBox;
	/// <summary>
	/// Seconds a name plate stays up before the reply starts; with the defaults one plate lasts
	/// about 1.67 + 0.83 = 2.5 seconds.
	/// </summary>
	public float mCallName = 1.67f;
	public float mResponse = 0.83f;
	GameObject[] mCall = new GameObject[6];
	GameObject[] mHi = new GameObject[2];
	float tempCall, tempResp;
	int OmaeState = -1;
	private KyStateManager mState = new KyStateManager();
	int nameSequence;
	/// <summary>
	/// True only while the sixth plate (sequence 6) is shown, which is the only window in which the
	/// Omae methods score.
	/// </summary>
	bool IsCorrectTiming = false;
	/// <summary>
	/// Stays -1 until OmaeResponse is called outside the window, then stays 0, which stops a later
	/// in-window response from scoring.
	/// </summary>
	int InternalResult = -1;
	
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < 6; i++) {
			mCall[i] = KyUtil.FindSibling(gameObject, "callname" + (i + 1));
			KyUtil.SetVisibleWithChildren(mCall[i] , false);
		}
		mCallBox = KyUtil.FindSibling(gameObject, "callframe");
		mHi[0] = KyUtil.FindSibling(gameObject, "hi1");
		mHi[1] = KyUtil.FindSibling(gameObject, "hi2");
		
		KyUtil.SetVisibleWithChildren(mCallBox, false);
		KyUtil.SetVisibleWithChildren(mHi[0], false);
		KyUtil.SetVisibleWithChildren(mHi[1], false);
		// Both timers must start at zero because sequence 0 measures the lead-in before the first
		// plate with tempCall.
		Reset();
		
		mState.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateCheckDir()
	{
		// Sequence 0 is a lead-in of mCallName seconds with no plate shown, after which
		// NextStudent shows plate index 0.
		if (mState.Sequence == 0) {
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
			else {
				NextStudent();
			}	
		} else if (mState.Sequence == 1) {
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
			else {
				// tempResp is still exactly zero only on the first frame past the call time, so
				// the voice and reply graphic start once per plate.
				if (tempResp == 0) {
					KyAudioManager.Instance.PlayOneShot("vo_hai_kids");
					KyUtil.SetVisibleWithChildren(mHi[0], true);
				}
				if (tempResp < mResponse) {
					tempResp += DeltaTime;
				} else {
					KyUtil.SetVisibleWithChildren(mCallBox, false);
					KyUtil.SetVisibleWithChildren(mHi[0], false);
					// Destroys the finished plate and moves nameSequence on so NextStudent shows
					// the following one; sequences 1 to 5 alternate hi1 and hi2.
					Destroy(mCall[nameSequence++]);	
					NextStudent();
				}
			}
		} else if (mState.Sequence == 2) {
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
			else {
				if (tempResp == 0) {
					KyAudioManager.Instance.PlayOneShot("vo_hai_kids");
					KyUtil.SetVisibleWithChildren(mHi[1], true);
				}
				if (tempResp < mResponse) {
					tempResp += DeltaTime;
				} else {
					KyUtil.SetVisibleWithChildren(mCallBox, false);
					KyUtil.SetVisibleWithChildren(mHi[1], false);
					Destroy(mCall[nameSequence++]);	
					NextStudent();
				}
			}
		} else if (mState.Sequence == 3) {
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
			else {
				if (tempResp == 0) {
					KyAudioManager.Instance.PlayOneShot("vo_hai_kids");
					KyUtil.SetVisibleWithChildren(mHi[0], true);
				}
				if (tempResp < mResponse) {
					tempResp += DeltaTime;
				} else {
					KyUtil.SetVisibleWithChildren(mCallBox, false);
					KyUtil.SetVisibleWithChildren(mHi[0], false);
					Destroy(mCall[nameSequence++]);	
					NextStudent();
				}
			}			
		} else if (mState.Sequence == 4) {
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
			else {
				if (tempResp == 0) {
					KyAudioManager.Instance.PlayOneShot("vo_hai_kids");
					KyUtil.SetVisibleWithChildren(mHi[1], true);
				}
				if (tempResp < mResponse) {
					tempResp += DeltaTime;
				} else {
					KyUtil.SetVisibleWithChildren(mCallBox, false);
					KyUtil.SetVisibleWithChildren(mHi[1], false);
					Destroy(mCall[nameSequence++]);
					NextStudent();
				}
			}
		} else if (mState.Sequence == 5) {
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
			else {
				if (tempResp == 0) {
					KyAudioManager.Instance.PlayOneShot("vo_hai_kids");
					KyUtil.SetVisibleWithChildren(mHi[0], true);
				}
				if (tempResp < mResponse) {
					tempResp += DeltaTime;
				} else {
					KyUtil.SetVisibleWithChildren(mCallBox, false);
					KyUtil.SetVisibleWithChildren(mHi[0], false);
					Destroy(mCall[nameSequence++]);
					NextStudent();
					// Set after NextStudent has shown the sixth plate, so the window covers all of
					// sequence 6, about 2.5 seconds with the defaults.
					IsCorrectTiming = true;
				}
			}
		} else if (mState.Sequence == 6) {
			// The sixth plate gets no voice and no reply graphic; after the same wait it is
			// removed together with the call frame.
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
			else if (tempResp < mResponse) {
				tempResp += DeltaTime;
			} else {
				KyUtil.SetVisibleWithChildren(mCallBox, false);
				KyUtil.SetVisibleWithChildren(mHi[0], false);
				Destroy(mCall[nameSequence++]);
				Destroy(mCallBox);	
				Reset();
				mState.Sequence++;			
				IsCorrectTiming = false;
			}
		} else if(mState.Sequence == 7) {
			// In sequence 7 only tempCall keeps growing; nothing else happens afterwards.
			if (tempCall <= mCallName) 
				tempCall += DeltaTime;
		}
		return 0;
	}
	
	private void Reset()
	{
		tempCall = 0;
		tempResp = 0;
	}
	
	/// <summary>
	/// Sequence is incremented before mCall[nameSequence] is shown, so the plate index lags the
	/// sequence by one: sequence 1 shows plate 0.
	/// </summary>
	private void NextStudent()
	{
		Reset();
		mState.Sequence++;
		KyUtil.SetVisibleWithChildren(mCallBox, true);
		KyUtil.SetVisibleWithChildren(mCall[nameSequence], true);
	}

	public void OmaeResponse()
	{
		// Scores only inside the window and only if no earlier out-of-window response was made.
		if (IsCorrectTiming == true && InternalResult != 0) {
			CommandManager.SetVariable("result", 3);
			CommandManager.SetVariable("secret", 0);
			OmaeState = 1;
		} else if (IsCorrectTiming == false) {
			InternalResult = 0;
		}
	}
	public void OmaeSitDown()
	{
		// OmaeSitDown and OmaeBother write the same variables and differ only in the OmaeState
		// value they store.
		if (IsCorrectTiming == true) {
			CommandManager.SetVariable("result", 0);
			CommandManager.SetVariable("secret", 8);
			OmaeState = 3;
		}
	}
	public void OmaeBother()
	{
		if (IsCorrectTiming == true) {
			CommandManager.SetVariable("result", 0);
			CommandManager.SetVariable("secret", 8);
			OmaeState = 2;
		}
	}
	public void MakeResult()
	{
	}
}
