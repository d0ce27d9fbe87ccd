/*
 * Shows one randomly chosen subtitle image, except on the first launch, when the state is cleared
 * and nothing is shown. Start picks the index, and StateDisplay creates and places the image once
 * in sequence 0, then idles in sequence 1.
 */
using UnityEngine;

/// <summary>
/// サブタイトル
/// </summary>
public class KySubTitle : KyScriptObject
{

	private int mRandomNumber;

	/// <summary>
	/// ステートマネージャ
	/// </summary>
	private KyStateManager mState = new KyStateManager();

	/// <summary>
	/// 経過時間
	/// </summary>
	private float mElapsedTime;

	/// <summary>
	/// テキスト画像
	/// </summary>
	private GameObject mTexture;

	/// <summary>
	/// 開始
	/// </summary>
	protected override void Start()
	{
		base.Start();
		GameObject application = GameObject.Find("KyApplication");
		if (KyApplication.Instance.Is1stLaunch)
		{
			mState.ChangeState(null);
		}
		else
		{ 
			// Random.Range with integers excludes the upper bound, so the index runs from 0 to
			// 232.
			mRandomNumber = Random.Range(0,233);
			mState.ChangeState(StateDisplay);
		}
	}

	/// <summary>
	/// 実行
	/// </summary>
	protected override void UpdateCore()
	{
		mState.Execute();
	}

	/// <summary>
	/// 状態処理：表示
	/// </summary>
	private int StateDisplay()
	{
		mElapsedTime += DeltaTime;
		if (mState.Sequence == 0)
		{
			// The index is zero-padded to three digits, so 7 names the object "007" and loads
			// "system/title_007".
			mTexture = CommandManager.CreateKyObject(string.Format("{0:D3}", mRandomNumber), "system/title_" +  string.Format("{0:D3}", mRandomNumber));
			mTexture.transform.localPosition = new Vector3(105.0f, 200.0f, 0.0f);

			// When the camera half-height minus 210 is smaller than the image's extent, y becomes
			// the half-height minus the extent minus 30, which pulls large images down.
			if (Camera.main.orthographicSize - 210.0f < mTexture.renderer.bounds.extents.magnitude)
			{
				mTexture.transform.localPosition = new Vector3(105.0f, Camera.main.orthographicSize - mTexture.renderer.bounds.extents.magnitude - 30.0f, 0.0f);
			}

			KyUtil.SetVisibleWithChildren(mTexture, true);
			mElapsedTime = 0;
			mState.Sequence++;
		}
		else if (mState.Sequence == 1)
		{
		}
		return 0;
	}
}
