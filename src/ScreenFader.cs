using UnityEngine;

/// <summary>
/// The full-screen fader of the menu scenes (one a game, reached through Main): FadeIn clears the black
/// cover and FadeOut brings it back over FadeTime seconds of real time; FadeRunning is true meanwhile.
/// </summary>
public class ScreenFader : MonoBehaviour
{
	private static ScreenFader sMain = null;

	public float FadeTime = 0.5f;

	private float mAlpha = 1;
	private float mTarget = 1;

	public static ScreenFader Main
	{
		get { return sMain; }
	}

	public bool FadeRunning
	{
		get { return mAlpha != mTarget; }
	}

	void Awake()
	{
		sMain = this;
	}

	public void FadeIn()
	{
		mTarget = 0;
	}

	public void FadeOut()
	{
		mTarget = 1;
	}

	void Update()
	{
		float step = FadeTime > 0 ? Time.deltaTime / FadeTime : 1;
		mAlpha = mAlpha < mTarget ? Mathf.Min(mAlpha + step, mTarget) : Mathf.Max(mAlpha - step, mTarget);
		if (renderer != null)
		{
			renderer.material.color = new Color(0, 0, 0, mAlpha);
		}
	}
}
