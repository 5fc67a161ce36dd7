// Each test builds the example's scene in a data folder of its own and drives it with the example's
// commands; the engine stand-in is one static player, so the tests run one at a time.
using System;
using System.IO;
using System.Reflection;
using NAudio.Wave;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
	protected readonly string data = Directory.CreateTempSubdirectory().FullName;

	protected SceneTest()
	{
		Scene.Build(data);
	}

	public void Dispose()
	{
		Player.Reset();
		Directory.Delete(data, true);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	protected SpriteManager sprite { get { return Find<SpriteManager>(); } }
	protected GUIController gui { get { return Find<GUIController>(); } }
	protected AnimType Clip { get { return sprite.getCurrentClip().type; } }

	protected string Do(params string[] commands)
	{
		string status = null;
		foreach (string command in commands)
			status = Scene.Do(command);
		return status;
	}

	/// <summary>What the stand-ins print while the command runs.</summary>
	protected string Printed(string command)
	{
		var writer = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(writer);
		try
		{
			Do(command);
		}
		finally
		{
			Console.SetOut(console);
		}
		return writer.ToString();
	}

	protected static T Get<T>(object o, string field)
	{
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	/// <summary>A mono WAV at 48 kHz holding f(t).</summary>
	protected string Wav(string name, float seconds, Func<double, float> f)
	{
		string path = Path.Combine(data, name);
		var samples = new float[(int)(seconds * 48000)];
		for (int i = 0; i < samples.Length; i++)
			samples[i] = f(i / 48000.0);
		using (var writer = new WaveFileWriter(path, WaveFormat.CreateIeeeFloatWaveFormat(48000, 1)))
			writer.WriteSamples(samples, 0, samples.Length);
		return path;
	}

	protected string Tone(float seconds = 1.5f)
	{
		return Wav("tone.wav", seconds, t => 0.5f * (float)Math.Sin(2 * Math.PI * 440 * t));
	}

	/// <summary>A breath: loud noise with no pitch.</summary>
	protected string Blow()
	{
		var random = new System.Random(1);
		return Wav("blow.wav", 1.5f, t => (float)(random.NextDouble() - 0.5) * 0.5f);
	}
}
