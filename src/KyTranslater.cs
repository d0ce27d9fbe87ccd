/*
 * Moves the object each frame by a velocity times that frame's time step until Duration has
 * elapsed, then stops and by default removes itself. With UniVelocity the velocity is the constant
 * Delta values. Otherwise Delta is added to the Start values on every call, so speed grows by one
 * Delta per frame. Start's call moves nothing but still accumulates once.
 */
using UnityEngine;

public class KyTranslater : MonoBehaviour
{
#region 属性
	// 是否忽略Z坐标。
	public bool  IgnoreZ = false;
	public float Duration = 5; // 必须正数，默认5秒
	public bool  UseScriptTime = false;
	// 平移结束时是否自动销毁该组件
	public bool  AutoDestroy = true;
	// 决定使用的是速度还是位置平移
	public bool  UniVelocity = true;
	public float StartX = 0;
	public float StartY = 0;
	public float StartZ = 0;
	// 位移量
	public float DeltaX = 0;
	public float DeltaY = 0;
	public float DeltaZ = 0;
	protected bool  mIsPlaying = true;
	// 本帧的时间差
	private float mDeltaTime = 0;
	// 平移已经经过的时间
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
	
	public float ElapsedTime
	{
	    get
	    {
	        return mElapsedTime;
	    }
		set { mElapsedTime = value; }
	}
#endregion
	
#region MonoBehaviour
	// Use this for initialization
	void Start ()
	{
		UpdateGeometry();
	}
	
	// Update is called once per frame--> circle call Update()
	// Note: !!!使用IsPlaying作为观察者。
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

		// The check comes before the move, so the frame that reaches Duration still moves once;
		// with AutoDestroy off the component stays but stops updating.
		if(mElapsedTime >= Duration)
		{
			mIsPlaying = false;
			if (AutoDestroy)
			{
				Destroy(this);
			}
		}
		
		UpdateGeometry();
		mElapsedTime += mDeltaTime;
	}
#endregion
	
	// 通过控制时间来稳定的改变transform
	public void UpdateGeometry()
	{
		// 两种平移方式：UniVelocity是指匀速平移；
		// 否则是以加速度的方式平移
		float deltaX, deltaY, deltaZ;
		// In accumulating mode StartX/Y/Z are overwritten as running velocity: with DeltaY 2,
		// successive calls move at 2, 4, 6 units per second.
		if (UniVelocity)
		{
			deltaX = DeltaX;
			deltaY = DeltaY;
			deltaZ = DeltaZ;
		}
		else
		{
			// 积累变换
			deltaX = StartX += DeltaX;
			deltaY = StartY += DeltaY;
			deltaZ = StartZ += DeltaZ;
		}

		// 不能直接修改属性transform.position.xxx = value.
		transform.Translate( new Vector3(deltaX, deltaY, deltaZ) * mDeltaTime);
	}
}
