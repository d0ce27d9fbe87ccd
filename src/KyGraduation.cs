/*
 * Plays a scripted dialogue. After ten idle seconds it types texts from id 2000 onward into two
 * text lines, one character per CharTimespan. Between texts it shows a "hi" sprite, waits, opens a
 * response window, or fades in a rectangle and jumps frames. Start finds and hides the scene
 * objects, then hands control to a KyStateManager whose current state runs on each UpdateCore.
 * StateCheckDir walks numbered sequences that share mTextId, mElapsedTime and the line buffers.
 * HiResponse, called from outside, writes the result variable and sets bHi, which the running
 * state turns into a frame jump 1.25 seconds later.
 */
using UnityEngine;

public class KyGraduation : KyScriptObject
{
	/// <summary>
	/// Texts run from TextIdBase to TextIdBase + TextCount - 1, that is 2000 to 2048; StateCheckDir
	/// switches to FinishGame once mTextId reaches 2049.
	/// </summary>
	int TextIdBase = 2000;

	int TextCount = 49;

	public float SpeakTimespan = 3.0f;

	public float ResponseTimespan = 1.0f;

	public float WaitTimespan = 1.0f;

	public float CharTimespan = 1.0f;

	/// <summary>
	/// Start fills only indices 1 to 8.
	/// </summary>
	GameObject[] mHi = new GameObject[9];

	/// <summary>
	/// Id of the next text to fetch, so checks against it run one ahead: mTextId == 2041 means text
	/// 2040 was just fetched.
	/// </summary>
	int mTextId;

	string mMessageText = string.Empty;

	int mCharIndex = 0;

	float mElapsedTime = 0.0f;

	int mHiCount = 1;

	string GUIText0 = string.Empty;

	string GUIText1 = string.Empty;

	GameObject mMessageGUIText0 = null;

	GameObject mMessageGUIText1 = null;

	GameObject mRect1 = null;

	bool bHi = false;

	float mHiTime = 0f;

	/// <summary>
	/// Window in which HiResponse can award 3: opened when text 2040 is fetched, closed when 2041
	/// is fetched or when sequence 7's three seconds end.
	/// </summary>
	bool IsOmaeResponseTime = false;

	/// <summary>
	/// Stays true after any press outside the window, so a later in-window press leaves result at
	/// 0.
	/// </summary>
	bool AlreadyFalse = false;

	/// <summary>
	/// Set by sequence 9; from then on a pending bHi jumps to frame 3000 instead of 2075.
	/// </summary>
	bool NoMoreResponse = false;

	KyStateManager mState = new KyStateManager();

	protected override void Start()
	{
		base.Start ();

		for(int i = 1; i < 9; i++) {
			mHi[i] = KyUtil.FindSibling (this.gameObject, "hi" + i.ToString());
			KyUtil.SetVisibleWithChildren(mHi[i], false);
		}

		mRect1 = KyUtil.FindSibling (this.gameObject, "rect1");
		SpriteSimple c = mRect1.GetComponent<SpriteSimple> ();
		c.MainColor = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		c.UpdateAll ();

		mMessageGUIText0 = KyUtil.FindSibling (this.gameObject, "prefab/text_prefab0");
		mMessageGUIText1 = KyUtil.FindSibling (this.gameObject, "prefab/text_prefab1");

		KyUtil.SetVisibleWithChildren (mMessageGUIText0, true);
		KyUtil.SetVisibleWithChildren (mMessageGUIText1, true);

		mTextId = TextIdBase;

		mState.ChangeState (ReadyState);
	}

	protected override void UpdateCore()
	{
		mState.Execute ();
	}

	int ReadyState()
	{
		mElapsedTime += DeltaTime;
		if (mElapsedTime > 10.0f) {
			mElapsedTime = 0.0f;
			mState.ChangeState (StateCheckDir);
		}
		// A HiResponse before the dialogue starts still jumps to frame 2075 after 1.25 seconds.
		if (bHi)
		{
			if (mHiTime < 1.25f)
			{
				mHiTime += DeltaTime;
			}
			else
			{
				mHiTime = 0.0f;
				bHi = false;
				CommandManager.MoveFrame (2075, 1);
			}
		}
		return 0;
	}

