/*
 * Shifts the object vertically by a table of whole-unit steps, applying the first entry in Start
 * and the next one every Interval seconds, then removes the component after the last entry; a
 * missing or empty table removes it at once.
 */
using UnityEngine;
using JsonFx.Json;

public class KyStepTranslater : MonoBehaviour
{
#region 属性	
	// 按步幅移动时，每一步骤的Y方向的偏移
	public int[] DeltaYTable = null;
	// 每隔多久移动一步
	public float Interval = (float)0.15;
	// 是否使用脚本时钟
	public bool UseScriptTime = true;

	protected bool mIsPlaying = true;
	// 本帧的时间差
	private float mDeltaTime = 0;
	// 当前步骤的索引
	private int mIndex = 0;
	// 流失时间
	protected float mElapsedTime = 0;
#endregion

#region 属性访问
	public bool IsPlaying
	{
	    get
	    {
	        return mIsPlaying;
	    }
	}
#endregion

	void Start ()
	{
		if(DeltaYTable == null || DeltaYTable.Length == 0) {
			// 没有位移
			Destroy(this);
			return;
		}

		mIndex = 0;
		// do first step
		UpdateGeometry();

		mElapsedTime = 0f;
	}
	
	void Update ()
	{
		if (!mIsPlaying)
		{
			return;
		}
		
		if (UseScriptTime)
		{
			mDeltaTime = KyScriptTime.DeltaTime;
		}
		else
		{
			mDeltaTime = Time.deltaTime;
		}
		
		// 只有等于0时候才停
		if (mDeltaTime == 0)
		{
			return;
		}
		
		mElapsedTime += mDeltaTime;

		// 每隔Interval秒刷新一次
		if(mElapsedTime >= Interval) 
		{
			// Entry 0 was applied in Start, so a table of n entries runs for about (n−1)·Interval
			// seconds.
			++mIndex;

			// out of range ?
			if (mIndex >= DeltaYTable.Length)
			{
				mIsPlaying = false;
                Destroy(this);
				return;
			}

			// 更新数据
			UpdateGeometry();
			// Resetting rather than subtracting drops time past Interval, so one long frame
			// advances only a single step.
			mElapsedTime = 0f;
		}

	}

	public void UpdateGeometry()
	{
		int deltaY = DeltaYTable[mIndex];

		transform.Translate( new Vector3(0, deltaY, 0) );

	}
}
