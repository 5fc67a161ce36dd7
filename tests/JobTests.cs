// One test a thing the game does, through the scene that the example builds.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Touch = TouchArea.TouchType;

/// <summary>
/// Each fact drives the scene with Do command strings and then checks the current clip, the gui
/// flags or the Scene.Status text, so every expected value below is what the game shows after that
/// exact input sequence.
/// </summary>
public class JobTests : SceneTest
{
	[Fact]
	public void Start_PlaysTheStartClipThenLoopsIdle()
	{
		Do("wait 0.5");
		Assert.Equal(AnimType.ARRIVAL, Clip);
		Assert.True(sprite.animClips.All(c => c.unlocked));
		// By 3.5 seconds the start clip has ended and the loop has switched to IDLE.
		Do("wait 3");
		Assert.Equal(AnimType.IDLE, Clip);
	}

	[Fact]
	public void Sleep_ComesAfterFiveToFifteenSecondsOfIdle_AndATapWakesUp()
	{
		// At 5.9 seconds, sleep must not have started yet; the loop then steps one frame at a
		// time, so the clip change is caught on the frame it happens.
		Do("wait 5.9");
		Assert.Equal(AnimType.IDLE, Clip);
		while (Clip == AnimType.IDLE)
			Player.Frame();
		Assert.Equal(AnimType.GETSLEEPY, Clip);
		// The 16.1 bound caps how long idle may last before GETSLEEPY.
		Assert.True(Time.time < 16.1f);
		Do("wait 3");
		Assert.Equal(AnimType.IDLESLEEPY, Clip);
		// Pressing and releasing at 100,100 ends the sleepy loop through OUTSLEEPY, which lasts
		// under 1.1 seconds.
		Do("down 100 100", "up");
		Assert.Equal(AnimType.OUTSLEEPY, Clip);
		Do("wait 1.1");
		Assert.Equal(AnimType.IDLE, Clip);
	}

	[Fact]
	public void Touch_EachGesturePlaysItsAreasClip()
	{
		// Areas are found by position: a tap at 320,850 hits the head, a press at 320,500 hits the
		// belly, and holding 320,700 for 2 seconds hides the head.
		Do("wait 3", "down 320 850", "up");
		Assert.Equal(AnimType.HITHEAD, Clip);
		Assert.Equal(Touch.SIMPLE_UP, sprite.touchManager.getCurrentTouch());
		// After 1.1 seconds the first HITHEAD has ended, so a second tap must replay it.
		Do("wait 1.1", "down 320 850", "up");
		Assert.Equal(AnimType.HITHEAD, Clip);
		// HITBELLY starts on the press alone, with no release.
		Do("down 320 500");
		Assert.Equal(AnimType.HITBELLY, Clip);
		Do("up", "down 320 700", "wait 2");
		Assert.Equal(AnimType.HIDEHEAD, Clip);
		Do("up", "wait 1.1");
		Assert.Equal(AnimType.IDLE, Clip);
		// A press at 100,400 held for 1 second and dragged to 100,520 counts as a stroke; the next
		// two horizontal drags at y 150 go in opposite directions and give different clips.
		Do("down 100 400", "wait 1", "move 100 520");
		Assert.Equal(AnimType.SHAKEWINGRIGHT, Clip);
		Assert.Equal(Touch.STROKES, sprite.touchManager.getCurrentTouch());
		Do("up", "down 100 150", "move 250 150");
		Assert.Equal(AnimType.LIFTLEFTFOOT, Clip);
		Do("up", "down 500 150", "move 350 150");
		Assert.Equal(AnimType.JUMP, Clip);
	}

	[Fact]
	public void Shake_LoopsUntilACalmSecond_AndWhileLockedOpensThePowersMenuOnce()
	{
		Do("wait 3", "shake");
		Assert.Equal(AnimType.SHAKEWINGS, Clip);
		// A second shake inside 0.9 seconds keeps SHAKEWINGS going, and 1.5 quiet seconds bring
		// back IDLE.
		Do("wait 0.9", "shake", "wait 0.9");
		Assert.Equal(AnimType.SHAKEWINGS, Clip);
		Do("wait 1.5");
		Assert.Equal(AnimType.IDLE, Clip);
		// With shake locked, two shakes 0.5 seconds apart open the powers menu, and the clip stays
		// IDLE.
		sprite.shakeUnlocked = false;
		Do("shake", "wait 0.5", "shake");
		Assert.True(gui.powersEnabled);
		Assert.Equal(AnimType.IDLE, Clip);
	}

