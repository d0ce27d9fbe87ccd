/*
 * Throws two spray sprites in arcs above the wave while the sake fills. Each spray rises with a
 * speed that drops every frame and respawns at the height of wave1 when it falls below it. Once
 * KySake destroys wave1, the sprays fall below -120 and are destroyed, and then this component
 * removes itself.
 */
using UnityEngine;

public class KySakeSpray : KyScriptObject
{
	private float mElapsedTime;
	private GameObject mWave;
	private GameObject mSpray1, mSpray2;
	/// <summary>
	/// Upward speed per second. It falls by 10 every frame, so the motion arcs.
	/// </summary>
	private float mStartVal1 = 200f;
	private float mStartVal2 = 250f;
	private KyStateManager mState = new KyStateManager();

	protected override void Start()
	{
		base.Start();

		// しぶきを飛ばす.
		mSpray1 = KyUtil.FindSibling(gameObject, "spray1");
		mSpray1.transform.localPosition = new Vector3(0, -120f, 6f);

		mSpray2 = KyUtil.FindSibling(gameObject, "spray2");
		mSpray2.transform.localPosition = new Vector3(0, -120f, 6f);

		mWave = KyUtil.FindSibling(gameObject, "wave1");
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateStartPopping()
	{
		mElapsedTime += DeltaTime;

		if (mState.Sequence == 0)
		{
			// しぶきを飛ばす.
			if (mSpray1 != null)
			{
				// The decrement happens before use, so the first frame moves at 190. It rises for
				// 19 frames and then falls.
				mSpray1.transform.Translate(new Vector3(-40f, mStartVal1 += -10f, 0f) * DeltaTime);

				if (mWave != null)
				{
					// しぶきが上に登る限界.
					if (mSpray1.transform.localPosition.y < mWave.transform.localPosition.y)
					{
						// しぶきが上限に達したら再配置.
						mSpray1.transform.localPosition = new Vector3(0f, mWave.transform.localPosition.y, 6f);
						mStartVal1 = 200f;
					}
				}
				// お猪口衝突と判断.
				else
				{
					// Reached only after wave1 has been destroyed.
					if (mSpray1.transform.localPosition.y < -120f)
					{
						//しぶきが上限に達したら消滅.
						Destroy(mSpray1);
					}
				}		
			}

			if (mSpray2 != null)
			{
				mSpray2.transform.Translate(new Vector3(35f, mStartVal2 += -10f, 0f) * DeltaTime);

				// 移動先が存在するかに応じて処理が変わる.
				if (mWave != null)
				{
					if (mSpray2.transform.localPosition.y < mWave.transform.localPosition.y)
					{
						//しぶきが上限に達したら再配置.
						mSpray2.transform.localPosition = new Vector3(0f, mWave.transform.localPosition.y, 6f);
						mStartVal2 = 250f;
					}
				}	
				// お猪口衝突と判断.
				else
				{
					if (mSpray2.transform.localPosition.y < -120f)
					{
						//しぶきが上限に達したら消滅.
						Destroy(mSpray2);
					}
				}					
			}

			if (mSpray1 == null && mSpray2 == null)
			{
				// Removes only this component once both sprays are gone.
				Destroy(this);
			}
		}

		return 0;
	}

	public void OnStartSparyAnimation()
	{
		KyUtil.SetVisibleWithChildren(mSpray1, true);
		KyUtil.SetVisibleWithChildren(mSpray2, true);

		mState.ChangeState(StateStartPopping);
	}
}
