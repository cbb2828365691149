using System.IO;
using System.Xml.Serialization;

namespace MyTools
{
    /// <summary>
    /// One loader per type: reads a T from Config.xml in the module folder, two levels above the assembly's own.
    /// </summary>
    public class ConfigLoader<T> where T : new()
    {
        public static ConfigLoader<T> Instance { get; } = new ConfigLoader<T>();

        public T Config { get; }

        private ConfigLoader()
        {
            string moduleFolder = Path.Combine(Path.GetDirectoryName(typeof(T).Assembly.Location), "..", "..");
            string path = Path.Combine(moduleFolder, "Config.xml");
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
