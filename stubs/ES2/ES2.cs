// Stand-in for the Easy Save 2 plug-in: a value is saved under a tag ("path?tag=name") as a
// "name=value" line of the file at path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// ES2Settings is only declared: no method here takes or reads it, so saveLocation and pcDataPath
/// change nothing, unlike in Easy Save.
/// </summary>
public class ES2Settings
{
	public string pcDataPath;
	public ES2.SaveLocation saveLocation;
}

public static class ES2
{
	public enum SaveLocation { File, PlayerPrefs }

	public static void Save<T>(T value, string path)
	{
		string file = FileOf(path);
		Dictionary<string, string> values = Read(file);
		values[TagOf(path)] = Convert.ToString(value, CultureInfo.InvariantCulture);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
		File.WriteAllLines(file, values.Select(v => v.Key + "=" + v.Value));
	}

	public static T Load<T>(string path)
	{
		return (T)Convert.ChangeType(Read(FileOf(path))[TagOf(path)], typeof(T), CultureInfo.InvariantCulture);
	}

	public static bool Exists(string path)
	{
		return File.Exists(FileOf(path)) && (!path.Contains("?tag=") || Read(FileOf(path)).ContainsKey(TagOf(path)));
	}

	static string FileOf(string path)
	{
		return path.Split("?tag=")[0];
	}

	static string TagOf(string path)
	{
		return path.Contains("?tag=") ? path.Split("?tag=")[1] : "";
	}

	static Dictionary<string, string> Read(string file)
	{
		return !File.Exists(file) ? new Dictionary<string, string>()
			: File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]);
	}
}
