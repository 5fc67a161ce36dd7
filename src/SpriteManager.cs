using UnityEngine;

/// <summary>
/// Drives the character: picks which AnimClip plays, chains clips when a video ends, starts sleep
/// after an idle delay and turns shake, upside-down and microphone input into clips or the powers
/// menu.
/// </summary>
public class SpriteManager : MonoBehaviour 
{
	public float idleMinDuration = 5f;
	public float idleMaxDuration = 15f;

	/// <summary>
	/// -1 means no idle countdown is running; Update and OnFinished test for exactly -1, so any
	/// other negative value would count as a running timer.
	/// </summary>
	private float idleTimer = -1f;
	private float currentIdleDuration;
	private DeviceOrientation deviceOrientation;

	public AnimClip[] animClips;
	
	public TouchManager touchManager;
	public Material movieMaterial;
	
	private AnimClip currentClip;
	private int animCount;
	private AnimType animTypeToQueue;
	private MMT.MobileMovieTexture m_movieTexture;
	private bool currentEventForAnimToFollowOccured;
	
	/// <summary>
	/// Accelerometer step used only to derive lowPassFilterFactor; with the defaults it is (1/60) /
	/// 1.0, about 0.0167 of the new sample per frame.
	/// </summary>
	private float accelerometerUpdateInterval =
		1.0f / 60.0f;	
	// The greater the value of LowPassKernelWidthInSeconds, the slower the
	// filtered value will converge towards current input sample (and vice versa).
	public float lowPassKernelWidthInSeconds = 1.0f;
	/// <summary>
	/// Compared against the squared length of the filtered-out acceleration, so 2.5 matches a
	/// change of about 1.58 g.
	/// </summary>
	public float shakeDetectionThreshold = 2.5f;
	private float lowPassFilterFactor;
	private Vector3 lowPassValue = Vector3.zero;
	private Vector3 acceleration;
	private Vector3 deltaAcceleration;

	private float shakeTimer = -1f;
	private bool startedToShake = false;
	
	private bool hasStartedTalking;
	private bool pancarteDisplayed;
	
	public Collider touchAreaForWakingUp;
	private bool firstVidz = true;
	
	private bool isPlaying;
	
	// SWITCH ANIMATION TO AVOID
	public AnimType animToPlayAtStart;
	
	// IDLE AND SLEEPY
	public AnimType sleepAnimBegin;
	/// <summary>
	/// Static so TouchArea can read it in its own static initialiser; TouchArea copies the value
	/// once, so changing this at runtime does not reach TouchArea.loopingLongIdle.
	/// </summary>
	public static AnimType sleepAnimMid = AnimType.IDLESLEEPY;
	public AnimType sleepAnimEnd;
	
	public AnimType idleBase;
	public AnimType[] idleClips;
	
	// MIC
	public AnimType listeningStart;
	public AnimType listeningMid;
	public AnimType listeningEnd;
	
	// BLOW
	public AnimType blowStart;
	
	// PHONEMES
	public AnimType phonemeBase;

	// SHAKE
	public AnimType shakeAnimStart;
	
	// FLIP SCREEN
	public AnimType flipScreenAnim;
	
	private AudioSource audioSourceScript;
	private GUIController guiControllerScript;
	
	private bool menuReturned = false;
	private bool menuShaked = false;

	public bool MenuReturned
	{
		get{return menuReturned;}
		set{menuReturned = value;}
	}
	public bool MenuShaked
	{
		get{return menuShaked;}
		set{menuShaked = value;}
	}
	
	public ES2Settings es2Settings; 
	public bool microUnlocked = false;
	public bool pancarteUnlocked = false;
	public bool shakeUnlocked = false;
	public bool returnUnlocked = false;
	
	
	public bool MicroUnlocked 
	{
		get{return microUnlocked;}
		set{microUnlocked = value;}
	}
	public bool PancarteUnlocked 
	{
		get{return pancarteUnlocked;}
		set{pancarteUnlocked = value;}
	}
	public bool ShakeUnlocked 
	{
		get{return shakeUnlocked;}
		set{shakeUnlocked = value;}
	}
	public bool ReturnUnlocked 
	{
		get{return returnUnlocked;}
		set{returnUnlocked = value;}
	}

