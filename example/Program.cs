// The example: builds the scene (or, with "recorder", the recorder scene), then reads commands, one a
// line, from standard input or the file named, and prints what the screen shows after each.
using System;
using System.IO;
using System.Linq;

bool recorder = args.FirstOrDefault() == "recorder";
string file = args.Skip(recorder ? 1 : 0).FirstOrDefault();
if (file != null && !File.Exists(file))
{
	Console.Error.WriteLine("no such file: " + file);
	return 1;
}
TextReader input = file == null ? Console.In : File.OpenText(file);
Scene.Build(Path.GetFullPath("data"), recorder);
for (string line; (line = input.ReadLine()) != null && line.Trim() != "quit";)
	if (line.Trim().Length > 0)
		Console.WriteLine(Scene.Do(line));
return 0;
