using UnityEngine;

/// <summary>
/// Lets the player drag the object: it follows the finger's movement times ScaleFactor, kept inside Range
/// when UseRange is set (a range 0 high keeps it level). With OnlyGrab a drag has to start inside GrabRange;
/// with Rewind the object goes back on release; with UseAudioClip AudioClipName sounds as a drag begins.
/// </summary>
public class KyDragControl : MonoBehaviour
{
	public bool UseRange = false;
	public Rect Range;
	public bool Rewind = false;
	public float ScaleFactor = 1.0f;
	public bool OnlyGrab = false;
	public Rect GrabRange;
	public bool UseAudioClip = false;
	public string AudioClipName = string.Empty;

	private KyInputDrag mInput = new KyInputDrag();
	private bool mGrabbing = false;
	private Vector3 mGrabPosition;

	/// <summary>
	/// How far the object moved in this frame.
	/// </summary>
	public Vector3 DeltaPosition { get; private set; }

	void Update()
	{
		mInput.Update();
		DeltaPosition = Vector3.zero;
		if (mInput.InputState != KyInputDrag.State.TouchDown)
		{
			if (mGrabbing && Rewind)
			{
				transform.localPosition = mGrabPosition;
			}
			mGrabbing = false;
			return;
		}

		if (!mGrabbing)
		{
			if (OnlyGrab && !GrabRange.Contains(mInput.StartPosition))
			{
				return;
			}
			mGrabbing = true;
			mGrabPosition = transform.localPosition;
			if (UseAudioClip)
			{
				KyAudioManager.Instance.PlayOneShot(AudioClipName);
			}
		}

		Vector3 before = transform.localPosition;
		Vector3 pos = before + mInput.DeltaPosition * ScaleFactor;
		if (UseRange)
		{
			pos.x = Mathf.Clamp(pos.x, Range.xMin, Range.xMax);
			pos.y = Mathf.Clamp(pos.y, Range.yMin, Range.yMax);
		}
		transform.localPosition = pos;
		DeltaPosition = pos - before;
	}
}
