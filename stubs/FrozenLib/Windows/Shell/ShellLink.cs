// Stand-in for the maker's FrozenLib library (FrozenLib.Windows.Shell.ShellLink). There is no COM
// here, so it does not write a real Windows shortcut: it keeps the target and the arguments in a
// plain text file of its own, one a line.
using System;
using System.IO;

namespace FrozenLib.Windows.Shell
{
    public class ShellLink : IDisposable
    {
        public string Path { get; set; }
        public string Arguments { get; set; }

        /// <summary>
        /// Path with its environment variables expanded.
        /// </summary>
        public string ExpandedPath
        {
            get
            {
                return Environment.ExpandEnvironmentVariables(Path);
            }
        }

        public void SaveTo(string path)
        {
            File.WriteAllLines(path, new[] { Path, Arguments });
        }

        public static ShellLink LoadFrom(string path)
        {
            var lines = File.ReadAllLines(path);
            return new ShellLink { Path = lines[0], Arguments = lines[1] };
        }

        public void Dispose()
        {
        }
    }
}
