/*
 * Runs a share prompt with two network buttons and a cancel button as a three-phase state machine
 * (enter, main, leave) that Update steps every frame. Start fills in the labels, hooks up the
 * buttons, places the box at the start position and begins the enter phase. The enter phase slides
 * the box in and fades the dark overlay in. Once the slide ends, the main phase enables the
 * buttons. A button press stores a Result and switches to the leave phase, which slides the box
 * out and pops the scene; callers read DialogResult.
 */
using System;
using UnityEngine;

public class KySceneShareDialog : KyScene {

	public enum Result {
		None,
		Weibo,
		Facebook
	}

	/// <summary>
	/// Each empty string makes Start use a built-in default text, so these only take effect if set
	/// before Start runs.
	/// </summary>
	public	string	Message = string.Empty;
	public	string	FacebookButtonLabel = string.Empty;
	public	string	WeiboButtonLabel = string.Empty;
	public	string	CancelButtonLabel = string.Empty;

	private KyStateManager mState = new KyStateManager();
	/// <summary>
	/// The enter phase tweens from mStartPosition to mEndPosition and the leave phase tweens back;
	/// both keep z at -50.
	/// </summary>
	private static readonly Vector3 mStartPosition = new Vector3( 0.0f, -640.0f, -50.0f );
	private static readonly Vector3 mEndPosition = new Vector3( 0.0f, 0.0f, -50.0f );

	private GuiButton mButtonFacebook;
	private GuiButton mButtonWeibo;
	private GuiButton mButtonCancel;
	private GameObject mDialogBox;
	private KyTweener mTweener;
	/// <summary>
	/// Holds None until a button is pressed, so None cannot tell cancel apart from no choice yet.
	/// </summary>
	private Result mDialogResult;
	private bool mDontChangeBGColor;


	public void Start() {

		if( FacebookButtonLabel.Equals(string.Empty) ) {
			DebugUtil.Log( "KySceneDialog() #1..." );
			KyUtil.SetText( this.gameObject, "dialogBox/btnFacebook", "Facebook" );
		} else {
			DebugUtil.Log( "KySceneDialog() #2..." + FacebookButtonLabel );
			KyUtil.SetText( this.gameObject, "dialogBox/btnFacebook", FacebookButtonLabel );
		}

		if( WeiboButtonLabel.Equals(string.Empty) ) {
			DebugUtil.Log( "KySceneDialog() #3..." );
			KyUtil.SetText( this.gameObject, "dialogBox/btnWeibo", "Weibo" );
		} else {
			DebugUtil.Log( "KySceneDialog() #4..." + WeiboButtonLabel );
			KyUtil.SetText( this.gameObject, "dialogBox/btnWeibo", WeiboButtonLabel );
		}

		if( CancelButtonLabel.Equals(string.Empty) ) {
			DebugUtil.Log( "KySceneDialog() #5..." );
			KyUtil.SetText( this.gameObject, "dialogBox/btnCancel", "Cancel" );
		} else {
			DebugUtil.Log( "KySceneDialog() #6..." + CancelButtonLabel );
			KyUtil.SetText( this.gameObject, "dialogBox/btnCancel", CancelButtonLabel );
		}
		

		if( Message.Equals( string.Empty ) ) {
			DebugUtil.Log( "KySceneDialog() #7..." );
			KyUtil.SetText( this.gameObject, "dialogBox/message", "Share to" );
		} else {
			DebugUtil.Log( "KySceneDialog() #8..." + CancelButtonLabel );
			KyUtil.SetText( this.gameObject, "dialogBox/message", Message );
		}


		this.mButtonFacebook = KyUtil.GetComponentInChild<GuiButton>( this.gameObject, "dialogBox/btnFacebook" );
		this.mButtonWeibo = KyUtil.GetComponentInChild<GuiButton>( this.gameObject, "dialogBox/btnWeibo" );
		this.mButtonCancel = KyUtil.GetComponentInChild<GuiButton>( this.gameObject, "dialogBox/btnCancel" );
		this.mDialogBox = KyUtil.FindChild( this.gameObject, "dialogBox" );
		
		// Buttons stay disabled until the enter slide completes, so no choice can be made
		// mid-animation.
		this.mButtonFacebook.GuiEnabled = false;
		this.mButtonWeibo.GuiEnabled = false;
		this.mButtonCancel.GuiEnabled = false;
		
		this.mButtonFacebook.ButtonSelected += new Func< object, int >( FbButtonSelected );
		this.mButtonWeibo.ButtonSelected += new Func< object, int >( WbButtonSelected );
		this.mButtonCancel.ButtonSelected += new Func< object, int >( CancelButtonSelected );
		
		// Puts the box at the tween's start point before the first Update runs the enter phase.
		this.mDialogBox.transform.localPosition = mStartPosition;
		this.mState.ChangeState( StateEnter );
	}




