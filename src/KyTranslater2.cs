/*
 * Throws the object along a parabola in local position. x advances at ForceX per second from
 * StartX, and y follows from x with vertical speed ForceY and a fixed downward term 300·t². Motion
 * ends and the component removes itself when x reaches EndX in the ForceX direction, or with
 * ConditionX off, once y falls below EndY.
 */
using UnityEngine;
using JsonFx.Json;

#pragma warning disable 149, 219, 618, 169, 108, 168

public class KyTranslater2 : MonoBehaviour
{
#region 属性	
	public bool  ConditionX = true;
	public bool  UseScriptTime = true;

	protected bool  mIsPlaying = true;
	// 本帧的时间差
	private float mDeltaTime = 0;
	public float StartX;
	public float StartY;
	public float StartZ;
	// 目标点，目前先只能是水平方向，必须指定终点坐标
	// 如果水平方向静止，需要避免平均数分母为0
	public float EndX;
	public float EndY;
	// 在水平和垂直方向上的初速度
	public float ForceX;
	public float ForceY;
	float mPosX;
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
		mPosX = StartX;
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

		if (ConditionX)
		{		
			if (ForceX < 0)
			{
				if (mPosX <= EndX)
				{
					mIsPlaying = false;
				}
			}	
			else if (ForceX > 0)
			{
				if (mPosX >= EndX)
				{
					mIsPlaying = false;
				}
			}
			
			if (!mIsPlaying)
			{
				Destroy(this);
				return;
			}
		}

		UpdateGeometry();
	}

	// 通过控制时间来稳定的改变transform
	public void UpdateGeometry()
	{	

		// 
		// 斜抛 acceleration
		//
		float posX = mPosX += ForceX * mDeltaTime;

		float posY;
		// t is the time since launch recovered from x: with ForceX 100, ForceY 400 and 50 units
		// travelled, t is 0.5 and y = StartY + 200 − 75.
		float t = (posX - StartX) / ForceX;
		posY = StartY + ForceY / ForceX * (posX - StartX) - 300 *
			t * t;
		
		// 注意，在跳出去之前当终点终节前应该停止位移，否则物体直接消失掉
		// 这是个不可思议的事件。
		// Vector的分量是浮点坐标，而类似transform.localPosition.x的属性
		// 是指Transform实例的一个属性成员，他们同名但不是一个值。
		transform.localPosition = new Vector3(posX, posY, StartZ);
		
		// conditions-Y: 低于EndY时停止并销毁
		if (!ConditionX && posY < EndY)
		{
			mIsPlaying = false;
			Destroy(this);
		}
	}
}
