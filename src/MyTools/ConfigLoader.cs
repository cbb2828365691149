using System.IO;
using System.Xml.Serialization;

namespace MyTools
{
    // Reads a T from Config.xml in the module folder, two levels above the assembly's own.
    public class ConfigLoader<T> where T : new()
    {
        public static ConfigLoader<T> Instance { get; } = new ConfigLoader<T>();

        public T Config { get; }

        private ConfigLoader()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(T).Assembly.Location), "..", "..", "Config.xml");
            if (!File.Exists(path))
            {
                Config = new T();
                return;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                Config = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
