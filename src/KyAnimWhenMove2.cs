using UnityEngine;

/// <summary>
/// Walk animation by direction: moving left shows AnimationIndexWhenMovedLeft, moving right
/// AnimationIndexWhenMovedRight, and the frame steps on every IntervalDistance moved.
/// </summary>
public class KyAnimWhenMove2 : MonoBehaviour
{
	public bool EnableUpdate = true;
	public int AnimationIndexWhenMovedLeft = 0;
	public int AnimationIndexWhenMovedRight = 1;
	public float IntervalDistance = 20.0f;

	private int mAnimationIndex = -1;
	private float mDistance = 0;
	private Vector3 mLastPosition;

	/// <summary>
	/// The animation index it chose last; -1 before the first move.
	/// </summary>
	public int AnimationIndex
	{
		get { return mAnimationIndex; }
	}

	void Start()
	{
		mLastPosition = transform.localPosition;
	}

	void LateUpdate()
	{
		float dx = transform.localPosition.x - mLastPosition.x;
		mLastPosition = transform.localPosition;
		KySpriteAnimation anim = GetComponent<KySpriteAnimation>();
		if (!EnableUpdate || dx == 0 || anim == null)
		{
			return;
		}

		int index = dx < 0 ? AnimationIndexWhenMovedLeft : AnimationIndexWhenMovedRight;
		if (index != mAnimationIndex)
		{
			mAnimationIndex = index;
			mDistance = 0;
			anim.AnimationIndex = index;
			anim.Frame = 0;
		}
		mDistance += Mathf.Abs(dx);
		if (mDistance >= IntervalDistance)
		{
			mDistance %= IntervalDistance;
			anim.Frame = (anim.Frame + 1) % anim.FrameCount;
		}
	}
}
