/*
 * Builds each minigame's stage from named sibling objects, prefab art and the minigame's script
 * component. It then drives the stage with frame steps, drags, taps and messages sent by name, and
 * asserts the variables the script writes and the label it jumps to. DrierStage, BabyStage,
 * CraneStage and CutribbonStage hold setup that several tests of one minigame share. Where
 * InlineData is used, it pairs each game mode with the result that mode should give.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

/// <summary>
/// Minigames 1-22 of part 1 (Drier to Dragonfly) and the helpers KyGuage and KyBlink, each run as its
/// stage script would run it.
/// </summary>
public class Part1aTests : StageTest
{
	/// <summary>
	/// Art prefabs the drier script looks up by path. The drops prefab is added separately because
	/// it needs a KyDrierDrops component.
	/// </summary>
	static readonly string[] DrierArt = { "drier/drier_07_01", "drier/drier_07_02", "drier/drier_02_05", "drier/drier_07_07", "drier/drier_07_17", "drier/drier_07_15", "drier/drier_07_12" };

	/// <summary>The stage in the given mode, with "result" preset to -1 so that a result of 0 shows.</summary>
	void Begin(KyConst.GameMode mode, params int[] labels)
	{
		NewStage(mode, labels);
		Manager.SetVariable("result", -1);
	}

	static string[] Names(string prefix, int from, int to)
	{
		// The range is inclusive, since the count is to - from + 1: Names("mother", 0, 4) gives
		// mother0 through mother4, five names.
		return Enumerable.Range(from, to - from + 1).Select(i => prefix + i).ToArray();
	}

	void DrierStage()
	{
		Begin(KyConst.GameMode.KukiYomi, 5000, 5200);
		Prefabs(DrierArt);
		Prefabs(new[] { "drier/drops" }, typeof(KyDrierDrops));
		Siblings("omae");
		Child("men", null, typeof(KyDrierWaitingMen));
		Script<KyDrier>("drier");
		// Two frames let the script start before any drag arrives.
		Frames(2);
	}

	[Fact]
	public void DrierWalkingIntoTheWallEarlyGivesOneAndTheSecret()
	{
		DrierStage();
		Drag(0, 0, -300, 52, 20);
		Frames(2);

		Assert.Equal(1, Var("result"));
		Assert.Equal(17, Var("secret"));
		Assert.Equal(5200, JumpedTo);
	}

	[Fact]
	public void GuageRunningDryMakesDrierFinishWithZeroAndSecret18()
	{
		DrierStage();
		GameObject gauge = Child("gauge", null, typeof(SpriteSimple), typeof(KyGuage));
		// The gauge component is wired to its sprite and set to decrease. Its value starts above
		// 100 and is empty within the three seconds that follow.
		gauge.GetComponent<KyGuage>().GaugeSprite = gauge.GetComponent<SpriteSimple>();
		gauge.GetComponent<KyGuage>().Decrese = true;
		Frames(1);
		Assert.True(Var("gauge") > 100);

		Seconds(3);
		// OnFinish is sent only after the gauge has drained, so the result reflects the empty
		// gauge.
		Call("drier", "OnFinish");
		Frames(2);

		Assert.Equal(0, Var("gauge"));
		Assert.Equal(0, Var("result"));
		Assert.Equal(18, Var("secret"));
		Assert.Equal(5200, JumpedTo);
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void Elevator1SteppingAsideAtOnceEndsTheScene(KyConst.GameMode mode, float result)
	{
		// Only label 2000 is given. Both modes end there, KukiYomi scoring 3 and Yomanai 0.
		Begin(mode, 2000);
		Siblings("kidsfront", "kidscrying", "kids", "omae", "openingdoor", "closeddoor", "1", "2");
		Child("elevator", null, typeof(KyElevator1), typeof(KyElevator1Omae));
		Frames(1);

		// Starting the move right after the first frame is the at-once case; seven seconds cover
		// the rest of the scene.
		Call("elevator", "OnBeginOmaeMove");
		Seconds(7);

		Assert.Equal(result, Var("result"));
		Assert.Equal(2000, JumpedTo);
	}

	[Theory]
	[InlineData(22, 3)]
	[InlineData(1, 0)]
	public void AnimalClassAnswerCountsOnlyDuringTheSeventhName(float seconds, float result)
	{
		Begin(KyConst.GameMode.KukiYomi);
		// Five animals with four frames each, then ten call names. Per the InlineData, a response
		// 22 seconds in gives 3 and one at 1 second gives 0.
		foreach (string animal in new[] { "panda", "elephant", "monkey", "koala", "dog" })
		{
			Siblings(Names(animal, 1, 4));
		}
		Siblings(Names("callname", 1, 10));
		Siblings("callframe", "hi1", "hi2");
		Script<KyAnimalClass>("class");

		Seconds(seconds);
		Call("class", "OmaeResponse");

		Assert.Equal(result, Var("result"));
	}

	void BabyStage(KyConst.GameMode mode, bool standUp = true)
	{
		Begin(mode, 10000);
		Siblings(Names("mother", 0, 4));
		Siblings(Names("father", 0, 7));
		Siblings("arm1", "arm2", "ase1", "ase2", "effect0", "effect1", "effect2", "effect3", "omae", "desk", "video", "scream");
		Siblings("moji_buycomputer", "moji_dame", "moji_ahaha", "moji_stand", "moji_camera", "moji_souka", "moji_uwa", "moji_aaa", "moji_kukiyome", "moji_suge", "moji_ganbare1", "moji_ganbare2");
		Script<KyBaby>("baby");
		Frames(1);
		// With standUp false the baby never moves, which the never-standing test relies on.
		if (!standUp) return;
		Drag(0, -100, 0, -40, 5);	// crawl
		Drag(0, -100, 0, -40, 5);	// stand up
	}

	[Fact]
	public void BabyStandingBeforeDadHoldsTheCameraGivesZero()
	{
		BabyStage(KyConst.GameMode.KukiYomi);
		Seconds(21);
		Assert.Equal(10000, JumpedTo);

		Call("baby", "MakeResult");
		Assert.Equal(0, Var("result"));
	}

	[Fact]
	public void BabyNeverStandingUpGivesZeroOverAnEarlierGamesResult()
	{
		BabyStage(KyConst.GameMode.KukiYomi, false);
		// An earlier game's result of 3 is set after the stage starts, so MakeResult must
		// overwrite it with 0.
		Manager.SetVariable("result", 3);
		Seconds(18);
		Assert.Equal(10000, JumpedTo);

		Call("baby", "MakeResult");
		Assert.Equal(0, Var("result"));
	}

	[Fact]
	public void BabyYomanaiStandingWhileDadTakesTheCameraGivesZero()
	{
		BabyStage(KyConst.GameMode.Yomanai);
		Seconds(5);
		Assert.Equal(10000, JumpedTo);

		Call("baby", "MakeResult");
		Assert.Equal(0, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void BicycleCatchingItWhileSheScreams(KyConst.GameMode mode, float result)
	{
		Begin(mode, 9800);
		Siblings(Names("wawa", 0, 8));
		Siblings("girl");
		Script<KyBicycle>("bicycle");
		Frames(1);

		// ReleaseHand, StartScream and CatchBicycle are sent half a second and then one second
		// apart, so the catch lands during the scream.
		Call("bicycle", "ReleaseHand");
		Seconds(0.5f);
		Call("bicycle", "StartScream");
		Seconds(1);
		Call("bicycle", "CatchBicycle");
		Frames(2);

		Assert.Equal(result, Var("result"));
		Assert.Equal(9800, JumpedTo);
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void BouquettossCatchWithinASecond(KyConst.GameMode mode, float result)
	{
		Begin(mode);
		Script<KyBouquettoss>("bouquet");
		Seconds(0.5f);

		// Both calls come half a second in, inside the one-second window; the timer result is
		// taken before SetResult reads it.
		Call("bouquet", "SetTimerResult");
		Call("bouquet", "SetResult");

		Assert.Equal(result, Var("result"));
	}

	[Fact]
	public void CanStompedInTheGoalAreaGivesThree()
	{
		Begin(KyConst.GameMode.KukiYomi, 2000);
		Prefabs(new[] { "can/can_07_01", "can/can_07_02", "can/can_07_03", "can/can_07_04", "can/can_02" });
		Script<KyCan>("can");
		// legstate is preset to 1 before any frame runs; thirteen seconds later the result is 3
		// and the scene has jumped to 2000.
		Manager.SetVariable("legstate", 1);

		Seconds(13);

		Assert.Equal(3, Var("result"));
		Assert.Equal(2000, JumpedTo);
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void CarSideCrossingRightAtOnce(KyConst.GameMode mode, float result)
	{
		Begin(mode, 150, 300, 500);
		Siblings("car_0", "car_1", "car_2");
		Siblings("omae", "friend");
		// Positions are set before the script is added, so its first frame already sees omae right
		// of centre and the friend below left.
		Stage.transform.Find("omae").localPosition = new Vector3(100, 0, 0);
		Stage.transform.Find("friend").localPosition = new Vector3(-100, -240, 0);
		Script<KyCarSide>("carside");
		Frames(1);

		Drag(-150, 0, 150, 0, 20);
		// The result is already set when the drag ends; the later asserts check it survives both
		// jumps.
		Assert.Equal(result, Var("result"));

		Seconds(6);
		// The scene jumps first to 150, then to 300 after MoveFriend.
		Assert.Equal(150, JumpedTo);
		Call("carside", "MoveFriend");
		Seconds(4);
		Assert.Equal(300, JumpedTo);
		Assert.Equal(result, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, "3", 3)]
	[InlineData(KyConst.GameMode.KukiYomi, "1", 0)]
	[InlineData(KyConst.GameMode.Yomanai, "3", 0)]
	public void ChapelTakesTheStagesChoice(KyConst.GameMode mode, string choice, float result)
	{
		Begin(mode);
		Script<KyChapel>("chapel");
		Frames(1);

		// The choice arrives as a string; only "3" in KukiYomi gives 3.
		Call("chapel", "SetResult", choice);

		Assert.Equal(result, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void CheckupStoppingTheWaterAtTheRightLevel(KyConst.GameMode mode, float result)
	{
		Begin(mode);
		Siblings("wave1", "wave2", "spray1", "spray2");
		Child("intheglass", null, typeof(SpriteSimple));
		Child("checkup", null, typeof(KyCheckupSpray), typeof(KyCheckup));

		// Three seconds of flow is the level that scores 3 in KukiYomi and 0 in Yomanai.
		Seconds(3);
		Call("checkup", "MakeResultData");

		Assert.Equal(result, Var("result"));
	}

	[Fact]
	public void ClassWalkingOffScreenAtOnceGivesThree()
	{
		Begin(KyConst.GameMode.KukiYomi, 6000);
		// The nine class_05 frames come from Names and are appended to the fixed prefab paths.
		Prefabs(new[] { "class/omae", "class/class_07", "class/class_08", "class/class_09" }.Concat(Names("class/class_05_0", 1, 9)).ToArray());
		Siblings("omae_textbox1", "omae_textbox2");
		Script<KyClass>("class");
		Frames(1);

		// A rightward drag of 250 straight after the first frame; fifteen seconds cover the rest
		// before the jump to 6000.
		Drag(-125, 0, 125, 0, 20);
		Seconds(15);

		Assert.Equal(3, Var("result"));
		Assert.Equal(6000, JumpedTo);
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 4, 1)]
	[InlineData(KyConst.GameMode.Yomanai, 1, 2)]
	public void CoachPushingTheSunglassesBackUp(KyConst.GameMode mode, int pushes, float result)
	{
		Begin(mode);
		Siblings("hand", "hand_up", "hand_left", "hand_right", "sunglass", "sunglass1");
		Script<KyCoach>("coach");
		// Each push is an upward drag of 100 coming 4.2 seconds after the last. KukiYomi takes
		// four pushes for result 1, and Yomanai takes one for result 2.
		for (int i = 0; i < pushes; i++)
		{
			Seconds(4.2f);
			Drag(0, -50, 0, 50, 5);
		}
		Seconds(1);

		Call("coach", "Coach_MakeResult");

		Assert.Equal(result, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 16, 3)]
	[InlineData(KyConst.GameMode.KukiYomi, 18.5f, 1)]
	[InlineData(KyConst.GameMode.Yomanai, 5, 3)]
	public void CountdownReactingAtZero(KyConst.GameMode mode, float seconds, float result)
	{
		Begin(mode);
		Prefabs(new[] { "countdown/countdown_11_10", "countdown/countdown_09_10", "countdown/countdown_10_10", "countdown/countdown_04", "countdown/countdown_03", "countdown/countdown_05_01", "countdown/countdown_05_02", "countdown/countdown_09_02", "countdown/countdown_06", "countdown/countdown_15" }
			.Concat(Names("countdown/countdown_11_0", 1, 9)).Concat(Names("countdown/countdown_10_0", 1, 9)).Concat(Names("countdown/countdown_09_", 11, 19)).ToArray());
		Siblings("rainen", "screen_gir", "rect", "moji1", "moji2", "moji3", "textbox1", "bg1", "bg2", "happy1", "happy2", "bko1", "bko2");
		Script<KyCountdown>("countdown");

		Seconds(seconds);
		Call("countdown", "CheckResult");
		Seconds(1);
		Call("countdown", "MakeResult");

		Assert.Equal(result, Var("result"));
	}

	[Fact]
	public void CowboyGlaringOnceWhileTheStrangerIsInGivesThree()
	{
		Begin(KyConst.GameMode.KukiYomi, 2000, 2200, 2400, 3000, 3200, 3400);
		Script<KyCowboy>("cowboy");
		Seconds(6.7f);
		// The glare must fall inside frame positions 350-619, the window this test treats as the
		// stranger being in.
		Assert.InRange(Manager.FramePosition, 350, 619);

		Drag(-50, 0, 50, 0, 5);
		Frames(1);
		Assert.Equal(2200, JumpedTo);

		Call("cowboy", "SetResult");
		Assert.Equal(3, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void CrabFamilyHandingOverTheFirstPaper(KyConst.GameMode mode, float result)
	{
		Begin(mode, 6000);
		Prefabs(new[] { "crabfamily/crabfamily_05_03" });
		Script<KyCrabFamily>("crab");
		// temp is set to 1 before the first frame, ahead of DetermineResult.
		Manager.SetVariable("temp", 1);
		Frames(1);

		Call("crab", "DetermineResult");
		Assert.Equal(result, Var("result"));
		Seconds(4);

		Assert.Equal(6000, JumpedTo);
		// The result paper is looked up through the manager once the scene has jumped.
		Assert.NotNull(Manager.Find("result_paper"));
	}

	void CraneStage(float craneX)
	{
		// Ten catcher objects, catcher1-catcher5 and catcher1_-catcher5_, plus the crane at the
		// given x with y 265 and z 35.
		Siblings(Names("catcher", 1, 5));
		Siblings(Names("catcher", 1, 5).Select(n => n + "_").ToArray());
		Siblings("crane");
		Stage.transform.Find("crane").localPosition = new Vector3(craneX, 265, 35);
	}

	[Fact]
	public void Cranecatcher1DroppingOnTheCatGivesTwo()
	{
		Begin(KyConst.GameMode.KukiYomi, 3000);
		Prefabs(new[] { "cranecatcher1/cranecatcher1_11_04", "cranecatcher1/cranecatcher1_11_05" });
		Prefabs(new[] { "cranecatcher1/cranecatcher1Dropper" }, typeof(KyCranecatcher1Dropper));
		// At crane x 230 the drop lands on the cat: selection is 1 four seconds after moving down,
		// and the ending gives 2.
		CraneStage(230);
		Siblings("cat1");
		Child("crane1", null, typeof(KyCranecatcher1Omae), typeof(KyCranecatcher1));
		Seconds(0.4f);

		Call("crane1", "OnMoveDown");
		Seconds(4);
		Assert.Equal(1, Var("selection"));
		Seconds(7);
		Assert.Equal(3000, JumpedTo);

		Call("crane1", "OnStartEndingScene");
		Seconds(1.5f);
		Assert.Equal(2, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void Cranecatcher2DroppingOnTheRifle(KyConst.GameMode mode, float result)
	{
		Begin(mode, 2000);
		// Crane x 250 puts the drop over the rifle instead.
		CraneStage(250);
		Siblings("rifle");
		Script<KyCranecatcher2>("crane2");
		Seconds(1);

		Call("crane2", "OnMoveDown");
		Seconds(12);

		Assert.Equal(result, Var("result"));
		Assert.Equal(2000, JumpedTo);
	}

	/// <summary>The ceremony's common objects and art, the director, and the centre cutter's object with components.</summary>
	void CutribbonStage(KyConst.GameMode mode, string centre, params System.Type[] components)
	{
		Begin(mode, 5000);
		// Names supplies cutribbon_02_02 to _09 and cutribbon2_05 to _08 around the fixed paths.
		Prefabs(Names("cutribbon/cutribbon_02_0", 2, 9).Concat(new[] { "cutribbon/cutribbon_02_10", "cutribbon/cutribbon_01_02", "cutribbon/cutribbon_01_05", "cutribbon/cutribbon_01_07", "cutribbon/cutribbon_01_08",
			"cutribbon/confusedOmae", "cutribbon/cutribbon1_02_04", "cutribbon/cutribbon1_02_05", "cutribbon/cutribbon2_00_04", "cutribbon/cutribbon2_00_05" }).Concat(Names("cutribbon/cutribbon2_0", 5, 8)).ToArray());
		Siblings("speaker", "text", "scissors1", "scissors1_", "scissors2", "scissors2_", "scissors3", "scissors3_");
		Siblings(Names("ribbon", 1, 3));
		Siblings(Names("flower", 1, 3));
		Child(centre, null, components);
		Script<KyCutribbonCommon>("director");
	}

	[Fact]
	public void Cutribbon1CuttingBeforeTheKairisGivesZeroAndSecret34()
	{
		CutribbonStage(KyConst.GameMode.KukiYomi, "cutribbon01", typeof(KyCutribbon1Cut), typeof(KyCutribbon1Omae));
		// enablecutting is set to 1 so the first cutter can cut as soon as OnStartEvent arrives.
		Manager.SetVariable("enablecutting", 1);
		Seconds(5);

		Call("cutribbon01", "OnStartEvent");
		Seconds(14);

		Assert.Equal(0, Var("result"));
		Assert.Equal(34, Var("secret"));
		Assert.Equal(5000, JumpedTo);
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void Cutribbon2PullingRightAfterTheFinalSnip(KyConst.GameMode mode, float result)
	{
		CutribbonStage(mode, "cutribbon02", typeof(KyCutribbon2CenterMan), typeof(KyCutribbon2Dama));
		// Steps one frame at a time until ribbon2 is gone. The cap of 3600 frames, a minute at 60
		// frames per second, ends the loop if the scene stalls.
		for (int i = 0; i < 60 * 60 && Stage.transform.Find("ribbon2") != null; i++)
		{
			Frames(1);
		}
		// The jump to 5000 must not have happened before the pull starts.
		Assert.NotEqual(5000, JumpedTo);

		Call("cutribbon02", "OnStartEvent");
		Seconds(10);

		Assert.Equal(result, Var("result"));
		Assert.Equal(5000, JumpedTo);
	}

	[Fact]
	public void DanceLessonOneRightMoveGivesOne()
	{
		Begin(KyConst.GameMode.KukiYomi, 1600, 2000, 2100, 5800);
		Siblings("coach", "coach_left", "coach_right", "coach_center", "coach_down", "coach_up", "coach_hi", "coach_clap1", "coach_clap2");
		Siblings("tori", "san", "go", "to", "the", "heaven", "hi");
		Script<KyDanceLesson>("dance");
		Frames(1);

		Call("dance", "TeachDance");
		Seconds(7);
		// OmaeLeft seven seconds after TeachDance is the single move that counts; twenty more
		// seconds reach the jump to 5800.
		Call("dance", "OmaeLeft");
		Seconds(20);

		Assert.Equal(1, Var("result"));
		Assert.Equal(5800, JumpedTo);
	}

	[Fact]
	public void DayTimeCountsOneClapPerCue()
	{
		Begin(KyConst.GameMode.KukiYomi);
		Prefabs(Names("daytime/daytime_14_0", 1, 3));
		Script<KyDayTime>("daytime");
		Seconds(1);

		Call("daytime", "ClapTiming");
		Frames(6);
		// Six frames after the cue the first tap counts and the second on the same cue does not,
		// so the result is 1.
		Tap(0, 0);
		Tap(0, 0);
		Call("daytime", "MakeResult");

		Assert.Equal(1, Var("result"));
	}

	[Fact]
	public void DragonflySetsThePreresultOnceOmaeMovesRight()
	{
		Begin(KyConst.GameMode.KukiYomi);
		Siblings("omae");
		Script<KyDragonfly>("dragonfly");
		// With omae at rest for two frames, preresult stays 0; moving omae 20 units right
		// registers within one frame.
		Frames(2);
		Assert.Equal(0, Var("preresult"));

		Stage.transform.Find("omae").localPosition = new Vector3(20, 0, 0);
		Frames(1);

		Assert.Equal(1, Var("preresult"));
	}

	[Fact]
	public void BlinkPulsesTheTintAlphaUpToHalf()
	{
		Begin(KyConst.GameMode.KukiYomi);
		Material material = new Material(Shader.Find("Particles/Additive"));
		Child("blink", null, typeof(KyBlink)).renderer.material = material;

		Seconds(1.5f);
		// The tint alpha reads 0.375 at 1.5 s and 0.25 at 3 s, each within 0.01.
		Assert.Equal(0.375f, material.GetColor("_TintColor").a, 0.01f);
		Seconds(1.5f);
		Assert.Equal(0.25f, material.GetColor("_TintColor").a, 0.01f);
	}
}
