/*
 * Starts the game without a screen and drives it from standard input. Command-line pairs pick the
 * first scene and the data folder. By default the data folder comes from an environment variable,
 * or else a folder under local application data. Host.Start comes first. Scenes.Define then
 * registers the scene lists through Host.DefineScene, before LoadScene asks for one by name. After
 * one frame, each input line is echoed and run as one command, until input ends or Host reports a
 * quit request.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Does Unity's part for the game: loads the first scene, runs frames on simulated time and takes
/// one typed command a line between frames (see README).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = "Bootup";
        string data = Environment.GetEnvironmentVariable("SENIA_DATA") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Senia");
        // Flags are read in pairs, and a trailing flag with no value is ignored:
        // ["--scene","Battle","--data"] gives scene "Battle" and leaves data unchanged. A later
        // repeat of a flag wins.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--scene") scene = args[i + 1];
            else if (args[i] == "--data") data = args[i + 1];
        }
        Host.Start(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"), data);
        Scenes.Define();
        Host.LoadScene(scene);
        Host.Step();

        string line;
        // QuitRequested is checked before each read, so after "quit" the loop stops without
        // reading another line.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with "#" are skipped and not echoed.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // Splits at the first space only: "press btn_ok extra words" gives "press" and "btn_ok
            // extra words". rest is null when the line is the command word alone.
            string[] parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : null;
            switch (parts[0])
            {
                // The invariant culture makes "0.5" parse the same under any system locale.
                case "wait": Host.RunFor(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "tap": HostInput.Tap(rest); break;
                case "press":
                    string[] p = rest.Split(new[] { ' ' }, 2);
                    HostInput.Press(p[0], p.Length > 1 ? p[1] : null);
                    break;
                // The text after the target may hold spaces; when it is absent, an empty string is
                // typed.
                case "type":
                    string[] t = rest.Split(new[] { ' ' }, 2);
                    HostInput.Type(t[0], t.Length > 1 ? t[1] : "");
                    break;
                // The argument must be a KeyCode member name, matched case-sensitively. One frame
                // runs after the press.
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); Host.RunFrames(1); break;
                case "screen": Console.Write(HostInput.Screen()); break;
                case "pause": Host.ApplicationPause(true); break;
                case "resume": Host.ApplicationPause(false); break;
                case "quit": Host.ApplicationQuit(); break;
                default: Console.WriteLine("Unknown command: " + parts[0]); break;
            }
        }
        // The exit code is 0 whenever the loop ends.
        return 0;
    }
}
