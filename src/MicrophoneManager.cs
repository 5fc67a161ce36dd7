/*
 * Toggles microphone listening, waits for loud input, records a take of up to 30 seconds and plays
 * it back. enableMic starts StartMicDetector, which feeds the looping mic clip to a muted source.
 * Update then runs AnalyzeSound each frame while the device records. Crossing -50 dB starts a
 * take, and Update ends it after 30 seconds or enough quiet frames. waitForClipComplete then waits
 * out playback and restarts detection.
 */
using UnityEngine;
using System.Collections;

public class MicrophoneManager : MonoBehaviour {

	private SpriteManager spriteManager;
	AudioSource audioSource;
	AudioSource playAudioSource;
	AudioClip currentRecordedAudioClip;
	AudioClip recordedClip;
	
	bool micEnabled;
	float[] samples;
	float timer = -1;
	float timerRef = -1;
	public float power = 1.0f;
	
	bool startRecord;
	public int clamp = 160;
	
	float rmsValue; 
	float dbValue; 
	int countWeakVolumeFrames;
	
	private const int FREQUENCY = 48000;
	private const int SAMPLECOUNT = 1024;
	private const float REFVALUE = 0.1f;
	
	void Awake () {
		spriteManager = FindObjectOfType(typeof(SpriteManager)) as SpriteManager;
		audioSource = gameObject.GetComponent<AudioSource>();
		playAudioSource = gameObject.AddComponent<AudioSource>();
		playAudioSource.playOnAwake = false;
		
		samples = new float[SAMPLECOUNT]; 
	}
	
	public void enableMic()
	{
		// Each call flips the state. Stopping before starting keeps at most one detector coroutine
		// running.
		micEnabled = !micEnabled;
		
		if(micEnabled)
		{
			StopCoroutine("StartMicDetector");
			StartCoroutine("StartMicDetector");
		}
		else
		{
			StopCoroutine("StartMicDetector");
			audioSource.Stop();
			playAudioSource.Stop();
			Microphone.End(string.Empty);
		}
		
		spriteManager.SendMessage("micEnabled", micEnabled);
	}
	
	IEnumerator StartMicDetector() 
	{
		audioSource.clip = Microphone.Start(string.Empty, true, 999, FREQUENCY); 
		
		audioSource.volume = 0.0f;
		
		while (!(Microphone.GetPosition(string.Empty) > 0))
			 yield return 0;

		audioSource.Play();
	}
	
	void AnalyzeSound() 
	{
		audioSource.GetOutputData(samples, 0); // fill array with samples
		
		int i; 
		float sum = 0;
		
		for (i=0; i < SAMPLECOUNT; i ++) 
		{
			sum += Mathf.Pow(samples[i], 2);
		} 
		
		rmsValue = Mathf.Sqrt(sum / SAMPLECOUNT); // rms = square root of average
		// Values are relative to REFVALUE: an rms of 0.1 gives 0 dB and 0.01 gives -20 dB. Silence
		// gives the log of zero, which the clamp turns into -160.
		dbValue = 20 * Mathf.Log10(rmsValue / REFVALUE); // calculate dB
		
		if (dbValue < -clamp) 
			dbValue = -clamp; // clamp it to -clamp.. important!
		
		// -50 dB matches an rms of about 0.00032. Quiet frames are counted only during a take, and
		// loud frames never reset the count, so the 100 need not be consecutive.
		if( dbValue > -50 && !startRecord)
		{
			startRecording(true);
		}
		else if(startRecord && dbValue <= -50)
		{
			countWeakVolumeFrames++;
		}
	}
	
	void startRecording(bool b)
	{
		if(b)
		{
			currentRecordedAudioClip=Microphone.Start(string.Empty, true, 30, FREQUENCY); 
			timer = Time.time;
			startRecord=true;
		}
		else
		{
			StopCoroutine("StartMicDetector");
			// timerRef keeps the take's start time. Setting timer to -1 stops Update from ending
			// the take again while startRecord stays true during playback.
			timerRef = timer;
			timer = -1;
			playAudioSource.clip=currentRecordedAudioClip;
			playAudioSource.volume=1.0f;
			playAudioSource.Play();
		}
		
		countWeakVolumeFrames=0;
	}
	
	void Update()
	{
		if( micEnabled && Microphone.IsRecording(string.Empty) )AnalyzeSound();
		

		if(micEnabled)
		{
			if(startRecord && timer != -1) 
			{
				if(Time.time - timer >= 30 || countWeakVolumeFrames > 100)
				{
					startRecording(false);
					// The wait equals the take's length, so a take started 12 seconds ago is
					// played for 12 seconds.
					StartCoroutine("waitForClipComplete", Time.time - timerRef);
				}
			}
		}
	}
	
	IEnumerator waitForClipComplete(float l)
	{
		yield return(new WaitForSeconds(l));
		
		playAudioSource.Stop();
		if(micEnabled)
			StartCoroutine("StartMicDetector");
		startRecord=false;
		countWeakVolumeFrames=0;
	}
	
	public bool isMicEnabled()
	{
		return micEnabled;
	}
}
