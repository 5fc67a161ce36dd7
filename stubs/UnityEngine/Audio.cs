// Stand-in for Unity's audio (not a rebuild): clips, sources whose play position follows game time,
// and one microphone that hears the WAV file the host names (read with NAudio.Core) from the moment
// it is named, and silence without one. The spectrum is MathNet.Numerics' Fourier transform.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;
using NAudio.Wave;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public readonly string name;
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return (float)samples / frequency; } }

		readonly float[] data;
		internal float micStart;
		internal bool loop;

		/// <summary>data holds the channels interleaved; without data the clip is the microphone's.</summary>
		internal AudioClip(string name, float[] data, int samples, int channels, int frequency)
		{
			this.name = name;
			this.data = data;
			this.samples = samples;
			this.channels = channels;
			this.frequency = frequency;
		}

		internal static AudioClip Load(string path)
		{
			using (var reader = new WaveFileReader(path))
			{
				ISampleProvider provider = reader.ToSampleProvider();
				var all = new List<float>();
				var buffer = new float[4096];
				for (int n; (n = provider.Read(buffer, 0, buffer.Length)) > 0;)
					all.AddRange(buffer.Take(n));
				int channels = reader.WaveFormat.Channels;
				return new AudioClip(Path.GetFileName(path), all.ToArray(), all.Count / channels, channels, reader.WaveFormat.SampleRate);
			}
		}

		/// <summary>A microphone clip holds, at each position, the latest sample recorded there.</summary>
		internal float Sample(int frame, int channel)
		{
			if (data != null)
				return data[frame * channels + channel];
			double t = micStart + (double)frame / frequency;
			if (t > Time.time)
				return 0;
			if (loop)
				t += Math.Floor((Time.time - t) / length) * length;
			return Microphone.Heard(t);
		}

		public bool GetData(float[] buffer, int offsetSamples)
		{
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = Sample((offsetSamples + i / channels) % samples, i % channels);
			return true;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool playOnAwake = true;
		float started = -1;

		public bool isPlaying
		{
			get { return clip != null && started >= 0 && Time.time - started < clip.length; }
		}

		public void Play()
		{
			started = Time.time;
			Debug.Log("sound: " + (clip == null ? "none" : clip.name + ", " + clip.length.ToString("F2") + " s"));
		}

		public void Stop()
		{
			started = -1;
		}

		/// <summary>The last samples played.</summary>
		public void GetOutputData(float[] samples, int channel)
		{
			int position = isPlaying ? (int)((Time.time - started) * clip.frequency) : 0;
			for (int i = 0; i < samples.Length; i++)
			{
				int frame = position - samples.Length + i;
				samples[i] = frame >= 0 ? clip.Sample(frame, Math.Min(channel, clip.channels - 1)) : 0;
			}
		}

		/// <summary>Magnitudes of the Fourier transform of the last 2N samples under the window, divided
		/// by the window's sum; bin i is i x (frequency / 2) / N Hz.</summary>
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			var last = new float[samples.Length * 2];
			GetOutputData(last, channel);
			double[] weights = MathNet.Numerics.Window.BlackmanHarris(last.Length);
			Complex[] x = last.Select((s, i) => new Complex(s * weights[i], 0)).ToArray();
			Fourier.Forward(x, FourierOptions.Matlab);
			double sum = weights.Sum();
			for (int i = 0; i < samples.Length; i++)
				samples[i] = (float)(x[i].Magnitude / sum);
		}
	}

	public static class Microphone
	{
		/// <summary>The device hands over its first buffer at once.</summary>
		const int FirstBuffer = 1024;
		static AudioClip input, recording;
		static float inputStart;

		/// <summary>For the host: what the microphone hears from now on.</summary>
		public static void SetInput(string wavPath)
		{
			input = AudioClip.Load(wavPath);
			inputStart = Time.time;
		}

		internal static float Heard(double time)
		{
			if (input == null || time < inputStart)
				return 0;
			int frame = (int)((time - inputStart) * input.frequency);
			return frame < input.samples ? input.Sample(frame, 0) : 0;
		}

		/// <summary>A clip that fills with what the microphone hears from now on.</summary>
		internal static AudioClip Listen(bool loop, int lengthSec, int frequency)
		{
			return new AudioClip("Microphone", null, lengthSec * frequency, 1, frequency) { micStart = Time.time, loop = loop };
		}

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			return recording = Listen(loop, lengthSec, frequency);
		}

		public static int GetPosition(string deviceName)
		{
			if (recording == null)
				return 0;
			int position = FirstBuffer + (int)((Time.time - recording.micStart) * recording.frequency);
			return recording.loop ? position % recording.samples : Math.Min(position, recording.samples);
		}

		public static bool IsRecording(string deviceName)
		{
			return recording != null && (recording.loop || GetPosition(deviceName) < recording.samples);
		}

		public static void End(string deviceName)
		{
			Debug.Log("microphone: ended");
			recording = null;
		}

		internal static void Reset()
		{
			input = recording = null;
		}
	}
}
