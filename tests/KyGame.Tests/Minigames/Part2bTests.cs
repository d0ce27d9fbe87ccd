/*
 * Checks further minigame scripts, one StageTest class per script, by building a stage, feeding
 * input and reading "result", "secret" and the jump frame. A class with several facts shares a
 * private SetUp that gives every fact the same starting objects and positions. The tests add the
 * objects a script uses before attaching the script, then move time on with Frames or Seconds. A
 * script attached without a name is reached as "script".
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class SitpositionTests : StageTest
{
	private GameObject SetUp(KyConst.GameMode mode)
	{
		NewStage(mode);
		// Kano starts at (200, -35), to omae's right.
		Child("kano", null, typeof(KySpriteAnimation), typeof(KyAnimWhenMove2)).transform.localPosition = new Vector3(200, -35, 0);
		GameObject omae = Script<KySitpositionOmae>("omae").gameObject;
		omae.AddComponent<KySpriteAnimation>().Animations = BlankAnimations();
		omae.AddComponent<KyAnimWhenMove2>();
		omae.transform.localPosition = new Vector3(0, -30, 0);
		// Asserting inside SetUp means each fact starts from omae at x 116, 1.5 seconds after it
		// started at 0.
		Seconds(1.5f);
		Assert.Equal(116, omae.transform.localPosition.x);
		return omae;
	}

	[Fact]
	public void DraggedToTheLeftEndSheSitsThereForTwo()
	{
		GameObject omae = SetUp(KyConst.GameMode.KukiYomi);
		omae.AddComponent<KyDragControl>();
		Call("omae", "OnBeginDrag");
		Drag(116, -30, -150, -30, 20);
		// The drag control is removed before OnSitDown, so only the sit-down call moves omae from
		// here on.
		Object.Destroy(omae.GetComponent<KyDragControl>());
		Call("omae", "OnSitDown");
		Seconds(1.5f);
		Call("omae", "OnFinish");

		// Kano ends at -56 after omae was dragged to the left end.
		Assert.Equal(-56, KyUtil.FindSibling(omae, "kano").transform.localPosition.x);
		Assert.Equal(2, Var("result"));
	}

	[Fact]
	public void SittingDownWhereSheEntersIsTheLapForThreeInYomanai()
	{
		SetUp(KyConst.GameMode.Yomanai);
		Call("omae", "OnSitDown");
		Seconds(1.5f);
		Call("omae", "OnFinish");

		Assert.Equal(3, Var("result"));
		// Sitting where she enters also sets "secret" to 31 in Yomanai.
		Assert.Equal(31, Var("secret"));
	}
}

public class SnoozeTests : StageTest
{
	[Fact]
	public void TheThirdGetUpEndsTheStageWithThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 100, 4000);
		Prefabs(new[] { "snooze/snooze_05_01", "snooze/snooze_05_02", "snooze/snooze_05_03" });
		Siblings("moji1", "moji2", "moji3", "textbox");
		Script<KySnooze>();
		Seconds(2);
		// The first two get-ups each jump to 100; only the third leads to 4000.
		for (int i = 0; i < 2; i++)
		{
			Call("script", "GetUpAction");
			Frames(2);
			Assert.Equal(100, JumpedTo);
		}
		Call("script", "GetUpAction");
		Frames(2);
		Call("script", "MakeResult");

		Assert.Equal(4000, JumpedTo);
		Assert.Equal(3, Var("result"));
	}
}

public class SolareclipseTests : StageTest
{
	private GameObject SetUp(KyConst.GameMode mode, float y)
	{
		NewStage(mode, 1000, 2000, 3000);
		Siblings("omae");
		Child("bg", null, typeof(SpriteSimple));
		Script<KySolareclipse>();
		// Omae is found by the path "stage/omae" from the stage root.
		GameObject omae = KyUtil.FindSibling(Stage, "stage/omae");
		omae.transform.localPosition = new Vector3(-160, y, 0);
		return omae;
	}

	[Fact]
	public void SteeringUpIntoTheSunGivesTheEclipse()
	{
		SetUp(KyConst.GameMode.KukiYomi, 30);
		Frames(1);
		Touch(TouchPhase.Began, 0, -200);
		Frames(1);
		// Thirty moves of 5 units take the touch from y -200 to -50, where it is released.
		for (int i = 1; i <= 30; i++)
		{
			Touch(TouchPhase.Moved, 0, -200 + 5 * i);
			Frames(1);
		}
		Touch(TouchPhase.Ended, 0, -50);
		// Six seconds then give the eclipse result and the jump to 2000.
		Seconds(6);

		Assert.Equal(3, Var("result"));
		Assert.Equal(2000, JumpedTo);
	}

	[Fact]
	public void PassingFarBelowTheSunGivesThreeInYomanai()
	{
		// With omae at y -200 and no input, nine seconds lead to 3000.
		SetUp(KyConst.GameMode.Yomanai, -200);
		Seconds(9);

		Assert.Equal(3, Var("result"));
		Assert.Equal(3000, JumpedTo);
	}
}

public class SomehowElevatorTests : StageTest
{
	[Fact]
	public void OneUpPressArrivesAtTheTenthFloorForThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 9000);
		for (int i = 2; i <= 10; i++)
		{
			// Builds paired names, e.g. i = 2 gives "somehow_02_02" and "somehow_01_00", and i =
			// 10 gives "somehow_02_10" and "somehow_01_08".
			Prefabs(new[] { "somehow/somehow_02_" + (i < 10 ? "0" : "") + i, "somehow/somehow_01_0" + (i - 2) });
		}
		Prefabs(new[] { "somehow/somehow_05_01", "somehow/somehow_05_02" });
		Siblings("floors");
		for (int i = 1; i <= 9; i++)
		{
			// Each head gets one default frame so its texture animation has something to show.
			Child("hito" + i + "head", null, typeof(KyTextureAnimation)).GetComponent<KyTextureAnimation>().Frames = new[] { new KyTextureAnimation.FrameInfo() };
		}
		Script<KySomehowElevator>();
		Manager.SetVariable("upevent", 1);
		Seconds(21);
		// No jump has happened after 21 seconds; it comes only within the next two.
		Assert.Equal(0, JumpedTo);
		Seconds(2);

		Assert.Equal(3, Var("result"));
		Assert.Equal(9000, JumpedTo);
	}
}

public class SpeechTests : StageTest
{
	[Fact]
	public void CheeringInTheFirstAndThirdSpeechesGivesTwo()
	{
		NewStage();
		Siblings("omae");
		Script<KySpeech>();
		Frames(2);
		for (int window = 1; window <= 3; window++)
		{
			Call("script", "SpeechTime");
			// No drag in the second speech, so cheering in the first and third gives 2.
			if (window != 2)
			{
				Drag(0, -100, 0, 100);
			}
			Seconds(2);
			Call("script", "FinishSpeechTime");
		}
		Call("script", "SpeechMakeResult");

		Assert.Equal(2, Var("result"));
	}
}

public class SpoonTests : StageTest
{
	/// <summary>A spoon 40 x 240 at the origin, its head, neck and body a fifth of it each, from the top.</summary>
	private GameObject SetUp()
	{
		NewStage(KyConst.GameMode.KukiYomi, 6000);
		GameObject omae = Child("omae", null, typeof(KySpriteAnimation));
		omae.transform.localPosition = new Vector3(0, 0, 4);
		omae.transform.localScale = new Vector3(40, 240, 1);
		foreach (string part in new[] { "head", "neck", "body" })
		{
			GameObject obj = Child(part, omae);
			// With the spoon's height of 240 the parts are centred at y 96, 0 and -96.
			obj.transform.localPosition = new Vector3(0, part == "head" ? 0.4f : part == "neck" ? 0 : -0.4f, 4);
			obj.transform.localScale = new Vector3(1, 0.2f, 1);
		}
		Script<KySpoon>();
		Frames(2);
		return omae;
	}

	[Fact]
	public void ATiltedSpoonGrabbedOffTheCentreOfItsHeadTurnsBack()
	{
		GameObject omae = SetUp();
		// A drag along y 96 goes through the head's centre and tilts the spoon 30 degrees.
		Drag(10, 96, -20, 96);
		// Only the quaternion's z part is compared, to three decimals.
		Assert.Equal(Quaternion.Euler(0, 0, 30).z, omae.transform.localRotation.z, 3);
		// the head's centre is now at about (-48, 83); a grab 20 to its right turns the spoon instead of dragging it
		Drag(-28, 83, 2, 83);

		Assert.Equal(0, omae.transform.localRotation.z, 3);
		// The spoon was turned back but not moved.
		Assert.Equal(new Vector3(0, 0, 4), omae.transform.localPosition);
	}

	[Fact]
	public void HoldingTheNeckBendsTheSpoonForThree()
	{
		GameObject omae = SetUp();
		// The touch at the origin is the neck's centre.
		Touch(TouchPhase.Began, 0, 0);
		Seconds(3);
		// After three seconds of holding there is no result yet; the fourth second bends the
		// spoon.
		Assert.Equal(0, Var("result"));
		Seconds(1);

		Assert.Equal(3, omae.GetComponent<KySpriteAnimation>().AnimationIndex);
		Assert.Equal(3, Var("result"));
		Assert.Equal(6000, JumpedTo);
	}
}

public class StopwatchTests : StageTest
{
	private void SetUp(bool endless)
	{
		NewStage(KyConst.GameMode.KukiYomi, 100, 1500, 3000);
		GameEngine.EndlessMode = endless;
		Siblings("s0", "s1", "milli0", "m00", "m0", "h0", "o", "x", "x0", "x1", "x2");
		for (int i = 0; i < 10; i++)
		{
			// Adds the indexed digit objects s00 to s09, milli00 to milli09 and milli0 to milli9.
			Siblings("s0" + i, "milli0" + i, "milli" + i);
		}
		GameObject game = Script<KyStopwatch>("game").gameObject;
		foreach (string name in new[] { "ten", "score", "object" })
		{
			Child(name, game, typeof(SpriteTextCustom));
		}
	}

	[Fact]
	public void StoppingAtTenAndAHalfSecondsGivesThree()
	{
		SetUp(false);
		// 1.5 seconds before timing starts, then a stop at 10.5 seconds.
		Seconds(1.5f + 10.5f);
		Call("game", "OnStop");
		Frames(2);

		Assert.Equal(3, Var("result"));
		Assert.Equal(3000, JumpedTo);
	}

	[Fact]
	public void NoTapForSixteenSecondsTimesOutToFrame1500()
	{
		SetUp(false);
		// With no stop, 16.5 seconds after the start leads to 1500 with result 0.
		Seconds(1.5f + 16.5f);

		Assert.Equal(0, Var("result"));
		Assert.Equal(1500, JumpedTo);
	}

	[Fact]
	public void EndlessScoresTheHitAndEndsAfterThreeMisses()
	{
		SetUp(true);
		// One hit first, then three misses, and the game ends with result 100.
		Seconds(1.5f + 1 + 2);
		Call("game", "OnStop");
		Seconds(2.5f);
		Assert.Equal(100, JumpedTo);
		for (int miss = 0; miss < 3; miss++)
		{
			// Each miss stops half a second later than the hit did.
			Seconds(1.5f + 1 + 0.5f);
			Call("game", "OnStop");
			Seconds(2.5f);
		}

		Assert.Equal(100, Var("result"));
		Assert.Equal(3000, JumpedTo);
	}

	[Fact]
	public void EndlessIgnoresAStopWhileTheTargetIsAnnounced()
	{
		SetUp(true);
		// This stop, at 0.5 seconds, falls while the target is still shown.
		Seconds(0.5f);
		Call("game", "OnStop");
		Seconds(1 + 1 + 2);
		Call("game", "OnStop");
		Seconds(2.5f);

		// The score shows "100", the same as for the single hit, so the early stop did not count.
		Assert.Equal("100", KyUtil.GetComponentInChild<SpriteTextCustom>(Stage, "game/score").Text);
	}
}

public class SurpriseTests : StageTest
{
	[Fact]
	public void ATapOneAndAHalfSecondsAfterTheBoxOpensGivesTwo()
	{
		NewStage(KyConst.GameMode.KukiYomi, 250);
		Script<KySurprise>();
		// The test's name reads these 90 frames after frame 250 as one and a half seconds.
		Frames(250 + 90);
		Call("script", "SetResult");

		Assert.Equal(2, Var("result"));
		// "frame" is back at 0 after SetResult.
		Assert.Equal(0, Var("frame"));
	}
}

public class TamaTests : StageTest
{
	private void SetUp(KyConst.GameMode mode)
	{
		NewStage(mode);
		Siblings("ichigo2");
		Script<KyTama>();
		Frames(2);
	}

	[Fact]
	public void ThreeSetsWithoutAanGiveThree()
	{
		SetUp(KyConst.GameMode.Story);
		// Three left-right sets without a throw.
		for (int i = 0; i < 3; i++)
		{
			Call("script", "OnMoveLeft1");
			Call("script", "OnMoveRight1");
		}
		Call("script", "OnFinish");

		Assert.Equal(3, Var("result"));
	}

	[Fact]
	public void OneSetThenAanGivesThreeAndTheSecretInYomanai()
	{
		SetUp(KyConst.GameMode.Yomanai);
		Call("script", "OnMoveLeft1");
		Call("script", "OnMoveRight1");
		// The throw in Yomanai sends ichigo2 to (7, 320, 3) within a second and sets "secret" to
		// 19.
		Call("script", "ThrowIchigo");
		Seconds(1);
		Call("script", "OnFinish");

		Assert.Equal(new Vector3(7, 320, 3), KyUtil.FindSibling(Stage, "stage/ichigo2").transform.localPosition);
		Assert.Equal(3, Var("result"));
		Assert.Equal(19, Var("secret"));
	}
}
