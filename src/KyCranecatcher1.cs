/*
 * Runs two scripted scenes through one state machine, started by the public OnStartMovingCircles
 * and OnStartEndingScene. The circles state, on its first tick, places eight sibling objects and
 * gives each a looping mirrored tween so they bob in place, then stays idle. The ending state
 * spawns boy and girl figures chosen by the "selection" variable and waits just over a second.
 * ShowEndingScene then drops prize sprites through KyCranecatcher1Dropper objects and writes
 * "result", and sometimes "secret", after which the state machine is cleared.
 */
using UnityEngine;

public class KyCranecatcher1 : KyScriptObject {

	private KyStateManager mState = new KyStateManager ();
	/// <summary>
	/// Time since the ending figures were spawned; reset when they appear.
	/// </summary>
	private float mElapsedTime = 0.0f;

	protected override void Start () {
		base.Start ();
	}

	/// <summary>
	/// The state manager starts with no state, so nothing runs until one of the public On methods
	/// is called.
	/// </summary>
	protected override void UpdateCore () {
		this.mState.Execute ();
	}

	/// <summary>
	/// All setup happens under Sequence 0, which is then bumped. Later ticks fall through and
	/// return, so the tweens are added once.
	/// </summary>
	private int StateMovingCircles () {
		if (this.mState.Sequence == 0) {
			GameObject o11 = KyUtil.FindSibling(this.gameObject, "o11");
			GameObject o12 = KyUtil.FindSibling(this.gameObject, "o12");
			GameObject o13 = KyUtil.FindSibling(this.gameObject, "o13");
			GameObject o21 = KyUtil.FindSibling(this.gameObject, "o21");
			GameObject o22 = KyUtil.FindSibling(this.gameObject, "o22");
			GameObject o31 = KyUtil.FindSibling(this.gameObject, "o31");
			GameObject o32 = KyUtil.FindSibling(this.gameObject, "o32");
			GameObject o33 = KyUtil.FindSibling(this.gameObject, "o33");

			// Fixed starting positions, all at z 3. The tweens below start from these values, so
			// the order matters: positions first, then tweens.
			o11.transform.localPosition = new Vector3(-177, -155, 3);
			o12.transform.localPosition = new Vector3(30, 256, 3);
			o13.transform.localPosition = new Vector3(50, -213, 3);
			o21.transform.localPosition = new Vector3(-220, 117, 3);
			o22.transform.localPosition = new Vector3(176, -90, 3);
			o31.transform.localPosition = new Vector3(-142, 70, 3);
			o32.transform.localPosition = new Vector3(198, 184, 3);
			o33.transform.localPosition = new Vector3(205, 50, 3);

			// Every tweener here keeps z, stays attached, and uses script time. Each mirror-loops
			// between its start and a small vertical offset.
			KyTweener tween11 = o11.AddComponent<KyTweener>();
			tween11.IgnoreZ = true;
			tween11.AutoDestroy = false;
			tween11.UseFlag = KyTweener.UseFlags.UsePosition;
			tween11.StartPosition = o11.transform.localPosition;
			// o11 moves up 20 units and back, each leg taking 2.0 s.
			tween11.EndPosition = tween11.StartPosition + new Vector3(0, 20, 0);
			tween11.Duration = 2.0f;
			tween11.UseScriptTime = true;
			tween11.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			// Shown only after its tween is configured.
			KyUtil.SetVisibleWithChildren(o11, true);

			KyTweener tween12 = o12.AddComponent<KyTweener>();
			tween12.IgnoreZ = true;
			tween12.AutoDestroy = false;
			tween12.UseFlag = KyTweener.UseFlags.UsePosition;
			tween12.StartPosition = o12.transform.localPosition;
			// Offsets and durations differ per object (for example o12 moves down 15 over 1.5 s
			// while o32 moves down 20 over 1.2 s), so the eight objects bob out of step.
			tween12.EndPosition = tween12.StartPosition + new Vector3(0, -15, 0);
			tween12.Duration = 1.5f;
			tween12.UseScriptTime = true;
			tween12.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			KyUtil.SetVisibleWithChildren(o12, true);

			KyTweener tween13 = o13.AddComponent<KyTweener>();
			tween13.IgnoreZ = true;
			tween13.AutoDestroy = false;
			tween13.UseFlag = KyTweener.UseFlags.UsePosition;
			tween13.StartPosition = o13.transform.localPosition;
			tween13.EndPosition = tween13.StartPosition + new Vector3(0, -25, 0);
			tween13.Duration = 1.5f;
			tween13.UseScriptTime = true;
			tween13.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			KyUtil.SetVisibleWithChildren(o13, true);

			KyTweener tween21 = o21.AddComponent<KyTweener>();
			tween21.IgnoreZ = true;
			tween21.AutoDestroy = false;
			tween21.UseFlag = KyTweener.UseFlags.UsePosition;
			tween21.StartPosition = o21.transform.localPosition;
			tween21.EndPosition = tween21.StartPosition + new Vector3(0, 20, 0);
			tween21.Duration = 1.5f;
			tween21.UseScriptTime = true;
			tween21.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			KyUtil.SetVisibleWithChildren(o21, true);

			KyTweener tween22 = o22.AddComponent<KyTweener>();
			tween22.IgnoreZ = true;
			tween22.AutoDestroy = false;
			tween22.UseFlag = KyTweener.UseFlags.UsePosition;
			tween22.StartPosition = o22.transform.localPosition;
			tween22.EndPosition = tween22.StartPosition + new Vector3(0, -15, 0);
			tween22.Duration = 1.6f;
			tween22.UseScriptTime = true;
			tween22.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			KyUtil.SetVisibleWithChildren(o22, true);

			KyTweener tween31 = o31.AddComponent<KyTweener>();
			tween31.IgnoreZ = true;
			tween31.AutoDestroy = false;
			tween31.UseFlag = KyTweener.UseFlags.UsePosition;
			tween31.StartPosition = o31.transform.localPosition;
			tween31.EndPosition = tween31.StartPosition + new Vector3(0, 15, 0);
			tween31.Duration = 1.5f;
			tween31.UseScriptTime = true;
			tween31.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			KyUtil.SetVisibleWithChildren(o31, true);

			KyTweener tween32 = o32.AddComponent<KyTweener>();
			tween32.IgnoreZ = true;
			tween32.AutoDestroy = false;
			tween32.UseFlag = KyTweener.UseFlags.UsePosition;
			tween32.StartPosition = o32.transform.localPosition;
			tween32.EndPosition = tween32.StartPosition + new Vector3(0, -20, 0);
			tween32.Duration = 1.2f;
			tween32.UseScriptTime = true;
			tween32.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			KyUtil.SetVisibleWithChildren(o32, true);

			KyTweener tween33 = o33.AddComponent<KyTweener>();
			tween33.IgnoreZ = true;
			tween33.AutoDestroy = false;
			tween33.UseFlag = KyTweener.UseFlags.UsePosition;
			tween33.StartPosition = o33.transform.localPosition;
			tween33.EndPosition = tween33.StartPosition + new Vector3(0, 20, 0);
			tween33.Duration = 1.3f;
			tween33.UseScriptTime = true;
			tween33.LoopProp = KyTweener.LoopProperty.MirrorLoop;
			KyUtil.SetVisibleWithChildren(o33, true);

			this.mState.Sequence ++;
		}

		return 0;
	}

