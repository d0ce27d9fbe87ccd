/*
 * Makes the checkup sprays move, and keeps them showing after a skip. Start finds the spray1,
 * spray2 and wave1 siblings, and OnStartSparyAnimation hands StateStartPopping to the state
 * manager, which UpdateCore runs each frame. Each spray has a vertical speed that drops by 10
 * every frame, so it rises and then falls in an arc. When it reaches a floor, it is either snapped
 * back and relaunched or, in tap-through mode, destroyed. The floor is the wave if one exists,
 * otherwise a fixed height; sprays 3 to 6 use the tops of the overflow3 and overflow4 sprites.
 */
using UnityEngine;

/// <summary>
/// スキップ用に描画負荷削減をかけるためのクラス
/// 検査中、スキップされてもスキップ後のスプレー演出を表示するためここに記載する
/// </summary>
public class KyCheckupSpray : KyScriptObject
{
	float mElapsedTime;

	GameObject mWave;
	GameObject mSpray1, mSpray2, mSpray3, mSpray4, mSpray5, mSpray6;

	/// <summary>
	/// These are the starting vertical speeds, one per spray. StateStartPopping lowers each by 10
	/// per frame and resets it to the same value on every relaunch, so a change here must also be
	/// made at those resets.
	/// </summary>
	float mStartVal1 = 200.0f;
	float mStartVal2 = 250.0f;
	float mStartVal3 = 150.0f;
	float mStartVal4 = 170.0f;
	float mStartVal5 = 150.0f;
	float mStartVal6 = 170.0f;

	KyStateManager mState = new KyStateManager();

	public KyCheckupSpray() {}

