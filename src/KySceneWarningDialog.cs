/*
 * Runs a one-button warning pop-up as a small state machine that Update advances every frame.
 * Start fills in the button and message text, parks the box below the view and enters StateEnter,
 * which slides the box up and fades in the dark overlay. StateMain then enables the button.
 * Pressing it records No and switches to StateLeave, which slides the box back down and pops the
 * scene. In each state, the manager's Sequence counter separates one-time setup (0) from waiting
 * (1).
 */
using UnityEngine;

public class KySceneWarningDialog : KyScene
{
	public enum Result
	{
		None = -1,
		No = 0,
		Yes = 1
	}

	private GuiButton mButtonNo;

	private GameObject mDialogBox;

	private KyTweener mTweener;

	public string Message = string.Empty;

	public string NoButtonLabel = string.Empty;

	private KySceneWarningDialog.Result mDialogResult;

	private bool mDontChangeBGColor;

	/// <summary>
	/// The box rests off-view 640 units lower; both positions keep the same z.
	/// </summary>
	private static readonly Vector3 mStartPosition = new Vector3(0f, -640f, -50f);

	private static readonly Vector3 mEndPosition = new Vector3(0f, 0f, -50f);

	private KyStateManager mState = new KyStateManager();

	public KySceneWarningDialog.Result DialogResult
	{
		get
		{
			return this.mDialogResult;
		}
	}

	public bool DontChangeBGColor
	{
		set
		{
			this.mDontChangeBGColor = value;
		}
	}

	public void Start()
	{
		if (this.NoButtonLabel.Equals(string.Empty))
		{
			DebugUtil.Log("KySceneDialog() #3...");
			KyUtil.SetText(base.gameObject, "dialogBox/btnNo", KyText.GetText(22003));
		}
		else
		{
			DebugUtil.Log("KySceneDialog() #4..." + this.NoButtonLabel);
			KyUtil.SetText(base.gameObject, "dialogBox/btnNo", this.NoButtonLabel);
		}
		KyUtil.SetText(base.gameObject, "dialogBox/message", KyText.GetText(23043));
		this.mButtonNo = KyUtil.GetComponentInChild<GuiButton>(base.gameObject, "dialogBox/btnNo");
		this.mDialogBox = KyUtil.FindChild(base.gameObject, "dialogBox");
		// Stays disabled until StateMain, so it cannot be pressed while the box slides in.
		this.mButtonNo.GuiEnabled = false;
		this.mButtonNo.ButtonSelected += this.NoButtonSelected;
		this.mDialogBox.transform.localPosition = KySceneWarningDialog.mStartPosition;
		this.mState.ChangeState(StateEnter);
	}

	public override void Update()
	{
		if (this.mState != null)
		{
			this.mState.Execute();
		}
	}

	private int StateEnter()
	{
		if (this.mState.Sequence == 0)
		{
			this.mTweener = this.mDialogBox.AddComponent<KyTweener>();
			this.mTweener.TweenPosition(KySceneWarningDialog.mStartPosition, KySceneWarningDialog.mEndPosition);
			this.mTweener.Duration = 0.5f;
			this.mTweener.ScaleFactor = 0.01f;
			this.mTweener.IgnoreZ = true;
			this.mTweener.AutoDestroy = true;
			KyTweener kyTweener = KyUtil.FindChild(base.gameObject, "dark").AddComponent<KyTweener>();
			// When DontChangeBGColor is set, the overlay tweener still gets a duration and
			// auto-destroy but no color tween, so the dark layer keeps its current color.
			if (!this.mDontChangeBGColor)
			{
				kyTweener.TweenColor(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0.5f));
			}
			kyTweener.Duration = 0.5f;
			kyTweener.AutoDestroy = true;
			this.mState.Sequence++;
		}
		else if (this.mState.Sequence == 1 && this.mTweener == null)
		{
			this.mState.ChangeState(StateMain);
		}
		return 0;
	}

	private int StateLeave()
	{
		if (this.mState.Sequence == 0)
		{
			// Disabled first so a second press cannot restart the leave sequence.
			this.mButtonNo.GuiEnabled = false;
			this.mTweener = this.mDialogBox.AddComponent<KyTweener>();
			this.mTweener.TweenPosition(this.mDialogBox.transform.localPosition, KySceneWarningDialog.mStartPosition);
			this.mTweener.Duration = 0.5f;
			this.mTweener.ScaleFactor = 0.01f;
			this.mTweener.IgnoreZ = true;
			this.mTweener.AutoDestroy = true;
			KyTweener kyTweener = KyUtil.FindChild(base.gameObject, "dark").AddComponent<KyTweener>();
			if (!this.mDontChangeBGColor)
			{
				kyTweener.TweenColor(new Color(0f, 0f, 0f, 0.5f), new Color(0f, 0f, 0f, 0f));
			}
			kyTweener.Duration = 0.5f;
			kyTweener.AutoDestroy = true;
			this.mState.Sequence++;
		}
		else if (this.mState.Sequence == 1 && this.mTweener == null)
		{
			this.NoButtonLabel = string.Empty;
			// Pops the scene only after the box has finished sliding back out.
			base.PopScene(false);
		}
		return 0;
	}

	private int StateMain()
	{
		if (this.mState.Sequence == 0)
		{
			this.mButtonNo.GuiEnabled = true;
			this.mState.Sequence++;
		}
		return 0;
	}

	private int NoButtonSelected(object sender)
	{
		this.mDialogResult = KySceneWarningDialog.Result.No;
		this.mState.ChangeState(StateLeave);
		return 0;
	}
}