	private int StateEndingScene () {
		// The timer runs from the first tick, but Sequence 0 resets it, so the wait in Sequence 1
		// is measured from when the figures appear.
		this.mElapsedTime += this.DeltaTime;

		if (this.mState.Sequence == 0) {
			GameObject boy;
			GameObject girl;
			// selection 2 uses the _02/_03 pair. Every other value, including 0 or a negative
			// number, uses _04/_05.
			int selection = (int)CommandManager.GetVariable ("selection");
			if (selection == 2) {
				boy = CommandManager.CreateKyObject ("boy", "cranecatcher1/cranecatcher1_11_02");
				girl = CommandManager.CreateKyObject ("girl", "cranecatcher1/cranecatcher1_11_03");
			} else {
				boy = CommandManager.CreateKyObject ("boy", "cranecatcher1/cranecatcher1_11_04");
				girl = CommandManager.CreateKyObject ("girl", "cranecatcher1/cranecatcher1_11_05");
			}

			boy.transform.localPosition = new Vector3 (-167, -150, 0);
			girl.transform.localPosition = new Vector3 (170, -149, 0);
			KyUtil.SetVisibleWithChildren (boy, true);
			KyUtil.SetVisibleWithChildren (girl, true);

			this.mElapsedTime = 0;
			this.mState.Sequence ++;
		} else if (this.mState.Sequence == 1) {
			// About one second after the figures appear, the prizes drop; the Sequence bump keeps
			// ShowEndingScene to a single call.
			if (this.mElapsedTime > 1.0f) {
				ShowEndingScene ();					
				this.mState.Sequence ++;
			}
		} else if (this.mState.Sequence == 2) {
			// Sequence 2 clears the state one tick after the drop starts; the droppers run their
			// own state machines from then on.
			this.mState.ChangeState (null);
		}

		return 0;
	}