	/// <summary>
	/// One entry per video clip. nbLoop -1 repeats until the touch changes or the follow event
	/// arrives, 0 plays once and then followedBy, N plays N times before followedBy.
	/// </summary>
	[System.Serializable]
	public class AnimClip
	{
		public string name;
		public int id;
		public AnimType type;
		public AnimType followedBy;
		public bool followOnEvent;
		public bool canBeInterrupted;
		public AnimType[] unauthorizedInterruptAnims;
		public bool clampForeverClipAnim;
		public string path;
		public WrapMode wrapMode;
		public int nbLoop;
		public TouchArea.TouchType touchType;
		public bool isPhonem;
		public AudioClip sound;
		public bool unlocked;
		public bool special;
		public bool resetCount = true;
	}

	//-------------------------------------------------------------
	// Use this for initialization
	void Awake () 
	{
		//default settings can also be created from the Editor menu: Window - Easy Save 2 - Settings
		es2Settings = new ES2Settings();	//Create ES2Setting class based on the default settings you set
		es2Settings.pcDataPath = Application.persistentDataPath;
		es2Settings.saveLocation = ES2.SaveLocation.File;	//we want to save to a file. This path overides Easy Save 2 Settings path
		
		// The flag is only read when both the file and its tag exist, so a missing save file
		// leaves nothing to load.
		string s = es2Settings.pcDataPath+"/splz.txt";
		if (ES2.Exists(s))
		{
			if(ES2.Exists(s+"?tag=specialUnlock"))
			{
				if(ES2.Load<bool>(s+"?tag=specialUnlock"))
				{
					unlockObject();
				}
			}
		}
		// This runs whatever the save holds, so every object and special clip ends up unlocked on
		// each start.
		unlockObject();
		unlockSpecial();
		
		// Find matches this exact object name; renaming the GUI object makes GetComponent run on
		// null and throw.
		guiControllerScript = GameObject.Find("[GUI-MANAGER] - GUIController").GetComponent<GUIController>();
	}
	
	// Use this for initialization
	void Start () {
		
		audioSourceScript = gameObject.GetComponent<AudioSource>();
		
		addAnim(animToPlayAtStart);
		initIdleWait();
		// Start depends on lowPassKernelWidthInSeconds being non-zero, or the factor becomes
		// infinite.
		lowPassFilterFactor = accelerometerUpdateInterval /
			lowPassKernelWidthInSeconds;
		lowPassValue = PreciseAcceleration();	
		// Update compares against this every frame, so holding the phone upside down retriggers
		// the flip clip or menu branch every frame.
		deviceOrientation = DeviceOrientation.PortraitUpsideDown;
	}
	
	/// <summary>
	/// The requested type is not played; only sleepAnimEnd or idleBase is, and pancarteDisplayed is
	/// set after that call, so this call's addAnim still sees the old flag.
	/// </summary>
	public void externAddAnim(AnimType type, bool isCurrentlyPlayingLoopingIdle, bool pancarteEnabled)
	{
		// for the sleep anim, we just want to force the current one to ends and follow to a non idle animation because clampForever
		if(currentClip.type == sleepAnimMid)
		{
			addAnim(sleepAnimEnd);
		}
		// otherwise, we force the current one to ends and follow to idle
		else
		{
			addAnim(idleBase);
		}
		
		pancarteDisplayed = pancarteEnabled;
		
	}
	
	/// <summary>
	/// While a looping idle plays, its followedBy starts first and the requested type waits in
	/// animTypeToQueue until OnFinished; sleep clips never queue it.
	/// </summary>
	public void externAddAnim(AnimType type, bool isCurrentlyPlayingLoopingIdle)
	{
		if(isCurrentlyPlayingLoopingIdle)
		{
			isPlaying = false;
			
			addAnim(currentClip.followedBy);
			
			// if idleclip following is not sleep times anim
			if(currentClip.type != sleepAnimBegin && currentClip.type != sleepAnimMid && currentClip.type != sleepAnimEnd)
			{
				animTypeToQueue = type;
			}
		}
		else
		{
			addAnim(type);
		}
	}
	
