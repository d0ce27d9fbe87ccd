/*
 * Shows an intermediate result screen built from two sprites: a picture chosen by the static
 * ImageIndex and a caption chosen by ImageIndex and ResultIndex together. Both statics must be set
 * before Start runs, since it reads them only once. Each sprite's path is built from ImageIndex,
 * then placed by a table keyed on ImageIndex alone, with cases 0 to 29 and a default for any other
 * value. Both are then made visible.
 */
using UnityEngine;

/// <summary>
/// ゲーム結果を表示します
/// </summary>
public class KyIntermitResultImage : KyScriptObject
{
	/// <summary>
	/// 画像番号
	/// </summary>
	public static int ImageIndex = 18;

	/// <summary>
	/// 結果インデックス
	/// </summary>
	public static int ResultIndex = 1;

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// 画像を出す
		string ImageText = string.Format("result/intermediate_result_{0:D2}", ImageIndex);
		// D2 pads to at least two digits, so ImageIndex 18 yields "result/intermediate_result_18"
		// and the picture loads from "result/intermediate_result_18_00"; values of 100 or more
		// print in full.
		GameObject imageObject = CommandManager.CreateKyObject("image", ImageText + "_00");

		// 指定された場所に移動させる
		switch (ImageIndex)
		{
			// Picture position for each ImageIndex, all at z = 10; for example ImageIndex 18
			// places it at (38, 0, 10).
			case 0:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 1:
				imageObject.transform.localPosition = new Vector3(60, 0, 10);
				break;
			case 2:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 3:
				imageObject.transform.localPosition = new Vector3(71, 0, 10);
				break;
			case 4:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 5:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 6:
				imageObject.transform.localPosition = new Vector3(21, 0, 10);
				break;
			case 7:
				imageObject.transform.localPosition = new Vector3(0, -20, 10);
				break;
			case 8:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 9:
				imageObject.transform.localPosition = new Vector3(0, -80, 10);
				break;
			case 10:
				imageObject.transform.localPosition = new Vector3(0, -13, 10);
				break;
			case 11:
				imageObject.transform.localPosition = new Vector3(33, 0, 10);
				break;
			case 12:
				imageObject.transform.localPosition = new Vector3(20, -85, 10);
				break;
			case 13:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 14:
				imageObject.transform.localPosition = new Vector3(0, -105, 10);
				break;
			case 15:
				imageObject.transform.localPosition = new Vector3(62, -60, 10);
				break;
			case 16:
				imageObject.transform.localPosition = new Vector3(-51, 0, 10);
				break;
			case 17:
				imageObject.transform.localPosition = new Vector3(-50, 0, 10);
				break;
			case 18:
				imageObject.transform.localPosition = new Vector3(38, 0, 10);
				break;
			case 19:
				imageObject.transform.localPosition = new Vector3(-49, -35, 10);
				break;
			case 20:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 21:
				imageObject.transform.localPosition = new Vector3(0, -68, 10);
				break;
			case 22:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 23:
				imageObject.transform.localPosition = new Vector3(-50, -80, 10);
				break;
			case 24:
				imageObject.transform.localPosition = new Vector3(-45, -45, 10);
				break;
			case 25:
				imageObject.transform.localPosition = new Vector3(0, 0, 10);
				break;
			case 26:
				imageObject.transform.localPosition = new Vector3(0, -70, 10);
				break;
			case 27:
				imageObject.transform.localPosition = new Vector3(0, -100, 10);
				break;
			case 28:
				imageObject.transform.localPosition = new Vector3(-50, -40, 10);
				break;
			case 29:
				imageObject.transform.localPosition = new Vector3(0, -60, 10);
				break;
			default:
				// Any index outside 0 to 29 centres the picture and uses z = 15 instead of 10.
				imageObject.transform.localPosition = new Vector3(0, 0, 15);
				break;
		}
		KyUtil.SetVisibleWithChildren(imageObject, true);

