// The host's scene: the objects that the scripts find by name and type, with the fields that a Unity
// scene sets in the inspector, and the commands that stand for the player's input. The example program
// and the tests build it here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Touch = TouchArea.TouchType;

/// <summary>
/// Build calls Player.Reset, empties Buttons, then creates each GameObject, adds its components and
/// wires the fields between them; with recorder it stops after the camera and the
/// MicrophoneRecorder. Do turns one text command into Input, Microphone or click state, advances
/// the game by one Player.Frame (or by Player.Run for wait) and answers with Status. Status looks
/// the GUIController, SpriteManager and GUIText up by type, so it reports whatever the last Build
/// made and leaves out what that build lacks. Build fills Buttons, and the click and buttons
/// commands read it.
/// </summary>
public static class Scene
{
	/// <summary>The buttons by name, for the click command.</summary>
	public static readonly Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

	/// <summary>Builds the game's scene, or with recorder the MicrophoneRecorder scene; saves go to dataPath.</summary>
	public static void Build(string dataPath, bool recorder = false)
	{
		Player.Reset();
		// Buttons is static and Button() assigns by name, so without this a second Build, as the
		// tests run, would leave the old scene's buttons clickable.
		Buttons.Clear();
		Application.persistentDataPath = dataPath;
		Obj("Main Camera").AddComponent<Camera>();
		if (recorder)
		{
			Obj("MicrophoneRecorder").AddComponent<MicrophoneRecorder>();
			// The recorder scene has no GUIController, SpriteManager or buttons: Status then gives
			// only the time and texts, and every click answers that no button is on screen.
			return;
		}

		GUIController gui = Obj("[GUI-MANAGER] - GUIController").AddComponent<GUIController>();
		GameObject manager = Obj("[MANAGER]SpriteManager");
		SpriteManager sprite = gui.spriteManager = manager.AddComponent<SpriteManager>();
		MMT.MobileMovieTexture movie = manager.AddComponent<MMT.MobileMovieTexture>();
		movie.Path = "clips/ARRIVAL.ogv";
		movie.PlayAutomatically = true;
		manager.AddComponent<AudioSource>();

		// One clip for each AnimType but NONE and VOID, in AnimType order; those that the unlock
		// methods name start locked.
		sprite.animClips = Enumerable.Range((int)AnimType.PHONEME_A, 21).Select(i => Clip((AnimType)i)).ToArray();
		// animClips[i] is the clip of AnimType PHONEME_A + i, so adding or moving a value in
		// AnimType changes which clips these indexes lock and mark special.
		foreach (int i in new[] { 5, 9, 12, 13, 14, 15 })
			sprite.animClips[i].unlocked = false;
		sprite.animClips[14].special = true;
		sprite.touchManager = Obj("TouchManager").AddComponent<TouchManager>();
		sprite.animToPlayAtStart = AnimType.ARRIVAL;
		sprite.sleepAnimBegin = AnimType.GETSLEEPY;
		sprite.sleepAnimEnd = AnimType.OUTSLEEPY;
		sprite.idleBase = gui.idleBase = AnimType.IDLE;
		sprite.idleClips = new[] { AnimType.IDLE };
		sprite.listeningStart = sprite.listeningEnd = AnimType.SHOUTBELLY;
		sprite.listeningMid = AnimType.SINGBELLY;
		sprite.blowStart = gui.specialAnim = AnimType.SPECIAL;
		sprite.phonemeBase = AnimType.PHONEME_A;
		sprite.shakeAnimStart = AnimType.SHAKEWINGS;
		sprite.flipScreenAnim = AnimType.FALL;

		// Touch areas in screen units; the long-touch and stroke areas update first, so that a tap's
		// gesture stays in TouchManager after the release. The wake-up area lies nearest.
		Area(sprite, "Hat", 320, 700, 300, 100, (Touch.LONG_TOUCH, AnimType.HIDEHEAD));
		Area(sprite, "Wing", 100, 500, 150, 300, (Touch.STROKES, AnimType.SHAKEWINGRIGHT));
		Area(sprite, "Head", 320, 850, 300, 200, (Touch.SIMPLE_UP, AnimType.HITHEAD));
		Area(sprite, "Belly", 320, 500, 280, 300, (Touch.SIMPLE_DOWN, AnimType.HITBELLY));
		Area(sprite, "Screen", 560, 500, 150, 300, (Touch.SIMPLE_UP, AnimType.HITSCREEN));
		Area(sprite, "Feet", 320, 150, 600, 300, (Touch.SLIDE_FROM_LEFT, AnimType.LIFTLEFTFOOT), (Touch.SLIDE_FROM_RIGHT, AnimType.JUMP));
		// Physics.Raycast takes the box with the lowest z among those holding the point; the other
		// areas sit at z 0 and WakeUp, centred at z -1, covers x 0..640 and y 0..960, so while its
		// collider is enabled a touch at (320, 850) hits WakeUp rather than Head.
		sprite.touchAreaForWakingUp = Area(sprite, "WakeUp", 320, 480, 640, 960, (Touch.SIMPLE_UP, AnimType.OUTSLEEPY));
		((BoxCollider)sprite.touchAreaForWakingUp).center = new Vector3(0, 0, -1);

		RecorderManager recorderManager = gui.micManager = Obj("RecorderManager").AddComponent<RecorderManager>();
		recorderManager.gameObject.AddComponent<AudioSource>();
		recorderManager.spriteManager = sprite;
		recorderManager.guiController = gui;
		recorderManager.idleBase = AnimType.IDLE;
		BlowDetector blow = Obj("BlowDetector").AddComponent<BlowDetector>();
		blow.gameObject.AddComponent<AudioSource>();
		blow.resultDisplay = Obj("BlowResult");
		blow.resultDisplay.AddComponent<GUIText>();
		MicrophoneManager microphoneManager = Obj("MicrophoneManager").AddComponent<MicrophoneManager>();
		microphoneManager.gameObject.AddComponent<AudioSource>();
		FakeLikeManager like = Obj("FakeLikeManager").AddComponent<FakeLikeManager>();
		like.timeBeforeUnlock = 5;
		InAppManager inApp = Obj("InAppManager").AddComponent<InAppManager>();
		Obj("MobileMovieManager").AddComponent<MMT.MobileMovieManager>();
		Obj("AudioRecorderManager").AddComponent<AudioRecorderManager>();

		// Panels, each with the tweens that GUIController plays; the pages of the powers menu lie in it.
		GameObject powers = gui.powersPanel = Obj("Powers");
		// Play(true) moves a tween from wherever the object stands towards to, and Play(false)
		// back to from; here the powers panel rises from y -1000 to the centre.
		gui.powersPanelTweenPosition = Tween<TweenPosition>(gui, powers, new Vector3(0, -1000, 0), Vector3.zero, "OnPowersPanelTweenComplete");
		gui.powersPanelTweenScale = Tween<TweenScale>(gui, powers, Vector3.zero, new Vector3(1, 1, 1));
		gui.powersPanelTweenRotation = Tween<TweenRotation>(gui, powers, new Vector3(0, 0, 90), Vector3.zero);
		GameObject objects = gui.objectPanel = Obj("Objects", powers);
		gui.objectsPanelTweenPosition = Tween<TweenPosition>(gui, objects, Vector3.zero, new Vector3(-1500, 0, 0), "OnObjectsPanelTweenComplete");
		GameObject special = gui.specialPanel = Obj("Special", powers);
		gui.specialPanelTweenPosition = Tween<TweenPosition>(gui, special, new Vector3(1500, 0, 0), Vector3.zero, "OnSpecialPanelTweenComplete");
		GameObject infos = gui.infosPanel = Obj("Infos");
		gui.infosPanelTweenPosition = Tween<TweenPosition>(gui, infos, new Vector3(0, 1000, 0), Vector3.zero, "OnInfosPanelTweenComplete");
		gui.infosPanelTweenScale = Tween<TweenScale>(gui, infos, Vector3.zero, new Vector3(1, 1, 1));
		gui.infosPanelTweenRotation = Tween<TweenRotation>(gui, infos, new Vector3(0, 0, 90), Vector3.zero);
		gui.botDockletTween = Tween<TweenPosition>(gui, Obj("Docklet"), new Vector3(0, -100, 0), Vector3.zero);
		gui.pancarte = Obj("Pancarte");
		gui.pancarte.AddComponent<UISprite>();
		gui.pancarteTween = Tween<TweenPosition>(gui, gui.pancarte, new Vector3(0, -300, 0), Vector3.zero);
		// Buttons added under powers or infos after this stay unclickable until their panel is
		// active again, since click checks activeInHierarchy.
		powers.SetActiveRecursively(false);
		infos.SetActive(false);

		// Buttons: a click sends the function to the target.
		gui.microphoneButtonOff = Button("MicOn", null, gui, "enableMicrophone");
		// MicOn and MicOff send the same function and differ only in this intParam, 1 and 0,
		// carried on the GameObject that UIButtonMessage passes along.
		gui.microphoneButtonOff.AddComponent<NGUIInterface>().guiParams = new NGUIInterface.NGUIInterfaceParams { intParam = 1 };
		gui.microphoneButtonOn = Button("MicOff", null, gui, "enableMicrophone");
		gui.microphoneButtonOn.AddComponent<NGUIInterface>().guiParams = new NGUIInterface.NGUIInterfaceParams { intParam = 0 };
		gui.microphoneButtonOn.SetActive(false);
		gui.dockletUpButton = Button("DockletUp", null, gui, "enableBottomDocklet");
		// Both docklet buttons share one function; Status shows the pancarte's sprite name only
		// while DockletDown is active, otherwise "-".
		gui.dockletDownButton = Button("DockletDown", null, gui, "enableBottomDocklet");
		gui.dockletDownButton.SetActive(false);
		Button("OpenPowers", null, gui, "enablePowersGUI");
		Button("ClosePowers", powers, gui, "enablePowersGUI");
		Button("OpenInfos", null, gui, "enableInfosGUI");
		Button("HideInfos", infos, gui, "HideInfos");
		Button("ScrollRight", objects, gui, "powersScrollRight");
		Button("ScrollLeft", special, gui, "powersScrollLeft");
		Button("PinSpecial", null, gui, "pinSpecial");
		Button("PinPage", null, gui, "pinFacebook");
		Button("Like", null, like, "Like");
		Button("ListenRepeat", null, microphoneManager, "enableMic");
		Button("BuyObjects", objects, inApp, "purchaseObjects");
		Button("BuySpecial", special, inApp, "purchaseSpecial");
		foreach (string unlock in new[] { "unlockBabe", "unlockGays", "unlockFan", "unlockDumbell", "unlockObject" })
			Button(unlock, objects, sprite, unlock);
		foreach (string unlock in new[] { "unlockMicro", "unlockPancarte", "unlockShake", "unlockReturn", "unlockSpecial" })
			Button(unlock, special, sprite, unlock);
	}

