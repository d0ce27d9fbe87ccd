/*
 * Tests the movement, drag, timer and animation commands, and KyInputDrag, through StageTest. Time
 * is stepped with Seconds, which runs ceil(seconds × 60) frames, and command durations count
 * frames at 60 a second, so Duration 30 is half a second. KyInputDrag is updated by hand after
 * each Touch to read its state at each phase.
 */
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class SpriteInputTests : StageTest
{
	[Fact]
	public void MoveCommandMovesAtItsVelocityForItsDurationThenGoes()
	{
		NewStage();
		GameObject man = Child("man");
		Manager.Commands = new KyCommand[] {
			new KyCommandBeginMoveTr { Id = "man", DeltaX = 60, DeltaY = -30, Duration = 30, UniVelocity = true },
		};
		Frames(1);
		Assert.NotNull(man.GetComponent<KyTranslater>());

		// With UniVelocity the deltas act as units per second: 60 × 0.25 gives 15 and -30 × 0.25
		// gives -7.5. Precision 0 compares rounded values.
		Seconds(0.25f);
		Assert.Equal(15, man.transform.localPosition.x, 0);
		Assert.Equal(-7.5f, man.transform.localPosition.y, 0);

		Seconds(0.5f);
		Assert.Null(man.GetComponent<KyTranslater>());
		// The move stops after its 0.5 s at about 60 × 0.5 = 30; the extra 1.1 allows for the last
		// frame step.
		Assert.InRange(man.transform.localPosition.x, 30, 31.1f);
	}

	[Fact]
	public void DragCommandMovesTheObjectWithTheFingerInsideItsRange()
	{
		NewStage();
		GameObject man = Child("man");
		Manager.Commands = new KyCommand[] {
			new KyCommandBeginDrag { Id = "man", UseRange = true, Range = new Rect(-100, 0, 200, 0), Factor = 1 },
		};
		Frames(1);

		// The range starts at (-100, 0) and is 200 wide and 0 high. So y stays 0, and x is clamped
		// to 100 when the finger goes to 300.
		Drag(0, 0, 50, 40);
		Assert.Equal(new Vector3(50, 0, 0), man.transform.localPosition);

		Drag(0, 0, 300, 0);
		Assert.Equal(new Vector3(100, 0, 0), man.transform.localPosition);
	}

	[Fact]
	public void TimerCommandRemovesItsTweenerWhenItsTimeIsUp()
	{
		NewStage();
		Manager.Commands = new KyCommand[] { new KyCommandBeginTimer { Id = "timer", Duration = 30 } };
		Frames(1);
		GameObject timer = Manager.Find("timer");
		Assert.Same(Stage.transform, timer.transform.parent);
		Assert.NotNull(timer.GetComponent<KyTweener>());

		// Duration 30 frames ends between 0.45 and 0.55 s.
		Seconds(0.45f);
		Assert.NotNull(timer.GetComponent<KyTweener>());
		Seconds(0.1f);
		Assert.Null(timer.GetComponent<KyTweener>());
	}

	[Fact]
	public void AnimationCommandSwitchesAndALoopPlaysOnWhileAOneShotStops()
	{
		NewStage();
		KySpriteAnimation anim = Child("man", null, typeof(KySpriteAnimation)).GetComponent<KySpriteAnimation>();
		anim.Animations[1].Frames = new Texture[3];
		anim.Animations[1].Loop = SpriteTexAnim.AnimLoop.Loop;
		anim.Animations[2].Frames = new Texture[3];
		anim.Animations[2].Loop = SpriteTexAnim.AnimLoop.None;
		Manager.Commands = new KyCommand[] {
			new KyCommandBeginAnim { Id = "man", AnimIndex = new KyVariable(1) },
			new KyCommandFrame { Count = 60 },
			new KyCommandBeginAnim { Id = "man", AnimIndex = new KyVariable(2) },
		};
		Seconds(0.55f);
		Assert.Equal(1, anim.AnimationIndex);
		Assert.True(anim.AnimRunning);
		Assert.Equal(2, anim.FrameIndex);

		Seconds(0.5f);
		Assert.Equal(2, anim.AnimationIndex);
		Seconds(0.5f);
		// The one-shot stops on its last frame, index 2 of 3.
		Assert.False(anim.AnimRunning);
		Assert.Equal(2, anim.FrameIndex);
	}

	[Fact]
	public void InputDragReportsDownMoveAndUpAndIgnoresTouchesOutsideItsHitRect()
	{
		KyInputDrag input = new KyInputDrag();
		input.HitRect = new Rect(-100, -100, 200, 200);

		Touch(TouchPhase.Began, 10, 10);
		input.Update();
		Assert.Equal(KyInputDrag.State.TouchDown, input.InputState);
		Assert.Equal(new Vector3(10, 10, 0), input.StartPosition);
		Frames(1);

		Touch(TouchPhase.Moved, 30, 0);
		input.Update();
		// DeltaPosition is the move since the last touch, (30, 0) minus (10, 10). DragPosition at
		// the end is end minus start, (40, 0) minus (10, 10).
		Assert.Equal(new Vector3(20, -10, 0), input.DeltaPosition);
		Frames(1);

		Touch(TouchPhase.Ended, 40, 0);
		input.Update();
		Assert.Equal(KyInputDrag.State.TouchUp, input.InputState);
		Assert.Equal(new Vector3(30, -10, 0), input.DragPosition);
		Assert.Equal(new Vector3(40, 0, 0), input.EndPosition);
		Frames(1);
		input.Update();
		Assert.Equal(KyInputDrag.State.None, input.InputState);

		// (150, 0) lies outside the hit rect, which spans -100 to 100.
		Touch(TouchPhase.Began, 150, 0);
		input.Update();
		Assert.Equal(KyInputDrag.State.None, input.InputState);
	}
}
