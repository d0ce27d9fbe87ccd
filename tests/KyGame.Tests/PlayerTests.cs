/*
 * Tests that run the Player entry point on the resource folders copied under Prefabs/ and check
 * the text it prints and the status it returns. Run turns the resource folder name into a full
 * path and compares the exit status. It then hands back everything written to the output writer.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

/// <summary>The Player's entry run on the small resource folders under Prefabs/.</summary>
public class PlayerTests : EngineTest
{
	internal static string Run(int status, params string[] args)
	{
		StringWriter output = new StringWriter();
		// The folder name must sit at index 1, right after "--resources", because this line
		// replaces it with the path under Prefabs.
		args[1] = Path.Combine(AppContext.BaseDirectory, "Prefabs", args[1]);
		Assert.Equal(status, global::Player.Run(args, output));
		return output.ToString();
	}

	[Fact]
	public void AStageScriptMakesAndShowsItsObjectThenHalts()
	{
		string output = Run(0, "--resources", "stage", "--frames", "40", "stage");

		Assert.EndsWith("stage(Clone) active (0, 0, 0) result 1 secret 0\n  ball active visible (40, -80, 0)\n    label active visible (0, 20, 0) \"hi\"\n", output);
		// The stage object is still alive after Run returns, so its command manager's score
		// variable can be read afterwards.
		Assert.Equal(5, GameObject.Find("stage(Clone)").GetComponent<KyCommandManager>().GetVariable("score"));
	}

	[Fact]
	public void TwoFingersSpreadApartGrowTheHeroForThreeAndTheSecret()
	{
		string output = Run(0, "--resources", "stage", "--input", Path.Combine(AppContext.BaseDirectory, "Prefabs", "stage", "heroB.txt"), "--frames", "130", "heroB");

		Assert.Contains("heroB(Clone) active (0, 0, 0) result 3 secret 23\n", output);
	}

	[Fact]
	public void TheTestMenuResetsAndSavesTheRecordOfTheButtonTapped()
	{
		// StageIndex 7 is saved first so that the reset can be seen. After Engine.Reset and Load
		// it reads back as 0.
		KySaveData.IntermitData1.StageIndex = 7;
		KySaveData.Instance.Save(KySaveData.DataKind.Intermit1);

		string output = Run(0, "--resources", "menu", "--input", Path.Combine(AppContext.BaseDirectory, "Prefabs", "menu", "reset.txt"), "KySceneGameTest");

		Assert.Contains("KySceneGameTest(Clone) active (0, 0, 0)\n", output);
		Assert.Contains("  kukireset active (80, 150, 0)\n    name active visible (0, 0, 0) \"reset 1\"\n", output);
		Engine.Reset();
		KySaveData.Load();
		Assert.Equal(0, KySaveData.IntermitData1.StageIndex);
	}

	[Fact]
	public void AMissingPrefabIsReportedWithAFailingStatus()
	{
		Assert.Contains("no prefab nothing", Run(1, "--resources", "stage", "nothing"));
	}
}
