/*
 * Tests for the record menu and the record detail scenes. A game mode opens only once it has been
 * cleared. The detail scene moves its console to the category touched and opens the more-detail
 * scene. That scene steps through categories, wrapping around, and returns on the one shown.
 * Scores are set directly in Scores[1] before opening.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class RecordTests : SceneTest
{
	static void MenuPrefab()
	{
		GameObject root = ScenePrefab<KySceneRecordMenu>();
		MenuList(root, 0, 100);
		Texts(root, "comment/name");
	}

	/// <summary>Both detail scenes: the navi bar, the mode label and the score texts (drawn, so with a renderer).</summary>
	static GameObject DetailPrefab<T>() where T : KyScene
	{
		GameObject root = ScenePrefab<T>();
		Node(root, "navi");
		Texts(root, "mode/name");
		for (int i = 0; i < 10; i++) Node(root, "scores/category" + i, typeof(SpriteTextCustom), typeof(MeshRenderer));
		return root;
	}

	/// <summary>Registers both detail scenes, sets the Yomanai recent scores 5, 15, ... 95 and opens scene T in Yomanai on a category.</summary>
	static T OpenDetail<T>(int category) where T : KyScene
	{
		Button<KyButtonSprite>(DetailPrefab<KySceneRecordDetail>(), "console", 0, 0);
		GameObject more = DetailPrefab<KySceneRecordMoreDetail>();
		Button<KyButtonSprite>(more, "upArrow", 150, 100);
		Button<KyButtonSprite>(more, "downArrow", 150, -100);
		// Row 1 is filled with 5, 15, ... up to 95. Scores[1][i] is 10·i + 5.
		for (int i = 0; i < 10; i++) KySaveData.RecordData.Scores[1][i] = 10 * i + 5;
		KyScene scene = KyScene.Open(typeof(T).Name);
		// dynamic lets the same code set GameMode and BigCategory on either scene type.
		dynamic detail = scene;
		detail.GameMode = KyConst.GameMode.Yomanai;
		detail.BigCategory = category;
		Seconds(1);
		return (T)scene;
	}

	static string Scores(Component scene) { return TextOf(scene, "scores/category0") + "," + TextOf(scene, "scores/category1"); }

	[Fact]
	public void MenuOpensTheYomanaiRecordOnceItWasCleared()
	{
		App();
		MenuPrefab();
		ScenePrefab<KySceneRecord>();
		KySaveData.RecordData.GameClearCount[1] = 1;
		KyScene.Open("KySceneRecordMenu");
		Seconds(1);

		// y 52 is the second menu button.
		Tap(0, 52);
		Seconds(1.5f);

		KySceneRecord record = Current<KySceneRecord>();
		Assert.Equal(KyConst.GameMode.Yomanai, record.GameMode);
		Assert.Equal(KyConst.RecordType.Recent, record.RecordType);
	}

	[Fact]
	public void YomanaiStaysLockedUntilClearedOnce()
	{
		App();
		MenuPrefab();
		ScenePrefab<KySceneRecord>();
		KySceneRecordMenu menu = (KySceneRecordMenu)KyScene.Open("KySceneRecordMenu");
		Seconds(1);

		Tap(0, 52);
		Seconds(1.5f);

		Assert.True(Current<KySceneRecord>() == null);
		// Without a clear, no record scene opens and the comment object sits at z -1.
		Assert.Equal(-1f, KyUtil.FindChild(menu.gameObject, "comment").transform.localPosition.z);
	}

	[Fact]
	public void DetailMovesTheConsoleToATouchedCategoryAndOpensItsMoreDetail()
	{
		App();
		KySceneRecordDetail detail = OpenDetail<KySceneRecordDetail>(0);
		Assert.Equal("35", TextOf(detail, "scores/category3"));

		Tap(-100, -15);
		Tap(17, -15);
		Seconds(1.5f);

		KySceneRecordMoreDetail more = Current<KySceneRecordMoreDetail>();
		Assert.Equal(2, more.BigCategory);
		Assert.Equal(KyConst.GameMode.Yomanai, more.GameMode);
		// Category 2 shows scores 4 and 5, which are 45 and 55. Category c shows indexes 2c and
		// 2c+1.
		Assert.Equal("45,55", Scores(more));
	}

	[Fact]
	public void MoreDetailStepsToTheNextCategoryAndReturnsOnIt()
	{
		App();
		KySceneRecordMoreDetail more = OpenDetail<KySceneRecordMoreDetail>(1);
		Assert.Equal("25,35", Scores(more));

		// The down arrow goes to category 2, so the scores show as 45 and 55.
		Tap(150, -100);
		Assert.Equal("45,55", Scores(more));
		Return();
		Seconds(1.5f);

		KySceneRecordDetail detail = Current<KySceneRecordDetail>();
		Assert.Equal(2, detail.BigCategory);
		Assert.Equal(KyConst.GameMode.Yomanai, detail.GameMode);
		// On return the console sits at y -15.
		Assert.Equal(-15f, KyUtil.FindChild(detail.gameObject, "console").transform.localPosition.y);
	}

	[Fact]
	public void SteppingBackFromTheFirstCategoryWrapsToTheLast()
	{
		App();
		KySceneRecordMoreDetail more = OpenDetail<KySceneRecordMoreDetail>(0);

		// The up arrow from category 0 wraps around to category 4, which holds indexes 8 and 9,
		// that is 85 and 95.
		Tap(150, 100);
		Assert.Equal(4, more.BigCategory);
		Assert.Equal("85,95", Scores(more));
		Assert.EndsWith("detailed_result_01_34", KyUtil.FindChild(more.gameObject, "c").renderer.material.mainTexture.name);
	}
}
