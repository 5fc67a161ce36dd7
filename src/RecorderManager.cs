/*
 * Drives a recorder plugin through AudioRecorderBinding. enableMic(true) records to a fixed file
 * name, and the finish event loads that file back as a clip and plays it while the sprite talks.
 * After the clip's length, the mic is turned off, the GUI is updated and the sprite returns to
 * idleBase.
 */
using UnityEngine;
using System.Collections;


public class RecorderManager : MonoBehaviour 
{
	private const string filename = "myAudioFile.wav";
	public SpriteManager spriteManager;
	public GUIController guiController;
	public AnimType idleBase;
	
	void Start()
	{
		
		// listen to some events for fun
		AudioRecorderManager.audioRecorderDidFinish += audioRecorderDidFinish;
		AudioRecorderManager.audioRecorderFailed += audioRecorderFailed;
	}
	
	void OnDestroy()
	{
		// Removing the handlers mirrors Start, so the static events keep no handler of a destroyed
		// object.
		AudioRecorderManager.audioRecorderDidFinish -= audioRecorderDidFinish;
		AudioRecorderManager.audioRecorderFailed -= audioRecorderFailed;
	}

	public void audioRecorderDidFinish( string filePath )
	{
		// The path is rebuilt as a file URL from persistentDataPath and the constant name. The
		// filePath argument is not used.
		string nativePath = "file://" + Application.persistentDataPath + "/" + filename;
		StartCoroutine( AudioRecorderBinding.loadAudioFileAtPath( nativePath, onError, onSuccess ) );
	}
	
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.A))
		{
			spriteManager.startTalking(true);		
		}
	}
	
    public void onError( string error )
    {
		// Errors are routed through onSuccess with a null clip, which gives a length of 0. The
		// wait then ends at once and the same reset runs.
		onSuccess(null);
	}
	
    public void onSuccess( AudioClip clip )
    {		
		float length = clip == null ? 0.0f : clip.length;
		if(clip != null)
		{
			audio.clip = clip;
			audio.Play();
			spriteManager.startTalking(true);
		}
		
		StartCoroutine("waitForEndOfClip",length);
	}
	
	IEnumerator waitForEndOfClip(float length)
	{
		yield return new WaitForSeconds(length);
		
		enableMic(false);
		guiController.microphoneEnabled(false);
		spriteManager.externAddAnim(idleBase, false);
	}
	
	
	public void audioRecorderFailed( string error )
	{
		onSuccess(null);
	}
	
	public void enableMic(bool microEnabled)
	{
		

		if(microEnabled)
		{
			//store the file in the documents directory
			string nativePath = AudioRecorderBinding.prepareToRecordFile(filename);
			if( nativePath.Length > 0)
				return;
		
			// start recording, stop after 15 seconds
			AudioRecorderBinding.recordForDuration(15);

		}
		else
		{
			AudioRecorderBinding.stop(true);
			spriteManager.startTalking(false);	
		}
	}
	
	
}
