/*
 * Detects a one-finger swipe and calls OnTrigger when the swipe's direction matches the sign of
 * Direction on that axis. When the first touch begins, its position and time are recorded, along
 * with whether it started inside Range. Each move rules out an axis. On release, the elapsed time
 * and distance on each remaining axis are checked. Start runs AdjustRange first, which fills in a
 * default Range and clamps its vertical bounds.
 */
using UnityEngine;


public class KyTriggerSwipe : KyTrigger
{
	public float IntervalTime;
	public Rect Range;
	public Vector3 Direction = new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>
	/// Both distances are in screen pixels, since they are compared with touch.position. Moving
	/// more than 70 on one axis rules out a swipe along the other axis.
	/// </summary>
	float mMaxSwipeDist = 70;
	float mMinSwipeDist = 14;
	/// <summary>
	/// A swipe counts only if it is released less than 0.5 seconds (Time.time) after the touch
	/// began.
	/// </summary>
	float mValidSwipeTime = 0.5f;
	float mStartTime;
	
	Vector2 mStartPos = Vector2.zero;
	
	bool mCouldBeHSwipe;
	bool mCouldBeVSwipe;
	bool mIsContains = false;
	
	public enum SwipeDirection
	{
		None,
		Up,
		Down,
		Left,
		Right,
		
		Count
	}
	
	SwipeDirection mLastSwipe;
	float mLastSwipeTime;
	
	void Start()
	{
		AdjustRange();
	}

	// Update is called once per frame
	void Update () 
	{
		// While game time is paused, touch phases in that frame are never seen, including Began
		// and Ended.
		if(Time.deltaTime == 0)
		{
			return;
		}

		if(Input.touchCount > 0)
		{
			// Only the first touch is tracked, and its phase drives the whole state machine.
			Touch touch = Input.touches[0];
			
			switch(touch.phase)
			{
			case TouchPhase.Began:
				mLastSwipe = SwipeDirection.None;
				mLastSwipeTime = 0;
				
				mCouldBeHSwipe = true;
				mCouldBeVSwipe = true;

				mStartPos = touch.position;

				// A zero-size Range accepts any start point. Otherwise the screen point is
				// converted through the main camera and tested in world units. Start has already
				// replaced a zero-size Range, so the first test only matters if Range is reset to
				// zero later.
				if((Range.width == 0 && Range.height == 0 ) 
				   || Range.Contains(Camera.main.ScreenToWorldPoint(touch.position)))
					mIsContains =  true; 
				
				mStartTime = Time.time;
				break;
			case TouchPhase.Moved:
				// Example: start (100,100) and current (180,110) give distX 80, which is over 70,
				// so a vertical swipe is ruled out.
				float distX = Mathf.Abs(touch.position.x - mStartPos.x);
				
				if(distX > mMaxSwipeDist)
				{
					mCouldBeVSwipe = false;
				}
				
				float distY = Mathf.Abs(touch.position.y - mStartPos.y);
				if (distY > mMaxSwipeDist)
				{
					mCouldBeHSwipe = false;
				}
				
				// While both axes are still possible, the larger displacement picks one. For
				// example, distX 20 and distY 10 keep only horizontal, usually on the first Moved
				// frame.
				if (mCouldBeHSwipe && mCouldBeVSwipe) 
				{
					if(distX > distY)
					{
						DebugUtil.Log("Horizontal swipe!!");
						mCouldBeVSwipe = false;
					}
					else
					{
						DebugUtil.Log("Vertical swipe!!");
						mCouldBeHSwipe = false;
					}
				}
				break;
			case TouchPhase.Ended:
				// A release counts only for touches that began inside Range. The flag is cleared
				// after every release.
				if(mIsContains)
				{
					if(mCouldBeVSwipe)
					{
						float touchTime = Time.time - mStartTime;
						float moveDistY = touch.position.y - mStartPos.y;
						
						// Example: a release 0.3 s after the start, 40 px above it, records Up and
						// fires if Direction.y > 0. Releases of 14 px or less, or after 0.5 s or
						// more, record nothing.
						if(touchTime < mValidSwipeTime 
						   && Mathf.Abs(moveDistY) > mMinSwipeDist)
						{
							// mLastSwipe and mLastSwipeTime are recorded even when Direction does
							// not ask for this direction; only OnTrigger is gated.
							if( moveDistY > 0 ) 
							{
								mLastSwipe = SwipeDirection.Up;
								
								if(Direction.y > 0) 
								{
									OnTrigger();
								}
							}
							else if( moveDistY < 0 )
							{
								mLastSwipe = SwipeDirection.Down;
								
								if(Direction.y < 0) 
								{
									OnTrigger();
								}
							}
							mLastSwipeTime = Time.time;
							
							DebugUtil.Log ("Found a swipe!! the direction is " + mLastSwipe);
						}
					}
					// If no Moved phase narrowed the axis, both blocks run. OnTrigger can then
					// fire once per axis, and mLastSwipe keeps the horizontal result.
					if(mCouldBeHSwipe)
					{
						float touchTime = Time.time - mStartTime;
						float moveDistX = touch.position.x - mStartPos.x;
						
						if(touchTime < mValidSwipeTime 
						   && Mathf.Abs(moveDistX) > mMinSwipeDist)
						{
							if( moveDistX > 0 ) 
							{
								mLastSwipe = SwipeDirection.Right;
								
								if(Direction.x > 0) 
								{
									OnTrigger();
								}
							}
							else if( moveDistX < 0 )
							{
								mLastSwipe = SwipeDirection.Left;
								
								if(Direction.x < 0)
								{
									OnTrigger();
								}
							}
							mLastSwipeTime = Time.time;
							
							DebugUtil.Log ("Found a swipe!! the direction is " + mLastSwipe);
						}
					}
				}
				mIsContains = false;
				break;
			}
		}
	}

	protected void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		// Draws Range in world space as a wire box centred on its midpoint, with depth 1.
		Gizmos.DrawWireCube(new Vector3((Range.xMax + Range.xMin) / 2, (Range.yMax + Range.yMin) / 2, 0), new Vector3(Range.width, Range.height, 1));
	}

	/// <summary>
	/// Example: a Range left at zero becomes -240..240 on both axes. A yMin of -300 is raised to
	/// -240. Only the y bounds are clamped.
	/// </summary>
	protected void AdjustRange()
	{
		if(Range.width == 0 && Range.height == 0)
		{
			Range.yMin = -240;
			Range.yMax = 240;
			Range.xMin = -240;
			Range.xMax = 240;
		}
		
		if(Range.yMin < -240)
		{
			Range.yMin = -240;
		}
		if(Range.yMax > 240)
		{
			Range.yMax = 240;
		}
	}
}
