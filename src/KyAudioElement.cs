using UnityEngine;

/// <summary>
/// One audio track of the KyAudioManager: plays a clip by name, fading in and out over real time.
/// </summary>
public class KyAudioElement
{
	private KyAudioManager mManager;
	private AudioSource mSource;
	private float mVolume = 1;		// the volume asked for, before the master volume
	private float mFadeFrom = 0;
	private float mFadeTo = 0;
	private float mFadeTime = 0;
	private float mFadeElapsed = 0;
	private bool mStopAfterFade = false;

	public KyAudioElement(KyAudioManager manager)
	{
		mManager = manager;
	}

	/// <summary>
	/// The source that plays this track (on the manager's object), made again if it was destroyed.
	/// </summary>
	public AudioSource Source
	{
		get
		{
			if (mSource == null)
			{
				mSource = mManager.gameObject.AddComponent<AudioSource>();
			}
			return mSource;
		}
	}

	public bool IsPlaying
	{
		get { return mSource != null && mSource.isPlaying; }
	}

	/// <summary>
	/// Plays the clip, fading in to volume over fadeTime seconds (0: at once).
	/// </summary>
	public void Play(string name, bool loop, float volume, float pitch, float fadeTime)
	{
		AudioSource source = Source;
		source.clip = mManager.LoadClip(name);
		source.loop = loop;
		source.pitch = pitch;
		source.Play();
		mVolume = volume;
		mStopAfterFade = false;
		StartFade(fadeTime > 0 ? 0 : 1, 1, fadeTime);
	}

	/// <summary>
	/// Fades out over fadeTime seconds (0: at once), then stops.
	/// </summary>
	public void Stop(float fadeTime)
	{
		if (!IsPlaying)
		{
			return;
		}
		mStopAfterFade = true;
		StartFade(CurrentLevel, 0, fadeTime);
	}

	private float CurrentLevel
	{
		get { return mFadeTime > 0 ? Mathf.Lerp(mFadeFrom, mFadeTo, mFadeElapsed / mFadeTime) : mFadeTo; }
	}

	private void StartFade(float from, float to, float time)
	{
		mFadeFrom = from;
		mFadeTo = to;
		mFadeTime = time;
		mFadeElapsed = 0;
		Update(0);
	}

	/// <summary>
	/// Steps the fade; called by the manager every frame.
	/// </summary>
	public void Update(float deltaTime)
	{
		if (mSource == null)
		{
			return;
		}
		mFadeElapsed += deltaTime;
		float level = CurrentLevel;
		mSource.volume = mVolume * level * mManager.MasterVolume;
		if (mStopAfterFade && mFadeElapsed >= mFadeTime)
		{
			mStopAfterFade = false;
			mSource.Stop();
		}
	}
}
