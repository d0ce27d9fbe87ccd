/*
 * Tests for the hidden test menu and the results editor. Its buttons open the editor, reset a
 * record or set the trial score. The editor cycles cell values and saves the record when it plays
 * or returns. Restart reloads the saved data, so the checks see what was written to storage.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class DebugTests : SceneTest
{
	/// <summary>The hidden test menu: results buttons on the left, reset buttons on the right, the score entry below.</summary>
	static void TestMenuPrefab()
	{
		GameObject root = ScenePrefab<KySceneGameTest>();
		Texts(root, "navi/title", "extrascore/name");
		Button<KyButtonLabeled>(root, "kukiyomi", -80, 150);
		Button<KyButtonLabeled>(root, "kukireset", 80, 150);
		Button<KyButtonLabeled>(root, "yomanai", -80, 50);
		Button<KyButtonLabeled>(root, "yomareset", 80, 50);
		Button<KyButtonLabeled>(root, "extrascore", 0, -50);
	}

	static KySceneGameTest OpenTestMenu()
	{
		TestMenuPrefab();
		KySceneGameTest scene = (KySceneGameTest)KyScene.Open("KySceneGameTest");
		Seconds(1);
		return scene;
	}

	static void ResultsPrefab()
	{
		Node(ScenePrefab<KySceneDebugResults>(), "gotoplay");
	}

	static KySceneDebugResults OpenResults(int mode)
	{
		ResultsPrefab();
		KySceneDebugResults scene = (KySceneDebugResults)KyScene.Open("KySceneDebugResults");
		scene.GameMode = mode;
		Seconds(1);
		return scene;
	}

	[Fact]
	public void YomanaiButtonOpensTheEditorOfTheYomanaiRecord()
	{
		App();
		ResultsPrefab();
		OpenTestMenu();

		// (-80, 50) is the yomanai button.
		Tap(-80, 50);
		Seconds(1.5f);

		KySceneDebugResults results = Current<KySceneDebugResults>();
		// The Yomanai editor has a cell text48 but no text49.
		Assert.NotNull(KyUtil.FindChild(results.gameObject, "text48"));
		Assert.Null(KyUtil.FindChild(results.gameObject, "text49"));
	}

	[Fact]
	public void ResetClearsTheYomanaiRecordForTheNextLaunch()
	{
		App();
		// These values are saved before the menu opens, so the reset's effect can be seen after
		// Restart.
		KySaveData.IntermitData2.StageResults[3] = 2;
		KySaveData.IntermitData2.StageIndex = 50;
		KySaveData.Instance.Save(KySaveData.DataKind.Intermit2);
		OpenTestMenu();

		Tap(80, 50);
		Restart();

		Assert.Equal(0, KySaveData.IntermitData2.StageResults[3]);
		Assert.Equal(0, KySaveData.IntermitData2.StageIndex);
	}

	[Fact]
	public void TypedScoreBecomesTheTrialScore()
	{
		App();
		KySceneGameTest scene = OpenTestMenu();

		Tap(0, -50);
		Input.TypeText("1234");
		Frames(2);

		Assert.Equal(1234, KyApplication.Instance.TrialScore);
		Assert.Equal("1234", TextOf(scene, "extrascore/name"));
	}

	[Fact]
	public void TappedCellCyclesAndPlayStartsTheGameWithTheRecordSaved()
	{
		App();
		ScenePrefab<KySceneGameMain>();
		KySceneDebugResults results = OpenResults(1);

		// This taps the cell that shows text00, which moves its value to "1". The tap at (216, 64)
		// then starts play.
		Tap(-216, 348);
		Seconds(0.5f);
		Assert.Equal("1", TextOf(results, "text00"));
		Tap(216, 64);
		Seconds(1.5f);

		Assert.Equal(KyConst.GameMode.Yomanai, Current<KySceneGameMain>().GameMode);
		Restart();
		Assert.Equal(1, KySaveData.IntermitData2.StageResults[0]);
		// Together with StageResults[0] = 1, the saved Yomanai record holds StageIndex 50.
		Assert.Equal(50, KySaveData.IntermitData2.StageIndex);
	}

	[Fact]
	public void ReturnSavesTheRecordAndGoesBackToTheTestMenu()
	{
		App();
		TestMenuPrefab();
		OpenResults(0);
		Tap(167, -291);
		Seconds(0.5f);

		Return();
		Seconds(1.5f);

		Assert.NotNull(Current<KySceneGameTest>());
		Restart();
		// After Restart the KukiYomi record shows the edited cell as StageResults[98] = 1 and
		// StageIndex as 100.
		Assert.Equal(1, KySaveData.IntermitData1.StageResults[98]);
		Assert.Equal(100, KySaveData.IntermitData1.StageIndex);
	}
}
