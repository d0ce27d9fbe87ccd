using UnityEngine;

/// <summary>
/// Polled touch/drag reader. The owner calls Update once a frame and reads InputState and the positions,
/// which are in world units (through Camera.main): TouchDown while a finger is down, TouchUp in the frame
/// it is lifted. A touch that starts outside a set HitRect is ignored.
/// </summary>
public class KyInputDrag
{
	public enum State
	{
		None = 0,
		TouchDown,
		TouchUp,
	}

	private State mState = State.None;
	private bool mIgnored = false;
	private Vector3 mLastPosition;

	public State InputState { get; private set; }

	/// <summary>
	/// Where the touch began.
	/// </summary>
	public Vector3 StartPosition { get; private set; }

	/// <summary>
	/// Offset of the touch from StartPosition.
	/// </summary>
	public Vector3 DragPosition { get; private set; }

	/// <summary>
	/// Movement since the previous Update.
	/// </summary>
	public Vector3 DeltaPosition { get; private set; }

	/// <summary>
	/// Where the touch was lifted.
	/// </summary>
	public Vector3 EndPosition { get; private set; }

	/// <summary>
	/// Area (world units) where a touch may start; an empty rect accepts the whole screen.
	/// </summary>
	public Rect HitRect { get; set; }

	/// <summary>
	/// When true, the mouse button is read instead of the touches.
	/// </summary>
	public bool UsingGetMouseButton { get; set; }

	public void Update()
	{
		bool down, up;
		Vector3 screen;
		if (UsingGetMouseButton)
		{
			down = Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0);
			up = Input.GetMouseButtonUp(0);
			screen = Input.mousePosition;
		}
		else
		{
			down = Input.touchCount > 0 && Input.GetTouch(0).phase != TouchPhase.Ended && Input.GetTouch(0).phase != TouchPhase.Canceled;
			up = Input.touchCount > 0 && !down;
			screen = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Vector3.zero;
		}
		Vector3 pos = Camera.main.ScreenToWorldPoint(screen);
		pos.z = 0;

		DeltaPosition = Vector3.zero;
		if (down && mState != State.TouchDown)
		{
			mIgnored = (HitRect.width != 0 || HitRect.height != 0) && !HitRect.Contains(pos);
			StartPosition = pos;
			mLastPosition = pos;
		}
		if (mIgnored)
		{
			mState = down ? State.TouchDown : State.None;
			InputState = State.None;
			return;
		}

		if (down || (up && mState == State.TouchDown))
		{
			DeltaPosition = pos - mLastPosition;
			DragPosition = pos - StartPosition;
			mLastPosition = pos;
		}
		if (up && mState == State.TouchDown)
		{
			EndPosition = pos;
			mState = State.TouchUp;
		}
		else
		{
			mState = down ? State.TouchDown : State.None;
		}
		InputState = mState;
	}
}
