// Stands in for the phone runtime's System.IO.IsolatedStorage.IsolatedStorageSettings: a dictionary
// of settings kept in a file of the application's isolated store (the framework's
// IsolatedStorageFile). Each value is written with the DataContractSerializer under its type name,
// so values of any serializable type (enums, Uri, DateTime, the parts' own types) survive a restart.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed partial class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static readonly object sync = new object();
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            Load();
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                lock (sync)
                {
                    if (applicationSettings == null)
                    {
                        applicationSettings = new IsolatedStorageSettings();
                    }
                    return applicationSettings;
                }
            }
        }

        /// <summary>Host/test hook, not phone API: drops the settings held in memory, as a restart
        /// of the application does; the next ApplicationSettings reads the saved file again.</summary>
        public static void Reload()
        {
            lock (sync)
            {
                applicationSettings = null;
            }
        }

        public object this[string key]
        {
            get { lock (sync) { return values[key]; } }
            set { lock (sync) { values[key] = value; } }
        }

        public int Count
        {
            get { lock (sync) { return values.Count; } }
        }

        public ICollection Keys
        {
            get { lock (sync) { return new List<string>(values.Keys); } }
        }

        public void Add(string key, object value)
        {
            lock (sync) { values.Add(key, value); }
        }

        public bool Contains(string key)
        {
            lock (sync) { return values.ContainsKey(key); }
        }

        public bool Remove(string key)
        {
            lock (sync) { return values.Remove(key); }
        }

        public void Clear()
        {
            lock (sync) { values.Clear(); }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            lock (sync)
            {
                object stored;
                if (values.TryGetValue(key, out stored))
                {
                    value = (T)stored;
                    return true;
                }
                value = default(T);
                return false;
            }
        }

        public void Save()
        {
            lock (sync)
            {
                XElement root = new XElement("Settings");
                foreach (KeyValuePair<string, object> pair in values)
                {
                    XElement item = new XElement("Item", new XAttribute("Key", pair.Key));
                    if (pair.Value != null)
                    {
                        Type type = pair.Value.GetType();
                        StringWriter text = new StringWriter();
                        using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                        {
                            new DataContractSerializer(type).WriteObject(writer, pair.Value);
                        }
                        item.Add(new XAttribute("Type", type.FullName + ", " + type.Assembly.GetName().Name), text.ToString());
                    }
                    root.Add(item);
                }
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                {
                    root.Save(stream);
                }
            }
        }

        private void Load()
        {
            XElement root;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                {
                    root = XElement.Load(stream);
                }
            }
            foreach (XElement item in root.Elements("Item"))
            {
                string key = (string)item.Attribute("Key");
                string typeName = (string)item.Attribute("Type");
                if (typeName == null)
                {
                    values[key] = null;
                    continue;
                }
                // A value whose type is not loaded in this process (saved by another program on the
                // same store) is left out rather than failing the whole store.
                Type type = Type.GetType(typeName, false);
                if (type == null)
                {
                    continue;
                }
                using (XmlReader reader = XmlReader.Create(new StringReader(item.Value)))
                {
                    values[key] = new DataContractSerializer(type).ReadObject(reader);
                }
            }
        }
    }
}
