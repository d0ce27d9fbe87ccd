/*
 * Runs a timed scene in which the public motion methods drive a figure up and down. Meanwhile
 * StateCheckDir animates water drops, a short hit effect and "doodle" sprites, and ends play once
 * 3 s pass without a motion. Each motion resets mTime. DownMotion counts swings in SwingCount and,
 * past the fifth, swaps in the next "zaru" sprite. The states run in the order StateCheckDir,
 * StopGame, FinishMotion; the last two do their setup on the frame mTime is exactly 0, so mTime
 * must be zeroed before switching to them. MakeResult turns SwingCount and IsHard into "result".
 */
using UnityEngine;
using CommandData;

public class KyHiyashi : KyScriptObject
{
	private	float mTime;
	GameObject[] mOmae = new GameObject[4];
	GameObject[] mDish = new GameObject[5];
	/// <summary>
	/// Indices 0 to 5 are shown one after another by swings 5 to 9. Index 6 is used by the hard
	/// path and for the end poses.
	/// </summary>
	GameObject[] mZaru = new GameObject[7];
	/// <summary>
	/// Indices 0 and 1 belong to the hard path, and indices 2 to 5 are shown by swings 6 to 9.
	/// </summary>
	GameObject[] mDoodle = new GameObject[6];
	
	GameObject mAse;
	GameObject mEffect;
	
	/// <summary>
	/// Together with DisappearEffect, hides the effect 0.166 s after DownMotion shows it.
	/// </summary>
	float EffectTime;
	bool DisappearEffect;
	/// <summary>
	/// Index into mZaru of the sprite in use: 0 at start, up to 5 after swings, and 6 after
	/// HardUpMotion.
	/// </summary>
	int ZaruIndex = 0;
	int SwingCount = 0;
	bool IsHard = false;
	float mDoodleTime;
	
	/// <summary>
	/// Number of drops already emitted by each stream since the last motion. Each motion resets
	/// them so every threshold fires once.
	/// </summary>
	int IsWaterDrop01 = 0;
	int IsWaterDrop02 = 0;
	
	/// <summary>
	/// Zaru positions for the resting, raised, lowered and end poses.
	/// </summary>
	Vector3 ZaruPosDefalut = new Vector3(-64.0f, -16.0f, KyConst.Z_UNIT * 4);
	Vector3 ZaruPosUp = new Vector3(-53.0f, 186.0f, KyConst.Z_UNIT * 4);
	Vector3 ZaruPosDown = new Vector3(-14.0f, -43.0f, KyConst.Z_UNIT * 4);
	Vector3 ZaruPosRight = new Vector3(65.0f, 53.0f, KyConst.Z_UNIT * 4);
	
	KyAudioElement elem;
	
	KyStateManager mState = new KyStateManager();
	
	protected override void Start()
	{
		base.Start();
		
		// The first audio element is kept for the two end sounds played in FinishMotion.
		elem = KyAudioManager.Instance.AudioElements[0];
		
		for(int index=0; index <4; ++index){
			mOmae[index] = KyUtil.FindSibling(gameObject, string.Format("omae{0}", index));
			KyUtil.SetVisibleWithChildren(mOmae[index], false);
		}
		for(int index=0; index <5; ++index){
			mDish[index] = KyUtil.FindSibling(gameObject, string.Format("dish{0}", index));
			KyUtil.SetVisibleWithChildren(mDish[index], false);
		}
		for(int index=0; index <6; ++index){
			mDoodle[index] = KyUtil.FindSibling(gameObject, string.Format("doodle{0}", index));
			KyUtil.SetVisibleWithChildren(mDoodle[index], false);
		}
		for(int index=0; index <7; ++index){
			mZaru[index] = KyUtil.FindSibling(gameObject, string.Format("zaru{0}", index));
			KyUtil.SetVisibleWithChildren(mZaru[index], false);
		}
		KyUtil.SetVisibleWithChildren(mOmae[0], true);
		KyUtil.SetVisibleWithChildren(mDish[0], true);
		KyUtil.SetVisibleWithChildren(mZaru[0], true);
		
		mAse = KyUtil.FindSibling(gameObject, "ase");
		KyUtil.SetVisibleWithChildren(mAse, false);
		
		mEffect = KyUtil.FindSibling(gameObject, "effect");
		KyUtil.SetVisibleWithChildren(mEffect, false);
		
		mState.ChangeState(StateCheckDir);
	}
	
