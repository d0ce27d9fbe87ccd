using UnityEngine;

/// <summary>
/// Touch gesture condition: fires when a touch slides at least Direction's length along Direction
/// (world units), once a touch.
/// </summary>
public class KyTriggerTouchAction : KyTrigger
{
	public enum ActionType
	{
		Slide = 0,
	}

	public ActionType Action = ActionType.Slide;
	public Vector3 Direction;

	private bool mTracking = false;
	private Vector3 mStartPosition;

	void Update()
	{
		if (KyScriptTime.DeltaTime == 0 || Input.touchCount == 0)
		{
			return;
		}

		Touch touch = Input.GetTouch(0);
		Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
		if (touch.phase == TouchPhase.Began)
		{
			mStartPosition = pos;
			mTracking = true;
			return;
		}
		if (!mTracking)
		{
			return;
		}
		if (Action == ActionType.Slide && Vector3.Dot(pos - mStartPosition, Direction.normalized) >= Direction.magnitude)
		{
			mTracking = false;
			Matched = true;
			OnTrigger();
		}
	}
}
