/*
 * Animates a hand dropping frisk pieces each time HandMove is called, and MakeResult scores the
 * final count. The first twenty calls drop one piece each to a fixed landing spot from mPosition.
 * After that, a call starts a loop in StateCheckDir that keeps dropping pieces to random spots
 * until sixty exist, showing three pile objects along the way. StateCheckDir also moves the frame
 * once ten seconds pass after the latest HandMove call. HandTime and TimeSequece are shared by
 * both hand motions and are reset by HandMove.
 */
using System;
using UnityEngine;
using JsonFx.Json;

public class KyFrisk : KyScriptObject
{
	bool IsStart;
	float mTime;
	/// <summary>
	/// Holds every piece created; the endless loop stops adding at 60, matching the array size.
	/// </summary>
	GameObject[] mFrisk = new GameObject[60];
	GameObject[] aLotFrisk = new GameObject[3];
	/// <summary>
	/// Landing spots for the first twenty pieces; DropFrisk only runs while frisk_count is below
	/// 20, so the index stays in range.
	/// </summary>
	Vector3[] mPosition = new Vector3[20];
	GameObject mOmae;
	Vector3 mHandPos0 = new Vector3(56, 92, 10);
	Vector3 mHandPos1 = new Vector3(56, 107, 10);
	KyTweener tweener;
	bool IsHandMove;
	float HandTime;
	private KyStateManager mState = new KyStateManager();
	int frisk_count;
	int TimeSequece;
	bool overTwenty=false;
	/// <summary>
	/// Depth for the next piece, counted down by every creation and by each random landing spot, so
	/// newer pieces get smaller z values; the first piece is created at z 8.
	/// </summary>
	int zPos=8;
	
	protected override void Start()
	{
		base.Start();
		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mPosition[0] = new Vector3(-69, -102, 8);
		mPosition[1] = new Vector3(-80, -135, 7);
		mPosition[2] = new Vector3(-70, -105, 6);
		mPosition[3] = new Vector3(-78, -111, 5);
		mPosition[4] = new Vector3(-88, -105, 4);
		mPosition[5] = new Vector3(-86, -142, 3);
		mPosition[6] = new Vector3(-79, -123, 2);
		mPosition[7] = new Vector3(-54, -126, 1); 
		mPosition[8] = new Vector3(-75, -139, 0);
		mPosition[9] = new Vector3(-83, -130, -1);
		mPosition[10] = new Vector3(-87, -115, -2);
		mPosition[11] = new Vector3(-79, -124, -3);
		mPosition[12] = new Vector3(-77, -118, -4);
		mPosition[13] = new Vector3(-84, -115, -5);
		mPosition[14] = new Vector3(-76, -132, -6);
		mPosition[15] = new Vector3(-103, -104, -7);
		mPosition[16] = new Vector3(-55, -101, -8);
		mPosition[17] = new Vector3(-90, -106, -9);
		mPosition[18] = new Vector3(-88, -115, -10);
		mPosition[19] = new Vector3(-76, -151, -11);
		
		for (int i = 0; i < 3; i++) {
			aLotFrisk[i] = KyUtil.FindSibling(gameObject, "frisk" + i);
			KyUtil.SetVisibleWithChildren(aLotFrisk[i] , false);
		}
		
		mState.ChangeState(StateCheckDir);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
	}

	private int StateCheckDir()
	{
		if (IsHandMove == true) {
			// A tweener is added on every frame of the motion: the first step drops a piece and
			// moves the hand to mHandPos0, the step at 0.1 s moves it to mHandPos1, and at 0.2 s
			// the motion ends.
			KyTweener handTween = mOmae.AddComponent<KyTweener>();
			if (HandTime >= 0.0f && TimeSequece == 0) {
				DropFrisk();
				handTween.IgnoreZ = false;
				handTween.AutoDestroy			= true;
				handTween.UseFlag				= KyTweener.UseFlags.UsePosition;
				handTween.StartPosition			= mOmae.transform.localPosition;
				handTween.EndPosition			= mHandPos0;
				handTween.Duration				= 0.08f;
				handTween.UseScriptTime			= true;
				TimeSequece++;
			} else if (HandTime >= 0.1f && TimeSequece == 1) {
				handTween.IgnoreZ = false;
				handTween.AutoDestroy			= true;
				handTween.UseFlag				= KyTweener.UseFlags.UsePosition;
				handTween.StartPosition			= mOmae.transform.localPosition;
				handTween.EndPosition			= mHandPos1;
				handTween.Duration				= 0.08f;
				handTween.UseScriptTime			= true;
				TimeSequece++;
			} else if (HandTime >= 0.2f && TimeSequece == 2) {
				IsHandMove = false;
			}
			HandTime += DeltaTime;
		}
	
		// Repeats the same two-step hand motion, dropping a piece at the start of each cycle until
		// there are 60.
		if (overTwenty == true) {
			DebugUtil.Log("Endless loop");
			KyTweener handTween1 = mOmae.AddComponent<KyTweener>();
			if (HandTime >= 0.0f && TimeSequece == 0) {
				if (frisk_count < 60) {
					EndlessFrisk();
				}
				handTween1.IgnoreZ = false;
				handTween1.AutoDestroy			= true;
				handTween1.UseFlag				= KyTweener.UseFlags.UsePosition;
				handTween1.StartPosition		= mOmae.transform.localPosition;
				handTween1.EndPosition			= mHandPos0;
				handTween1.Duration				= 0.08f;
				handTween1.UseScriptTime		= true;
				TimeSequece++;
			} else if (HandTime >= 0.1f && TimeSequece == 1) {
				handTween1.IgnoreZ = false;
				handTween1.AutoDestroy			= true;
				handTween1.UseFlag				= KyTweener.UseFlags.UsePosition;
				handTween1.StartPosition		= mOmae.transform.localPosition;
				handTween1.EndPosition			= mHandPos1;
				handTween1.Duration				= 0.08f;
				handTween1.UseScriptTime		= true;
				TimeSequece++;
			} else if (HandTime >= 0.2f && TimeSequece == 2) {
				// Once the count reaches 60, "end" becomes 2 and the loop stops.
				if (frisk_count == 60) {
					CommandManager.SetVariable("end", 2);
					overTwenty = false;
				}
				// -1 marks the end of a cycle; the check below turns it back to 0 and restarts at
				// step 0 in the same frame, so a cycle lasts a little over 0.2 s.
				HandTime = -1.0f;
			}
			if (HandTime != -1.0f) {
				HandTime += DeltaTime;
			} else if (HandTime == -1.0f) {
				HandTime = 0;
				TimeSequece = 0;
			}
		}
		if (IsStart == true) {
			// mTime is reset by each HandMove call, so this fires once ten seconds pass without
			// one.
			if (mTime >= 10.0f) {
				CommandManager.MoveFrame(6000, 1);
			} else {
				mTime += DeltaTime;
			}
		}
	
		return 0;
	}

