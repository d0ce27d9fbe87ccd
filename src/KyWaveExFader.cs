using UnityEngine;

/// <summary>
/// The wave stage's own fader: Fade turns the colour of its object (its SpriteSimple, or else its
/// renderer's material) from one colour to another over the given seconds of real time.
/// </summary>
public class KyWaveExFader : MonoBehaviour
{
	private Color mFrom;
	private Color mTo;
	private float mDuration = 0;
	private float mElapsedTime = 0;
	private bool mRunning = false;

	/// <summary>
	/// True until the fade reaches its last colour.
	/// </summary>
	public bool FadeRunning
	{
		get { return mRunning; }
	}

	public void Fade(Color from, Color to, float duration)
	{
		mFrom = from;
		mTo = to;
		mDuration = duration;
		mElapsedTime = 0;
		mRunning = true;
		SpriteUtil.SetColor(gameObject, from);
	}

	void Update()
	{
		if (!mRunning)
		{
			return;
		}
		mElapsedTime += Time.deltaTime;
		float rate = mDuration > 0 ? Mathf.Clamp01(mElapsedTime / mDuration) : 1;
		SpriteUtil.SetColor(gameObject, Color.Lerp(mFrom, mTo, rate));
		mRunning = rate < 1;
	}
}
