// Stand-in for the helper program Hayate.x86-64.exe, the keyboard-repeat engine, which can't be had.
// It does no keyboard work: it only answers the switches Hayate sends. It finds its running instances
// in Linux's /proc, so it works under Mono on Linux only; on Windows the real helper takes its place.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace HayateHelper
{
    public static class Program
    {
        /// <summary>
        /// --check-running: exit code 1 while an instance started with --run runs, and prints its
        /// switches. --exit and --run end the instance started before them; --run then runs until
        /// ended.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Contains("--check-running"))
            {
                var running = FindRunning();
                foreach (var switches in running.Values)
                    Console.WriteLine(switches);
                return running.Count == 0 ? 0 : 1;
            }

            // Only instances started before this one: a slow start must not end its successor.
            var started = Process.GetCurrentProcess().StartTime;
            var older = FindRunning().Keys.Where(id => Process.GetProcessById(id).StartTime < started).ToArray();
            foreach (var id in older)
                Process.GetProcessById(id).Kill();
            while (FindRunning().Keys.Intersect(older).Any())
                Thread.Sleep(20);

            if (args.Contains("--run"))
                Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// The other processes whose command line runs this exe with --run, by id, with their
        /// switches.
        /// </summary>
        private static Dictionary<int, string> FindRunning()
        {
            var exe = Path.GetFileName(typeof(Program).Assembly.Location);
            var self = Process.GetCurrentProcess().Id;
            var running = new Dictionary<int, string>();
            foreach (var dir in Directory.GetDirectories("/proc"))
            {
                int id;
                if (!int.TryParse(Path.GetFileName(dir), out id) || id == self)
                    continue;
                string[] words;
                try
                {
                    words = File.ReadAllText(Path.Combine(dir, "cmdline")).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                }
                catch (IOException)
                {
                    continue; // ended meanwhile
                }
                var i = Array.FindIndex(words, w => Path.GetFileName(w) == exe);
                if (i >= 0 && words.Contains("--run"))
                    running[id] = string.Join(" ", words.Skip(i + 1));
            }
            return running;
        }
    }
}
