/*
 * Each class drives one minigame script on a fresh stage. It creates the named objects the script
 * looks up, places some of them and adds the script component. It then steps time while sending
 * the script's messages, changing variables or faking touches. Assertions placed between time
 * steps pin down both what happens and when it happens. A JumpedTo of 0 is read as no jump yet.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class Elevator3Tests : StageTest
{
	[Fact]
	public void HoldingOpenKeepsTheDoorOpenAndLettingGoClosesItByTimeout()
	{
		// Labels 3000 and 6000 are given, but no jump is expected by the end.
		NewStage(KyConst.GameMode.KukiYomi, 3000, 6000);
		Siblings("omae", "omaearm", "hito1", "hito2", "hito3", "hito4", "hito5", "hito6", "crashedhito", "crashedomae", "ah");
		// Door, arm and omae are placed before the script is added; with the arm at x 159 the door
		// is held open.
		Child("door").transform.localPosition = new Vector3(-110, 0, 40);
		GameObject.Find("omaearm").transform.localPosition = new Vector3(159, -81, 0);
		GameObject.Find("omae").transform.localPosition = new Vector3(210, -43, 20);
		GameObject script = Child("script", null, typeof(KyElevator3), typeof(KyElevator3Door), typeof(KyElevator3Omae));
		Seconds(8);

		// After eight seconds of holding, the door sits at x 145 and hito1 has walked to -400.
		Assert.Equal(145, GameObject.Find("door").transform.localPosition.x);
		Assert.Equal(-400, GameObject.Find("hito1").transform.localPosition.x);
		script.SendMessage("OnFinish", null);
		Assert.Equal(3, Var("result"));

		// Moving the arm to x 250 lets go; four seconds later the door has closed back to -110 and
		// OnFinish gives 0.
		GameObject.Find("omaearm").transform.localPosition = new Vector3(250, -81, 0);
		Seconds(4);
		script.SendMessage("OnFinish", null);
		Assert.Equal(-110, GameObject.Find("door").transform.localPosition.x);
		Assert.Equal(0, Var("result"));
		Assert.Equal(0, JumpedTo);
	}
}

public class Elevator4Tests : StageTest
{
	/// <summary>
	/// Builds the stage with the arm at armX: the tests use 200 to let the door close and 159 to
	/// hold it open.
	/// </summary>
	GameObject Setup(KyConst.GameMode mode, float armX)
	{
		NewStage(mode, 5000);
		Prefabs(new[] { "elevator4/elevator4_03", "elevator4/elevator4_03_", "elevator4/elevator4_04", "elevator4/elevator4_04_", "elevator4/elevator4_05", "elevator4/elevator4_05_", "elevator4/elevator4_06", "elevator4/elevator4_06_", "elevator4/elevator4_07", "elevator4/elevator4_08", "elevator4/elevator4_09", "elevator4/elevator4_10" });
		Siblings("crash", "omaearm");
		Child("door").transform.localPosition = new Vector3(110, 0, 40);
		GameObject.Find("omaearm").transform.localPosition = new Vector3(armX, -80, 0);
		return Child("script", null, typeof(KyElevator4), typeof(KyElevator4Door));
	}

	[Fact]
	public void ClosingBeforeTheZombieArrivesGivesThree()
	{
		Setup(KyConst.GameMode.KukiYomi, 200);
		Seconds(1.3f);
		// At 1.3 s the door is already shut at -110 with no jump yet; 2.5 s later the result is 3
		// and the scene jumps to 5000.
		Assert.Equal(-110, GameObject.Find("door").transform.localPosition.x);
		Assert.Equal(0, JumpedTo);
		Seconds(2.5f);
		Assert.Equal(3, Var("result"));
		Assert.Equal(5000, JumpedTo);
	}

	[Fact]
	public void YomanaiHoldingOpenForTheZombieGivesThree()
	{
		Setup(KyConst.GameMode.Yomanai, 159);
		Seconds(3);
		// Result 1 while the door is held; it becomes 3 only after the door finally closes.
		Assert.Equal(1, Var("result"));
		Seconds(10);
		Assert.Equal(-110, GameObject.Find("door").transform.localPosition.x);
		Assert.Equal(3, Var("result"));
		Assert.Equal(5000, JumpedTo);
	}
}

public class EntranceTests : StageTest
{
	[Theory]
	[InlineData(false, 3)]
	[InlineData(true, -1)]
	public void AnsweringTheSixthNameGivesThreeUnlessAnsweredEarlier(bool early, float result)
	{
		NewStage();
		Siblings("callname1", "callname2", "callname3", "callname4", "callname5", "callname6", "callframe", "hi1", "hi2");
		GameObject script = Script<KyEntrance>().gameObject;
		Manager.SetVariable("result", -1);
		Seconds(2);
		// With early set, a response at 2 s comes before the sixth name, and the one at 15 s then
		// leaves result at the preset -1. Without an early response, the 15 s response gives 3.
		if (early) script.SendMessage("OmaeResponse", null);
		Seconds(13);
		script.SendMessage("OmaeResponse", null);
		Assert.Equal(result, Var("result"));
	}
}

public class EyesTestTests : StageTest
{
	[Fact]
	public void FourRightSwipesAndNoneOnTheLastRingGiveThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 6000);
		Prefabs(new[] { "eyestest/eyestest1", "eyestest/eyestest2", "eyestest/eyestest3", "eyestest/eyestest4", "eyestest/eyestest5" });
		GameObject script = Script<KyEyesTest>().gameObject;
		// Each round waits a second, sets eventvalue to the swipe direction, sends OnCheckEvent
		// and waits 1.5 s. Four rounds cover the first four rings.
		foreach (int direction in new[] { 1, 2, 3, 1 })
		{
			Seconds(1);
			Manager.SetVariable("eventvalue", direction);
			script.SendMessage("OnCheckEvent", null);
			Seconds(1.5f);
		}
		Assert.Equal(0, JumpedTo);
		// The last ring passes without a swipe for 2.7 s before the result and the jump appear.
		Seconds(2.7f);
		Assert.Equal(3, Var("result"));
		Assert.Equal(6000, JumpedTo);
	}
}

public class FlowershowerTests : StageTest
{
	[Fact]
	public void ThrowingAtFiveAndAHalfSecondsGivesThree()
	{
		NewStage();
		Prefabs(new[] { "flowershower/scrapOmae", "flowershower/flowershower_05", "flowershower/flowershower_06" });
		Siblings("omae");
		Script<KyFlowershower>();
		Manager.SetVariable("result", -1);
		// The result stays at -1 until the tap at 5.5 s, and the throw is scored at once.
		Seconds(5.5f);
		Assert.Equal(-1, Var("result"));
		Tap(0, 0);
		Assert.Equal(3, Var("result"));
		Frames(30);
		// scrap800 is created by the script, not the test. After 30 frames it has risen above y
		// -70.
		Assert.True(GameObject.Find("scrap800").transform.localPosition.y > -70);
	}
}

public class FriskTests : StageTest
{
	[Fact]
	public void TwoShakesGiveTwoMintsAndThree()
	{
		NewStage(KyConst.GameMode.Hachoi, 6000);
		Prefabs(new[] { "frisk/frisk_02" });
		Siblings("omae", "frisk0", "frisk1", "frisk2");
		GameObject script = Script<KyFrisk>().gameObject;
		Frames(1);
		// HandMove is sent twice, half a second apart; after the two shakes omae rests at (56,
		// 107, 10).
		for (int i = 0; i < 2; i++)
		{
			script.SendMessage("HandMove", null);
			Seconds(0.5f);
		}
		Assert.Equal(new Vector3(56, 107, 10), GameObject.Find("omae").transform.localPosition);
		script.SendMessage("MakeResult", null);
		Assert.Equal(3, Var("result"));
		// The result is set immediately, but the jump to 6000 comes only within the next ten
		// seconds.
		Assert.Equal(0, JumpedTo);
		Seconds(10);
		Assert.Equal(6000, JumpedTo);
	}
}

public class FusionTests : StageTest
{
	void Setup(KyConst.GameMode mode)
	{
		NewStage(mode, 1000, 2000);
		Prefabs(new[] { "fusion/fusion_01_01", "fusion/fusion_01_02" });
		Prefabs(new[] { "fusion/explosion" }, typeof(KyFusionExplosion));
		Siblings("head", "legs", "chest", "leftshoulder", "rightshoulder", "leftupperarm", "rightupperarm", "leftlowerarm", "rightlowerarm", "leftfist", "rightfist",
			"planehead", "leftwing", "rightwing", "leftredfire", "rightredfire", "headgrayfire", "leftgrayfire", "rightgrayfire", "smog1", "smog2", "check_transformation");
		// Head above, legs below and chest off to the left at x -100, so the chest has to be moved
		// into line with them.
		GameObject.Find("head").transform.localPosition = new Vector3(100, 300, 10);
		GameObject.Find("legs").transform.localPosition = new Vector3(100, -300, 10);
		GameObject.Find("chest").transform.localPosition = new Vector3(-100, 0, 5);
		Child("script", null, typeof(KyFusion), typeof(KyFusionOmae));
		Seconds(1);
	}

	[Fact]
	public void DockingTheChestInTheCentreGivesThree()
	{
		Setup(KyConst.GameMode.KukiYomi);
		// A 200-unit rightward drag carries the chest from x -100 to 100, the x of head and legs.
		Drag(0, 0, 200, 0);
		Seconds(9);
		Assert.Equal(3, Var("result"));
		Assert.Equal(100, GameObject.Find("chest").transform.localPosition.x);
		Seconds(5);
		Assert.Equal(2000, JumpedTo);
	}

	[Fact]
	public void YomanaiMissingAfterADragGivesTwoAndTheRobotExplodes()
	{
		Setup(KyConst.GameMode.Yomanai);
		// A short 20-unit leftward drag misses, giving 2. After frame is set to 0, three more
		// seconds bring the jump to 1000 with the chest fallen below y -350.
		Drag(0, 0, -20, 0);
		Seconds(9);
		Assert.Equal(2, Var("result"));
		Seconds(8);
		Manager.SetVariable("frame", 0);
		Seconds(3);
		Assert.Equal(1000, JumpedTo);
		Assert.True(GameObject.Find("chest").transform.localPosition.y < -350);
	}
}

public class GivemeTests : StageTest
{
	[Fact]
	public void SwipingLeftGivesThreeAndALaterSwipeUpTakesItBack()
	{
		NewStage(KyConst.GameMode.Tadashii);
		GameObject omae = Child("omae", null, typeof(KyGiveme), typeof(SpriteTexAnim));
		Frames(2);
		// A 100-unit leftward drag in 4 steps; 0.6 s later temp is 2, the result is 3 and omae has
		// moved to (-160, -90, 2).
		Drag(0, 0, -100, 0, 4);
		Seconds(0.6f);
		Assert.Equal(2, Var("temp"));
		Assert.Equal(3, Var("result"));
		Assert.Equal(new Vector3(-160, -90, 2), omae.transform.localPosition);

		// An upward drag afterwards puts temp and the result back to 0.
		Drag(0, 0, 0, 100, 4);
		Assert.Equal(0, Var("temp"));
		Assert.Equal(0, Var("result"));
	}
}

public class GoodListenerTests : StageTest
{
	[Fact]
	public void NoddingInThreeOfTheFourPausesGivesTwo()
	{
		NewStage();
		for (int i = 1; i <= 12; i++) Siblings("moji_" + i);
		Siblings("agree1", "agree2", "agree3", "agree4", "textbox1", "textbox2", "onna1", "onna2");
		Script<KyGoodListener>();
		Manager.SetVariable("result", -1);
		// The first pause starts 7.2 s in. Each nod holds temp at 1 for half a second, then waits
		// 7.83 s, so the nods recur every 8.33 s. The result stays -1 until the fourth pause
		// passes, then becomes 2.
		Seconds(7.2f);
		for (int i = 0; i < 3; i++)
		{
			Manager.SetVariable("temp", 1);
			Seconds(0.5f);
			Manager.SetVariable("temp", 0);
			Seconds(7.83f);
		}
		Assert.Equal(-1, Var("result"));
		Seconds(4);
		Assert.Equal(2, Var("result"));
	}
}

public class GraduationTests : StageTest
{
	[Fact]
	public void SayingHaiWhileTheOmaePromptShowsGivesThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 2075);
		for (int i = 1; i <= 8; i++) Siblings("hi" + i);
		Child("rect1", null, typeof(SpriteSimple));
		KyGraduation script = Child("prefab", null, typeof(KyGraduation)).GetComponent<KyGraduation>();
		// All three timespans are cut to 0.05 s so the text reaches the prompt quickly.
		script.CharTimespan = script.WaitTimespan = script.ResponseTimespan = 0.05f;
		SpriteTextCustom text = Child("text_prefab0", script.gameObject, typeof(SpriteTextCustom)).GetComponent<SpriteTextCustom>();
		Child("text_prefab1", script.gameObject, typeof(SpriteTextCustom));
		Manager.SetVariable("result", -1);
		// Steps until the first text shows text 2040, capped at 1800 frames, 30 seconds at 60
		// frames per second.
		for (int i = 0; i < 60 * 30 && text.Text != KyText.GetText(2040); i++) Frames(1);

		script.gameObject.SendMessage("HiResponse", null);
		Assert.Equal(3, Var("result"));
		Seconds(1.3f);
		Assert.Equal(2075, JumpedTo);
	}
}

public class HellrhythmTests : StageTest
{
	[Fact]
	public void KickingEachStackAsTheLastStoneLandsGivesThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 5700);
		Siblings("omae_0", "omae_1", "omae_2", "hand", "score_0", "score_1", "score_2", "score_3", "score_bg", "result_0", "result_1");
		for (int i = 0; i < 7; i++) Siblings("stone_" + i);
		Script<KyHellrhythm>();
		Transform top = GameObject.Find("stone_6").transform;
		for (int stack = 0; stack < 3; stack++)
		{
			// Waits up to 600 frames for the top stone to reach x -130; 23 frames later the tap
			// kicks the stack.
			for (int i = 0; i < 600 && top.localPosition.x != -130; i++) Frames(1);
			Frames(23);
			Tap(0, 0);
		}
		Seconds(1.5f);
		Assert.Equal(3, Var("result"));
		Assert.Equal(5700, JumpedTo);
	}
}

public class Herbivorous2Tests : StageTest
{
	[Fact]
	public void StandingUpOnceGivesTwoAndWalkingLeftGivesZero()
	{
		NewStage();
		GameObject omae = Child("omae", null, typeof(KyHerbivorous2), typeof(SpriteTexAnim));
		Manager.SetVariable("result", 3);
		Frames(2);
		// Dragging up 40 stands omae up to y 14, and MakeResult then turns the preset 3 into 2.
		Drag(0, 0, 0, 40, 4);
		Assert.Equal(14, omae.transform.localPosition.y);
		omae.SendMessage("MakeResult", null);
		Assert.Equal(2, Var("result"));

		// Dragging left 60 moves omae to x 70 and sets the result to 0.
		Drag(0, 0, -60, 0, 6);
		Assert.Equal(70, omae.transform.localPosition.x);
		Assert.Equal(0, Var("result"));
	}
}

public class HeroTests : StageTest
{
	[Fact]
	public void TalkingAfterTheIntroductionsGivesThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 5700, 6000);
		Siblings("omae", "textbox1", "omae_moji", "yellow_moji", "red_moji", "blue_moji", "appearance", "kime_moji", "effect1", "effect2", "textbox");
		for (int i = 0; i < 5; i++) Siblings("yellow" + i, "red" + i, "blue" + i);
		Script<KyHero>();
		Manager.SetVariable("result", -1);
		Seconds(11);
		// A touch held a quarter second after 11 s; the frame after it ends, the result is 3 and
		// omae shows animation 3.
		Touch(TouchPhase.Began, 0, 0);
		Seconds(0.25f);
		Touch(TouchPhase.Ended, 0, 0);
		Frames(1);
		Assert.Equal(3, Var("result"));
		Assert.Equal(3, GameObject.Find("omae").GetComponent<KySpriteAnimation>().AnimationIndex);
		Assert.Equal(0, JumpedTo);
	}
}

public class HeroBTests : StageTest
{
	[Fact]
	public void SpreadingTwoFingersGrowsTheHeroForThreeAndTheSecret()
	{
		NewStage(KyConst.GameMode.KukiYomi, 6000);
		Siblings("omae", "omaebox", "omaemoji2", "omaemoji3", "omaemoji4", "yellow3", "yellow5", "red3", "red5", "blue3", "blue5");
		Script<KyHeroB>();
		Seconds(2);
		Assert.Equal(1, Var("result"));
		// Two touches at x -30 and 30 begin together and end a frame later; the result goes from 1
		// to 3 and secret becomes 23.
		Touch(TouchPhase.Began, -30, 0);
		Touch(TouchPhase.Began, 30, 0, 1);
		Frames(1);
		Touch(TouchPhase.Ended, -30, 0);
		Touch(TouchPhase.Ended, 30, 0, 1);
		Frames(1);
		Assert.Equal(3, Var("result"));
		Assert.Equal(23, Var("secret"));
		Seconds(1.5f);
		// 1.5 s later the hero has grown to scale (235.2, 465.6, 1).
		Assert.Equal(new Vector3(235.2f, 465.6f, 1), GameObject.Find("omae").transform.localScale);
		Seconds(5);
		Assert.Equal(6000, JumpedTo);
	}
}

public class HiyashiTests : StageTest
{
	[Fact]
	public void ExactlyFiveShakesThenStillGivesThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 3000, 6000);
		Prefabs(new[] { "hiyashi/hiyashi_03_02" });
		Siblings("ase", "effect");
		for (int i = 0; i < 7; i++) Siblings("omae" + i, "dish" + i, "doodle" + i, "zaru" + i);
		GameObject script = Script<KyHiyashi>().gameObject;
		Frames(1);
		// Five up-down cycles, each 0.6 s long. With no further motion the scene jumps to 3000
		// within three seconds.
		for (int i = 0; i < 5; i++)
		{
			script.SendMessage("UpMotion", null);
			Seconds(0.3f);
			script.SendMessage("DownMotion", null);
			Seconds(0.3f);
		}
		Assert.Equal(0, JumpedTo);
		Seconds(3);
		Assert.Equal(3000, JumpedTo);
		script.SendMessage("MakeResult", null);
		Assert.Equal(3, Var("result"));
	}
}

public class HomerunBallTests : StageTest
{
	[Fact]
	public void JumpingIntoTheBallHitsItForThreeAndTheSecret()
	{
		NewStage(KyConst.GameMode.KukiYomi, 4000, 4500);
		Siblings("omae0", "omae1", "ball");
		GameObject ball = GameObject.Find("ball");
		ball.transform.localPosition = new Vector3(200, 100, 0);
		GameObject script = Script<KyHomerunBall>().gameObject;
		Seconds(1);
		// An upward drag starts omae's jump; the ball is then moved into his path at x 40, and
		// within two frames the scene jumps to 4500.
		Drag(0, 0, 0, 60, 4);
		Assert.True(GameObject.Find("omae0").GetComponent<KyJumpTweener>().Jumping);
		Seconds(0.4f);
		ball.transform.localPosition = new Vector3(40, 100, 0);
		Frames(2);
		Assert.Equal(4500, JumpedTo);
		script.SendMessage("HitBallOmae", null);
		Assert.Equal(3, Var("result"));
		Assert.Equal(5, Var("secret"));
	}
}

public class HomingSmokeTests : StageTest
{
	[Fact]
	public void SmokeDriftingAtOmaeMakesHimMoveAndOneMoveGivesOne()
	{
		NewStage();
		Prefabs(new[] { "homingsmoke/smoke" });
		Siblings("omaehead", "omaeeffect", "boy0", "boy1", "boyHand", "boyEffect0", "boyEffect1", "girl0", "girl1", "girlHand", "girlEffect0", "girlEffect1");
		GameObject script = Script<KyHomingSmoke>().gameObject;
		Seconds(5);
		// At 5 s omae's head shows animation 2; omaeMove becomes 1 within another 0.6 s.
		Assert.Equal(2, GameObject.Find("omaehead").GetComponent<KySpriteAnimation>().AnimationIndex);
		Assert.Equal(0, Var("omaeMove"));
		Seconds(0.6f);
		Assert.Equal(1, Var("omaeMove"));

		// InitOmae, Counting and CheckResult are sent in this order to turn the one move into
		// result 1.
		script.SendMessage("InitOmae", null);
		script.SendMessage("Counting", null);
		script.SendMessage("CheckResult", null);
		Assert.Equal(1, Var("result"));
	}
}

public class HowToWaitTests : StageTest
{
	[Fact]
	public void MovingWhileTheMenAreStillWalkingInGivesThree()
	{
		NewStage(KyConst.GameMode.Normal, 2000, 6000);
		Prefabs(new[] { "howtowait/howtowait_05_04", "howtowait/howtowait_05_05" });
		Siblings("reverseomae");
		Child("omae", null, typeof(KySpriteAnimation), typeof(KyHowToWaitOmae)).transform.localPosition = new Vector3(0, 0, 4);
		Child("leftman", null, typeof(KySpriteAnimation), typeof(KyHowToWaitLeftMan)).transform.localPosition = new Vector3(-200, 300, 5);
		Child("rightman", null, typeof(KySpriteAnimation), typeof(KyHowToWaitRightMan)).transform.localPosition = new Vector3(200, 300, 6);
		Manager.SetVariable("result", -1);
		Seconds(1);
		Assert.Equal(2000, JumpedTo);
		Assert.Equal(-1, Var("result"));
		Manager.SetVariable("omaestate", 3);
		Frames(3);
		Assert.Equal(3, Var("result"));
	}
}

public class InvaderTests : StageTest
{
	[Fact]
	public void ShootingThePassingTrainGivesZeroAndTheSecret()
	{
		NewStage(KyConst.GameMode.KukiYomi, 5900);
		Prefabs(new[] { "invader/invader_00", "invader/invader_01", "invader/invader_02", "invader/invader_03", "invader/invader_05", "invader/invader_06" });
		Siblings("omae", "mybeam");
		GameObject.Find("omae").transform.localPosition = new Vector3(100, -200, 0);
		Script<KyInvader>();
		Manager.SetVariable("result", -1);
		Seconds(8.6f);
		Tap(0, 0);
		Seconds(1);
		Assert.Null(GameObject.Find("car").GetComponent<KyTweener>());
		Seconds(1);
		Assert.Equal(0, Var("result"));
		Assert.Equal(26, Var("secret"));
		Assert.Equal(5900, JumpedTo);
	}
}

public class KumoTests : StageTest
{
	[Fact]
	public void TheSpiderHopsToItsDestinationAndTheManFallsAfterThreeAndAHalfSeconds()
	{
		NewStage();
		Siblings("hito");
		Transform hito = GameObject.Find("hito").transform;
		hito.localPosition = new Vector3(0, 100, 0);
		Script<KyKumoStringHito>();
		KyKumoMove spider = Script<KyKumoMove>("spider");
		// The spider's fields are set before any frame runs, so it starts from x 60, y 300.
		spider.x = 60;
		spider.y = 300;
		spider.gap = 10;
		spider.destination = 100;
		spider.LtoR = 1;
		Seconds(0.5f);
		Assert.True(spider.transform.position.y > 50);
		Seconds(2);
		Vector3 landed = spider.transform.position;
		// After 2.5 s the spider has landed at an x from 100 up to 102 and stays there. The man
		// holds y 100 until about 3.4 s, then falls below 95.
		Assert.True(landed.x >= 100 && landed.x < 102);
		Seconds(0.9f);
		Assert.Equal(landed, spider.transform.position);
		Assert.Equal(100, hito.localPosition.y);
		Seconds(0.5f);
		Assert.True(hito.localPosition.y < 95);
	}
}

public class KurauchinguTests : StageTest
{
	GameObject Setup(KyConst.GameMode mode)
	{
		NewStage(mode, 2000, 3000, 4000);
		GameObject script = Script<KyKurauchingu>().gameObject;
		Seconds(1);
		// AlarmSetTime, then an upward drag of 80, after which the scene has jumped to 3000.
		script.SendMessage("AlarmSetTime", null);
		Seconds(0.5f);
		Drag(0, 0, 0, 80, 4);
		Assert.Equal(3000, JumpedTo);
		return script;
	}

	[Fact]
	public void SetThenStartingJustAfterTheGunGivesThreeAndTheSecret()
	{
		GameObject script = Setup(KyConst.GameMode.KukiYomi);
		Seconds(1.4f);
		// The tap comes 0.1 s after AlarmStartTime, which the KukiYomi case scores 3 with secret
		// 37.
		script.SendMessage("AlarmStartTime", null);
		Seconds(0.1f);
		Tap(0, 0);
		Frames(1);
		Assert.Equal(4000, JumpedTo);
		script.SendMessage("MakeResult", null);
		Assert.Equal(3, Var("result"));
		Assert.Equal(37, Var("secret"));
	}

	[Fact]
	public void YomanaiJumpingTheGunEarnsNoSecret()
	{
		GameObject script = Setup(KyConst.GameMode.Yomanai);
		// Here the tap comes half a second in, before AlarmStartTime is ever sent.
		Seconds(0.5f);
		Tap(0, 0);
		Frames(1);
		Assert.Equal(4000, JumpedTo);
		Seconds(1);
		script.SendMessage("AlarmStartTime", null);
		script.SendMessage("MakeResult", null);
		Assert.Equal(0, Var("secret"));
	}
}

public class IntermitResultTests : StageTest
{
	[Fact]
	public void TheCommentPicksTheShownFrameClampedToSix()
	{
		Texture[] frames = new Texture[8];
		for (int i = 0; i < frames.Length; i++) frames[i] = new Texture { name = "comment" + i };
		GameObject comment = new GameObject("comment");
		comment.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		comment.AddComponent<KySpriteAnimation>().Animations = new[] { new SpriteTexAnim.Animation { Frames = frames, Interval = 0 } };
		// Comment is 9 but only eight frames exist; the component picks frame 6.
		KyIntermitResult.Comment = 9;
		try
		{
			comment.AddComponent<KyIntermitResult>();
			Frames(1);
		}
		finally
		{
			// Comment is static, so it is reset even if a step throws, keeping the value out of
			// later tests.
			KyIntermitResult.Comment = 0;
		}
		Assert.Equal(6, comment.GetComponent<KySpriteAnimation>().Frame);
		Assert.Equal("comment6", comment.GetComponent<MeshRenderer>().material.mainTexture.name);
	}

	[Fact]
	public void TheResultScreenShowsTheImageAndTheResultText()
	{
		NewStage();
		Prefabs(new[] { "result/intermediate_result_18_00", "result/intermediate_result_18_01" });
		Script<KyIntermitResultImage>();
		Frames(1);
		// After one frame, image and text are found through the manager at these positions, and
		// the text's renderer is enabled.
		Assert.Equal(new Vector3(38, 0, 10), Manager.Find("image").transform.localPosition);
		Assert.Equal(new Vector3(-102, -5, 1), Manager.Find("text").transform.localPosition);
		Assert.True(Manager.Find("text").GetComponent<MeshRenderer>().enabled);
	}
}