	protected override void UpdateCore()
	{
		mState.Execute();
	}
	
	int StateCheckDir()
	{
		if(DisappearEffect)
		{
			if(EffectTime < 0.166f)
			{
				EffectTime += DeltaTime;
			}
			else
			{
				KyUtil.SetVisibleWithChildren(mEffect, false);
				EffectTime = 0.0f;
				DisappearEffect = false;
			}
		}
		
		// Any motion resets mTime, so reaching 3 s means 3 s without one. mTime is zeroed before
		// the switch so StopGame does its setup on its first frame.
		if(mTime < 3.0f)
		{
			mTime += DeltaTime;
		}
		else
		{
			mTime = 0.0f;
			CommandManager.MoveFrame(3000, 2);
			
			mState.ChangeState(StopGame);
			return 0;
		}
		
		// On the hard path, doodle0 is swapped for doodle1 after 0.666 s. mDoodleTime is never
		// reset, so after that the swap repeats every frame.
		if(IsHard)
		{
			if(mDoodleTime < 0.666f)
			{
				mDoodleTime += DeltaTime;
			}
			else
			{
				KyUtil.SetVisibleWithChildren(mDoodle[0], false);
				KyUtil.SetVisibleWithChildren(mDoodle[1], true);
			}
		}
		else if(SwingCount < 5)
		{
			// Drops stop after five swings.
			ShowWaterDropAnimation();
		}
		
		return 0;
	}
	
	void ShowWaterDropAnimation()
	{
		bool IsFlow01 = false;
		bool IsFlow02 = false;
		
		// Fewer drops are scheduled as SwingCount grows: three per stream at swing 0, down to one
		// from stream 1 and none from stream 2 at swing 4. For example, at swing 0 with mTime 0.9,
		// stream 1 fires at >0.5 and stream 2 at >0.833, and the next stream-1 drop waits for
		// 1.333.
		if(SwingCount == 0)
		{
			// Each condition also tests the counter, so a stream emits at most one drop per frame.
			if((mTime > 0.5f && IsWaterDrop01 == 0) || (mTime > 1.333f && IsWaterDrop01 == 1) || (mTime > 2.166f && IsWaterDrop01 == 2))
			{
				IsFlow01 = true;
				IsWaterDrop01++;
			}
			
			if((mTime > 0.833f && IsWaterDrop02 == 0) || (mTime > 1.833f && IsWaterDrop02 == 1) || (mTime > 2.666f && IsWaterDrop02 == 2))
			{
				IsFlow02 = true;
				IsWaterDrop02++;
			}
		}
		else if(SwingCount == 1)
		{
			if((mTime > 0.5f && IsWaterDrop01 == 0) || (mTime > 1.666f && IsWaterDrop01 == 1))
			{	
				IsFlow01 = true;
				IsWaterDrop01++;
			}
			
			if((mTime > 1.166f && IsWaterDrop02 == 0) || (mTime > 2.166f && IsWaterDrop02 == 1))
			{
				IsFlow02 = true;
				IsWaterDrop02++;
			}
		}
		else if(SwingCount == 2)
		{
			if((mTime > 0.5f && IsWaterDrop01 == 0) || (mTime > 2.166f && IsWaterDrop01 == 1))
			{
				IsFlow01 = true;
				IsWaterDrop01++;
			}
			
			if((mTime > 1.333f && IsWaterDrop02 == 0))
			{
				IsFlow02 = true;
				IsWaterDrop02++;
			}
		}
		else if(SwingCount == 3)
		{
			if((mTime > 1.0f && IsWaterDrop01 == 0))
			{
				IsFlow01 = true;
				IsWaterDrop01++;
			}
			
			if((mTime > 2.166f && IsWaterDrop02 == 0))
			{
				IsFlow02 = true;
				IsWaterDrop02++;
			}
		}
		else if(SwingCount == 4)
		{
			if(mTime > 1.0f && IsWaterDrop01 == 0)
			{
				IsFlow01 = true;
				IsWaterDrop01++;
			}
		}
		
		if(IsFlow01)
		{
			// Each drop is a new object placed under the current zaru at offset (0,-80). It is
			// stepped through the 11-entry DeltaYTable with an Interval of 0.12.
			GameObject zaru02 = CommandManager.CreateKyObject("drop", "hiyashi/hiyashi_03_02");
			
			KyUtil.SetVisibleWithChildren(zaru02, true);
			zaru02.transform.localPosition = mZaru[ZaruIndex].transform.localPosition + new Vector3(0.0f, -80.0f, 0.0f);
			
			KyStepTranslater Water = zaru02.AddComponent<KyStepTranslater>();
			Water.DeltaYTable = new int[]{0, -5, -15, -25, -35, -45, -55, -65, -75, -85, -95};
			Water.Interval = 0.12f;
		}
		
		if(IsFlow02)
		{
			GameObject zaru02_1 = CommandManager.CreateKyObject("drop2", "hiyashi/hiyashi_03_02");
			
			KyUtil.SetVisibleWithChildren(zaru02_1, true);
			zaru02_1.transform.localPosition = mZaru[ZaruIndex].transform.localPosition + new Vector3(-30.0f, -78.0f, 0.0f);
			
			KyStepTranslater Water1 = zaru02_1.AddComponent<KyStepTranslater>();
			Water1.DeltaYTable = new int[]{0, -5, -15, -25, -35, -45, -55, -65, -75, -85, -95};
			Water1.Interval = 0.12f;
		}
	}
	
