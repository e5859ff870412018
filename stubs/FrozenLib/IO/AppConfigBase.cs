// Stand-in for the maker's FrozenLib library (FrozenLib.IO.AppConfigBase): settings kept as XML in a
// folder named after the program under ApplicationData.
using System;
using System.IO;
using System.Xml.Serialization;

namespace FrozenLib.IO
{
    public abstract class AppConfigBase<T> where T : AppConfigBase<T>, new()
    {
        private static string FilePath
        {
            get
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), typeof(T).Assembly.GetName().Name);
                return Path.Combine(dir, typeof(T).Name + ".xml");
            }
        }

        /// <summary>
        /// The saved settings, or a new T with its field defaults when none are saved.
        /// </summary>
        public static T Load()
        {
            if (!File.Exists(FilePath))
                return new T();
            using (var s = File.OpenRead(FilePath))
                return (T)new XmlSerializer(typeof(T)).Deserialize(s);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var s = File.Create(FilePath))
                new XmlSerializer(typeof(T)).Serialize(s, this);
        }
    }
}
