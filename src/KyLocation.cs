/**
 * オマエシーン
 */
using UnityEngine;

/// <summary>
/// Runs the station scene as a chain of states: wait, train arrives and stops, doors open,
/// passengers alight, the waiting man boards, and the doors close. Then either the train departs
/// while its car pieces are recycled, or omae gets caught and the doors bounce. Both paths end by
/// jumping to frame 1000, and OnFinish turns the recorded flags into "result".
/// </summary>
public class KyLocation : KyScriptObject
{
	/// <summary>
	/// Seconds spent in the current step. Each step that waits on time resets it to 0 when it
	/// advances.
	/// </summary>
	float mElapsedTime;//秒
	/// <summary>
	/// Counts alight events: 0 to 12 spawn copies, 13 to 15 move the three original passengers, and
	/// 16 ends alighting.
	/// </summary>
	int mCount;//降車した乗客の数
	/// <summary>
	/// Index 4, the left door, is the reference for everything: its x decides braking, stopping,
	/// and whether the doors are open or closed in every step.
	/// </summary>
	GameObject[] mTrain = new GameObject[6];//電車
	GameObject[] mInsideMan = new GameObject[3];//乗客
	GameObject mDest;//電光掲示板
	/// <summary>
	/// Makes the door sound play once per movement. It is cleared only after the doors finish
	/// opening.
	/// </summary>
	bool mCheck;//ドア開閉チェック
	/// <summary>
	/// Units per second along x. While arriving it drops by 5 per frame down to 50; before
	/// departure it is set to 0, then rises by 5 per frame up to 500.
	/// </summary>
	float mVelocity = 250f;//列車のスピード
	bool mIsOmaeDoorTrapped;//オマエが列車のドアに詰まっているかどうか
	bool mOmaeInTheTrain;//乗っているかどうか
	bool mIsOmaeCrashed;//オマエが激突したかどうか
	/// <summary>
	/// Sampled at each of the last three alight events. One sample with omae left of x -20 is
	/// enough, because the flag is never cleared.
	/// </summary>
	bool mOmaeIsLeftSideBeforeRiding;//列車に乗る前に画面左にいたかどうか

	KyStateManager mState = new KyStateManager();

	protected override void Start()
	{
		base.Start();

		// The array order fixes the roles used below: 3 and 4 are the doors, 1, 2 and 5 are
		// snapped into place on arrival, and 0 is the first piece replaced on departure.
		mTrain[0] = KyUtil.FindSibling(gameObject, "train0");
		mTrain[1] = KyUtil.FindSibling(gameObject, "train1");
		mTrain[2] = KyUtil.FindSibling(gameObject, "train2");
		mTrain[3] = KyUtil.FindSibling(gameObject, "doorr");
		mTrain[4] = KyUtil.FindSibling(gameObject, "doorl");
		mTrain[5] = KyUtil.FindSibling(gameObject, "train3");
		mInsideMan[0] = KyUtil.FindSibling(gameObject, "man15");
		mInsideMan[1] = KyUtil.FindSibling(gameObject, "man13");
		mInsideMan[2] = KyUtil.FindSibling(gameObject, "man14");

		mDest = KyUtil.FindSibling(gameObject, "dest");
		mElapsedTime = 0;

		mState.ChangeState(StateWaiting);

	}
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// 待機ステート
	/// </summary>
	/// <returns>The waiting.</returns>
	private int StateWaiting()
	{
		mElapsedTime += DeltaTime;
		// The train arrives 3.3 s after the scene starts; the timer resets so the arrival step
		// counts from 0.
		if (mElapsedTime >= 3.3f)//3.3秒後(列車到着)
		{
			KyAudioManager.Instance.PlayOneShot("se_trainarrive");
			mElapsedTime = 0;
			mState.ChangeState(StateTrainEnter);
		}
		return (0);
	}

