// Stand-in for the maker's FrozenLib library (FrozenLib.IO.LocalPath): a local file or folder path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FrozenLib.IO
{
    public class LocalPath
    {
        private readonly string path;

        private LocalPath(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The folder the running program was loaded from.
        /// </summary>
        public static LocalPath ApplicationDirectory
        {
            get
            {
                return new LocalPath(AppDomain.CurrentDomain.BaseDirectory);
            }
        }

        /// <summary>
        /// Where the system has no such folder (Mono has no Startup folder), a folder of that name
        /// under ApplicationData stands in for it, created when missing.
        /// </summary>
        public static LocalPath FromSpecialFolder(Environment.SpecialFolder folder)
        {
            var p = Environment.GetFolderPath(folder);
            if (p == "")
            {
                p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), folder.ToString());
                Directory.CreateDirectory(p);
            }
            return new LocalPath(p);
        }

        public LocalPath this[string name]
        {
            get
            {
                return new LocalPath(Path.Combine(path, name));
            }
        }

        public IEnumerable<LocalPath> Files
        {
            get
            {
                return Directory.GetFiles(path).Select(f => new LocalPath(f));
            }
        }

        public string Extension
        {
            get
            {
                return Path.GetExtension(path);
            }
        }

        public bool IsExists
        {
            get
            {
                return File.Exists(path) || Directory.Exists(path);
            }
        }

        public void Delete()
        {
            File.Delete(path);
        }

        public static LocalPath operator +(LocalPath value, string text)
        {
            return new LocalPath(value.path + text);
        }

        public static implicit operator string(LocalPath value)
        {
            return value.path;
        }

        public override string ToString()
        {
            return path;
        }
    }
}