	/// <summary>
	/// Each clip starts out following IDLE, unlocked and with no touch type; the ifs below override
	/// this per type, and Area may later set touchType and nbLoop.
	/// </summary>
	static SpriteManager.AnimClip Clip(AnimType type)
	{
		var clip = new SpriteManager.AnimClip
		{
			name = type.ToString(),
			id = (int)type,
			type = type,
			path = "clips/" + type + ".ogv",
			followedBy = AnimType.IDLE,
			// only the idle clip falls asleep
			unauthorizedInterruptAnims = type == AnimType.IDLE ? new AnimType[0] : new[] { AnimType.GETSLEEPY },
			touchType = Touch.NONE,
			unlocked = true,
			isPhonem = type <= AnimType.PHONEME_I,
			// these play to their end
			canBeInterrupted = !new[] { AnimType.ARRIVAL, AnimType.GETSLEEPY, AnimType.IDLESLEEPY, AnimType.OUTSLEEPY, AnimType.FALL, AnimType.SPECIAL }.Contains(type)
		};
		// isPhonem holds for PHONEME_A to PHONEME_I, since Build only makes clips from PHONEME_A
		// upwards; those and IDLE are followed by nothing.
		if (clip.isPhonem || type == AnimType.IDLE)
			clip.followedBy = AnimType.NONE;
		if (type == AnimType.GETSLEEPY)
			clip.followedBy = AnimType.IDLESLEEPY;
		if (type == AnimType.IDLESLEEPY)
		{
			clip.followedBy = AnimType.OUTSLEEPY;
			clip.clampForeverClipAnim = true;
		}
		if (type == AnimType.SHOUTBELLY)
			clip.followedBy = AnimType.SINGBELLY;
		if (type == AnimType.SINGBELLY)
			clip.followedBy = AnimType.SHOUTBELLY;
		if (type == AnimType.SINGBELLY || type == AnimType.SHAKEWINGS)
		{
			clip.nbLoop = -1;
			clip.followOnEvent = true;
		}
		return clip;
	}

