/*
 * Drives each of the part 2 minigame scripts on a test stage and checks the "result" variable, the
 * frame jumped to and sometimes a final position. Each test calls NewStage with a game mode and
 * the frames that JumpedTo is later compared with. It then adds the siblings, prefabs and children
 * the script works with, and only after that attaches the script with Script<T>. Time moves on
 * through Frames or Seconds, and input comes through Drag, Tap, Touch or Call, before Var and
 * JumpedTo are read. Hold and BeginDrag change the manager directly, so Hold must run before the
 * script's own commands get a chance to run.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

/// <summary>Stage tests of the minigames of part 2 (Location .. Signal3).</summary>
public class Part2aTests : StageTest
{
	/// <summary>Makes the script wait at its start, so that only the stage's MoveFrame reaches a label.</summary>
	void Hold()
	{
		// A list is needed because Manager.Commands is an array; with the wait at index 0 it comes
		// before every command already there.
		var commands = new System.Collections.Generic.List<KyCommand> { new KyCommandWait() };
		commands.AddRange(Manager.Commands);
		// AddRange copied the commands into the list, so the manager only sees the wait once this
		// new array is assigned back.
		Manager.Commands = commands.ToArray();
	}

	/// <summary>Lets the player drag the object, as the script's BeginDrag does.</summary>
	void BeginDrag(string id)
	{
		// The command is executed straight on Manager rather than queued, so the drag is enabled
		// even while Hold's wait keeps the script from reaching its own BeginDrag.
		new KyCommandBeginDrag { Id = id, Factor = 1 }.Execute(Manager);
	}

	/// <summary>
	/// The z coordinate is always set to 0, so any depth the object had is lost.
	/// </summary>
	static void At(GameObject obj, float x, float y)
	{
		obj.transform.localPosition = new Vector3(x, y, 0);
	}

	GameObject Find(string name)
	{
		// Transform.Find returns null for an unknown name, so a missing child throws
		// NullReferenceException here rather than giving null.
		return Stage.transform.Find(name).gameObject;
	}

	[Theory]
	[InlineData(KyConst.GameMode.Yomau, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void LocationBoardingFromTheRightAfterTheWaitingMan(KyConst.GameMode mode, float result)
	{
		// 1000 is the frame that the final assertion expects JumpedTo to reach.
		NewStage(mode, 1000);
		Hold();
		Prefabs(new[] { "location/locationInsideMan" }, typeof(KyLocationInsideMan));
		Prefabs(new[] { "location/location_07_02", "location/location_07_04", "location/location_07_05", "location/location_07_06", "location/location_07_11" });
		Siblings("train0", "train1", "train2", "doorr", "train3", "dest", "traininside", "ah", "oh");
		At(Child("doorl", null, typeof(KySpriteAnimation)), 32, 87);
		foreach (string man in new[] { "man13", "man14", "man15" })
		{
			Child(man, null, typeof(KySpriteAnimation), typeof(KyLocationInsideMan));
		}
		GameObject waiting = Child("waitingman", null, typeof(KySpriteAnimation), typeof(KyLocationWaitingMan));
		At(waiting, -60, -100);
		GameObject omae = Child("omae", null, typeof(KySpriteAnimation), typeof(KyLocationOmae));
		At(omae, 90, -140);
		Script<KyLocation>("game");

		// Waits up to 3000 frames for the waiting man to climb to y 90; the cap stops a stuck
		// script from hanging the test, and the asserts then fail instead.
		for (int i = 0; i < 3000 && waiting.transform.localPosition.y < 90; i++)
		{
			Frames(1);
		}
		// The upward drag starts at x 90, the same x as omae, which was placed at (90, -140).
		Drag(90, -200, 90, 200);
		for (int i = 0; i < 3000 && JumpedTo != 1000; i++)
		{
			Frames(1);
		}
		// OnFinish is only called after the jump, so "result" is read from the completed game.
		Call("game", "OnFinish");

		Assert.Equal(1000, JumpedTo);
		Assert.Equal(result, Var("result"));
	}

	/// <summary>Runs the stage calls on the object id in order and gives "result" after them.</summary>
	float Result(string id, params string[] funcs)
	{
		// The calls run in the order given; with no names it just reads the current "result".
		foreach (string func in funcs)
		{
			Call(id, func);
		}
		return Var("result");
	}

	void MakeResultStage(KyConst.GameMode mode)
	{
		NewStage(mode, 5000);
		Hold();
		Script<KyMakeResult>("maker");
		// One frame after attaching lets the script start before the tests call into it.
		Frames(1);
	}

	[Theory]
	[InlineData(KyConst.GameMode.Level1)]
	[InlineData(KyConst.GameMode.Yomanai)]
	public void MakeResultChoicesSetTheModesValue(KyConst.GameMode mode)
	{
		bool y = mode == KyConst.GameMode.Yomanai;
		MakeResultStage(mode);

		Assert.Equal(y ? 0 : 3, Result("maker", "SelectBook"));
		Assert.Equal(y ? 3 : 1, Result("maker", "Crossingquiz_SelectO"));
		Assert.Equal(y ? 3 : 0, Result("maker", "TooFastOrega"));
		// "secret" is read once after all three choices, so the 10 in Yomanai is what those three
		// calls left together.
		Assert.Equal(y ? 10 : 0, Var("secret"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.Level1)]
	[InlineData(KyConst.GameMode.Yomanai)]
	public void MakeResultScoresWhatTheStageReported(KyConst.GameMode mode)
	{
		bool y = mode == KyConst.GameMode.Yomanai;
		MakeResultStage(mode);

		// Each Result call runs its own sequence of calls and then reads "result" from that
		// sequence's MakeResult call.
		Assert.Equal(y ? 0 : 3, Result("maker", "Level1", "SleepyMakeResult"));
		Assert.Equal(y ? 3 : 0, Result("maker", "MaxLay", "MoveDefault", "SleepyMakeResult"));
		// Marubatu gives 3 in both modes after SelectO followed by SelectX.
		Assert.Equal(3, Result("maker", "SelectO", "SelectX", "Marubatu_MakeResult"));
		Assert.Equal(y ? 0 : 3, Result("maker", "HoldUp_IsEarlyHandUp", "HoldUp_Up", "HoldUp_MakeResult"));
		Assert.Equal(y ? 3 : 0, Result("maker", "HoldUp_Front", "HoldUp_MakeResult"));
		// After the five sequences "secret" is 13 in either mode.
		Assert.Equal(13, Var("secret"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.Level1, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void MakeResultSnowWhiteKissedAtTheCentre(KyConst.GameMode mode, float result)
	{
		MakeResultStage(mode);
		Call("maker", "SnowWhite_StartState");
		Call("maker", "SnowWhite_LookCenter");
		Call("maker", "SnowWhite_ApproachRight");
		// Two frames let the jump to 5000 happen before it is checked.
		Frames(2);

		Assert.Equal(5000, JumpedTo);
		Assert.Equal(result, Result("maker", "SnowWhite_MakeResult"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, KyConst.YomanaiChoice.HersLeftHitoRight)]
	[InlineData(KyConst.GameMode.Yomanai, KyConst.YomanaiChoice.HersLeft)]
	public void GazeDraggedToTheBreastForSevenSeconds(KyConst.GameMode mode, KyConst.YomanaiChoice result)
	{
		NewStage(mode);
		Child("gaze", null, typeof(KyMesenSisen));
		Frames(1);
		// The drag is enabled only after one frame, once the gaze script has started.
		BeginDrag("gaze");
		Drag(0, 0, 0, 60);
		// 7.5 seconds is more than the seven seconds of holding that the test name refers to.
		Seconds(7.5f);
		Call("gaze", "OnJudge");

		// The enum is cast because Var returns a float.
		Assert.Equal((float)result, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, KyConst.YomanaiChoice.HersLeftHitoRight)]
	[InlineData(KyConst.GameMode.Yomanai, KyConst.YomanaiChoice.HersLeft)]
	public void PassagesideSteppingAsideSoonAfterTheArmWaves(KyConst.GameMode mode, KyConst.YomanaiChoice result)
	{
		NewStage(mode, 6200);
		Hold();
		Prefabs(new[] { "passageside/passageside_06_11", "passageside/passageside_06_12", "passageside/passageside_06_13", "passageside/passageside_06_21", "passageside/passageside_06_22", "passageside/passageside_06_23" });
		Siblings("hito_arm1", "hito_arm2", "hito_arm3", "hito_body0", "hito_body1", "hito_body2", "hito_face0", "hito_face1");
		Script<KyPassageside>("passage");
		Seconds(5.5f);
		Call("passage", "OmaeGoRight");
		Call("passage", "HitoOut");
		// "state" is set from the test rather than by the script itself, to mark the step-aside.
		Manager.SetVariable("state", 2);
		// Two frames pass before MakeResult so the jump to 6200 has been made.
		Frames(2);
		Call("passage", "MakeResult");

		Assert.Equal(6200, JumpedTo);
		Assert.Equal((float)result, Var("result"));
	}

	[Fact]
	public void PinocchioAllTenAnswersRight()
	{
		NewStage();
		// Seven head and body pairs, numbered 0 to 6.
		for (int i = 0; i < 7; i++)
		{
			Siblings("noseHead" + i, "noseBody" + i);
		}
		Script<KyPinocchio>("pinocchio");
		Frames(1);
		// Nine answers here plus the final "plus" at the end make the ten in the name; 'n' maps to
		// "nothing" and any other letter to "plus".
		string answers = "nnpppppnp";
		foreach (char answer in answers)
		{
			Call("pinocchio", answer == 'n' ? "nothing" : "plus");
			// A second passes between each answer and the change of state.
			Seconds(1);
			Call("pinocchio", "StateChange");
		}
		Call("pinocchio", "plus");
		Call("pinocchio", "MakeResult");

		Assert.Equal(3, Var("result"));
	}

	[Fact]
	public void PreventDangerBumpingTheRightNeighbourThenSitting()
	{
		NewStage(KyConst.GameMode.KukiYomi, 1000, 3000);
		Hold();
		Prefabs(new[] { "howtowait/howtowait_05_04", "howtowait/howtowait_05_05" });
		Siblings("other1", "other2", "omae1");
		// The neighbours sit 150 to each side of the origin, with omae at 96, nearer the right
		// one.
		At(Find("other1"), -150, 0);
		At(Find("other2"), 150, 0);
		At(Script<KyPreventDanger>("omae").gameObject, 96, 0);
		Frames(1);
		Call("omae", "OnEnableCollision");
		BeginDrag("omae");
		// A 30-unit push to the right, toward other2.
		Drag(0, 0, 30, 0);
		Call("omae", "OnMoveBackToSit");
		Seconds(1.5f);

		// other2 ends 20 to the right of its start at 150, checked to one decimal.
		Assert.Equal(170, Find("other2").transform.localPosition.x, 1);
		// Omae walks back to x -4 whichever neighbour it bumped.
		Assert.Equal(-4, Find("omae").transform.localPosition.x, 1);
		Assert.Equal(1000, JumpedTo);
	}

	[Theory]
	[InlineData("OnMoveBackToSit", 1000)]
	[InlineData("OnMoveBackToStand", 3000)]
	public void PreventDangerWalksBackFromAReleaseAt72AndAHalfAndJumps(string func, int frame)
	{
		NewStage(KyConst.GameMode.KukiYomi, 1000, 3000);
		Hold();
		Prefabs(new[] { "howtowait/howtowait_05_04", "howtowait/howtowait_05_05" });
		Siblings("other1", "other2", "omae1");
		// Omae is released at 72.5 before the call that walks it back.
		At(Script<KyPreventDanger>("omae").gameObject, 72.5f, 0);
		Frames(1);
		Call("omae", func);
		Seconds(1);

		// Both calls bring omae back to -4; only the jump target differs, 1000 for sitting and
		// 3000 for standing.
		Assert.Equal(-4, Find("omae").transform.localPosition.x);
		Assert.Equal(frame, JumpedTo);
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 0)]
	[InlineData(KyConst.GameMode.Yomanai, 3)]
	public void QuizTheStagesChoiceIsTheResult(KyConst.GameMode mode, float result)
	{
		NewStage(mode);
		Script<KyQuiz>("quiz");
		Frames(1);
		// The same choice "0" gives 0 in KukiYomi but 3 in Yomanai.
		Call("quiz", "SetResult", "0");

		Assert.Equal(result, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void Ramenshop2WalkingOutToTheRight(KyConst.GameMode mode, float result)
	{
		NewStage(mode, 6000);
		Hold();
		Siblings("uptrigger");
		Child("omae", null, typeof(KySpriteAnimation), typeof(KyRamenshop2StandingOmae));
		Frames(1);
		// "omaestate" is set only after the first frame, once the script has started.
		Manager.SetVariable("omaestate", 2);
		Frames(1);
		BeginDrag("omae");
		Drag(0, 0, 150, 0);
		Seconds(5.5f);
		Call("omae", "OnFinish");

		Assert.Equal(6000, JumpedTo);
		// The walk out has removed the uptrigger object.
		Assert.Null(Stage.transform.Find("uptrigger"));
		Assert.Equal(result, Var("result"));
	}

	[Fact]
	public void Ramenshop2YomanaiSittingDownGivesZeroOverAnEarlierGamesResult()
	{
		NewStage(KyConst.GameMode.Yomanai, 2000);
		Hold();
		Child("omae", null, typeof(KySpriteAnimation), typeof(KyRamenshop2StandingOmae));
		Frames(1);
		// A 3 left over from an earlier game is put in first, so the assertion shows that sitting
		// down overwrites it with 0.
		Manager.SetVariable("result", 3);
		Call("omae", "OnSitDown");
		Frames(2);
		Call("omae", "OnFinish");

		Assert.Equal(2000, JumpedTo);
		Assert.Equal(0, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.Normal, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void RiceCakeStrikingInTheTimingWindow(KyConst.GameMode mode, float result)
	{
		NewStage(mode);
		Siblings("moji1", "moji2", "moji3", "moji4", "young_hand1", "young_hand2", "young_hand3", "old_hand1", "old_hand2", "old_hand3", "omae_hand1_1", "omae_hand1_2", "omae_hand1_3");
		Script<KyRiceCake>("ricecake");
		// Polls for up to 600 frames until "timing" is 1.
		for (int i = 0; i < 600 && Var("timing") != 1; i++)
		{
			Frames(1);
		}
		// Asserting here makes a timeout fail at the timing check rather than later on the result.
		Assert.Equal(1, Var("timing"));
		Call("ricecake", "OmaeSuccess");

		Assert.Equal(result, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.Normal, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 1)]
	public void RiceCakeMalletManSixSuccessfulStrikes(KyConst.GameMode mode, float result)
	{
		NewStage(mode);
		KyRiceCakeMalletMan mallet = Script<KyRiceCakeMalletMan>("mallet");
		mallet.Textures = new[] { new Texture { width = 80, height = 120 }, new Texture { width = 80, height = 90 } };
		// Two frames of 0.7 and 0.3 seconds on a loop, with textures given sizes by hand because
		// no real images are loaded.
		mallet.Frames = new[] { new KyRiceCakeMalletMan.FrameInfo { TextureIndex = 0, Interval = 0.7f }, new KyRiceCakeMalletMan.FrameInfo { TextureIndex = 1, Interval = 0.3f } };
		mallet.AnimationLoop = true;
		int downs = 0;
		// Counts each rise of "hammerdown" from 0 to 1 and reports each one as a success, setting
		// "success" to 1, 2 and so on up to 6.
		for (int i = 0; i < 600 && downs < 6; i++)
		{
			float before = Var("hammerdown");
			Frames(1);
			if (before == 0 && Var("hammerdown") == 1)
			{
				Manager.SetVariable("success", ++downs);
			}
		}
		Call("mallet", "OnFinish");

		// Over the six strikes the first frame's interval has dropped from 0.7 to 0.1, compared to
		// three decimals.
		Assert.Equal(0.1f, mallet.Frames[0].Interval, 3);
		Assert.Equal(result, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void SakeStoppedWithTheCupFull(KyConst.GameMode mode, float result)
	{
		NewStage(mode);
		Siblings("wave1", "wave2", "spray1", "spray2");
		Child("intheglass", null, typeof(SpriteSimple));
		Child("sake", null, typeof(KySake), typeof(KySakeSpray));
		Frames(1);
		Call("sake", "OnStartWave");
		Seconds(7.5f);
		Call("sake", "MakeResultData");

		// The glass sprite ends 156 high, compared as a whole number.
		Assert.Equal(156, Find("intheglass").GetComponent<SpriteSimple>().Size.y, 0);
		Assert.Equal(result, Var("result"));
	}

	[Fact]
	public void SateliteDriftsUntilMoveIsSet()
	{
		NewStage();
		Siblings("satelite");
		Script<KySatelite>("game");
		Seconds(1);
		Vector3 drifted = Find("satelite").transform.localPosition;
		Manager.SetVariable("move", 1);
		Seconds(1);

		// After one second the satellite has drifted to about (-80, -120).
		Assert.Equal(-80, drifted.x, 0);
		Assert.Equal(-120, drifted.y, 0);
		// Once "move" is 1 the position no longer changes.
		Assert.Equal(drifted, Find("satelite").transform.localPosition);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void ShockingEveryLineAnsweredRight(int pressesEach)
	{
		NewStage(KyConst.GameMode.KukiYomi, 6000);
		Hold();
		// Splits the name list on spaces and prefixes each, e.g. "_11_01" becomes
		// "shocking/shocking_11_01".
		Prefabs(System.Array.ConvertAll("_11_01 _11_02 _11_03 _11_04 _11_05 _11_06 _12_01 _12_02 _12_03 _12_04 _12_05 _12_06 _13_02 _02_02 _10_09 _10_02 _07_01 _07_02 _10_11 _10_12 HandFan Clap".Split(' '), name => "shocking/shocking" + name));
		Siblings("studiobg", "sideflower", "table", "omaehead1", "omaebody", "rightarm1", "leftarm1", "subtitlebg", "up", "buttons");
		Script<KyShocking>("talk");
		// Presses a second into each of the host's lines that has a right answer; a second press counts no more.
		var presses = new (float time, string button)[] { (3.5f, "Up"), (8.5f, "Up"), (13.5f, "Up"), (16, "Up"), (18.5f, "Up"), (21, "Up"), (26, "Up"), (31, "Down"), (41, "Left"), (56, "Right"), (58.5f, "Left") };
		// "now" tracks elapsed time, so each wait is the gap to the next press: 3.5 seconds first,
		// then 8.5 - 3.5 = 5.
		float now = 0;
		foreach (var press in presses)
		{
			Seconds(press.time - now);
			now = press.time;
			for (int i = 0; i < pressesEach; i++)
			{
				Call("talk", press.button + "Button");
			}
		}
		// Runs on to 65 seconds in total before scoring.
		Seconds(65 - now);
		Call("talk", "MakeResult");

		Assert.Equal(1, Var("up2"));
		Assert.Equal(6000, JumpedTo);
		Assert.Equal(3, Var("result"));
	}

	void StarStage(KyConst.GameMode mode, float omaeX)
	{
		// Both star tests jump to 4000 and start from the same objects, differing only in omae's
		// x.
		NewStage(mode, 4000);
		Hold();
		Siblings("omae", "hito0", "hito1", "hito2", "TextBox", "moji0", "moji1", "star0", "star1", "star2", "star3", "star4");
		At(Find("omae"), omaeX, 0);
	}

	[Theory]
	[InlineData(KyConst.GameMode.Tamoring, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void ShootingStarSlowedToStayForTheThirdWish(KyConst.GameMode mode, float result)
	{
		StarStage(mode, -280);
		Prefabs(new[] { "shooting_star/hito" });
		Script<KyShootingStar>("game");
		Frames(1);
		// Three taps in the same frame, one for each wish.
		for (int i = 0; i < 3; i++)
		{
			Tap(0, 0);
		}
		Seconds(14);

		// Starting from x -280, omae must end between 200 and 295.
		Assert.InRange(Find("omae").transform.localPosition.x, 200, 295);
		Assert.NotNull(Stage.transform.Find("hito2"));
		Assert.Equal(4000, JumpedTo);
		Assert.Equal(result, Var("result"));
	}

	[Fact]
	public void ShootingStar2TappedButGoneBeforeTheFirstWish()
	{
		// Omae starts at x 200 here, unlike the -280 of the first star test.
		StarStage(KyConst.GameMode.KukiYomi, 200);
		Script<KyShootingStar2>("game");
		Frames(1);
		Tap(0, 0);
		Seconds(3);

		Assert.Equal(4000, JumpedTo);
		Assert.Equal(3, Var("result"));
	}

	[Theory]
	[InlineData(KyConst.GameMode.KukiYomi, 3)]
	[InlineData(KyConst.GameMode.Yomanai, 0)]
	public void SidestepFourRoundsOutAndBack(KyConst.GameMode mode, float result)
	{
		NewStage(mode, 9000);
		Hold();
		// Prefixes each name, e.g. "02_01" becomes "sidestep_02_01".
		Siblings(System.Array.ConvertAll("01 02_01 02_02 02_03 02_04 02_05 02_06 02_10 02_11 03_01 03_02 03_03 03_04 03_05 04_01 04_02 05_01 05_02 05_03 05_04 05_05".Split(' '), name => "sidestep_" + name));
		Script<KySidestep>("game");
		Frames(1);
		// Sixteen moves, each half a second apart, for eight seconds in all; "RLLRRLL..." turns
		// back after every step.
		foreach (char step in "RLLRRLLRRLLRRLLR")
		{
			Call("game", step == 'R' ? "OnStartMoveRight" : "OnStartMoveLeft");
			Seconds(0.5f);
		}
		Call("game", "OnEvaluation");
		// 1.6 seconds after evaluation allows the jump to 9000.
		Seconds(1.6f);

		Assert.Equal(9000, JumpedTo);
		Assert.Equal(result, Var("result"));
	}

	[Fact]
	public void Signal2BoostedAcrossInUnderSevenSeconds()
	{
		NewStage(KyConst.GameMode.KukiYomi, 5500, 5700);
		Hold();
		Prefabs(new[] { "signal2/signal2_02_01", "signal2/signal2_02_02", "signal2/signal2_02_03", "signal2/signal2_02_04", "signal2/signal2_04" });
		Siblings("omae");
		At(Find("omae"), 0, -60);
		Script<KySignal2Car>("car");
		Script<KySignal2>("game");
		// Waits 1.5 seconds before the upward drag.
		Seconds(1.5f);
		Drag(0, -200, 0, 200);
		Seconds(5);
		Call("game", "SetResult");

		// Omae has moved from y -60 to 40.
		Assert.Equal(40, Find("omae").transform.localPosition.y);
		Assert.Equal(5700, JumpedTo);
		Assert.Equal(3, Var("result"));
	}

	[Fact]
	public void Signal3TurnsRightLeftRightThenWalkedAcross()
	{
		NewStage(KyConst.GameMode.KukiYomi, 2100, 2300, 2500, 4900, 5000);
		Hold();
		Siblings("omae_walking", "boy", "girl");
		At(Find("omae_walking"), 0, -95);
		Script<KySignal3>("game");
		Frames(1);
		foreach (string func in new[] { "OmaeTurnRight", "OmaeTurnLeft", "OmaeTurnRight", "DoWalkOmae" })
		{
			Call("game", func);
		}
		Frames(2);
		// The turns and the start of the walk have already jumped to 2300.
		Assert.Equal(2300, JumpedTo);
		for (int i = 0; i < 4; i++)
		{
			// Four upward drags carry omae the rest of the way.
			Drag(0, -220, 0, 220);
		}
		Call("game", "SetResult");

		// Omae has gone from y -95 to 55, and the game has jumped to 5000.
		Assert.Equal(55, Find("omae_walking").transform.localPosition.y);
		Assert.Equal(5000, JumpedTo);
		Assert.Equal(3, Var("result"));
	}
}
