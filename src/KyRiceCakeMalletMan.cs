/*
 * Animates a mallet figure by switching textures on a plane at per-frame intervals. It reports to
 * the script engine whether the hammer is down and maps the success count to a result. UpdateCore
 * publishes "hammerdown", applies the current frame through UpdateFrame, then advances mFrameIndex
 * by elapsed time. Each up-to-down change plays a sound and shortens frame 0, so the swings speed
 * up. OnFinish turns the "success", "handsup", "sleep" and "accident" variables into "result" and
 * "secret".
 */
using UnityEngine;


public class KyRiceCakeMalletMan : KyScriptObject
{
	/// <summary>
	/// Interval is how many seconds the frame stays shown. TextureIndex picks the entry of Textures
	/// to display.
	/// </summary>
	[System.Serializable]
	public class FrameInfo
	{
		public int TextureIndex;
		public float Interval;
	}

	public enum AnimLoop
	{
		None,
		Loop,
	}

	/// <summary>
	/// Frame 0 is the raised mallet and frame 1 the lowered one. These indexes drive "hammerdown"
	/// and the swing sound.
	/// </summary>
	private const int mMalletManUpFrameIndex = 0;
	private const int mMalletManDownFrameIndex = 1;

	public Texture[] Textures;
	public FrameInfo[] Frames;
	public bool AnimationLoop;

	private float mElapsedTime;
	private int mOldFrameIndex;
	private int mFrameIndex;
	private bool mAnimRunning;

	public int FrameCount
	{
		get { return Textures.Length; }
	}

	public bool AnimRunning
	{
		get { return mAnimRunning; }
	}

	public void Awake()
	{
		// -1 never equals a frame index, so the first UpdateFrame always applies a texture.
		mOldFrameIndex = -1;
		mFrameIndex = mMalletManUpFrameIndex;
		mAnimRunning = true;
	}

	protected override void Start()
	{
		base.Start();

		// Adds a mesh and a renderer only when missing, so prefab settings are kept.
		var meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			meshFilter = gameObject.AddComponent<MeshFilter>();
			var plane = Resources.Load("GameMeshes/SimplePlane") as Mesh;
			meshFilter.sharedMesh = plane;
		}

		if (renderer == null)
		{
			gameObject.AddComponent<MeshRenderer>();
			renderer.material = new Material(Shader.Find("Particles/Alpha Blended"));
		}