	[Fact]
	public void TurnOver_PlaysTheFlipClip_AndWhileLockedOpensThePowersMenu()
	{
		Do("wait 3", "turn PortraitUpsideDown");
		Assert.Equal(AnimType.FALL, Clip);
		Do("turn Portrait", "wait 1.1");
		Assert.Equal(AnimType.IDLE, Clip);
		sprite.returnUnlocked = false;
		// With turning locked, the flip opens the powers menu on its Special panel.
		Do("turn PortraitUpsideDown", "wait 1.1");
		Assert.True(gui.powersEnabled);
		Assert.Contains("panels=[Powers Special]", Scene.Status());
	}

	[Fact]
	public void Blow_PlaysTheBlowClip_AndAToneDoesNot()
	{
		// The blow has to report a pitch of 0 Hz.
		Do("wait 3", "mic " + Blow(), "wait 1");
		Assert.Equal(AnimType.SPECIAL, Clip);
		Assert.EndsWith("Pitch: 0 Hz", Find<GUIText>().text);
		Do("wait 3", "mic " + Tone(), "wait 1");
		Assert.Equal(AnimType.IDLE, Clip);
		// Newlines are replaced so that one regex can read RMS, dB and pitch together; a tone must
		// read between 440 and 449 Hz.
		Assert.Matches(@"RMS: 0\.\d\d \(\d+\.\d dB\) Pitch: 44\d Hz", Find<GUIText>().text.Replace("\n", " "));
	}

	[Fact]
	public void Speak_RecordsThenPlaysItBackWhileTalking_AndWhileLockedOpensThePowersMenu()
	{
		// With a tone on the microphone, MicOn shows SHOUTBELLY while it records.
		Do("wait 3", "mic " + Tone(), "click MicOn");
		Assert.Equal(AnimType.SHOUTBELLY, Clip);
		Assert.Contains("mic=on", Scene.Status());
		// After 17.5 seconds the recording is played back as a 15-second clip, to one decimal
		// place, while phoneme clips play.
		Do("wait 17.5");
		Assert.True(sprite.getCurrentClip().isPhonem);
		AudioSource playback = Find<RecorderManager>().audio;
		Assert.True(playback.isPlaying);
		Assert.Equal(15f, playback.clip.length, 1);
		Do("wait 13");
		Assert.Equal(AnimType.IDLE, Clip);
		Assert.Contains("mic=off", Scene.Status());
		// MicOff after 2 seconds stops the recording early, so the playback clip is 2 seconds
		// long.
		Do("click MicOn", "wait 2", "click MicOff", "wait 0.1");
		Assert.True(playback.isPlaying);
		Assert.Equal(2f, playback.clip.length, 1);
		// With the microphone locked, MicOn opens the powers menu on its Special panel.
		sprite.microUnlocked = false;
		Do("wait 3", "click MicOn");
		Assert.True(gui.powersEnabled && gui.PowersSpecialEnabled);
	}

	[Fact]
	public void PowersMenu_OpensScrollsAndCloses_AndIgnoresTheMicrophone()
	{
		// The menu opens on Objects, and MicOn is ignored while it is open.
		Do("wait 3", "click OpenPowers", "wait 1.1");
		Assert.Contains("panels=[Powers Objects]", Scene.Status());
		Do("click MicOn");
		Assert.Contains("mic=off", Scene.Status());
		Do("click ScrollRight", "wait 1.1");
		Assert.True(gui.PowersSpecialEnabled && !gui.PowersObjectsEnabled);
		Assert.Contains("panels=[Powers Special]", Scene.Status());
		Do("click ScrollLeft", "wait 1.1");
		Assert.True(gui.PowersObjectsEnabled && !gui.PowersSpecialEnabled);
		Assert.Contains("panels=[Powers Objects]", Scene.Status());
		Do("click ClosePowers", "wait 1.1");
		Assert.Contains("panels=[]", Scene.Status());
		Assert.False(gui.PowersObjectsEnabled || gui.PowersSpecialEnabled);
	}

