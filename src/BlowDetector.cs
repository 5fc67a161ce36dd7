using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads the microphone through this object's AudioSource each frame, measures loudness and
/// dominant pitch, and sends "blow" to the SpriteManager once a loud, pitchless sound lasts longer
/// than requiedBlowTime frames.
/// </summary>
public class BlowDetector : MonoBehaviour 
{
	private SpriteManager spriteManager;
	
	[Range(-160.0f, 20.0f)]
	public int recordedLength = 50;
	
	[Range(0, 50)]
	public int requiedBlowTime = 4;

	private const int FREQUENCY = 48000;
	private const int SAMPLECOUNT = 1024; 
	private const float REFVALUE = 0.1f; 
	private const float THRESHOLD = 0.02f;
	private const float ALPHA = 0.05f; 
	
	[Range(0, 160)]
	public int clamp = 160;
	
	public GameObject resultDisplay; 
	public GameObject blowDisplay; 
	
	float rmsValue; 
	float dbValue; 
	float pitchValue; 
	int blowingTime;
	float lowPassResults;
	float peakPowerForChannel; 
	
	float[] samples; 
	float[] spectrum; 
	
	List<float> dbValues; 
	List<float> pitchValues;
	bool micStarting;

	public void Start()
	{
		spriteManager = FindObjectOfType(typeof(SpriteManager)) as SpriteManager;
	
		samples = new float[SAMPLECOUNT]; 
		spectrum = new float[SAMPLECOUNT]; 
		
		dbValues = new List<float>(); 
		pitchValues = new List<float>(); 
		
		StartCoroutine(StartMicListener()); 
	} 
	
	public void Update()
	{
		if (!audio.isPlaying && !micStarting) 
			StartCoroutine(StartMicListener()); 
		
		AnalyzeSound();
		DeriveBlow(); 
	
		if(resultDisplay)
			resultDisplay.GetComponent<GUIText>().text= ("RMS: " + rmsValue.ToString("F2") + " (" + dbValue.ToString("F1") + " dB)\nPitch: " + pitchValue.ToString("F0") + " Hz"); 
	} 
	
	
	IEnumerator StartMicListener() 
	{
		micStarting = true;
		audio.clip = Microphone.Start(string.Empty, true, 999, FREQUENCY); 
		
		while (!(Microphone.GetPosition(string.Empty) > 0))
			yield return 0;
		audio.Play(); 
		micStarting = false;
	} 
	
	void AnalyzeSound() 
	{
		audio.GetOutputData(samples, 0); // fill array with samples
		int i; 
		float sum = 0;
		
		for (i=0; i < SAMPLECOUNT; i ++) 
		{
			sum += Mathf.Pow(samples[i], 2);
		} 
		
		rmsValue = Mathf.Sqrt(sum / SAMPLECOUNT); // rms = square root of average
		dbValue = 20 * Mathf.Log10(rmsValue / REFVALUE); // calculate dB
		// Silence gives an rms of 0 and Log10(0) is negative infinity, which would otherwise stay
		// in lowPassResults for good.
		if (dbValue < -clamp) dbValue = -clamp; // clamp it to -clamp.. important!
		
		
		// get sound spectrum	
		audio.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris); // fill array with spectrum data
		
		float maxV = 0;
		int maxN = 0; 
		
		for (i=0; i < SAMPLECOUNT; i ++) 
		{ // find max 
			// Bins at or below THRESHOLD are ignored, so a quiet or noisy spectrum leaves maxN at
			// 0 and the pitch at 0 Hz.
			if (spectrum[i] > maxV && spectrum[i] > THRESHOLD)
			{
				maxV = spectrum[i];
				maxN = i; // maxN is the index of max 
			} 
		} 
			
		float freqN = maxN; // pass the index to a float variable
			
		// The first and last bins lack a neighbour on one side, so they are not interpolated.
		if (maxN > 0 && maxN < SAMPLECOUNT-1)
		{ // interpolate index using neighbours
			float dL = spectrum[maxN-1] / spectrum[maxN];
			float dR = spectrum[maxN+1] / spectrum[maxN];
			freqN += 0.5f * (dR*dR - dL*dL);
		} 
		 
		// Each bin spans 24000 / 1024, about 23.4 Hz, so bin 20 reads as about 469 Hz.
		pitchValue = freqN * (FREQUENCY / 2.0f) / SAMPLECOUNT; // convert index to frequency 
	}
	
	void DeriveBlow() 
	{
		UpdateRecords(dbValue, dbValues); 
		UpdateRecords(pitchValue, pitchValues); 
	
		// smooth pitch values 
		float sum = 0; 
		foreach (float val  in pitchValues) 
		{
			sum += val; 
		}
		sum /= pitchValues.Count; 
	
		lowPassResults = LowPassFilter(dbValue); 
	
		// The average is exactly 0 only when no stored frame had a bin above THRESHOLD, so one
		// voiced frame in the window resets the count.
		if (lowPassResults > -30 && sum == 0f) // check if the low-passed db value is larger than -30db and the average pitch equals 0 (db limit for a super soft blow)
		{ 
			blowingTime++; 
		} 
		else 
		{ 
			blowingTime = 0; 
		} 
	
		// The message is sent again on every frame while the condition holds.
		if (blowingTime > requiedBlowTime) 
		{ 
			spriteManager.SendMessage("blow");
		}
	} 
	 
	void UpdateRecords(float val, List<float> record)
	{
		// The list grows to recordedLength + 1 entries before the oldest is dropped.
		if (record.Count > recordedLength) 
		{
			record.RemoveAt(0); 
		}
			
		record.Add(val); 
	}
		
	float LowPassFilter(float peakVolume) 
	{
		// With ALPHA 0.05, a jump from -60 to -10 dB moves the result only to -57.5 on the first
		// frame.
		return ALPHA * peakVolume + (1.0f - ALPHA) * lowPassResults; 
	}
} 
