// The player: reads commands, one a line, from a script file or standard input, and runs frames
// after each until it is done, printing what the game logs (see README "The player").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Main returns 0 in both cases: a quit command, or the end of input followed by the same
        /// shutdown.
        /// </summary>
        public static int Main(string[] args)
        {
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            // Without GAME_SERVER the game's requests go to the backend stand-in, started here on a free local port (data in memory).
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
                Environment.SetEnvironmentVariable("GAME_SERVER", new GameServer.Server().Start(0));
            GameHost.Boot();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with "#" are skipped before the echo, so they
                // never show in the output.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                // Run has already called Quit on this path, so Main returns here without shutting
                // down a second time.
                if (Commands.Run(line) == Commands.Result.Quit) return 0;
            }
            // Input that runs out without a quit command still broadcasts OnApplicationQuit and
            // saves PlayerPrefs.
            Commands.Quit();
            return 0;
        }
    }

    public static class Commands
    {
        public enum Result { Done, Quit }
        /// <summary>
        /// Seconds of frames run after most input commands, so the handlers they trigger get time
        /// to act before the next line is read.
        /// </summary>
        const float Settle = 0.25f;

        /// <summary>Runs one command of the player, then frames until it is done.</summary>
        public static Result Run(string line)
        {
            // Main trims the line first, so the first space ends the command word. For example,
            // "tap Canvas/btnStart #2" gives words[0] "tap" and rest "Canvas/btnStart #2". An
            // empty line throws IndexOutOfRangeException at words[0], which the filter below
            // catches.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
            try
            {
                switch (words[0])
                {
                    // This returns before the QuitRequested check and runs no frames.
                    case "screen": Console.Write(GameHost.Screen()); return Result.Done;
                    case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "tap":
                        // The target is the whole rest, so names with spaces and the "#n" suffix
                        // both reach FindActive.
                        var target = GameHost.FindActive(rest);
                        if (target == null) Console.WriteLine("[player] no active object " + rest);
                        else if (!UIHost.Tap(target)) Console.WriteLine("[player] nothing on " + rest + " takes a tap");
                        Engine.Run(Settle);
                        break;
                    case "call": Call(words[1], words.Skip(2).ToArray()); Engine.Run(Settle); break;
                    case "type":
                        // The field name is one word. The words after it are joined with single
                        // spaces, so runs of spaces collapse, and onEndEdit fires as if the user
                        // had finished typing.
                        var field = GameHost.FindActive(words[1])?.GetComponent<UnityEngine.UI.InputField>();
                        if (field == null) Console.WriteLine("[player] no input field " + words[1]);
                        else { field.text = string.Join(" ", words.Skip(2)); field.onEndEdit.Invoke(field.text); }
                        Engine.Run(Settle);
                        break;
                    case "key":
                        // The key name is matched case-insensitively. An unknown name throws
                        // ArgumentException, which is reported below.
                        Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                        Engine.Run(Settle);
                        break;
                    case "hold":
                        var seconds = float.Parse(words[2], CultureInfo.InvariantCulture);
                        InControl.InputManager.Hold((InControl.InputControlType)Enum.Parse(typeof(InControl.InputControlType), words[1], true), seconds);
                        // Frames run for the whole hold and then the settle time.
                        Engine.Run(seconds + Settle);
                        break;
                    // Drag runs its own frames, so no settle follows here.
                    case "drag": Drag(GameHost.FindActive(words[1]), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)); break;
                    case "message":
                        // This uses GameObject.Find, not FindActive, so the "#n" suffix and the
                        // walk by name do not apply.
                        var receiver = GameObject.Find(words[1]);
                        if (receiver == null) Console.WriteLine("[player] no object " + words[1]);
                        else receiver.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : "");
                        Engine.Run(Settle);
                        break;
                    case "net": Application.NetworkOn = words[1] == "on"; Engine.Run(Settle); break;
                    // Focus is lost before the pause, and resume reverses that order.
                    case "pause": Engine.Broadcast("OnApplicationFocus", false); Engine.Broadcast("OnApplicationPause", true); Engine.Run(Settle); break;
                    case "resume": Engine.Broadcast("OnApplicationPause", false); Engine.Broadcast("OnApplicationFocus", true); Engine.Run(Settle); break;
                    case "quit": Quit(); return Result.Quit;
                    default: Console.WriteLine("[player] unknown command " + words[0]); break;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                // Parse errors and missing arguments are printed and the script goes on. Other
                // exceptions leave Run.
                Console.WriteLine("[player] " + ex.Message);
            }
            // A quit the game requested during the frames ends the run like the quit command does.
            if (Application.QuitRequested) { Quit(); return Result.Quit; }
            return Result.Done;
        }

        /// <summary>What an inspector-wired button does: a public void handler (no property accessor or other special-name
        /// method) on the newest active instance of the type.</summary>
        static void Call(string typeAndMethod, string[] args)
        {
            // A name with no dot makes Substring throw ArgumentOutOfRangeException, an
            // ArgumentException, so Run prints it.
            var dot = typeAndMethod.LastIndexOf('.');
            var typeName = typeAndMethod.Substring(0, dot);
            // The type is searched for in GameManager's assembly by short or full name, and the
            // first match wins.
            var type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            // Among the instances found, the one with the highest instance ID is the target.
            var target = type == null ? null : UnityEngine.Object.FindObjectsOfType(type).OrderBy(o => o.GetInstanceID()).LastOrDefault();
            if (target == null) { Console.WriteLine("[player] no active " + typeName); return; }
            // The first matching method is chosen. For example, "call T.M 1" matches M(int a, bool
            // b = false) with b left false.
            var method = type.GetMethods().FirstOrDefault(m => m.Name == typeAndMethod.Substring(dot + 1) && !m.IsSpecialName && m.ReturnType == typeof(void)
                && m.GetParameters().Length >= args.Length
                && m.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
            if (method == null) { Console.WriteLine("[player] no public void " + typeAndMethod + " taking " + args.Length + " arguments"); return; }
            var ps = method.GetParameters();
            // Each argument is converted to its parameter's type with the invariant culture, and
            // the missing ones take their defaults.
            var values = ps.Select((p, i) => i < args.Length ? Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
            // An exception inside the handler is logged through Debug.LogException, as the game's
            // own errors are, and the script continues.
            try { method.Invoke(target, values); }
            catch (System.Reflection.TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        static void Drag(GameObject go, float dx, float dy)
        {
            if (go == null) { Console.WriteLine("[player] no active object to drag"); return; }
            // The drag starts at the object's screen point under Camera.main.
            var start = Camera.main.WorldToScreenPoint(go.transform.position);
            Input.mousePosition = start;
            go.SendMessage("OnMouseDown");
            Engine.Frame();
            // The drag moves in ten equal steps, one frame each. For example, dx 100 moves 10 per
            // step and ends at start + 100.
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                Input.mousePosition = start + new Vector3(dx * i / steps, dy * i / steps, 0);
                go.SendMessage("OnMouseDrag");
                Engine.Frame();
            }
            go.SendMessage("OnMouseUp");
            Engine.Run(Settle);
        }

        /// <summary>OnApplicationQuit to every behaviour, PlayerPrefs saved, then every object ends as the app closes.</summary>
        public static void Quit()
        {
            // Behaviours hear OnApplicationQuit before PlayerPrefs are saved, so prefs they write
            // then are kept. Engine.Reset comes last.
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.Reset();
        }
    }
}
