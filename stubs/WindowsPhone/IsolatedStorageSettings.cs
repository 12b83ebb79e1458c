// Stand-in for the Windows Phone 8 runtime's IsolatedStorageSettings and System.Net.HttpUtility:
// not the phone's code. The settings live in the app's isolated store (.NET's IsolatedStorageFile),
// written through DataContractSerializer behind a line that names the values' types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";

        private static IsolatedStorageSettings applicationSettings;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    IEnumerable<Type> types = reader.ReadLine().Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(name => Type.GetType(name, true));
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>), types);
                    values = (Dictionary<string, object>)serializer.ReadObject(XmlReader.Create(reader));
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = new IsolatedStorageSettings()); }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        /// <summary>
        /// Only an explicit call writes the file in this stub; on the phone the application
        /// settings are also saved when the app closes or is deactivated.
        /// </summary>
        public void Save()
        {
            Type[] types = values.Values.Where(value => value != null).Select(value => value.GetType()).Distinct().ToArray();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.CreateFile(FileName)))
            {
                writer.WriteLine(string.Join("\t", types.Select(type => type.AssemblyQualifiedName)));
                using (XmlWriter xml = XmlWriter.Create(writer))
                {
                    new DataContractSerializer(typeof(Dictionary<string, object>), types).WriteObject(xml, values);
                }
            }
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string HtmlEncode(string html)
        {
            return WebUtility.HtmlEncode(html);
        }
    }
}
