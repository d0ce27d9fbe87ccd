using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a clean engine, resource cache and prefs folder for each test, and frames at 60 per second.
/// </summary>
namespace KyGame.Tests;

public abstract class EngineTest : IDisposable
{
	protected readonly string TempDir = Path.Combine(Path.GetTempPath(), "kygame-test-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Directory.CreateDirectory(TempDir);
		Application.persistentDataPath = TempDir;
		Engine.Reset();
		ResCache.ClearCache();
		Resources.Clear();
		Resources.Folder = TempDir;
	}

	/// <summary>Runs n frames of dt seconds (1/60 by default).</summary>
	protected static void Frames(int n, float dt = 1f / 60f)
	{
		for (int i = 0; i < n; i++) Engine.Step(dt);
	}

	/// <summary>Writes a prefab file in the test's resources folder.</summary>
	protected void WritePrefab(string path, string json)
	{
		string file = Path.Combine(TempDir, path + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, json);
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(TempDir, true);
	}
}