	[Fact]
	public void Infos_OpensAndHides_NeverWithThePowersMenu()
	{
		Do("wait 3", "click OpenInfos", "click OpenPowers", "wait 1.1");
		Assert.Contains("panels=[Infos]", Scene.Status());
		Do("click HideInfos", "wait 1.1");
		Assert.Contains("panels=[]", Scene.Status());
		Do("click OpenPowers", "click OpenInfos", "wait 1.1");
		Assert.Contains("panels=[Powers Objects]", Scene.Status());
	}

	[Fact]
	public void BottomDocklet_GoesUpWithAPancarteAndDown()
	{
		sprite.idleClips = new[] { AnimType.IDLE, AnimType.IDLESLEEPY };
		// Raising the docklet brings its tween to y 0 and shows one of three pancartes; lowering
		// it returns to y -100 with no pancarte.
		Do("wait 3", "click DockletUp", "wait 1.1");
		Assert.Matches("pancarte=Carton_(Cancan|Gorille|Tyrolien) ", Scene.Status());
		Assert.Contains("movie: clips/IDLE.ogv", Printed("wait 1.1"));
		Assert.Equal(0f, gui.botDockletTween.transform.localPosition.y);
		Do("click DockletDown", "wait 1.1");
		Assert.Contains("pancarte=-", Scene.Status());
		Assert.Equal(-100f, gui.botDockletTween.transform.localPosition.y);
	}

	[Fact]
	public void Pins_PlayTheSpecialClipAndOpenThePage()
	{
		// PinSpecial needs the shake flag: with it locked, the pin opens the powers menu instead.
		Do("wait 3", "click PinSpecial");
		Assert.Equal(AnimType.SPECIAL, Clip);
		Assert.Contains("open: https://facebook.com/examplestudio", Printed("click PinPage"));
		sprite.shakeUnlocked = false;
		Do("click PinSpecial");
		Assert.True(gui.powersEnabled);
	}

	[Fact]
	public void Unlocks_EachCallUnlocksItsClipsAndFlags()
	{
		Do("wait 3");
		// Each row gives the unlock call, the indices of the clips it must unlock as a
		// space-separated list, and the flags it must set.
		var calls = new (string call, string clips, string flags)[]
		{
			("unlockBabe", "5 9 15", ""), ("unlockGays", "12", ""), ("unlockFan", "5 9 15", ""), ("unlockDumbell", "13", ""),
			("unlockMicro", "14", "micro"), ("unlockPancarte", "15", "pancarte"), ("unlockShake", "5", "shake"),
			("unlockReturn", "", "return"), ("unlockObject", "5 9 12 13 15", "shake"), ("unlockSpecial", "5 14 15", "micro pancarte shake return")
		};
		foreach (var c in calls)
		{
			// Every clip and flag is cleared first, so only that call's unlocks are seen; for
			// example, unlockMicro must leave exactly clip 14 and the micro flag set.
			foreach (SpriteManager.AnimClip clip in sprite.animClips)
				clip.unlocked = false;
			sprite.microUnlocked = sprite.pancarteUnlocked = sprite.shakeUnlocked = sprite.returnUnlocked = false;
			Scene.Buttons[c.call].SendMessage("OnClick");
			// Clips 0 to 20 are checked, so any extra unlock inside that range changes the joined
			// string.
			Assert.Equal(c.clips, string.Join(" ", Enumerable.Range(0, 21).Where(i => sprite.animClips[i].unlocked)));
			var flags = new[] { ("micro", sprite.microUnlocked), ("pancarte", sprite.pancarteUnlocked), ("shake", sprite.shakeUnlocked), ("return", sprite.returnUnlocked) };
			// Flags are joined in the fixed order micro, pancarte, shake, return; unlockSpecial
			// must produce all four.
			Assert.Equal(c.flags, string.Join(" ", flags.Where(f => f.Item2).Select(f => f.Item1)));
		}
	}

	[Fact]
	public void Purchases_RecordWhatWasAsked_OnTheScenesInAppManager()
	{
		InAppManager inApp = GameObject.Find("InAppManager").GetComponent<InAppManager>();
		// The object found in the scene must be the static instance.
		Assert.Same(inApp, InAppManager.instance);
		Do("wait 1", "click OpenPowers", "click BuyObjects");
		Assert.Equal(enumInApp.objets, inApp.inAppToUnlock);
		Scene.Buttons["BuySpecial"].SendMessage("OnClick");
		Assert.Equal(enumInApp.special, inApp.inAppToUnlock);
		// After a reset, the instance sits on an object named with a space.
		Player.Reset();
		Assert.Equal("InApp Manager", InAppManager.instance.gameObject.name);
	}

