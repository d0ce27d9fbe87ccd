/*
 * Runs a crossing scene in which the friend and omae walk up the screen at SPEED units per second
 * while cars appear at set heights. Each update runs OmaeStateCheck, then FriendStateCheck; they
 * share mStateManager.Sequence and the flags mIsFriendWalkingSide, mIsOmaeOnSide and
 * mIsOmaeMovingToRoof. Dragging moves omae sideways, and an upward drag after the friend turns
 * starts a climb. When omae reaches either side, the result is set from the time counted since
 * StartTime. Outside calls to StartTime and MoveFriend drive the timing and the friend's sideways
 * walk.
 */
using UnityEngine;

/// <summary>
/// 自動車横断 [CarSide]
/// 
/// Bet1:変数[result]  0=あきらめた 1=彼女助けた 2=時間切れ
/// </summary>
public class KyCarSide : KyScriptObject
{
	private const int SPEED = 45;

	private GameObject mOmae = null;
	private GameObject mFriend = null;
	private GameObject[] mCar = new GameObject[6];
	
	private bool mIsFriendWalkingSide = false;			// 彼女が歩き始めた判定	
	private float mElapsedTime = 0;

	// 人間動いているか
	private bool mIsOmaeOnSide = false;					// 男が横断したかどうか判定
	private bool mIsOmaeMoving = false;					// 動いているかどうか判定
	private bool mIsOmaeMovingToRoof = false;			// 車が屋根に上る際のアニメーション判定

	private bool isYomanaiMode = false;

	/// <summary>
	/// mElapsedTime grows only after StartTime has set this flag.
	/// </summary>
	private bool mCheckTime = false;
	
	private KyStateManager mStateManager = new KyStateManager();
	private KyInputDrag mInput = new KyInputDrag();
	
	protected override void Start()
	{
		base.Start();
		
		mOmae = KyUtil.FindSibling(base.gameObject, "omae");
		mFriend = KyUtil.FindSibling(base.gameObject, "friend");
		
		for (int i = 0; i < 6; ++i)
		{
			mCar[i] = KyUtil.FindSibling(base.gameObject, "car_" + i);
		}

		if (GameEngine.GameMode == KyConst.GameMode.Yomanai)
		{
			isYomanaiMode = true;
			CommandManager.SetVariable("result", 3.0f);
		}
		
		mStateManager.ChangeState(StateMoving);
	}
	
	protected override void UpdateCore()
	{
		mStateManager.Execute();
	}
	
	int StateMoving()
	{
		if (mCheckTime)
		{
			mElapsedTime += DeltaTime;
		}
		
		// Omae is checked first, so a crossing detected in this call is already seen by the
		// friend's step 5 check in the same call.
		OmaeStateCheck();
		FriendStateCheck();
		
		return 0;
	}

	/// <summary>
	/// Extra rightward speed for the friend: 300 when she is left of omae, (85 - distance) * 3
	/// within 85 units, and 0 farther away. For example, a distance of 60 gives 75.
	/// </summary>
	private int GetAdditionalDeltaX()	// 誤差
	{
		int value = 0;
		
		if (mFriend.transform.localPosition.x < mOmae.transform.localPosition.x)
		{
			value = 300;
		}
		else
		{
			float distance = Vector3.Distance(mFriend.transform.localPosition, mOmae.transform.localPosition);
			
			if (distance < 85)
			{
				value = (85 -(int)distance) * 3;
			}
		}

		return value;
	}
	
