/*
 * Tests for minigame stages that run through the StageTest helpers. Each test builds a stage in
 * one game mode with NewStage and registers the sibling objects or prefabs the script looks up. It
 * then attaches the minigame script and advances simulated time with Seconds and Frames. Input
 * arrives either as Drag gestures or as direct Call invocations of the script's handlers. The
 * checks read the stage variables result, secret, direct and start through Var, and the jump
 * target through JumpedTo. Most classes run one case in KukiYomi or Torome and another in Yomanai,
 * where the same play can score differently.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class TheAtricalCombatTests : StageTest
{
	private void SetUp(KyConst.GameMode mode)
	{
		// The tests below read both numbers back from JumpedTo. The drag test sees 5000 first and
		// 5100 once the result is in.
		NewStage(mode, 5000, 5100);
		Siblings("omae", "hito1", "hito2", "hito3", "hito4", "hito5");
		Script<KyTheAtricalCombat>();
	}

	[Fact]
	public void FallingJustAfterTheSheathGivesThree()
	{
		SetUp(KyConst.GameMode.Torome);
		Seconds(4.8f);
		// This is a downward drag from y 100 to y -100, made 4.8 s after the stage starts.
		Drag(0, 100, 0, -100);
		// At this point JumpedTo already reads 5000, the first number. The jump to 5100 comes only
		// after the remaining 4 s.
		Assert.Equal(5000, JumpedTo);
		Seconds(4);

		Assert.Equal(3, Var("result"));
		Assert.Equal(5100, JumpedTo);
	}

	[Fact]
	public void FallingInTheSecondCycleGivesOneInYomanai()
	{
		SetUp(KyConst.GameMode.Yomanai);
		Seconds(8);
		// Here the drag comes at 8 s, not at 4.8 s as in the Torome test. That timing is what
		// drops the result from 3 to 1.
		Drag(0, 100, 0, -100);
		Seconds(8);

		Assert.Equal(1, Var("result"));
		Assert.Equal(5100, JumpedTo);
	}

	[Fact]
	public void MovingBeforeTheEighthStepStillEndsInYomanai()
	{
		SetUp(KyConst.GameMode.Yomanai);
		Renderer first = KyUtil.FindSibling(Stage, "stage/hito1").renderer;
		Renderer last = KyUtil.FindSibling(Stage, "stage/hito5").renderer;
		int steps = 0;
		// This loop counts each time hito5's renderer switches on. The variable shown holds the
		// previous frame's state, so a step is counted only on a false-to-true change. For
		// example, frames reading off, on, on, off, on add 2. After 7 such steps the test waits
		// for hito1 to show, then drags right.
		for (bool shown = false; steps < 7; shown = last.enabled)
		{
			Frames(1);
			if (last.enabled && !shown) steps++;
		}
		while (!first.enabled) Frames(1);
		Drag(0, 0, 100, 0);
		Seconds(5);

		// Only the final jump is checked here. The test asserts that an early rightward move still
		// reaches 5100.
		Assert.Equal(5100, JumpedTo);
	}
}

public class ToiletTests : StageTest
{
	private void Release(KyConst.GameMode mode, float dx)
	{
		NewStage(mode);
		// The drag below reaches the stage through this KyDragControl, which is added by hand on
		// the script's object.
		Script<KyToilet>().gameObject.AddComponent<KyDragControl>();
		Frames(2);
		// The release variable is set directly on the manager two frames after the script starts.
		// The drag then goes right for a positive dx and left for a negative one.
		Manager.SetVariable("release", 1);
		Drag(0, 0, dx, 0);
		// The result is passed as the string "3". KukiYomi keeps it as 3, and Yomanai turns it
		// into 0.
		Call("script", "SetResult", "3");
	}

	[Fact]
	public void ReleasedMovingRightGivesDirectionOneAndTheResultAsGiven()
	{
		Release(KyConst.GameMode.KukiYomi, 100);

		Assert.Equal(1, Var("direct"));
		Assert.Equal(3, Var("result"));
	}

	[Fact]
	public void YomanaiTurnsThreeIntoZero()
	{
		Release(KyConst.GameMode.Yomanai, -100);

		// A dx of -100 sets direct to -1, mirroring the 1 that dx 100 gives.
		Assert.Equal(-1, Var("direct"));
		Assert.Equal(0, Var("result"));
	}
}

public class TotoroTests : StageTest
{
	private void SetUp(KyConst.GameMode mode)
	{
		NewStage(mode, 8000);
		Prefabs(new[] { "totoro/shower", "totoro/totoro_03_06", "totoro/totoro_04_02" });
		Siblings("omaebody", "omaerightarm", "kano0", "busstop", "tok1", "tok2");
		Script<KyTotoro>();
		Frames(2);
	}

	[Fact]
	public void AfterTheJumpTheRainEndsTheStageWithTheSecret()
	{
		SetUp(KyConst.GameMode.KukiYomi);
		// The jump is triggered by calling the handler directly instead of through input.
		Call("script", "OnJumpOmae");
		Seconds(7);
		// No jump has happened at 7 s, so JumpedTo is still 0. Half a second later it reads 8000,
		// along with secret 60.
		Assert.Equal(0, JumpedTo);
		Seconds(0.5f);

		Assert.Equal(60, Var("secret"));
		Assert.Equal(0, Var("result"));
		Assert.Equal(8000, JumpedTo);
	}

	[Fact]
	public void ADownSwipeInSceneOneGivesThreeInYomanai()
	{
		SetUp(KyConst.GameMode.Yomanai);
		// Setting scene and downevent1 directly puts the stage in its scene-one state without
		// playing up to it.
		Manager.SetVariable("scene", 1);
		Manager.SetVariable("downevent1", 1);
		Call("script", "OnMoveDown");
		Call("script", "OnFinish");

		Assert.Equal(3, Var("result"));
	}
}

public class Train7Tests : StageTest
{
	private void Seat(KyConst.GameMode mode, string move)
	{
		NewStage(mode, 500);
		Siblings("wall1", "wall2", "wall3", "kanoposter", "man0", "man1", "man2", "man3");
		// The poster is placed at (-300, 72, 9) before the script starts.
		KyUtil.FindSibling(Stage, "stage/kanoposter").transform.localPosition = new Vector3(-300, 72, 9);
		GameObject omae = Child("omae", null, typeof(KySpriteAnimation), typeof(KyAnimWhenMove), typeof(KyAnimWhenMove2), typeof(KyTrain7Omae));
		// omae starts at (-57, -30, 0). The Yomanai test checks where OnMoveLeft leaves it.
		omae.transform.localPosition = new Vector3(-57, -30, 0);
		Script<KyTrain7>();
		// After 5 s JumpedTo already reads 500. The seat move and OnFinish both come after that
		// jump.
		Seconds(5);
		Assert.Equal(500, JumpedTo);
		Call("omae", move);
		Seconds(0.5f);
		Call("omae", "OnFinish");
	}

	[Fact]
	public void AfterTheTrainStopsMovingRightToTheFreeSeatGivesThree()
	{
		Seat(KyConst.GameMode.KukiYomi, "OnMoveRight");

		Assert.Equal(3, Var("result"));
	}

	[Fact]
	public void SittingOnThePersonGivesThreeAndTheSecretInYomanai()
	{
		Seat(KyConst.GameMode.Yomanai, "OnMoveLeft");

		// In Yomanai the left move ends with omae at (-145, -15, 0), coming from (-57, -30, 0).
		Assert.Equal(new Vector3(-145, -15, 0), KyUtil.FindSibling(Stage, "stage/omae").transform.localPosition);
		Assert.Equal(3, Var("result"));
		Assert.Equal(25, Var("secret"));
	}
}

public class TrampleTests : StageTest
{
	[Fact]
	public void SteeredRightItLandsOnOmaeForOne()
	{
		NewStage(KyConst.GameMode.KukiYomi, 500);
		KyTrample trample = Script<KyTrample>();
		trample.transform.localPosition = new Vector3(-70, 100, 0);
		// KyTranslater with DeltaY -60 carries the object down from y 100 while the drag steers it
		// sideways.
		trample.gameObject.AddComponent<KyTranslater>().DeltaY = -60;
		Frames(2);
		Drag(0, 0, 100, 0);
		Seconds(2);

		// x goes from -70 to 30, the same 100 units as the drag's dx. It is compared to one
		// decimal place. The translater is gone once it has landed.
		Assert.Equal(30, trample.transform.localPosition.x, 1);
		Assert.Null(trample.GetComponent<KyTranslater>());
		Assert.Equal(1, Var("result"));
		Assert.Equal(500, JumpedTo);
	}

	[Fact]
	public void YomanaiInvertsTheResultTheStageSets()
	{
		NewStage(KyConst.GameMode.Yomanai);
		Script<KyTrample>().transform.localPosition = new Vector3(-70, 100, 0);
		Frames(2);
		// In Yomanai the result the stage sets, 1, is stored as 2.
		Call("script", "SetResult", "1");

		Assert.Equal(2, Var("result"));
	}
}

public class WalksideTests : StageTest
{
	private void SetUp(KyConst.GameMode mode)
	{
		NewStage(mode, 1000, 6000);
		Prefabs(new[] { "walkside/walkside_00", "walkside/walkside_01" });
		Siblings("rightman0", "rightman1", "rightman2", "rightman3", "leftman0", "leftman1", "leftman2", "omae", "crashedman", "ah", "oh");
		GameObject game = Script<KyWalkside>("game").gameObject;
		game.AddComponent<KyWalksideLeftMen>();
		game.AddComponent<KyWalksideRightMen>();
		game.AddComponent<KyWalksideOmae>();
		// The start variable turns 1 within these 4.5 s, before any move is made.
		Seconds(4.5f);
		Assert.Equal(1, Var("start"));
	}

	[Fact]
	public void StepDownThenWalkRightGivesThree()
	{
		SetUp(KyConst.GameMode.KukiYomi);
		Call("game", "OnMoveDown");
		Seconds(0.5f);
		Assert.Equal(1000, JumpedTo);
		Call("game", "OnMoveRight");
		Seconds(0.5f);
		Call("game", "DetermineResult");

		// After stepping down and then right, omae stands at x 52.
		Assert.Equal(52, KyUtil.FindSibling(Stage, "stage/omae").transform.localPosition.x);
		Assert.Equal(3, Var("result"));
	}

	[Fact]
	public void WalkingRightIntoTheManGivesThreeInYomanai()
	{
		SetUp(KyConst.GameMode.Yomanai);
		Call("game", "OnMoveRight");
		Seconds(1.5f);
		Call("game", "DetermineResult");

		Assert.True(KyUtil.GetComponentInChild<KyWalksideRightMen>(Stage, "game").IsCrashed);
		Assert.Equal(3, Var("result"));
		Assert.Equal(1000, JumpedTo);
	}

	[Fact]
	public void WalkingLeftIntoAManLooksAroundAfterTheCrash()
	{
		SetUp(KyConst.GameMode.KukiYomi);
		// leftman0 is put exactly on omae's position, so the leftward move collides with it at
		// once.
		KyUtil.FindSibling(Stage, "stage/leftman0").transform.localPosition = KyUtil.FindSibling(Stage, "stage/omae").transform.localPosition;
		Call("game", "OnMoveLeft");
		Seconds(1);

		Assert.True(KyUtil.GetComponentInChild<KyWalksideLeftMen>(Stage, "game").IsCrashed);
		Assert.Equal(1000, JumpedTo);
	}
}

public class WatermelonTests : StageTest
{
	[Fact]
	public void TwoHitsOnTheMelonGiveZeroAndTheSecret()
	{
		NewStage();
		Siblings("suika", "suika1", "suika2", "suika3", "suika4", "suika5");
		Script<KyWatermelon>();
		Frames(2);
		// Two hit checks are made, one second apart, before CheckResult. This hides suika and
		// gives result 0 and secret 46.
		for (int i = 0; i < 2; i++)
		{
			Call("script", "CheckHitCount");
			Seconds(1);
		}
		Call("script", "CheckResult");

		Assert.False(KyUtil.FindSibling(Stage, "stage/suika").renderer.enabled);
		Assert.Equal(0, Var("result"));
		Assert.Equal(46, Var("secret"));
	}
}

public class YmcaTests : StageTest
{
	[Fact]
	public void ALeftSwipeDuringTheMTurnGivesThree()
	{
		NewStage(KyConst.GameMode.KukiYomi, 6000);
		Siblings("yGirl", "mGirl", "aGirl", "yMoji", "mMoji", "aMoji", "yGirl_done", "mGirl_done", "aGirl_done",
			"omae", "yOmae", "mOmae", "crOmae", "cnOmae", "omaeY", "omaeM", "omaeCR", "omaeCN");
		Script<KyYmca>();
		Frames(2);
		Call("script", "StartPrefab");
		Seconds(3.3f);
		// This is a leftward drag from x 50 to x -50, made 3.3 s after StartPrefab. The result is
		// 3 at once, and the jump to 6000 follows 5.5 s later.
		Drag(50, 0, -50, 0, 5);
		Assert.Equal(3, Var("result"));
		Seconds(5.5f);

		Assert.Equal(6000, JumpedTo);
	}
}

public class SubTitleTests : StageTest
{
	private GameObject Open(bool firstLaunch)
	{
		// The first-launch flag is written to PlayerPrefs before KyApplication and the stage are
		// created.
		PlayerPrefs.SetInt(DebugUtil.IS_FIRST_LAUNCH_PREFS, firstLaunch ? 1 : 0);
		new GameObject("KyApplication").AddComponent<KyApplication>();
		NewStage();
		// This builds 233 title prefab names, from title_000 to title_232, using the D3 zero
		// padding. Each one gets a scale of 100.
		string[] titles = Enumerable.Range(0, 233).Select(i => "system/title_" + i.ToString("D3")).ToArray();
		Prefabs(titles);
		foreach (string title in titles)
		{
			((GameObject)ResCache.GetResource(title)).transform.localScale = new Vector3(100, 100, 1);
		}
		Script<KySubTitle>();
		Frames(3);
		// SingleOrDefault gives null when no KyObject-tagged object exists and throws if there is
		// more than one. The tests therefore expect exactly one subtitle or none.
		return GameObject.FindGameObjectsWithTag("KyObject").SingleOrDefault();
	}

	[Fact]
	public void ALaterLaunchShowsOneSubtitleLoweredToFit()
	{
		GameObject title = Open(false);

		Assert.True(title.renderer.enabled);
		Assert.Equal(105, title.transform.localPosition.x);
		// The expected y is 240 - 50·√2 - 30, about 139.29, checked to 3 decimal places.
		Assert.Equal(240 - 50 * Mathf.Sqrt(2) - 30, title.transform.localPosition.y, 3);
	}

	[Fact]
	public void TheFirstLaunchShowsNone()
	{
		Assert.Null(Open(true));
	}
}

public class WesternTests : StageTest
{
	private void SetUp(KyConst.GameMode mode)
	{
		NewStage(mode, 5000, 6000);
		Prefabs(new[] { "western/western_02_01", "western/western_02_02", "western/western_02_03", "western/western_06_03", "western/western_04_02" });
		Siblings("bush", "enemy", "enemyhat", "enemywalking", "omae", "omaewalking", "omaehat", "omaesweat");
		// The bush is placed at (-400, -60, 0) before the script starts.
		KyUtil.FindSibling(Stage, "stage/bush").transform.localPosition = new Vector3(-400, -60, 0);
		Script<KyWestern>().gameObject.AddComponent<KyWesternOmae>();
	}

	[Fact]
	public void SteppingWithTheEnemyAndShootingAfterThreeGivesThree()
	{
		SetUp(KyConst.GameMode.KukiYomi);
		// The timeline runs as follows: a right step at 1.5 s, another at 3.1 s, and the left
		// trigger at 4.0 s. After that the test waits 2 s.
		Seconds(1.5f);
		Call("script", "OnMoveRight");
		Seconds(1.6f);
		Call("script", "OnMoveRight");
		Seconds(0.9f);
		Call("script", "OnTriggerLeft");
		Seconds(2);
		// After the shot the gunman takes no more input.
		Call("script", "OnTriggerUp");

		Assert.Equal(3, Var("result"));
		Assert.Equal(0, Var("secret"));
		// JumpedTo is still 0, so no jump has happened by the end of this test.
		Assert.Equal(0, JumpedTo);
	}

	[Fact]
	public void AStepOutOfTimeAndNoShotGivesThreeInYomanai()
	{
		SetUp(KyConst.GameMode.Yomanai);
		Seconds(0.2f);
		Call("script", "OnMoveRight");
		// A single step at 0.2 s followed by 4.5 s of waiting gives result 3 and a jump to 5000.
		Seconds(4.5f);

		Assert.Equal(3, Var("result"));
		Assert.Equal(5000, JumpedTo);
	}
}

public class WaveExTests : StageTest
{
	private KyWaveEx SetUp(bool endless)
	{
		NewStage(KyConst.GameMode.KukiYomi, 2000);
		// EndlessMode is set before any prefab or script is made.
		GameEngine.EndlessMode = endless;
		Prefabs(new[] { "waveex/KyWaveExHito", "waveex/KyWaveExOmae", "waveex/ground", "waveex/waveex_02", "icon" });
		// Looping is turned off for every animation on the omae prefab.
		foreach (SpriteTexAnim.Animation anim in ((GameObject)ResCache.GetResource("waveex/KyWaveExOmae")).GetComponent<KySpriteAnimation>().Animations)
		{
			anim.Loop = SpriteTexAnim.AnimLoop.None;
		}
		Prefabs(new[] { "ball" }, typeof(KySprite));
		((GameObject)ResCache.GetResource("ball")).GetComponent<KySprite>().Texture = new Texture { width = 24, height = 24 };
		KyWaveEx wave = Script<KyWaveEx>();
		Child("score", wave.gameObject, typeof(KySpriteNumber2));
		Child("ten", wave.gameObject);
		Child("fader", wave.gameObject, typeof(SpriteSimple), typeof(KyWaveExFader));
		GameObject live = new GameObject("live");
		// The object stays inactive while KyWaveExLive is added and LivePrefab is assigned. In
		// Unity the component's Awake then runs on SetActive(true), with the prefab already set.
		// The volleyball object below follows the same order.
		live.SetActive(false);
		live.transform.parent = wave.transform;
		live.AddComponent<KyWaveExLive>().LivePrefab = (GameObject)ResCache.GetResource("icon");
		live.SetActive(true);
		GameObject ball = new GameObject("volleyball");
		ball.SetActive(false);
		ball.transform.parent = wave.transform;
		ball.AddComponent<KyWaveExVolleyBall>().VolleyBallPrefab = (GameObject)ResCache.GetResource("ball");
		ball.SetActive(true);
		return wave;
	}

	/// <summary>An upward slide `delay` seconds from now.</summary>
	private static void SlideUpAt(float delay)
	{
		Seconds(delay);
		// This drags from y -20 up to y 20.
		Drag(0, -20, 0, 20, 4);
	}

	[Fact]
	public void RisingWithBothWavesScoresTwoForOne()
	{
		KyWaveEx wave = SetUp(false);
		wave.MaxWaveCount = 2;
		// The two slides happen at 2.35 + 1.4 = 3.75 s and 3.75 + 3.7 = 7.45 s.
		Seconds(2.35f);
		SlideUpAt(1.4f);
		SlideUpAt(3.7f);
		Seconds(9);

		Assert.Equal(1, Var("result"));
		Assert.Equal(2000, JumpedTo);
	}

	[Fact]
	public void EndlessScoresTheFirstWaveAndEndsWhenTheLivesAreGone()
	{
		SetUp(true);
		Seconds(2.45f);
		// The one slide happens at 2.45 + 1.1 = 3.55 s. The test then waits 40 s until the lives
		// run out, and the result is 60.
		SlideUpAt(1.1f);
		Seconds(40);

		Assert.Equal(60, Var("result"));
		Assert.Equal(2000, JumpedTo);
	}

	[Fact]
	public void APreviewPlaysAllTwelveWavesWithoutTouchTriggers()
	{
		KyWaveEx wave = SetUp(false);
		wave.MaxWaveCount = 12;
		// PreviewMode is set after the script is added but before any time passes. With no input
		// at all, the result is 0.
		Manager.PreviewMode = true;
		Seconds(60);

		Assert.Equal(0, Var("result"));
		Assert.Equal(2000, JumpedTo);
	}
}