		// 結果オブジェクトを表示する
		ImageText = string.Format(ImageText + "_{0:D2}", ResultIndex);
		// ImageText becomes part of the format string, so ResultIndex 1 turns
		// "result/intermediate_result_18" into "result/intermediate_result_18_01". The caption
		// shares the picture's base path and differs only in this last suffix.
		GameObject resultObject = CommandManager.CreateKyObject("text", ImageText);

		// 指定された場所に移動させる
		switch (ImageIndex)
		{
			// Caption position depends only on ImageIndex, not ResultIndex, so every result for
			// one picture uses the same spot. All sit at z = 1; for example ImageIndex 18 puts the
			// caption at (-102, -5, 1).
			case 0:
				resultObject.transform.localPosition = new Vector3(-140, 90, 1);
				break;
			case 1:
				resultObject.transform.localPosition = new Vector3(-170, 0, 1);
				break;
			case 2:
				resultObject.transform.localPosition = new Vector3(100, 100, 1);
				break;
			case 3:
				resultObject.transform.localPosition = new Vector3(-160, 0, 1);
				break;
			case 4:
				resultObject.transform.localPosition = new Vector3(-120, 0, 1);
				break;
			case 5:
				resultObject.transform.localPosition = new Vector3(-60, -30, 1);
				break;
			case 6:
				resultObject.transform.localPosition = new Vector3(-125, 0, 1);
				break;
			case 7:
				resultObject.transform.localPosition = new Vector3(-135, 150, 1);
				break;
			case 8:
				resultObject.transform.localPosition = new Vector3(-125, 55, 1);
				break;
			case 9:
				resultObject.transform.localPosition = new Vector3(-30, -120, 1);
				break;
			case 10:
				resultObject.transform.localPosition = new Vector3(-120, 110, 1);
				break;
			case 11:
				resultObject.transform.localPosition = new Vector3(-125, 0, 1);
				break;
			case 12:
				resultObject.transform.localPosition = new Vector3(-120, -100, 1);
				break;
			case 13:
				resultObject.transform.localPosition = new Vector3(160, 105, 1);
				break;
			case 14:
				resultObject.transform.localPosition = new Vector3(10, -140, 1);
				break;
			case 15:
				resultObject.transform.localPosition = new Vector3(-160, 0, 1);
				break;
			case 16:
				resultObject.transform.localPosition = new Vector3(82, 0, 1);
				break;
			case 17:
				resultObject.transform.localPosition = new Vector3(75, 42, 1);
				break;
			case 18:
				resultObject.transform.localPosition = new Vector3(-102, -5, 1);
				break;
			case 19:
				resultObject.transform.localPosition = new Vector3(87, 6, 1);
				break;
			case 20:
				resultObject.transform.localPosition = new Vector3(-13, 128, 1);
				break;
			case 21:
				resultObject.transform.localPosition = new Vector3(16, 44, 1);
				break;
			case 22:
				resultObject.transform.localPosition = new Vector3(-114, 8, 1);
				break;
			case 23:
				resultObject.transform.localPosition = new Vector3(95, -123, 1);
				break;
			case 24:
				resultObject.transform.localPosition = new Vector3(99, -98, 1);
				break;
			case 25:
				resultObject.transform.localPosition = new Vector3(128, 5, 1);
				break;
			case 26:
				resultObject.transform.localPosition = new Vector3(-140, -148, 1);
				break;
			case 27:
				resultObject.transform.localPosition = new Vector3(-126, -141, 1);
				break;
			case 28:
				resultObject.transform.localPosition = new Vector3(79, -71, 1);
				break;
			case 29:
				resultObject.transform.localPosition = new Vector3(-94, -140, 1);
				break;
			default:
				// Any index outside the table puts the caption at the origin, still at z = 1.
				resultObject.transform.localPosition = new Vector3(0, 0, 1);
				break;
		}
		// The caption is shown last, after both objects exist and have been placed.
		KyUtil.SetVisibleWithChildren(resultObject, true);
	}
}