	private void ShowLotsFrisk()
	{
		// Called before the piece is created, so these counts are the index of the new piece.
		if (frisk_count == 36) {
			KyUtil.SetVisibleWithChildren(aLotFrisk[0] , true);
		} else if (frisk_count == 46) {
			KyUtil.SetVisibleWithChildren(aLotFrisk[1] , true);
		} else if (frisk_count == 56) {
			KyUtil.SetVisibleWithChildren(aLotFrisk[2] , true);
		}
 	}

	private void EndlessFrisk()
	{
		ShowLotsFrisk();
		CreateFriskObject();
		KyTweener dropTween 		= mFrisk[frisk_count].AddComponent<KyTweener>();
		dropTween.IgnoreZ			= false;
		dropTween.AutoDestroy		= true;
		dropTween.UseFlag			= KyTweener.UseFlags.UsePosition;
		dropTween.StartPosition		= mFrisk[frisk_count].transform.localPosition;
		// Random x between -120 and -55 at y -255; zPos is decremented here as well as in
		// CreateFriskObject.
		dropTween.EndPosition		= new UnityEngine.Vector3(UnityEngine.Random.Range(-120.0f, -55.0f), -255.0f, zPos--);
		dropTween.Duration			= 0.6f;
		dropTween.UseScriptTime		= true;
		KyAudioManager.Instance.PlayOneShot("se_frisk1");
		frisk_count++;
	}

	private void DropFrisk()
	{
		CreateFriskObject();
		KyTweener dropTween 		= mFrisk[frisk_count].AddComponent<KyTweener>();
		dropTween.IgnoreZ			= false;
		dropTween.AutoDestroy		= true;
		dropTween.UseFlag			= KyTweener.UseFlags.UsePosition;
		dropTween.StartPosition		= mFrisk[frisk_count].transform.localPosition;
		dropTween.EndPosition		= mPosition[frisk_count];
		dropTween.Duration			= 0.3f;
		dropTween.UseScriptTime		= true;
		KyAudioManager.Instance.PlayOneShot("se_frisk1");
		frisk_count++;
	}
	
	public void HandMove()
	{
		IsStart = true;
		mTime = 0.0f;
		// Below 20 pieces each call restarts the single motion, so the next update drops exactly
		// one piece.
		if (frisk_count < 20) {
			TimeSequece = 0;
			IsHandMove = true;
			HandTime = 0;
			mState.ChangeState(StateCheckDir);
		} else {
			// From the twentieth piece on, "end" is set to 1 and the endless loop starts instead.
			CommandManager.SetVariable("end", 1);
			IsHandMove = false;
			overTwenty = true;
			HandTime = 0.0f;
			TimeSequece = 0;
			mState.ChangeState(StateCheckDir);
		}
	}

	private void CreateFriskObject()
	{
		mFrisk[frisk_count] = CommandManager.CreateKyObject("frisk",
															"frisk/frisk_02");
		KyUtil.SetVisibleWithChildren(mFrisk[frisk_count] , true);
		mFrisk[frisk_count].transform.localPosition = new Vector3(-100, 10, zPos--);
	}
	
	public void MakeResult()
	{
		DebugUtil.Log("frisk_count : " + frisk_count);
		// Yomanai results are always 3 minus the Hachoi result for the same count; other modes set
		// no result.
		if (frisk_count == 2 || frisk_count == 3) {
			DebugUtil.Log("2,3");
			if (GameEngine.GameMode == KyConst.GameMode.Hachoi) {
				CommandManager.SetVariable("result", 3);
			} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 0);
			}
		} else if (frisk_count == 1) {
			DebugUtil.Log("1");
			if (GameEngine.GameMode == KyConst.GameMode.Hachoi) {
				CommandManager.SetVariable("result", 2);
			} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 1);
			}
		} else if (frisk_count == 4) {
			DebugUtil.Log("4");
			if (GameEngine.GameMode == KyConst.GameMode.Hachoi) {
				CommandManager.SetVariable("result", 1);
			} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 2);
			}
		} else {
			DebugUtil.Log("  ");
			if (GameEngine.GameMode == KyConst.GameMode.Hachoi) {
				CommandManager.SetVariable("result", 0);
			} else if (GameEngine.GameMode == KyConst.GameMode.Yomanai) {
				CommandManager.SetVariable("result", 3);
			}
			// More than 20 pieces can only come from the endless loop; this "secret" is set in any
			// mode.
			if (frisk_count >= 21) {
				CommandManager.SetVariable("secret", 6);
			}
		}
	}
}