	/// <summary>
	/// 列車到着時
	/// </summary>
	/// <returns>The train enter.</returns>
	private int StateTrainEnter()
	{
		mElapsedTime += DeltaTime;

		//列車が来る
		if (mState.Sequence == 0)
		{
			for (int i = 0; i < mTrain.Length; i++)
			{
				if (!mTrain[i])
					continue;
				// Train, riders and destination board all move by the same velocity times frame
				// time, so they stay aligned while arriving.
				mTrain[i].transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);
			}
			for (int i = 0; i < mInsideMan.Length; i++)
			{
				if (!mInsideMan[i])
					continue;
				mInsideMan[i].transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);
			}
			mDest.transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);

			//line3が過ぎたら減速
			if (mTrain[4].transform.localPosition.x >= -100f && mVelocity > 50f)
			{
				// Braking starts once the left door passes x -100. From 250, at 5 per frame, the
				// speed reaches its floor of 50 after 40 frames.
				mVelocity -= 5f;
			}

			//line4では列車が止まる
			if (mTrain[4].transform.localPosition.x >= 32f)
			{
				//電車は止まる
				mTrain[1].transform.localPosition = new Vector3(300f, 106f, 40f);
				// Once the left door reaches x 32, every part is snapped to a fixed stopped
				// position. This removes whatever overshoot the last frame produced, so the stop
				// point does not depend on frame rate.
				mTrain[2].transform.localPosition = new Vector3(68f, 106f, 40f);
				mTrain[3].transform.localPosition = new Vector3(100f, 87f, mTrain[3].transform.localPosition.z);	//ドア(右)を閉じた位置に
				mTrain[4].transform.localPosition = new Vector3(32f, 87f, mTrain[4].transform.localPosition.z);		//ドア(左)を閉じた位置に
				mTrain[5].transform.localPosition = new Vector3(-187f, 106f, 40f);
				mDest.transform.localPosition = new Vector3(-230f, 207.5f, 0f);
			
				//電車内の描写に切り替え
				GameObject insideTrain = KyUtil.FindSibling(gameObject, "traininside");
				// The interior is placed and shown at the stop. The three original passengers move
				// into it, and the spawned copies later start from those spots.
				insideTrain.transform.localPosition = new Vector3(64f, 90f, 70f);
				KyUtil.SetVisibleWithChildren(insideTrain, true);

				//後ろ向き乗客の位置を変更
				mInsideMan[0].transform.localPosition = new Vector3(68f, 95f, 55f);
				mInsideMan[1].transform.localPosition = new Vector3(110f, 95f, 60f);
				mInsideMan[2].transform.localPosition = new Vector3(26f, 95f, 65f);

				KyLocationWaitingMan manWaiting = KyUtil.FindSibling(gameObject, "waitingman").GetComponent<KyLocationWaitingMan>();

				//電車に乗る前に待機者をPrepare
				manWaiting.OnChangeStatePrepareRiding();

				mElapsedTime = 0;
				mState.Sequence++;
			}
		}

		//電車のドアが開く
		else if (mState.Sequence == 1)
		{
			// From 0.5 s after stopping, omae's YLimit is set to 45 every frame of this step. It
			// becomes 90 once alighting ends.
			if (mElapsedTime >= 0.5f)//列車が止まってから0.5秒後
			{
				//飛び出すおまえ位置調整
				KyLocationOmae omae = KyUtil.FindSibling(gameObject, "omae").GetComponent<KyLocationOmae>();
				omae.YLimit = 45f;
			}

			// The doors wait 3 s, then open at 210 (right) and -200 (left) units per second until
			// the left door reaches x -36 or less.
			if (mElapsedTime >= 3f)//3秒後
			{
				if (!mCheck)
				{
					mCheck = true;
					KyAudioManager.Instance.PlayOneShot("se_dooropen2");
				}
			
				if (mTrain[4].transform.localPosition.x > -36f)	//ドア(左)が開き切るまで
				{
					mTrain[3].transform.Translate(new Vector3(210f, 0f, 0f) * DeltaTime);	// ドア(右)のアニメーション
					mTrain[4].transform.Translate(new Vector3(-200f, 0f, 0f) * DeltaTime);	// ドア(左)のアニメーション
				}
				else {
					mElapsedTime = 0;	//ドア開く
					mCheck = false;
					mState.Sequence++;
				}
			}
		}

		//乗客が降車する
		else if (mState.Sequence == 2)
		{
			// One alight event every 0.4 s. The first one also sets omae's OpenDoor.
			if (mElapsedTime >= 0.4f)
			{
				if (mCount == 0)
				{
					KyLocationOmae omae = KyUtil.FindSibling(gameObject, "omae").GetComponent<KyLocationOmae>();
					omae.OpenDoor = true;
				}

				if (mCount < 13)
				{
					// Copies spawn at the three passenger spots in turn via mCount % 3; for
					// example, count 4 uses spot 1. Their names man0 to man12 do not overlap the
					// originals man13 to man15.
					GameObject go = CommandManager.CreateKyObject("man" + mCount, "location/locationInsideMan");
					go.transform.localPosition = mInsideMan[mCount % 3].transform.localPosition;
					go.GetComponent<KyLocationInsideMan>().OnStartMove();
					mCount++;
					mElapsedTime = 0;
				}
				else if (mCount < 16)
				{
					// Counts 13, 14 and 15 map to indices 1, 2 and 0, so the originals leave in
					// the order man13, man14, man15.
					mInsideMan[mCount % 3].GetComponent<KyLocationInsideMan>().OnStartMove();
					mCount++;
					if (KyUtil.FindSibling(gameObject, "omae").transform.localPosition.x < -20f)
						mOmaeIsLeftSideBeforeRiding = true;
					mElapsedTime = 0;
				}
				else
				{
					KyLocationOmae omae = KyUtil.FindSibling(gameObject, "omae").GetComponent<KyLocationOmae>();
					omae.YLimit = 90f;
					mElapsedTime = 0;
					mState.Sequence++;
				}
			}
		}

		//降車が終わったら待機者が乗車する
		else if (mState.Sequence == 3)
		{
			// man15 leaves last. Boarding starts once it has walked below y -100; if it no longer
			// exists, this step waits.
			GameObject man15 = KyUtil.FindSibling(gameObject, "man15");
			if (man15!= null)
			{
				if (man15.transform.localPosition.y < -100f)
				{
					KyLocationWaitingMan manWaiting = KyUtil.FindSibling(gameObject, "waitingman").GetComponent<KyLocationWaitingMan>();

					//電車に乗る
					manWaiting.OnChangeStateRiding();

					mState.Sequence++;
				}
			}
		}

		//待機者の乗車を待つ
		else if (mState.Sequence == 4)
		{
			GameObject manWaiting = KyUtil.FindSibling(gameObject, "waitingman");
			// Boarding counts as done when the waiting man reaches y 90.
			if(manWaiting.transform.localPosition.y >= 90f)
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}

		//ドアの開閉とおまえに応じて分岐
		else if (mState.Sequence == 5)
		{
			// After 2 s the doors close at the reverse speeds. Each frame omae is asked whether it
			// is caught, and a return of 1 switches to the trapped steps while the doors are still
			// moving.
			if (mElapsedTime >= 2.0f)
			{
				if (mTrain[4].transform.localPosition.x <= 32f)
				{
					if (!mCheck)
					{
						mCheck = true;
						KyAudioManager.Instance.PlayOneShot("se_dooropen2");
					}
					mTrain[3].transform.Translate(new Vector3(-210f, 0f, 0f) * DeltaTime);	// ドア(右)のアニメーション
					mTrain[4].transform.Translate(new Vector3(200f, 0f, 0f) * DeltaTime);	// ドア(左)のアニメーション
					KyLocationOmae omae = KyUtil.FindSibling(gameObject, "omae").GetComponent<KyLocationOmae>();
					if (omae.OnStateFinish() == 1)
					{
						mState.Sequence = 7;
					}
				}
				else
				{
					// Closing overshoots past x 32, so both doors are snapped back to their exact
					// closed positions.
					mTrain[3].transform.localPosition = new Vector3(100f, 87f, mTrain[3].transform.localPosition.z);	//ドア(右)を閉じた位置に
					mTrain[4].transform.localPosition = new Vector3(32f, 87f, mTrain[4].transform.localPosition.z);		//ドア(左)を閉じた位置に
					mElapsedTime = 0;
					mState.Sequence++;
				}
			}
		}

		//ドアに詰まらなかったとき
		else if (mState.Sequence == 6)
		{
			// Not trapped: after 2 more seconds, velocity restarts from 0, omae is released from
			// its current state, and departure begins.
			if (mElapsedTime >= 2f)
			{
				mElapsedTime = 0;
				mVelocity = 0f;
				KyLocationOmae omae = KyUtil.FindSibling(gameObject, "omae").GetComponent<KyLocationOmae>();
				omae.OnChangeNullState();
				mState.ChangeState(StateStartTrain);
			}
		}

		//おまえがドアに詰まったとき
		else if (mState.Sequence == 7)
		{
			if (mTrain[4].transform.localPosition.x <= 32f)
			{
				mTrain[3].transform.Translate(new Vector3(-210f, 0f, 0f) * DeltaTime);	// ドア(右)のアニメーション
				mTrain[4].transform.Translate(new Vector3(200f, 0f, 0f) * DeltaTime);	// ドア(左)のアニメーション
			}
			else
			{
				// Trapped: the doors finish closing, then open and shut twice more in the
				// following steps. Each close plays the trapped sound, three times in all.
				mIsOmaeDoorTrapped = true;
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
				mTrain[3].transform.localPosition = new Vector3(100f, 87f, mTrain[3].transform.localPosition.z);	//ドア(右)を閉じた位置に
				mTrain[4].transform.localPosition = new Vector3(32f, 87f, mTrain[4].transform.localPosition.z);		//ドア(左)を閉じた位置に
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 8)
		{
			if (mTrain[4].transform.localPosition.x > -36f)
			{
				mTrain[3].transform.Translate(new Vector3(210f, 0f, 0f) * DeltaTime);	// ドア(右)のアニメーション
				mTrain[4].transform.Translate(new Vector3(-200f, 0f, 0f) * DeltaTime);	// ドア(左)のアニメーション
			}
			else
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 9)
		{
			if (mTrain[4].transform.localPosition.x <= 32f)
			{
				mTrain[3].transform.Translate(new Vector3(-210f, 0f, 0f) * DeltaTime);	// ドア(右)のアニメーション
				mTrain[4].transform.Translate(new Vector3(200f, 0f, 0f) * DeltaTime);	// ドア(左)のアニメーション
			}
			else
			{
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
				mTrain[3].transform.localPosition = new Vector3(100f, 87f, mTrain[3].transform.localPosition.z);	//ドア(右)を閉じた位置に
				mTrain[4].transform.localPosition = new Vector3(32f, 87f, mTrain[4].transform.localPosition.z);		//ドア(左)を閉じた位置に
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 10)
		{
			if (mTrain[4].transform.localPosition.x > -36f)
			{
				mTrain[3].transform.Translate(new Vector3(210f, 0f, 0f) * DeltaTime);	// ドア(右)のアニメーション
				mTrain[4].transform.Translate(new Vector3(-200f, 0f, 0f) * DeltaTime);	// ドア(左)のアニメーション
			}
			else
			{
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 11)
		{
			if (mTrain[4].transform.localPosition.x <= 32f)
			{
				mTrain[3].transform.Translate(new Vector3(-210f, 0f, 0f) * DeltaTime);	// ドア(右)のアニメーション
				mTrain[4].transform.Translate(new Vector3(200f, 0f, 0f) * DeltaTime);	// ドア(左)のアニメーション
			}
			else
			{
				KyAudioManager.Instance.PlayOneShot("se_doortrapped");
				mTrain[3].transform.localPosition = new Vector3(100f, 87f, mTrain[3].transform.localPosition.z);	//ドア(右)を閉じた位置に
				mTrain[4].transform.localPosition = new Vector3(32f, 87f, mTrain[4].transform.localPosition.z);		//ドア(左)を閉じた位置に
				mElapsedTime = 0;
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 12)
		{
			if (mElapsedTime >= 2f)
			{
				// The trapped path ends here after 2 s, without ever running departure, so omae
				// never counts as aboard.
				CommandManager.MoveFrame(1000);
				mState.ChangeState(null);
			}
		}
		return (0);
	}
	/// <summary>
	/// Moves every remaining part with the accelerating velocity and destroys the standalone
	/// objects once they pass x 300. Each sequence step waits for certain pieces to pass a
	/// threshold, destroys them, and creates new pieces further left, so a long train scrolls by
	/// before the jump to frame 1000.
	/// </summary>
	private int StateStartTrain()
	{
		mElapsedTime += DeltaTime;

		//列車を動かす
		for (int i = 0; i < mTrain.Length; i++)
		{
			if (!mTrain[i])
				continue;
			mTrain[i].transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);
		}

		//車内
		GameObject insideTrain = KyUtil.FindSibling(gameObject, "traininside");
		if (insideTrain != null)
		{
			insideTrain.transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);
			if (insideTrain.transform.localPosition.x > 300f)//画面外に完全に出たら
			{
				Destroy(insideTrain);
			}
		}

		//乗車した待機者
		GameObject waitingMan = KyUtil.FindSibling(gameObject, "waitingman");
		if (waitingMan != null)
		{
			waitingMan.transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);
			if (waitingMan.transform.localPosition.x > 300f)//画面外に完全に出たら
			{
				Destroy(waitingMan);
			}
		}

		//オマエが乗っている
		GameObject omae = KyUtil.FindSibling(gameObject, "omae");
		if (omae != null)
		{
			//おまえが乗る前は干渉しないように
			if (omae.transform.localPosition.y > 75f)
			{
				mOmaeInTheTrain = true;
				omae.transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);
				if (omae.transform.localPosition.x > 300f)//画面外に完全に出たら
				{
					Destroy(omae);
				}
			}
		}

		//電光掲示板
		GameObject dest = KyUtil.FindSibling(gameObject, "dest");
		if (dest != null)
		{
			dest.transform.Translate(new Vector3(mVelocity, 0f, 0f) * DeltaTime);
			if (dest.transform.localPosition.x > 300f)//画面外に完全に出たら
			{
				Destroy(dest);
			}
		}

		//加速
		if (mVelocity < 500f)
		{
			// From 0, at 5 per frame, the train reaches 500 after 100 frames.
			mVelocity += 5f;	// スピードアップ
		}

		// パーツを新規作成
		if (mState.Sequence == 0)
		{
			Destroy(mTrain[0]);
			mTrain[0] = CommandManager.CreateKyObject("train4", "location/location_07_05");
			// Each new piece is placed a fixed gap (230, 255 or 266) left of the piece created
			// just before it, so the chain keeps growing behind the moving train.
			mTrain[0].transform.localPosition = mTrain[5].transform.localPosition - new Vector3(255.0f, 0.0f, 0.0f);
			KyUtil.SetVisibleWithChildren(mTrain[0], true);
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
			if (mTrain[1].transform.localPosition.x > 420)	// 通過したら
			{
				Destroy(mTrain[1]);
				mTrain[1] = CommandManager.CreateKyObject("train5", "location/location_07_04");
				mTrain[1].transform.localPosition = mTrain[0].transform.localPosition - new Vector3(255.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[1], true);
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 2)
		{
			if (mTrain[2].transform.localPosition.x > 350)
			{
				Destroy(mTrain[2]);
				Destroy(mTrain[3]);
				Destroy(mTrain[4]);
				mTrain[2] = CommandManager.CreateKyObject("train6", "location/location_07_05");
				mTrain[2].transform.localPosition = mTrain[1].transform.localPosition - new Vector3(255.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[2], true);
				mTrain[3] = CommandManager.CreateKyObject("train7", "location/location_07_06");
				mTrain[3].transform.localPosition = mTrain[2].transform.localPosition - new Vector3(266.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[3], true);
				mTrain[4] = CommandManager.CreateKyObject("train8", "location/location_07_05");
				mTrain[4].transform.localPosition = mTrain[3].transform.localPosition - new Vector3(266.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[4], true);
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 3)
		{
			if (mTrain[2].transform.localPosition.x > 350)
			{
				Destroy(mTrain[5]);
				Destroy(mTrain[0]);
				Destroy(mTrain[1]);
				Destroy(mTrain[2]);
				mTrain[5] = CommandManager.CreateKyObject("train9", "location/location_07_02");
				mTrain[5].transform.localPosition = mTrain[4].transform.localPosition - new Vector3(230.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[5], true);
				mTrain[0] = CommandManager.CreateKyObject("train10", "location/location_07_05");
				mTrain[0].transform.localPosition = mTrain[5].transform.localPosition - new Vector3(230.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[0], true);
				mTrain[2] = CommandManager.CreateKyObject("train11", "location/location_07_04");
				mTrain[2].transform.localPosition = mTrain[0].transform.localPosition - new Vector3(255.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[2], true);
				mTrain[1] = CommandManager.CreateKyObject("train12", "location/location_07_11");
				// This piece shares the x of the piece before it but sits at y 207.5 and z -1, the
				// height the destination board was snapped to.
				mTrain[1].transform.localPosition = new Vector3(mTrain[2].transform.localPosition.x, 207.5f, -1.0f);
				KyUtil.SetVisibleWithChildren(mTrain[1], true);
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 4)
		{
			if (mTrain[4].transform.localPosition.x > 350)
			{
				Destroy(mTrain[3]);
				Destroy(mTrain[4]);
				mTrain[3] = CommandManager.CreateKyObject("train13", "location/location_07_05");
				mTrain[3].transform.localPosition = mTrain[2].transform.localPosition - new Vector3(255.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[3], true);
				mTrain[4] = CommandManager.CreateKyObject("train14", "location/location_07_04");
				mTrain[4].transform.localPosition = mTrain[3].transform.localPosition - new Vector3(255.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[4], true);
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 5)
		{
			if (mTrain[1].transform.localPosition.x > 315)
			{
				Destroy(mTrain[5]);
				Destroy(mTrain[0]);
				mTrain[5] = CommandManager.CreateKyObject("train15", "location/location_07_05");
				mTrain[5].transform.localPosition = mTrain[4].transform.localPosition - new Vector3(255.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[5], true);
				mTrain[0] = CommandManager.CreateKyObject("train14", "location/location_07_02");
				mTrain[0].transform.localPosition = mTrain[5].transform.localPosition - new Vector3(230.0f, 0.0f, 0.0f);
				KyUtil.SetVisibleWithChildren(mTrain[0], true);
				mState.Sequence++;
			}
		}
		else if (mState.Sequence == 6)
		{
			if (mTrain[3].transform.localPosition.x > 350)
			{
				// Departure ends once piece 3, the last replaced, passes x 350.
				CommandManager.MoveFrame(1000);
				mState.ChangeState(null);
			}
		}
		return (0);
	}

	public void OnFinish()
	{
		// The checks run in order, and each match overwrites "result", so the last true check
		// wins. For example, in Yomau mode, boarding from the left sets 1, and a crash then
		// overwrites it with 0.
		if(GameEngine.GameMode == KyConst.GameMode.Yomau)
		{
			//よむモードにて
			if (!mOmaeIsLeftSideBeforeRiding && mOmaeInTheTrain)
			{
				CommandManager.SetVariable("result", 3);	// 読み間違い
			}
			if (mOmaeIsLeftSideBeforeRiding && mOmaeInTheTrain)
			{
				CommandManager.SetVariable("result", 1);	// 読めてるぜ！
			}
			if (!mOmaeInTheTrain)
			{
				CommandManager.SetVariable("result", 0);	// 遅刻
			}
			if (mIsOmaeCrashed)
			{
				CommandManager.SetVariable("result", 0);	// 激突
			}
			if (mIsOmaeDoorTrapped)
			{
				CommandManager.SetVariable("result", 0);	// 詰まり		
				CommandManager.SetVariable("secret", 16);	// 詰まりのシークレット演出へ
			}
		}
		else
		{
			//よめないモードにて
			if (mIsOmaeCrashed && !mOmaeInTheTrain)
			{
				CommandManager.SetVariable("result", 3);	// 読み間違い
			}
			// In this mode the last two checks cover every aboard, not-crashed case. A trapped
			// omae never boards, so trapped yields 3 with secret 16.
			if (!mIsOmaeCrashed && !mOmaeInTheTrain) {
				CommandManager.SetVariable("result", 2);	// 酔った
			}
			if (mIsOmaeDoorTrapped)
			{
				CommandManager.SetVariable("result", 3);	// 詰まり		
				CommandManager.SetVariable("secret", 16);	// 詰まりのシークレット演出へ
			}
			if (mIsOmaeCrashed && mOmaeInTheTrain)
			{
				CommandManager.SetVariable("result", 2);	// 酔った
			}
			if (mOmaeIsLeftSideBeforeRiding && mOmaeInTheTrain && !mIsOmaeCrashed)
			{
				CommandManager.SetVariable("result", 1);	// 規定違反者
			}
			if (!mOmaeIsLeftSideBeforeRiding && mOmaeInTheTrain && !mIsOmaeCrashed)
			{
				CommandManager.SetVariable("result", 0);	// 見切った！
			}
		}
	}

	/// <summary>
	/// Write-only. Other objects set it, and only OnFinish reads it.
	/// </summary>
	public bool IsOmaeCrashed
	{
		set { mIsOmaeCrashed = value; }
	}
}
