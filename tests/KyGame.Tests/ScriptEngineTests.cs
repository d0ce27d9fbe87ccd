/*
 * Drives the script engine through StageTest: each test assigns a KyCommand array to
 * Manager.Commands, steps frames and asserts on the objects, variables and labels the script
 * leaves behind. The first frame runs commands in order up to the first KyCommandFrame wait, so
 * the number of frames stepped decides which commands have run at each assert. Jumps are read
 * through JumpedTo, the "frame" variable that the labels written by NewStage set.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

/// <summary>A script object that records what KyCommandFunction sends it.</summary>
public class PingReceiver : MonoBehaviour
{
	public object Received;

	/// <summary>
	/// Private and reached only by name through KyCommandFunction's FuncName, so renaming it breaks
	/// the first test.
	/// </summary>
	void OnPing(object value) { Received = value; }
}

public class ScriptEngineTests : StageTest
{
	/// <summary>
	/// Builds one variable command; the one-argument Var inherited from StageTest reads a variable
	/// back, which is what the asserts use.
	/// </summary>
	static KyCommandVar Var(string name, KyCommandVar.OperatorType op, float value)
	{
		return new KyCommandVar { Name = name, Operator = op, Value = value };
	}

	[Fact]
	public void ScriptCreatesShowsMovesAnimatesCallsAndHalts()
	{
		NewStage();
		Prefabs(new[] { "test/man" }, typeof(PingReceiver));
		// Trace of n: Set 2, then Inc 3 gives 5, then Dec 1 gives 4, and BeginAnim reads n, so
		// AnimationIndex is 4. The Var after the Halt must never run.
		Manager.Commands = new KyCommand[] {
			new KyCommandUseEmpty { Id = "box" },
			new KyCommandUse { Id = "man", ResName = "test/man", Parent = "box" },
			new KyCommandShow { Id = "man", UsePosition = true, Position = new Vector3(10, 20, 0) },
			Var("n", KyCommandVar.OperatorType.Set, 2),
			Var("n", KyCommandVar.OperatorType.Inc, 3),
			Var("n", KyCommandVar.OperatorType.Dec, 1),
			new KyCommandBeginAnim { Id = "man", AnimIndex = new KyVariable("n"), FrameIndex = new KyVariable(-1) },
			new KyCommandFrame { Count = 30 },
			new KyCommandHide { Id = "man" },
			new KyCommandSetPos { Id = "box", Position = new Vector3(5, 5, 0) },
			new KyCommandFunction { Id = "man", FuncName = "OnPing", Value = "hello" },
			new KyCommandHalt { Result = 2, ContinueSound = true },
			Var("after", KyCommandVar.OperatorType.Set, 1),
		};
		Frames(1);

		GameObject man = Manager.Find("man");
		Assert.Equal("box", man.transform.parent.name);
		Assert.Equal("KyObject", man.tag);
		Assert.True(man.renderer.enabled);
		Assert.Equal(new Vector3(10, 20, 0), man.transform.position);
		Assert.Equal(4, Var("n"));
		Assert.Equal(4, man.GetComponent<KySpriteAnimation>().AnimationIndex);

		// After 30 frames in all the man is still shown; the 31st frame releases the Frame 30 wait
		// and runs the rest.
		Frames(29);
		Assert.True(man.renderer.enabled);
		Frames(1);

		Assert.False(man.renderer.enabled);
		// The man is a child of box, so moving box to (5, 5, 0) carries it from (10, 20, 0) to
		// (15, 25, 0).
		Assert.Equal(new Vector3(15, 25, 0), man.transform.position);
		Assert.Equal("hello", man.GetComponent<PingReceiver>().Received);
		Assert.Equal(2, Var("result"));
		Assert.Equal(0, Var("after"));
		Assert.Equal(0, KyScriptTime.DeltaTime);
	}

	[Fact]
	public void FrameBeforeThePositionFailsAndTheScriptGoesOn()
	{
		NewStage();
		Manager.Commands = new KyCommand[] {
			new KyCommandFrame { Count = 100 },
			new KyCommandFrame { Count = 50 },
			Var("passed", KyCommandVar.OperatorType.Set, 1),
		};
		// MoveFrame(100) puts the position at 100, so on the next frame Frame 50 lies behind it.
		// That command fails with a logged warning, and the Var after it still runs.
		Frames(1);
		Manager.MoveFrame(100);
		Frames(1);

		Assert.Equal(1, Var("passed"));
		Assert.Contains("Warning: KyCommandFrame at frame 100 : ArgumentError", global::UnityEngine.Engine.Log);
	}

	[Fact]
	public void MoveFrameTakesTheHighestPriorityAskedInAFrameAndTheLaterOfEqualOnes()
	{
		NewStage(KyConst.GameMode.KukiYomi, 100, 200, 300);
		Frames(1);
		// The highest priority asked here is 2, held by 300 and then by 100; of equal ones the
		// later wins, so the jump goes to 100.
		Manager.MoveFrame(200, 0);
		Manager.MoveFrame(300, 2);
		Manager.MoveFrame(100, 2);
		Manager.MoveFrame(200, 1);
		Frames(1);
		Assert.Equal(100, JumpedTo);

		Manager.MoveFrame(300);
		Frames(1);
		Assert.Equal(300, JumpedTo);
	}

	[Fact]
	public void EndIfRemovesConditionsOfItsPriorityOrAll()
	{
		NewStage();
		GameObject[] conditions = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			conditions[i] = Child("cond" + i);
			conditions[i].tag = "KyCondition";
		}
		// cond2 gets no trigger at all. EndIf with Priority 1 removes only cond0, and Priority -1
		// after the Frame 10 wait removes the rest, cond2 included.
		conditions[0].AddComponent<KyTrigger>().Priority = 1;
		conditions[1].AddComponent<KyTrigger>().Priority = 2;
		Manager.Commands = new KyCommand[] {
			new KyCommandEndIf { Priority = 1 },
			new KyCommandFrame { Count = 10 },
			new KyCommandEndIf { Priority = -1 },
		};
		Frames(2);
		// == null is used because a destroyed Unity object is not a real null, which Assert.Null
		// would miss.
		Assert.True(conditions[0] == null);
		Assert.False(conditions[1] == null);
		Assert.False(conditions[2] == null);

		Frames(10);
		Assert.True(conditions[1] == null);
		Assert.True(conditions[2] == null);
	}

	[Fact]
	public void UnuseAllSparesNamesStartingWithAnUnderscore()
	{
		NewStage();
		Manager.Commands = new KyCommand[] {
			new KyCommandUseEmpty { Id = "a" },
			new KyCommandUseEmpty { Id = "_keep" },
			new KyCommandFrame { Count = 1 },
			new KyCommandUnuse { Id = "all" },
		};
		Frames(3);

		Assert.Null(Manager.Find("a"));
		Assert.NotNull(Manager.Find("_keep"));
	}

	[Fact]
	public void HaltWithANegativeResultKeepsTheResult()
	{
		NewStage();
		Manager.SetVariable("result", 3);
		Manager.Commands = new KyCommand[] { new KyCommandHalt { Result = -1 } };
		Frames(1);

		Assert.Equal(3, Var("result"));
	}

	[Fact]
	public void VarTriggerMovesTheScriptOnceItsConditionHolds()
	{
		NewStage(KyConst.GameMode.KukiYomi, 500);
		GameObject cond = Child("cond");
		cond.tag = "KyCondition";
		KyTriggerVar trigger = cond.AddComponent<KyTriggerVar>();
		trigger.CommandManager = Manager;
		// The condition reads as score >= 3: it fails for five frames while score is 2 and holds
		// once score is 3.
		trigger.Lhs = new KyVariable("score");
		trigger.Rhs = new KyVariable(3);
		trigger.Cond = (lhs, rhs) => lhs >= rhs;
		trigger.Frame = 500;
		Manager.SetVariable("score", 2);
		Frames(5);
		Assert.Equal(0, JumpedTo);

		Manager.SetVariable("score", 3);
		Frames(2);
		Assert.Equal(500, JumpedTo);
		Assert.True(trigger.Matched);
		Assert.True(cond == null);
	}

	[Fact]
	public void SwipeTriggerFiresOnAQuickSwipeInItsDirectionOnlyNotOnAMostlySidewaysOne()
	{
		NewStage(KyConst.GameMode.KukiYomi, 600);
		KyTriggerSwipe swipe = Child("cond", null, typeof(KyTriggerSwipe)).GetComponent<KyTriggerSwipe>();
		// Direction is straight up. The drag down opposes it, and the drag to (60, 20) moves three
		// times more sideways than up, so neither may fire.
		swipe.Direction = new Vector3(0, 1, 0);
		swipe.Frame = 600;
		Frames(1);
		Drag(0, 0, 0, -100, 5);
		Drag(0, 0, 60, 20, 5);
		Frames(1);
		Assert.Equal(0, JumpedTo);

		Drag(0, 0, 0, 100, 5);
		Frames(1);
		Assert.Equal(600, JumpedTo);
	}

	[Fact]
	public void TouchPositionTriggerFiresOnATouchInsideItsRange()
	{
		NewStage(KyConst.GameMode.KukiYomi, 700);
		KyTriggerTouchPosition touch = Child("cond", null, typeof(KyTriggerTouchPosition)).GetComponent<KyTriggerTouchPosition>();
		// Rect(0, 0, 100, 100) spans 0 to 100 on both axes: (-50, -50) lies outside and (50, 50)
		// inside. Tap steps two frames itself.
		touch.Range = new Rect(0, 0, 100, 100);
		touch.Frame = 700;
		Frames(1);
		Tap(-50, -50);
		Assert.Equal(0, JumpedTo);

		Tap(50, 50);
		Frames(1);
		Assert.Equal(700, JumpedTo);
	}
}
