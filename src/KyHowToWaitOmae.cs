/*
 * Drives the player-dragged omae in the queue scene through a KyStateManager, unless the command
 * manager is in preview mode. It first enables dragging along a horizontal strip and jumps to
 * frame 2000. It then waits for the "omaestate" variable to leave Waiting, adds move animation and
 * records a line-up result. In the free state it re-sorts the z of the omae and both men every
 * frame by their height, enters a bump gag when "omaecollied" is 1, and starts a fall when its y
 * reaches -110. The public OnSetResult methods write "result" with one set of numbers in Normal
 * mode and another set in other modes.
 */
using UnityEngine;

public class KyHowToWaitOmae : KyScriptObject {

	public enum ManState
	{
		Enter,
		WaitingBehind,
		LineUp,
	}

	public enum OmaeState
	{
		Waiting,
		OneStepLeft,
		OneStepRight,
		Free,
	}

	GameObject mOmae;
	GameObject mLeftMan;
	GameObject mRightMan;
	GameObject mOh;
	GameObject mAh;
	GameObject mReverseOmae;

	/// <summary>
	/// Copy of the "omaecollied" variable, refreshed at the start of each StateOmaeFree frame.
	/// </summary>
	int mOmaeCollied = 0;
	float mElapsedTime;
	/// <summary>
	/// Fall speed in units per second for StateOmaeDrop. It becomes more negative each frame that
	/// state runs.
	/// </summary>
	float mGravity = -100.0f;

	enum CollisionDir
	{
		Left = -1,
		Right = 1,
	}

	KyHowToWaitOmae.CollisionDir mCollisionDir;

	KyStateManager mState = new KyStateManager();

	// Use this for initialization
	protected override void Start () {
		base.Start ();

		mOmae = this.gameObject.FindSibling("omae");
		mLeftMan = this.gameObject.FindSibling("leftman");
		mRightMan = this.gameObject.FindSibling("rightman");
		mReverseOmae = this.gameObject.FindSibling("reverseomae");

		// The bubbles are created up front and shown only during a bump.
		mOh = CommandManager.CreateKyObject("oh", "howtowait/howtowait_05_04");
		mAh = CommandManager.CreateKyObject("ah", "howtowait/howtowait_05_05");

		if(CommandManager.PreviewMode == false)	mState.ChangeState(StateOmaeWait);
	}
	
	// Update is called once per frame
	protected override void UpdateCore () {
		mState.Execute();
	}

	int StateOmaeWait()
	{
		if(mState.Sequence == 0)
		{
			KyDragControl dragControl = mOmae.AddComponent<KyDragControl>();
			dragControl.UseRange = true;
			// The rect has zero height, so the allowed area is the segment x -60..60 at y 50,
			// which keeps the drag horizontal.
			dragControl.Range = new Rect(-60, 50, 120, 0);
			CommandManager.MoveFrame(2000, 0);

			mState.Sequence++;
		}
		else if(mState.Sequence == 1)
		{
			float omaeState = CommandManager.GetVariable("omaestate");
			// Any state above Waiting (step left, step right or free) ends the wait, and the next
			// sequence runs exactly once.
			if(omaeState > (float)OmaeState.Waiting)
			{
				mState.Sequence++;
			}
		}
		else if(mState.Sequence == 2)
		{
			KyAnimWhenMove2 animWhenMove = mOmae.AddComponent<KyAnimWhenMove2>();
			animWhenMove.IntervalDistance = 20.0f;
			animWhenMove.AnimationIndexWhenMovedLeft = 2;
			animWhenMove.AnimationIndexWhenMovedRight = 3;

			// The result is scored here, on the frame after the omae first moved, from the two
			// men's phases at that moment.
			OnSetResultAboutLineUp();
			mState.ChangeState(StateOmaeFree);
		}
		return 0;
	}