	// add anim methods to play an anim with queue
	private void addAnim(AnimType animType)
	{
		// While the pancarte is displayed, only the types listed in idleClips get through.
		if(pancarteDisplayed)
		{
			bool canPlayAnim = false;
			foreach(AnimType anim in idleClips)
			{
				if(animType == anim)
				{
					canPlayAnim = true;
				}
			}
			if(!canPlayAnim)
			{
				return;
			}
		}
		
		AnimClip clip = getAnimClip(animType);
		
		// A locked clip never plays; it opens the powers menu instead, and a special one also
		// toggles PowersSpecialEnabled first.
		if(clip != null && clip.unlocked)
		{

		if(canExecuteAnimation(animType))
		{
			currentEventForAnimToFollowOccured = false;
			isPlaying = true;
			currentClip = getAnimClip(animType);
			
			if(currentClip != null)
			{
				// resetCount false keeps animCount across this restart, which OnFinished relies on
				// to count repeats of one clip.
				if(currentClip.resetCount)
				{
					animCount = 0;
				}
				
				// do not init new movie data if this is the first initiation.
				if(!firstVidz)
				{
					InitNewVideoData();
				}
				
				// The first clip reuses the component already on the object, so its Path and
				// material are not set here; the handler is removed before adding so it is
				// attached once.
				if(firstVidz)
				{
					// first time init anim
					m_movieTexture = gameObject.GetComponent<MMT.MobileMovieTexture>();
					m_movieTexture.onFinished -= new MMT.MobileMovieTexture.OnFinished(OnFinished);
					m_movieTexture.LoopCount = 0;
					m_movieTexture.onFinished += new MMT.MobileMovieTexture.OnFinished(OnFinished);
					firstVidz = false;
				}
				
				if(currentClip.sound != null)
				{
					audioSourceScript.clip = currentClip.sound;
					audioSourceScript.Play();
				}
				
				// disable toggle touch area for waking up
				if(currentClip.type == sleepAnimBegin || currentClip.type == sleepAnimMid || currentClip.type == sleepAnimEnd) 
				{
					// The wake-up collider is live only during the three sleep clips and turned
					// off for everything else.
					touchAreaForWakingUp.enabled = true;
				}
				else 
				{
					if(touchAreaForWakingUp.enabled)
						touchAreaForWakingUp.enabled = false;
				}
			}
		}
		}
		else if(clip != null)
		{
			if(clip.special == true)
			{
				guiControllerScript.PowersSpecialEnabled = !guiControllerScript.PowersSpecialEnabled;
				guiControllerScript.enablePowersGUI(null);
			}
			else
			{
				guiControllerScript.enablePowersGUI(null);
			}
		}
	}
	
	/// <summary>
	/// Returns false when type is listed in the current clip's unauthorizedInterruptAnims; an empty
	/// list allows any type.
	/// </summary>
	private bool canCurrentAnimBeInterrupted(AnimType type)
	{
		bool canInterrupt = true;
		
		for (int i = 0; i < currentClip.unauthorizedInterruptAnims.Length; i ++) 
		{
			if(currentClip.unauthorizedInterruptAnims[i] == type)
			{
				canInterrupt = false;
			}
		}
		
		return canInterrupt;
	}
	
	/// <summary>
	/// Queued variant: plays now if the current clip allows the interruption, otherwise keeps the
	/// type in animTypeToQueue for OnFinished.
	/// </summary>
	private void addAnim(AnimType animType, bool addAtQueue)
	{
		animTypeToQueue = animType;		
		
		if((currentClip.canBeInterrupted && canCurrentAnimBeInterrupted(animTypeToQueue)) || canExecuteAnimation(animTypeToQueue))
		{
			addAnim(animTypeToQueue);
			animTypeToQueue = AnimType.NONE;
		}
	}
	//-----------------------------------------------------------------
	
	// Get Anim Clip Name from Anim Type
	public string getAnimClipName(AnimType type)
	{
		for (int i = 0; i < animClips.Length; i++) 
		{
			if(animClips[i].type == type)
			{
				return animClips[i].name;
			}
		}
		
		Debug.LogError("Can't find anim clip name corresponding to anim type "+type);
		
		return string.Empty;
	}
	
	public AnimClip getAnimClip(AnimType type)
	{
		for (int i = 0; i < animClips.Length; i++) 
		{
			if(animClips[i].type == type)
			{
				return animClips[i];
			}
		}
		
		Debug.LogError("Can't find anim clip corresponding to anim type "+type);
		
		return null;
	}

	// Check if can execute anim...
	public bool canExecuteAnimation(AnimType type)
	{
		if(type != AnimType.NONE && type != AnimType.VOID && currentClip != null &&
			currentClip.canBeInterrupted && canCurrentAnimBeInterrupted(type))
		{
			return true;
		}
		
		// Falls back to allowing playback when nothing has played yet, the base idle is showing,
		// or isPlaying was cleared.
		return currentClip == null || currentClip.type == idleBase || !isPlaying;
	}
	//-----------------------------------------------------------------
	
	// Idle wait
	// LONG USE INIT FOR IDLE
	private void initIdleWait()
	{
		idleTimer = Time.time;
		// Random.Range with floats includes both ends, so with the defaults sleep starts 5 to 15
		// seconds after the last idle.
		currentIdleDuration = Random.Range(idleMinDuration, idleMaxDuration);
	}
	
