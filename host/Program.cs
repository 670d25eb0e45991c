/*
 * Runs the host from the command line. It points the prefs file and the persistent data folder
 * beside the program, reads options left to right, builds the scene, plays the input script for
 * the frame count and prints the scene dump. An unknown option prints the usage and returns 2. A
 * missing value or an unknown mode throws with the usage text instead.
 */
using System;
using EvdaVan.MobileSnapSHOT;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays Unity's part: builds the scene, runs the player loop for the frames asked and prints
    /// the scene dump.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: Host [--frames 100] [--screen 1080x1920] [--mode PILOT|SIM|MASTER] [--demo]"
            + " [--server localhost] [--port 5000] [--udp-port 5001] [--prefs FILE] [--data DIR] [--input FILE]";

        public static int Main(string[] args)
        {
            var options = new SceneOptions();
            int frames = 100;
            // With no --input, this empty script still steps every frame.
            InputScript input = new InputScript(new string[0]);
            // Unity keeps these per app; here beside the program unless --prefs/--data say otherwise.
            PlayerPrefs.SetFilePath(System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
            Application.SetPersistentDataPath(System.IO.Path.Combine(AppContext.BaseDirectory, "persistent"));
            for (int i = 0; i < args.Length; i++)
            {
                // Advances i past the value it reads, so the loop does not see that value again as
                // an option.
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(Usage);
                switch (args[i])
                {
                    case "--frames": frames = int.Parse(Value()); break;
                    case "--screen":
                        // "1080x1920" gives width 1080 and height 1920; a size without an 'x'
                        // fails on size[1].
                        string[] size = Value().Split('x');
                        Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
                        break;
                    case "--mode": options.Mode = Mode(Value()); break;
                    case "--demo": options.Demo = true; break;
                    case "--server": options.ServerAddress = Value(); break;
                    case "--port": options.ServerPort = int.Parse(Value()); break;
                    case "--udp-port": options.ServerUdpPort = int.Parse(Value()); break;
                    case "--prefs": PlayerPrefs.SetFilePath(Value()); break;
                    case "--data": Application.SetPersistentDataPath(Value()); break;
                    // The file is read at once, and a later --input replaces an earlier one.
                    case "--input": input = InputScript.Read(Value()); break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            Scene.Build(options);
            input.Run(frames);
            Console.Write(Engine.DumpScene());
            return 0;
        }

        /// <summary>
        /// Names are matched exactly and are case-sensitive.
        /// </summary>
        static mobile_display_modes Mode(string name)
        {
            switch (name)
            {
                case "SIM": return mobile_display_modes.PILOT_SIM_CTRLS;
                case "MASTER": return mobile_display_modes.PILOT_MASTER_CTRLS;
                case "PILOT": return mobile_display_modes.PILOT;
                default: throw new ArgumentException(Usage);
            }
        }
    }
}
