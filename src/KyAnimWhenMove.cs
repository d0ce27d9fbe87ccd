using UnityEngine;

/// <summary>
/// Makes an object look as if it walks while it moves: its KySpriteAnimation plays only in the frames in
/// which the object's position changed.
/// </summary>
public class KyAnimWhenMove : MonoBehaviour
{
	public bool EnableUpdate = true;

	private Vector3 mLastPosition;

	void Start()
	{
		mLastPosition = transform.localPosition;
	}

	void LateUpdate()
	{
		KySpriteAnimation anim = GetComponent<KySpriteAnimation>();
		if (EnableUpdate && anim != null)
		{
			anim.enabled = transform.localPosition != mLastPosition;
		}
		mLastPosition = transform.localPosition;
	}
}
