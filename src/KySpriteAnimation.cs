/// <summary>
/// Frame animation player of the stages: AnimationIndex selects the animation that plays.
/// </summary>
public class KySpriteAnimation : SpriteTexAnim
{
	/// <summary>
	/// True while the current animation is still playing.
	/// </summary>
	public bool AnimRunning
	{
		get { return mRunning; }
	}

	/// <summary>
	/// The frame shown; setting it shows that frame.
	/// </summary>
	public int Frame
	{
		get { return FrameIndex; }
		set
		{
			if (AnimationIndex != mCurrentIndex)
			{
				Restart();
			}
			FrameIndex = value;
			mElapsedTime = 0;
			ShowFrame();
		}
	}
}
