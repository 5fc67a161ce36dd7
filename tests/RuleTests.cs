// The rules and branches that the jobs rest on.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Covers the edge cases behind the jobs: touches and locked clips that must not play, how loop
/// counts and queued clips end, and recordings that run long or cannot be saved.
/// </summary>
public class RuleTests : SceneTest
{
	/// <summary>
	/// A press held 0.5 s plays nothing, and with the powers menu open neither the head point nor
	/// the belly point plays.
	/// </summary>
	[Fact]
	public void Touch_ASlowTapAndTouchesUnderAMenuPlayNothing()
	{
		Do("wait 3", "down 320 850", "wait 0.5", "up");
		Assert.Equal(AnimType.IDLE, Clip);
		Do("click OpenPowers", "down 320 850", "up", "down 320 500", "up");
		Assert.Equal(AnimType.IDLE, Clip);
	}

	/// <summary>
	/// Locking clip 11, the head tap's clip, opens the objects page. Locking clip 14 stops the
	/// leftward drag from playing JUMP and opens the special page.
	/// </summary>
	[Fact]
	public void LockedClip_OpensThePowersMenu_ASpecialOneOnTheSpecialPage()
	{
		Do("wait 3");
		sprite.animClips[11].unlocked = false;
		Do("down 320 850", "up", "wait 1.1");
		Assert.Equal(AnimType.IDLE, Clip);
		Assert.Contains("panels=[Powers Objects]", Scene.Status());
		Do("click ClosePowers", "wait 1.1");
		sprite.animClips[14].unlocked = false;
		Do("down 500 150", "move 350 150", "up", "wait 1.1");
		Assert.NotEqual(AnimType.JUMP, Clip);
		Assert.Contains("panels=[Powers Special]", Scene.Status());
	}

	/// <summary>
	/// With nbLoop 3 and resetCount off, HITHEAD still plays at 2.5 s and is idle by 3.5 s. With
	/// resetCount on, it still plays 5 s after the tap.
	/// </summary>
	[Fact]
	public void FollowOn_NLoopsAreCountedOnlyWithoutResetCount()
	{
		SpriteManager.AnimClip head = sprite.animClips[11];
		head.nbLoop = 3;
		head.resetCount = false;
		Do("wait 3", "down 320 850", "up", "wait 2.5");
		Assert.Equal(AnimType.HITHEAD, Clip);
		Do("wait 1");
		Assert.Equal(AnimType.IDLE, Clip);
		head.resetCount = true;
		Do("down 320 850", "up", "wait 5");
		Assert.Equal(AnimType.HITHEAD, Clip);
	}

	/// <summary>
	/// blow sent at 0.5 s does not play at once: idle shows at 1.5 s and SPECIAL only at 2.5 s.
	/// </summary>
	[Fact]
	public void FollowOn_AQueuedClipPlaysWhenIdleEnds()
	{
		Do("wait 0.5");
		sprite.SendMessage("blow");
		Do("wait 1");
		Assert.Equal(AnimType.IDLE, Clip);
		Do("wait 1");
		Assert.Equal(AnimType.SPECIAL, Clip);
	}

	/// <summary>
	/// Only HITBELLY is refused while HITHEAD plays; HITSCREEN at 560 500 still interrupts it.
	/// </summary>
	[Fact]
	public void Interrupt_IsRefusedToTheListedClipsOnly()
	{
		sprite.animClips[11].unauthorizedInterruptAnims = new[] { AnimType.HITBELLY };
		Do("wait 3", "down 320 850", "up", "down 320 500", "up");
		Assert.Equal(AnimType.HITHEAD, Clip);
		Do("down 560 500", "up");
		Assert.Equal(AnimType.HITSCREEN, Clip);
	}

	/// <summary>
	/// With a 32 s tone, playback has not started 29.5 s in but has by 30.5 s.
	/// </summary>
	[Fact]
	public void ListenAndRepeat_StopsARecordingAfterThirtySecondsOfSound()
	{
		var microphone = Find<MicrophoneManager>();
		Do("wait 1", "click ListenRepeat", "mic " + Tone(32), "wait 29.5");
		AudioSource playback = Get<AudioSource>(microphone, "playAudioSource");
		Assert.False(playback.isPlaying);
		Do("wait 1");
		Assert.True(playback.isPlaying);
	}

	/// <summary>
	/// persistentDataPath names a plain file rather than a folder, so 17 s after MicOn the clip
	/// stays SINGBELLY and nothing plays back.
	/// </summary>
	[Fact]
	public void Recorder_WhenTheFileCannotBePrepared_RecordsNothing()
	{
		string notAFolder = Path.Combine(data, "file");
		File.WriteAllText(notAFolder, "");
		Application.persistentDataPath = notAFolder;
		Do("wait 3", "click MicOn", "wait 17");
		Assert.Equal(AnimType.SINGBELLY, Clip);
		Assert.False(Find<RecorderManager>().audio.isPlaying);
	}
}
