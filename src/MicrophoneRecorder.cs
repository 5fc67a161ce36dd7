using UnityEngine;
using System.Collections;

/// <summary>
/// Records up to 20 seconds from the default mic, stops after about 18 seconds and copies the
/// samples into an array.
/// </summary>
public class MicrophoneRecorder : MonoBehaviour
{
	AudioClip clip;
	int FREQUENCY = 44100;
	string tekst = "Waiting";
	float lengthOfRecord;
	bool isRecorded;
	int pos;

	IEnumerator Start()
	{
		yield return Application.RequestUserAuthorization(UserAuthorization.WebCam | UserAuthorization.Microphone);
		clip = Microphone.Start(null, false, 20, FREQUENCY);
		do {} while (Microphone.GetPosition(null) < 0);
		tekst = "Recording";
		lengthOfRecord=0;
	} 

	void Update()
	{
		if(!isRecorded && clip != null)
		{
		// pos keeps the furthest write position so Recorded sizes the array to what was captured.
		if (Microphone.GetPosition(null) > pos) 
			pos = Microphone.GetPosition(null);
		
		if (lengthOfRecord > 18)
			Recorded();
		
		lengthOfRecord+= Time.deltaTime;
		}
	}

	public void Recorded()
	{
		isRecorded = true;
		Microphone.End(null);
		// One float per sample per channel: 18 s at 44100 Hz mono gives 793800.
		float[] wavData = new float[pos * clip.channels];
		clip.GetData(wavData, 0);
		
		
	}

	void OnGUI()
	{
		GUI.Label(new Rect(10,10,100,100), tekst);
	}
}
