/*
 * Runs sound commands through a fresh stage and checks each track's clip, looping, volume and
 * playing state as time advances. Each test sets the manager's command list after NewStage, then
 * steps time, because the commands are read as frames pass.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace KyGame.Tests;

public class AudioTests : StageTest
{
	static KyAudioElement Track(int i) { return KyAudioManager.Instance.AudioElements[i]; }

	static KyCommandBeginSound Loop(int track, string name)
	{
		// A looping begin-sound at volume 0.8 with a half-second fade. The fade-in assertions
		// below therefore expect 0.8 once half a second has passed.
		return new KyCommandBeginSound { Track = track, SoundName = name, Looping = true, Volume = 0.8f, Pitch = 1, FadeTime = 0.5f };
	}

	[Fact]
	public void SoundCommandsLoopOnTheTwoTracksAndPlayOneShotsOnAnyTrack()
	{
		NewStage();
		Manager.Commands = new KyCommand[] {
			Loop(0, "bgm_a"), Loop(1, "se_b"), Loop(2, "se_c"),
			new KyCommandBeginSound { Track = 5, SoundName = "se_d", Volume = 1, Pitch = 1 },
		};
		Frames(1);

		Assert.Equal("bgm_a", Track(0).Source.clip.name);
		Assert.True(Track(0).Source.loop);
		Assert.Equal("se_b", Track(1).Source.clip.name);
		// The loop on track 2 is ignored entirely: track 2 stays silent and no source holds se_c.
		// The track-5 one-shot shows up among the manager's AudioSource components instead.
		Assert.False(Track(2).IsPlaying);
		AudioSource[] sources = KyAudioManager.Instance.GetComponents<AudioSource>();
		Assert.Single(sources, s => s.clip.name == "se_d" && s.isPlaying);
		Assert.DoesNotContain(sources, s => s.clip.name == "se_c");

		// A quarter second into the 0.5 s fade, the volume sits near half of 0.8, hence the
		// 0.3-0.5 range.
		Seconds(0.25f);
		Assert.InRange(Track(0).Source.volume, 0.3f, 0.5f);
		Seconds(0.25f);
		Assert.Equal(0.8f, Track(0).Source.volume, 3);
	}

	[Fact]
	public void EndSoundFadesAllTracksOneTrackOrNone()
	{
		NewStage();
		Manager.Commands = new KyCommand[] {
			Loop(0, "a"), Loop(1, "b"),
			new KyCommandFrame { Count = 60 },
			new KyCommandEndSound { Track = 2, FadeTime = 0 },
			new KyCommandEndSound { Track = 1, FadeTime = 0 },
			new KyCommandFrame { Count = 70 },
			new KyCommandEndSound { Track = -1, FadeTime = 1 },
		};
		KyAudioManager.Instance.Play("se_c", true);
		Seconds(1.05f);
		Assert.True(Track(0).IsPlaying);
		Assert.False(Track(1).IsPlaying);
		Assert.True(Track(2).IsPlaying);

		Seconds(0.5f);
		Assert.True(Track(0).IsPlaying);
		Assert.InRange(Track(2).Source.volume, 0.3f, 0.7f);
		Seconds(0.7f);
		Assert.False(Track(0).IsPlaying);
		Assert.False(Track(2).IsPlaying);
	}

	[Fact]
	public void HaltStopsAllSoundUnlessToldToContinue()
	{
		NewStage();
		Manager.Commands = new KyCommand[] { Loop(0, "a"), new KyCommandHalt { Result = 1, ContinueSound = true } };
		Seconds(2);
		Assert.True(Track(0).IsPlaying);

		// Reset before the second stage, so the first stage's tracks cannot carry over.
		Engine.Reset();
		NewStage();
		Manager.Commands = new KyCommand[] { Loop(0, "a"), new KyCommandHalt { Result = 1 } };
		Seconds(0.5f);
		Assert.True(Track(0).IsPlaying);
		Seconds(0.6f);
		Assert.False(Track(0).IsPlaying);
	}
}
