// Stand-in for the Unity engine (not Unity's code): audio plays nothing, but a source keeps its clip, volume,
// pitch, loop, time and playing state as a player would.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Length in seconds; a blank placeholder clip lasts one second.</summary>
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public float time;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			time = 0;
			isPlaying = clip != null;
		}

		public void Stop()
		{
			isPlaying = false;
			time = 0;
		}

		void Update()
		{
			if (!isPlaying) return;
			time += Time.deltaTime * pitch;
			if (time < clip.length) return;
			if (loop) time %= clip.length;
			else Stop();
		}
	}
}
