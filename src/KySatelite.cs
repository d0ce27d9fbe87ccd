/*
 * Moves the satelite object in three timed legs each frame until the "move" variable is 1. It
 * first drifts down-left until its y falls below -200. It then arcs, since mY drops by 10 per
 * frame, and finally slides left while mX slows by 10 per frame to 0.
 */
using UnityEngine;

public class KySatelite : KyScriptObject
{
	private GameObject mSate;
	int frame_count = 0;
	Vector3 pos;
	private int mMove;			// 遷移可能時に飛行船を出現させない.

	// Setter.
	public float mX = -80f;
	public float mY = -120f;
	
	private KyStateManager mState = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();
		
		mSate = KyUtil.FindSibling(gameObject, "satelite");
		
		mState.ChangeState(StateCheckDir);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}
	
	private int StateCheckDir()
	{
		// シークレットの出現条件を満たしたらアッピール停止.
		mMove = (int)CommandManager.GetVariable("move");
		if (mMove == 1)
		{
			// Sequence 100 has no branch and pos stops updating, so the object freezes where it
			// is.
			mState.Sequence = 100;	// 無限ループから脱出.
		}
		else
		{
			// 飛行船の位置を取得し続ける.
			pos = mSate.transform.localPosition;
		}
		
		if (mState.Sequence == 0)
		{
			// 出現さる.
			if (pos.y >= -200f)
			{
				mSate.transform.Translate( new Vector3(mX, mY, 0f) * DeltaTime);
				frame_count++;
			}
			else
			{
				DebugUtil.Log("Remon_x : " + pos.x);
				DebugUtil.Log("Remon_y : " + pos.y);
				
				mState.Sequence++;
				
				// 奥へ移動するような表示(なんちゃって).
				mY = 220f;
				mX = -120f;
				mSate.transform.Translate( new Vector3(mX, mY, 0f) * DeltaTime);
			}
		}
		else if (mState.Sequence == 1)
		{
			if (pos.y >= -200f)
			{	
				// 右に到達するまで移動する.
				mSate.transform.Translate( new Vector3(mX, mY, 0f) * DeltaTime);
				
				// Starts at 220 upward and turns downward after 22 frames.
				mY -= 10;
			}
			else
			{
				mState.Sequence++;
				
				// さらに速度アップ!!.
				mX = -200f;
			}
		}
		else if (mState.Sequence == 2)
		{
			// From -200 this takes 21 frames. Sequence 3 then has no branch, so the object stops.
			if (mX <= 0)
			{
				// 右に到達するまで移動する.
				mSate.transform.Translate( new Vector3(mX, 0f, 0f) * DeltaTime);
				mX += 10;
			}
			else
			{
				// 奥に行く表現.
				mState.Sequence++;
			}
		}		
		
		return 0;
	}	
}
