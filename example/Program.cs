// The start: loads FaceCam as BepInEx does and plays the game around it, one command a line from
// standard input, printing what the FaceCam shows after each frame.
using System;
using FaceCam.Example;

var host = new Host();
string line;
while ((line = Console.ReadLine()) != null) {
    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
    try {
        host.Run(line, Console.Out);
    } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException) {
        Console.WriteLine($"can't read \"{line}\": {e.Message}");
    }
}
Console.WriteLine(host.Teardown());