	public override void Update() {
		if( this.mState != null ) {
			this.mState.Execute();
		}
	}



	private int StateEnter() {

		// Step 0 runs once to set up the tweens and bump Sequence; step 1 is polled every frame
		// until the slide ends.
		if( this.mState.Sequence == 0 ) {

			this.mTweener = this.mDialogBox.AddComponent< KyTweener >();
			this.mTweener.TweenPosition( mStartPosition, mEndPosition );
			this.mTweener.Duration = 0.5f;
			this.mTweener.ScaleFactor = 0.01f;
			this.mTweener.IgnoreZ = true;
			this.mTweener.AutoDestroy = true;

			// The overlay tweener is always added, but only mTweener decides when the phase ends.
			KyTweener dark = KyUtil.FindChild( gameObject, "dark" ).AddComponent< KyTweener >();
			if (!mDontChangeBGColor) {
				dark.TweenColor( new Color( 0.0f, 0.0f, 0.0f, 0.0f ), new Color( 0.0f, 0.0f, 0.0f, 0.5f ) );
			}
			dark.Duration = 0.5f;
			dark.AutoDestroy = true;

			this.mState.Sequence++;

		} else if( this.mState.Sequence == 1 ) {

			// AutoDestroy removes the tweener when it finishes, and Unity's == null reports a
			// destroyed component as null, so this waits for the slide to end.
			if( this.mTweener == null ) {
				this.mState.ChangeState( StateMain );
			}
		}

		return 0;
	}



	private int StateLeave() {

		if( this.mState.Sequence == 0 ) {
			// Disabling again stops a second press during the exit slide from re-entering
			// StateLeave or overwriting the stored result.
			this.mButtonFacebook.GuiEnabled = false;
			this.mButtonWeibo.GuiEnabled = false;
			this.mButtonCancel.GuiEnabled = false;

			this.mTweener = this.mDialogBox.AddComponent< KyTweener >();
			this.mTweener.TweenPosition( this.mDialogBox.transform.localPosition, mStartPosition );
			this.mTweener.Duration = 0.5f;
			this.mTweener.ScaleFactor = 0.01f;
			this.mTweener.IgnoreZ = true;
			this.mTweener.AutoDestroy = true;

			KyTweener dark = KyUtil.FindChild( gameObject, "dark" ).AddComponent< KyTweener >();
			if (!mDontChangeBGColor) {
				dark.TweenColor( new Color( 0.0f, 0.0f, 0.0f, 0.5f ), new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
			}
			dark.Duration = 0.5f;
			dark.AutoDestroy = true;

			this.mState.Sequence++;

		} else if( this.mState.Sequence == 1 ) {

			if( this.mTweener == null ) {
				// Clearing the labels makes a later Start fall back to the defaults; Message is
				// left as it is.
				FacebookButtonLabel = string.Empty;
				WeiboButtonLabel = string.Empty;
				CancelButtonLabel = string.Empty;
				PopScene(false);
			}
		}

		return 0;
	}


	private int StateMain() {

		if( this.mState.Sequence == 0 ) {

			this.mButtonFacebook.GuiEnabled = true;
			this.mButtonWeibo.GuiEnabled = true;
			this.mButtonCancel.GuiEnabled = true;

			this.mState.Sequence++;

		} else if( this.mState.Sequence == 1 ) {
			
		}
		return 0;
	}



	private int FbButtonSelected( object sender ) {

		this.mDialogResult = Result.Facebook;
		this.mState.ChangeState( StateLeave );
		return 0;
	}

	private int WbButtonSelected( object sender ) {

		this.mDialogResult = Result.Weibo;
		this.mState.ChangeState( StateLeave );
		return 0;
	}

	/// <summary>
	/// Cancel stores Result.None, the same value as the initial state.
	/// </summary>
	private int CancelButtonSelected( object sender ) {
		
		this.mDialogResult = Result.None;
		this.mState.ChangeState( StateLeave );
		return 0;
	}

	public Result DialogResult {
		get { return this.mDialogResult; }
	}

	/// <summary>
	/// Write-only; it is read in step 0 of both the enter and leave phases, so setting it after the
	/// enter phase has started only affects the exit fade.
	/// </summary>
	public bool DontChangeBGColor {
		set { this.mDontChangeBGColor = value; }
	}
}