	int StateCheckDir()
	{
		if (mState.Sequence == 0) {
			if(mTextId >= (TextIdBase + TextCount)) {
				mElapsedTime = 0.0f;
				mState.ChangeState (FinishGame);
			}
			mMessageText = KyText.GetText (mTextId++);
			if (mTextId == 2041) {
				IsOmaeResponseTime = true;
			}
			else if(mTextId == 2042) {
				IsOmaeResponseTime = false;
			}
			mCharIndex = 0;
			mElapsedTime = 0.0f;
			KyUtil.SetText(this.gameObject, "text_prefab0", "");
			KyUtil.SetText(this.gameObject, "text_prefab1", "");
			GUIText0 = "";
			GUIText1 = "";
			++mState.Sequence;
		} else if (mState.Sequence == 1) {
			if (mCharIndex < mMessageText.Length) {
				mElapsedTime += DeltaTime;
				if (mElapsedTime >= CharTimespan)
				{
					// The whole buffer is passed to SetText each time, one new character per
					// CharTimespan; with the default 1.0, a 12-character text takes about 12
					// seconds.
					KyUtil.SetText(this.gameObject, "text_prefab0", GUIText0 += mMessageText[mCharIndex]);
					++mCharIndex;
					SpriteTextCustom c = mMessageGUIText0.GetComponent<SpriteTextCustom> ();
					c.FontColor = Color.white;
					c.UpdateAll ();
					mElapsedTime = 0.0f;
					if(mCharIndex == mMessageText.Length) {
						// IsNextLine tests the already-incremented id, so only the texts it lists
						// get a second line; the others go straight to the wait in sequence 4.
						if(IsNextLine()) {
							++mState.Sequence;
						}
						else {
							mState.Sequence = 4;
						}
					}
				}
			}
		} else if (mState.Sequence == 2) {
			mMessageText = KyText.GetText (mTextId++);
			mCharIndex = 0;
			mElapsedTime = 0.0f;
			++mState.Sequence;
		} else if (mState.Sequence == 3) {
			if (mCharIndex < mMessageText.Length) {
				mElapsedTime += DeltaTime;
				if(mElapsedTime >= CharTimespan)
				{
					KyUtil.SetText(this.gameObject, "text_prefab1", GUIText1 += mMessageText[mCharIndex]);
					++mCharIndex;
					SpriteTextCustom c = mMessageGUIText1.GetComponent<SpriteTextCustom> ();
					c.FontColor = Color.white;
					c.UpdateAll ();
					mElapsedTime = 0.0f;
					if(mCharIndex == mMessageText.Length) {
						++mState.Sequence;
					}
				}
			}
		} else if (mState.Sequence == 4) {
			mElapsedTime += DeltaTime;
			if(mElapsedTime >= WaitTimespan) {
				//man의 text_id가 연속된 숫자라서 이 방법으로 우기기
				if(mTextId > 2006 && mTextId < 2039) { //1~32의 man word 
					// mTextId 2007 to 2038 means texts 2006 to 2037 were just shown, and each is
					// followed by a hi sprite in sequence 5.
					mElapsedTime = 0.0f;
					++mState.Sequence;
				}
				//omae answer 지시
				else if(mTextId == 2041) {
					mElapsedTime = 0.0f;
					mState.Sequence = 7;
				}
				//man word omae answer 출력
				else if(mTextId == 2043) {
					mElapsedTime = 0.0f;
					mState.Sequence = 8;
				}
				else {
					mState.Sequence = 0;
				}
			}
		} else if (mState.Sequence == 5) {
			// mElapsedTime is added after these checks, so the zero test holds only on the first
			// frame of sequence 5.
			if (mElapsedTime == 0.0f) {
				// After hi8 the counter wraps to 6, so later responses cycle hi6, hi7, hi8.
				if(mHiCount == 9)
					mHiCount = 6;
				KyUtil.SetVisibleWithChildren(mHi[mHiCount], true);
			} else if(mElapsedTime >= ResponseTimespan) {
				KyUtil.SetVisibleWithChildren(mHi[mHiCount++], false);
				mElapsedTime = 0.0f;
				++mState.Sequence;
			}

			mElapsedTime += DeltaTime;

		} else if (mState.Sequence == 6) {
			mElapsedTime += DeltaTime;
			if(mElapsedTime >= WaitTimespan) {
				mElapsedTime = 0.0f;
				mState.Sequence = 0;
			}
		} else if (mState.Sequence == 7) {
			// Three-second window after text 2040 during which HiResponse can award 3.
			mElapsedTime += DeltaTime;
			if(mElapsedTime >= 3.0f) {
				mElapsedTime = 0.0f;
				mState.Sequence = 0;
				IsOmaeResponseTime = false;
			}
		} else if (mState.Sequence == 8) {
			mElapsedTime += DeltaTime;
			if(mElapsedTime >= 5.0f) {
				mElapsedTime = 0.0f;
				++mState.Sequence;
			}
		} else if (mState.Sequence == 9) {
			if(mElapsedTime == 0.0f) {
				//Rect1 Fadein
				KyTweener tween = mRect1.AddComponent<KyTweener> ();
				tween.IgnoreZ = false;
				tween.AutoDestroy = true;
				tween.UseFlag = KyTweener.UseFlags.UseColor;
				tween.StartColor = new Color(1f, 1f, 1f, 0f);
				tween.EndColor = new Color(1f, 1f, 1f, 1f);
				tween.Duration = 1.0f;
				tween.UseScriptTime = true;
			}
			mElapsedTime += DeltaTime;
			if (mElapsedTime >= WaitTimespan) {
				CommandManager.MoveFrame (3000, 1);
				NoMoreResponse = true;
				mElapsedTime = 0.0f;
				mState.Sequence = 0;
			}
		}
		// Same 1.25-second delay as ReadyState, but the target frame depends on whether sequence 9
		// has run.
		if (bHi)
		{
			if (mHiTime < 1.25f)
			{
				mHiTime += DeltaTime;
			}
			else
			{
				mHiTime = 0.0f;
				bHi = false;
				if(NoMoreResponse)
					CommandManager.MoveFrame (3000, 1);
				else
					CommandManager.MoveFrame (2075, 1);
			}
		}
		return 0;
	}

	bool IsNextLine()
	{
		// True after texts 2000, 2002, 2004, 2037, 2041 and 2043, whose following text is shown on
		// the second line.
		if (mTextId == 2001 || mTextId == 2003 || mTextId == 2005 || mTextId == 2038 || mTextId == 2042 || mTextId == 2044)
			return true;
		return false;
	}

	int FinishGame()
	{
		mElapsedTime += DeltaTime;
		// Two seconds after the last text, the scene jumps to frame 100000.
		if (mElapsedTime >= 2.0f) {
			CommandManager.MoveFrame (100000, 1);
		}
		return 0;
	}

	public void HiResponse()
	{
		bHi = true;
		// A press outside the window sets result to 0 and AlreadyFalse; a later in-window press
		// then leaves it at 0, while an in-window press with no earlier miss sets 3.
		if(!IsOmaeResponseTime) {
			AlreadyFalse = true;
			CommandManager.SetVariable ("result", 0.0f);
		} else if(IsOmaeResponseTime && !AlreadyFalse) {
			CommandManager.SetVariable ("result", 3.0f);
		}
	}
}
