using System;
using UnityEngine;

/// <summary>
/// Touch button. A touch that goes down inside it presses it (Down), and lifting it inside raises
/// ButtonSelected; the handler sets State back to Up to release it. Input is taken only while GuiEnabled.
/// The button's area is HitRect around its position when one is set, else its renderer's bounds.
/// </summary>
public class GuiButton : MonoBehaviour
{
	public enum ButtonState
	{
		Up = 0,
		Down,
	}

	/// <summary>
	/// Area that takes touches, relative to the button's position; empty to use the renderer's bounds.
	/// </summary>
	public Rect HitRect;

	/// <summary>
	/// Payload of the button (a list button holds its KyButtonLabeled.Data).
	/// </summary>
	public object UserData;

	private bool mGuiEnabled = true;
	private ButtonState mState = ButtonState.Up;

	public event Func<object, int> ButtonSelected;

	public bool GuiEnabled
	{
		get { return mGuiEnabled; }
		set { mGuiEnabled = value; }
	}

	public ButtonState State
	{
		get { return mState; }
		set { ChangeState(value); }
	}

	public void ChangeState(ButtonState state)
	{
		mState = state;
		Refresh();
	}

	/// <summary>
	/// Shows the state: the button's sprite shows the animation of the state (Up 0, Down 1).
	/// </summary>
	public void Refresh()
	{
		Sprite sprite = GetComponent<Sprite>();
		if (sprite != null)
		{
			sprite.AnimationIndex = (int)mState;
			sprite.UpdateAll();
		}
	}

	/// <summary>
	/// Is the world position inside the button?
	/// </summary>
	public bool HitTest(Vector3 pos)
	{
		if (HitRect.width > 0 && HitRect.height > 0)
		{
			return HitRect.Contains(pos - transform.position);
		}
		if (renderer == null)
		{
			return false;
		}
		Bounds bounds = renderer.bounds;
		return bounds.min.x <= pos.x && pos.x <= bounds.max.x && bounds.min.y <= pos.y && pos.y <= bounds.max.y;
	}

	void Update()
	{
		if (!mGuiEnabled || Input.touchCount == 0)
		{
			return;
		}
		Touch touch = Input.GetTouch(0);
		bool inside = HitTest(Camera.main.ScreenToWorldPoint(touch.position));
		if (touch.phase == TouchPhase.Began && inside)
		{
			ChangeState(ButtonState.Down);
		}
		else if (touch.phase == TouchPhase.Ended && mState == ButtonState.Down)
		{
			if (!inside)
			{
				ChangeState(ButtonState.Up);
			}
			else if (ButtonSelected != null)
			{
				ButtonSelected(this);
			}
		}
	}
}
