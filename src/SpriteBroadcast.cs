/*
 * Forwards AnimationIndex changes from this sprite to its child Sprite components and relays
 * UpdateAll to them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sprite broadcast receiver.
/// </summary>
public class SpriteBroadcast : Sprite
{
	public Sprite[] Sprites;

	/// <summary>
	/// Starts at -1, so any non-negative index is pushed on the first Update.
	/// </summary>
	protected int mAnimationIndexOld = -1;

	void Start()
	{
		List<Sprite> sprites = new List<Sprite>();

		foreach (Transform child in transform)
		{
			Sprite sprite = child.GetComponent<Sprite>();
			if (sprite != null)
			{
				sprites.Add(sprite);
			}
		}

		// Only direct children found at Start are included; children added later are not.
		Sprites = sprites.ToArray();
	}
		
	void Update()
	{
		if (AnimationIndex != mAnimationIndexOld)
		{
			mAnimationIndexOld = AnimationIndex;

			// Each child gets the new index and then rebuilds through UpdateAll, only on frames
			// where the index changed.
			foreach (Sprite sprite in Sprites)
			{
				sprite.AnimationIndex = AnimationIndex;
				sprite.UpdateAll();
			}
		}
	}

	public override void UpdateAll()
	{
		foreach (Sprite sprite in Sprites)
		{
			sprite.UpdateAll();
		}
	}
}