	//-----------------------------------------------------------------
	
	// event called from the MicrophoneController
	private void micEnabled(bool b)
	{
		if(b)
		{
			isPlaying = false;
			addAnim(listeningStart, true);
		}	
		else
		{
			addAnim(idleBase);
			initIdleWait();
		}
	}
	
	// BLOW EVENT from MicrophoneController
	private void blow()
	{
		addAnim(blowStart, true);
	}
	
	// Init new video settings (new path and new clip)
	private void InitNewVideoData()
	{
		m_movieTexture = gameObject.GetComponent<MMT.MobileMovieTexture>();
		if(m_movieTexture == null)
		{
			m_movieTexture = gameObject.AddComponent<MMT.MobileMovieTexture>();
		}
		else
		{
			// The handler is removed before the new one is added so one finished video never calls
			// OnFinished twice.
			m_movieTexture.onFinished -= new MMT.MobileMovieTexture.OnFinished(OnFinished);
		}
		m_movieTexture.Path = currentClip.path;
		
		m_movieTexture.MovieMaterial = new Material[1] {movieMaterial};

		m_movieTexture.PlayAutomatically = false;
		m_movieTexture.LoopCount = 0;
		m_movieTexture.onFinished += new MMT.MobileMovieTexture.OnFinished(OnFinished);
		
		m_movieTexture.Play();
	}
	
	// Play and Stop video
	private void playVideo(bool play)
	{
		if (!play)
		{
			m_movieTexture.Stop();
		}
		else
		{
			m_movieTexture.Play();
		}
	}
	
	// called from an AnimEvent
	public void setEventForAnimToFollow()
	{
		currentEventForAnimToFollowOccured = true;
	}
	
	// On finished is called at the end of each video
	// here is the follow play algo
	private void OnFinished(MMT.MobileMovieTexture sender)
	{	
		// Clamp-forever clips stay on their last frame until externAddAnim forces the next clip.
		if(currentClip.clampForeverClipAnim)
		{
			return;
		}
		
		// Once talking starts, the listening clips move on to listeningEnd and then to the phoneme
		// loop.
		if(currentClip.type == listeningMid && hasStartedTalking)
		{
			isPlaying = false;
			addAnim(listeningEnd);
			return;
		}
		else if(currentClip.type == listeningEnd && hasStartedTalking)
		{
			isPlaying = false;
			addAnim(phonemeBase);
			return;
		}
		else if(currentClip.followedBy != AnimType.NONE && !currentClip.isPhonem) // 'followed by' anim manager
		{
			// if clip is idle... we call initWaitTime()
			bool isQueuedIdle = false;
			
			for (int i = 0; i < idleClips.Length; i++) 
			{
				if(idleClips[i] == currentClip.followedBy)
				{
					isQueuedIdle = true;
					break;
				}
			}
			
			if(isQueuedIdle)
			{
				idleTimer = -1;
				initIdleWait();
			}
			
			// is this anim touch sensitive an should be continued ?
			bool canBeInterrupted = currentClip.touchType != touchManager.getCurrentTouch();
			
			isPlaying = false;
			
			// check if anim clip is infinite
			if(currentClip.nbLoop == -1 && !canBeInterrupted && !currentClip.followOnEvent)
			{
				addAnim(currentClip.type);
			}
			else if(currentClip.nbLoop == -1 && currentClip.followOnEvent && !currentEventForAnimToFollowOccured)
			{
				addAnim(currentClip.type);
			}
			else if(currentClip.nbLoop == -1 && currentClip.followOnEvent && currentEventForAnimToFollowOccured)
			{
				addAnim(currentClip.followedBy);
			}
			// or anim clip with followed by
			else if(currentClip.nbLoop == 0)
			{
				addAnim(currentClip.followedBy);
			}
			// or not : play more or switch
			else if(animCount + 1 < currentClip.nbLoop && !canBeInterrupted)
			{
				animCount++;
				addAnim(currentClip.type);
			}
			else
			{
				addAnim(currentClip.followedBy);
			}
		}
		else if(hasStartedTalking && currentClip.isPhonem)
		{
			isPlaying = false;
			
			// Picks the next mouth shape: A 67.5%, A2 7.5%, I 12.5%, O 12.5%.
			if(Random.value >= 0.25f)
			{
				if(Random.value >= 0.9f)
				{
					addAnim(AnimType.PHONEME_A2);
				}
				else
				{
					addAnim(AnimType.PHONEME_A);
				}
			}
			else
			{
				if(Random.value <= 0.5f)
				{
					addAnim(AnimType.PHONEME_I);
				}
				else
				{
					addAnim(AnimType.PHONEME_O);
				}
			}
		}
		// if the is an animation in the queue...
		else if(animTypeToQueue != AnimType.NONE)
		{
			isPlaying = false;
			addAnim(animTypeToQueue);
			animTypeToQueue = AnimType.NONE;
		}
		else	// else wait and expect for a new touch event
		{
			if(idleTimer == -1)
			{
				initIdleWait();
			}
			
			isPlaying = false;
			addAnim(idleBase);
		}
	}
	