	void FriendStateCheck()
	{
		if (mIsFriendWalkingSide)
		{
			// After the turn, step 3 moves the friend only while omae climbs and the extra speed
			// is above 0. Step 4, set by MoveFriend, moves her right at 90 units per second plus
			// the extra.
			if (mStateManager.Sequence == 3)
			{
				if (mIsOmaeMovingToRoof)
				{					
					int destinationDelta = GetAdditionalDeltaX();	// 勘で足し算
					
					if (destinationDelta > 0)
					{
						mFriend.transform.Translate(new Vector3(90 + destinationDelta, 0) * DeltaTime);
					}
				}
			}
			else if (mStateManager.Sequence == 4)
			{
				int destinationDelta = 0;

				if (mIsOmaeMovingToRoof)
				{					
					destinationDelta = GetAdditionalDeltaX();	// 勘で足し算					
				}
				
				mFriend.transform.Translate(new Vector3(90 + destinationDelta, 0) * DeltaTime);
				
				// Past x 230 she snaps to (215,10) and step 5 begins. If omae has crossed by then,
				// the frame jumps to 300 and the state stops; otherwise frame 500 is chosen once
				// after 3 seconds.
				if (mFriend.transform.localPosition.x > 230)
				{
					mFriend.GetComponent<SpriteTexAnim>().AnimationIndex = 2;
					mFriend.transform.localPosition = new Vector3(215, 10, 9);

					mStateManager.Sequence++;

					DebugUtil.Log("## Friend MovingTime: " + mElapsedTime);
				}
			}
			else if (mStateManager.Sequence == 5)
			{
				if (mIsOmaeOnSide)
				{
                    CommandManager.MoveFrame(300, 0);
					mStateManager.ChangeState(null);
				}
				else if (mElapsedTime > 3.0f)
				{
					CommandManager.MoveFrame(500, 0);
					mStateManager.Sequence++;
				}
			}
		}
		else
		{
			// Before the turn, the friend's height drives steps 0 to 3: one car appears above
			// -175, it is swapped for the next above -95, the third appears above -10, and above 5
			// she turns and the frame jumps to 150.
			mFriend.transform.Translate(new Vector3(0, SPEED) * DeltaTime);
			
			if (mStateManager.Sequence == 0)
			{
				if (mFriend.transform.localPosition.y > -175)
				{
					mCar[0].transform.localPosition = new Vector3(-10, 145, 9);
					KyUtil.SetVisibleWithChildren(mCar[0], true);
					KyAudioManager.Instance.PlayOneShot("se_car");
					
					mStateManager.Sequence++;
				}
			}
			else if (mStateManager.Sequence == 1)
			{
				if (mFriend.transform.localPosition.y > -95)
				{
					Destroy(mCar[0]);
					mCar[1].transform.localPosition = new Vector3(-6, 125, 9);
					KyUtil.SetVisibleWithChildren(mCar[1], true);
					
					mStateManager.Sequence++;
				}
			}
			else if (mStateManager.Sequence == 2)
			{
				if (mFriend.transform.localPosition.y > -10)
				{
					Destroy(mCar[1]);
					mCar[2].transform.localPosition = new Vector3(0, 75, 9);
					KyUtil.SetVisibleWithChildren(mCar[2], true);
					KyAudioManager.Instance.PlayOneShot("se_car");
					
					mStateManager.Sequence++;
				}
			}
			else if (mStateManager.Sequence == 3)
			{
				if (mFriend.transform.localPosition.y > 5)
				{
					mFriend.GetComponent<SpriteTexAnim>().AnimationIndex = 1;

					if (!mIsOmaeOnSide)
					{
						mOmae.GetComponent<SpriteTexAnim>().AnimationIndex = 1;
					}

					CommandManager.MoveFrame(150, 0);
					mIsFriendWalkingSide = true;
				}
			}
		}
	}
	
	public void StartTime()
	{
		mCheckTime = true;
		mElapsedTime = 0;
	}
	
	public void MoveFriend()
	{
		mFriend.GetComponent<SpriteTexAnim>().AnimationIndex = 0;
		mStateManager.Sequence = 4;
	}
	
