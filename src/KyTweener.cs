using System;
using UnityEngine;

/// <summary>
/// Tweens the object's local position, scale, rotation (Euler angles) or colour, as UseFlag selects, from
/// the Start values to the End values over Duration seconds, then stops and by default removes itself.
/// MirrorLoop goes back and forth for ever. With no flag it is a plain timer.
/// </summary>
public class KyTweener : MonoBehaviour
{
	[Flags]
	public enum UseFlags
	{
		None = 0,
		UsePosition = 1,
		UseScale = 2,
		UseRotation = 4,
		UseColor = 8,
	}

	public enum LoopProperty
	{
		None = 0,
		MirrorLoop,
	}

	public UseFlags UseFlag = UseFlags.None;
	public LoopProperty LoopProp = LoopProperty.None;
	public float Duration = 1.0f;
	public bool AutoDestroy = true;
	public bool IgnoreZ = false;
	public bool UseScriptTime = false;

	/// <summary>
	/// Easing factor the dialog slides set; the tween itself is linear.
	/// </summary>
	public float ScaleFactor = 0;

	public Vector3 StartPosition;
	public Vector3 EndPosition;
	public Vector3 StartScale = new Vector3(1, 1, 1);
	public Vector3 EndScale = new Vector3(1, 1, 1);
	public Vector3 StartRotation;
	public Vector3 EndRotation;
	public Color StartColor = Color.white;
	public Color EndColor = Color.white;

	private float mElapsedTime = 0;
	private bool mForward = true;
	private bool mFinished = false;

	public void TweenPosition(Vector3 start, Vector3 end)
	{
		UseFlag |= UseFlags.UsePosition;
		StartPosition = start;
		EndPosition = end;
	}

	public void TweenColor(Color start, Color end)
	{
		UseFlag |= UseFlags.UseColor;
		StartColor = start;
		EndColor = end;
	}

	void Update()
	{
		if (mFinished)
		{
			return;
		}
		mElapsedTime += UseScriptTime ? KyScriptTime.DeltaTime : Time.deltaTime;
		float rate = Duration > 0 ? Mathf.Clamp01(mElapsedTime / Duration) : 1;
		Apply(mForward ? rate : 1 - rate);
		if (rate < 1)
		{
			return;
		}

		if (LoopProp == LoopProperty.MirrorLoop)
		{
			mForward = !mForward;
			mElapsedTime -= Duration;
		}
		else
		{
			mFinished = true;
			if (AutoDestroy)
			{
				Destroy(this);
			}
		}
	}

	private void Apply(float rate)
	{
		if ((UseFlag & UseFlags.UsePosition) != 0)
		{
			Vector3 pos = Vector3.Lerp(StartPosition, EndPosition, rate);
			if (IgnoreZ)
			{
				pos.z = transform.localPosition.z;
			}
			transform.localPosition = pos;
		}
		if ((UseFlag & UseFlags.UseScale) != 0)
		{
			transform.localScale = Vector3.Lerp(StartScale, EndScale, rate);
		}
		if ((UseFlag & UseFlags.UseRotation) != 0)
		{
			Vector3 r = Vector3.Lerp(StartRotation, EndRotation, rate);
			transform.localRotation = Quaternion.Euler(r.x, r.y, r.z);
		}
		if ((UseFlag & UseFlags.UseColor) != 0)
		{
			SpriteUtil.SetColor(gameObject, Color.Lerp(StartColor, EndColor, rate));
		}
	}
}
