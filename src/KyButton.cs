using System;
using UnityEngine;

/// <summary>
/// Button of a KyButtonGroup. EventFlag tells what happened to it in this frame (ButtonDown when a touch
/// went down on its renderer); Selected is its lit state.
/// </summary>
public class KyButton : MonoBehaviour
{
	[Flags]
	public enum EventType
	{
		None = 0,
		ButtonDown = 1,
	}

	/// <summary>
	/// Position of the button in its group.
	/// </summary>
	public int Index;

	private EventType mEventFlag = EventType.None;
	private bool mSelected = false;

	public EventType EventFlag
	{
		get { return mEventFlag; }
	}

	public bool Selected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}

	public void Update()
	{
		mEventFlag = EventType.None;
		if (Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Began || renderer == null)
		{
			return;
		}
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
		Bounds bounds = renderer.bounds;
		if (bounds.min.x <= pos.x && pos.x <= bounds.max.x && bounds.min.y <= pos.y && pos.y <= bounds.max.y)
		{
			mEventFlag = EventType.ButtonDown;
		}
	}
}
