/*
 * Moves this object in a repeating four-leg diagonal pattern around the point where waving
 * started. It also sets preresult once a sibling named omae is right of x 10.
 */
using UnityEngine;

public class KyDragonfly : KyScriptObject
{
	private KyStateManager	mState = new KyStateManager();
	GameObject mOmae;
	private float mElapsedTime = 0;
	private Vector3 mCurrentPosition = Vector3.zero;


	public KyDragonfly()
	{
	}

	override protected void Start()
	{
		base.Start();

		mOmae = KyUtil.FindSibling(gameObject, "omae");
	}
	override protected void UpdateCore() 
	{
		// Checked every frame, apart from the waving state, so the variable is set again on each
		// frame the condition holds.
		if ( mOmae.transform.localPosition.x > 10) {
			CommandManager.SetVariable("preresult",1);
			DebugUtil.Log("********* PreResult is 1");
		}
		mState.Execute();
	}

	/// <summary>
	/// Each leg moves at 100 units per second on each axis. It advances once both coordinates pass
	/// the limits set 20 units from the anchor, and leg 3 loops back to leg 0.
	/// </summary>
	int StateStartWave()
	{
		mElapsedTime += DeltaTime;

		if ( mState.Sequence == 0) {
			base.transform.Translate(new Vector3(100,-100,0)*DeltaTime);
			if( base.transform.localPosition.y < mCurrentPosition.y -20) {
				if( base.transform.localPosition.x > mCurrentPosition.x + 20) {
					mState.Sequence += 1;
				}
			}
		} else if ( mState.Sequence == 1) {
			base.transform.Translate(new Vector3(-100,100,0)*DeltaTime);
			if( base.transform.localPosition.y > mCurrentPosition.y +20) {
				if( base.transform.localPosition.x < mCurrentPosition.x - 20) {
					mState.Sequence += 1;
				}
			}
		} else if ( mState.Sequence == 2) {
			base.transform.Translate(new Vector3(-100,-100,0)*DeltaTime);
			if( base.transform.localPosition.y < mCurrentPosition.y -20) {
				if( base.transform.localPosition.x < mCurrentPosition.x - 20) {
					mState.Sequence += 1;
				}
			}
		} else if ( mState.Sequence == 3) {
			base.transform.Translate(new Vector3(100,100,0)*DeltaTime);
			if( base.transform.localPosition.y > mCurrentPosition.y +20) {
				if( base.transform.localPosition.x < mCurrentPosition.x +20) {
					mState.Sequence = 0;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Anchors the pattern at the current position; waving continues until OnStopWaving.
	/// </summary>
	public void OnStartWaving()
	{
		mCurrentPosition = base.transform.localPosition;
		mState.ChangeState(StateStartWave);
	}

	public void OnStopWaving()
	{
		// Clearing the state stops movement where the object is; the object is not moved back to
		// the anchor.
		mCurrentPosition = Vector3.zero;
		mState.ChangeState(null);
	}
}