	/// <summary>
	/// Weights each accelerometer sample by its deltaTime, giving the average acceleration over the
	/// frame; with no samples it returns zero.
	/// </summary>
	private Vector3 PreciseAcceleration()
	{
		float sum = 0f;
		Vector3 v = Vector3.zero;
		foreach(AccelerationEvent evnt in Input.accelerationEvents)
		{
			v += evnt.acceleration * evnt.deltaTime;
			sum += evnt.deltaTime;
		}
		if(sum > 0f)
			v *= 1.0f/sum;
		return v;
	}
	
	// Update is called once per frame
	void Update () {	
		// make him sleep: wait until the counter ends
		if(idleTimer != -1) 
		{
			if(Time.time - idleTimer >= currentIdleDuration && canExecuteAnimation(sleepAnimBegin))
			{
				idleTimer = -1f;
				addAnim(sleepAnimBegin);
			}
		}
		
		// shake for...
		// shake UNLOCKED
		
		acceleration = PreciseAcceleration();
		// Perform low-pass filter to keep only gravity.
		lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
		
		deltaAcceleration = acceleration - lowPassValue;
		
		bool hasShaken = deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold;
		
		if(shakeUnlocked)
		{
			if(!startedToShake && hasShaken)
			{
				startedToShake = true;
				shakeTimer = 0f;
				addAnim(shakeAnimStart);
			}
			else if(startedToShake && hasShaken)
			{
				shakeTimer = 0f;
			}
		
			// A shake ends after one second of continuous readings under the threshold; any
			// stronger reading resets that second.
			if(startedToShake && deltaAcceleration.sqrMagnitude < shakeDetectionThreshold)
			{
				shakeTimer += Time.deltaTime;
			}
			if(startedToShake && shakeTimer >= 1)
			{
				startedToShake = false;
				setEventForAnimToFollow();
			}
		}
		else
		{
			// When shaking is locked, the first shake opens the powers menu once per menuShaked
			// reset.
			if(hasShaken && !menuShaked)
			{
				guiControllerScript.enablePowersGUI(null);
				menuShaked = true;
			}
		}
		
		if(Input.deviceOrientation == deviceOrientation)
		{
			if(returnUnlocked)
			{
				addAnim(flipScreenAnim);
			}
			else if(!menuReturned)
			{
				guiControllerScript.PowersSpecialEnabled = !guiControllerScript.PowersSpecialEnabled;
				guiControllerScript.enablePowersGUI(null);
				menuShaked = true;
				menuReturned = true;
			}
			
		}
	}
	
	//----------------------------------------------------
	
	public AnimClip getCurrentClip()
	{
		return currentClip;
	}
	
	// stupid bool to know when talking
	public void startTalking(bool b)
	{
		hasStartedTalking = b;
	}
	
	// called by a userAction
	public void unlockBabe()
	{
		animClips[5].unlocked = true;
		animClips[9].unlocked = true;
		animClips[15].unlocked = true;
	}
	
	public void unlockGays()
	{
		animClips[12].unlocked = true;
	}
	
	public void unlockFan()
	{
		animClips[5].unlocked = true;
		animClips[9].unlocked = true;
		animClips[15].unlocked = true;
	}
	
	public void unlockDumbell()
	{
		animClips[13].unlocked = true;
	}
	
	
	public void unlockMicro()
	{
		microUnlocked = true;
		animClips[14].unlocked = true;
	}
	
	public void unlockPancarte()
	{
		pancarteUnlocked = true;
		animClips[15].unlocked = true;
	}
	
	public void unlockShake()
	{
		shakeUnlocked = true;
		animClips[5].unlocked = true;
	}

	public void unlockReturn()
	{
		returnUnlocked = true;
	}
	
	public void unlockObject()
	{
		shakeUnlocked = true;
		unlockFan();
		unlockDumbell();
		unlockBabe();
		unlockGays();
	}
	
	public void unlockSpecial()
	{
		unlockMicro();
		unlockPancarte();
		unlockReturn();
		unlockShake();
	}
}
