/*
 * Tests for the collection scenes. The menus open a list scene in the right category, page size
 * and title. The list pages through titles and shows captions for items. The scenes are prefabs
 * built in code, driven by taps in world units and by the Return soft key. Unlock state is set
 * directly in KySaveData.RecordData before the list opens.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class CollectionTests : SceneTest
{
	/// <summary>The list scene: its buttons from (-40, 200) down, 48 apart; a six-page bar at x 140, y -120 to 120.</summary>
	static void ListPrefab()
	{
		GameObject root = ScenePrefab<KySceneCollectionList>();
		MenuList(root, -40, 200);
		Texts(root, "page/number", "comment/name");
		Node(root, "mode/title", typeof(KySpriteAnimation));
		GameObject bar = Node(root, "scrollBar", typeof(GuiScrollBar));
		bar.transform.localPosition = new Vector3(140, 0, 0);
		// The quad runs 20 x 240 around x 140, so the bar covers y -120 to 120.
		SpriteUtil.SetQuad(bar, new Rect(-10, -120, 20, 240), Color.white);
	}

	static KySceneCollectionList OpenList(KyCollectionIndexTable.CollectionType type)
	{
		ListPrefab();
		KySceneCollectionList list = (KySceneCollectionList)KyScene.Open("KySceneCollectionList");
		list.CollectionType = type;
		list.PageMax = 6;
		list.ItemCountInPage = 9;
		Seconds(1);
		return list;
	}

	/// <summary>
	/// Page 0 is at y 100 and page 5 at y -100, 40 apart.
	/// </summary>
	static void TapPage(int page) { Tap(140, 100 - 40 * page); }

	/// <summary>
	/// Slot 0 is at y 200 and slot 3 at y 56, following the list's 48-unit spacing.
	/// </summary>
	static void TapItem(int slot) { Tap(-40, 200 - 48 * slot); }

	[Fact]
	public void MenuOpensTheYomanaiTitlesInSixPagesOfNine()
	{
		App();
		MenuList(ScenePrefab<KySceneCollectionMenu>(), 0, 100);
		ListPrefab();
		KyScene.Open("KySceneCollectionMenu");
		Seconds(1);

		// The menu list starts at y 100, so y 52 = 100 - 48 is the second button.
		Tap(0, 52);
		Seconds(1.5f);

		KySceneCollectionList list = Current<KySceneCollectionList>();
		Assert.True(Current<KySceneCollectionMenu>() == null);
		Assert.Equal(KyCollectionIndexTable.CollectionType.Yomanai, list.CollectionType);
		Assert.Equal(6, list.PageMax);
		Assert.Equal(9, list.ItemCountInPage);
		Assert.Equal("1/6", TextOf(list, "page/number"));
	}

	[Fact]
	public void ExtraMenuOpensTheHellrhythmRecordsInSixPagesOfFour()
	{
		App();
		MenuList(ScenePrefab<KySceneCollectionExtraMenu>(), 0, 100);
		ListPrefab();
		KyScene.Open("KySceneCollectionExtraMenu");
		Seconds(1);

		// y 4 = 100 - 2·48 is the third button.
		Tap(0, 4);
		Seconds(1.5f);

		KySceneCollectionList list = Current<KySceneCollectionList>();
		Assert.Equal(KyCollectionIndexTable.CollectionType.Hellrhythm, list.CollectionType);
		Assert.Equal(6, list.PageMax);
		Assert.Equal(4, list.ItemCountInPage);
		Assert.Equal(4, KyUtil.GetComponentInChild<KySpriteAnimation>(list.gameObject, "mode/title").AnimationIndex);
	}

	[Fact]
	public void ReturnDuringTheFadeInIsIgnored()
	{
		App();
		MenuList(ScenePrefab<KySceneCollectionExtraMenu>(), 0, 100);
		MenuList(ScenePrefab<KySceneCollectionMenu>(), 0, 100);
		KyScene.Open("KySceneCollectionExtraMenu");
		Frames(2);

		// This first Return comes two frames after opening and is ignored. The menu stays, and no
		// soft key counts as selected.
		Return();
		Seconds(1.5f);
		Assert.NotNull(Current<KySceneCollectionExtraMenu>());
		Assert.Equal(-1, KySoftKeys.Instance.SelectedButtonIndex);

		Return();
		Seconds(1.5f);
		Assert.True(Current<KySceneCollectionExtraMenu>() == null);
		Assert.NotNull(Current<KySceneCollectionMenu>());
	}

	[Fact]
	public void PageThreeShowsItsUnlockedTitleAndHowItIsEarned()
	{
		App();
		KySaveData.RecordData.CollectionFlags[52 + 21] = true;
		KySceneCollectionList list = OpenList(KyCollectionIndexTable.CollectionType.Yomanai);

		// TapPage(2) taps y 20, which is the third page, so the label reads "3/6".
		TapPage(2);
		Frames(1);
		Assert.Equal("3/6", TextOf(list, "page/number"));
		Assert.Equal("#20061", TextOf(list, "list/button2/name"));
		Assert.Equal("#26121", TextOf(list, "list/button3/name"));

		TapItem(3);
		Assert.Equal("#21501:\n#21113\n#21124#21150", TextOf(list, "comment/name"));
	}

	[Fact]
	public void LockedEntriesAndEmptySlotsShowOnlyTheCaption()
	{
		App();
		KySaveData.RecordData.CollectionFlags[45] = true;
		KySaveData.RecordData.CollectionFlags[52] = true;	// the next category's first entry
		KySceneCollectionList list = OpenList(KyCollectionIndexTable.CollectionType.Kukiyomi);
		TapPage(5);
		TapItem(0);
		Assert.Equal("#21501:\n#21015\n#21028#21074", TextOf(list, "comment/name"));

		TapItem(1);
		Assert.Equal("#21501:", TextOf(list, "comment/name"));

		TapItem(0);
		// Slot 7 is empty on this page. Its name is blank and it shows only the caption.
		TapItem(7);
		Assert.Equal("", TextOf(list, "list/button7/name"));
		Assert.Equal("#21501:", TextOf(list, "comment/name"));
	}
}
