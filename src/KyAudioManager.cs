using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sound manager (one a game, reached through Instance). Its AudioSources live on its own object:
/// AudioElements 0 and 1 are the looping tracks of the stage scripts, element 2 plays what Play asks for,
/// and PlayOneShot adds a source a clip that goes when the clip ends. Clips load by name from "Sounds/".
/// </summary>
public class KyAudioManager : MonoBehaviour
{
	private static KyAudioManager sInstance = null;

	private KyAudioElement[] mElements;
	private List<AudioSource> mOneShots = new List<AudioSource>();
	private float mMasterVolume = 1;

	public static KyAudioManager Instance
	{
		get { return sInstance; }
	}

	public KyAudioElement[] AudioElements
	{
		get { return mElements; }
	}

	public float MasterVolume
	{
		get { return mMasterVolume; }
		set
		{
			mMasterVolume = value;
			foreach (KyAudioElement element in mElements)
			{
				element.Update(0);
			}
		}
	}

	void Awake()
	{
		sInstance = this;
		mElements = new KyAudioElement[] { new KyAudioElement(this), new KyAudioElement(this), new KyAudioElement(this) };
	}

	void Update()
	{
		foreach (KyAudioElement element in mElements)
		{
			element.Update(Time.deltaTime);
		}
		foreach (AudioSource source in mOneShots.ToArray())
		{
			if (source == null || !source.isPlaying)
			{
				mOneShots.Remove(source);
				Destroy(source);
			}
		}
	}

	public AudioClip LoadClip(string name)
	{
		return (AudioClip)Resources.Load("Sounds/" + name, typeof(AudioClip));
	}

	public void PlayOneShot(string name)
	{
		PlayOneShot(name, 1, 1);
	}

	public void PlayOneShot(string name, float volume, float pitch)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = LoadClip(name);
		source.volume = volume * mMasterVolume;
		source.pitch = pitch;
		source.Play();
		mOneShots.Add(source);
	}

	public void Play(string name, bool loop)
	{
		Play(name, loop, 1, 1, 0);
	}

	public void Play(string name, bool loop, float volume, float pitch, float fadeTime)
	{
		mElements[2].Play(name, loop, volume, pitch, fadeTime);
	}

	/// <summary>
	/// Stops every track at once.
	/// </summary>
	public void Stop()
	{
		Stop(0);
	}

	/// <summary>
	/// Fades every track out over fadeTime seconds.
	/// </summary>
	public void Stop(float fadeTime)
	{
		foreach (KyAudioElement element in mElements)
		{
			element.Stop(fadeTime);
		}
	}

	/// <summary>
	/// Stops every track and every one-shot sound at once.
	/// </summary>
	public void StopAll()
	{
		Stop(0);
		foreach (AudioSource source in mOneShots)
		{
			if (source != null)
			{
				source.Stop();
			}
		}
	}
}