	/// <summary>
	/// x and y give the box's centre and width and height its full size in screen units: Head (320,
	/// 850, 300, 200) spans x 170..470 and y 750..950.
	/// </summary>
	static Collider Area(SpriteManager sprite, string name, float x, float y, float width, float height, params (Touch type, AnimType anim)[] behaviours)
	{
		GameObject area = Obj(name);
		area.transform.localPosition = new Vector3(x, y, 0);
		BoxCollider box = area.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 0);
		area.AddComponent<TouchArea>().behaviours = behaviours.Select(b => new TouchArea.TouchBehaviour { type = b.type, anim = b.anim }).ToArray();
		foreach (var b in behaviours)
		{
			// getAnimClip reads sprite.animClips, so Area must run after that array is set; a clip
			// named by two behaviours keeps the last touchType written.
			SpriteManager.AnimClip clip = sprite.getAnimClip(b.anim);
			clip.touchType = b.type;
			// a held gesture's clip goes on while the gesture holds
			if (b.type == Touch.LONG_TOUCH || b.type == Touch.STROKES)
				clip.nbLoop = -1;
		}
		return box;
	}

	static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject o = new GameObject(name);
		o.transform.parent = parent == null ? null : parent.transform;
		return o;
	}

	static T Tween<T>(GUIController gui, GameObject o, Vector3 from, Vector3 to, string whenFinished = null) where T : UITweener, new()
	{
		T tween = o.AddComponent<T>();
		tween.from = from;
		tween.to = to;
		// The finished message goes to GUIController's GameObject; with whenFinished null the
		// tween sends nothing.
		tween.eventReceiver = gui.gameObject;
		tween.callWhenFinished = whenFinished;
		return tween;
	}

	static GameObject Button(string name, GameObject parent, Component target, string function)
	{
		// Indexer assignment means a repeated name replaces the earlier entry rather than
		// throwing, leaving the first button unreachable by click.
		GameObject button = Buttons[name] = Obj(name, parent);
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target.gameObject;
		message.functionName = function;
		return button;
	}

	/// <summary>Applies one command and runs one frame (wait: its seconds), then tells what the screen shows.</summary>
	public static string Do(string line)
	{
		// Empty entries are dropped, so "down  10   20" still gives three words; a missing word
		// makes w[i] throw IndexOutOfRangeException, which the catch turns into a "cannot" reply.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
				case "wait":
					// wait hands its seconds to Player.Run and returns at once, so it does not
					// also run the single frame below.
					Player.Run(Number(w[1]));
					return Status();
				case "down":
				case "move":
					Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
					// move keeps touching as it was: after down it drags the finger, before it
					// only places the pointer.
					Input.touching |= w[0] == "down";
					break;
				case "up":
					Input.touching = false;
					break;
				case "key":
					// KeyCode has only A, so any other name throws ArgumentException and comes
					// back as a "cannot" reply.
					Input.keyReleased = Enum.Parse<KeyCode>(w[1]);
					break;
				case "shake":
					Input.accelerationEvents = new[] { new AccelerationEvent { acceleration = new Vector3(0, 3, 0), deltaTime = Time.deltaTime } };
					break;
				case "turn":
					Input.deviceOrientation = Enum.Parse<DeviceOrientation>(w[1]);
					break;
				case "mic":
					Microphone.SetInput(w[1]);
					break;
				case "click":
					// An unknown or hidden button runs no frame and answers with the names now
					// clickable, e.g. "click ClosePowers" right after Build lists only buttons
					// outside the hidden panels.
					if (!Buttons.ContainsKey(w[1]) || !Buttons[w[1]].activeInHierarchy)
						return "no button " + w[1] + " on screen; on screen: " + Do("buttons");
					Buttons[w[1]].SendMessage("OnClick");
					break;
				case "buttons":
					return string.Join(" ", Buttons.Where(b => b.Value.activeInHierarchy).Select(b => b.Key));
				default:
					return "unknown command " + w[0] + "; commands: wait S, down X Y, move X Y, up, key A, shake, turn ORIENTATION, mic FILE.wav, click BUTTON, buttons, quit";
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is System.IO.IOException)
		{
			return "cannot " + line.Trim() + ": " + e.Message;
		}
		// Only commands that break out of the switch reach this frame; the buttons reply, unknown
		// commands and caught errors run none.
		Player.Frame();
		return Status();
	}

	static float Number(string s)
	{
		// Invariant culture makes "0.5" parse whatever the system locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>Game time, the clip playing, the panels on screen, the microphone button, the pancarte, the texts.</summary>
	public static string Status()
	{
		var gui = Object.FindObjectOfType(typeof(GUIController)) as GUIController;
		var sprite = Object.FindObjectOfType(typeof(SpriteManager)) as SpriteManager;
		var result = Object.FindObjectOfType(typeof(GUIText)) as GUIText;
		string status = Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s";
		if (sprite)
			status += " clip=" + (sprite.getCurrentClip() == null ? "-" : sprite.getCurrentClip().name);
		if (gui)
			status += " panels=[" + string.Join(" ", new[] { gui.powersPanel, gui.objectPanel, gui.specialPanel, gui.infosPanel }
					.Where(p => p.activeInHierarchy && p.transform.localPosition.x == 0).Select(p => p.name)) + "]"
				+ " mic=" + (gui.microphoneButtonOn.activeSelf ? "on" : "off")
				+ " pancarte=" + (gui.dockletDownButton.activeSelf ? gui.pancarte.GetComponent<UISprite>().spriteName : "-");
		// Newlines become spaces so that each reply stays one output line, as Program prints one
		// per command.
		var texts = Player.Labels.Concat(result && result.text != null ? new[] { result.text } : new string[0]);
		return status + " texts=[" + string.Join(" | ", texts).Replace("\n", " ") + "]";
	}
}
