/*
 * Drives a riverside scene from a state machine that calls StateCheckDir on every update. That
 * method flips the girl's sprite animation on a call counter. Once the hand is released and a
 * scream has started, it also reveals nine scream sprites one by one and finally sets omaeRun.
 * Outside calls change the shared flags mRelease, mScream and IsReleaseHandEver: ReleaseHand sets
 * the release, StartScream scores and jumps frames, CatchBicycle scores a catch and resets, and
 * RemoveScreamEffect hides the sprites.
 */
using UnityEngine;

/// <summary>
/// 川で話しかける(自転車)
/// 
/// Bet1:変数[omaeRun]:1で男走らせる
/// </summary>
public class KyBicycle : KyScriptObject
{
	private GameObject mGirl = null;
	/// <summary>
	/// Holds the sprites wawa0 to wawa8; Start hides all of them, and a scream reveals them in
	/// index order.
	/// </summary>
	private GameObject[] wawa = new GameObject[9];	// wawa0~8

	private int mRelease = 0;
	private int mTime = 0;
	private int mScreamTime = 0;
	private bool mScream = false;
	/// <summary>
	/// Once ReleaseHand has run, this stays true; CatchBicycle clears mRelease but not this flag,
	/// so StartScream can tell a first attempt from a later one.
	/// </summary>
	private bool IsReleaseHandEver = false;

	KyAudioElement elem = null;

	private bool isYomanaiMode = false;

	private KyStateManager mState = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();

		elem = KyAudioManager.Instance.AudioElements[0];

		mGirl = KyUtil.FindSibling(base.gameObject, "girl");

		for (int i = 0; i < 9; ++i)
		{
			wawa[i] = KyUtil.FindSibling(base.gameObject, "wawa" + i.ToString());
			KyUtil.SetVisibleWithChildren(wawa[i], false);
		}

		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			isYomanaiMode = true;
		}
		
		mState.ChangeState(StateCheckDir);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}
	
	int StateCheckDir()
	{
		if (mRelease == 0)
		{		// 手離す前
			// Counts update calls, not seconds: the animation changes every 60th call before
			// release and every 30th while screaming. Index 0 goes to 1, 1 goes randomly to 2 or
			// back to 0, and 2 goes back to 0; any other index is left alone.
			if (mTime % 60 == 0)
			{
				if (mGirl.GetComponent<KySpriteAnimation>().AnimationIndex == 0)
				{
					mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
				}
				else if (mGirl.GetComponent<KySpriteAnimation>().AnimationIndex == 1)
				{
					if (Random.Range(0, 2) == 0)
					{
						mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
					}
					else
					{
						mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
					}
				}
				else if (mGirl.GetComponent<KySpriteAnimation>().AnimationIndex == 2)
				{
					mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				}
			}
		}
		else if (mRelease == 1 && mScream)
		{		// 手離した
			if (mTime % 30 == 0)
			{
				if (mGirl.GetComponent<KySpriteAnimation>().AnimationIndex == 0)
				{
					mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 1;
				}
				else if (mGirl.GetComponent<KySpriteAnimation>().AnimationIndex == 1)
				{
					if (Random.Range(0, 2) == 0)
					{
						mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 2;
					}
					else
					{
						mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
					}
				}
				else if (mGirl.GetComponent<KySpriteAnimation>().AnimationIndex == 2)
				{
					mGirl.GetComponent<KySpriteAnimation>().AnimationIndex = 0;
				}
			}		
		}
		
		mTime++;

		if (mRelease == 1 && mScream)
		{		// 悲鳴
			// Reveals one sprite every 10 calls: a count of 0 shows wawa0, 10 shows wawa1, and so
			// on up to 80, which shows wawa8. The 80 limit keeps mScreamTime/10 inside the
			// nine-element array.
			if (mScreamTime % 10 == 0 
				&& mScreamTime <= 80)
			{
				KyUtil.SetVisibleWithChildren( wawa[mScreamTime/10], true);
			}
			// Fires only on the exact count 200, so omaeRun is set once; mScreamTime is never
			// reset, so a later scream continues from the old count.
			if (mScreamTime == 200)
			{
				CommandManager.SetVariable("omaeRun", 1.0f);
			}
						
			mScreamTime++;
		}
		return 0;
	}
	
	// 悲鳴開始
	public void StartScream()
	{
		// Scores only while the hand is still held: if it was never released the result is 1, and
		// if it was released earlier the result is 2 (1 in Yomanai mode). With the hand currently
		// released, the call only starts the scream.
		if (mRelease == 0)
		{
			if (!IsReleaseHandEver)
			{
				CommandManager.SetVariable( "result" , 1.0f );
			}
			else if (IsReleaseHandEver)
			{
				if (isYomanaiMode)
				{
					CommandManager.SetVariable( "result" , 1.0f );
				}
				else
				{
					CommandManager.SetVariable( "result" , 2.0f );
				}
			}

			CommandManager.MoveFrame(9800, 1);		// 9800:成功 失敗はそのまま次へ
		}

		mScream = true;

	}

	public void ReleaseHand()
	{
		IsReleaseHandEver = true;
		mRelease = 1;
	}
	
	// 自転車捕まった (成功)
	public void CatchBicycle()
	{
		// A catch scores only during a scream, giving result 3 (0 in Yomanai mode); in every case
		// the release and scream flags and the scream sprites are reset afterwards.
		if (mScream)
		{
			if (isYomanaiMode)
			{
				CommandManager.SetVariable("result", 0.0f);
			}
			else
			{
				CommandManager.SetVariable("result", 3.0f);
			}

			CommandManager.MoveFrame(9800, 1);
		}

		mScream = false;
		mRelease = 0;

		for (int i = 0; i < 9; ++i)
		{
			KyUtil.SetVisibleWithChildren( wawa[i], false);
		}
	}

	// 悲鳴を消す
	public void RemoveScreamEffect()
	{
		for (int i = 0; i < 9; ++i)
		{
			KyUtil.SetVisibleWithChildren( wawa[i], false);
		}

		// 無理なまま失敗
		if (isYomanaiMode && mRelease != 0)
		{
			// In Yomanai mode, removing the effect while the hand is still released records result
			// 3.
			CommandManager.SetVariable("result", 3.0f);
		}
	}

    public void OmaeRePosition()
    {
        GameObject lOmae = KyUtil.FindSibling(base.gameObject, "omae");
        // Sets x to 134 for animation index 0 and 79 for index 1; any other index leaves the
        // position unchanged.
        if (lOmae.GetComponent<KySpriteAnimation>().AnimationIndex == 0)
        {
            lOmae.transform.localPosition = new Vector3(134, -20, 9);
        }
        else if (lOmae.GetComponent<KySpriteAnimation>().AnimationIndex == 1)
        {
            lOmae.transform.localPosition = new Vector3(79, -20, 9);
        }
    }
}
