/*
 * Tests for the resource cache, the static instance manager and sprite broadcasting, run against
 * the engine. The prefabs are either written as JSON files into TempDir or made in code.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class ResourceTests : EngineTest
{
	[Fact]
	public void ResCacheLoadsOncePerPathAndCachesAMiss()
	{
		WritePrefab("stage/man", "{\"name\": \"man\", \"tag\": \"KyObject\"}");
		Object first = ResCache.GetResource("stage/man");
		// The file is deleted and Resources is cleared, yet the same object comes back. This shows
		// that the second lookup never touches the loader.
		File.Delete(Path.Combine(TempDir, "stage/man.json"));
		Resources.Clear();
		Assert.Same(first, ResCache.GetResource("stage/man"));
		Assert.Equal("man", first.name);

		Assert.Null(ResCache.GetResource("stage/woman"));
		WritePrefab("stage/woman", "{\"name\": \"woman\"}");
		// A miss is cached as well. Writing the file afterwards still gives null, and ResCount
		// counts 2 entries, the hit and the miss.
		Assert.Null(ResCache.GetResource("stage/woman"));
		Assert.Equal(2, ResCache.ResCount);
	}

	[Fact]
	public void StaticManagerKeepsOneInstancePerPrefabName()
	{
		GameObject manager = new GameObject("statics");
		manager.AddComponent<StaticManager>();
		GameObject prefab = Engine.NewPrefab("fader");

		GameObject a = StaticManager.GetInstanceOf(prefab);
		GameObject b = StaticManager.GetInstanceOf(prefab);

		Assert.Same(a, b);
		Assert.Equal("fader", a.name);
		Assert.Same(manager.transform, a.transform.parent);
		Assert.Equal(1, manager.transform.childCount);
	}

	[Fact]
	public void SpriteBroadcastPassesAnimationIndexToChildSpritesOnTheNextFrame()
	{
		GameObject root = new GameObject("root");
		SpriteBroadcast broadcast = root.AddComponent<SpriteBroadcast>();
		Sprite[] children = new Sprite[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject child = new GameObject("child" + i);
			child.transform.parent = root.transform;
			children[i] = child.AddComponent<Sprite>();
		}
		Frames(1);

		broadcast.AnimationIndex = 3;
		// Right after the set, the child still holds 0. The index only reaches the children on the
		// following frame.
		Assert.Equal(0, children[1].AnimationIndex);
		Frames(1);

		Assert.Equal(3, children[0].AnimationIndex);
		Assert.Equal(3, children[1].AnimationIndex);
	}
}
