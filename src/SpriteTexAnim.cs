using System;
using UnityEngine;

/// <summary>
/// A texture-swapping animated sprite: AnimationIndex picks one of Animations, whose frames follow each
/// other every Interval seconds of script time; a looping animation starts over, another stops on its
/// last frame. A blank animation (no textures) counts as one frame.
/// </summary>
public class SpriteTexAnim : Sprite
{
	public enum AnimLoop
	{
		None = 0,
		Loop,
	}

	[Serializable]
	public class Animation
	{
		public Texture[] Frames = new Texture[0];
		public float Interval = 0.1f;
		public AnimLoop Loop = AnimLoop.Loop;
	}

	public Animation[] Animations = new Animation[0];

	protected int mCurrentIndex = -1;
	protected float mElapsedTime = 0;
	protected bool mRunning = true;

	public override int AnimationCount
	{
		get { return Animations.Length; }
	}

	public override int FrameCount
	{
		get { return Current == null ? 0 : Math.Max(1, Current.Frames.Length); }
	}

	protected Animation Current
	{
		get { return (0 <= AnimationIndex && AnimationIndex < Animations.Length) ? Animations[AnimationIndex] : null; }
	}

	public void Update()
	{
		if (AnimationIndex != mCurrentIndex)
		{
			Restart();
		}
		Animation anim = Current;
		if (anim != null && mRunning && anim.Interval > 0)
		{
			mElapsedTime += KyScriptTime.DeltaTime;
			while (mRunning && mElapsedTime >= anim.Interval)
			{
				mElapsedTime -= anim.Interval;
				if (FrameIndex + 1 < FrameCount)
				{
					FrameIndex++;
				}
				else if (anim.Loop == AnimLoop.Loop)
				{
					FrameIndex = 0;
				}
				else
				{
					mRunning = false;
				}
			}
		}
		ShowFrame();
	}

	/// <summary>
	/// Plays the current animation from its first frame.
	/// </summary>
	public void Restart()
	{
		mCurrentIndex = AnimationIndex;
		FrameIndex = 0;
		mElapsedTime = 0;
		mRunning = true;
		ShowFrame();
	}

	public override void StopAnimation()
	{
		mRunning = false;
		ShowFrame();
	}

	public override void UpdateAll()
	{
		if (AnimationIndex != mCurrentIndex)
		{
			Restart();
		}
		ShowFrame();
	}

	protected void ShowFrame()
	{
		Animation anim = Current;
		if (anim != null && FrameIndex < anim.Frames.Length && anim.Frames[FrameIndex] != null && renderer != null)
		{
			renderer.material.mainTexture = anim.Frames[FrameIndex];
		}
	}
}
