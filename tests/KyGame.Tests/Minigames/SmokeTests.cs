using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class DrierTests : StageTest
{
	[Fact]
	public void WalkingIntoTheWallEarlyGivesOneAndTheSecret()
	{
		NewStage(KyConst.GameMode.KukiYomi, 5000, 5200);
		Prefabs(new[] { "drier/drier_07_01", "drier/drier_07_02", "drier/drier_02_05", "drier/drier_07_07", "drier/drier_07_17", "drier/drier_07_15", "drier/drier_07_12" });
		Prefabs(new[] { "drier/drops" }, typeof(KyDrierDrops));
		Siblings("omae");
		Child("men", null, typeof(KyDrierWaitingMen));
		Script<KyDrier>();
		Frames(2);

		Drag(0, 0, -300, 52, 20);
		Frames(2);

		Assert.Equal(1, Var("result"));
		Assert.Equal(17, Var("secret"));
	}
}
