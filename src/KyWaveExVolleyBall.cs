/*
 * Drops a ball from y 250 in fixed 11-unit steps and sends it back up when a toss lands close
 * enough. StartFalling resets the ball and arms the timer. Update then moves the ball once per
 * interval, and TossVolleyBall flips the direction the next steps take.
 */
using UnityEngine;

public class KyWaveExVolleyBall : MonoBehaviour {

	public GameObject VolleyBallPrefab;

	KySprite mSprite;
	
	float mElapsedTime;
	float mInterval;
	
	bool mRunning;
	bool mVolleyBallToss;
	
	void Awake() {
		CreateSprite();
	}

	void Start () {
		UpdateInitialPosition();
	}
	
	public void Update () {
		if (mRunning) {
			mElapsedTime += Time.deltaTime;
			if (mElapsedTime >= mInterval) {
				UpdatePosition();
				// The timer restarts at zero rather than subtracting the interval, so any
				// overshoot within a frame is dropped.
				mElapsedTime = 0;
			}
		}
	}
	
	public void StartFalling(float interval) {
		UpdateInitialPosition();
		mInterval = interval;
		mRunning = true;
		mVolleyBallToss = false;
		mElapsedTime = 0;
	}
	
	public bool TossVolleyBall(float yPos) {
		Vector3 pos = mSprite.transform.localPosition;
		float delta = yPos - pos.y;
		DebugUtil.Log("### volleyball delta=" + delta);
		// With yPos 0, a ball at y -30 gives delta 30 and counts as a hit. A ball at y -45 gives
		// delta 45 and misses.
		if (-18 <= delta && delta < 40) {
			mVolleyBallToss = true;
			return true;
		}
		return false;
	}

	void CreateSprite() {
		GameObject obj = (GameObject)Instantiate(VolleyBallPrefab);
		obj.transform.parent = transform;
		obj.layer = gameObject.layer;
		mSprite = obj.GetComponent<KySprite>();
	}
	
	void UpdateInitialPosition() {
		Vector3 pos = mSprite.transform.localPosition;
		pos.x = 0;
		pos.y = 250;
		pos.z = 0;
		mSprite.transform.localPosition = pos;
		mSprite.gameObject.active = true;
	}
	
	void UpdatePosition() {
		// The bounds are tested before moving, so the ball stops one 11-unit step past ±250.
		if (mSprite.transform.localPosition.y < -250 || mSprite.transform.localPosition.y > 250) {
			mRunning = false;
		}
		if (!mVolleyBallToss) {
			mSprite.transform.localPosition += new Vector3(0, -11, 0);
		} else {
			mSprite.transform.localPosition += new Vector3(0, 11, 0);
		}
	}

}