	void OmaeStateCheck()
	{
		if (!mIsOmaeOnSide)
		{
			// 男の移動
			if (!mIsFriendWalkingSide)
			{
				mOmae.transform.Translate(new Vector3(0, SPEED) * DeltaTime);
			}

			// 入力取得
			if (!CommandManager.PreviewMode)
			{
				// Input is polled only outside preview mode.
				mInput.Update();
			}
			
			SpriteTexAnim anim = mOmae.GetComponent<SpriteTexAnim>();
			
			if (mInput.InputState == KyInputDrag.State.TouchDown)
			{
				if (anim.AnimationIndex != 0)
				{
					anim.AnimationIndex = 0;
				}
				
				if (! mIsOmaeMovingToRoof)	// まだ屋根に上っていなかったら
				{
					// 屋根に上る
					if (mIsFriendWalkingSide)							// 彼女横断済み && まだ屋根に上っていなかったら
					{
						// A drag counts as upward when its y delta exceeds its x delta and is over
						// 20. The tween then takes omae to (5,55) over 1.5 seconds and sets result
						// 0 (3 in Yomanai mode) and secret 49.
						if (mInput.DeltaPosition.y > mInput.DeltaPosition.x)
						{
							// 上方向にドラッグの判定
							if (mInput.DeltaPosition.y > 20)
							{
								KyTweener tween = mOmae.AddComponent<KyTweener>();
								tween.IgnoreZ = false;
								tween.AutoDestroy = true;
								tween.UseFlag = KyTweener.UseFlags.UsePosition;
								tween.StartPosition = mOmae.transform.localPosition;
								tween.EndPosition = new Vector3(5, 55, 0);
								tween.Duration = 1.5f;
								tween.UseScriptTime = true;
								
								mIsOmaeMovingToRoof = true;
								
								if (isYomanaiMode)
								{
									CommandManager.SetVariable("result", 3.0f);
								}
								else
								{
									CommandManager.SetVariable("result", 0.0f);
								}

								CommandManager.SetVariable("secret", 49.0f);
								
								KyAudioManager.Instance.Play("se_walk", true, 1.0f, 1.0f, 1.0f);
							}
						}
					}
					
					// 右左移動
					float movedX = mOmae.transform.localPosition.x + mInput.DeltaPosition.x * 0.5f;
					// Each update applies half of the drag's x delta; sideways moves stop once the
					// climb starts.
					Vector3 vec = new Vector3(movedX, mOmae.transform.localPosition.y, mOmae.transform.localPosition.z);
					mOmae.transform.localPosition = vec;
					
					mIsOmaeMoving = true;		// UI動かしているか判定
				}
			}
			else if (mIsOmaeMovingToRoof)
			{
				if (anim.AnimationIndex != 0)
				{
					anim.AnimationIndex = 0;
				}
			}
			else if (mIsOmaeMoving && mIsFriendWalkingSide)
			{
				// When a drag ends after the friend has turned, omae returns to animation index 1.
				mIsOmaeMoving = false;
				
				if (anim.AnimationIndex != 1)
				{
					anim.AnimationIndex = 1;
				}
			}

			// 屋根に上っているときだけ上に動く
			if (mIsOmaeMovingToRoof && mOmae.GetComponent<KyTweener>() == null)
			{
				// After the climb tween removes itself, omae keeps walking up until y 200.
				if (mOmae.transform.localPosition.y < 200)
				{
					mOmae.transform.Translate(new Vector3(0, SPEED) * DeltaTime);
					
				}
				
			}
			
			// 男横断完了判定
			if (mOmae.transform.localPosition.x < 0)
			{
				
				// Left of x 0 the crossing line is y - 2x > 380; for example, (-50,290) gives 290
				// + 100 - 380 = 10, which passes. This side gives result 1 (2 in Yomanai mode),
				// and mIsOmaeOnSide stops all later checks.
				if (mOmae.transform.localPosition.y - 2 * mOmae.transform.localPosition.x - 380 > 0)
				{	
						mIsOmaeOnSide = true;
						anim.AnimationIndex = 2;
						
						if (isYomanaiMode)
						{
							CommandManager.SetVariable("result", 2.0f);
						}
						else
						{
							CommandManager.SetVariable("result", 1.0f);
						}
				}
			}
			else
			{
				
				// At x 0 or more the line is y + 5x > 1100; for example, (200,110) gives 10, which
				// passes.
				if (mOmae.transform.localPosition.y + 5 * mOmae.transform.localPosition.x - 1100 > 0)
				{			
					mIsOmaeOnSide = true;

					// 結果ここでいれる
					anim.AnimationIndex = 3;
					
					DebugUtil.Log("## Omae MovingTime: " + mElapsedTime);
					
					// On this side, crossing within 3 seconds of StartTime gives 3 and later gives
					// 2; Yomanai mode gives 0 and 1 instead.
					if (isYomanaiMode)
					{
						if (mElapsedTime < 3.0f)
						{
							CommandManager.SetVariable("result", 0.0f);
						}
						else
						{
							CommandManager.SetVariable("result", 1.0f);
						}
					}
					else
					{
						if (mElapsedTime < 3.0f)		// 3秒以内に
						{
							CommandManager.SetVariable("result", 3.0f);
						}
						else	// タイムオーバー
						{
							CommandManager.SetVariable("result", 2.0f);
						}
					}
				}
			}
		}
	}
}
