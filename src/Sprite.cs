using UnityEngine;

/// <summary>
/// Sprite with animation info.
/// </summary>
public class Sprite : MonoBehaviour
{
	public int AnimationIndex;

	public int FrameIndex;

	/// <summary>
	/// Are the pos hit test with this sprite? 
	/// </summary>
	public bool HitTest(Vector3 pos)
	{
		return false;
	}

	/// <summary>
	/// Stop all animation.
	/// </summary>
	public virtual void StopAnimation()
	{
	}

	/// <summary>
	/// Animation count.
	/// </summary>
	public virtual int AnimationCount
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// Frame count.
	/// </summary>
	public virtual int FrameCount
	{
		get
		{
			return 0;
		}
	}

	public virtual void UpdateAll()
	{
	}
}