	[Fact]
	public void Like_OpensThePage_ThenUnlocksSavesAndOpensThePowersMenu()
	{
		Do("wait 3");
		// Clip 12 is locked first, so the delayed unlock from Like can be seen.
		sprite.animClips[12].unlocked = false;
		Assert.Contains("open: https://facebook.com/bradetec", Printed("click Like"));
		// Nothing unlocks at 4.9 seconds, but by 5.1 seconds the clip, the powers menu and the
		// saved specialUnlock tag are all set.
		Do("wait 4.9");
		Assert.False(sprite.animClips[12].unlocked || gui.powersEnabled);
		Do("wait 0.2");
		Assert.True(sprite.animClips[12].unlocked && gui.powersEnabled);
		Assert.True(ES2.Load<bool>(Path.Combine(data, "splz.txt") + "?tag=specialUnlock"));
	}

	[Fact]
	public void ListenAndRepeat_RecordsALoudSoundAndPlaysItBackAfterQuietFrames()
	{
		var microphone = Find<MicrophoneManager>();
		Do("wait 3", "click ListenRepeat");
		Assert.True(microphone.isMicEnabled());
		Assert.Equal(AnimType.SHOUTBELLY, Clip);
		Do("mic " + Tone(), "wait 0.5");
		// Private fields are read through Get, because recording and playback state are not
		// exposed.
		Assert.True(Get<bool>(microphone, "startRecord"));
		AudioSource playback = Get<AudioSource>(microphone, "playAudioSource");
		// Playback is still silent 3 seconds after the tone starts, begins within the next 0.5
		// seconds, and ends within 3.5 more.
		Do("wait 2.5");
		Assert.False(playback.isPlaying);
		Do("wait 0.5");
		Assert.True(playback.isPlaying);
		Do("wait 3.5");
		Assert.False(playback.isPlaying || Get<bool>(microphone, "startRecord"));
		Assert.True(Get<AudioSource>(microphone, "audioSource").isPlaying);
		Do("click ListenRepeat", "wait 0.1");
		Assert.False(microphone.isMicEnabled());
		Assert.Equal(AnimType.IDLE, Clip);
		Assert.False(Microphone.IsRecording(string.Empty));
	}

	[Fact]
	public void RecorderScene_RecordsEighteenSecondsAndCopiesTheSamples()
	{
		// Rebuilding with true gives the recorder scene, labelled Recording.
		Scene.Build(data, true);
		Do("wait 0.5");
		Assert.Equal(new[] { "Recording" }, Player.Labels);
		var recorder = Find<MicrophoneRecorder>();
		// At 17.9 seconds the recording is not done; by 18.1 seconds it has ended.
		Do("wait 17.4");
		Assert.False(Get<bool>(recorder, "isRecorded"));
		Assert.Contains("microphone: ended", Printed("wait 0.2"));
		Assert.True(Get<bool>(recorder, "isRecorded"));
		// At 44100 samples a second, the position must be between 789390 and 798210 samples.
		Assert.InRange(Get<int>(recorder, "pos"), 17.9 * 44100, 18.1 * 44100);
		Assert.False(Microphone.IsRecording(null));
	}

	[Fact]
	public void KeyA_StartsTalking_AndDuringListeningThePhonemesFollow()
	{
		// Pressing A while the microphone is on starts talking in SINGBELLY, and phoneme clips
		// follow within 2 seconds.
		Do("wait 3", "click MicOn", "wait 1.5", "key A");
		Assert.True(Get<bool>(sprite, "hasStartedTalking"));
		Assert.Equal(AnimType.SINGBELLY, Clip);
		Do("wait 2");
		Assert.True(sprite.getCurrentClip().isPhonem);
	}

	[Fact]
	public void MovieDecode_IssuesOneEventAFrameWhileEnabled()
	{
		Do("wait 1");
		// One second of waiting must add 60 to GL.issued while the movie manager is enabled, and
		// nothing once it is disabled.
		int before = GL.issued;
		Do("wait 1");
		Assert.Equal(60, GL.issued - before);
		Find<MMT.MobileMovieManager>().enabled = false;
		before = GL.issued;
		Do("wait 1");
		Assert.Equal(0, GL.issued - before);
	}
}
