// Stand-in for the native audio recorder plug-in, a device: it records what the Microphone stand-in
// hears into a WAV file in persistentDataPath and loads such a file back into an AudioClip.
using System;
using System.Collections;
using System.IO;
using NAudio.Wave;
using UnityEngine;

public class AudioRecorderManager : MonoBehaviour
{
	public static event Action<string> audioRecorderDidFinish;
	public static event Action<string> audioRecorderFailed;

	internal static void Finished(string path, string error)
	{
		Action<string> handler = error == null ? audioRecorderDidFinish : audioRecorderFailed;
		if (handler != null)
			handler(error ?? path);
	}

	/// <summary>Ends a recording whose duration is over.</summary>
	void Update()
	{
		AudioRecorderBinding.stopWhenDue();
	}

	/// <summary>The device goes with the scene: a running recording is dropped.</summary>
	void OnDestroy()
	{
		AudioRecorderBinding.recording = null;
	}
}

public static class AudioRecorderBinding
{
	const int FREQUENCY = 44100;
	static string path;
	internal static AudioClip recording;
	static float duration;

	/// <summary>"" when the file can be written, else the reason.</summary>
	public static string prepareToRecordFile(string filename)
	{
		try
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			path = Path.Combine(Application.persistentDataPath, filename);
			return "";
		}
		catch (Exception e)
		{
			return e.Message;
		}
	}

	public static void recordForDuration(float seconds)
	{
		duration = seconds;
		recording = Microphone.Listen(false, (int)Math.Ceiling(seconds), FREQUENCY);
	}

	internal static void stopWhenDue()
	{
		if (recording != null && Time.time - recording.micStart >= duration)
			stop(true);
	}

	/// <summary>Writes the running recording, if any, and raises audioRecorderDidFinish.</summary>
	public static void stop(bool finish)
	{
		if (recording == null)
			return;
		var samples = new float[(int)(Math.Min(Time.time - recording.micStart, duration) * FREQUENCY)];
		recording.GetData(samples, 0);
		recording = null;
		try
		{
			using (var writer = new WaveFileWriter(path, WaveFormat.CreateIeeeFloatWaveFormat(FREQUENCY, 1)))
				writer.WriteSamples(samples, 0, samples.Length);
		}
		catch (Exception e)
		{
			AudioRecorderManager.Finished(path, e.Message);
			return;
		}
		AudioRecorderManager.Finished(path, null);
	}

	/// <summary>Loads the WAV at the file:// address into a clip for onSuccess, or calls onError.</summary>
	public static IEnumerator loadAudioFileAtPath(string url, Action<string> onError, Action<AudioClip> onSuccess)
	{
		yield return null;
		AudioClip clip = null;
		try
		{
			clip = AudioClip.Load(new Uri(url).LocalPath);
		}
		catch (Exception e)
		{
			onError(e.Message);
		}
		if (clip != null)
			onSuccess(clip);
	}
}
