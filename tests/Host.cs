using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using UnityEngine;

// The Harmony patches are process-wide and the plug-in is loaded once: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ArtisanTracker.Tests
{
    /// <summary>The host's part, as the example does it: one plug-in, and before each test a world and the settings.</summary>
    internal static class Host
    {
        internal const string ConfigPath = "BepInEx/config/com.obdaren.artisantracker.cfg";
        private static BaseUnityPlugin _plugin;
        private static string _defaults;
        private static StringWriter _output;

        /// <summary>Loads the world, sets the given "Key = value" settings (the others keep their defaults) and closes the panel and the console.</summary>
        internal static void Start(string world = "world.txt", params string[] settings)
        {
            Game.Load(world);
            if (_plugin == null)
            {
                if (File.Exists(ConfigPath))
                {
                    File.Delete(ConfigPath);
                }
                _plugin = Chainloader.Load(typeof(ArtisanTrackerPlugin));
                Engine.Add(new Console());
                _defaults = File.ReadAllText(ConfigPath);
            }
            string text = _defaults;
            foreach (var s in settings)
            {
                text = Regex.Replace(text, "(?m)^" + s.Split(' ')[0] + " = .*$", s);
            }
            File.WriteAllText(ConfigPath, text);
            _plugin.Config.Reload();
            PlayerPrefs.SetString("language", "English");
            if (Console.IsVisible())
            {
                Console.instance.Toggle();
            }
            Frame(KeyCode.Escape);
            Time.unscaledTime += 10f;
            _output = new StringWriter();
            System.Console.SetOut(_output);
        }

        /// <summary>A world file with the given lines.</summary>
        internal static string World(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>What the frame drew, a line each.</summary>
        internal static string Frame(params KeyCode[] keys) { return string.Join("\n", Engine.Frame(keys)); }

        /// <summary>What the log, the console and the HUD printed since Start.</summary>
        internal static string Output() { return _output.ToString().Replace("\r", ""); }

        internal static string Run(string line)
        {
            int from = Output().Length;
            Console.instance.TryRunCommand(line);
            return Output().Substring(from);
        }
    }
}