		if (renderer.material == null)
		{
			renderer.material = new Material(Shader.Find("Particles/Alpha Blended"));
		}
	}

	protected override void UpdateCore()
	{
		if (Textures == null || Textures.Length == 0)
		{
			return;
		}

		// Set before advancing, so "hammerdown" matches the frame that UpdateFrame shows this
		// update.
		if (mFrameIndex == mMalletManDownFrameIndex)
		{
			CommandManager.SetVariable("hammerdown", 1f);
		}
		else
		{
			CommandManager.SetVariable("hammerdown", 0f);
		}

		UpdateFrame();

		// An interval of zero or less halts the animation. Only Awake sets mAnimRunning back to
		// true.
		var interval = Frames[mFrameIndex].Interval;
		if (interval <= 0f)
		{
			mAnimRunning = false;
			return;
		}

		if (!mAnimRunning)
		{
			return;
		}

		mElapsedTime += DeltaTime;
		// The loop can advance several frames after a long DeltaTime. The remainder is taken
		// against the interval of the frame shown at the start of this update.
		while (mElapsedTime >= interval)
		{
			mFrameIndex++;
			// Past the last frame, the animation either wraps to 0 or stays on the last frame and
			// stops.
			if (mFrameIndex == Frames.Length)
			{
				if (AnimationLoop)
				{
					mFrameIndex = 0;
				}
				else
				{
					mFrameIndex--;
					mAnimRunning = false;
				}
			}

			mElapsedTime %= interval;
		}
	}

	protected void UpdateFrame()
	{
		if (mOldFrameIndex == mFrameIndex)
		{
			return;
		}

		if (mOldFrameIndex == mMalletManUpFrameIndex && mFrameIndex == mMalletManDownFrameIndex)
		{
			// Each strike cuts frame 0 by 0.1 s, for example 0.5 to 0.4 to 0.3. When it reaches
			// zero or below, the animation stops the next time frame 0 is current.
			Frames[mMalletManUpFrameIndex].Interval -= 0.1f;
			KyAudioManager.Instance.PlayOneShot("se_don");
		}

		var texture = Textures[Frames[mFrameIndex].TextureIndex];
		renderer.material.mainTexture = texture;
		if (texture != null)
		{
			renderer.enabled = true;
			// Scaling to the texture's pixel size also sets the box that HitTest checks.
			transform.localScale = new Vector3(texture.width, texture.height, 1);
		}
		else
		{
			renderer.enabled = false;
		}

		mOldFrameIndex = mFrameIndex;
	}

	/// <summary>
	/// Tests x and y against a box centred on the world position, with the width and height of
	/// lossyScale.
	/// </summary>
	public bool HitTest(Vector3 pos)
	{
		var rect = new Rect();
		rect.xMin = transform.position.x - (transform.lossyScale.x / 2);
		rect.xMax = transform.position.x + (transform.lossyScale.x / 2);
		rect.yMin = transform.position.y - (transform.lossyScale.y / 2);
		rect.yMax = transform.position.y + (transform.lossyScale.y / 2);

		return rect.Contains(pos);
	}

	public void OnFinish()
	{
		// In Normal mode, 6 successes give 3, 3 to 5 give 2, 1 to 2 give 1 and anything else gives
		// 0. For example, 4 successes with "handsup" set give secret 3 and result 1.
		var success = (int)CommandManager.GetVariable("success");

		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			// 成功回数に応じてしりとりの勝敗を決める
			if (success == 6)
			{
				CommandManager.SetVariable("result", 3f);
			}
			else if (3 <= success && success <= 5)
			{
				CommandManager.SetVariable("result", 2f);
			}
			else if (1 <= success && success <= 2)
			{
				CommandManager.SetVariable("result", 1f);
			}
			else
			{
				CommandManager.SetVariable("result", 0f);
			}

			// Secret Open Cond.
			if ((int)CommandManager.GetVariable("handsup") == 1)
			{
				CommandManager.SetVariable("secret", 3f);

				if (success >= 3)
				{
					CommandManager.SetVariable("result", 1f);
				}
				else
				{
					CommandManager.SetVariable("result", 0f);
				}
			}

			// Checked after "handsup", so when both are set "secret" ends as 4.
			if ((int)CommandManager.GetVariable("sleep") == 1)
			{
				CommandManager.SetVariable("secret", 4f);

				if (success >= 3)
				{
					CommandManager.SetVariable("result", 1f);
				}
				else
				{
					CommandManager.SetVariable("result", 0f);
				}
			}
		}
		else
		{
			// よまない料理の仕様.
			if (0 < success)
			{
				CommandManager.SetVariable("result", 1f);
			}

			// Secret Open Cond.
			if ((int)CommandManager.GetVariable("accident") == 1)
			{
				if (success < 3)
				{
					CommandManager.SetVariable("result", 3f);
				}
				else
				{
					CommandManager.SetVariable("result", 2f);
				}
			}

			if ((int)CommandManager.GetVariable("handsup") == 1)
			{
				CommandManager.SetVariable("secret", 3f);

				if (success >= 3)
				{
					CommandManager.SetVariable("result", 2f);
				}
				else
				{
					CommandManager.SetVariable("result", 3f);
				}
			}

			if ((int)CommandManager.GetVariable("sleep") == 1)
			{
				CommandManager.SetVariable("secret", 4f);

				if (success >= 3)
				{
					CommandManager.SetVariable("result", 2f);
				}
				else
				{
					CommandManager.SetVariable("result", 3f);
				}
			}
		}
	}
}
