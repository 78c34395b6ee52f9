// The engine's part: registers the scenes, loads the first, runs the player loop, turns typed lines into the
// stand-in Input and prints what the screen shows (the menu and the log).
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

static class Program
{
    const int Settle = 25; // frames (half a second) after each command, for the blink, crossfade and loads
    static TextWriter screen;
    static string heading, text, desc, level;

    static void Main(string[] args)
    {
        // The game reads ForceScreen/ForceOculus/ForceOSVR/ForceVive itself; "Chair" is the scene set for The Chair.
        if (Array.IndexOf(args, "Chair") >= 0) Levels.FirstMenu = "TheChair";
        screen = Console.Out;
        Console.SetOut(TextWriter.Null);
        Debug.LogHook = line => screen.WriteLine("log: " + line);
        Levels.Register();
        EngineHost.LoadFirstLevel();
        Run(1);
        screen.WriteLine("display: " + InputController.displayDeviceType);
        Run(Settle);
        for (string line; !EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null;)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            screen.WriteLine("$ " + line.Trim());
            switch (w[0].ToLowerInvariant())
            {
                case "up": Axis(1); break;
                case "down": Axis(-1); break;
                case "submit": Input.PressButton("Submit"); Run(1); Input.ReleaseButton("Submit"); break;
                case "key" when w.Length > 1 && Enum.TryParse(w[1], true, out KeyCode key):
                    Input.PressKey(key); Run(1); Input.ReleaseKey(key); break;
                case "wait" when w.Length > 1 && int.TryParse(w[1], out int n): Run(n); continue;
                case "quit": Application.Quit(); break;
                default: screen.WriteLine("commands: up, down, submit, key X, wait N, quit"); continue;
            }
            Run(Settle);
        }
        if (EngineHost.QuitRequested) screen.WriteLine("quit (GlobalData.Quitting = " + GlobalData.Quitting + ")");
    }

    static void Axis(float v)
    {
        Input.SetAxis("Vertical", v);
        Run(1);
        Input.SetAxis("Vertical", 0);
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.RunFrames(1);
            Show();
        }
    }

    static void Show()
    {
        if (Application.loadedLevelName != level) screen.WriteLine("level: " + (level = Application.loadedLevelName));
        MenuController m = MenuController.Current;
        if (m == null) return;
        if (m.MenuHeading.text != heading) screen.WriteLine("== " + (heading = m.MenuHeading.text) + " ==");
        if (m.MenuText.text != text) screen.Write(Rows(text = m.MenuText.text));
        if (m.MenuDesc.text != desc && (desc = m.MenuDesc.text) != "") screen.WriteLine("   (" + Plain(desc) + ")");
    }

    // One row per item: "> " selected, "  " selectable, "- " not selectable (labels, disabled rows).
    static string Rows(string menu)
    {
        StringBuilder sb = new StringBuilder();
        foreach (Match row in Regex.Matches(menu, "<color=#000(.)>(.*?)</color>\r?\n", RegexOptions.Singleline))
        {
            string grey = row.Groups[1].Value;
            sb.Append(grey == "f" ? " > " : grey == "7" ? "   " : " - ").AppendLine(Plain(row.Groups[2].Value));
        }
        return sb.ToString();
    }

    // Red text (the current quality level, warnings) shows as *text*; other tags are dropped.
    static string Plain(string s)
    {
        return Regex.Replace(Regex.Replace(s, "<color=#[af]00>(.*?)</color>", "*$1*"), "<[^>]*>", "");
    }
}