	int StateOmaeFree()
	{
		mOmaeCollied = (int)CommandManager.GetVariable("omaecollied");

		Vector2 right = mRightMan.transform.localPosition - mOmae.transform.localPosition;
		Vector2 left = mLeftMan.transform.localPosition - mOmae.transform.localPosition;

		// The chain hands z 4, 5 and 6 to the three figures in order of rising local y. Example:
		// omae at y 50, right man at 60 and left man at 80 give right.y 10 and left.y 30. The
		// first branch then sets omae 4, right man 5 and left man 6.
		if (right.y >= 0.0f && right.y <= left.y)
		{
			mOmae.transform.localPosition  = RearrangeZOrder(mOmae.transform.localPosition, 4.0f);
			mRightMan.transform.localPosition = RearrangeZOrder(mRightMan.transform.localPosition, 5.0f);
			mLeftMan.transform.localPosition  = RearrangeZOrder(mLeftMan.transform.localPosition, 6.0f);
		}
		else if (left.y >= 0.0f && right.y >= left.y)
		{
			mOmae.transform.localPosition  = RearrangeZOrder(mOmae.transform.localPosition, 4.0f);
			mRightMan.transform.localPosition = RearrangeZOrder(mRightMan.transform.localPosition, 6.0f);
			mLeftMan.transform.localPosition  = RearrangeZOrder(mLeftMan.transform.localPosition, 5.0f);
		}
		else if (right.y <= 0.0f && left.y > 0.0f)
		{
			mOmae.transform.localPosition  = RearrangeZOrder(mOmae.transform.localPosition, 5.0f);
			mRightMan.transform.localPosition = RearrangeZOrder(mRightMan.transform.localPosition, 4.0f);
			mLeftMan.transform.localPosition  = RearrangeZOrder(mLeftMan.transform.localPosition, 6.0f);
		}
		else if (left.y <= 0.0f && right.y <= left.y)
		{
			mOmae.transform.localPosition  = RearrangeZOrder(mOmae.transform.localPosition, 6.0f);
			mRightMan.transform.localPosition = RearrangeZOrder(mRightMan.transform.localPosition, 4.0f);
			mLeftMan.transform.localPosition  = RearrangeZOrder(mLeftMan.transform.localPosition, 5.0f);
		}
		else if (left.y >= 0.0f && right.y < 0.0f)
		{
			mOmae.transform.localPosition  = RearrangeZOrder(mOmae.transform.localPosition, 5.0f);
			mRightMan.transform.localPosition = RearrangeZOrder(mRightMan.transform.localPosition, 6.0f);
			mLeftMan.transform.localPosition  = RearrangeZOrder(mLeftMan.transform.localPosition, 4.0f);
		}
		else if (right.y <= 0.0f && left.y <= right.y)
		{
			mOmae.transform.localPosition  = RearrangeZOrder(mOmae.transform.localPosition, 6.0f);
			mRightMan.transform.localPosition = RearrangeZOrder(mRightMan.transform.localPosition, 5.0f);
			mLeftMan.transform.localPosition  = RearrangeZOrder(mLeftMan.transform.localPosition, 4.0f);
		}

		KyDragControl dragControl = mOmae.GetComponent<KyDragControl>();

		// Dragging is removed before the bump gag starts, and the y check below still runs in this
		// same frame.
		if(mOmaeCollied == 1)
		{
			// ドラッグを禁止する
			if(dragControl != null)	Destroy(dragControl);

			mState.ChangeState(StateOmaeCollied);
		}


		// トラップに引っかかったら、スライドアウト
		if(this.transform.localPosition.y == -110)
		{
			// Reached only when this object's local y equals -110 exactly. Move animation and
			// dragging are then dropped, a failure result is written (0, or 3 outside Normal
			// mode), frame 8000 plays and the fall starts.
			Destroy(dragControl);

			if(GetComponent<KyAnimWhenMove2>() != null)	Destroy(GetComponent<KyAnimWhenMove2>());

			if (GameEngine.GameMode == KyConst.GameMode.Normal)	CommandManager.SetVariable("result", 0);
			else											CommandManager.SetVariable("result", 3);				// SCRタイム用

			CommandManager.MoveFrame(8000, 0);
			mState.ChangeState(StateOmaeDrop);
		}

		return 0;
	}

