/*
 * Sets Matched and calls OnTrigger whenever mouse button 0 goes down at a world point inside
 * Range, using the main camera cached in Awake. Start gives an empty Range a default and clamps
 * its y bounds to ±240.
 */
using UnityEngine;

public class KyTriggerTouchPosition : KyTrigger
{
	public Rect Range;

	Camera mCamera;
	
	void Awake()
	{
		mCamera = Camera.main;
	}

	void Start () 
	{
		if(Range.width == 0 && Range.height == 0 )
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
	
	void Update ()
	{
		// Pausing here follows KyScriptTime.DeltaTime, not Time.deltaTime.
		if(KyScriptTime.DeltaTime == 0)
		{
			return;
		}
		
		if(Input.GetMouseButtonDown(0))
		{
			// The screen-space mouse position is turned into world units so it can be compared
			// with Range.
			Vector3 touchPos = mCamera.ScreenToWorldPoint(Input.mousePosition);

			if((Range.width == 0 && Range.height == 0 ) || Range.Contains(touchPos))
			{
				Matched = true;
				OnTrigger();
			}
		}
	}
	protected void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(new Vector3((Range.xMax + Range.xMin) / 2, (Range.yMax + Range.yMin) / 2, 0), new Vector3(Range.width, Range.height, 1));
	}
}
