/*
 * Waits for a touch, then throws twenty scrap sprites from one point and swaps the "omae" sibling
 * through two animation frames. The score is set at the moment of the touch from
 * mElapsedTimeForResult, the time since the object started, which UpdateCore keeps growing in
 * every state. StateWaitEvent hands over to StateFlowerShower, which removes the scraps after 2.5
 * seconds and stops the state machine.
 */
using UnityEngine;
using JsonFx.Json;

public class KyFlowershower : KyScriptObject
{
	private KyStateManager mState = new KyStateManager();
	private KyInputDrag mInput = new KyInputDrag();
	private float mElapsedTime = 0.0f;
	private float mElapsedTimeForResult = 0.0f;
	private GameObject mOmae;
	private GameObject[] mScrap = new GameObject[20];
	/// <summary>
	/// One row per scrap: the first column becomes ForceX and the second ForceY of that scrap's
	/// KyTranslater2.
	/// </summary>
	private float[,] mForce = { { -60.0f, 540.0f },
								{ -52.0f, 490.0f },
								{ -46.0f, 580.0f },
								{ -37.0f, 470.0f },
								{ -34.0f, 530.0f },
								{ -28.0f, 550.0f },
								{ -25.0f, 530.0f },
								{ -18.0f, 570.0f },
								{ -12.0f, 590.0f },
								{   3.0f, 580.0f },
								{   9.0f, 510.0f },
								{  13.0f, 540.0f },
								{  28.0f, 480.0f },
								{  22.0f, 580.0f },
								{  39.0f, 510.0f },
								{  33.0f, 570.0f },
								{  44.0f, 560.0f },
								{  47.0f, 480.0f },
								{  49.0f, 540.0f },
								{  56.0f, 510.0f } };
		
	protected override void Start()
	{
		base.Start();
		mOmae = KyUtil.FindSibling(gameObject, "omae");
		mState.ChangeState(StateWaitEvent);
	}

	protected override void UpdateCore()
	{
		mState.Execute();
		mElapsedTimeForResult += DeltaTime;
	}

	private int StateWaitEvent()
	{
		// The drag input is polled only outside preview mode.
		if (CommandManager.PreviewMode == false) {
			mInput.Update();
		}

		if (mInput.InputState == KyInputDrag.State.TouchDown) {
			for (int i = 0; i < 20; i++) {
				mScrap[i] = CommandManager.CreateKyObject("scrap80" + i,
														  "flowershower/scrapOmae");
				mScrap[i].transform.localPosition = new Vector3(75, -70, 5);
				KyUtil.SetVisibleWithChildren(mScrap[i], true);

				KyTranslater2 t = mScrap[i].AddComponent<KyTranslater2>();
				t.StartX = 75;
				t.StartY = -70;
				t.StartZ = 5;
				t.EndX = 0;
				t.EndY = -300;
				t.ForceX = mForce[i, 0];
				t.ForceY = mForce[i, 1];
				t.ConditionX = false;
			}

			// Scored before the shower runs, so the animation time does not affect the result.
			SetResult();
			mElapsedTime = 0;
			mState.ChangeState(StateFlowerShower);
		}

		return 0;
	}
	
	private int StateFlowerShower()
	{
		mElapsedTime += DeltaTime;
		if (mState.Sequence == 0) {
			Destroy(mOmae);
			mOmae = CommandManager.CreateKyObject("omae2", "flowershower/flowershower_05");
			mOmae.transform.localPosition = new Vector3(80, -80, 10);
			KyUtil.SetVisibleWithChildren(mOmae, true);
			mState.Sequence += 1;
		} else if (mState.Sequence == 1) {
			// mElapsedTime was reset at the touch, so these thresholds are measured from it.
			if (mElapsedTime >= 1.0f) {
				Destroy(mOmae);
				mOmae = CommandManager.CreateKyObject("omae3", "flowershower/flowershower_06");
				mOmae.transform.localPosition = new Vector3(85, -80, 10);
				KyUtil.SetVisibleWithChildren(mOmae, true);
				mState.Sequence += 1;
			}
		} else if (mState.Sequence == 2) {
			if (mElapsedTime >= 2.5f) {
				for (int i = 0; i < 20; i++) {
					Destroy(mScrap[i]);
				}
				mState.ChangeState(null);
			}
		}

		return 0;
	}

	private void SetResult()
	{
		float result = 0.0f;

		// Nested windows around 5 to 6 seconds: [3,8) gives 1, [4,7) gives 2, [5,6] gives 3; a
		// touch at 4.5 s scores 2, one at 8.0 s scores 0.
		if (mElapsedTimeForResult >= 3.0f && mElapsedTimeForResult < 8.0f) {
			result = 1.0f;
			if (mElapsedTimeForResult >= 4.0f && mElapsedTimeForResult < 7.0f) {
				result = 2.0f;
				if (mElapsedTimeForResult >= 5.0f && mElapsedTimeForResult <= 6.0f) {
					result = 3.0f;
				}
			}
		}
		
		CommandManager.SetVariable("result", result);
	}
}