	int StopGame()
	{
		// Setup runs on the first frame because mTime was zeroed before the switch. Adding
		// DeltaTime right after keeps it from running again.
		if(mTime == 0.0f)
		{
			KyUtil.SetVisibleWithChildren(mOmae[0], false);
			KyUtil.SetVisibleWithChildren(mOmae[1], false);
			KyUtil.SetVisibleWithChildren(mOmae[2], false);
			KyUtil.SetVisibleWithChildren(mOmae[3], true);
			
			//駄々こねる以外
			if(!IsHard)
			{
				// On the hard path, zaru6 is already visible from HardUpMotion.
				KyUtil.SetVisibleWithChildren(mZaru[ZaruIndex], false);
				KyUtil.SetVisibleWithChildren(mZaru[6], true);
			}
			mZaru[6].transform.localPosition = ZaruPosRight;
			mZaru[6].transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 270.0f);
		
			//駄々こねる以外
			if(!IsHard)
			{
				// ZaruIndex only reaches 1 at swing 5, so at most five swings pick dish1 and more
				// pick dish3. FinishMotion then follows on with dish2 or dish4.
				if(ZaruIndex <= 1)
				{
					KyUtil.SetVisibleWithChildren(mDish[0], false);
					KyUtil.SetVisibleWithChildren(mDish[1], true);
				}
				else
				{
					KyUtil.SetVisibleWithChildren(mDish[0], false);
					KyUtil.SetVisibleWithChildren(mDish[3], true);
				}
				
			
			}
			mTime += DeltaTime;
		}
		else if(mTime < 2.5f)
		{
			mTime += DeltaTime;
		}
		else
		{
			mTime = 0.0f;
			mState.ChangeState(FinishMotion);
		}
		return 0;
	}
	
	int FinishMotion()
	{
		if(mTime == 0.0f)
		{
			KyUtil.SetVisibleWithChildren(mOmae[1], false);
			KyUtil.SetVisibleWithChildren(mOmae[2], false);
			KyUtil.SetVisibleWithChildren(mOmae[3], false);
			KyUtil.SetVisibleWithChildren(mOmae[0], true);
			
			mZaru[6].transform.localPosition = ZaruPosDefalut;
			mZaru[6].transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			
			//通常の場合で回数が最後以外かチェック
			if(SwingCount != 5 || IsHard)
			{
				// Reached unless there were exactly five swings on the normal path. Only that case
				// hides ase and plays "jgl_fun"; four or six swings, or the hard path, get
				// "jgl_disappointed1".
				KyUtil.SetVisibleWithChildren(mAse, true);
				
				elem.Play("jgl_disappointed1", false, 1f, 1f, 1f);
			}
			else
			{
				elem.Play("jgl_fun", false, 1f, 1f, 1f);
			}
			
			//駄々こねる以外
			if(!IsHard)
			{
				if(ZaruIndex <= 1)
				{
					KyUtil.SetVisibleWithChildren(mDish[1], false);
					KyUtil.SetVisibleWithChildren(mDish[2], true);
				}
				else
				{
					KyUtil.SetVisibleWithChildren(mDish[3], false);
					KyUtil.SetVisibleWithChildren(mDish[4], true);
				}
			}
			mTime += DeltaTime;
		}
		else if(mTime < 3.333f)
		{
			mTime += DeltaTime;
		}
		else
		{
			// The state is not changed here, so MoveFrame is called again on every frame after
			// 3.333 s.
			CommandManager.MoveFrame(6000, 1);
		}
		return 0;
	}
	
	/// <summary>
	/// Raises the current zaru and restarts the timer and drop schedule without counting a swing;
	/// only DownMotion counts.
	/// </summary>
	public void UpMotion()
	{
		mTime = 0.0f;
		
		IsWaterDrop01 = 0;
		IsWaterDrop02 = 0;
		
		KyUtil.SetVisibleWithChildren(mOmae[0], false);
		KyUtil.SetVisibleWithChildren(mOmae[2], false);
		KyUtil.SetVisibleWithChildren(mOmae[1], true);
		
		mZaru[ZaruIndex].transform.localPosition = ZaruPosUp;
	}
	
	public void DownMotion()
	{
		mTime = 0.0f;
		// The count rises before the checks below, so the first down is swing 1.
		SwingCount++;
		
		IsWaterDrop01 = 0;
		IsWaterDrop02 = 0;
		
		KyUtil.SetVisibleWithChildren(mOmae[1], false);
		KyUtil.SetVisibleWithChildren(mOmae[2], true);
		
		KyUtil.SetVisibleWithChildren(mEffect, true);
		
		DisappearEffect = true;
	
		mZaru[ZaruIndex].transform.localPosition = ZaruPosDown;
	
		if(!IsHard)
		{
			// Swings 6 to 9 show doodle2 to doodle5.
			if(5 < SwingCount && SwingCount < 10)
			{
				KyUtil.SetVisibleWithChildren(mDoodle[SwingCount - 4], true);
			}
			
			// Swings 5 to 9 swap to the next zaru. At swing 5, zaru0 is hidden, zaru1 shown and
			// ZaruIndex goes from 0 to 1, keeping ZaruIndex equal to SwingCount - 4. From swing 10
			// on nothing changes and zaru5 stays.
			if(4 < SwingCount && SwingCount < 10)
			{
				KyUtil.SetVisibleWithChildren(mZaru[SwingCount - 5], false);
				mZaru[SwingCount - 4].transform.localPosition = ZaruPosDown;
				KyUtil.SetVisibleWithChildren(mZaru[SwingCount - 4], true);
				ZaruIndex++;
			}
		}
	}
	
	public void HardUpMotion()
	{
		// IsHard is never cleared, so drops stop for good. With ZaruIndex at 6, DownMotion then
		// moves zaru6.
		mTime = 0.0f;
		IsHard = true;

		KyUtil.SetVisibleWithChildren(mOmae[0], false);
		KyUtil.SetVisibleWithChildren(mOmae[2], false);
		KyUtil.SetVisibleWithChildren(mOmae[1], true);
		
		KyUtil.SetVisibleWithChildren(mZaru[ZaruIndex], false);
		KyUtil.SetVisibleWithChildren(mZaru[6], true);
		mZaru[6].transform.localPosition = ZaruPosUp;
		
		KyUtil.SetVisibleWithChildren(mDoodle[0], true);
		ZaruIndex = 6;
	}
	
	public void ShowEnding()
	{
		// Only acts from StateCheckDir, so later calls do not restart StopGame. Unlike the timeout
		// path, it does not call MoveFrame(3000, 2).
		if (mState.State == StateCheckDir)
		{
			KyUtil.SetVisibleWithChildren(mEffect, false);
			mTime = 0.0f;
			mState.ChangeState(StopGame);
		}
	}
	
	public void MakeResult()
	{
		// IsHard is tested first, so the hard path gives 0 and secret 61 whatever SwingCount is.
		// Otherwise 0 swings give 0, 1 to 4 give 2, exactly 5 gives 3, and 6 or more give 1.
		if(IsHard || SwingCount == 0)
		{
			if (IsHard)
			{
				//駄々をこねるを選んだ
				CommandManager.SetVariable("secret", 61);
			}
			CommandManager.SetVariable("result", 0);
		}
		else if(SwingCount >= 1 && SwingCount <= 4)
		{
			CommandManager.SetVariable("result", 2);
		}
		else if(SwingCount >= 6)
		{
			CommandManager.SetVariable("result", 1);
		}
		else if(SwingCount == 5)
		{
			CommandManager.SetVariable("result", 3);
		}
	}
}