	protected override void Start()
	{
		base.Start();
		
		// Both sprays start at the same local point and separate only through their different
		// horizontal drifts and starting speeds.
		mSpray1 = KyUtil.FindSibling(gameObject, "spray1");
		mSpray1.transform.localPosition = new Vector3(0.0f,-120.0f,6.0f);		
		
		mSpray2 = KyUtil.FindSibling(gameObject, "spray2");
		mSpray2.transform.localPosition = new Vector3(0.0f,-120.0f,6.0f);
		
		mWave = KyUtil.FindSibling(gameObject, "wave1"); 
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// 消毒スプレー
	/// </summary>
	private int StateStartPopping()
	{
		mElapsedTime += DeltaTime;
			
		//スプレー1
		if(mSpray1 != null)
		{						
			// The compound assignment lowers mStartVal1 before the vector is built, so the first
			// step uses 190, not 200. DeltaTime is clamped to 0.016–0.03, so at 60 fps the first
			// step is about (-0.64, 3.04), and the speed reaches zero after 20 frames, after which
			// the spray falls. The speed changes per frame, not per second.
			mSpray1.transform.Translate(new Vector3(-40, mStartVal1 += -10, 0) * Mathf.Clamp(DeltaTime, 0.016f, 0.03f));												
			
			//波スプレーが存在するばあい
			if(mWave != null)
			{
				// Dropping below the wave snaps the spray onto the wave's height at x 0 and
				// restores its starting speed. While the wave exists, the spray keeps relaunching.
				if(mSpray1.transform.localPosition.y < mWave.transform.localPosition.y)
				{
					mSpray1.transform.localPosition = new Vector3(0.0f,mWave.transform.localPosition.y,6.0f);
					mStartVal1 = 200.0f;
				}
			}
			//波スプレーが存在しないばあい
			else
			{
				//タップモードじゃない場合
				if(CommandManager.GetVariable("touchevent") == 0f)
				{
					if(mSpray1.transform.localPosition.y < 35f)
					{
						mSpray1.transform.localPosition = new Vector3(0.0f,45f,6.0f);
						mStartVal1 = 200.0f;
					}
				}
				//タップスルーモードの場合
				else
				{
					if(mSpray1.transform.localPosition.y < -138f)
					{
						Destroy(mSpray1);
					}
				}
			}
		}
		
		//スプレー2
		if(mSpray2 != null)
		{
			mSpray2.transform.Translate(new Vector3(35, mStartVal2 += -10, 0) * Mathf.Clamp(DeltaTime, 0.016f, 0.03f));				
			//波スプレーが存在するばあい
			if(mWave != null)
			{
				if(mSpray2.transform.localPosition.y < mWave.transform.localPosition.y)
				{
					mSpray2.transform.localPosition = new Vector3(0.0f,mWave.transform.localPosition.y,6.0f);
					mStartVal2 = 250.0f;
				}
			}
			else
			{
				//タップモードじゃない場合
				if(CommandManager.GetVariable("touchevent") == 0f)
				{						
					if(mSpray2.transform.localPosition.y < 35f)
					{
						mSpray2.transform.localPosition = new Vector3(0.0f,45f,6.0f);
						mStartVal2 = 250.0f;
					}
				}
				//タップスルーモードの場合
				else
				{
					if(mSpray2.transform.localPosition.y < -138f)
					{
						Destroy(mSpray2);
					}
				}
			}
		}

        //オーバーフロースプレーが存在するか
        if (CommandManager.GetVariable("overflowsprays") == 1f)
        {
            GameObject overflow3 = KyUtil.FindSibling(gameObject, "overflow3");
            SpriteSimple sp_over3 = overflow3.GetComponent<SpriteSimple>();

            GameObject overflow4 = KyUtil.FindSibling(gameObject, "overflow4");
            SpriteSimple sp_over4 = overflow4.GetComponent<SpriteSimple>();

            //スプレー3
            if (mSpray3 != null)
            {
                mSpray3.transform.Translate(new Vector3(-30, mStartVal3 += -10, 0) * Mathf.Clamp(DeltaTime, 0.016f, 0.03f));
                //タップモードじゃない場合
                if (CommandManager.GetVariable("touchevent") == 0f)
                {
                    // Sprays 3 and 4 land on overflow3 and respawn at x -65, while 5 and 6 use
                    // overflow4 at x 65. In tap-through mode they fall to -138 instead.
                    if (mSpray3.transform.localPosition.y < overflow3.transform.localPosition.y + sp_over3.Size.y)
                    {
                        mSpray3.transform.localPosition = new Vector3(-65.0f, overflow3.transform.localPosition.y + sp_over3.Size.y, 6.0f);
                        mStartVal3 = 150.0f;
                    }
                }
                //タップスルーモードの場合
                else
                {
                    if (mSpray3.transform.localPosition.y < -138f)
                    {
                        Destroy(mSpray3);
                    }
                }
            }


            //スプレー4
            if (mSpray4 != null)
            {
                mSpray4.transform.Translate(new Vector3(25, mStartVal4 += -10, 0) * Mathf.Clamp(DeltaTime, 0.016f, 0.03f));
                //タップモードじゃない場合
                if (CommandManager.GetVariable("touchevent") == 0f)
                {
                    if (mSpray4.transform.localPosition.y < overflow3.transform.localPosition.y + sp_over3.Size.y)
                    {
                        mSpray4.transform.localPosition = new Vector3(-65.0f, overflow3.transform.localPosition.y + sp_over3.Size.y, 6.0f);
                        mStartVal4 = 170.0f;
                    }
                }
                //タップスルーモードの場合
                else
                {
                    if (mSpray4.transform.localPosition.y < -138f)
                    {
                        Destroy(mSpray4);
                    }
                }
            }


            //スプレー5
            if (mSpray5 != null)
            {
                mSpray5.transform.Translate(new Vector3(-30, mStartVal5 += -10, 0) * Mathf.Clamp(DeltaTime, 0.016f, 0.03f));
                //タップモードじゃない場合
                if (CommandManager.GetVariable("touchevent") == 0f)
                {
                    if (mSpray5.transform.localPosition.y < overflow4.transform.localPosition.y + sp_over4.Size.y)
                    {
                        mSpray5.transform.localPosition = new Vector3(65.0f, overflow4.transform.localPosition.y + sp_over4.Size.y, 6.0f);
                        mStartVal5 = 150.0f;
                    }
                }
                //タップスルーモードの場合
                else
                {
                    if (mSpray5.transform.localPosition.y < -138f)
                    {
                        Destroy(mSpray5);
                    }
                }
            }


            //スプレー6
            if (mSpray6 != null)
            {
                mSpray6.transform.Translate(new Vector3(25, mStartVal6 += -10, 0) * Mathf.Clamp(DeltaTime, 0.016f, 0.03f));
                //タップモードじゃない場合
                if (CommandManager.GetVariable("touchevent") == 0f)
                {
                    if (mSpray6.transform.localPosition.y < overflow4.transform.localPosition.y + sp_over4.Size.y)
                    {
                        mSpray6.transform.localPosition = new Vector3(65.0f, overflow4.transform.localPosition.y + sp_over4.Size.y, 6.0f);
                        mStartVal6 = 170.0f;
                    }
                }
                //タップスルーモードの場合
                else
                {
                    if (mSpray6.transform.localPosition.y < -138f)
                    {
                        Destroy(mSpray6);
                    }
                }
            }
        }

		// Unity's null comparison treats destroyed objects as null, so sprays destroyed above
		// count here. Destroy(this) removes only this component, not its GameObject.
		if(mSpray1 == null && mSpray2 == null && mSpray3 == null && mSpray4 == null && mSpray5 == null && mSpray6 == null)
		{
			Destroy(this);
		}

		return 0;
	}
		
	/// <summary>
	/// Shows both sprays and switches to StateStartPopping; the sprays move only after this call.
	/// </summary>
	public void OnStartSparyAnimation()
	{		
		KyUtil.SetVisibleWithChildren(mSpray1,true);
		KyUtil.SetVisibleWithChildren(mSpray2,true);
		mState.ChangeState(StateStartPopping);		
	}		
}
