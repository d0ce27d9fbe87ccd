using UnityEngine;

/// <summary>
/// Makes the object hop: Jump() lifts it JumpHeight at the top of a parabola and sets it down again after
/// JumpTime seconds of script time.
/// </summary>
public class KyJumpTweener : MonoBehaviour
{
	public float JumpHeight = 20.0f;	// 跳ねる高さ
	public float JumpTime = 0.5f;		// 跳ねる速さ

	private bool mJumping = false;
	private float mElapsedTime = 0;
	private float mBaseY = 0;

	public bool Jumping
	{
		get { return mJumping; }
	}

	public void Jump()
	{
		if (!mJumping)
		{
			mBaseY = transform.localPosition.y;
		}
		mJumping = true;
		mElapsedTime = 0;
	}

	void Update()
	{
		if (!mJumping)
		{
			return;
		}
		mElapsedTime += KyScriptTime.DeltaTime;
		float t = JumpTime > 0 ? Mathf.Clamp01(mElapsedTime / JumpTime) : 1;
		Vector3 pos = transform.localPosition;
		pos.y = mBaseY + 4 * JumpHeight * t * (1 - t);
		transform.localPosition = pos;
		if (t >= 1)
		{
			mJumping = false;
		}
	}
}
