using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>
    /// Starts the built host as a player would, types the commands into it and returns what it printed.
    /// </summary>
    public static class HostRun
    {
        /// <summary>
        /// A prefs file of its own in a new folder, so each test starts as a first run.
        /// </summary>
        public static string NewPrefs()
        {
            return Path.Combine(Directory.CreateTempSubdirectory("host").FullName, "prefs.txt");
        }

        public static string Run(string commands, string prefs = null, params string[] args)
        {
            prefs = prefs ?? NewPrefs();
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(prefs)
            };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--prefs", prefs }.Concat(args))
            {
                info.ArgumentList.Add(arg);
            }
            using (var host = Process.Start(info))
            {
                var output = host.StandardOutput.ReadToEndAsync();
                host.StandardInput.Write(commands);
                host.StandardInput.Close();
                if (!host.WaitForExit(120000))
                {
                    host.Kill(true);
                }
                return output.Result;
            }
        }

        /// <summary>
        /// The screens that `show` printed, each without its markers.
        /// </summary>
        public static List<string> Screens(string output)
        {
            return output.Split("== screen ==").Skip(1).Select(s => s.Split("== end ==")[0]).ToList();
        }
    }
}
