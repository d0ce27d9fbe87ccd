/*
 * Plays a frame sequence on a quad, where each frame picks a texture by index and holds it for its
 * own interval. Update advances the logical frame on script time, and UpdateFrame pushes the
 * texture to the material only when the frame changed. A non-positive interval halts on that
 * frame, and the last frame wraps to zero or holds.
 */
using UnityEngine;

#pragma warning disable 149, 219, 618, 169, 108, 168

// 通常对一个精灵有一个驱动它的控制器与之相配
// 比如player的animationcontroller.
public class KyTextureAnimation : MonoBehaviour
{
	public enum AnimLoop
	{
		None,
		Loop
	}
	
	[System.Serializable]
	public class FrameInfo
	{
		public int TextureIndex;
		public float Interval;
	}
	
	// 提供的帧所使用的纹理集合.
	// 一个动画在大多数情况下可以看到为由一系列关键帧组成的
	// 一个动画片段。
	// 纹理是2次幂的大小
	public Texture[] Textures;

	// 定义纹理动画的帧序列
	public FrameInfo[] Frames;
	// 标识播放顺序是顺序或循环
	public bool AnimationLoop = false;
	
	// 流失时间，累加时间差
	private float mElapsedTime = 0;
	// 老帧索引, 逻辑索引
	private int mOldFrameIndex = 0;
	// 新帧索引, 逻辑索引
	private int mFrameIndex = 0;
	// 是否动画还继续 
	private bool mAnimRunning;
	
	public void Awake()
	{
		// −1 never matches a valid frame, so the first UpdateFrame always assigns frame 0's
		// texture.
		mOldFrameIndex = -1;
		mFrameIndex = 0;
		mAnimRunning = true;
	}
	
	public void Start()
	{
		MeshFilter mf =
		GetComponent<MeshFilter>();

		if (mf == null)
		{
			mf = gameObject.AddComponent<MeshFilter>();

			Mesh mesh = 
			(Mesh)Resources.Load(
					"GameMeshes/SimplePlane");

			mf.sharedMesh = mesh;
		}

		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
			renderer.material =
			new Material( Shader.Find( "Particles/Alpha Blended" ) );
		}
		
		if (renderer.material == null)
		{
			renderer.material =
			new Material( Shader.Find( "Particles/Alpha Blended" ) );
		}
	}

	public void Update()
	{
		if (Textures == null || Textures.Length == 0)
		{
			return;
		}

		// attention: Frames' index is equal to mFrameIndex.
		UpdateFrame();

		float interval = Frames[mFrameIndex].Interval;
		if (interval <= 0)
		{
			mAnimRunning = false;
			return;
		}
		
		if (!mAnimRunning)
		{
			return;
		}

		mElapsedTime += KyScriptTime.DeltaTime;
		while (mElapsedTime >= interval)
		{
			++mFrameIndex;
			if (mFrameIndex == Frames.Length)
			{
				if (AnimationLoop)
				{
					mFrameIndex = 0;
				}
				else
				{
					--mFrameIndex;
					mAnimRunning = false;
				}
			}
			// The modulo leaves less than one interval, so each Update advances at most one frame:
			// 0.25 elapsed with interval 0.1 moves one frame and keeps 0.05.
			mElapsedTime %= interval;
		}
	}
	
	// 这是一个视图方法，负责把当前帧的纹理
	// 设置到材质上。
	protected void UpdateFrame()
	{
		if (mOldFrameIndex == mFrameIndex)
		{
			return;
		}
		
		Texture tex = Textures[Frames[mFrameIndex].TextureIndex];
		renderer.material.mainTexture = tex;
		
		if (tex != null)
		{
			// One world unit per texel: a 64×32 texture scales the quad to 64 by 32.
			renderer.enabled = true;
			// 大小和图像大小是一致的
			transform.localScale = new Vector3(tex.width, tex.height, 1);
		}
		else
		{
			// A null texture hides the quad instead of drawing an empty material.
			renderer.enabled = false;
		}	
		
		mOldFrameIndex = mFrameIndex;
	}

	///////////////////////////////////////////
	///	辅助方法
	///////////////////////////////////////////
	public bool HitTest(Vector3 pos)
	{
		Rect rect;
		rect = new Rect();
		// Axis-aligned box of the world scale around the world position; Rect.Contains(Vector3)
		// tests only x and y.
		rect.xMin = transform.position.x - transform.lossyScale.x / 2;
		rect.xMax = transform.position.x + transform.lossyScale.x / 2;
		rect.yMin = transform.position.y - transform.lossyScale.y / 2;
		rect.yMax = transform.position.y + transform.lossyScale.y / 2;
		
		return rect.Contains(pos);
	}

	/// <summary>
	/// 重新启动最后的动画
	/// </summary>
	public void Restart()
	{
		// Elapsed time is not cleared, so leftover time from the previous run carries into frame
		// 0.
		mFrameIndex = 0;
		mAnimRunning = true;
	}

#region 属性访问
	public int FrameCount
	{
		get
		{
			// Counts textures, not entries in Frames.
			return Textures.Length;
		}
	}
	
	public bool AnimRunning
	{
		get
		{
			return mAnimRunning;
		}
	}
	
#endregion
}