	public void OnStartMovingCircles () {
		this.mState.ChangeState (this.StateMovingCircles);
	}

	public void OnStartEndingScene () {
		this.mState.ChangeState (this.StateEndingScene);
	}

	/// <summary>
	/// Each case spawns droppers at (0, 350) with Bottom -25 and BounceTop 0, so they fall together
	/// and overlap. Cases with two or more droppers also set secret 30; cases with one do not.
	/// </summary>
	private void ShowEndingScene () {
		GameObject effector = null;
		KyCranecatcher1Dropper script = null;
		switch ((int)CommandManager.GetVariable ("selection")) {
		// selection 1: one _05_05 prize, result 2.
		case 1:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_05_05", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 2);
			break;
		// selection 2: _05_05 and _08, result 3. This is the only case that gives 3.
		case 2:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_05_05", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_08", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 3);
			CommandManager.SetVariable ("secret", 30);
			break;
		// selection 3: one _08 prize, result 2.
		case 3:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_08", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 2);
			break;
		case 4:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			// selection 4: the _08 dropper sits at z 1, one unit deeper than the _06_01 dropper at
			// z 0; result 2.
			effector.transform.localPosition = new Vector3 (0, 350, 1);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_08", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_06_01", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 2);
			CommandManager.SetVariable ("secret", 30);
			break;
		// selection 5: one _06_01 prize, result 1.
		case 5:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_06_01", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 1);
			break;
		// selection 6: _06_01 and _05_05, result 2.
		case 6:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_06_01", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_05_05", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 2);
			CommandManager.SetVariable ("secret", 30);
			break;
		// selection 7: one _05_05 prize, result 2.
		case 7:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_05_05", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 2);
			break;
		// selection 8: three prizes (_07, _06_02, _06_01), result 1.
		case 8:
			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_07", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_06_02", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			effector = CommandManager.CreateKyObject ("dropper0", "cranecatcher1/cranecatcher1Dropper");
			effector.transform.localPosition = new Vector3 (0, 350, 0);
			script = effector.GetComponent<KyCranecatcher1Dropper>();
			script.Target = (Texture)Resources.Load ("GameTextures/cranecatcher1/cranecatcher1_06_01", typeof(Texture));
			script.Bottom = -25;
			script.BounceTop = 0;
			script.OnStartDrop ();

			CommandManager.SetVariable ("result", 1);
			CommandManager.SetVariable ("secret", 30);
			break;
		// Any selection outside 1 to 8 gives result 0 and drops nothing.
		default:
			CommandManager.SetVariable ("result", 0);
			break;
		}
        
		// The sad jingle plays only when selection is 0 or below. A selection above 8 also gives
		// result 0 but plays no sound.
		if(CommandManager.GetVariable("selection")>0)
		{
		}
		else 
		{
			KyAudioManager.Instance.PlayOneShot("jgl_sad");
		}
	}

}