	int StateOmaeCollied()
	{
		if (mState.Sequence == 0)
		{
			if (GameEngine.GameMode == KyConst.GameMode.Normal)	CommandManager.SetVariable("result", 0);
			else											CommandManager.SetVariable("result", 3);				// SCRタイム用

			KyAudioManager.Instance.PlayOneShot("se_doortrapped");

			// The left man is tested first with the same 50-by-15 box. If neither man is inside
			// it, mCollisionDir keeps its previous value.
			Vector3 distLeft = this.transform.localPosition - mLeftMan.transform.localPosition;
			if (distLeft.x > -50.0f && distLeft.x < 50.0f && distLeft.y > -15.0f && distLeft.y < 15.0f)
			{
				// 当たり判定
				if (distLeft.x > 0.0f) mCollisionDir = CollisionDir.Left;
				else 		  mCollisionDir = CollisionDir.Right;
			}
			else
			{
				Vector3 distRight = this.transform.localPosition - mRightMan.transform.localPosition;
				if (distRight.x > -50.0f && distRight.x < 50.0f && distRight.y > -15.0f && distRight.y < 15.0f)
				{
					// 当たり判定
					if (distRight.x > 0.0f) mCollisionDir = CollisionDir.Left;
					else 		  mCollisionDir = CollisionDir.Right;
				}
			}

			this.GetComponent<KySpriteAnimation>().AnimationIndex = 4;
			this.GetComponent<KySpriteAnimation>().Update();	// 描画を即座に変更するため

			// A bump from the right mirrors the sprite and shows the reverse omae 10 units left
			// and 22 units above. Sequence 1 undoes both.
			if(mCollisionDir == CollisionDir.Right)
			{
				Vector3 scale = this.transform.localScale;
				scale.x *= -1.0f;
				this.transform.localScale = scale;

				mReverseOmae.transform.localPosition = this.transform.localPosition + new Vector3(-10, 22, 0);
				mReverseOmae.SetVisibleWithChildren(true);
			}
			if(Random.Range(0, 2) == 0)
			{
				// The bubble is placed 50 units toward the collision side and 100 units up, with z
				// then forced to 0. For example, Left at x 0 puts it at x -50.
				mOh.transform.localPosition = this.transform.localPosition + new Vector3(((int)mCollisionDir) * 50, 100);
				Vector3 localPos = mOh.transform.localPosition;
				localPos.z = 0;
				mOh.transform.localPosition = localPos;
				mOh.SetVisibleWithChildren(true);
			}
			else
			{
				mAh.transform.localPosition = this.transform.localPosition + new Vector3(((int)mCollisionDir) * 50, 100);
				Vector3 localPos = mAh.transform.localPosition;
				localPos.z = 0;
				mAh.transform.localPosition = localPos;
				mAh.SetVisibleWithChildren(true);
			}
			mElapsedTime = 0.0f;
			mState.Sequence++;
		}
		else if(mState.Sequence == 1)
		{
			// After 0.5 s the gag ends: the bubbles hide, the flip is undone, frame 5000 plays and
			// control returns to the free state.
			mElapsedTime += DeltaTime;
			if(mElapsedTime >= 0.5)
			{
				mOh.SetVisibleWithChildren(false);
				mAh.SetVisibleWithChildren(false);

				if(mCollisionDir == CollisionDir.Right)
				{
					Vector3 scale = this.transform.localScale;
					scale.x *= -1.0f;
					this.transform.localScale = scale;

					mReverseOmae.SetVisibleWithChildren(false);
				}

				this.GetComponent<KySpriteAnimation>().AnimationIndex = 0;

				// ギャグ部分は終了したので、ドア開ける
				CommandManager.MoveFrame(5000, 0);

				mOmaeCollied = 0;	// MoveFrameで音が鳴ってしまうため

				mState.ChangeState(StateOmaeFree);
			}
		}
		return 0;
	}

	int StateOmaeDrop()
	{
		if(mState.Sequence == 0)
		{
			// Speed starts at -100 and drops by 20 per frame, not per second. The first frame
			// moves -100*DeltaTime, the next -120*DeltaTime, and so on. Nothing in this state ever
			// stops the fall.
			base.transform.Translate(new Vector3(0, mGravity, 0) * DeltaTime);
			mGravity -= 20.0f;
		}

		return 0;
	}

	/// <summary>
	/// Returns a copy of the position with only z replaced, so callers must assign the result back.
	/// </summary>
	Vector3 RearrangeZOrder(Vector3 original, float order)
	{
		original.z = order;
		return original;
	}

	/// <summary>
	/// 脱出に成功
	/// </summary>
	public void OnSetResultAboutEscapeLine()
	{
		// Normal mode scores an escape as 1; other modes score it as 2.
		if (GameEngine.GameMode == KyConst.GameMode.Normal)	CommandManager.SetVariable("result", 1);
		else											CommandManager.SetVariable("result", 2);				// SCRタイム用
	}

	/// <summary>
	/// 1人はついていく
	/// </summary>
	public void OnSetResultAboutLineUp()
	{
		// Both men count as having moved when neither reports WaitingBehind. Normal mode stores 3
		// for that case and 2 otherwise; other modes store 0 and 1.
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			// オマエは行った
			if (mLeftMan.GetComponent<KyHowToWaitLeftMan>().LeftManState != KyHowToWaitLeftMan.ManState.WaitingBehind
			 && mRightMan.GetComponent<KyHowToWaitRightMan>().RightManState != KyHowToWaitRightMan.ManState.WaitingBehind)
			{
				// 先生もおるか
				CommandManager.SetVariable("result", 3);
			}
			else
			{
				CommandManager.SetVariable("result", 2);
			}
		}
		else
		{
			// SCRタイム用
			// オマエは行った
			if (mLeftMan.GetComponent<KyHowToWaitLeftMan>().LeftManState != KyHowToWaitLeftMan.ManState.WaitingBehind
			 && mRightMan.GetComponent<KyHowToWaitRightMan>().RightManState != KyHowToWaitRightMan.ManState.WaitingBehind)
			{
				// 先生もおるか
				CommandManager.SetVariable("result", 0);
			}
			else
			{
				CommandManager.SetVariable("result", 1);
			}
		}
	}

	/// <summary>
	/// どっちも動かなかった
	/// </summary>
	public void OnSetResultAboutDoNothing()
	{
		if (GameEngine.GameMode == KyConst.GameMode.Normal)
		{
			// Writes only if the omae never left Waiting (0 in Normal mode, 2 otherwise). In any
			// other case the earlier result stays.
			if(CommandManager.GetVariable("omaestate") == (float)OmaeState.Waiting)			CommandManager.SetVariable("result", 0);
		}
		else
		{
			//SCRタイム専用
			if(CommandManager.GetVariable("omaestate") == (float)OmaeState.Waiting) CommandManager.SetVariable("result", 2);
		}
	}
}
